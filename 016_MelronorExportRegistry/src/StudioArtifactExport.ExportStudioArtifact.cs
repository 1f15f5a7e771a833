/*
 * Turns one compiled source into a single export artifact chosen by the fmt string.
 * ExportStudioArtifact takes an already-successful compile result, derives a cleaned file stem,
 * builds a snapshot project and a sha256 digest of the normalized source, then walks an ordered
 * chain of format checks where the first match wins. Each branch either calls a generator and
 * picks one file from its output, or hands off to a sibling export method, and wraps the bytes
 * with CreateExportResult or CreateArtifactWriter. Failures come back as an error result of (code,
 * message), and exceptions thrown inside the chain are mapped to codes by the catch block.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.HmiScada;
using Melronor.Export.PlcVendors;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Ir;

namespace Melronor.Export.Registry;

public static partial class StudioArtifactExport
{
    /// <summary>
    /// Entry point for one export. Precondition: matchValue must be an Ok result, because its
    /// ResultValue is read directly below with no IsOk check. src and dt feed the snapshot,
    /// normSource feeds the digest and the direct compile and AAS paths, and codeCommit is passed
    /// into both the snapshot and the per-family options. The result is either a
    /// StudioArtifactExportResult or an error tuple whose first item is an export code and whose
    /// second is a user-facing message.
    /// </summary>
    internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> ExportStudioArtifact(FSharpOption<string> documentStemOpt, string codeCommit, string src, string fmt, JsonObject engineeringOptions, string normSource, int dt, FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>> matchValue, Unit unitVar)
    {
        // The SDF document is needed later only by the address-collision check in the st and
        // plcopen-xml branches, and as snapshot input.
        var sdfDocument = matchValue.ResultValue.Item1;

        // The project IR is the source for the emitters that bypass the snapshot, such as timing,
        // hmi-html, the usda fallback and the ST or PLCopen fallbacks.
        var projectIr = matchValue.ResultValue.Item2;

        // Stem choice: a non-blank documentStemOpt wins; otherwise the project name is used, and
        // "flow" if that is blank too. For example, Some("  ") with ProjectName "" ends up as
        // cleanStem("flow"). The cleaned stem is the prefix of almost every output file name
        // below.
        var documentStemClean = documentStemOpt != null && !string.IsNullOrWhiteSpace(documentStemOpt.Value)
            ? SnapshotBuilder.cleanStem(documentStemOpt.Value)
            : SnapshotBuilder.cleanStem(!string.IsNullOrWhiteSpace(projectIr.ProjectName) ? projectIr.ProjectName : "flow");

        // The snapshot is built once and shared by every generator-based branch, so all of them
        // see the same stem and dt.
        var snapProject = SnapshotBuilder.buildFromCompiled(new SnapshotBuilder.SnapshotInput(src, FSharpOption<string>.Some(documentStemClean), dt, "", codeCommit, null), sdfDocument, projectIr);

        // The digest is taken over the normalized source, not src, so two inputs that normalize to
        // the same text get the same key.
        var bytes = ((Encoding)utf8NoBom).GetBytes(normSource);

        // Produces "sha256:" plus 64 lowercase hex characters, since SHA-256 yields 32 bytes and
        // each byte becomes two hex digits, so the string is 71 characters long. It is passed to
        // optionsFor and ExportEngineeringArtifact. It is computed before the try, so failures up
        // to here are not mapped to export codes.
        var dsk = ("sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());

        try
        {
            // string.Equals with no comparison argument is ordinal and case-sensitive, so
            // "Scene3d-Build-Html" falls through to the unknown-format error. The branch order
            // matters: a key also present in engineeringDocuments or in the vendor list is handled
            // by whichever branch comes first.
            if (string.Equals(fmt, "scene3d-build-html"))
            {
                // pickFile selects one generated file with the given filter and returns a result;
                // on error that error is forwarded unchanged through failed.
                var buildHtml = pickFile(generateCadTwinMedia(snapProject, "scene3d-build-html", engineeringOptions), BuildShowHtmlFileFilter.Instance);

                if (buildHtml.IsError)
                {
                    return failed(buildHtml.ErrorValue);
                }

                return CreateExportResult("scene3d-build-html", "artifact.3d.build-show.html", "text/html; charset=utf-8", buildHtml.ResultValue.Bytes);
            }

            else if (string.Equals(fmt, "scene3d-build-zip"))
            {
                var buildZip = pickFile(generateCadTwinMedia(snapProject, "scene3d-build-zip", engineeringOptions), Scene3dBuildZipFilter.Instance);

                if (buildZip.IsError)
                {
                    return failed(buildZip.ErrorValue);
                }

                // The zip name is the stem joined with a fixed suffix, e.g. stem "line1" gives
                // "line1-scene3d-build-export.zip"; the HTML branch above uses a fixed name
                // instead.
                return CreateExportResult("scene3d-build-zip", (documentStemClean + ("-" + "scene3d-build-export.zip")), "application/zip", buildZip.ResultValue.Bytes);
            }

            else if (string.Equals(fmt, "timing-svg"))
            {
                // Only the "timing" family is resolved here, so options belonging to other
                // families do not affect this output.
                var optionsEnvelope = EngineeringExports.resolveEnvelopeForFamilies(FSharpList<string>.Cons("timing", FSharpList<string>.Empty), engineeringOptions);

                var opts = EngineeringExports.optionsFor(optionsEnvelope, "timing", dsk, "", codeCommit);

                // Only the first tuple item, the SVG text, is used. The emitter works on projectIr
                // directly instead of the snapshot, and its text is LF-normalized before encoding.
                var timingResult = TimingAndHandshakeEmitter.timingIso7200SvgOrInconclusive(projectIr, opts);

                var timingSvgText = timingResult.Item1;

                return CreateExportResult("timing-svg", (documentStemClean + "-timing.svg"), "image/svg+xml", ((Encoding)utf8NoBom).GetBytes(AasxPackageEngine.normalizeLf(timingSvgText)));
            }

            else if (engineeringDocuments.ContainsKey(fmt))
            {
                // Each engineeringDocuments entry pairs a family key (Item1) with the emitted file
                // name to look for (Item2).
                var document = engineeringDocuments[fmt];

                var famEmit = document.Item2;

                var famKey = document.Item1;

                var optionsEnvelope_1 = EngineeringExports.resolveEnvelopeForFamilies(FSharpList<string>.Cons(famKey, FSharpList<string>.Empty), engineeringOptions);

                var opts_1 = EngineeringExports.optionsFor(optionsEnvelope_1, famKey, dsk, "", codeCommit);

                // Generation is limited to the single requested format through the singleton set,
                // and the family report is kept for the error message below.
                var famExport = EngineeringExports.generateFor(snapProject, famKey, opts_1, SetModule.Singleton<string>(fmt));

                // TryFind returns the first artifact that matches the filter built from famEmit,
                // or null, which is how an absent F# option appears here.
                FSharpOption<EngineeringArtifact> alt = ListModule.TryFind<EngineeringArtifact>(new ArtifactFileNameFilter(famEmit), famExport.Artifacts);

                if (alt != null)
                {
                    var artifact = alt.Value;

                    // The output name is the stem, a hyphen, and the artifact's own file name, and
                    // content type and bytes are taken unchanged from the artifact.
                    return CreateExportResult(fmt, (documentStemClean + ("-" + artifact.FileName)), artifact.ContentType, artifact.Bytes);
                }

                var diagCode = "EXPORT-E422_UNSUPPORTED";

                // The format takes three strings in order: the file name that was expected, the
                // family key, and the report status.
                var reportFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s was not produced: the %s report is %s."));

                // For example, famEmit "report.pdf", famKey "timing" and a report with no status
                // give "report.pdf was not produced: the timing report is INCONCLUSIVE.", since
                // "INCONCLUSIVE" is passed as the fallback for a missing status.
                var detail = FSharpFunc<string, string>.InvokeFast<string, string>(reportFormat, famEmit, famKey, EngineeringCommon.getText(famExport.Report, "status", "INCONCLUSIVE"));

                return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>(diagCode, detail));
            }

            else if (isEngineeringFormat(fmt))
            {
                // Remaining engineering formats that have no engineeringDocuments entry are
                // delegated whole, with the already computed stem, snapshot and digest.
                return ExportEngineeringArtifact(codeCommit, engineeringOptions, documentStemClean, snapProject, dsk, fmt, null);
            }

            else if (string.Equals(fmt, "st"))
            {
                // The collision check runs on the PLC-codegen projection of the IR, before any ST
                // is produced.
                var addrME = PlcProgram.validateAddressCollisions(FSharpOption<SdfDocument>.Some(sdfDocument), CodegenEngine.projectForPlcCodegen(projectIr));

                // Only an error carrying a non-empty diagnostic list blocks the export; TailOrNull
                // is null only for the empty list, so an error with no diagnostics falls through
                // to compilation.
                if (addrME.IsError && (addrME.ErrorValue.TailOrNull != null))
                {
                    var dAddr0 = addrME.ErrorValue;

                    // Only the first diagnostic is reported: Item1 is used as the location and
                    // Item4 as the message, joined as "location: message".
                    var messageAddr = dAddr0.HeadOrDefault.Item4;

                    var locAddr = dAddr0.HeadOrDefault.Item1;

                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_ADDRESS_COLLISION", locAddr + ": " + messageAddr));
                }

                string stText;

                try
                {
                    var outDict = PlcProgram.compile(normSource, dt);

                    // The compiled text is used only when status is present, non-null and exactly
                    // "OK". Any other status switches to IR-based generation with a fixed target
                    // profile string, and both paths are LF-normalized.
                    stText = outDict.ContainsKey("status") && outDict["status"] != null && string.Equals(outDict["status"].GetValue<string>(), "OK")
                             ? AasxPackageEngine.normalizeLf(outDict["st"]["text"].GetValue<string>())
                             : AasxPackageEngine.normalizeLf(CodegenEngine.generateSt5Zone(projectIr, "LS_XG5000_XGI_COMPACT/1"));
                }
                catch (Exception)
                {
                    // Any exception from compile or from reading the "st" text, such as a missing
                    // key or a non-string value, leads to the same IR-based fallback, so a compile
                    // failure alone never fails this export. An exception from the fallback itself
                    // reaches the outer catch.
                    stText = AasxPackageEngine.normalizeLf(CodegenEngine.generateSt5Zone(projectIr, "LS_XG5000_XGI_COMPACT/1"));
                }

                // The file name is the plain stem plus ".st", with no hyphenated suffix as the
                // other formats use.
                return CreateExportResult("st", documentStemClean + ".st", "text/plain;charset=utf-8", ((Encoding)utf8NoBom).GetBytes(stText));
            }

            else if (string.Equals(fmt, "plcopen-xml"))
            {
                // Same collision gate as the st branch; a collision stops the PLCopen export
                // before compilation.
                var addrME = PlcProgram.validateAddressCollisions(FSharpOption<SdfDocument>.Some(sdfDocument), CodegenEngine.projectForPlcCodegen(projectIr));

                if (addrME.IsError && (addrME.ErrorValue.TailOrNull != null))
                {
                    var dAddr0 = addrME.ErrorValue;

                    var messageAddr = dAddr0.HeadOrDefault.Item4;

                    var locAddr = dAddr0.HeadOrDefault.Item1;

                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_ADDRESS_COLLISION", locAddr + ": " + messageAddr));
                }

                string plcopenText;

                try
                {
                    var outDict = PlcProgram.compile(normSource, dt);

                    // Same status rule as for ST, but the text is read from the "plcopen" entry
                    // and the fallback is generatePlcopenXml.
                    plcopenText = outDict.ContainsKey("status") && outDict["status"] != null && string.Equals(outDict["status"].GetValue<string>(), "OK")
                                  ? AasxPackageEngine.normalizeLf(outDict["plcopen"]["text"].GetValue<string>())
                                  : AasxPackageEngine.normalizeLf(CodegenEngine.generatePlcopenXml(projectIr));
                }
                catch (Exception)
                {
                    // Any exception while compiling or reading the PLCopen text falls back to XML
                    // generated from the IR.
                    plcopenText = AasxPackageEngine.normalizeLf(CodegenEngine.generatePlcopenXml(projectIr));
                }

                return CreateExportResult("plcopen-xml", documentStemClean + ".plcopen.xml", "application/xml", ((Encoding)utf8NoBom).GetBytes(plcopenText));
            }

            else if (ListModule.Exists<VendorDescriptor>(new VendorZipFormatChecker(fmt), PlcVendorsExportProvider.vendors))
            {
                var vendorBundle = vendorZip(fmt, snapProject, documentStemClean);

                if (vendorBundle.IsError)
                {
                    var diags = vendorBundle.ErrorValue;

                    // When an unsupported-type diagnostic is present, the first one is returned
                    // with its own code and message, taking precedence over the combined message.
                    var optError = ListModule.TryFind<ExportDiagnostic>(UnsupportedDiagnosticFilter.Instance, diags);

                    if (optError != null)
                    {
                        var eVal = optError.Value;

                        return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>(eVal.Code, eVal.Message));
                    }

                    var formatNameSafe = vendorUnsupportedMessage(fmt);

                    // All diagnostic messages are joined with "; ", e.g. messages "a" and "b" give
                    // "a; b", and the result is appended after the vendor message with a space.
                    var diagMsg = StringModule.Concat("; ", ListModule.Map<ExportDiagnostic, string>(DiagnosticMessageSelector.Instance, diags));

                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_UNSUPPORTED", formatNameSafe + " " + diagMsg));
                }

                var bundle = vendorBundle.ResultValue;

                // The vendor bundle supplies its own file name, so the stem is used only inside
                // vendorZip.
                return CreateExportResult(fmt, bundle.FileName, "application/zip", bundle.Bytes);
            }

            else if (string.Equals(fmt, "hmi-html"))
            {
                // The envelope is resolved only so that invalid HMI options fail the export; its
                // value is not passed to generateHmiPackage, which reads projectIr alone.
                var hmiEnvelope = resolveEnvelopeForStudio(FSharpList<string>.Cons("hmi-scada", FSharpList<string>.Cons("scada", FSharpList<string>.Cons("opcua", FSharpList<string>.Empty))), FSharpList<string>.Cons("hmi-scada", FSharpList<string>.Cons("scada", FSharpList<string>.Empty)), engineeringOptions);

                if (hmiEnvelope.IsError)
                {
                    return failed(hmiEnvelope.ErrorValue);
                }

                var pkg = WebHmiHtmlEmitter.generateHmiPackage(projectIr);

                // Only the HmiHtml part of the package is exported, LF-normalized and encoded as
                // UTF-8.
                return CreateExportResult("hmi-html", documentStemClean + "-hmi.html", "text/html;charset=utf-8", ((Encoding)utf8NoBom).GetBytes(AasxPackageEngine.normalizeLf(pkg.HmiHtml)));
            }

            else if (string.Equals(fmt, "opcua-xml"))
            {
                // Unlike the HMI page, the nodeset comes from the HMI/SCADA generator on the
                // snapshot, and the options go through that generator.
                var nodeset = pickFile(generateHmiScada(snapProject, "opcua-xml", engineeringOptions), ScadaNodesetFileFilter.Instance);

                if (nodeset.IsError)
                {
                    return failed(nodeset.ErrorValue);
                }

                return CreateExportResult("opcua-xml", documentStemClean + "-opcua.nodeset2.xml", "application/xml", nodeset.ResultValue.Bytes);
            }

            else if (string.Equals(fmt, "hmi-vendors-zip"))
            {
                var vendorsZip = pickFile(generateHmiScada(snapProject, "hmi-vendors-zip", engineeringOptions), HmiVendorsBundleFileFilter.Instance);

                // These three branches pass the pickFile result, success or error, straight to the
                // writer built by CreateArtifactWriter instead of checking IsError here.
                return CreateArtifactWriter("hmi-vendors-zip", documentStemClean + "-hmi-vendors.zip").Invoke(vendorsZip);
            }

            else if (string.Equals(fmt, "scada-html"))
            {
                var scadaHtml = pickFile(generateHmiScada(snapProject, "scada-html", engineeringOptions), ScadaReportHtmlFileFilter.Instance);

                return CreateArtifactWriter("scada-html", documentStemClean + "-scada_engineering_report.html").Invoke(scadaHtml);
            }

            else if (string.Equals(fmt, "scada-pdf"))
            {
                var scadaPdf = pickFile(generateHmiScada(snapProject, "scada-pdf", engineeringOptions), ScadaReportPdfFileFilter.Instance);

                return CreateArtifactWriter("scada-pdf", documentStemClean + "-scada_engineering_report.pdf").Invoke(scadaPdf);
            }

            else if (fmt is "usda" or "openusd")
            {
                var usdEnvelope = resolveEnvelopeForStudio(FSharpList<string>.Cons("cad-twin-media", FSharpList<string>.Cons("cad-3d", FSharpList<string>.Cons("sop", FSharpList<string>.Empty))), FSharpList<string>.Cons("cad-twin-media", FSharpList<string>.Cons("cad-3d", FSharpList<string>.Cons("sop", FSharpList<string>.Empty))), engineeringOptions);

                if (usdEnvelope.IsError)
                {
                    return failed(usdEnvelope.ErrorValue);
                }

                var envelope = usdEnvelope.ResultValue;

                // When the envelope yields no CAD/twin options, the USD text is generated straight
                // from projectIr; otherwise it comes from the CAD/twin generator with the full
                // engineering options.
                var optTw = cadTwinMediaOptions(envelope);

                if (optTw.Count == 0)
                {
                    var pkg_1 = OpenUsdAndGltfManifestEmitter.generate3dUsdAndCinematicPackage(projectIr);

                    return CreateExportResult("usda", documentStemClean + ".usda", "text/plain;charset=utf-8", ((Encoding)utf8NoBom).GetBytes(AasxPackageEngine.normalizeLf(pkg_1.UsdaText)));
                }

                var usda = pickFile(generateCadTwinMedia(snapProject, "usda", engineeringOptions), UsdaFileFilter.Instance);

                if (usda.IsError)
                {
                    return failed(usda.ErrorValue);
                }

                return CreateExportResult("usda", documentStemClean + ".usda", "text/plain;charset=utf-8", usda.ResultValue.Bytes);
            }

            else if (fmt is "cad-3d-dwg" or "3d-dwg" or "dwg-3d")
            {
                var layoutDwg = pickFile(generateCadTwinMedia(snapProject, "cad-3d-dwg", engineeringOptions), DwgFileFilter.Instance);

                if (layoutDwg.IsError)
                {
                    return failed(layoutDwg.ErrorValue);
                }

                return CreateExportResult("cad-3d-dwg", documentStemClean + "-3d-layout.dwg", "image/vnd.dwg", layoutDwg.ResultValue.Bytes);
            }

            else if (fmt is "cad-3d-pdf" or "3d-pdf" or "pdf-3d")
            {
                var layoutPdf = pickFile(generateCadTwinMedia(snapProject, "cad-3d-pdf", engineeringOptions), PdfFileFilter.Instance);

                if (layoutPdf.IsError)
                {
                    return failed(layoutPdf.ErrorValue);
                }

                return CreateExportResult("cad-3d-pdf", documentStemClean + "-3d-layout.pdf", "application/pdf", layoutPdf.ResultValue.Bytes);
            }

            else if (fmt is "cad-3d-dxf" or "3d-dxf" or "dxf-3d")
            {
                var layoutDxf = pickFile(generateCadTwinMedia(snapProject, "cad-3d-dxf", engineeringOptions), DxfFileFilter.Instance);

                if (layoutDxf.IsError)
                {
                    return failed(layoutDxf.ErrorValue);
                }

                return CreateExportResult("cad-3d-dxf", documentStemClean + "-3d-layout.dxf", "image/vnd.dxf", layoutDxf.ResultValue.Bytes);
            }

            else if (fmt is "cad-plc-dwg" or "plc-dwg" or "dwg-plc" or "electrical-dwg")
            {
                // The electrical formats use generateElectrical and the Alt filters, while the 3D
                // layout formats use generateCadTwinMedia and the plain filters.
                var electricalDwg = pickFile(generateElectrical(snapProject, "cad-plc-dwg", engineeringOptions), DwgFileFilterAlt.Instance);

                if (electricalDwg.IsError)
                {
                    return failed(electricalDwg.ErrorValue);
                }

                return CreateExportResult("cad-plc-dwg", documentStemClean + "-plc-electrical.dwg", "image/vnd.dwg", electricalDwg.ResultValue.Bytes);
            }

            else if (fmt is "cad-plc-pdf" or "plc-pdf" or "pdf-plc" or "electrical-pdf")
            {
                var electricalPdf = pickFile(generateElectrical(snapProject, "cad-plc-pdf", engineeringOptions), PdfFileFilterAlt.Instance);

                if (electricalPdf.IsError)
                {
                    return failed(electricalPdf.ErrorValue);
                }

                return CreateExportResult("cad-plc-pdf", documentStemClean + "-plc-electrical.pdf", "application/pdf", electricalPdf.ResultValue.Bytes);
            }

            else if (fmt is "cad-plc-dxf" or "plc-dxf" or "dxf-plc" or "electrical-dxf")
            {
                var electricalDxf = pickFile(generateElectrical(snapProject, "cad-plc-dxf", engineeringOptions), DxfFileFilterAlt.Instance);

                if (electricalDxf.IsError)
                {
                    return failed(electricalDxf.ErrorValue);
                }

                return CreateExportResult("cad-plc-dxf", documentStemClean + "-plc-electrical.dxf", "image/vnd.dxf", electricalDxf.ResultValue.Bytes);
            }

            else if (fmt is "sop-xlsx" or "sop-pdf" or "sop-html")
            {
                // Substring(4) drops the "sop-" prefix, so "sop-xlsx" gives ".xlsx", "sop-pdf"
                // gives ".pdf" and "sop-html" gives ".html"; the extension then selects the
                // generated file.
                var ext = ("." + fmt.Substring(4));

                var sopFile = pickFile(generateCadTwinMedia(snapProject, fmt, engineeringOptions), new GeneratedFileExtensionFilter(ext));

                if (sopFile.IsError)
                {
                    return failed(sopFile.ErrorValue);
                }

                var sop = sopFile.ResultValue;

                // SOP output keeps the generated file's own name and content type, prefixed by the
                // stem and a hyphen.
                return CreateExportResult(fmt, documentStemClean + "-" + sop.FileName, sop.ContentType, sop.Bytes);
            }

            else if (fmt is "grafcet-dwg" or "grafcet.dwg")
            {
                // Both DWG names for GRAFCET are refused outright with a fixed message; no
                // generator runs, and the message points to the .dxf or .pdf formats instead.
                return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_DWG_R12_EXCLUDED", "IEC 60848 GRAFCET은 120바이트 수식 절단·비-ASCII 식별자 손실을 막기 위해 레거시 R12(.dwg)를 제외합니다. 무손실 UTF-8 AutoCAD 2018(.dxf) 또는 벡터(.pdf) 형식을 사용해 주세요."));
            }

            else if (fmt is "grafcet" or "grafcet-zip")
            {
                // Every GRAFCET branch below calls generateGrafcet with its canonical format name
                // and reports that name, so the dotted aliases such as "grafcet.json" give the
                // same result as their hyphenated forms.
                var grafcetZip = pickFile(generateGrafcet(snapProject, "grafcet-zip", engineeringOptions), ZipFileFilter.Instance);

                if (grafcetZip.IsError)
                {
                    return failed(grafcetZip.ErrorValue);
                }

                return CreateExportResult("grafcet-zip", documentStemClean + "-grafcet.zip", "application/zip", grafcetZip.ResultValue.Bytes);
            }

            else if (fmt is "grafcet-json" or "grafcet.json")
            {
                var grafcetJson = pickFile(generateGrafcet(snapProject, "grafcet-json", engineeringOptions), JsonFileFilter.Instance);

                if (grafcetJson.IsError)
                {
                    return failed(grafcetJson.ErrorValue);
                }

                return CreateExportResult("grafcet-json", documentStemClean + "-grafcet.json", "application/json", grafcetJson.ResultValue.Bytes);
            }

            else if (fmt is "grafcet-svg" or "grafcet.svg")
            {
                var grafcetSvg = pickFile(generateGrafcet(snapProject, "grafcet-svg", engineeringOptions), new GeneratedFileExtensionFilter(".svg"));

                if (grafcetSvg.IsError)
                {
                    return failed(grafcetSvg.ErrorValue);
                }

                return CreateExportResult("grafcet-svg", documentStemClean + "-grafcet.svg", "image/svg+xml", grafcetSvg.ResultValue.Bytes);
            }

            else if (fmt is "grafcet-html" or "grafcet.html")
            {
                var grafcetHtml = pickFile(generateGrafcet(snapProject, "grafcet-html", engineeringOptions), new GeneratedFileExtensionFilter(".html"));

                if (grafcetHtml.IsError)
                {
                    return failed(grafcetHtml.ErrorValue);
                }

                return CreateExportResult("grafcet-html", documentStemClean + "-grafcet.html", "text/html;charset=utf-8", grafcetHtml.ResultValue.Bytes);
            }

            else if (fmt is "grafcet-pdf" or "grafcet.pdf")
            {
                var grafcetPdf = pickFile(generateGrafcet(snapProject, "grafcet-pdf", engineeringOptions), PdfFileFilter.Instance);

                if (grafcetPdf.IsError)
                {
                    return failed(grafcetPdf.ErrorValue);
                }

                return CreateExportResult("grafcet-pdf", documentStemClean + "-grafcet.pdf", "application/pdf", grafcetPdf.ResultValue.Bytes);
            }

            else if (fmt is "grafcet-dxf" or "grafcet.dxf")
            {
                var grafcetDxf = pickFile(generateGrafcet(snapProject, "grafcet-dxf", engineeringOptions), DxfFileFilter.Instance);

                if (grafcetDxf.IsError)
                {
                    return failed(grafcetDxf.ErrorValue);
                }

                return CreateExportResult("grafcet-dxf", documentStemClean + "-grafcet.dxf", "image/vnd.dxf", grafcetDxf.ResultValue.Bytes);
            }

            else if (fmt is "grafcet-agrafe" or "grafcet.agrafe.xmi")
            {
                var grafcetXmi = pickFile(generateGrafcet(snapProject, "grafcet-agrafe", engineeringOptions), new GeneratedFileExtensionFilter(".xmi"));

                if (grafcetXmi.IsError)
                {
                    return failed(grafcetXmi.ErrorValue);
                }

                return CreateExportResult("grafcet-agrafe", documentStemClean + "-grafcet.agrafe.xmi", "application/xml", grafcetXmi.ResultValue.Bytes);
            }

            else if (string.Equals(fmt, "aasx"))
            {
                // The plain "aasx" format is delegated to ExportAasxArtifact with no envelope
                // resolution here.
                return ExportAasxArtifact(engineeringOptions, documentStemClean, snapProject, null);
            }

            else if (fmt is "dpp-aasx" or "product.dpp.aasx")
            {
                // The DPP envelope is resolved first so invalid options stop the export early; on
                // success the whole result, not just its value, is passed to
                // ExportDppAasxArtifact.
                var dppEnvelope = resolveEnvelopeForStudio(FSharpList<string>.Cons("dpp", FSharpList<string>.Cons("aasx-bundle", FSharpList<string>.Cons("shadow", FSharpList<string>.Empty))), FSharpList<string>.Cons("shadow", FSharpList<string>.Empty), engineeringOptions);

                if (dppEnvelope.IsError)
                {
                    return failed(dppEnvelope.ErrorValue);
                }

                return ExportDppAasxArtifact(documentStemClean, snapProject, dppEnvelope, null);
            }

            else if (fmt is "melronor-aas-json" or "aas-submodel-v1" or "aas-json" or "melronor-aas/1.0")
            {
                var sourceName = documentStemClean + ".ds2";

                // The AAS branches rebuild from normSource rather than the snapshot, naming the
                // source stem plus ".ds2", e.g. "line1.ds2"; each branch builds the full bundle
                // and uses one part of it.
                var bundle_1 = Ds2AasSubmodel1.buildFromDs2Source(normSource, FSharpOption<string>.Some(sourceName), null!, FSharpOption<string>.Some(documentStemClean));

                // Every alias in this group reports the format as "melronor-aas-json", so callers
                // see a single canonical name.
                return CreateExportResult("melronor-aas-json", documentStemClean + ".aas.json", "application/json", ((Encoding)utf8NoBom).GetBytes(bundle_1.EnvironmentJson));
            }

            else if (fmt is "melronor-aas-aasx" or "aas-submodel-v1-aasx" or "melronor-aas-1.0.aasx")
            {
                var sourceName_1 = documentStemClean + ".ds2";

                var bundle_2 = Ds2AasSubmodel1.buildFromDs2Source(normSource, FSharpOption<string>.Some(sourceName_1), null!, FSharpOption<string>.Some(documentStemClean));

                // The .aasx bytes come directly from the bundle, with no LF normalization, as this
                // is a binary package.
                return CreateExportResult("melronor-aas-aasx", documentStemClean + ".aasx", "application/aas+zip", bundle_2.AasxBytes);
            }

            else if (fmt is "reconstructed-ds2" or "aas-reconstructed-ds2")
            {
                var sourceName_2 = documentStemClean + ".ds2";

                var bundle_3 = Ds2AasSubmodel1.buildFromDs2Source(normSource, FSharpOption<string>.Some(sourceName_2), null!, FSharpOption<string>.Some(documentStemClean));

                // The reconstructed text is encoded as UTF-8 without LF normalization, unlike most
                // of the other text outputs.
                return CreateExportResult("reconstructed-ds2", documentStemClean + ".reconstructed.ds2", "text/plain;charset=utf-8", ((Encoding)utf8NoBom).GetBytes(bundle_3.ReconstructedDs2Text));
            }

            else
            {
                // Any format not matched above gives EXPORT-E400_UNKNOWN_FORMAT with the requested
                // fmt placed into a fixed Korean message.
                return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E400_UNKNOWN_FORMAT", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("지원하지 않는 내보내기 형식입니다: %s")).Invoke(fmt)));
            }
        }
        catch (Exception ex)
        {
            // ArgumentExceptions are sorted by ParamName, which is used here as a tag: the two
            // exact tags are checked first because they also start with "ENGINEERING_" and would
            // otherwise be caught by the prefix rule.
            if (ex is ArgumentException argEx)
            {
                if (string.Equals(argEx.ParamName, "ENGINEERING_PROVENANCE_READONLY"))
                {
                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E400_PROVENANCE_READONLY", argEx.Message));
                }

                if (string.Equals(argEx.ParamName, "ENGINEERING_TITLEBLOCK_MISMATCH"))
                {
                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E400_TITLEBLOCK_MISMATCH", argEx.Message));
                }

                // Any other tag starting with "ENGINEERING_" or "EXPORT-E400" counts as invalid
                // options; prefixes are compared ordinally, so case must match.
                if (argEx.ParamName != null && (argEx.ParamName.StartsWith("ENGINEERING_", StringComparison.Ordinal) || argEx.ParamName.StartsWith("EXPORT-E400", StringComparison.Ordinal)))
                {
                    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E400_INVALID_OPTIONS", argEx.Message));
                }

                // An ArgumentException with a null or unrecognized ParamName is treated as a
                // generation failure, not as an option error.
                return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_EMIT_FAILED", argEx.Message));
            }

            if (ex is TypedPlcIr.NumericProfileUnsupported numericEx)
            {
                // A numeric-profile failure from the typed PLC IR gets its own code, and its Data0
                // field is used as the message.
                return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC_NUMERIC_PROFILE_UNSUPPORTED", numericEx.Data0));
            }

            // Every other exception becomes EXPORT-E422_EMIT_FAILED with only its message; the
            // exception type and stack trace are not part of the result.
            return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_EMIT_FAILED", ex.Message));
        }
    }
}
