using App.Lookup;
using Melronor.Export.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Melronor.Export.CadTwinMedia
{
    public static partial class CadTwinMediaExportProvider
    {
        /// Service codes owned by this provider.
        public static Microsoft.FSharp.Collections.FSharpList<string> serviceCodes => TargetCatalog.ServiceCodes;

        /// <summary>
        /// In this class only dxfStructural uses this encoding, to turn DXF bytes back into text
        /// before its prefix, suffix and section checks.
        /// </summary>
        internal static System.Text.UTF8Encoding utf8 => TargetCatalog.Utf8NoBom;
        /// <summary>
        /// These properties read TargetCatalog on every access and store nothing here. This group
        /// drives the USDA scene and manifest stage, and the next two groups drive the loose and
        /// zipped scene3d-html files.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpSet<string> usdaTargets => TargetCatalog.Scene3dTargets;
        public static Microsoft.FSharp.Collections.FSharpSet<string> twinHtmlTargets => TargetCatalog.Scene3dHtmlTargets;
        public static Microsoft.FSharp.Collections.FSharpSet<string> twinZipTargets => TargetCatalog.Scene3dHtmlZipTargets;
        /// <summary>
        /// Build-show loose files and build-show archive; when either is requested, GenerateOutputs
        /// renders the build show once and feeds both outputs from that render.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpSet<string> buildShowHtmlTargets => TargetCatalog.BuildHtmlTargets;
        public static Microsoft.FSharp.Collections.FSharpSet<string> buildShowZipTargets => TargetCatalog.BuildZipTargets;
        /// <summary>
        /// Film loose files and film archive, rendered once with the same media child options
        /// object that the scene3d-html stage uses.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpSet<string> filmTargets => TargetCatalog.FilmTargets;
        public static Microsoft.FSharp.Collections.FSharpSet<string> filmZipTargets => TargetCatalog.FilmZipTargets;
        /// <summary>
        /// Every target name that generateWithExternalAssets accepts. UnsupportedTargetFilter
        /// rejects any requested name outside this set before generation starts.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpSet<string> supportedTargets => TargetCatalog.AllTargets;
        /// <summary>
        /// Read in this class only by the adapter's SupportedSingleFormats property.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpSet<string> supportedSingleFormats => TargetCatalog.KnownTargets;

        /// <summary>
        /// The keys that mediaOptions copies into the scene3d-html and film child options, together
        /// with the validator's engine-owned keys.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<string> mediaOptionKeys => TargetCatalog.RecognizedOptionNames;
        /// <summary>
        /// The keys that buildShowOptions copies for the build-show emitter, also together with the
        /// engine-owned keys.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<string> buildShowOptionKeys => TargetCatalog.BuildOptionNames;

        // The complete option key set this provider accepts.
        public static Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> optionSpecs => TargetCatalog.OptionSpecs;

        /// <summary>
        /// Validate an export-family `options` object against this provider's
        /// option specs. Unknown keys and unsupported values are rejected,
        /// and every violation is reported, never just the first.
        /// </summary>
        public static Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>> validateOptions(System.Text.Json.Nodes.JsonObject familyOptions)
        {
            // The family id passed here labels every diagnostic that the validator produces, and
            // optionSpecs supplies the full set of keys and values it checks against.
            var validated = Melronor.Export.Abstractions.ExportOptionsValidator.validate("cad-twin-media", optionSpecs, familyOptions);
            // On failure the validator's diagnostic list is passed back unchanged, so the caller
            // receives all the violations in one response.
            if (validated.IsError)
            {
                return Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>>.NewError(validated.ErrorValue);
            }
            return adp(validated, null);
        }

        internal static System.Text.Json.Nodes.JsonNode text(string value) => System.Text.Json.Nodes.JsonValue.Create(value);

        /// <summary>
        /// Fills a key only when it is absent or holds JSON null, because the indexer returns null
        /// in both cases. A null value is stored as an empty string, so the key always ends up
        /// holding a string. Example: with result {"a": null}, a call for "a" with "x" sets "x";
        /// with {"a": "y"} the value stays "y".
        /// </summary>
        internal static void SetStringIfAbsent(System.Text.Json.Nodes.JsonObject result, string key, string value)
        {
            if (result[key] == null)
            {
                result[key] = (System.Text.Json.Nodes.JsonNode)(System.Text.Json.Nodes.JsonValue.Create(value == null ? "" : value));
            }
        }

        // The per-format option split: each engine child receives only its own
        // keys plus the engine-owned keys; the provenance defaults fill only what
        // is absent.
        internal static System.Text.Json.Nodes.JsonObject mediaOptions(Melronor.Export.Abstractions.ExportSnapshot snapshot, System.Text.Json.Nodes.JsonObject options)
        {
            var result = new System.Text.Json.Nodes.JsonObject();
            // Only keys on the media list or the engine-owned list are copied, so no other option
            // reaches the media children; absent keys and JSON nulls are skipped. DeepClone is
            // required because a System.Text.Json node can have only one parent. Attaching the
            // caller's node directly would throw, and it would also let a child change the request
            // options.
            foreach (var key in Microsoft.FSharp.Core.Operators.op_Append<string>(mediaOptionKeys, Melronor.Export.Abstractions.ExportOptionsValidator.engineOwnedKeys)) { var value = options[key]; if (value == null) continue; result[key] = value.DeepClone(); }
            return withProvenanceDefaults(snapshot, result);
        }
        /// <summary>
        /// Uses the same copy rule as mediaOptions, but with the build-show key list.
        /// GenerateOutputs calls it directly rather than through a lazy value, because only the
        /// build-show stage reads it.
        /// </summary>
        internal static System.Text.Json.Nodes.JsonObject buildShowOptions(Melronor.Export.Abstractions.ExportSnapshot snapshot, System.Text.Json.Nodes.JsonObject options)
        {
            var result = new System.Text.Json.Nodes.JsonObject();
            // A key that appears on both lists is written twice with equal cloned values, so the
            // result still holds it once.
            foreach (var key in Microsoft.FSharp.Core.Operators.op_Append<string>(buildShowOptionKeys, Melronor.Export.Abstractions.ExportOptionsValidator.engineOwnedKeys)) { var value = options[key]; if (value == null) continue; result[key] = value.DeepClone(); }
            return withProvenanceDefaults(snapshot, result);
        }

        /// <summary>
        /// Derives the file-name stem used for the CAD outputs. It takes DocumentStem unless that
        /// is null or whitespace, otherwise the project name, and treats a null project name as
        /// empty.
        /// </summary>
        internal static string stemOf(Melronor.Export.Abstractions.ExportSnapshot snapshot)
        {
            var raw = string.IsNullOrWhiteSpace(snapshot.DocumentStem) ? snapshot.Ir.ProjectName : snapshot.DocumentStem;
            var sanitized = new string((raw == null ? "" : raw).Select(c => char.IsControl(c) || "\\/:*?\"<>|".Contains(c) ? '_' : c).ToArray()).Trim();
            // An empty result falls back to "flow". Anything longer than 120 characters is cut to
            // its first 120, so a 150-character name keeps characters 0 through 119.
            return string.Equals(sanitized, "") ? "flow" : sanitized.Length > 120 ? sanitized.Substring(0, 120) : sanitized;
        }

        /// <summary>
        /// Places an emitter artifact under the given folder with notRun provenance, keeping its
        /// content type and bytes. For example, folder "media" and FileName "scene.html" give
        /// "media/scene.html". No structural check is made on these files here.
        /// </summary>
        internal static Melronor.Export.Abstractions.GeneratedFile artifactFile(string folder, Melronor.Export.Abstractions.EngineeringArtifact artifact) => Melronor.Export.Abstractions.GeneratedFiles.ofBytes(folder + "/" + artifact.FileName, artifact.ContentType, Melronor.Export.Abstractions.ExportProvenance.notRun, artifact.Bytes);

        /// <summary>
        /// Packs the files into one archive at relativePath through DeterministicArchiveWriter.
        /// Each file is first rebuilt by GeneratedFileCopier, and the list the caller may also emit
        /// as loose files is left as it was.
        /// </summary>
        internal static Melronor.Export.Abstractions.GeneratedFile zipOf(string relativePath, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.GeneratedFile> files) => Melronor.Export.Abstractions.DeterministicArchiveWriter.buildFromGeneratedFiles("cad-twin-media", relativePath, Microsoft.FSharp.Collections.ListModule.Map<Melronor.Export.Abstractions.GeneratedFile, Melronor.Export.Abstractions.GeneratedFile>(GeneratedFileCopier.Instance, files));

        /// <summary>
        /// Gives a DXF buffer the structural label only when its text passes every check; otherwise
        /// it returns notRun. A failing check never raises an error, so generation carries on
        /// either way.
        /// </summary>
        internal static Melronor.Export.Abstractions.VerificationProvenance dxfStructural(byte[] bytes)
        {
            var textValue = utf8.GetString(bytes);
            // The checks use bare LF separators. The text must open with group 0 SECTION, close
            // with 0 EOF and a final newline, contain the AC1032 version line, and name each of
            // the six sections as DxfSectionChecker tests them. A file written with CRLF line ends
            // fails the first check and is labelled notRun.
            return textValue.StartsWith("0\nSECTION\n", System.StringComparison.Ordinal)
                && textValue.EndsWith("\n0\nEOF\n", System.StringComparison.Ordinal)
                && textValue.Contains("\nAC1032\n")
                && Microsoft.FSharp.Collections.ListModule.ForAll<string>(new DxfSectionChecker(textValue), Microsoft.FSharp.Collections.FSharpList<string>.Cons("HEADER", Microsoft.FSharp.Collections.FSharpList<string>.Cons("CLASSES", Microsoft.FSharp.Collections.FSharpList<string>.Cons("TABLES", Microsoft.FSharp.Collections.FSharpList<string>.Cons("BLOCKS", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ENTITIES", Microsoft.FSharp.Collections.FSharpList<string>.Cons("OBJECTS", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))
                ? Melronor.Export.Abstractions.ExportProvenance.structural("DXF-AC1032-STRUCT-1")
                : Melronor.Export.Abstractions.ExportProvenance.notRun;
        }

        /// <summary>
        /// A typed ArgumentException whose ParamName carries an EXPORT-E code keeps
        /// that code with its 500/422/400 mapping; other argument, JSON and
        /// invalid-operation errors become invalid-options diagnostics, while a
        /// missing media resource and anything else is an internal failure.
        /// </summary>
        internal static Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic> diagnosticsOf(string target, System.Exception error)
        {
            // ArgumentNullException and ArgumentOutOfRangeException derive from ArgumentException,
            // so they take this branch too. The status is chosen by prefix, testing E5 first:
            // "EXPORT-E503" gives 500, "EXPORT-E422X" gives 422, and "EXPORT-E404" or "EXPORT-E42"
            // gives 400. Without an EXPORT-E code, a non-empty ParamName such as "twinBinding" is
            // put before the message, and a null or empty one leaves the message as it is.
            if (error is ArgumentException argument) { var code = argument.ParamName == null ? "" : argument.ParamName; return !code.StartsWith("EXPORT-E", System.StringComparison.Ordinal) ? Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(Melronor.Export.Abstractions.ExportDiagnostics.invalidOptions("cad-twin-media", target, string.Equals(code, "") ? argument.Message : (code + ": " + argument.Message)), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty) : Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(new Melronor.Export.Abstractions.ExportDiagnostic(code, code.StartsWith("EXPORT-E5", System.StringComparison.Ordinal) ? 500 : code.StartsWith("EXPORT-E422", System.StringComparison.Ordinal) ? 422 : 400, "cad-twin-media", target, argument.Message), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty); }
            if (error is System.Text.Json.JsonException jsonException) return Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(Melronor.Export.Abstractions.ExportDiagnostics.invalidOptions("cad-twin-media", target, jsonException.Message), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty);
            // This test must come before the general InvalidOperationException branch below;
            // otherwise a resource error would be reported as bad options rather than as an
            // internal failure.
            if (error is System.InvalidOperationException invalid && invalid.Message.StartsWith("MEDIA_RESOURCE_MISSING:", System.StringComparison.Ordinal)) return Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(Melronor.Export.Abstractions.ExportDiagnostics.internalFailure("cad-twin-media", target, invalid.Message), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty);
            // Each branch returns a one-element list, so one caught exception always yields
            // exactly one diagnostic.
            return error is System.InvalidOperationException operation ? Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(Melronor.Export.Abstractions.ExportDiagnostics.invalidOptions("cad-twin-media", target, operation.Message), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty) : Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(Melronor.Export.Abstractions.ExportDiagnostics.internalFailure("cad-twin-media", target, error.Message), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty);
        }

        /// <summary>
        /// Runs the requested stages in a fixed order: USDA, scene3d-html, build-show, film, CAD
        /// layout, then SOP. Files and reports therefore always appear in that order, whatever
        /// order the targets came in. generateWithExternalAssets has already rejected empty and
        /// unknown target sets, and the trailing unit argument carries no data.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>> GenerateOutputs(Microsoft.FSharp.Collections.FSharpMap<string, ExternalLib3dGlbAsset> externalAssets, Melronor.Export.Abstractions.ExportSnapshot snapshot, Microsoft.FSharp.Collections.FSharpSet<string> targets, System.Text.Json.Nodes.JsonObject options, Microsoft.FSharp.Core.Unit unitVar)
        {
            // A null JsonNodeOptions, passed to each JsonValue.Create below so those values get
            // default node options.
            System.Text.Json.Nodes.JsonNodeOptions? x = null;
            var ir = snapshot.Ir;
            var stem = stemOf(snapshot);
            // Files from all stages collect here in stage order. This one list becomes both the
            // returned file list and the manifest's files array.
            var generated = new System.Collections.Generic.List<Melronor.Export.Abstractions.GeneratedFile>();
            // Named report entries, one per stage key, later turned into the reports object; the
            // keys used below are all distinct.
            var reports = new System.Collections.Generic.List<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>();
            // One lazily built scene ledger per request, shared by every target
            // that needs it.
            var target = "";
            // Everything from option parsing onward sits inside the try, so an error at any stage,
            // including a bad twinBinding, is returned as diagnostics instead of escaping. target
            // changes as each stage starts, so the diagnostic names the stage that failed. A
            // twinBinding error carries the empty target.
            try
            {
                Microsoft.FSharp.Core.FSharpOption<JsonObject> twinBinding;
                // The binding may come under the camelCase key or the snake_case key, and a JSON
                // null counts as absent. Two objects are rejected as a conflict. A non-object
                // under either key is rejected, even beside a valid object under the other. If
                // neither key is present, the result is None. Example: {"twin_binding": {}} alone
                // is accepted, while {"twinBinding": 5} fails.
                var twinBindingValue = options["twinBinding"];
                var twinBindingSnakeValue = options["twin_binding"];
                if (twinBindingValue is JsonObject twinBindingObject)
                {
                    if (twinBindingSnakeValue is JsonObject)
                    {
                        // All three rejections use ParamName "twinBinding", which has no EXPORT-E
                        // prefix, so diagnosticsOf reports them as invalid options.
                        throw new ArgumentException("Supply either twinBinding or twin_binding, not both.", "twinBinding");
                    }
                    if (twinBindingSnakeValue != null)
                    {
                        throw new ArgumentException("twinBinding must be an object", "twinBinding");
                    }
                    twinBinding = Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(twinBindingObject);
                }
                else if (twinBindingValue != null)
                {
                    throw new ArgumentException("twinBinding must be an object", "twinBinding");
                }
                else if (twinBindingSnakeValue is JsonObject twinBindingSnakeObject)
                {
                    twinBinding = Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(twinBindingSnakeObject);
                }
                else if (twinBindingSnakeValue != null)
                {
                    throw new ArgumentException("twinBinding must be an object", "twinBinding");
                }
                else
                {
                    // null is how FSharpOption represents None, so the ledger builder receives no
                    // binding.
                    twinBinding = null;
                }
                // These lazy values are computed at most once and only when first read. The ledger
                // is shared by the USDA, build-show and layout stages; the media options are
                // shared by the scene3d-html and film stages.
                var ledgerLazy = Microsoft.FSharp.Control.LazyExtensions.Create<SceneLedger>(new SceneLedgerBuilder(ir, twinBinding));
                var mediaChildOptions = Microsoft.FSharp.Control.LazyExtensions.Create<System.Text.Json.Nodes.JsonObject>(new MediaOptionsBuilder(snapshot, options));
                // Stays None unless a scene3d-html or build-show report carries
                // layout_verification. When both do, the build-show copy replaces the earlier one
                // because that stage runs later.
                Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonNode> layoutVerification = null;
                // Each stage below tests its own target groups on its own, so one request can run
                // any mix of stages.
                if ((adr(targets, usdaTargets)))
                {
                    target = "usda";
                    // Reading the ledger here builds it, and the later build-show and CAD stages
                    // reuse that same instance from the lazy value.
                    var ledger = ledgerLazy.Value;
                    // The legacy package is produced even in twin-binding mode, because the report
                    // reads its chapter count and duration in either case.
                    var legacy = OpenUsdAndGltfManifestEmitter.generate3dUsdAndCinematicPackage(ir);
                    // Only ledger mode "TWIN_BINDING" switches to the ledger renderer; every other
                    // mode writes the legacy text. rendererMode records which of the two produced
                    // the file.
                    var usda = string.Equals(ledger.ModeValue, "TWIN_BINDING") ? OpenUsdAndGltfManifestEmitter.renderLedgerUsda(ir, ledger) : legacy.usdaText;
                    var rendererMode = string.Equals(ledger.ModeValue, "TWIN_BINDING") ? "LEDGER_TWIN_BINDING" : "LEGACY_IDENTICAL";
                    var scene = Melronor.Export.Abstractions.GeneratedFiles.ofText("twin/" + ("digital_twin_scene.usda"), "text/plain;charset=utf-8", Melronor.Export.Abstractions.ExportProvenance.notRun, usda);
                    // The manifest is rendered from the scene file's encoded bytes, so it
                    // describes exactly the bytes written rather than the source string.
                    var manifest = OpenUsdAndGltfManifestEmitter.renderManifest(ir, ledger, scene.Bytes, rendererMode);
                    generated.Add(scene);
                    generated.Add(Melronor.Export.Abstractions.GeneratedFiles.ofJson("twin/" + ("digital_twin_scene.manifest.json"), Melronor.Export.Abstractions.ExportProvenance.notRun, (System.Text.Json.Nodes.JsonNode)manifest));
                    reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("usda", (System.Text.Json.Nodes.JsonNode)(Melronor.Export.Abstractions.EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("basis", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(rendererMode, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sceneId", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(ledger.SceneIdValue, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("ledgerMode", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(ledger.ModeValue, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("chapters", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(legacy.chapters.Length, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("durationSec", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(legacy.durationSec, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty)))))))));
                }
                // Requesting either the loose target or the zipped target triggers one render
                // here.
                if ((adr(targets, twinHtmlTargets) || adr(targets, twinZipTargets)))
                {
                    target = "scene3d-html";
                    // Reading mediaChildOptions builds the filtered, cloned option object once,
                    // and the film stage later reuses that same object.
                    var twin = OfflineThreeMediaEmitter.renderTwin(ir, mediaChildOptions.Value);
                    // The same mapped list feeds both the loose files and the archive. If both
                    // targets are requested, each file is emitted twice: once loose and once
                    // inside media/scene3d-export.zip.
                    var twinFiles = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Export.Abstractions.EngineeringArtifact, Melronor.Export.Abstractions.GeneratedFile>(TwinMediaArtifactMapper.Instance, twin.Artifacts);
                    if ((adr(targets, twinHtmlTargets)))
                    {
                        generated.AddRange((System.Collections.Generic.IEnumerable<Melronor.Export.Abstractions.GeneratedFile>)twinFiles);
                    }
                    if ((adr(targets, twinZipTargets)))
                    {
                        generated.Add(zipOf("media/scene3d-export.zip", twinFiles));
                    }
                    // Cloned before it is stored, because the node still belongs to twin.Report,
                    // which is itself cloned into the reports list below.
                    var twinLayout = twin.Report["layout_verification"];
                    if (twinLayout != null)
                    {
                        layoutVerification = Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonNode>.Some(twinLayout.DeepClone());
                    }
                    reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("scene3d-html", twin.Report.DeepClone()));
                }
                if ((adr(targets, buildShowHtmlTargets) || adr(targets, buildShowZipTargets)))
                {
                    target = "scene3d-build-html";
                    var ledger = ledgerLazy.Value;
                    // Unlike the twin and film stages, this stage gets freshly built build-show
                    // options and the external asset registry. The IExportProvider path passes
                    // that registry empty.
                    var build = OfflineBuildShowEmitter.renderBuildShowWithAssets(externalAssets, ir, ledger, buildShowOptions(snapshot, options));
                    var files = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Export.Abstractions.EngineeringArtifact, Melronor.Export.Abstractions.GeneratedFile>(BuildShowMediaArtifactMapper.Instance, build.Artifacts);
                    if ((adr(targets, buildShowHtmlTargets)))
                    {
                        generated.AddRange((System.Collections.Generic.IEnumerable<Melronor.Export.Abstractions.GeneratedFile>)files);
                    }
                    if ((adr(targets, buildShowZipTargets)))
                    {
                        generated.Add(zipOf("media/" + ("scene3d-build-export.zip"), files));
                    }
                    // Same capture as in the twin stage; because this stage runs second, it
                    // overwrites any layout_verification the twin stage stored.
                    var buildLayout = build.Report["layout_verification"];
                    if (buildLayout != null)
                    {
                        layoutVerification = Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonNode>.Some(buildLayout.DeepClone());
                    }
                    reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("scene3d-build-html", build.Report.DeepClone()));
                }
                if ((adr(targets, filmTargets) || adr(targets, filmZipTargets)))
                {
                    target = "film";
                    // The film report's layout_verification is not captured; only the cloned
                    // report is kept.
                    var film = OfflineThreeMediaEmitter.film(ir, mediaChildOptions.Value);
                    var filmFiles = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Export.Abstractions.EngineeringArtifact, Melronor.Export.Abstractions.GeneratedFile>(FilmMediaArtifactMapper.Instance, film.Artifacts);
                    if ((adr(targets, filmTargets)))
                    {
                        generated.AddRange((System.Collections.Generic.IEnumerable<Melronor.Export.Abstractions.GeneratedFile>)filmFiles);
                    }
                    if ((adr(targets, filmZipTargets)))
                    {
                        generated.Add(zipOf("media/film-export.zip", filmFiles));
                    }
                    reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("film", film.Report.DeepClone()));
                }
                // Built lazily after the media stages. LayoutModelBuilder reads ledgerLazy, so any
                // CAD target also builds the ledger, and the manifest's sceneLedger then holds the
                // ledger JSON.
                var layoutModel = Microsoft.FSharp.Control.LazyExtensions.Create<LayoutModel>(new LayoutModelBuilder(snapshot, options, ledgerLazy));
                // The three CAD formats are matched by exact target name rather than through
                // catalog groups.
                if ((targets.Contains("cad-3d-dwg") || targets.Contains("cad-3d-pdf") || targets.Contains("cad-3d-dxf")))
                {
                    var model = layoutModel.Value;
                    if ((targets.Contains("cad-3d-dwg")))
                    {
                        target = "cad-3d-dwg";
                        // buildDxfDocument is called once here for the DWG and again for the DXF,
                        // so each output gets its own document built from the same model.
                        generated.Add(Melronor.Export.Abstractions.DwgR2018Artifact.generatedFile("cad/" + stem + "-3d-layout.dwg", EquipmentLayoutCadEmitter.buildDxfDocument(model)));
                        // sheets and paperSpaceLayouts both come from sheetCount, and truncation
                        // is always reported as NONE.
                        reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("cad-3d-dwg", (System.Text.Json.Nodes.JsonNode)(Melronor.Export.Abstractions.EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("encoder", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("AC1032", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("dwgFormat", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("AC1032", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sheets", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(EquipmentLayoutCadEmitter.sheetCount(model), x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("paperSpaceLayouts", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(EquipmentLayoutCadEmitter.sheetCount(model), x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("scheduleRows", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(model.RowsStore.Length, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("ledgerMode", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(model.LedgerStore.ModeValue, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("paperSize", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(model.PaperCodeStore, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("truncation", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NONE", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty))))))))))));
                    }
                    if ((targets.Contains("cad-3d-dxf")))
                    {
                        target = "cad-3d-dxf";
                        var rawDxf = EquipmentLayoutCadEmitter.buildDxfDocument(model).ToBytes();
                        // The provenance comes from dxfStructural applied to the exact bytes
                        // written, so a file that fails its checks is still emitted, marked
                        // notRun.
                        generated.Add(Melronor.Export.Abstractions.GeneratedFiles.ofBytes("cad/" + stem + "-3d-layout.dxf", "image/vnd.dxf", dxfStructural(rawDxf), rawDxf));
                    }
                    if ((targets.Contains("cad-3d-pdf")))
                    {
                        target = "cad-3d-pdf";
                        var pdf = EquipmentLayoutCadEmitter.renderPdf(model);
                        // PDF output carries a fixed structural provenance label, and no check
                        // runs on the PDF bytes here.
                        generated.Add(Melronor.Export.Abstractions.GeneratedFiles.ofBytes("cad/" + stem + "-3d-layout.pdf", "application/pdf", Melronor.Export.Abstractions.ExportProvenance.structural("ISO7200-PDF-XREF-1"), pdf));
                    }
                    // One combined layout report is added whenever any CAD target ran. It comes in
                    // addition to the separate cad-3d-dwg entry when a DWG was requested.
                    reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("cad-3d-layout", (System.Text.Json.Nodes.JsonNode)(EquipmentLayoutCadEmitter.reportJson(model))));
                }
                if ((targets.Contains("sop-xlsx") || targets.Contains("sop-pdf") || targets.Contains("sop-html")))
                {
                    // All three SOP formats share the label "sop" and one built document, so a
                    // failure in any of them is reported as "sop".
                    target = "sop";
                    var document = AssemblySopEmitter.build(snapshot, options);
                    if ((targets.Contains("sop-xlsx")))
                    {
                        var rawXlsx = AssemblySopEmitter.renderXlsx(document);
                        generated.Add(Melronor.Export.Abstractions.GeneratedFiles.ofBytes("sop/" + ("artifact.sop.xlsx"), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", xlsxStructural(rawXlsx), rawXlsx));
                    }
                    if ((targets.Contains("sop-pdf")))
                    {
                        var rawPdf = AssemblySopEmitter.renderPdf(document);
                        generated.Add(Melronor.Export.Abstractions.GeneratedFiles.ofBytes("sop/" + ("artifact.sop.pdf"), "application/pdf", Melronor.Export.Abstractions.ExportProvenance.structural("ISO7200-PDF-XREF-1"), rawPdf));
                    }
                    if ((targets.Contains("sop-html")))
                    {
                        // The HTML form is written as UTF-8 text and left as notRun.
                        generated.Add(Melronor.Export.Abstractions.GeneratedFiles.ofText("sop/" + ("artifact.sop.html"), "text/html;charset=utf-8", Melronor.Export.Abstractions.ExportProvenance.notRun, AssemblySopEmitter.renderHtml(document)));
                    }
                    reports.Add(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sop", (System.Text.Json.Nodes.JsonNode)(AssemblySopEmitter.reportJson(document))));
                }
                // The snapshot's projection header pairs become string-valued entries, placed
                // right after the fixed metadata.
                var headerPairs = Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, string>, System.Tuple<string, System.Text.Json.Nodes.JsonNode>>(HeaderPairToJsonNode.Instance, Melronor.Export.Abstractions.SnapshotBuilder.projectionHeaderPairs(snapshot, "cad-twin-media"));
                // Targets are sorted before listing, so the same request always lists them in the
                // same order; service codes keep their catalog order.
                var metadata = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("schema", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("melronor.engineering.cad-twin-media/1", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("family", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("cad-twin-media", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("serviceCodes", Melronor.Export.Abstractions.EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<string, System.Text.Json.Nodes.JsonNode>(ServiceCodeToJsonNode.Instance, serviceCodes))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("project", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(ir.ProjectName, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("projectUid", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(ir.ProjectUid, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("targets", Melronor.Export.Abstractions.EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<string, System.Text.Json.Nodes.JsonNode>(TargetToJsonNode.Instance, Microsoft.FSharp.Collections.SeqModule.Sort<string>(targets)))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sourceHash", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(snapshot.NormalizedSourceHash, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sourceSha", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(snapshot.SourceCommitSha, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("buildCommit", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(snapshot.BuildCommit, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sealDigest", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(snapshot.SealDigest, x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty))))))))));
                // The live ledger when a target built it, otherwise a NOT_BUILT sentinel.
                var layoutEntries = layoutVerification != null ? Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("layout_verification", layoutVerification.Value), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty) : Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty;
                // The manifest keys come in this order: metadata, header pairs,
                // layout_verification when captured, sceneLedger, reports, files, then three fixed
                // status fields. IsValueCreated is checked instead of reading Value, so a request
                // for only film, scene3d-html or SOP targets does not build a ledger just for the
                // manifest.
                var result = Melronor.Export.Abstractions.EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Core.Operators.op_Append<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>(metadata, Microsoft.FSharp.Core.Operators.op_Append<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>(headerPairs, Microsoft.FSharp.Core.Operators.op_Append<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>(layoutEntries, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("sceneLedger", ledgerLazy.IsValueCreated ? (System.Text.Json.Nodes.JsonNode)SceneCoordinateProjector.ledgerJson(ledgerLazy.Value) : (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_BUILT", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("reports", (System.Text.Json.Nodes.JsonNode)(Melronor.Export.Abstractions.EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.SeqModule.ToList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>(reports)))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("files", Melronor.Export.Abstractions.EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<Melronor.Export.Abstractions.GeneratedFile, System.Text.Json.Nodes.JsonNode>(GeneratedFileManifestMapper.Instance, generated))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("offlineValidation", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("PER_FILE", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("vendorIdeImport", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_RUN", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("physicalAcceptance", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_RUN", x)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty))))))))));
                // Success always carries status READY, the family's service codes, and the files
                // in stage order.
                return Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>>.NewOk(new Melronor.Export.Abstractions.ExportFamilyOutput("cad-twin-media", serviceCodes, "READY", Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>.Some(result), Microsoft.FSharp.Collections.SeqModule.ToList<Melronor.Export.Abstractions.GeneratedFile>(generated)));
            }
            catch (Exception error)
            {
                // A failure in any stage discards every file produced before it and returns only
                // the diagnostic.
                return Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>>.NewError(diagnosticsOf(target, error));
            }
        }

        /// <summary>
        /// Generates the requested targets with a registry of external 3D assets;
        /// the plain provider passes an empty registry.
        /// </summary>
        public static Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>> generateWithExternalAssets(Microsoft.FSharp.Collections.FSharpMap<string, ExternalLib3dGlbAsset> externalAssets, Melronor.Export.Abstractions.ExportSnapshot snapshot, Microsoft.FSharp.Collections.FSharpSet<string> targets, System.Text.Json.Nodes.JsonObject validatedOptions)
        {
            // A null options object is treated as empty so that GenerateOutputs can index it.
            // Options are not validated again here.
            var options = validatedOptions ?? new System.Text.Json.Nodes.JsonObject();
            // Collects every requested name outside supportedTargets; the list comes from an F#
            // set, so the names are in sorted order.
            var unknown = Microsoft.FSharp.Collections.SetModule.ToList<string>(Microsoft.FSharp.Collections.SetModule.Filter<string>(UnsupportedTargetFilter.Instance, targets));
            // The empty case is tested first and yields one unsupported diagnostic with an empty
            // target name.
            if ((targets.IsEmpty))
            {
                return Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>>.NewError(Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Cons(Melronor.Export.Abstractions.ExportDiagnostics.unsupported("cad-twin-media", "", "No target was requested."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>.Empty));
            }
            // A non-empty F# list has a non-null TailOrNull, so this branch runs when any target
            // is unknown. Each unknown name gets its own diagnostic: {"usda", "gif", "mp3"} yields
            // two, for "gif" and "mp3", and nothing is generated.
            if ((unknown.TailOrNull != null))
            {
                return Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>>.NewError(Microsoft.FSharp.Collections.ListModule.Map<string, Melronor.Export.Abstractions.ExportDiagnostic>(UnsupportedTargetDiagnostic.Instance, unknown));
            }
            return GenerateOutputs(externalAssets, snapshot, targets, options, null);
        }

        /// <summary>Provider instance.</summary>
        public static Melronor.Export.Abstractions.IExportProvider provider
        {
            get
            {
                // Reads TargetCatalog.Provider on every access; no instance is held in this class.
                return TargetCatalog.Provider;
            }
        }

        /// <summary>
        /// Mapping function used by zipOf. It builds a new GeneratedFile from the old one's fields,
        /// passing FileName for both of the first two constructor arguments. It holds no state, so
        /// one shared Instance serves every call.
        /// </summary>
        [System.Serializable]
        internal sealed class GeneratedFileCopier : Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.GeneratedFile, Melronor.Export.Abstractions.GeneratedFile>
        {
            internal GeneratedFileCopier()
            {
            }

            public override Melronor.Export.Abstractions.GeneratedFile Invoke(Melronor.Export.Abstractions.GeneratedFile f)
            {
                return new Melronor.Export.Abstractions.GeneratedFile(f.FileName, f.FileName, f.ContentType, f.Bytes, f.Sha256, f.Provenance);
            }

            internal static readonly GeneratedFileCopier Instance = new GeneratedFileCopier();
        }

        /// <summary>
        /// Predicate for dxfStructural that holds the decoded DXF text and tests one section name.
        /// In DXF a section name follows group code 2, so "HEADER" must appear as its own line
        /// right after a line holding 2. The same word appearing elsewhere in other text does not
        /// match.
        /// </summary>
        [System.Serializable]
        internal sealed class DxfSectionChecker : Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public string textValue;

            internal DxfSectionChecker(string textValue)
            {
                this.textValue = textValue;
            }

            public override bool Invoke(string section)
            {
                return textValue.Contains("\n2\n" + section + "\n");
            }
        }

        /// <summary>
        /// Projects a (name, bytes) pair to its name. It holds no state and is shared through
        /// Instance.
        /// </summary>
        [System.Serializable]
        internal sealed class FileNameSelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, byte[]>, string>
        {
            internal FileNameSelector()
            {
            }

            public override string Invoke(System.Tuple<string, byte[]> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FileNameSelector Instance = new FileNameSelector();
        }

        [System.Serializable]
        internal sealed partial class SetMembershipFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            /// <summary>
            /// The set captured when the filter is created.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpSet<string> entries;

            internal SetMembershipFilter(Microsoft.FSharp.Collections.FSharpSet<string> entries)
            {
                this.entries = entries;
            }
        }

        /// <summary>
        /// Filter for generateWithExternalAssets. It returns true for any name outside
        /// supportedTargets, so the filtered set is exactly the unknown targets.
        /// </summary>
        [System.Serializable]
        internal sealed class UnsupportedTargetFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            internal UnsupportedTargetFilter()
            {
            }

            public override bool Invoke(string t)
            {
                return !supportedTargets.Contains(t);
            }

            internal static readonly UnsupportedTargetFilter Instance = new UnsupportedTargetFilter();
        }

        /// <summary>
        /// Turns each unknown target name into an unsupported diagnostic whose target field and
        /// message both carry the name, for example "Unsupported target: gif".
        /// </summary>
        [System.Serializable]
        internal sealed class UnsupportedTargetDiagnostic : Microsoft.FSharp.Core.FSharpFunc<string, Melronor.Export.Abstractions.ExportDiagnostic>
        {
            internal UnsupportedTargetDiagnostic()
            {
            }

            public override Melronor.Export.Abstractions.ExportDiagnostic Invoke(string t)
            {
                return Melronor.Export.Abstractions.ExportDiagnostics.unsupported("cad-twin-media", t, "Unsupported target: " + t);
            }

            internal static readonly UnsupportedTargetDiagnostic Instance = new UnsupportedTargetDiagnostic();
        }

        /// <summary>
        /// Deferred ledger construction behind ledgerLazy. It captures the IR and the parsed
        /// twinBinding, so the ledger is built only when a stage first reads it.
        /// </summary>
        [System.Serializable]
        internal sealed class SceneLedgerBuilder : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, SceneLedger>
        {
            public Melronor.Ir.ControlProjectIr Ir;

            public Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> twinBinding;

            internal SceneLedgerBuilder(Melronor.Ir.ControlProjectIr ir, Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> twinBinding)
            {
                this.Ir = ir;
                this.twinBinding = twinBinding;
            }

            public override SceneLedger Invoke(Microsoft.FSharp.Core.Unit unitVar)
            {
                return SceneCoordinateProjector.build(Ir, twinBinding);
            }
        }

        /// <summary>
        /// Deferred media option building behind mediaChildOptions. It keeps the snapshot and the
        /// full request options until the first media stage reads the value.
        /// </summary>
        [System.Serializable]
        internal sealed class MediaOptionsBuilder : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Text.Json.Nodes.JsonObject>
        {
            public Melronor.Export.Abstractions.ExportSnapshot snapshot;

            public System.Text.Json.Nodes.JsonObject options;

            internal MediaOptionsBuilder(Melronor.Export.Abstractions.ExportSnapshot snapshot, System.Text.Json.Nodes.JsonObject options)
            {
                this.snapshot = snapshot;
                this.options = options;
            }

            public override System.Text.Json.Nodes.JsonObject Invoke(Microsoft.FSharp.Core.Unit unitVar)
            {
                return CadTwinMediaExportProvider.mediaOptions(snapshot, options);
            }
        }

        /// <summary>
        /// Maps twin-scene artifacts into the media folder through artifactFile.
        /// </summary>
        [System.Serializable]
        internal sealed class TwinMediaArtifactMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.EngineeringArtifact, Melronor.Export.Abstractions.GeneratedFile>
        {
            internal TwinMediaArtifactMapper()
            {
            }

            public override Melronor.Export.Abstractions.GeneratedFile Invoke(Melronor.Export.Abstractions.EngineeringArtifact artifact)
            {
                return CadTwinMediaExportProvider.artifactFile("media", artifact);
            }

            internal static readonly TwinMediaArtifactMapper Instance = new TwinMediaArtifactMapper();
        }

        /// <summary>
        /// Same media-folder mapping as TwinMediaArtifactMapper, used for build-show artifacts, so
        /// build-show and twin files share the media folder.
        /// </summary>
        [System.Serializable]
        internal sealed class BuildShowMediaArtifactMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.EngineeringArtifact, Melronor.Export.Abstractions.GeneratedFile>
        {
            internal BuildShowMediaArtifactMapper()
            {
            }

            public override Melronor.Export.Abstractions.GeneratedFile Invoke(Melronor.Export.Abstractions.EngineeringArtifact artifact)
            {
                return CadTwinMediaExportProvider.artifactFile("media", artifact);
            }

            internal static readonly BuildShowMediaArtifactMapper Instance = new BuildShowMediaArtifactMapper();
        }

        /// <summary>
        /// Film artifacts also go to the media folder through artifactFile.
        /// </summary>
        [System.Serializable]
        internal sealed class FilmMediaArtifactMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.EngineeringArtifact, Melronor.Export.Abstractions.GeneratedFile>
        {
            internal FilmMediaArtifactMapper()
            {
            }

            public override Melronor.Export.Abstractions.GeneratedFile Invoke(Melronor.Export.Abstractions.EngineeringArtifact artifact)
            {
                return CadTwinMediaExportProvider.artifactFile("media", artifact);
            }

            internal static readonly FilmMediaArtifactMapper Instance = new FilmMediaArtifactMapper();
        }

        /// <summary>
        /// Deferred layout model behind layoutModel. Invoking it reads ledgerLazy.Value, so
        /// building the model also builds the shared ledger if no earlier stage did.
        /// </summary>
        [System.Serializable]
        internal sealed class LayoutModelBuilder : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, LayoutModel>
        {
            public Melronor.Export.Abstractions.ExportSnapshot snapshot;

            public System.Text.Json.Nodes.JsonObject options;

            public System.Lazy<SceneLedger> ledgerLazy;

            internal LayoutModelBuilder(Melronor.Export.Abstractions.ExportSnapshot snapshot, System.Text.Json.Nodes.JsonObject options, System.Lazy<SceneLedger> ledgerLazy)
            {
                this.snapshot = snapshot;
                this.options = options;
                this.ledgerLazy = ledgerLazy;
            }

            public override LayoutModel Invoke(Microsoft.FSharp.Core.Unit unitVar)
            {
                return EquipmentLayoutCadEmitter.buildModel(snapshot, ledgerLazy.Value, options);
            }
        }

        /// <summary>
        /// Converts each (header, value) pair from projectionHeaderPairs into a key and a string
        /// JSON node for the manifest.
        /// </summary>
        [System.Serializable]
        internal sealed class HeaderPairToJsonNode : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, string>, System.Tuple<string, System.Text.Json.Nodes.JsonNode>>
        {
            internal HeaderPairToJsonNode()
            {
            }

            public override System.Tuple<string, System.Text.Json.Nodes.JsonNode> Invoke(System.Tuple<string, string> tupledArg)
            {
                var h = tupledArg.Item1;
                var v = tupledArg.Item2;
                return new System.Tuple<string, System.Text.Json.Nodes.JsonNode>(h, (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(v));
            }

            internal static readonly HeaderPairToJsonNode Instance = new HeaderPairToJsonNode();
        }

        /// <summary>
        /// Wraps each service code as a JSON string for the serviceCodes array.
        /// </summary>
        [System.Serializable]
        internal sealed class ServiceCodeToJsonNode : Microsoft.FSharp.Core.FSharpFunc<string, System.Text.Json.Nodes.JsonNode>
        {
            internal ServiceCodeToJsonNode()
            {
            }

            public override System.Text.Json.Nodes.JsonNode Invoke(string value)
            {
                return System.Text.Json.Nodes.JsonValue.Create(value);
            }

            internal static readonly ServiceCodeToJsonNode Instance = new ServiceCodeToJsonNode();
        }

        /// <summary>
        /// Wraps each sorted target name as a JSON string for the targets array.
        /// </summary>
        [System.Serializable]
        internal sealed class TargetToJsonNode : Microsoft.FSharp.Core.FSharpFunc<string, System.Text.Json.Nodes.JsonNode>
        {
            internal TargetToJsonNode()
            {
            }

            public override System.Text.Json.Nodes.JsonNode Invoke(string value)
            {
                return System.Text.Json.Nodes.JsonValue.Create(value);
            }

            internal static readonly TargetToJsonNode Instance = new TargetToJsonNode();
        }

        /// <summary>
        /// Produces one manifest entry per generated file, labelled with the family id, in the
        /// order the files were generated.
        /// </summary>
        [System.Serializable]
        internal sealed class GeneratedFileManifestMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.GeneratedFile, System.Text.Json.Nodes.JsonNode>
        {
            internal GeneratedFileManifestMapper()
            {
            }

            public override System.Text.Json.Nodes.JsonNode Invoke(Melronor.Export.Abstractions.GeneratedFile f)
            {
                return Melronor.Export.Abstractions.GeneratedFiles.manifestEntry("cad-twin-media", f);
            }

            internal static readonly GeneratedFileManifestMapper Instance = new GeneratedFileManifestMapper();
        }

        /// <summary>
        /// IExportProvider view of the static provider. The family id is the fixed string
        /// "cad-twin-media", the code and target sets come from the static properties, and both
        /// operations delegate to the static methods.
        /// </summary>
        [System.Serializable]
        internal sealed class CadTwinMediaProviderAdapter : Melronor.Export.Abstractions.IExportProvider
        {
            string Melronor.Export.Abstractions.IExportProvider.FamilyId
            {
                get
                {
                    return "cad-twin-media";
                }
            }

            Microsoft.FSharp.Collections.FSharpList<string> Melronor.Export.Abstractions.IExportProvider.ServiceCodes
            {
                get
                {
                    return serviceCodes;
                }
            }

            Microsoft.FSharp.Collections.FSharpSet<string> Melronor.Export.Abstractions.IExportProvider.SupportedTargets
            {
                get
                {
                    return supportedTargets;
                }
            }

            Microsoft.FSharp.Collections.FSharpSet<string> Melronor.Export.Abstractions.IExportProvider.SupportedSingleFormats
            {
                get
                {
                    return supportedSingleFormats;
                }
            }

            Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>> Melronor.Export.Abstractions.IExportProvider.ValidateOptions(System.Text.Json.Nodes.JsonObject familyOptions)
            {
                // Delegates to validateOptions without change.
                return validateOptions(familyOptions);
            }

            Microsoft.FSharp.Core.FSharpResult<Melronor.Export.Abstractions.ExportFamilyOutput, Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportDiagnostic>> Melronor.Export.Abstractions.IExportProvider.Generate(Melronor.Export.Abstractions.ExportSnapshot snapshot, Microsoft.FSharp.Collections.FSharpSet<string> targets, System.Text.Json.Nodes.JsonObject validatedOptions)
            {
                // Always supplies an empty asset map, so build-show rendering through this
                // interface receives no external assets.
                return generateWithExternalAssets(Microsoft.FSharp.Collections.MapModule.Empty<string, ExternalLib3dGlbAsset>(), snapshot, targets, validatedOptions);
            }
        }
    }
}
