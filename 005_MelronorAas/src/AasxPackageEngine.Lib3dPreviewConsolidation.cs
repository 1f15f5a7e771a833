/*
 * Turns a DS2 source that describes a Lib3D 3D preview into an equipment library source plus an
 * updated twin-binding JSON, and reports "no result" as null whenever the source does not qualify
 * or anything fails. It also covers several package tasks. It parses and analyzes DS2 into a
 * document or a (code, message) error. It maps package entry paths to kind names. It assembles the
 * AASX zip and its build record. It escapes comment text. The engineering artifact provider is not
 * held here but in a static field of AasSharedData, so every reader and registrar shares that one
 * value.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Runtime;
using Melronor.Ir;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// A fresh literal on each read; it is the same path ClassifyEntryPath maps to "HmiTagsJson",
    /// so the two must be changed together.
    /// </summary>
    public static string engineeringHmiTagsPath => "aasx/files/03_hmi_scada/hmi-tags.json";

    /// <summary>
    /// Returns null (F# None) for blank input, for input that is not a qualifying preview project,
    /// and for any exception raised while parsing or consolidating, so callers can simply fall back
    /// to the unconsolidated source.
    /// </summary>
    public static FSharpOption<Tuple<string, FSharpOption<string>>> tryConsolidateLib3dPreviewDs2(string rawSource, FSharpOption<string> twinBindingJsonOpt)
    {
        if (string.IsNullOrWhiteSpace(rawSource)) return null;
        // A cheap case-insensitive substring test that skips parsing for sources that cannot carry
        // the Lib3D_ project prefix anywhere.
        if (rawSource.IndexOf("Lib3D_", StringComparison.OrdinalIgnoreCase) < 0) return null;
        // Drops one leading U+FEFF byte order mark so the parser does not see it as text.
        string rawLocalProt = rawSource.StartsWith("\uFEFF", StringComparison.Ordinal) ? rawSource.Substring(1) : rawSource;
        // The normalized text is what both the parser and ecv receive.
        string local = normalizeLf(rawLocalProt);
        try {
            // Only the document is used; analysis diagnostics are ignored here, unlike
            // ParseAnalyzeOrError, so warnings or errors alone do not block consolidation.
            var pairOpt = CoreEngine.parseAndAnalyzeDs2(local);
            var anal = pairOpt.Item1;
            // All three must hold: the name has the prefix, there are at least two systems, and
            // every system passes ReservedSystemDeclPredicate; a project with a single system
            // returns null.
            if (!anal.Project.Name.StartsWith("Lib3D_", StringComparison.OrdinalIgnoreCase) || anal.Project.Systems.Length <= 1
                || !ListModule.ForAll<SystemDecl>((FSharpFunc<SystemDecl, bool>)AasxPackageEngine.ReservedSystemDeclPredicate.Instance, anal.Project.Systems)) {
                return null;
            }
            return ecv(twinBindingJsonOpt, local, anal, null);
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Folds a Lib3D preview project (only Reference, Preview and JointN systems) into one
    /// equipment library system: one joint per JointN system, its limits from the twin binding's
    /// "joints" entry of the same id, and a motion binding per joint limit in the twin binding.
    /// </summary>
    internal static FSharpOption<Tuple<string, FSharpOption<string>>> ecv(FSharpOption<string> twinBindingJsonOpt, string local, SdfDocument anal, Unit unitVar) {
        // The caller guarantees the "Lib3D_" prefix; on any other name this Substring would cut
        // the wrong characters, or throw on names shorter than six characters.
        string projectName = anal.Project.Name;
        // Example: "Lib3D_ Arm " gives "Arm"; a bare "Lib3D_" trims to empty and becomes
        // "equipment".
        string cleanId = projectName.Substring("Lib3D_".Length).Trim();
        if (string.IsNullOrWhiteSpace(cleanId)) cleanId = "equipment";
        // This identifier names the generated system and is later written as the twin binding's
        // boundSystem.
        string sysIdent = ToPascalIdentifier(cleanId, 1);
        System.Text.Json.Nodes.JsonObject twinObj = null;
        if (twinBindingJsonOpt != null && !string.IsNullOrWhiteSpace(twinBindingJsonOpt.Value)) {
            // Malformed JSON, or a root that is not an object (an array, say), is treated as no
            // twin binding rather than as an error.
            try { twinObj = System.Text.Json.Nodes.JsonNode.Parse(twinBindingJsonOpt.Value) as System.Text.Json.Nodes.JsonObject; } catch (Exception) { twinObj = null; }
        }
        if (twinObj == null) {
            // The fallback object carries only the schema tag, so consolidation still works
            // without a twin binding and yields empty joint limits.
            twinObj = new System.Text.Json.Nodes.JsonObject();
            twinObj["schema"] = "melronor-twin-binding/1";
        }
        // Twin bindings as (targetJoint, bindingMode, object), the list ParseJointSpec matches joints in.
        var bindingsById = new System.Collections.Generic.List<Tuple<string, string, System.Text.Json.Nodes.JsonObject>>();
        // A missing or non-array "bindings" leaves the list empty; non-object entries are skipped
        // silently.
        if (twinObj["bindings"] is System.Text.Json.Nodes.JsonArray bindingsArr) {
            foreach (var node in bindingsArr) {
                if (node is System.Text.Json.Nodes.JsonObject bo) {
                    bindingsById.Add(new Tuple<string, string, System.Text.Json.Nodes.JsonObject>(GetJsonStringValue(bo, "targetJoint").Trim(), GetJsonStringValue(bo, "bindingMode").Trim(), bo));
                }
            }
        }
        // Per-joint spec tuples built by ParseJointSpec; Item1 and Item4 to Item6 are forwarded
        // later to AddMotionBindings.
        var jointSpecs = new System.Collections.Generic.List<Tuple<string, string, string, double, double, double, System.Text.Json.Nodes.JsonObject, Tuple<FSharpOption<System.Text.Json.Nodes.JsonObject>>>>();
        foreach (SystemDecl sys in anal.Project.Systems) {
            // Only names of the form Joint followed by digits, in any case, count: "joint3"
            // qualifies, "Joint" and "Joint3A" do not; project order is kept.
            if (!Regex.IsMatch(sys.Name, "^Joint\\d+$", RegexOptions.IgnoreCase)) continue;
            // Stays empty when no "joints" entry matches, so ParseJointSpec receives an empty
            // object rather than null.
            System.Text.Json.Nodes.JsonObject jointJo = new System.Text.Json.Nodes.JsonObject();
            if (twinObj["joints"] is System.Text.Json.Nodes.JsonArray jointsArr) {
                foreach (var node in jointsArr) {
                    if (node is System.Text.Json.Nodes.JsonObject jo) {
                        string jid = GetJsonStringValue(jo, "id").Trim();
                        // Matches either the bare system name or the name with a "Joint_" prefix,
                        // so for Joint3 both "Joint3" and "Joint_Joint3" match; the first match
                        // wins.
                        if (jid.Equals(sys.Name, StringComparison.OrdinalIgnoreCase) || jid.Equals("Joint_" + sys.Name, StringComparison.OrdinalIgnoreCase)) { jointJo = jo; break; }
                    }
                }
            }
            // .Value assumes ParseJointSpec returned a value; the F# list of bindings is rebuilt
            // from bindingsById on every joint.
            jointSpecs.Add(ParseJointSpec(ListModule.OfSeq(bindingsById), jointJo, sys.Name, null).Value);
        }
        FSharpList<Tuple<string, string, string, double, double, double, System.Text.Json.Nodes.JsonObject, Tuple<FSharpOption<System.Text.Json.Nodes.JsonObject>>>> specs = ListModule.OfSeq(jointSpecs);
        // The library source is built from the full spec list before any joint ids are claimed for
        // motion bindings.
        string source = BuildEquipmentLibrarySource(cleanId, cleanId, sysIdent, specs, null);
        // Joint ids are claimed once each; a repeat gets a numeric suffix.
        var claimed = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // The closure shares one case-insensitive set across all AddMotionBindings calls of this
        // invocation. Claiming "J1" three times yields "J1", "J1_2", "J1_3", and a later "j1"
        // yields "j1_4".
        FSharpFunc<string, string> claimJointId = FuncConvert.FromFunc<string, string>(id => {
            string candidate = id;
            for (int n = 2; !claimed.Add(candidate); n++) candidate = id + "_" + n.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return candidate;
        });
        var motionBindings = new System.Text.Json.Nodes.JsonArray();
        // idx counts only joint systems, not all project systems, so the first joint is 0 even if
        // a Reference system precedes it.
        for (int idx = 0; idx < jointSpecs.Count; idx++) {
            var spec = jointSpecs[idx];
            AddMotionBindings(motionBindings, claimJointId, idx, spec.Item1, spec.Item4, spec.Item5, spec.Item6, null);
        }
        // Both keys are overwritten; every other property of the incoming binding, including
        // "bindings" and "joints", is kept as given.
        twinObj["boundSystem"] = sysIdent;
        twinObj["motionBindings"] = motionBindings;
        // The twin binding is returned in TwinBinding's canonical string form, and the option is
        // always Some on this path.
        return FSharpOption<Tuple<string, FSharpOption<string>>>.Some(new Tuple<string, FSharpOption<string>>(source, FSharpOption<string>.Some(TwinBinding.toCanonicalJsonString(twinObj))));
    }

    /// <summary>
    /// Reads and writes the shared hook in AasSharedData directly; this class keeps no copy, so a
    /// registration made through either side is seen by both.
    /// </summary>
    internal static FSharpOption<FSharpFunc<AasxEngineeringArtifactRequest, AasxEngineeringArtifactSet>> engineeringArtifactProvider {
        get {
            return global::AasRepositoryHelpers.AasSharedData.EngineeringArtifactHook;
        }
        set {
            global::AasRepositoryHelpers.AasSharedData.EngineeringArtifactHook = value;
        }
    }
    public static void registerEngineeringArtifactProvider(FSharpFunc<AasxEngineeringArtifactRequest, AasxEngineeringArtifactSet> provider) {
        // A later registration replaces the earlier provider; there is no way here to clear it.
        engineeringArtifactProvider = FSharpOption<FSharpFunc<AasxEngineeringArtifactRequest, AasxEngineeringArtifactSet>>.Some(provider);
    }
    /// <summary>
    /// F# None is represented as null, so the object comparison is true only once some provider was
    /// registered.
    /// </summary>
    public static bool hasEngineeringArtifactProvider() => (object)engineeringArtifactProvider != null;
    /// <summary>
    /// Produces Ok with the document, or Error(code, message). Analysis diagnostics accepted by
    /// ErrorDiagnosticPredicate and static-validation exceptions both use
    /// HOST-E422_STATIC_VALIDATION_FAILED. Syntax exceptions keep their own code.
    /// </summary>
    internal static FSharpResult<SdfDocument, Tuple<string, string>> ParseAnalyzeOrError(string normSource, Unit unitVar) {
        try {
            var pair = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(normSource);
            var doc = pair.Item1;
            var diags = pair.Item2;
            // Despite its name this holds every matching diagnostic; only its head is reported.
            var firstError = ListModule.Filter<Diagnostic>((FSharpFunc<Diagnostic, bool>)AasxPackageEngine.ErrorDiagnosticPredicate.Instance, diags);
            // An empty F# list has a null tail, so a non-null TailOrNull means at least one error
            // diagnostic.
            if (firstError.TailOrNull != null) {
                Diagnostic head = firstError.Head;
                string item1 = "HOST-E422_STATIC_VALIDATION_FAILED";
                // The "%s: %s" format joins code and message, so code "E12" with message "bad
                // name" gives "E12: bad name".
                FSharpFunc<string, FSharpFunc<string, string>> f = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s: %s")
                    );
                return FSharpResult<SdfDocument, Tuple<string, string>>.NewError(new Tuple<string, string>(item1, FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new AasxPackageEngine.StringFuncFactoryAlt(f), head.Code, head.Message)));
            }
            return FSharpResult<SdfDocument, Tuple<string, string>>.NewOk(doc);
        }
        catch (Exception ex) {
            // Unwraps objects thrown that are not Exception subclasses, so the type tests below
            // see the real payload.
            Exception error = (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped)
                ? ((Exception)wrapped.WrappedException)
                : ex;
            if (error is Ds2SyntaxException syntaxError) {
                string message = syntaxError.message;
                string code = syntaxError.code;
                // Syntax errors report the exception's own code and message unformatted.
                return FSharpResult<SdfDocument, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));
            }
            if (error is Ds2StaticValidationException validationError) {
                // With no diagnostics to quote, the exception's own Message becomes the error
                // text.
                if (validationError.diagnostics.IsEmpty) {
                    return FSharpResult<SdfDocument, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_STATIC_VALIDATION_FAILED", error.Message));
                }
                FSharpList<Diagnostic> d = validationError.diagnostics;
                string item1 = "HOST-E422_STATIC_VALIDATION_FAILED";
                FSharpFunc<string, FSharpFunc<string, string>> f = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s: %s")
                    );
                // Only the first carried diagnostic is reported, in the same "code: message" form
                // as above.
                return FSharpResult<SdfDocument, Tuple<string, string>>.NewError(new Tuple<string, string>(item1, FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new AasxPackageEngine.StringFuncFactoryOther(f), d.Head.Code, d.Head.Message)));
            }
            // Any other failure is reported under the static-validation code with the exception
            // message.
            return FSharpResult<SdfDocument, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_STATIC_VALIDATION_FAILED", error.Message));
        }
    }
    internal static string ClassifyEntryPath(string entryPath) {
        // Leading slashes are ignored; comparisons below are ordinal and case-sensitive, so
        // "Model.ds2" does not match.
        string trimmed = entryPath.TrimStart('/');
        if (string.Equals(trimmed, "aasx/files/00_source/model.ds2"))
            return "ModelDs2";
        if (string.Equals(trimmed, "aasx/files/00_source/twin.binding.json"))
            return "TwinBindingJson";
        if (string.Equals(trimmed, "aasx/files/00_source/ui-session.json"))
            return "UiSessionJson";
        if (string.Equals(trimmed, "aasx/files/01_runtime_ir/sealed_sdf.json"))
            return "SealedSdfJson";
        if (string.Equals(trimmed, "aasx/files/01_runtime_ir/exec_plan_v2.json"))
            return "ExecPlanJson";
        if (string.Equals(trimmed, "aasx/files/01_runtime_ir/plc-symbols.json"))
            return "PlcSymbolsJson";
        if (string.Equals(trimmed, "aasx/files/01_runtime_ir/source-map.json"))
            return "SourceMapJson";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/PROGRAM.st"))
            return "ProgramSt";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/PROGRAM.xml"))
            return "ProgramPlcOpenXml";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/io-binding.json"))
            return "IoBindingJson";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_project.xml"))
            return "LsXg5000ProjectXml";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_symbols.csv"))
            return "LsXg5000SymbolsCsv";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_ls_xgi/ls_xgi_userfb_project.xgwx"))
            return "LsXgiUserFbProjectXgwx";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_ls_xgi/ls_xgi_local_variables.tsv"))
            return "LsXgiLocalVariablesTsv";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_siemens_tia/siemens_s7_1500.scl"))
            return "SiemensS7ProgramScl";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_siemens_tia/siemens_flgnet_lad.xml"))
            return "SiemensFlgNetLadXml";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_siemens_tia/siemens_tia_blocks_lad.xml"))
            return "SiemensTiaBlocksLadXml";
        if (string.Equals(trimmed, "aasx/files/02_plc_bundle/target_siemens_tia/siemens_wincc_hmi_tags.xml"))
            return "SiemensWinCcHmiTagsXml";
        if (string.Equals(trimmed, "aasx/files/03_hmi_scada/hmi-tags.json"))
            return "HmiTagsJson";
        if (string.Equals(trimmed, "aasx/files/03_hmi_scada/hmi_panel.html"))
            return "HmiPanelHtml";
        if (string.Equals(trimmed, "aasx/files/03_hmi_scada/ls_xpbuilder_tags.csv"))
            return "LsXpBuilderTagsCsv";
        if (string.Equals(trimmed, "aasx/files/03_hmi_scada/scada_opcua_nodeset.xml"))
            return "ScadaOpcUaNodesetXml";
        if (string.Equals(trimmed, "aasx/files/04_proofs_and_docs/xils_receipt.json"))
            return "XilsReceiptJson";
        if (string.Equals(trimmed, "aasx/files/04_proofs_and_docs/timing_iso7200.svg"))
            return "TimingChartSvg";
        if (string.Equals(trimmed, "aasx/files/04_proofs_and_docs/digital_twin_scene.usda"))
            return "DigitalTwinSceneUsda";
        if (string.Equals(trimmed, "aasx/files/04_proofs_and_docs/package_manifest.json"))
            return "PackageManifestJson";
        // Unknown paths fall through to a name built from the file name alone, so equal file names
        // in different folders map to the same result.
        string baseName = Path.GetFileName(trimmed);
        // Splits on runs of non-alphanumerics; the filter must drop the empty pieces Split yields
        // at the edges, or part0[0] below would index an empty string.
        string[] parts0 = ArrayModule.Filter<System.String>((FSharpFunc<string, bool>)AasxPackageEngine.NonEmptyStringPredicate.Predicate, System.Text.RegularExpressions.Regex.Split(
            baseName, "[^0-9A-Za-z]+"));
        int len = parts0.Length;
        string[] result = new string[len];
        // Each piece gets an upper-case first character and keeps the rest: "my-report.v2.pdf"
        // gives "My", "Report", "V2", "Pdf", joined as "MyReportV2Pdf".
        for (int i = 0; i < len; i++) {
            string part0 = parts0[i];
            char upper = char.ToUpperInvariant(part0[0]);
            result[i] = $"{upper}{part0.Substring(1)}";
        }
        // A file name with no letters or digits joins to an empty string before scoping.
        return AasType2Model.makeScopedIdShort("Item", string.Join("", result));
    }
    internal static FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>> BuildAasxPackage(SdfDocument sdf, ControlProjectIr ir, string twinSha, string twinJson, VerificationReport verReport, string pName, string pUid, string targetProf, bool hasExplicitTwin, string modelBytesSha, FSharpList<Tuple<AasxEntryDigest, byte[]>> allSupplDigestsAndBytes, FSharpList<AasxEntryDigest> allEntryDigests, FSharpList<Tuple<string, string, string, string>> flatFileRefs, FSharpOption<string> effectiveTwinJsonOpt, FSharpOption<string> effectiveTwinShaOpt, byte[] contentTypesBytes, byte[] rootRelsBytes, byte[] originBytes, byte[] originRelsBytes, byte[] specSupplRelsBytes, string canonSha, string sealDigest, string langVer, Unit unitVar) {
        // Builds the shell and submodel documents; the returned tuple holds the primary shell,
        // secondary shells, runtime submodels and physics submodels, in that order.
        Tuple<AasShellDoc, FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, FSharpList<AasSubmodelDoc>> envParts =
            global::Melronor.Aas.AasType2Model.buildLeanHybridEnvironment(FSharpOption<SdfDocument>.Some(sdf), ir, verReport, null, FSharpOption<string>.Some(modelBytesSha), FSharpOption<string>.Some(canonSha), effectiveTwinShaOpt, FSharpOption<string>.Some(sealDigest), effectiveTwinJsonOpt, FSharpOption<string>.Some("COMPILED"), 0, FSharpOption<string>.Some(targetProf), flatFileRefs, true);
        FSharpList<AasSubmodelDoc> physics = envParts.Item4;
        FSharpList<AasSubmodelDoc> runtime = envParts.Item3;
        AasShellDoc primaryShell = envParts.Item1;
        FSharpList<AasShellDoc> secondaryShells = envParts.Item2;
        // The primary shell goes first, ahead of the secondary shells.
        FSharpList<AasShellDoc> shells = FSharpList<AasShellDoc>.Cons(primaryShell, secondaryShells);
        // Runtime submodels precede physics submodels in the serialized environment and in the
        // result.
        FSharpList<AasSubmodelDoc> submodels = Operators.op_Append<AasSubmodelDoc>(runtime, physics);
        byte[] aasEnvBytes = global::Melronor.Aas.AasType2Model.environmentToIdtaJsonUtf8Bytes(shells, submodels);
        // The same environment bytes are stored as aasx/data.json and decoded here for the build
        // record.
        string aasJsonStr = utf8NoBom.GetString(aasEnvBytes);
        // Six fixed package entries come first in this order, followed by each supplementary entry
        // in the order given.
        FSharpList<Tuple<string, byte[]>> pkgEntries0 = Operators.op_Append<Tuple<string, byte[]>>(
            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("[Content_Types].xml", contentTypesBytes),
            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("_rels/.rels", rootRelsBytes),
            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/aasx-origin", originBytes),
            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/_rels/aasx-origin.rels", originRelsBytes),
            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/_rels/data.json.rels", specSupplRelsBytes),
            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/data.json", aasEnvBytes), FSharpList<Tuple<string, byte[]>>.Empty)))))),
            ListModule.Map<Tuple<AasxEntryDigest, byte[]>, Tuple<string, byte[]>>(
            (FSharpFunc<Tuple<AasxEntryDigest, byte[]>, Tuple<string, byte[]>>)AasxPackageEngine.ToNameAndBytesAlt.NameBytesMapperAlt, allSupplDigestsAndBytes));
        byte[] zipBytes = createDeterministicZip(pkgEntries0);
        // The digest covers the exact zip bytes, formatted as "sha256:" plus 64 lowercase hex
        // digits.
        string packageSha = "sha256:" + Convert.ToHexString(SHA256.HashData(zipBytes)).ToLowerInvariant();
        byte[] item1 = zipBytes;
        string item11 = packageSha;
        string item21 = modelBytesSha;
        string item31 = canonSha;
        // Without an explicit twin binding both the twin digest and the twin JSON are recorded as
        // empty strings.
        string item41 = (hasExplicitTwin ? twinSha : "");
        string item5 = sealDigest;
        string item6 = pName;
        string item7 = pUid;
        string item8 = langVer;
        string item9 = targetProf;
        FSharpList<AasxEntryDigest> item10 = allEntryDigests;
        string item12 = aasJsonStr;
        // These five record fields are always left empty by this builder.
        string item13 = "";
        string item14 = "";
        string item15 = "";
        string item16 = "";
        string item17 = "";
        string item18 = (hasExplicitTwin ? twinJson : "");
        // This path always returns Ok; the int alongside the record is the number of submodels.
        return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewOk(new Tuple<AasxBuildResult, int>(new AasxBuildResult(item1, item11, item21, item31, item41, item5, item6, item7, item8, item9, item10, item12, item13, item14, item15, item16, item17, item18, primaryShell, secondaryShells, submodels), submodels.Length));
    }
    /// <summary>
    /// Null becomes empty text.
    /// </summary>
    internal static string SanitizeComment(string? s) {
        string s0 = s ?? "";
        // Breaks up the (* and *) delimiters of Structured Text comments. Each dash followed by
        // another dash gets a space ("---" becomes "- - -"), since XML comments may not contain
        // "--". CR and LF become spaces, so the result fits on one comment line.
        return Regex.Replace(s0.Replace("(*", "( *").Replace("*)", "* )"), "-(?=-)", "- ").Replace("\r", " ").Replace("\n", " ");
    }
}
