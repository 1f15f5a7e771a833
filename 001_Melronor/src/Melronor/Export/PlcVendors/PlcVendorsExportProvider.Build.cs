using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Export.PlcVendors.OmronSysmac;
using Melronor.Export.PlcVendors.CodesysV3;
using Melronor.Export.PlcVendors.BeckhoffTwincat;

namespace Melronor.Export.PlcVendors
{
    /// <summary>
    /// The per-vendor file sets of the plc-vendors family: each builder turns the vendor's bundle
    /// into the files its descriptor lists (under 01_plc, 02_hmi, 03_native and 04_hardware), an
    /// import guide and the vendor report.
    /// </summary>
    public static partial class PlcVendorsExportProvider
    {
        /// <summary>CRLF and lone CR become LF.</summary>
        internal static string lf(string text) => (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n');

        internal static GeneratedFile textFile(string path, string contentType, string text) =>
            GeneratedFiles.ofBytes(path, contentType, ExportProvenance.notRun, utf8.GetBytes(lf(text)));

        internal static GeneratedFile verifiedXmlFile(string path, string contentType, FSharpFunc<byte[], VerificationProvenance> verify, string textValue)
        {
            var data = utf8.GetBytes(lf(textValue));
            return GeneratedFiles.ofBytes(path, contentType, verify.Invoke(data), data);
        }

        /// <summary>
        /// True for the refusal of the closed numeric PLC profile that the full XG5000 and
        /// Openness generators share; any other InvalidOperationException is a real failure.
        /// </summary>
        internal static bool isClosedProfileUnsupported(InvalidOperationException ioe)
        {
            var msg = ioe.Message ?? "";
            return msg.StartsWith("PLC_PROGRAM_UNSUPPORTED", StringComparison.Ordinal) || msg.StartsWith("CALL-E422_UNSUPPORTED", StringComparison.Ordinal);
        }

        /// <summary>
        /// A vendor answers to its key, its aliases, its ZIP format name and each file name it
        /// emits, all lower-case as the request is normalised.
        /// </summary>
        internal static FSharpSet<string> targetsOf(VendorDescriptor vendor) =>
            new FSharpSet<string>(ListModule.Map(TargetKeyNormalizer.SharedKeyNormalizer,
                FSharpList<string>.Cons(vendor.KeyName, ListModule.Append(vendor.AliasList, FSharpList<string>.Cons(vendor.ZipFormatName, vendor.FileNameList)))));

        /// <summary>
        /// Address validation of the program under the vendor's convention; error findings reject
        /// the vendor with one diagnostic each.
        /// </summary>
        internal static FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> validate(VendorDescriptor vendor, VendorUserFbProgram prog)
        {
            var report = VendorAddressValidation.validateForVendor(vendor.KeyName, vendor.ConventionName, prog);
            return VendorAddressValidation.rejectIfErrors("plc-vendors", vendor.KeyName, report);
        }

        internal static GeneratedFile packageManifest(FSharpList<GeneratedFile> files) =>
            GeneratedFiles.ofJson("package-manifest.json", ExportProvenance.notRun, EngineeringCommon.CreateJsonObject(
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor-plc-vendor-package/1")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("files", (JsonNode)EngineeringCommon.array(ListModule.Map(FileEntryMapper.SharedFileEntry, files))),
                FSharpList<Tuple<string, JsonNode>>.Empty))));

        internal static FSharpList<Tuple<string, JsonNode>> fields(params Tuple<string, JsonNode>[] items) => ListModule.OfArray(items);

        internal static Tuple<string, JsonNode> field(string name, JsonNode value) => Tuple.Create(name, value);

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> output(VendorDescriptor vendor, FSharpList<Tuple<string, JsonNode>> reportFields,
            VendorAddressValidationReport validation, FSharpList<GeneratedFile> files, FSharpList<string> guideLines)
        {
            var all = ListModule.Append(files, FSharpList<GeneratedFile>.Cons(guide(vendor, guideLines), FSharpList<GeneratedFile>.Empty));
            return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewOk(
                new VendorBundleOutput(vendor, all, validation, vendorReport(vendor, reportFields, validation, all)));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> BuildWithConfig(PlcVendorOptions options, VendorDescriptor vendor, ControlProjectIr ir,
            VendorAddressValidationReport collisionOk, XgiUserFbBundle bundle, FSharpResult<LsXg5000Bundle, string> xgtResult, Unit unitVar)
        {
            var hardware = XgiHardwareParamEmitter.build(options.XgiCpuModelName, options.XgiEthernetIpAddress, options.XgiXgtPortNumber, bundle);
            var files = FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/ls_xgi_userfb_project.xgwx", "application/xml", bundle.XgiNativeXml),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/ls_xgi_userfb.st", "text/plain", bundle.XgiUserFbSt),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/ls_xgi_local_variables.tsv", "text/tab-separated-values", bundle.LocalVariablesTsv),
                FSharpList<GeneratedFile>.Cons(textFile("02_hmi/ls_xpbuilder_tags.csv", "text/csv", bundle.XpBuilderTagsCsv),
                FSharpList<GeneratedFile>.Cons(verifiedXmlFile("04_hardware/ls_xgi_io_param.xml", "application/xml", XgiProvenanceVerifier.SharedXgiProvenance, hardware.Xml),
                FSharpList<GeneratedFile>.Empty)))));
            // The full XG5000 project is added only when the closed profile accepted the program.
            if (xgtResult.Tag == 0)
                files = ListModule.Append(files, FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/ls_xg5000_project.xml", "application/xml", xgtResult.ResultValue.Xg5000Xml),
                    FSharpList<GeneratedFile>.Cons(textFile("01_plc/ls_xg5000_symbols.csv", "text/csv", xgtResult.ResultValue.SymbolTableCsv), FSharpList<GeneratedFile>.Empty)));
            var report = fields(field("programName", JsonValue.Create(bundle.ProgramName)), field("userFbCount", JsonValue.Create(bundle.UserFbCount)),
                field("cpuModel", JsonValue.Create(options.XgiCpuModelName)), field("ethernetIp", JsonValue.Create(options.XgiEthernetIpAddress)),
                field("xgtServerPort", JsonValue.Create(options.XgiXgtPortNumber)),
                field("ioModules", EngineeringCommon.array(ListModule.Map(XgiIoSlotMapper.SharedXgiSlot, hardware.IoSlots))),
                field("xg5000Project", JsonValue.Create(xgtResult.Tag == 0 ? "GENERATED" : "SKIPPED_UNSUPPORTED_CLOSED_PROFILE")));
            return output(vendor, report, collisionOk, files, FSharpList<string>.Cons("XG5000 에서 ls_xgi_userfb_project.xgwx 를 연다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> BuildTiaWithConfig(PlcVendorOptions options, VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, VendorAddressValidationReport collisionOk, TiaUserFbBundle bundle, FSharpResult<SiemensOpennessBundle, string> siemensResult, Unit unitVar)
        {
            var rewrite = new EngineeringVersionRewriter(options.TiaVersionText);
            var hardware = TiaHardwareAmlAndOpennessEmitter.build(prog, bundle.TiaPlcTagsXml, options.TiaVersionText, ir.ProjectName, ir.ScanPeriodMs);
            var files = FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/siemens_tia_blocks_lad.xml", "application/xml", rewrite.Invoke(bundle.TiaBlocksLadXml)),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/siemens_tia_userfb.scl", "text/plain", bundle.TiaUserFbScl),
                FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/siemens_tia_global_db.xml", "application/xml", rewrite.Invoke(bundle.TiaGlobalDbXml)),
                FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/siemens_tia_plc_tags.xml", "application/xml", rewrite.Invoke(bundle.TiaPlcTagsXml)),
                FSharpList<GeneratedFile>.Cons(xmlFile("02_hmi/siemens_wincc_hmi_tags.xml", "application/xml", bundle.WinCcHmiTagsXml),
                FSharpList<GeneratedFile>.Cons(verifiedXmlFile("04_hardware/siemens_tia_hw_config.aml", "application/xml", TiaAmlProvenanceVerifier.SharedTiaProvenance, hardware.Aml),
                FSharpList<GeneratedFile>.Cons(textFile("04_hardware/import-to-tia-openness.ps1", "text/plain", hardware.OpennessScript),
                FSharpList<GeneratedFile>.Empty)))))));
            if (siemensResult.Tag == 0)
                files = ListModule.Append(files, FSharpList<GeneratedFile>.Cons(textFile("01_plc/siemens_s7_1500.scl", "text/plain", siemensResult.ResultValue.SclProgram),
                    FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/siemens_flgnet_lad.xml", "application/xml", rewrite.Invoke(siemensResult.ResultValue.FlgNetLadXml)), FSharpList<GeneratedFile>.Empty)));
            var report = fields(field("programName", JsonValue.Create(bundle.ProgramName)), field("userFbCount", JsonValue.Create(bundle.UserFbCount)),
                field("tiaVersion", JsonValue.Create(options.TiaVersionText)), field("cpu", JsonValue.Create(hardware.CpuTypeName)),
                field("ioModules", EngineeringCommon.array(ListModule.Map(TiaIoModuleMapper.SharedTiaModule, hardware.Modules))),
                field("opennessBundle", JsonValue.Create(siemensResult.Tag == 0 ? "GENERATED" : "SKIPPED_UNSUPPORTED_CLOSED_PROFILE")));
            return output(vendor, report, collisionOk, files, FSharpList<string>.Cons("TIA Portal Openness 로 import-to-tia-openness.ps1 을 실행한다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> Gxw3WithModuleLimit(PlcVendorOptions options, VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> matchValue, Unit unitVar)
        {
            var collisionOk = matchValue.ResultValue;
            var bundle = MitsubishiGxw3Emitter.renderBundle(prog, ir.ScanPeriodMs, ir.ProjectName);
            var native = Gxw3NativeLabelCsvEmitter.generate(ir.ProjectName, bundle.Gxw3GlobalLabelsCsv);
            var moduleMap = Gxw3NativeLabelCsvEmitter.buildModuleMap(options.IqrCpuModelName, prog, Gxw3NativeLabelCsvEmitter.parseGlobalLabelsCsv(bundle.Gxw3GlobalLabelsCsv));
            var nativeBytes = Gxw3NativeLabelCsvEmitter.encodeUtf16LeWithBom(native.Text);
            var files = FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/mitsubishi_gxw3_userfb.xml", "application/xml", bundle.Gxw3PlcopenXml),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/mitsubishi_gxw3_userfb.st", "text/plain", bundle.Gxw3UserFbSt),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/mitsubishi_gxw3_global_labels.csv", "text/csv", bundle.Gxw3GlobalLabelsCsv),
                FSharpList<GeneratedFile>.Cons(textFile("02_hmi/mitsubishi_got2000_tags.csv", "text/csv", bundle.Got2000HmiTagsCsv),
                FSharpList<GeneratedFile>.Cons(GeneratedFiles.ofBytes("03_native/mitsubishi_gxw3_global_labels_native.csv", "text/csv", Gxw3NativeLabelCsvEmitter.provenanceOf(nativeBytes), nativeBytes),
                FSharpList<GeneratedFile>.Cons(GeneratedFiles.ofJson("04_hardware/mitsubishi_iqr_module_map.json", ExportProvenance.notRun, moduleMap.jsonDocument),
                FSharpList<GeneratedFile>.Empty))))));
            var report = fields(field("programName", JsonValue.Create(bundle.ProgramName)), field("userFbCount", JsonValue.Create(bundle.UserFbCount)),
                field("cpu", JsonValue.Create(moduleMap.Cpu)),
                field("ioModules", EngineeringCommon.array(ListModule.Map(IqrIoModuleMapper.SharedIqrModule, moduleMap.IoModules))));
            return output(vendor, report, collisionOk, files, FSharpList<string>.Cons("GX Works3 에서 mitsubishi_gxw3_userfb.xml 을 가져온다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> L5xWithReport(VendorDescriptor vendor, VendorAddressValidationReport validationReport,
            RockwellL5xAoiBundle aoiBundle, RockwellFullControllerPackage fullPkg, Unit unitVar)
        {
            var files = FSharpList<GeneratedFile>.Cons(verifiedXmlFile("01_plc/rockwell_studio5000_aoi.l5x", "application/xml", new VerifierProvenanceFunction(AoiOnlyXmlVerifier.SharedAoiVerifier), aoiBundle.Studio5000L5xXml),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/rockwell_studio5000_aoi.st", "text/plain", aoiBundle.RockwellCompanionSt),
                FSharpList<GeneratedFile>.Cons(textFile("02_hmi/rockwell_ftview_hmi_tags.csv", "text/csv", aoiBundle.FactoryTalkHmiTagsCsv),
                FSharpList<GeneratedFile>.Cons(verifiedXmlFile("01_plc/rockwell_studio5000_project.l5x", "application/xml", new ProjectVerifierProvenanceFunction(ProjectXmlVerifier.SharedProjectVerifier), fullPkg.ProjectL5x),
                FSharpList<GeneratedFile>.Empty))));
            files = ListModule.Append(files, ListModule.Map(AoiOnlyFileBuilder.SharedAoiFile, fullPkg.aoiOnlyPairs));
            var report = fields(field("programName", JsonValue.Create(aoiBundle.ProgramName)), field("aoiCount", JsonValue.Create(aoiBundle.AoiCount)),
                field("controller", JsonValue.Create(fullPkg.packageControllerName)),
                field("ioModules", EngineeringCommon.array(ListModule.Map(LogixModuleMapper.SharedLogixModule, fullPkg.moduleList))),
                field("tagRenames", EngineeringCommon.array(ListModule.Map(FromToNodeMapper.SharedFromTo, fullPkg.tagRenamePairs))),
                field("unboundLogical", JsonValue.Create(fullPkg.unboundLogicalCount)));
            return output(vendor, report, validationReport, files, FSharpList<string>.Cons("Studio 5000 에서 rockwell_studio5000_project.l5x 를 연다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> SysmacWithSelfConsistent(VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> matchValue, Unit unitVar)
        {
            var bundle = OmronSysmacEmitter.renderBundle(prog, ir.ScanPeriodMs, ir.ProjectName);
            var files = FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/omron_sysmac_userfb.xml", "application/xml", bundle.SysmacPlcopenXml),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/omron_sysmac_userfb.st", "text/plain", bundle.SysmacUserFbSt),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/omron_sysmac_ethercat_tags.tsv", "text/tab-separated-values", bundle.SysmacEtherCatTagsTsv),
                FSharpList<GeneratedFile>.Cons(textFile("02_hmi/omron_na_hmi_tags.csv", "text/csv", bundle.OmronNaHmiTagsCsv),
                FSharpList<GeneratedFile>.Empty))));
            var report = fields(field("programName", JsonValue.Create(bundle.ProgramName)), field("userFbCount", JsonValue.Create(bundle.UserFbCount)));
            return output(vendor, report, matchValue.ResultValue, files, FSharpList<string>.Cons("Sysmac Studio 에서 omron_sysmac_userfb.xml 을 가져온다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> CodesysWithSourceFallback(VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> matchValue, Unit unitVar)
        {
            var bundle = CodesysUserFbEmitter.renderBundle(prog, ir.ScanPeriodMs, ir.ProjectName);
            var files = FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/codesys_v3_userfb.xml", "application/xml", bundle.CodesysPlcopenXml),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/codesys_v3_userfb.st", "text/plain", bundle.CodesysUserFbSt),
                FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/codesys_v3_symbol_config.xml", "application/xml", bundle.CodesysSymbolConfigXml),
                FSharpList<GeneratedFile>.Cons(textFile("02_hmi/codesys_webvisu_hmi_tags.csv", "text/csv", bundle.CodesysWebVisuTagsCsv),
                FSharpList<GeneratedFile>.Empty))));
            var report = fields(field("programName", JsonValue.Create(bundle.ProgramName)), field("userFbCount", JsonValue.Create(bundle.UserFbCount)));
            return output(vendor, report, matchValue.ResultValue, files, FSharpList<string>.Cons("CODESYS 에서 codesys_v3_userfb.xml 을 PLCopenXML 로 가져온다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> TwincatWithNativeXml(VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> matchValue, Unit unitVar)
        {
            var bundle = BeckhoffTwincatEmitter.renderBundle(prog, ir.ScanPeriodMs, ir.ProjectName);
            var native = TwincatNativeXmlEmitter.generate(prog);
            var files = FSharpList<GeneratedFile>.Cons(xmlFile("01_plc/beckhoff_twincat3_userfb.xml", "application/xml", bundle.TwincatPlcopenXml),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/beckhoff_twincat3_userfb.st", "text/plain", bundle.TwincatUserFbSt),
                FSharpList<GeneratedFile>.Cons(textFile("01_plc/beckhoff_twincat3_ethercat_links.tsv", "text/tab-separated-values", bundle.TwincatEtherCatLinksTsv),
                FSharpList<GeneratedFile>.Cons(textFile("02_hmi/beckhoff_tchmi_tags.csv", "text/csv", bundle.BeckhoffTcHmiTagsCsv),
                FSharpList<GeneratedFile>.Empty))));
            files = ListModule.Append(files, ListModule.Map(TwincatFileBuilder.SharedTwincatFile, native.Files));
            var report = fields(field("programName", JsonValue.Create(bundle.ProgramName)), field("userFbCount", JsonValue.Create(bundle.UserFbCount)),
                field("linkedInputs", JsonValue.Create(native.LinkedInputCount)), field("linkedOutputs", JsonValue.Create(native.LinkedOutputCount)),
                field("logicalUnbound", JsonValue.Create(native.LogicalUnboundCount)));
            return output(vendor, report, matchValue.ResultValue, files, FSharpList<string>.Cons("TwinCAT XAE 에서 03_native 의 PLC 개체를 추가한다.", FSharpList<string>.Empty));
        }

        internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> BuildFamilyOutput(ExportSnapshot snapshot, PlcVendorOptions options,
            FSharpList<Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>>> batchBuild, Unit unitVar)
        {
            var built = ListModule.Choose(SuccessfulBundleSelector.SharedBundleSelector, batchBuild);
            var files = ListModule.Collect(new StudioFileBuilder(stemOf(snapshot)), built);
            var report = EngineeringCommon.CreateJsonObject(ListModule.Append(
                fields(field("schema", JsonValue.Create("melronor-plc-vendors-report/1")), field("family", JsonValue.Create("plc-vendors")),
                    field("serviceCodes", EngineeringCommon.array(ListModule.Map(StringToJsonNodeMapper.SharedStringNode, serviceCodes))),
                    field("vendors", EngineeringCommon.array(ListModule.Map(SummaryNodeSelector.SharedSummarySelector, built))),
                    field("files", EngineeringCommon.array(ListModule.Map(ArchiveFileEntryMapper.SharedArchiveFileEntry, files)))),
                honesty()));
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewOk(
                new ExportFamilyOutput("plc-vendors", serviceCodes, "READY", FSharpOption<JsonObject>.Some(report), files));
        }

        /// <summary>
        /// One vendor's bundle for the Studio exports, for all of its targets.
        /// </summary>
        public static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildVendor(ExportSnapshot snapshot, PlcVendorOptions options, VendorDescriptor vendor) =>
            buildVendorWithTargets(targetsOf(vendor), snapshot, options, vendor);
    }
}
