// melronor.artifact.export through the host's export pipeline: the bundle targets
// (sdf, plc, the seven PLC vendors, hmi, scene3d, aas, docs) are computed by the host's own
// pipeline (CompileForArtifacts, BuildArtifactEntries, GetBundleFile, the Try*Bundle generators,
// ResolveTargetProfile, CollectAddressCollisionDiagnostics and the Build*UserFbSummary functions),
// "engineering" is the package of the families EngineeringExports.select names, and every other
// target goes through StudioArtifactExport as before. The files land in the artifact store
// (artifactStoreDir/<source sha hex>/<file>), where melronor.artifact.get reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.AasxBundle;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.HmiScada;
using Melronor.Export.PlcVendors.BeckhoffTwincat;
using Melronor.Export.PlcVendors.CodesysV3;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Melronor.Export.PlcVendors.OmronSysmac;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Export.Registry;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>The targets of the host's bundle pipeline: the keys GetBundleFile knows.</summary>
            private static readonly FSharpSet<string> hostBundleTargets = new FSharpSet<string>(new[]
            {
                "sdf", "plc", "xgi", "tia", "gxw3", "l5x", "sysmac", "codesys", "twincat", "hmi", "scene3d", "aas", "docs"
            });

            /// <summary>
            /// The synchronous export of melronor.artifact.export: every target of the compiled
            /// source, each file written to the artifact store (unless zero-retention is on) and
            /// registered as a melronor://artifacts resource. The first failing target's (code,
            /// message) is returned.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> exportArtifactTargets(string source, SdfDocument sdf, ControlProjectIr ir, JsonObject sdfObj, FSharpList<string> targets, FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject p = payloadOpt == null ? null : payloadOpt.Value;
                bool includeHtml = p != null && p["includeHtml"] is JsonValue v && v.TryGetValue<bool>(out bool inc) && inc;
                string commit = Operators.DefaultArg(this.buildCommitOpt, "");
                string sourceSha = HostSerializers.computeSha256Hex(source);
                string hex = tryNormalizeArtifactSha(sourceSha).Value;
                string normSource = SnapshotBuilder.normalizeSource(source);
                int dt = Math.Max(1, ir.ScanPeriodMs);
                var compiled = FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewOk(new Tuple<SdfDocument, ControlProjectIr>(sdf, ir));
                var result = new JsonObject();

                // (format, stored name, file name, mime type, bytes) of every file, in target order.
                var files = new List<Tuple<string, string, string, string, byte[]>>();
                FSharpSet<string> bundleTargets = SetModule.Intersect(new FSharpSet<string>(targets), hostBundleTargets);
                bool bundleDone = false;
                foreach (string target in targets)
                {
                    if (hostBundleTargets.Contains(target))
                    {
                        if (bundleDone) continue;
                        bundleDone = true;
                        var bundle = this.exportHostBundle(source, normSource, sdf, ir, sdfObj, bundleTargets, hex, commit, payloadOpt, result);
                        if (bundle.IsError) return FSharpResult<JsonObject, Tuple<string, string>>.NewError(bundle.ErrorValue);
                        files.AddRange(bundle.ResultValue);
                        continue;
                    }
                    JsonObject eo = exportOptionsForTarget(target, p);
                    var exported = string.Equals(target, "engineering", StringComparison.Ordinal)
                        ? exportEngineeringPackage(source, normSource, sdf, ir, commit, eo, FSharpList<string>.Cons(target, FSharpList<string>.Empty))
                        : StudioArtifactExport.ExportStudioArtifact(null, commit, source, target, eo, normSource, dt, compiled, null);
                    if (exported.IsError) return FSharpResult<JsonObject, Tuple<string, string>>.NewError(exported.ErrorValue);
                    StudioArtifactExportResult file = exported.ResultValue;
                    files.Add(Tuple.Create(file.Format, file.FileName, file.FileName, file.MimeType, file.Bytes));
                    // The short names artifact.get resolves (grafcet-svg -> grafcet.svg, aasx ->
                    // project.aasx, ...) find the file under that name too.
                    string shortName = resolveArtifactAlias(target);
                    if (!string.Equals(shortName, target, StringComparison.Ordinal) && !string.Equals(shortName, file.FileName, StringComparison.Ordinal))
                        files.Add(Tuple.Create(file.Format, shortName, file.FileName, file.MimeType, file.Bytes));
                }

                bool persist = !HostPrivacy.hasExplicitZeroRetentionOptIn();
                var artifacts = new JsonArray();
                string firstUri = null;
                foreach (var f in files)
                {
                    if (persist)
                    {
                        string dir = Path.Combine(artifactStoreDir, hex);
                        Directory.CreateDirectory(dir);
                        File.WriteAllBytes(Path.Combine(dir, f.Item2), f.Item5);
                    }
                    if (!string.Equals(f.Item2, f.Item3, StringComparison.Ordinal)) { exportedArtifactShortNames[hex + "/" + f.Item3] = f.Item2; continue; }
                    artifacts.Add(this.artifactEntry(f.Item1, f.Item3, f.Item4, sha256BytesHexPrefixed(f.Item5), f.Item5, includeHtml, ref firstUri));
                }

                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(artifactResult(result, sourceSha, sdfObj, commit, firstUri, artifacts));
            }

            /// <summary>
            /// The engineering options one target takes: the payload's engineeringOptions, with
            /// grafcetOptions as the grafcet section of the GRAFCET targets, dppOptions as the dpp
            /// section of dpp-aasx, twinBinding in the scene3d-html and film sections
            /// (EnsureTwinBindingDefaults), the Build Show options
            /// (options, twinBinding, buildShowOptions) as the scene3d-build-html section of the
            /// Build Show targets, and language/lang as the target's default language.
            /// </summary>
            private static JsonObject exportOptionsForTarget(string target, JsonObject p)
            {
                JsonObject eo = p != null && p["engineeringOptions"] is JsonObject e ? e.DeepClone().AsObject() : new JsonObject();
                if (p == null) return eo;
                if (target.StartsWith("grafcet", StringComparison.Ordinal) && p["grafcetOptions"] is JsonObject g && !eo.ContainsKey("grafcet"))
                {
                    eo["grafcet"] = g.DeepClone();
                }
                if ((string.Equals(target, "dpp-aasx") || string.Equals(target, "product.dpp.aasx")) && p["dppOptions"] is JsonObject dpp && !eo.ContainsKey("dpp"))
                {
                    eo["dpp"] = dpp.DeepClone();
                }
                if ((p["twinBinding"] ?? p["twin_binding"]) is JsonObject topTwin && EngineeringExports.isTarget(target))
                {
                    EnsureTwinBindingDefaults(EngineeringExports.select(FSharpList<string>.Cons(target, FSharpList<string>.Empty)), eo, FSharpOption<JsonObject>.Some(topTwin), null);
                }
                if (string.Equals(target, "scene3d-build-html") || string.Equals(target, "scene3d-build-zip"))
                {
                    JsonObject show = p["options"] is JsonObject o ? o.DeepClone().AsObject() : new JsonObject();
                    JsonNode twin = p["twinBinding"] ?? p["twin_binding"];
                    if (twin is JsonObject && !show.ContainsKey("twinBinding") && !show.ContainsKey("twin_binding"))
                        show["twinBinding"] = twin.DeepClone();
                    if (p["buildShowOptions"] is JsonObject bs && !show.ContainsKey("buildShow"))
                        show["buildShow"] = bs.DeepClone();
                    if (show.Count > 0 && !eo.ContainsKey("scene3d-build-html"))
                        eo["scene3d-build-html"] = show;
                }
                // "engineering" is the package the studio names engineering-zip.
                string lang = firstPayloadString(FSharpOption<JsonObject>.Some(p), "language", "lang");
                string fmt = string.Equals(target, "engineering") ? "engineering-zip" : target;
                return lang.Length > 0 ? StudioArtifactExport.applyLanguageDefault(fmt, FSharpOption<string>.Some(lang), eo) : eo;
            }

            /// <summary>
            /// "engineering": the families EngineeringExports.select expands the targets to, each
            /// generated on one snapshot and packed into one archive.
            /// </summary>
            private static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> exportEngineeringPackage(string source, string normSource, SdfDocument sdf, ControlProjectIr ir, string commit, JsonObject eo, FSharpList<string> engineeringTargets)
            {
                try
                {
                    FSharpList<string> families = EngineeringExports.select(engineeringTargets);
                    string stem = SnapshotBuilder.cleanStem(!string.IsNullOrWhiteSpace(ir.ProjectName) ? ir.ProjectName : "flow");
                    ExportSnapshot snapshot = SnapshotBuilder.buildFromCompiled(new SnapshotBuilder.SnapshotInput(source, FSharpOption<string>.Some(stem), Math.Max(1, ir.ScanPeriodMs), "", commit, null), sdf, ir);
                    string sourceHash = "sha256:" + Convert.ToHexString(SHA256.HashData(new UTF8Encoding(false).GetBytes(normSource))).ToLowerInvariant();
                    JsonObject envelope = EngineeringExports.resolveEnvelopeForFamilies(families, eo);
                    FSharpList<Tuple<string, EngineeringExport>> exports = ListModule.Map(new StudioArtifactExport.EngineeringExportByFamily(commit, snapshot, sourceHash, "engineering-zip", envelope), families);
                    EngineeringArtifact package = EngineeringExports.package(exports);
                    return StudioArtifactExport.CreateExportResult("engineering", package.FileName, package.ContentType, package.Bytes);
                }
                catch (Exception ex)
                {
                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(Tuple.Create(exportErrorCodeOf(ex), ex.Message));
                }
            }

            /// <summary>The export code of a generator failure, as StudioArtifactExport maps them.</summary>
            private static string exportErrorCodeOf(Exception ex)
            {
                if (ex is TypedPlcIr.NumericProfileUnsupported) return "PLC_NUMERIC_PROFILE_UNSUPPORTED";
                if (ex is ArgumentException a && a.ParamName != null)
                {
                    if (string.Equals(a.ParamName, "ENGINEERING_PROVENANCE_READONLY")) return "EXPORT-E400_PROVENANCE_READONLY";
                    if (string.Equals(a.ParamName, "ENGINEERING_TITLEBLOCK_MISMATCH")) return "EXPORT-E400_TITLEBLOCK_MISMATCH";
                    if (a.ParamName.StartsWith("ENGINEERING_", StringComparison.Ordinal) || a.ParamName.StartsWith("EXPORT-E400", StringComparison.Ordinal)) return "EXPORT-E400_INVALID_OPTIONS";
                }
                return "EXPORT-E422_EMIT_FAILED";
            }

            /// <summary>The mime type of a bundle file, by its extension.</summary>
            private static string bundleFileMimeType(string fileName)
            {
                switch (Path.GetExtension(fileName).ToLowerInvariant())
                {
                    case ".json": return "application/json";
                    case ".html": return "text/html;charset=utf-8";
                    case ".svg": return "image/svg+xml";
                    case ".csv": return "text/csv";
                    case ".xml":
                    case ".xgwx":
                    case ".l5x": return "application/xml";
                    default: return "text/plain;charset=utf-8";
                }
            }

            /// <summary>
            /// The bundle targets of one request: the files of each requested category of
            /// BuildArtifactEntries and, per requested vendor, its GetBundleFile file and
            /// user-FB summary. Only what the requested targets need is computed.
            /// </summary>
            private FSharpResult<List<Tuple<string, string, string, string, byte[]>>, Tuple<string, string>> exportHostBundle(string source, string normSource, SdfDocument sdf, ControlProjectIr ir, JsonObject sdfObj, FSharpSet<string> requested, string hex, string commit, FSharpOption<JsonObject> payloadOpt, JsonObject resultObj)
            {
                try
                {
                    FSharpSet<string> one(string k) => SetModule.Singleton(k);
                    var targetRequest = FSharpResult<FSharpOption<FSharpSet<string>>, string>.NewOk(FSharpOption<FSharpSet<string>>.Some(requested));
                    FSharpResult<string, string> profile = ResolveTargetProfile(payloadOpt, targetRequest, one("xgi"), one("tia"), one("gxw3"), one("l5x"), one("sysmac"), one("codesys"), one("twincat"), null);
                    if (profile.IsError)
                        return FSharpResult<List<Tuple<string, string, string, string, byte[]>>, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_INVALID_ARGUMENT", profile.ErrorValue));

                    var vendorProg = new Lazy<VendorUserFbProgram>(() => VendorUserFbIr.lower(FSharpOption<SdfDocument>.Some(sdf), ir));
                    var xgiProg = new Lazy<VendorUserFbProgram>(() => VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(sdf), ir));
                    var addrProg = new Lazy<VendorUserFbProgram>(() => VendorUserFbIr.lowerForAddressValidation(FSharpOption<SdfDocument>.Some(sdf), ir));
                    var collisions = CollectAddressCollisionDiagnostics(targetRequest, one("xgi"), one("tia"), one("gxw3"), one("l5x"), one("sysmac"), one("codesys"), one("twincat"), one("plc"), vendorProg, xgiProg, addrProg, null);
                    if (collisions.IsError)
                        return FSharpResult<List<Tuple<string, string, string, string, byte[]>>, Tuple<string, string>>.NewError(Tuple.Create(collisions.ErrorValue.Item1.Code, collisions.ErrorValue.Item1.Message));

                    var xgiFb = new Lazy<XgiUserFbBundle>(() => XgiUserFbEmitter.renderBundle(xgiProg.Value, ir.ProjectName));
                    var tiaFb = new Lazy<TiaUserFbBundle>(() => TiaUserFbEmitter.generate(sdf, ir));
                    var gxw3Fb = new Lazy<Gxw3UserFbBundle>(() => MitsubishiGxw3Emitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName));
                    var l5xFb = new Lazy<RockwellL5xAoiBundle>(() => RockwellL5xAoiEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName));
                    var sysmacFb = new Lazy<OmronSysmacBundle>(() => OmronSysmacEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName));
                    var codesysFb = new Lazy<CodesysUserFbBundle>(() => CodesysUserFbEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName));
                    var twincatFb = new Lazy<BeckhoffTwincatBundle>(() => BeckhoffTwincatEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName));

                    // Each text only when a requested category needs it; the others stay empty and
                    // their entries are filtered out below.
                    bool wants(string k) => requested.Contains(k);
                    bool plc = wants("plc"), hmi = wants("hmi");
                    Tuple<string, string, string, JsonObject> plcTexts = plc ? CompileForArtifacts(normSource, ir, null) : null;
                    ExportSnapshot snapshot = hmi ? SnapshotBuilder.buildFromCompiled(new SnapshotBuilder.SnapshotInput(source, null, Math.Max(1, ir.ScanPeriodMs), "", commit, null), sdf, ir) : null;
                    FSharpOption<string> opcUaOpt = null;
                    if (hmi)
                    {
                        FSharpResult<string, FSharpList<ExportDiagnostic>> nodeSet = AasxEngineeringArtifacts.tryGenerateNodeSetText(snapshot);
                        if (nodeSet.IsOk) opcUaOpt = FSharpOption<string>.Some(nodeSet.ResultValue);
                    }
                    FSharpOption<SiemensOpennessBundle> s7 = plc ? TryGenerateSiemensOpennessBundle(ir, false, null) : null;
                    var entries = BuildArtifactEntries(
                        wants("sdf") ? sdfObj.ToJsonString(HostSerializers.jsonOptions) : "",
                        plc && string.Equals(profile.ResultValue, "LS_XG5000_XGI_COMPACT/1") ? FSharpOption<LsXg5000CompactFiles>.Some(LsXg5000BundleEmitter.generateCompactBundleWithSpans(FSharpOption<SdfDocument>.Some(sdf), ir).Item1) : null,
                        plc ? plcTexts.Item1 : "",
                        plc ? plcTexts.Item2 : "",
                        plc ? TryGenerateLsXg5000Bundle(ir, false, null) : null,
                        s7 == null ? null : FSharpOption<string>.Some(s7.Value.SclProgram),
                        s7 == null ? null : FSharpOption<string>.Some(s7.Value.FlgNetLadXml),
                        hmi ? AasxPackageEngine.normalizeLf(WebHmiHtmlEmitter.generateHmiPackage(ir).HmiHtml) : "",
                        opcUaOpt,
                        wants("docs") ? this.timingSvgForExport(ir, normSource, commit, payloadOpt) : "",
                        wants("scene3d") ? AasxPackageEngine.normalizeLf(OpenUsdAndGltfManifestEmitter.generate3dUsdAndCinematicPackage(ir).UsdaText) : "",
                        wants("aas") ? this.aasSubmodelsJsonForExport(source, sdf, ir) : "",
                        null);

                    var files = new List<Tuple<string, string, string, string, byte[]>>();
                    var utf8 = new UTF8Encoding(false);
                    foreach (Tuple<string, string, string> e in entries)
                    {
                        if (requested.Contains(e.Item1))
                            files.Add(Tuple.Create(e.Item1, e.Item2, e.Item2, bundleFileMimeType(e.Item2), utf8.GetBytes(e.Item3)));
                    }
                    foreach (string k in new[] { "xgi", "tia", "gxw3", "l5x", "sysmac", "codesys", "twincat" })
                    {
                        if (!requested.Contains(k)) continue;
                        Tuple<string, string> file = GetBundleFile(xgiFb, tiaFb, gxw3Fb, l5xFb, sysmacFb, codesysFb, twincatFb, "", "", "", "", "", "", k);
                        files.Add(Tuple.Create(k, file.Item1, file.Item1, bundleFileMimeType(file.Item1), utf8.GetBytes(file.Item2)));
                    }
                    if (requested.Contains("xgi")) BuildXgiUserFbSummary(resultObj, hex, xgiFb, null);
                    if (requested.Contains("tia")) BuildTiaUserFbSummary(resultObj, hex, tiaFb, null);
                    if (requested.Contains("gxw3")) BuildGxw3UserFbSummary(resultObj, hex, gxw3Fb, null);
                    if (requested.Contains("l5x")) BuildRockwellL5xAoiSummary(resultObj, hex, l5xFb, null);
                    if (requested.Contains("sysmac")) BuildOmronSysmacUserFbSummary(resultObj, hex, sysmacFb, null);
                    if (requested.Contains("codesys")) BuildCodesysUserFbSummary(resultObj, hex, codesysFb, null);
                    if (requested.Contains("twincat")) BuildBeckhoffTwincatUserFbSummary(resultObj, hex, twincatFb, null);
                    return FSharpResult<List<Tuple<string, string, string, string, byte[]>>, Tuple<string, string>>.NewOk(files);
                }
                catch (Exception ex)
                {
                    string message = ex is TypedPlcIr.NumericProfileUnsupported numeric ? numeric.Data0 : ex.Message;
                    return FSharpResult<List<Tuple<string, string, string, string, byte[]>>, Tuple<string, string>>.NewError(Tuple.Create(exportErrorCodeOf(ex), message));
                }
            }

            /// <summary>
            /// The ISO 7200 timing sheet of the docs target, with the timing options (and default
            /// language) of the request, as the studio's timing-svg export reads them.
            /// </summary>
            private string timingSvgForExport(ControlProjectIr ir, string normSource, string commit, FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject eo = exportOptionsForTarget("timing-svg", payloadOpt == null ? null : payloadOpt.Value);
                string sourceHash = "sha256:" + Convert.ToHexString(SHA256.HashData(new UTF8Encoding(false).GetBytes(normSource))).ToLowerInvariant();
                JsonObject envelope = EngineeringExports.resolveEnvelopeForFamilies(FSharpList<string>.Cons("timing", FSharpList<string>.Empty), eo);
                JsonObject options = EngineeringExports.optionsFor(envelope, "timing", sourceHash, "", commit);
                return AasxPackageEngine.normalizeLf(TimingAndHandshakeEmitter.timingIso7200SvgOrInconclusive(ir, options).Item1);
            }

            /// <summary>
            /// The type 2 AAS environment (the seven project submodels SM_01..07 and the per-system
            /// ones) of the aas target, over the workspace verification of the IR.
            /// </summary>
            private string aasSubmodelsJsonForExport(string source, SdfDocument sdf, ControlProjectIr ir)
            {
                VerificationReport report = this.verifyForWorkspace(ir);
                var env = AasType2Model.buildType2Environment(FSharpOption<SdfDocument>.Some(sdf), ir, report, SandboxPolicy.computeSandboxPromotion(ir, report),
                    FSharpOption<string>.Some(HostSerializers.computeSha256Hex(source)), null, null, null, null, null, 0, null,
                    MapModule.Empty<string, FSharpList<Tuple<string, string, string, string>>>());
                return AasType2Model.environmentToIdtaJson(FSharpList<AasShellDoc>.Cons(env.Item1, env.Item2), ListModule.Append(env.Item3, env.Item4));
            }
        }
    }
}
