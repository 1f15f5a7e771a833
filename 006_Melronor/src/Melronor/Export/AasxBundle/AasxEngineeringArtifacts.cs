/*
 * Builds the engineering files that go under aasx/files/ in an AASX package, starting from a
 * compiled control project IR. entries first builds an export snapshot. It then runs the LS and
 * XGI emitters, and for Siemens-like targets the Openness and TIA emitters, each inside its own
 * try/catch, so a failing emitter only drops its own files. The HMI/SCADA, timing and USDA entries
 * are added without that guard. HMI tags come from the HMI/SCADA provider when it yields them and
 * otherwise from the IR-based hmiTagsJson, while the OPC UA nodeset has no fallback and throws.
 * RegisterProviderAction hands entries to AasxPackageEngine through EntriesFunction.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Aas;
using static Melronor.Aas.AasxPackageEngine;
using Melronor.Core;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.HmiScada;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using Melronor.Export.TimingSafetyDiag;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Export.AasxBundle;

// IR-derived vendor source, HMI tags, OPC UA nodeset (via SCADA provider), timing SVG, and USDA are emitted under ``aasx/files/…``.
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class AasxEngineeringArtifacts
{
    /// <summary>
    /// Returns the shared deferred-startup Lazy from the export JSON settings; reading this
    /// property does not force its value.
    /// </summary>
    internal static Lazy<Unit> registered => ExportSettings.JsonSettings.DeferredStartup;

    /// <summary>
    /// Shared serializer options that hmiTagsJson uses when it writes its JSON tree.
    /// </summary>
    internal static JsonSerializerOptions jsonIndentedOpts => ExportSettings.JsonSettings.SharedJsonOptions;

    /// <summary>
    /// The setter writes straight through to the shared export settings, so assigning here changes
    /// DefaultJsonOptions for every reader of those settings, not only for this class.
    /// </summary>
    internal static JsonSerializerOptions JsonDefaultOptions
    {
        get => ExportSettings.JsonSettings.DefaultJsonOptions;
        set => ExportSettings.JsonSettings.DefaultJsonOptions = value;
    }

    /// <summary>
    /// Builds the fallback HMI tag document from the IR and the HMI and SCADA packages; hmiTagsText
    /// uses it only when the provider path yields nothing.
    /// </summary>
    public static string hmiTagsJson(ControlProjectIr ir, HmiPackage hmiPkg, ScadaAndOeePackage scadaPkg)
    {
        var root = new JsonObject();
        root["schema"] = JsonValue.Create<string>("melronor-hmi-tags/1.0");
        root["regionContract"] = JsonValue.Create<string>("PLC-HMI-REGION-1");
        root["projectName"] = JsonValue.Create<string>(ir.ProjectName);
        root["projectUid"] = JsonValue.Create<string>(ir.ProjectUid);
        // Fixed at zero, which matches the directPhysicalOutputWrite=false flag that every object
        // in the tags array carries.
        root["directPhysicalOutputWriteTags"] = JsonValue.Create<int>(0);
        root["bottleneckWorkId"] = JsonValue.Create<string>(scadaPkg.BottleneckWorkId);
        var menus = new JsonArray();
        foreach (string menu in hmiPkg.StandardMenus)
        {
            menus.Add((JsonNode)JsonValue.Create<string>(menu));
        }
        ((JsonNode)root)["standardMenus"] = (JsonNode)menus;
        var units = new JsonArray();
        foreach (HmiUnitSlot u in hmiPkg.UnitSlots)
        {
            var so = new JsonObject();
            ((JsonNode)so)["unitSlotId"] = (JsonNode)JsonValue.Create<string>(u.UnitSlotId);
            ((JsonNode)so)["unitName"] = (JsonNode)JsonValue.Create<string>(u.UnitName);
            ((JsonNode)so)["system"] = (JsonNode)JsonValue.Create<string>(u.System);
            ((JsonNode)so)["homeReady"] = (JsonNode)JsonValue.Create<bool>(u.HomeReady);
            var modes = new JsonArray();
            foreach (string mode in u.Modes)
            {
                modes.Add((JsonNode)JsonValue.Create<string>(mode));
            }
            ((JsonNode)so)["modes"] = (JsonNode)modes;
            ((JsonArray)units).Add((JsonNode)so);
        }
        ((JsonNode)root)["unitSlots"] = (JsonNode)units;
        // utils becomes the "tags" array; utility slot objects are added first, then the IO
        // binding objects below.
        var utils = new JsonArray();
        foreach (HmiUtilitySlot uu in hmiPkg.UtilitySlots)
        {
            var uo = new JsonObject();
            ((JsonNode)uo)["slotId"] = (JsonNode)JsonValue.Create<string>(uu.SlotId);
            ((JsonNode)uo)["panelId"] = (JsonNode)JsonValue.Create<string>(uu.PanelId);
            ((JsonNode)uo)["targetDevice"] = (JsonNode)JsonValue.Create<string>(uu.TargetDevice);
            ((JsonNode)uo)["plcReadTag"] = (JsonNode)JsonValue.Create<string>(uu.PlcReadTag);
            ((JsonNode)uo)["plcWriteTag"] = (JsonNode)JsonValue.Create<string>(uu.PlcWriteTag);
            ((JsonNode)uo)["directPhysicalOutputWrite"] = (JsonNode)JsonValue.Create<bool>(false);
            ((JsonNode)uo)["safetyGuard"] = (JsonNode)JsonValue.Create<string>(uu.SafetyGuard);
            ((JsonArray)utils).Add((JsonNode)uo);
        }
        // IO binding entries go into the same array as the utility slots, so "tags" mixes two
        // object shapes: slot objects with slotId/panelId and binding objects with
        // workId/qualifiedId.
        foreach (IoBindingEntry ti in ir.IoBindingPlan)
        {
            // The command tag name is the scoped idShort of the qualified id behind a prefix; a
            // segment S gives HMI_CMD_REQ_S.
            string tiSegment = AasType2Model.makeScopedIdShort("Item", ti.QualifiedId);
            var ht = new JsonObject();
            ((JsonNode)ht)["workId"] = (JsonNode)JsonValue.Create<string>(ti.WorkId);
            ((JsonNode)ht)["qualifiedId"] = (JsonNode)JsonValue.Create<string>(ti.QualifiedId);
            ((JsonNode)ht)["cmdReqTag"] = (JsonNode)JsonValue.Create<string>($"HMI_CMD_REQ_{tiSegment}");
            ((JsonNode)ht)["stsPhaseRegister"] = (JsonNode)JsonValue.Create<string>(ti.PhaseRegisterAddress);
            ((JsonNode)ht)["stsTokenRegister"] = (JsonNode)JsonValue.Create<string>(ti.TokenRootRegisterAddress);
            ((JsonNode)ht)["stsElapsedMsRegister"] = (JsonNode)JsonValue.Create<string>(ti.ElapsedMsRegisterAddress);
            ((JsonNode)ht)["directPhysicalOutputWrite"] = (JsonNode)JsonValue.Create<bool>(false);
            ((JsonArray)utils).Add((JsonNode)ht);
        }
        ((JsonNode)root)["tags"] = (JsonNode)utils;
        // CRLF is turned into LF and exactly one newline is appended, so the text ends the same
        // way whatever newline the serializer emits.
        return ((JsonNode)root).ToJsonString(AasxEngineeringArtifacts.jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
    }

    /// <summary>
    /// Prefers the HMI/SCADA provider's hmi-tags output. An error result, a missing file or any
    /// exception all fall back to hmiTagsJson, and the provider's diagnostics are discarded.
    /// </summary>
    public static string hmiTagsText(ExportSnapshot snapshot, ControlProjectIr ir, HmiPackage hmiPkg, ScadaAndOeePackage scadaPkg)
    {
        FSharpOption<string> fromSceneGraph;
        try
        {
            // Asks the provider for hmi-tags.json alone, with an empty options object.
            FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> exportOut = HmiScadaExportProvider.generate(snapshot, SetModule.Singleton<string>("hmi-tags.json"), new JsonObject());
            if (exportOut.IsError)
            {
                fromSceneGraph = null;
            }
            else
            {
                ExportFamilyOutput ver = exportOut.ResultValue;
                // The provider reports this file under the relative path hmi/hmi-tags.json, which
                // is what HmiTagsFileFilter matches.
                FSharpOption<GeneratedFile> gen = ListModule.TryFind<GeneratedFile>(
                    HmiTagsFileFilter.Instance,
                    ver.Files);
                if (gen == null)
                {
                    fromSceneGraph = null;
                }
                else
                {
                    GeneratedFile g = gen.Value;
                    // The bytes are decoded as UTF-8 and returned without the LF normalization
                    // that the nodeset path applies.
                    fromSceneGraph = FSharpOption<string>.Some(Encoding.UTF8.GetString(g.Bytes));
                }
            }
        }
        catch (Exception)
        {
            fromSceneGraph = null;
        }
        // A null FSharpOption is None here, meaning the provider path failed in one of the ways
        // above.
        return fromSceneGraph != null
            ? fromSceneGraph.Value
            : AasxEngineeringArtifacts.hmiTagsJson(ir, hmiPkg, scadaPkg);
    }

    /// <summary>
    /// Runs the provider for the OPC UA nodeset alone and returns either the LF-normalized XML or a
    /// list of diagnostics; unlike the HMI tags, there is no fallback.
    /// </summary>
    public static FSharpResult<string, FSharpList<ExportDiagnostic>> tryGenerateNodeSetText(ExportSnapshot snapshot)
    {
        FSharpResult<string, FSharpList<ExportDiagnostic>> result;
        try
        {
            FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> exportOut = HmiScadaExportProvider.generate(snapshot, SetModule.Singleton<string>("scada_opcua_nodeset.xml"), new JsonObject());
            if (exportOut.IsError)
            {
                // The provider's own diagnostics are passed on unchanged.
                result = FSharpResult<string, FSharpList<ExportDiagnostic>>.NewError(exportOut.ErrorValue);
            }
            else
            {
                ExportFamilyOutput ver = exportOut.ResultValue;
                FSharpOption<GeneratedFile> gen = ListModule.TryFind<GeneratedFile>(
                    NodeSetFileFilter.Instance,
                    ver.Files);
                // Success without the expected file still counts as an error, reported as a single
                // internalFailure diagnostic.
                if (gen == null)
                {
                    result = FSharpResult<string, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                        ExportDiagnostics.internalFailure(
                            "hmi-scada",
                            "scada_opcua_nodeset.xml",
                            "HmiScadaExportProvider succeeded without emitting scada_opcua_nodeset.xml."), FSharpList<ExportDiagnostic>.Empty));
                }
                else
                {
                    GeneratedFile g = gen.Value;
                    result = FSharpResult<string, FSharpList<ExportDiagnostic>>.NewOk(normalizeLf(Encoding.UTF8.GetString(g.Bytes)));
                }
            }
        }
        catch (Exception ex)
        {
            // Any thrown exception becomes one internalFailure diagnostic that carries the
            // exception message.
            result = FSharpResult<string, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.internalFailure("hmi-scada", "scada_opcua_nodeset.xml", ex.Message), FSharpList<ExportDiagnostic>.Empty));
        }
        return result;
    }

    /// <summary>
    /// Turns the result into text or an exception: Ok returns the XML, and an Error throws with
    /// "Code: Message" taken from its first diagnostic.
    /// </summary>
    public static string nodeSetText(ExportSnapshot snapshot, ScadaAndOeePackage _legacy)
    {
        FSharpResult<string, FSharpList<ExportDiagnostic>> matchValue = AasxEngineeringArtifacts.tryGenerateNodeSetText(snapshot);
        if (matchValue.IsError)
        {
            if (!matchValue.ErrorValue.IsEmpty)
            {
                ExportDiagnostic d = matchValue.ErrorValue.Head;
                throw new InvalidOperationException($"{d.Code}: {d.Message}");
            }
        }
        else
        {
            return matchValue.ResultValue;
        }

        // Reached only when the Error case carries an empty diagnostic list.
        throw new InvalidOperationException("EXPORT-E500_GENERATION_FAILED: UANodeSet generation failed.");
    }

    /// <summary>
    /// Builds the full artifact list for one request: always-present entries first, then any
    /// Siemens entries.
    /// </summary>
    public static AasxEngineeringArtifactSet entries(AasxEngineeringArtifactRequest request)
    {
        ControlProjectIr ir = request.Ir;
        SdfDocument doc = request.Sdf;
        // The snapshot drives both provider calls, and its source hash feeds the timing provenance
        // options.
        ExportSnapshot snap = SnapshotBuilder.buildFromCompiled(
            new SnapshotBuilder.SnapshotInput(request.NormalizedSource, FSharpOption<string>.None, request.ScanPeriodMs, "", "", FSharpOption<JsonObject>.None), doc, ir);
        // An LS XG5000 failure is swallowed into None, and the two LS project files are then left
        // out.
        FSharpOption<LsXg5000Bundle> lsOpt;
        try
        {
            LsXg5000Bundle bundle = LsXg5000BundleEmitter.generateLsXg5000Bundle(ir);
            lsOpt = FSharpOption<LsXg5000Bundle>.Some(bundle);
        }
        catch (Exception)
        {
            lsOpt = null;
        }
        FSharpOption<LsXg5000Bundle> lsVendor = lsOpt;
        // Guarded the same way, so an XGI user FB failure drops its two files and also the
        // XP-Builder CSV choice below.
        FSharpOption<XgiUserFbBundle> xgiOpt;
        try
        {
            XgiUserFbBundle b = XgiUserFbEmitter.generate(doc, ir);
            xgiOpt = FSharpOption<XgiUserFbBundle>.Some(b);
        }
        catch (Exception)
        {
            xgiOpt = null;
        }
        FSharpOption<XgiUserFbBundle> xgiBundle = xgiOpt;
        // The HMI, SCADA and USD emitters are not guarded; an exception from any of them
        // propagates out of entries.
        HmiPackage hmiPkg = WebHmiHtmlEmitter.generateHmiPackage(ir);
        ScadaAndOeePackage scadaPkg = ScadaKpiAndStageProjection.generateScadaAndOeePackageLegacy(ir);
        UsdAndCinematicPackage usdPkg = OpenUsdAndGltfManifestEmitter.generate3dUsdAndCinematicPackage(ir);
        // The provenance options carry the snapshot's normalized source hash; both other
        // provenance fields are empty strings.
        JsonObject scadaOpts = ExportOptionsValidator.withProvenance(new JsonObject(), snap.NormalizedSourceHash, "", "");
        // Only Item1 is used as the SVG text; the second element is not read.
        Tuple<string, string> timingTuple = TimingAndHandshakeEmitter.timingIso7200SvgOrInconclusive(ir, scadaOpts);
        string timingText = timingTuple.Item1;
        string payloads;
        // The XGI bundle's XP-Builder CSV wins when it exists and is not blank; otherwise the HMI
        // slot table CSV fills the same ls_xpbuilder_tags.csv path.
        if (xgiBundle != null && !string.IsNullOrWhiteSpace(xgiBundle.Value.XpBuilderTagsCsv))
        {
            payloads = normalizeLf(xgiBundle.Value.XpBuilderTagsCsv);
        }
        else
        {
            payloads = normalizeLf(hmiPkg.SlotTableCsv);
        }

        // Each tuple is package path, media type, text content and category name, in that order.
        var collected = new ListCollector<Tuple<string, string, string, string>>();
        if (lsVendor != null)
        {
            LsXg5000Bundle b = lsVendor.Value;
            collected.Add(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_project.xml", "application/xml", normalizeLf(b.Xg5000Xml), "EngineeringDocuments"));
            collected.Add(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_symbols.csv", "text/csv", normalizeLf(b.SymbolTableCsv), "EngineeringDocuments"));
        }

        if (xgiBundle != null)
        {
            XgiUserFbBundle b2 = xgiBundle.Value;
            collected.Add(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_ls_xgi/ls_xgi_userfb_project.xgwx", "application/xml", normalizeLf(b2.XgiNativeXml), "EngineeringDocuments"));
            collected.Add(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_ls_xgi/ls_xgi_local_variables.tsv", "text/tab-separated-values", normalizeLf(b2.LocalVariablesTsv), "EngineeringDocuments"));
        }

        // Text from hmiTagsText is added as returned; only the hmiTagsJson fallback guarantees LF
        // line endings.
        collected.Add(new Tuple<string, string, string, string>("aasx/files/03_hmi_scada/hmi-tags.json", "application/json", AasxEngineeringArtifacts.hmiTagsText(snap, ir, hmiPkg, scadaPkg), "OpcUaAndIoBinding"));
        collected.Add(new Tuple<string, string, string, string>("aasx/files/03_hmi_scada/hmi_panel.html", "text/html", normalizeLf(hmiPkg.HmiHtml), "EngineeringDocuments"));
        collected.Add(new Tuple<string, string, string, string>("aasx/files/03_hmi_scada/ls_xpbuilder_tags.csv", "text/csv", payloads, "EngineeringDocuments"));
        // nodeSetText throws on failure, so a nodeset failure aborts the whole entries call
        // instead of dropping one file.
        collected.Add(new Tuple<string, string, string, string>("aasx/files/03_hmi_scada/scada_opcua_nodeset.xml", "application/xml", AasxEngineeringArtifacts.nodeSetText(snap, scadaPkg), "OpcUaAndIoBinding"));
        collected.Add(new Tuple<string, string, string, string>("aasx/files/04_proofs_and_docs/timing_iso7200.svg", "image/svg+xml", timingText, "EngineeringDocuments"));
        collected.Add(new Tuple<string, string, string, string>("aasx/files/04_proofs_and_docs/digital_twin_scene.usda", "text/plain", normalizeLf(usdPkg.UsdaText), "Spatial3DAndKinematics"));
        FSharpList<Tuple<string, string, string, string>> backbone = collected.Close();
        // Matching is a case-insensitive substring test; a profile such as "siemens-s7-1500"
        // selects the Siemens branch, and one with none of the three words gets no Siemens
        // entries.
        string target = request.TargetProfile.ToUpperInvariant();
        FSharpList<Tuple<string, string, string, string>> forge;
        FSharpList<Tuple<string, string, string, string>> forge2;
        if (target.Contains("SIEMENS") || target.Contains("TIA") || target.Contains("S7"))
        {
            try
            {
                SiemensOpennessBundle siBundle = SiemensOpennessBundleEmitter.generateSiemensOpennessBundle(ir);
                // On success the Openness output gives the SCL program followed by the FlgNet LAD
                // XML.
                forge = FSharpList<Tuple<string, string, string, string>>.Cons(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_siemens_tia/siemens_s7_1500.scl", "text/plain", normalizeLf(siBundle.SclProgram), "EngineeringDocuments"), FSharpList<Tuple<string, string, string, string>>.Cons(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_siemens_tia/siemens_flgnet_lad.xml", "application/xml", normalizeLf(siBundle.FlgNetLadXml), "EngineeringDocuments"), FSharpList<Tuple<string, string, string, string>>.Empty));
            }
            catch (Exception)
            {
                forge = FSharpList<Tuple<string, string, string, string>>.Empty;
            }

            // The Openness entries are saved here before forge is reused for the TIA emitter, so
            // each emitter can fail on its own without removing the other's files.
            FSharpList<Tuple<string, string, string, string>> siForge = forge;
            try
            {
                TiaUserFbBundle ti = TiaUserFbEmitter.generate(doc, ir);
                forge = FSharpList<Tuple<string, string, string, string>>.Cons(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_siemens_tia/siemens_tia_blocks_lad.xml", "application/xml", normalizeLf(ti.TiaBlocksLadXml), "EngineeringDocuments"), FSharpList<Tuple<string, string, string, string>>.Cons(new Tuple<string, string, string, string>("aasx/files/02_plc_bundle/target_siemens_tia/siemens_wincc_hmi_tags.xml", "application/xml", normalizeLf(ti.WinCcHmiTagsXml), "OpcUaAndIoBinding"), FSharpList<Tuple<string, string, string, string>>.Empty));
            }
            catch (Exception)
            {
                forge = FSharpList<Tuple<string, string, string, string>>.Empty;
            }

            // Openness entries come before TIA user FB entries in the combined list.
            forge2 = Operators.op_Append<Tuple<string, string, string, string>>(siForge, forge);
        }
        else
        {
            forge2 = FSharpList<Tuple<string, string, string, string>>.Empty;
        }

        FSharpList<Tuple<string, string, string, string>> forge_1 = forge2;
        // The backbone entries always come before any Siemens entries; the first argument is a
        // fixed format identifier.
        return new AasxEngineeringArtifactSet(
            "Melronor.Export.AasxBundle/1",
            Operators.op_Append<Tuple<string, string, string, string>>(backbone, forge_1));
    }

    /// <summary>
    /// F# predicate for ListModule.TryFind that compares RelativePath ordinally against the
    /// provider's HMI tags path.
    /// </summary>
    [Serializable]
    internal sealed class HmiTagsFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        internal static readonly HmiTagsFileFilter Instance = new HmiTagsFileFilter();
        [DebuggerNonUserCode]
        internal HmiTagsFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file) =>
            string.Equals(file.RelativePath, "hmi/hmi-tags.json");
    }

    /// <summary>
    /// Same kind of predicate, matching the provider's path for the OPC UA nodeset.
    /// </summary>
    [Serializable]
    internal sealed class NodeSetFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        internal static readonly NodeSetFileFilter Instance = new NodeSetFileFilter();
        [DebuggerNonUserCode]
        internal NodeSetFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file) =>
            string.Equals(file.RelativePath, "scada/scada_opcua_nodeset.xml");
    }

    /// <summary>
    /// Wraps entries as an F# function value, so it can be handed to AasxPackageEngine as the
    /// artifact provider.
    /// </summary>
    [Serializable]
    internal sealed class EntriesFunction : FSharpFunc<AasxEngineeringArtifactRequest, AasxEngineeringArtifactSet>
    {
        internal static readonly EntriesFunction Instance = new EntriesFunction();
        [DebuggerNonUserCode]
        internal EntriesFunction()
        {
        }

        public override AasxEngineeringArtifactSet Invoke(AasxEngineeringArtifactRequest request) =>
            AasxEngineeringArtifacts.entries(request);
    }

    /// <summary>
    /// Registers EntriesFunction with AasxPackageEngine when invoked; the null it returns is how F#
    /// represents the unit value.
    /// </summary>
    [Serializable]
    internal sealed class RegisterProviderAction : FSharpFunc<Unit, Unit>
    {
        internal static readonly RegisterProviderAction Instance = new RegisterProviderAction();
        [DebuggerNonUserCode]
        internal RegisterProviderAction()
        {
        }

        public override Unit Invoke(Unit unitVar)
        {
            Melronor.Aas.AasxPackageEngine.registerEngineeringArtifactProvider(EntriesFunction.Instance);
            return null;
        }
    }
}
