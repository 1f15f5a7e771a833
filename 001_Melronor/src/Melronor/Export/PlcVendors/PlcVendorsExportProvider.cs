/*
 * Implements the "plc-vendors" export family: it matches the requested target names to the vendor
 * descriptors in VendorCatalog, checks and reads the family options, builds one bundle per matched
 * vendor, and turns the results into either a family output or a list of ExportDiagnostic values.
 * generate drives the whole path: vendorsFor selects vendors, validateOptions and readOptions
 * produce PlcVendorOptions, VendorBuildRunner calls buildVendorWithTargets for each vendor, and
 * any failure from any vendor makes the whole call fail. buildVendorWithTargets dispatches on the
 * vendor key and converts known exception types into diagnostics. exportStudioZip reuses generate
 * with a single ZIP format name and hands back the archive file. The nested FSharpFunc subclasses
 * serve as closures for the ListModule and SetModule calls; the stateless ones keep one shared
 * static instance, while those with fields are built per call to capture a value.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AddressValidation;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Export.PlcVendors.BeckhoffTwincat;

namespace Melronor.Export.PlcVendors
{
    /// <summary>
    /// PLC 벤더별 오프라인 번들.
    /// </summary>
    public static partial class PlcVendorsExportProvider
    {
        /// <summary>
        /// These properties forward to VendorCatalog, so the catalog is the single place where
        /// service codes, targets, formats and option specs are defined; the adapter at the end
        /// exposes several of them again through IExportProvider.
        /// </summary>
        public static FSharpList<string> serviceCodes
        {
            get { return VendorCatalog.PlcServiceTags; }
        }

        public static FSharpList<VendorDescriptor> vendors
        {
            get { return VendorCatalog.Vendors; }
        }

        /// <summary>
        /// Listed in the error message that generate returns when none of the requested targets
        /// matches a vendor.
        /// </summary>
        public static FSharpSet<string> supportedTargets
        {
            get { return VendorCatalog.AllVendorTags; }
        }

        internal static FSharpList<FSharpSet<string>> TargetGroups
        {
            get { return VendorCatalog.VendorTagSets; }
        }

        internal static FSharpList<FSharpSet<string>> FormatGroups
        {
            get { return VendorCatalog.GroupedTagSets; }
        }

        public static FSharpSet<string> supportedSingleFormats
        {
            get { return VendorCatalog.KnownVendorIds; }
        }

        internal static FSharpList<string> StudioFormats
        {
            get { return VendorCatalog.VendorKeys; }
        }

        /// <summary>
        /// Passed to ExportOptionsValidator.validate in validateOptions, so changing the catalog
        /// specs changes which option keys and values are accepted.
        /// </summary>
        public static FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> optionSpecs
        {
            get { return VendorCatalog.ExportOptionSpecs; }
        }

        /// <summary>
        /// The encoding xmlFile uses to turn generated XML text into the bytes that are both
        /// checked and stored.
        /// </summary>
        internal static UTF8Encoding utf8
        {
            get { return VendorCatalog.Utf8NoBom; }
        }

        /// <summary>
        /// Builds an XML GeneratedFile whose provenance reflects a well-formedness check on the
        /// exact bytes being stored. The text goes through lf before encoding, so the check and the
        /// stored file see the same content. A Tag of 1 from the check leaves the file marked
        /// notRun; any other tag records the structural check "XML-WELLFORMED-1". The file is
        /// returned in both cases, so a document that fails the check is still emitted, just
        /// without a structural verification mark.
        /// </summary>
        internal static GeneratedFile xmlFile(string path, string contentType, string textValue)
        {
            var data = utf8.GetBytes(lf(textValue));
            var wellFormed = XmlSchemaVerifier.wellFormed(data);
            var verification = wellFormed.Tag == 1 ? ExportProvenance.notRun : ExportProvenance.structural("XML-WELLFORMED-1");
            return GeneratedFiles.ofBytes(path, contentType, verification, data);
        }

        /// <summary>
        /// Describes one generated file as a JSON object with eight keys in a fixed order. "bytes"
        /// is the length of the stored byte array rather than of any text, and the three provenance
        /// fields are rendered through the ExportProvenance text helpers. vendorReport uses this
        /// through FileEntryMapper, and ArchiveFileEntryMapper wraps it as well.
        /// </summary>
        internal static JsonNode fileEntry(GeneratedFile file)
        {
            return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("name", (JsonNode)JsonValue.Create(file.FileName)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("path", (JsonNode)JsonValue.Create(file.RelativePath)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("mimeType", (JsonNode)JsonValue.Create(file.ContentType)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("bytes", (JsonNode)JsonValue.Create(file.Bytes.Length)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("sha256", (JsonNode)JsonValue.Create(file.Sha256)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("offlineValidation", (JsonNode)JsonValue.Create(ExportProvenance.offlineValidationText(file.Provenance.OfflineValidation))),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("vendorIdeImport", (JsonNode)JsonValue.Create(ExportProvenance.vendorImportText(file.Provenance.VendorIdeImport))),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create(file.Provenance.PhysicalAcceptance)),
                   FSharpList<Tuple<string, JsonNode>>.Empty)))))))));
        }

        /// <summary>
        /// Returns three report fields, each set to the literal "NOT_RUN", as a new list on every
        /// call. vendorReport appends them after the vendor-specific fields, so every vendor report
        /// carries them whatever the vendor produced.
        /// </summary>
        internal static FSharpList<Tuple<string, JsonNode>> honesty()
        {
            return FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("vendorIdeImport", (JsonNode)JsonValue.Create("NOT_RUN")),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("actualTimeMismatch", (JsonNode)JsonValue.Create("NOT_RUN")),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create("NOT_RUN")),
                   FSharpList<Tuple<string, JsonNode>>.Empty)));
        }

        /// <summary>
        /// Builds the markdown import guide for a vendor. The file name comes from RootPath,
        /// upper-cased with '-' turned into '_': for example, a root of "ab-cd" gives
        /// "AB_CD_IMPORT_GUIDE_KO.md". A fixed header goes first: the title line, a blank line, a
        /// paragraph saying the bundle is offline output generated from DSL source and that vendor
        /// import and physical acceptance are NOT_RUN until an engineer performs and records them,
        /// and another blank line. The caller's lines follow. Everything is joined with "\n" and
        /// ends with one trailing newline.
        /// </summary>
        internal static GeneratedFile guide(VendorDescriptor vendor, FSharpList<string> lines)
        {
            var path = vendor.RootPath.ToUpperInvariant().Replace('-', '_') + "_IMPORT_GUIDE_KO.md";
            var header = FSharpList<string>.Cons("# " + vendor.TitleText + " 가져오기 안내", FSharpList<string>.Cons("",
                FSharpList<string>.Cons("이 묶음은 DSL 원문에서 생성된 오프라인 산출물이다. 벤더 도구 가져오기(vendorIdeImport)와 실물 인수(physicalAcceptance)는 모두 NOT_RUN 이며, 엔지니어가 수행한 뒤 기록한다.",
                FSharpList<string>.Cons("", FSharpList<string>.Empty))));
            return GeneratedFiles.ofText(path, "text/markdown", ExportProvenance.notRun,
                string.Join("\n", ListModule.Append(header, lines)) + "\n");
        }

        /// <summary>
        /// Turns an options object into PlcVendorOptions. A null object becomes an empty one, so
        /// every key falls back to the default given here. The version and CPU-model texts are
        /// trimmed and upper-cased: for example, " v17 " becomes "V17". The Ethernet address is
        /// only trimmed, the target profile is used as it is, and the port is read as an integer
        /// through getInt. validateOptions and generate both call this, so a change of default
        /// affects both of them.
        /// </summary>
        public static PlcVendorOptions readOptions(JsonObject validated)
        {
            var o = validated ?? new JsonObject();
            return new PlcVendorOptions(
                EngineeringCommon.getText(o, "tiaVersion", "V18").Trim().ToUpperInvariant(),
                EngineeringCommon.getText(o, "xgiCpuModel", "XGI-CPUUN").Trim().ToUpperInvariant(),
                EngineeringCommon.getText(o, "xgiEthernetIp", "192.168.9.102").Trim(),
                EngineeringCommon.getInt(o, "xgiXgtServerPort", 2004),
                EngineeringCommon.getText(o, "iqrCpuModel", "R08CPU").Trim().ToUpperInvariant(),
                EngineeringCommon.getText(o, "targetProfile", "LS_XG5000_XGI_COMPACT/1"));
        }

        /// <summary>
        /// Validates options in two stages. First the catalog specs are applied, and any errors
        /// from that stage are returned as they are. Then the options are read with defaults filled
        /// in, and the Ethernet address must pass isIpv4. This means an absent key is checked
        /// against its default value. On success the validated JsonObject is returned, not the
        /// parsed options, so callers call readOptions again.
        /// </summary>
        public static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> validateOptions(JsonObject options)
        {
            var checkedOptions = ExportOptionsValidator.validate("plc-vendors", optionSpecs, options);
            if (checkedOptions.Tag != 0) return FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(checkedOptions.ErrorValue);
            var validated = checkedOptions.ResultValue;
            var config = readOptions(validated);
            // The only check made here beyond the specs; a failure yields one invalidOptions
            // diagnostic that quotes the received value.
            if (!LsXgi.XgiHardwareParamEmitter.isIpv4(config.XgiEthernetIpAddress))
                return FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                    ExportDiagnostics.invalidOptions("plc-vendors", "xgiEthernetIp", "Option 'xgiEthernetIp' must be a dotted IPv4 address; received '" + config.XgiEthernetIpAddress + "'."),
                    FSharpList<ExportDiagnostic>.Empty));
            return FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewOk(validated);
        }

        /// <summary>
        /// Builds one vendor's report in a fixed key order: vendor, title and zipFormat first, then
        /// the caller's fields, then the three NOT_RUN fields from honesty, then the address
        /// validation report, and last the files array with one fileEntry per file, in list order.
        /// </summary>
        internal static JsonObject vendorReport(VendorDescriptor vendor, FSharpList<Tuple<string, JsonNode>> fields,
            VendorAddressValidationReport validation, FSharpList<GeneratedFile> files)
        {
            return EngineeringCommon.CreateJsonObject(ListModule.Append(
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("vendor", (JsonNode)JsonValue.Create(vendor.KeyName)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("title", (JsonNode)JsonValue.Create(vendor.TitleText)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("zipFormat", (JsonNode)JsonValue.Create(vendor.ZipFormatName)),
                   FSharpList<Tuple<string, JsonNode>>.Empty))),
                   ListModule.Append(fields, ListModule.Append(honesty(),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("addressValidation", (JsonNode)AddressCollisionValidator.reportToJson.Invoke(validation)),
                   FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("files", (JsonNode)EngineeringCommon.array(ListModule.Map(FileEntryMapper.SharedFileEntry, files))),
                   FSharpList<Tuple<string, JsonNode>>.Empty))))));
        }

        /// <summary>
        /// Adapts generated document text to the requested version by rewriting one exact literal
        /// tag. When the version is exactly "V18" (an ordinal comparison), the input is returned
        /// untouched. For any other version, for example "V17", each occurrence of the V18
        /// Engineering tag becomes the same tag with version="V17". Text that does not contain that
        /// literal passes through unchanged. readOptions upper-cases the version, so a lower-case
        /// "v18" does not reach here from that path.
        /// </summary>
        internal static string rewriteEngineeringVersion(string tiaVersion, string simaticMl)
        {
            if (string.Equals(tiaVersion, "V18")) return simaticMl;
            return simaticMl.Replace("<Engineering version=\"V18\"/>", "<Engineering version=\"" + tiaVersion + "\"/>");
        }

        /// <summary>
        /// Assembles the xgi bundle after address validation has succeeded. matchValue must be Ok,
        /// because its ResultValue is read without a check; buildXgi only calls this after testing
        /// its Tag. The user FB bundle is always rendered. The second bundle may fail for a closed
        /// profile, and that failure only matters when one of its two target files was requested.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> BuildXgiBundle(
            FSharpSet<string> requestedTargets, PlcVendorOptions options, VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> matchValue, Unit unitVar)
        {
            var collisionOk = matchValue.ResultValue;
            var bundle = LsXgi.XgiUserFbEmitter.renderBundle(prog, ir.ProjectName);
            FSharpResult<LsXg5000Bundle, string> xgtResult;
            // Only InvalidOperationException values that isClosedProfileUnsupported accepts become
            // an Error here; any other exception escapes to the catch clauses in
            // buildVendorWithTargets.
            try { xgtResult = FSharpResult<LsXg5000Bundle, string>.NewOk(LsXgi.LsXg5000BundleEmitter.generateLsXg5000Bundle(ir)); }
            catch (InvalidOperationException ioe) when (isClosedProfileUnsupported(ioe))
            { xgtResult = FSharpResult<LsXg5000Bundle, string>.NewError(ioe.Message); }
            // Works out which of the two files that depend on the second bundle were actually
            // asked for; if neither was, a generation failure is carried forward instead of
            // stopping the vendor.
            var requestedXgt = SetModule.Intersect(requestedTargets, new FSharpSet<string>(FSharpList<string>.Cons("ls_xg5000_project.xml",
                FSharpList<string>.Cons("ls_xg5000_symbols.csv", FSharpList<string>.Empty))));
            if (xgtResult.Tag == 1 && !requestedXgt.IsEmpty)
            {
                var reason = xgtResult.ErrorValue;
                // FSharpSet keeps its items in sorted order, so Head names the ordinally smallest
                // requested file: with both requested, the diagnostic cites the project XML rather
                // than the symbols CSV.
                return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("plc-vendors", SeqModule.Head(requestedXgt), reason), FSharpList<ExportDiagnostic>.Empty));
            }
            // null is how F# represents the unit value, so this fills the Unit parameter; the
            // Error form of xgtResult may still be passed on when neither of its files was
            // requested.
            return BuildWithConfig(options, vendor, ir, collisionOk, bundle, xgtResult, null);
        }

        /// <summary>
        /// Unlike the other vendors, xgi lowers the IR itself with the LsXgiHumanReadable symbol
        /// policy and the snapshot's Sdf, instead of using snapshot.VendorUserFbProgramLazy. An
        /// address validation error returns at once, before any rendering starts.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildXgi(
            FSharpSet<string> requestedTargets, ExportSnapshot snapshot, PlcVendorOptions options, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(snapshot.Sdf), ir);
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            return BuildXgiBundle(requestedTargets, options, vendor, ir, prog, validation, null);
        }

        /// <summary>
        /// Follows the same pattern as BuildXgiBundle for the tia bundle: matchValue must already
        /// be Ok, the user FB bundle is always rendered, and a closed-profile failure of the second
        /// emitter only stops the vendor when one of the two target files listed below was
        /// requested.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> BuildTiaBundle(
            FSharpSet<string> requestedTargets, PlcVendorOptions options, VendorDescriptor vendor, ControlProjectIr ir,
            VendorUserFbProgram prog, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> matchValue, Unit unitVar)
        {
            var collisionOk = matchValue.ResultValue;
            var bundle = TiaUserFbEmitter.renderBundle(prog, ir.ProjectName);
            FSharpResult<SiemensOpennessBundle, string> siemensResult;
            try { siemensResult = FSharpResult<SiemensOpennessBundle, string>.NewOk(SiemensOpennessBundleEmitter.generateSiemensOpennessBundle(ir)); }
            catch (InvalidOperationException ioe) when (isClosedProfileUnsupported(ioe))
            { siemensResult = FSharpResult<SiemensOpennessBundle, string>.NewError(ioe.Message); }
            // With both listed targets requested, SeqModule.Head picks the ordinally smaller name,
            // which is the XML file, because 'f' sorts before 's'.
            var requestedSiemens = SetModule.Intersect(requestedTargets, new FSharpSet<string>(FSharpList<string>.Cons("siemens_s7_1500.scl",
                FSharpList<string>.Cons("siemens_flgnet_lad.xml", FSharpList<string>.Empty))));
            if (siemensResult.Tag == 1 && !requestedSiemens.IsEmpty)
            {
                var reason = siemensResult.ErrorValue;
                return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("plc-vendors", SeqModule.Head(requestedSiemens), reason), FSharpList<ExportDiagnostic>.Empty));
            }
            // Unlike the xgi path, the lowered program is passed on as well.
            return BuildTiaWithConfig(options, vendor, ir, prog, collisionOk, bundle, siemensResult, null);
        }

        /// <summary>
        /// Uses the program stored in the snapshot rather than lowering it here; validation errors
        /// short-circuit before any emitter runs.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildTia(
            FSharpSet<string> requestedTargets, ExportSnapshot snapshot, PlcVendorOptions options, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = snapshot.VendorUserFbProgramLazy.Value;
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            return BuildTiaBundle(requestedTargets, options, vendor, ir, prog, validation, null);
        }

        /// <summary>
        /// No target set is passed on, so nothing in this path depends on which gxw3 targets were
        /// requested; options go on to Gxw3WithModuleLimit.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildGxw3(
            ExportSnapshot snapshot, PlcVendorOptions options, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = snapshot.VendorUserFbProgramLazy.Value;
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            return Gxw3WithModuleLimit(options, vendor, ir, prog, validation, null);
        }

        /// <summary>
        /// Validates l5x in two passes. The shared validate runs first. Then the full controller
        /// package is generated, and its own address findings are filtered to error severity. Any
        /// error finding stops the vendor with one diagnostic per finding, while findings of other
        /// severities do not block. The add-on bundle and the full package are both built from
        /// ir.ScanPeriodMs and ir.ProjectName, so the two stay consistent.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildL5x(
            ExportSnapshot snapshot, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = snapshot.VendorUserFbProgramLazy.Value;
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            var validationReport = validation.ResultValue;
            var aoiBundle = RockwellL5xAoiEmitter.renderBundle(prog, ir.ScanPeriodMs, ir.ProjectName);
            var fullPkg = RockwellFullControllerL5xEmitter.generate(aoiBundle, prog, ir.ScanPeriodMs, ir.ProjectName);
            var blockingVendorFindings = ListModule.Filter(AddressErrorFindingFilter.SharedErrorFilter, fullPkg.addressFindings);
            // A non-null TailOrNull means the F# list is not empty.
            if (blockingVendorFindings.TailOrNull != null)
            {
                return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(
                    ListModule.Map(new AddressFindingToDiagnostic(vendor), blockingVendorFindings));
            }
            return L5xWithReport(vendor, validationReport, aoiBundle, fullPkg, null);
        }

        /// <summary>
        /// Runs the shared validation and hands the Ok result, still wrapped, to
        /// SysmacWithSelfConsistent.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildSysmac(
            ExportSnapshot snapshot, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = snapshot.VendorUserFbProgramLazy.Value;
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            return SysmacWithSelfConsistent(vendor, ir, prog, validation, null);
        }

        /// <summary>
        /// Follows the same shape as buildSysmac, handing off to CodesysWithSourceFallback.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildCodesys(
            ExportSnapshot snapshot, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = snapshot.VendorUserFbProgramLazy.Value;
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            return CodesysWithSourceFallback(vendor, ir, prog, validation, null);
        }

        /// <summary>
        /// Follows the same shape as buildSysmac, handing off to TwincatWithNativeXml.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildTwincat(
            ExportSnapshot snapshot, VendorDescriptor vendor)
        {
            var ir = snapshot.Ir;
            var prog = snapshot.VendorUserFbProgramLazy.Value;
            var validation = validate(vendor, prog);
            if (validation.Tag != 0) return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue);
            return TwincatWithNativeXml(vendor, ir, prog, validation, null);
        }

        /// <summary>
        /// Dispatches on the exact, case-sensitive vendor key and turns three kinds of exception
        /// into diagnostics so that one vendor's failure becomes data rather than a throw. Only xgi
        /// and tia receive the requested target subset. An unknown key yields an unsupported
        /// diagnostic. Exception types not caught here propagate to the caller of generate.
        /// </summary>
        internal static FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> buildVendorWithTargets(
            FSharpSet<string> requestedTargets, ExportSnapshot snapshot, PlcVendorOptions options, VendorDescriptor vendor)
        {
            try
            {
                switch (vendor.KeyName)
                {
                    case "xgi": return buildXgi(requestedTargets, snapshot, options, vendor);
                    case "tia": return buildTia(requestedTargets, snapshot, options, vendor);
                    case "gxw3": return buildGxw3(snapshot, options, vendor);
                    case "l5x": return buildL5x(snapshot, vendor);
                    case "sysmac": return buildSysmac(snapshot, vendor);
                    case "codesys": return buildCodesys(snapshot, vendor);
                    case "twincat": return buildTwincat(snapshot, vendor);
                    default: return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(
                        FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("plc-vendors", vendor.KeyName, "Unknown vendor key: " + vendor.KeyName), FSharpList<ExportDiagnostic>.Empty));
                }
            }
            catch (Melronor.Codegen.TypedPlcIr.NumericProfileUnsupported npu)
            {
                // Data0 carries the message of the F# exception; it becomes a
                // PLC_NUMERIC_PROFILE_UNSUPPORTED diagnostic with status 422.
                string addrBuildMsg = npu.Data0;
                return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(
                    FSharpList<ExportDiagnostic>.Cons(new ExportDiagnostic("PLC_NUMERIC_PROFILE_UNSUPPORTED", 422, "plc-vendors", vendor.KeyName, addrBuildMsg), FSharpList<ExportDiagnostic>.Empty));
            }
            catch (ArgumentException ae)
            {
                // The message is searched ordinally for the collision marker; a match keeps the
                // full message under the collision code with status 422. Any other
                // ArgumentException, subclasses included, becomes unsupported with "ParamName:
                // message", using "argument" as the name when ParamName is null.
                string aeMsg = ae.Message ?? "";
                if (aeMsg.Contains("EXPORT-E422_ADDRESS_COLLISION", StringComparison.Ordinal))
                    return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(
                        FSharpList<ExportDiagnostic>.Cons(new ExportDiagnostic("EXPORT-E422_ADDRESS_COLLISION", 422, "plc-vendors", vendor.KeyName, aeMsg), FSharpList<ExportDiagnostic>.Empty));
                return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(
                    FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("plc-vendors", vendor.KeyName, (ae.ParamName ?? "argument") + ": " + aeMsg), FSharpList<ExportDiagnostic>.Empty));
            }
            catch (InvalidOperationException ioe)
            {
                // Covers the InvalidOperationException values not already turned into Results
                // inside BuildXgiBundle or BuildTiaBundle.
                return FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>.NewError(
                    FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("plc-vendors", vendor.KeyName, ioe.Message), FSharpList<ExportDiagnostic>.Empty));
            }
        }

        /// <summary>
        /// Derives a file-name stem from the document. A blank stem becomes "flow". Otherwise the
        /// trimmed text has every run of control characters or any of \ / : * ? " &lt; &gt; |
        /// replaced by one '_'. For example, "Line A: v2/final" becomes "Line A_ v2_final", because
        /// the space after the colon is kept.
        /// </summary>
        internal static string stemOf(ExportSnapshot snapshot)
        {
            var raw = string.IsNullOrWhiteSpace(snapshot.DocumentStem) ? "flow" : snapshot.DocumentStem.Trim();
            var s = Regex.Replace(raw, "[\\x00-\\x1f\\\\/:*?\"<>|]+", "_").Trim();
            return string.Equals(s, "") ? "flow" : s;
        }

        /// <summary>
        /// Re-homes a file under a root folder by prefixing root and '/' to its relative path: for
        /// example, root "r" and path "a/b.xml" give "r/a/b.xml". The name, content type, bytes,
        /// hash and provenance are passed through as they are, so the hash still matches the
        /// content.
        /// </summary>
        internal static GeneratedFile rooted(string root, GeneratedFile file)
        {
            return new GeneratedFile(file.FileName, root + "/" + file.RelativePath, file.ContentType, file.Bytes, file.Sha256, file.Provenance);
        }

        /// <summary>
        /// Normalizes each requested target (null becomes empty, then trimmed and lower-cased).
        /// Because the result is a set, " XGI " and "xgi" collapse into one entry. Each vendor, in
        /// catalog order, is then kept together with the subset of normalized targets it supports.
        /// Vendors with no overlap are dropped, so the result order follows the catalog, not the
        /// request.
        /// </summary>
        internal static FSharpList<Tuple<VendorDescriptor, FSharpSet<string>>> vendorsFor(FSharpSet<string> targets)
        {
            var normalized = SetModule.Map(TargetKeyNormalizer.SharedKeyNormalizer, targets);
            return ListModule.Choose(new VendorTargetMatcher(normalized), vendors);
        }

        /// <summary>
        /// Vendor selection happens before option validation, so a request that matches no vendor
        /// reports unsupported, listing the raw targets, even if the options are also bad.
        /// ListModule.Map builds every selected vendor before any result is examined. The
        /// diagnostics of all failed vendors are then concatenated in vendor order. A single
        /// failure returns only those diagnostics and drops the successful bundles.
        /// </summary>
        public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generate(
            ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
        {
            var selected = vendorsFor(targets);
            if (selected.TailOrNull == null)
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
            ExportDiagnostics.unsupported("plc-vendors", string.Join(",", SetModule.ToList(targets)), "No PLC vendor target was requested; accepted targets: " + string.Join(", ", SetModule.ToList(supportedTargets))),
                    FSharpList<ExportDiagnostic>.Empty));
            var checkedOptions = validateOptions(validatedOptions);
            if (checkedOptions.Tag != 0) return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(checkedOptions.ErrorValue);
            var validated = checkedOptions.ResultValue;
            var options = readOptions(validated);
            // Each vendor receives its own requested subset, together with the same snapshot and
            // parsed options.
            var batchBuild = ListModule.Map(new VendorBuildRunner(snapshot, options), selected);
            var batchFailures = ListModule.Collect(BundleDiagnosticsCollector.SharedDiagnostics, batchBuild);
            if (batchFailures.TailOrNull != null)
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(batchFailures);
            return BuildFamilyOutput(snapshot, options, batchBuild, null);
        }

        // 단독 산출물 ZIP (Studio 공유용).
        public static FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>> exportStudioZip(
            string format, ExportSnapshot snapshot, JsonObject options)
        {
            // Normalizes the format by mapping null to empty, trimming and lower-casing it, then
            // looks it up against each vendor's ZipFormatName using exact equality.
            var fmt = (format ?? "").Trim().ToLowerInvariant();
            var matchValue = ListModule.TryFind(new FormatVendorMatcher(fmt), vendors);
            if (matchValue == null)
                return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                    ExportDiagnostics.unsupported("plc-vendors", fmt, "Unknown Studio format: " + fmt), FSharpList<ExportDiagnostic>.Empty));
            var selected = matchValue.Value;
            // Given a set that holds only the ZIP format name, StudioFileBuilder finds no other
            // target, so for this vendor it yields just the archive and no rooted package.
            var result = generate(snapshot, SetModule.Singleton(selected.ZipFormatName), options);
            if (result.Tag != 0) return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(result.ErrorValue);
            var output = result.ResultValue;
            // The first file whose ContentType is exactly "application/zip" is returned; if none
            // is found, an internalFailure diagnostic is returned instead.
            var archiveOpt = ListModule.TryFind(ZipFileMatcher.SharedZipMatcher, output.Files);
            if (archiveOpt != null) return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewOk(archiveOpt.Value);
            return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                ExportDiagnostics.internalFailure("plc-vendors", selected.ZipFormatName, "The vendor ZIP was not produced."), FSharpList<ExportDiagnostic>.Empty));
        }

        public static Melronor.Export.Abstractions.IExportProvider provider
        {
            get
            {
                return VendorCatalog.ExportProvider;
            }
        }

        /// <summary>
        /// Wraps targetsOf as an F# function value; it keeps no state, so one shared instance is
        /// enough.
        /// </summary>
        internal sealed class TargetsOfVendorFunction : FSharpFunc<VendorDescriptor, FSharpSet<string>>
        {
            internal TargetsOfVendorFunction()
            {
            }

            public override FSharpSet<string> Invoke(VendorDescriptor vendor)
            {
                return targetsOf(vendor);
            }

            internal static readonly TargetsOfVendorFunction SharedTargetsOf = new TargetsOfVendorFunction();
        }

        /// <summary>
        /// Maps a vendor to its ZipFormatName, the key that the format and Studio lookups compare
        /// against.
        /// </summary>
        internal sealed class VendorFormatKeySelector : FSharpFunc<VendorDescriptor, string>
        {
            internal VendorFormatKeySelector()
            {
            }

            public override string Invoke(VendorDescriptor v)
            {
                return v.ZipFormatName;
            }

            internal static readonly VendorFormatKeySelector SharedFormatKey = new VendorFormatKeySelector();
        }

        /// <summary>
        /// Function form of fileEntry, used by vendorReport to build the files array.
        /// </summary>
        internal sealed class FileEntryMapper : FSharpFunc<GeneratedFile, JsonNode>
        {
            internal FileEntryMapper()
            {
            }

            public override JsonNode Invoke(GeneratedFile file)
            {
                return fileEntry(file);
            }

            internal static readonly FileEntryMapper SharedFileEntry = new FileEntryMapper();
        }

        /// <summary>
        /// Function form of XgiHardwareParamEmitter.provenanceOf, applied to XML bytes.
        /// </summary>
        internal sealed class XgiProvenanceVerifier : FSharpFunc<byte[], VerificationProvenance>
        {
            internal XgiProvenanceVerifier()
            {
            }

            public override VerificationProvenance Invoke(byte[] xmlBytes)
            {
                return LsXgi.XgiHardwareParamEmitter.provenanceOf(xmlBytes);
            }

            internal static readonly XgiProvenanceVerifier SharedXgiProvenance = new XgiProvenanceVerifier();
        }

        /// <summary>
        /// Describes one xgi I/O slot as JSON, using the keys base, slot, kind, module, points and
        /// used, in that order.
        /// </summary>
        internal sealed class XgiIoSlotMapper : FSharpFunc<XgiIoModuleSlot, JsonNode>
        {
            internal XgiIoSlotMapper()
            {
            }

            public override JsonNode Invoke(XgiIoModuleSlot slot)
            {
                return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("base", (JsonNode)JsonValue.Create(slot.baseIndex)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("slot", (JsonNode)JsonValue.Create(slot.slotIndex)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("kind", (JsonNode)JsonValue.Create(slot.kindName)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("module", (JsonNode)JsonValue.Create(slot.moduleName)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("points", (JsonNode)JsonValue.Create(slot.pointCount)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("used", (JsonNode)JsonValue.Create(slot.usedCount)),
                       FSharpList<Tuple<string, JsonNode>>.Empty)))))));
            }

            internal static readonly XgiIoSlotMapper SharedXgiSlot = new XgiIoSlotMapper();
        }

        /// <summary>
        /// Captures the requested version so that rewriteEngineeringVersion can be passed where a
        /// single-argument text transform is expected.
        /// </summary>
        internal sealed class EngineeringVersionRewriter : FSharpFunc<string, string>
        {
            internal readonly string tiaVersion;

            internal EngineeringVersionRewriter(string tiaVersion)
            {
                this.tiaVersion = tiaVersion;
            }

            public override string Invoke(string simaticMl)
            {
                return rewriteEngineeringVersion(tiaVersion, simaticMl);
            }
        }

        /// <summary>
        /// Function form of TiaHardwareAmlAndOpennessEmitter.provenanceOf, applied to AML bytes.
        /// </summary>
        internal sealed class TiaAmlProvenanceVerifier : FSharpFunc<byte[], VerificationProvenance>
        {
            internal TiaAmlProvenanceVerifier()
            {
            }

            public override VerificationProvenance Invoke(byte[] amlBytes)
            {
                return TiaHardwareAmlAndOpennessEmitter.provenanceOf(amlBytes);
            }

            internal static readonly TiaAmlProvenanceVerifier SharedTiaProvenance = new TiaAmlProvenanceVerifier();
        }

        /// <summary>
        /// Describes one tia I/O module as JSON. "channels" is the number of entries in
        /// ChannelsValue, not the channels themselves.
        /// </summary>
        internal sealed class TiaIoModuleMapper : FSharpFunc<TiaIoModule, JsonNode>
        {
            internal TiaIoModuleMapper()
            {
            }

            public override JsonNode Invoke(TiaIoModule m)
            {
                return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("position", (JsonNode)JsonValue.Create(m.PositionValue)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("name", (JsonNode)JsonValue.Create(m.NameValue)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("typeName", (JsonNode)JsonValue.Create(m.TypeNameValue)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("orderNumber", (JsonNode)JsonValue.Create(m.OrderNumberValue)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("kind", (JsonNode)JsonValue.Create(m.KindValue)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("startByte", (JsonNode)JsonValue.Create(m.StartByteValue)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("channels", (JsonNode)JsonValue.Create(m.ChannelsValue.Length)),
                       FSharpList<Tuple<string, JsonNode>>.Empty))))))));
            }

            internal static readonly TiaIoModuleMapper SharedTiaModule = new TiaIoModuleMapper();
        }

        /// <summary>
        /// Describes one iqr I/O module as JSON, using the keys slot, module, headDevice, points
        /// and used.
        /// </summary>
        internal sealed class IqrIoModuleMapper : FSharpFunc<IqrIoModule, JsonNode>
        {
            internal IqrIoModuleMapper()
            {
            }

            public override JsonNode Invoke(IqrIoModule m)
            {
                return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("slot", (JsonNode)JsonValue.Create(m.slotNumber)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("module", (JsonNode)JsonValue.Create(m.moduleName)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("headDevice", (JsonNode)JsonValue.Create(m.headDeviceName)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("points", (JsonNode)JsonValue.Create(m.pointCount)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("used", (JsonNode)JsonValue.Create(m.usedCount)),
                       FSharpList<Tuple<string, JsonNode>>.Empty))))));
            }

            internal static readonly IqrIoModuleMapper SharedIqrModule = new IqrIoModuleMapper();
        }

        /// <summary>
        /// Keeps only findings whose Severity equals AddressCollisionValidator.errorSeverity
        /// exactly (an ordinal comparison); buildL5x uses it to decide which findings block.
        /// </summary>
        internal sealed class AddressErrorFindingFilter : FSharpFunc<VendorAddressFinding, bool>
        {
            internal AddressErrorFindingFilter()
            {
            }

            public override bool Invoke(VendorAddressFinding f)
            {
                return string.Equals(f.Severity, AddressCollisionValidator.errorSeverity);
            }

            internal static readonly AddressErrorFindingFilter SharedErrorFilter = new AddressErrorFindingFilter();
        }

        /// <summary>
        /// Gives every blocking finding the same collision code and status 422. The finding's own
        /// code moves into the message: for example, a finding with Code "X" and Message "m" gives
        /// the message "X: m".
        /// </summary>
        internal sealed class AddressFindingToDiagnostic : FSharpFunc<VendorAddressFinding, ExportDiagnostic>
        {
            internal readonly VendorDescriptor vendor;

            internal AddressFindingToDiagnostic(VendorDescriptor vendor)
            {
                this.vendor = vendor;
            }

            public override ExportDiagnostic Invoke(VendorAddressFinding f)
            {
                return new ExportDiagnostic(AddressCollisionValidator.collisionCode, 422, "plc-vendors", vendor.KeyName, f.Code + ": " + f.Message);
            }
        }

        /// <summary>
        /// Function form of RockwellFullControllerL5xEmitter.verifyAoiOnly, returning Ok unit or a
        /// list of messages.
        /// </summary>
        internal sealed class AoiOnlyXmlVerifier : FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>>
        {
            internal AoiOnlyXmlVerifier()
            {
            }

            public override FSharpResult<Unit, FSharpList<string>> Invoke(byte[] xmlBytes)
            {
                return RockwellFullControllerL5xEmitter.verifyAoiOnly(xmlBytes);
            }

            internal static readonly AoiOnlyXmlVerifier SharedAoiVerifier = new AoiOnlyXmlVerifier();
        }

        /// <summary>
        /// Pairs a verifier with RockwellFullControllerL5xEmitter.provenanceOf so that the
        /// verification outcome becomes the file's provenance.
        /// </summary>
        internal sealed class VerifierProvenanceFunction : FSharpFunc<byte[], VerificationProvenance>
        {
            internal readonly FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>> verifier;

            internal VerifierProvenanceFunction(FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>> verifier)
            {
                this.verifier = verifier;
            }

            public override VerificationProvenance Invoke(byte[] xmlBytes)
            {
                return RockwellFullControllerL5xEmitter.provenanceOf(verifier, xmlBytes);
            }
        }

        /// <summary>
        /// Turns a (name, xml) pair into a verified XML file under "01_plc/aoi_only/": for example,
        /// ("Motor.L5X", xml) goes to "01_plc/aoi_only/Motor.L5X", checked by the add-on-only
        /// verifier.
        /// </summary>
        internal sealed class AoiOnlyFileBuilder : FSharpFunc<Tuple<string, string>, GeneratedFile>
        {
            internal AoiOnlyFileBuilder()
            {
            }

            public override GeneratedFile Invoke(Tuple<string, string> tupledArg)
            {
                var name = tupledArg.Item1;
                var xml = tupledArg.Item2;
                return verifiedXmlFile("01_plc/aoi_only/" + name, "application/xml",
                    new VerifierProvenanceFunction(AoiOnlyXmlVerifier.SharedAoiVerifier), xml);
            }

            internal static readonly AoiOnlyFileBuilder SharedAoiFile = new AoiOnlyFileBuilder();
        }

        /// <summary>
        /// Function form of RockwellFullControllerL5xEmitter.verifyProject, the whole-project
        /// counterpart of AoiOnlyXmlVerifier.
        /// </summary>
        internal sealed class ProjectXmlVerifier : FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>>
        {
            internal ProjectXmlVerifier()
            {
            }

            public override FSharpResult<Unit, FSharpList<string>> Invoke(byte[] xmlBytes)
            {
                return RockwellFullControllerL5xEmitter.verifyProject(xmlBytes);
            }

            internal static readonly ProjectXmlVerifier SharedProjectVerifier = new ProjectXmlVerifier();
        }

        /// <summary>
        /// Has the same shape as VerifierProvenanceFunction, capturing whichever verifier it is
        /// given.
        /// </summary>
        internal sealed class ProjectVerifierProvenanceFunction : FSharpFunc<byte[], VerificationProvenance>
        {
            internal readonly FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>> verifier;

            internal ProjectVerifierProvenanceFunction(FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>> verifier)
            {
                this.verifier = verifier;
            }

            public override VerificationProvenance Invoke(byte[] xmlBytes)
            {
                return RockwellFullControllerL5xEmitter.provenanceOf(verifier, xmlBytes);
            }
        }

        /// <summary>
        /// Describes one Logix module as JSON, using the keys slot, name, catalogNumber, kind,
        /// capacity and used.
        /// </summary>
        internal sealed class LogixModuleMapper : FSharpFunc<LogixModule, JsonNode>
        {
            internal LogixModuleMapper()
            {
            }

            public override JsonNode Invoke(LogixModule m)
            {
                return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("slot", (JsonNode)JsonValue.Create(m.slotNumber)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("name", (JsonNode)JsonValue.Create(m.moduleName)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("catalogNumber", (JsonNode)JsonValue.Create(m.moduleCatalogNumber)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("kind", (JsonNode)JsonValue.Create(m.moduleKind)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("capacity", (JsonNode)JsonValue.Create(m.moduleCapacity)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("used", (JsonNode)JsonValue.Create(m.usedSlots)),
                       FSharpList<Tuple<string, JsonNode>>.Empty)))))));
            }

            internal static readonly LogixModuleMapper SharedLogixModule = new LogixModuleMapper();
        }

        /// <summary>
        /// Turns a pair into a JSON object where Item1 becomes "from" and Item2 becomes "to".
        /// </summary>
        internal sealed class FromToNodeMapper : FSharpFunc<Tuple<string, string>, JsonNode>
        {
            internal FromToNodeMapper()
            {
            }

            public override JsonNode Invoke(Tuple<string, string> tupledArg)
            {
                return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("from", (JsonNode)JsonValue.Create(tupledArg.Item1)),
                       FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("to", (JsonNode)JsonValue.Create(tupledArg.Item2)),
                       FSharpList<Tuple<string, JsonNode>>.Empty)));
            }

            internal static readonly FromToNodeMapper SharedFromTo = new FromToNodeMapper();
        }

        /// <summary>
        /// Captures one native file's kind so that TwincatNativeXmlEmitter.provenanceOf checks
        /// those bytes for that kind.
        /// </summary>
        internal sealed class TwincatProvenanceFunction : FSharpFunc<byte[], VerificationProvenance>
        {
            internal readonly string kind;

            internal TwincatProvenanceFunction(string kind)
            {
                this.kind = kind;
            }

            public override VerificationProvenance Invoke(byte[] xmlBytes)
            {
                return TwincatNativeXmlEmitter.provenanceOf(kind, xmlBytes);
            }
        }

        /// <summary>
        /// Places each native file under "03_native/" with its own file name, and verifies it
        /// according to that file's kind.
        /// </summary>
        internal sealed class TwincatFileBuilder : FSharpFunc<TwincatNativeFile, GeneratedFile>
        {
            internal TwincatFileBuilder()
            {
            }

            public override GeneratedFile Invoke(TwincatNativeFile f)
            {
                return verifiedXmlFile("03_native/" + f.fileName, "application/xml", new TwincatProvenanceFunction(f.kind), f.xml);
            }

            internal static readonly TwincatFileBuilder SharedTwincatFile = new TwincatFileBuilder();
        }

        /// <summary>
        /// Function form of DeterministicArchiveWriter.ofGeneratedFile, used to turn generated
        /// files into archive entries.
        /// </summary>
        internal sealed class ArchiveEntryMapper : FSharpFunc<GeneratedFile, DeterministicArchiveWriter.ArchiveEntry>
        {
            internal ArchiveEntryMapper()
            {
            }

            public override DeterministicArchiveWriter.ArchiveEntry Invoke(GeneratedFile file)
            {
                return DeterministicArchiveWriter.ofGeneratedFile(file);
            }

            internal static readonly ArchiveEntryMapper SharedArchiveEntry = new ArchiveEntryMapper();
        }

        /// <summary>
        /// Normalizes a target name for matching: null becomes empty, and the text is trimmed and
        /// lower-cased with the invariant culture.
        /// </summary>
        internal sealed class TargetKeyNormalizer : FSharpFunc<string, string>
        {
            internal TargetKeyNormalizer()
            {
            }

            public override string Invoke(string t)
            {
                return (t ?? "").Trim().ToLowerInvariant();
            }

            internal static readonly TargetKeyNormalizer SharedKeyNormalizer = new TargetKeyNormalizer();
        }

        /// <summary>
        /// Captures the normalized request so that ListModule.Choose can keep a vendor together
        /// with its overlapping targets. A null return is F#'s None, and it drops vendors with no
        /// overlap.
        /// </summary>
        internal sealed class VendorTargetMatcher : FSharpFunc<VendorDescriptor, FSharpOption<Tuple<VendorDescriptor, FSharpSet<string>>>>
        {
            internal readonly FSharpSet<string> normalized;

            internal VendorTargetMatcher(FSharpSet<string> normalized)
            {
                this.normalized = normalized;
            }

            public override FSharpOption<Tuple<VendorDescriptor, FSharpSet<string>>> Invoke(VendorDescriptor vendor)
            {
                var overlap = SetModule.Intersect(normalized, targetsOf(vendor));
                return overlap.IsEmpty ? null : FSharpOption<Tuple<VendorDescriptor, FSharpSet<string>>>.Some(Tuple.Create(vendor, overlap));
            }
        }

        /// <summary>
        /// Builds one vendor and keeps the requested subset next to the result, so later steps know
        /// which targets each bundle was built for.
        /// </summary>
        internal sealed class VendorBuildRunner : FSharpFunc<Tuple<VendorDescriptor, FSharpSet<string>>, Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>>>
        {
            internal readonly ExportSnapshot snapshot;
            internal readonly PlcVendorOptions options;

            internal VendorBuildRunner(ExportSnapshot snapshot, PlcVendorOptions options)
            {
                this.snapshot = snapshot;
                this.options = options;
            }

            public override Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>> Invoke(Tuple<VendorDescriptor, FSharpSet<string>> tupledArg)
            {
                var vendor = tupledArg.Item1;
                var requested = tupledArg.Item2;
                return Tuple.Create(requested, buildVendorWithTargets(requested, snapshot, options, vendor));
            }
        }

        /// <summary>
        /// Yields an empty list for Ok and the error list for Error, so that ListModule.Collect
        /// concatenates only the failures, in vendor order.
        /// </summary>
        internal sealed class BundleDiagnosticsCollector : FSharpFunc<Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>>, FSharpList<ExportDiagnostic>>
        {
            internal BundleDiagnosticsCollector()
            {
            }

            public override FSharpList<ExportDiagnostic> Invoke(Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>> tupledArg)
            {
                var result = tupledArg.Item2;
                return result.Tag == 0 ? FSharpList<ExportDiagnostic>.Empty : result.ErrorValue;
            }

            internal static readonly BundleDiagnosticsCollector SharedDiagnostics = new BundleDiagnosticsCollector();
        }

        /// <summary>
        /// Turns a build result into an option: null (None) for Error, and Some of the pair with
        /// the unwrapped bundle for Ok.
        /// </summary>
        internal sealed class SuccessfulBundleSelector : FSharpFunc<Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>>, FSharpOption<Tuple<FSharpSet<string>, VendorBundleOutput>>>
        {
            internal SuccessfulBundleSelector()
            {
            }

            public override FSharpOption<Tuple<FSharpSet<string>, VendorBundleOutput>> Invoke(Tuple<FSharpSet<string>, FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>>> tupledArg)
            {
                var result = tupledArg.Item2;
                if (result.Tag == 1) return null;
                return FSharpOption<Tuple<FSharpSet<string>, VendorBundleOutput>>.Some(Tuple.Create(tupledArg.Item1, result.ResultValue));
            }

            internal static readonly SuccessfulBundleSelector SharedBundleSelector = new SuccessfulBundleSelector();
        }

        /// <summary>
        /// True for any requested target other than the vendor's ZIP format name; StudioFileBuilder
        /// uses it to decide whether a rooted package is wanted.
        /// </summary>
        internal sealed class OtherTargetPredicate : FSharpFunc<string, bool>
        {
            internal readonly VendorBundleOutput output;

            internal OtherTargetPredicate(VendorBundleOutput output)
            {
                this.output = output;
            }

            public override bool Invoke(string t)
            {
                return !string.Equals(t, output.vendor.ZipFormatName);
            }
        }

        /// <summary>
        /// Captures a root folder so that rooted can be mapped over a file list.
        /// </summary>
        internal sealed class RootPathMapper : FSharpFunc<GeneratedFile, GeneratedFile>
        {
            internal readonly string root;

            internal RootPathMapper(string root)
            {
                this.root = root;
            }

            public override GeneratedFile Invoke(GeneratedFile file)
            {
                return rooted(root, file);
            }
        }

        /// <summary>
        /// Decides which files one vendor contributes, based on its requested set. Any target other
        /// than the ZIP name adds the package: every file re-rooted under RootPath, followed by a
        /// rooted manifest built from the unrooted files. The ZIP name adds one archive named stem
        /// plus ZipSuffixText, built from the unrooted files. For example, a set of {zip, other}
        /// yields the package followed by the archive, {zip} yields only the archive, and {other}
        /// yields only the package.
        /// </summary>
        internal sealed class StudioFileBuilder : FSharpFunc<Tuple<FSharpSet<string>, VendorBundleOutput>, FSharpList<GeneratedFile>>
        {
            internal readonly string stem;

            internal StudioFileBuilder(string stem)
            {
                this.stem = stem;
            }

            public override FSharpList<GeneratedFile> Invoke(Tuple<FSharpSet<string>, VendorBundleOutput> tupledArg)
            {
                var targetSet = tupledArg.Item1;
                var output = tupledArg.Item2;
                var singleFileRequested = targetSet.Contains(output.vendor.ZipFormatName);
                var packageRequested = SetModule.Exists(new OtherTargetPredicate(output), targetSet);
                var package = packageRequested
                    ? ListModule.Append(ListModule.Map(new RootPathMapper(output.vendor.RootPath), output.files),
                        FSharpList<GeneratedFile>.Cons(rooted(output.vendor.RootPath, packageManifest(output.files)), FSharpList<GeneratedFile>.Empty))
                    : FSharpList<GeneratedFile>.Empty;
                var archive = singleFileRequested
                    ? FSharpList<GeneratedFile>.Cons(DeterministicArchiveWriter.buildFromGeneratedFiles("plc-vendors", stem + output.vendor.ZipSuffixText, output.files), FSharpList<GeneratedFile>.Empty)
                    : FSharpList<GeneratedFile>.Empty;
                return ListModule.Append(package, archive);
            }
        }

        /// <summary>
        /// Wraps a string as a JSON value for use with ListModule.Map.
        /// </summary>
        internal sealed class StringToJsonNodeMapper : FSharpFunc<string, JsonNode>
        {
            internal StringToJsonNodeMapper()
            {
            }

            public override JsonNode Invoke(string value)
            {
                return JsonValue.Create(value);
            }

            internal static readonly StringToJsonNodeMapper SharedStringNode = new StringToJsonNodeMapper();
        }

        /// <summary>
        /// Selects the report node of a successful bundle and ignores its target set.
        /// </summary>
        internal sealed class SummaryNodeSelector : FSharpFunc<Tuple<FSharpSet<string>, VendorBundleOutput>, JsonNode>
        {
            internal SummaryNodeSelector()
            {
            }

            public override JsonNode Invoke(Tuple<FSharpSet<string>, VendorBundleOutput> tupledArg)
            {
                return tupledArg.Item2.report;
            }

            internal static readonly SummaryNodeSelector SharedSummarySelector = new SummaryNodeSelector();
        }

        /// <summary>
        /// Has the same mapping as FileEntryMapper, with its own shared instance.
        /// </summary>
        internal sealed class ArchiveFileEntryMapper : FSharpFunc<GeneratedFile, JsonNode>
        {
            internal ArchiveFileEntryMapper()
            {
            }

            public override JsonNode Invoke(GeneratedFile file)
            {
                return fileEntry(file);
            }

            internal static readonly ArchiveFileEntryMapper SharedArchiveFileEntry = new ArchiveFileEntryMapper();
        }

        /// <summary>
        /// Compares by exact equality, so the caller must normalize the format first, as
        /// exportStudioZip does.
        /// </summary>
        internal sealed class FormatVendorMatcher : FSharpFunc<VendorDescriptor, bool>
        {
            internal readonly string normalized;

            internal FormatVendorMatcher(string normalized)
            {
                this.normalized = normalized;
            }

            public override bool Invoke(VendorDescriptor v)
            {
                return string.Equals(v.ZipFormatName, normalized);
            }
        }

        /// <summary>
        /// Selects archive files by the exact content type "application/zip".
        /// </summary>
        internal sealed class ZipFileMatcher : FSharpFunc<GeneratedFile, bool>
        {
            internal ZipFileMatcher()
            {
            }

            public override bool Invoke(GeneratedFile f)
            {
                return string.Equals(f.ContentType, "application/zip");
            }

            internal static readonly ZipFileMatcher SharedZipMatcher = new ZipFileMatcher();
        }

        /// <summary>
        /// Puts the static members behind IExportProvider. FamilyId is the same "plc-vendors"
        /// string that the diagnostics in this class use.
        /// </summary>
        internal sealed class ExportProviderAdapter : Melronor.Export.Abstractions.IExportProvider
        {
            string Melronor.Export.Abstractions.IExportProvider.FamilyId => "plc-vendors";

            FSharpList<string> Melronor.Export.Abstractions.IExportProvider.ServiceCodes => serviceCodes;

            FSharpSet<string> Melronor.Export.Abstractions.IExportProvider.SupportedTargets => supportedTargets;

            FSharpSet<string> Melronor.Export.Abstractions.IExportProvider.SupportedSingleFormats => supportedSingleFormats;

            /// <summary>
            /// Delegates directly to validateOptions, so the spec check and the IPv4 check both
            /// apply.
            /// </summary>
            FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> Melronor.Export.Abstractions.IExportProvider.ValidateOptions(JsonObject familyOptions)
            {
                return validateOptions(familyOptions);
            }

            /// <summary>
            /// Delegates directly to generate; the options are validated again there even though
            /// the name says they are already validated.
            /// </summary>
            FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> Melronor.Export.Abstractions.IExportProvider.Generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
            {
                return generate(snapshot, targets, validatedOptions);
            }
        }
    }
}
