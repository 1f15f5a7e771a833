/*
 * Prepares and runs software-in-the-loop scan bundles for PLC vendor targets.
 * prepareVendorTargetSilsBundle cleans up the source and the target name, then takes one of two
 * paths. The generic targets compile through PlcProgram to JSON and go to BuildBundleFromPlcJson.
 * The vendor targets resolve a VendorDescriptor, compile to an SdfDocument and ControlProjectIr,
 * and pass through PrepareVendorFromSource to BuildVendorBundle. Failures come back as an error
 * triple of status, code and message, and PrepareVendorFromSource turns exceptions into such
 * triples. runVendorTargetSils hands the preparation to the runtime as a closure that is invoked
 * later with a compiled bundle.
 */
using Melronor.Aas;
using Melronor.ArtifactScan;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors;
using Melronor.Ir;
using Melronor.Runtime;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.ArtifactScan.ArtifactScanLd;
using static Melronor.ArtifactScan.ArtifactScanSt;
using static Melronor.Codegen.TypedPlcIr;
using static Melronor.Runtime.DsRtSilsRuntime;
using static Melronor.Runtime.SilsArtifactExternalIec;

namespace Melronor.Export.Registry;

public static partial class StudioArtifactExport
{
    /// <summary>
    /// Returns Ok with a prepared bundle, or Error with a triple of status ("FAIL" or
    /// "UNSUPPORTED"), code and detail text; compiled is only used on the vendor path.
    /// </summary>
    public static FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>> prepareVendorTargetSilsBundle(
        string ds2Source,
        int scanPeriodMs,
        string vendorTarget,
        CompiledSilsRtBundle? compiled,
        bool verifyLdLockstep)
    {
        // Reading the lazy value runs registry initialization before any compile or vendor lookup
        // below; the value itself is discarded.
        _ = RegistryInitialization.initialized.Value;
        // A null source is treated as empty text before normalization.
        var normSource = SnapshotBuilder.normalizeSource(ds2Source ?? "");
        // Scan period is clamped to at least 1 ms, so 0 or -5 both become 1.
        var scanMs = Math.Max(1, scanPeriodMs);
        // A null target defaults to "ls-xgi"; trimming and lowercasing let " Siemens-S71500 "
        // match the "siemens-s71500" case later.
        var vt = (vendorTarget ?? "ls-xgi").Trim().ToLowerInvariant();
        JsonObject? plcCompiled = null;
        // Both generic targets share the PlcProgram JSON path; only BuildBundleFromPlcJson tells
        // them apart.
        if (string.Equals(vt, "iec-st") || string.Equals(vt, "plcopen-xml"))
        {
            plcCompiled = PlcProgram.compile(normSource, scanMs);
            // Any status other than "OK" becomes a FAIL whose detail is the diagnostics node
            // serialized as JSON.
            if (!string.Equals(plcCompiled["status"]!.GetValue<string>(), "OK"))
            {
                return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                    Tuple.Create(
                        "FAIL",
                        "PLC_SILS_COMPILE_FAIL",
                        plcCompiled["diagnostics"]!.ToJsonString()));
            }

            return BuildBundleFromPlcJson(verifyLdLockstep, vt, plcCompiled, null);
        }

        // An F# None option is null from C#, so the null check catches targets that have no vendor
        // key.
        FSharpOption<string> vendorKeyOpt = vendorKeyOfSilsTarget(vt);
        if (vendorKeyOpt == null)
        {
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                Tuple.Create("FAIL", "PLC_SILS_UNKNOWN_VENDOR", "Unsupported vendorTarget: " + vt));
        }

        string vk = vendorKeyOpt.Value;
        // Looks up the descriptor whose key matches vk in the exported vendor list; null again
        // means not found.
        var vendorOpt = ListModule.TryFind<VendorDescriptor>(new VendorKeyMatcher(vk), PlcVendorsExportProvider.vendors);
        if (vendorOpt == null)
        {
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                Tuple.Create("FAIL", "PLC_SILS_UNKNOWN_VENDOR", "Unknown vendor key: " + vk));
        }

        VendorDescriptor vendor = vendorOpt.Value;
        // On error the compile result's two strings become the code and message under status FAIL.
        var compileR = compile(normSource, scanMs);
        if (compileR.IsError)
        {
            var err = compileR.ErrorValue;
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                Tuple.Create("FAIL", err.Item1, err.Item2));
        }

        // Passes the raw source as well as the normalized one, because the snapshot prefers the
        // raw text when present.
        return PrepareVendorFromSource(ds2Source, compiled, verifyLdLockstep, normSource, scanMs, vt, vendor, compileR, null);
    }

    /// <summary>
    /// Precondition: matchValue must be Ok, since ResultValue is read without checking;
    /// prepareVendorTargetSilsBundle returns early on errors before calling this.
    /// </summary>
    internal static FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>> PrepareVendorFromSource(
        string? ds2Source,
        CompiledSilsRtBundle? compiled,
        bool verifyLdLockstep,
        string normSource,
        int scanMs,
        string vt,
        VendorDescriptor vendor,
        FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>> matchValue,
        Unit unitVar)
    {
        var sdf = matchValue.ResultValue.Item1;
        var ir = matchValue.ResultValue.Item2;
        // A blank or whitespace project name falls back to "flow" before being cleaned into a file
        // stem.
        var projName = string.IsNullOrWhiteSpace(ir.ProjectName) ? "flow" : ir.ProjectName;
        var clean = SnapshotBuilder.cleanStem(projName);
        var sourceForSnap = ds2Source ?? normSource;
        var snapshot = SnapshotBuilder.buildFromCompiled(
            new SnapshotBuilder.SnapshotInput(sourceForSnap, FSharpOption<string>.Some(clean), scanMs, "", "", null),
            sdf,
            ir);
        // Options are read from an empty JSON object, so the vendor build runs with whatever
        // readOptions yields for no settings.
        var plcOpts = PlcVendorsExportProvider.readOptions(new JsonObject());
        try
        {
            var built = PlcVendorsExportProvider.buildVendor(snapshot, plcOpts, vendor);
            if (built.IsError)
            {
                var diags = built.ErrorValue;
                // A non-empty F# list has a non-null TailOrNull, so the first diagnostic's code is
                // used; an empty list falls back to the generic unsupported-profile code.
                var headCode = diags is { TailOrNull: not null }
                    ? diags.HeadOrDefault.Code
                    : "PLC_SILS_VENDOR_UNSUPPORTED_PROFILE";
                // Any code containing "UNSUPPORTED" in any case collapses to one code, e.g.
                // "X_UNSUPPORTED_TIMER" becomes PLC_SILS_VENDOR_UNSUPPORTED_PROFILE; the message
                // still joins every diagnostic with "; ".
                var code = headCode.Contains("UNSUPPORTED", StringComparison.OrdinalIgnoreCase)
                    ? "PLC_SILS_VENDOR_UNSUPPORTED_PROFILE"
                    : headCode;
                var msg = string.Join("; ", ListModule.Map<ExportDiagnostic, string>(DiagnosticMessageSelector.Instance, diags));
                return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                    Tuple.Create("UNSUPPORTED", code, msg));
            }

            return BuildVendorBundle(compiled, verifyLdLockstep, vt, snapshot, built, null);
        }
        catch (Exception ex) when (ex is NumericProfileUnsupported || ex is VendorUserFbUnsupportedException)
        {
            // The numeric-profile exception carries its text in Data0, the user-FB exception in
            // Message; both are reported as UNSUPPORTED rather than FAIL.
            var msg = ex is NumericProfileUnsupported nu ? nu.Data0 : ((VendorUserFbUnsupportedException)ex).Message;
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                Tuple.Create("UNSUPPORTED", "PLC_SILS_VENDOR_UNSUPPORTED_PROFILE", msg));
        }
        catch (Exception ex)
        {
            // Any other exception becomes FAIL, including the InvalidOperationException thrown in
            // BuildVendorBundle for a symbol-table mismatch or an unknown target.
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                Tuple.Create("FAIL", "PLC_SILS_VENDOR_EXPORT_FAIL", ex.Message));
        }
    }

    /// <summary>
    /// Precondition: matchValue is Ok. Builds the two symbol rename maps, picks the vendor's logic
    /// file and second artifact, and wraps each in a runner that carries both maps.
    /// </summary>
    internal static FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>> BuildVendorBundle(
        CompiledSilsRtBundle? compiled,
        bool verifyLdLockstep,
        string vt,
        ExportSnapshot snapshot,
        Microsoft.FSharp.Core.FSharpResult<VendorBundleOutput, FSharpList<ExportDiagnostic>> matchValue,
        Unit unitVar)
    {
        var bundle = matchValue.ResultValue;
        var userFb = snapshot.VendorUserFbProgramLazy.Value;
        // Item1 feeds the map attached in the forward direction and Item2 the reverse one; both
        // start from the lowered-to-source mapping.
        var loweredToSource = StudioArtifactExport.buildLoweredToAsciiMaps(compiled, userFb);
        var loweredToSourceMap0 = loweredToSource.Item1;
        var loweredToSourceMap = loweredToSource.Item2;
        // Reference cells are filled in by whichever branch runs below, before any runner reads
        // them.
        FSharpRef<FSharpMap<string, string>> ldrMod = new FSharpRef<FSharpMap<string, string>>(null!);
        FSharpRef<FSharpMap<string, string>> revMod = new FSharpRef<FSharpMap<string, string>>(null!);
        // Only LS XGI lowers the program a second time with the human-readable symbol policy, so
        // its names differ from the user-FB lowering and need an extra mapping step.
        if (string.Equals(vt, "ls-xgi"))
        {
            var rehearsalIr = VendorUserFbIr.lowerWithPolicy(
                VendorSymbolPolicy.LsXgiHumanReadable,
                FSharpOption<SdfDocument>.Some(snapshot.Sdf),
                snapshot.Ir);
            // The two global lists are paired by position, so unequal lengths would misalign
            // names; this raises an error that names both lengths, e.g. "(12 vs 11)".
            if (rehearsalIr.Globals.Length != userFb.Globals.Length)
            {
                var mismatchFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("LS XGI global symbol table length mismatch (%d vs %d)"));
                throw new InvalidOperationException(FSharpFunc<int, int>.InvokeFast<string>(
                    new CurriedIntToStringFunc(mismatchFormat),
                    rehearsalIr.Globals.Length,
                    userFb.Globals.Length));
            }

            // Forward and reverse maps are built from the same pairs zipped in opposite orders; if
            // a name appears twice, MapModule.OfList keeps the later pair.
            ldrMod.contents = MapModule.OfList(
                ListModule.Map<Tuple<VendorGlobalSym, VendorGlobalSym>, Tuple<string, string>>(
                    SymbolPairNameMapper.MapperInstance,
                    ListModule.Zip(userFb.Globals, rehearsalIr.Globals)));
            revMod.contents = MapModule.OfList(
                ListModule.Map<Tuple<VendorGlobalSym, VendorGlobalSym>, Tuple<string, string>>(
                    SymbolPairNameSelector.SelectorInstance,
                    ListModule.Zip(rehearsalIr.Globals, userFb.Globals)));
            // The forward map applies the lowered-to-source map first and then the rehearsal
            // renaming; the reverse map composes them in the opposite order.
            ldrMod.contents = composeSymbolMaps(loweredToSourceMap0, ldrMod.contents);
            revMod.contents = composeSymbolMaps(revMod.contents, loweredToSourceMap);
        }
        else
        {
            // Other vendors keep one symbol table, so the lowered-to-source maps are used
            // unchanged.
            ldrMod.contents = loweredToSourceMap0;
            revMod.contents = loweredToSourceMap;
        }

        GeneratedFile logic;
        Tuple<IArtifactScanRunner, byte[]> xmlPair;
        // Each case takes the structured-text logic file for the ST runner and builds a second
        // runner and byte payload from that vendor's ladder or project export.
        switch (vt)
        {
            case "ls-xgi":
            {
                logic = findVendorFile(bundle.Files, "01_plc/ls_xgi_userfb.st");
                var xgwx = findVendorFile(bundle.Files, "01_plc/ls_xgi_userfb_project.xgwx");
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, ArtifactScanVendor.createXgiXgwx(vendorFileText(xgwx))),
                    xgwx.Bytes);
                break;
            }
            case "siemens-s71500":
            {
                logic = findVendorFile(bundle.Files, "01_blocks/siemens_tia_userfb.scl");
                var lad = findVendorFile(bundle.Files, "01_blocks/siemens_tia_blocks_lad.xml");
                var gdb = findVendorFile(bundle.Files, "01_blocks/siemens_tia_global_db.xml");
                var tags = findVendorFile(bundle.Files, "02_tags/siemens_tia_plc_tags.xml");
                var tiaRunner = ArtifactScanVendor.createTiaFlgNet(vendorFileText(lad), vendorFileText(gdb), vendorFileText(tags));
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, tiaRunner),
                    joinVendorBytes(FSharpList<GeneratedFile>.Cons(lad, FSharpList<GeneratedFile>.Cons(gdb, FSharpList<GeneratedFile>.Cons(tags, FSharpList<GeneratedFile>.Empty)))));
                break;
            }
            case "mitsubishi-iqr":
            {
                logic = findVendorFile(bundle.Files, "01_plc/mitsubishi_gxw3_userfb.st");
                var xml = findVendorFile(bundle.Files, "01_plc/mitsubishi_gxw3_userfb.xml");
                var gxw3Runner = ArtifactScanVendor.createGxw3Iec10Xml(vendorFileText(xml));
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, gxw3Runner),
                    xml.Bytes);
                break;
            }
            case "omron-nx":
            {
                logic = findVendorFile(bundle.Files, "01_plc/omron_sysmac_userfb.st");
                var xml = findVendorFile(bundle.Files, "01_plc/omron_sysmac_userfb.xml");
                var omronRunner = new LdXmlScanRunner(vendorFileText(xml));
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, omronRunner),
                    xml.Bytes);
                break;
            }
            case "rockwell-l8x":
            {
                logic = findVendorFile(bundle.Files, "01_plc/rockwell_studio5000_aoi.st");
                var l5x = findVendorFile(bundle.Files, "01_plc/rockwell_studio5000_aoi.L5X");
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, ArtifactScanVendor.createRockwellL5x(vendorFileText(l5x))),
                    l5x.Bytes);
                break;
            }
            case "codesys-v35":
            {
                logic = findVendorFile(bundle.Files, "01_plc/codesys_v3_userfb.st");
                var xml = findVendorFile(bundle.Files, "01_plc/codesys_v3_userfb.xml");
                var cobRunner = new LdXmlScanRunner(vendorFileText(xml));
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, cobRunner),
                    xml.Bytes);
                break;
            }
            case "beckhoff-twincat3":
            {
                logic = findVendorFile(bundle.Files, "01_plc/beckhoff_twincat3_userfb.st");
                var xml = findVendorFile(bundle.Files, "01_plc/beckhoff_twincat3_userfb.xml");
                var becRunner = new LdXmlScanRunner(vendorFileText(xml));
                xmlPair = Tuple.Create(
                    buildLdrWithRev(ldrMod, revMod, becRunner),
                    xml.Bytes);
                break;
            }
            // Targets with no vendor case fail here; the catch in PrepareVendorFromSource reports
            // this as PLC_SILS_VENDOR_EXPORT_FAIL.
            default:
                throw new InvalidOperationException("Unsupported vendorTarget: " + vt);
        }

        var vendorXmlPair = xmlPair;
        var vendorSt = ArtifactScanVendor.createVendorSt(vendorFileText(logic));
        // The primary runner is always the vendor ST one; the second runner is attached below only
        // when lockstep verification is requested.
        var stRunner = buildLdrWithRev(ldrMod, revMod, vendorSt);
        // The vendor path has no network JSON, so the source-map hash is empty, the line count is
        // 0 and the per-POU line map is empty.
        return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewOk(
            new PreparedStudioArtifactBundle(
                FSharpOption<string>.Some(vt),
                false,
                false,
                stRunner,
                logic.Bytes,
                verifyLdLockstep ? FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(vendorXmlPair) : null,
                "",
                0,
                MapModule.Empty<int, Tuple<int, int>>()));
    }

    /// <summary>
    /// Precondition: plcCompiled has "st.text" and "plcopen.text" string nodes; the null-forgiving
    /// reads throw if either is missing.
    /// </summary>
    internal static FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>> BuildBundleFromPlcJson(
        bool verifyLdLockstep,
        string vt,
        JsonObject? plcCompiled,
        Unit unitVar)
    {
        var st = plcCompiled!["st"]!["text"]!.GetValue<string>();
        var logicFile = utf8NoBom.GetBytes(st);
        var xmlText = plcCompiled["plcopen"]!["text"]!.GetValue<string>();
        var xmlBytes = utf8NoBom.GetBytes(xmlText);
        // A missing source-map hash becomes an empty string rather than an error.
        var sourceMapSha = plcCompiled["sourceMapSha256"]?.GetValue<string>() ?? "";
        var networksNode = plcCompiled["networks"];
        FSharpMap<int, Tuple<int, int>> sourceLineByPou;
        int sourceLineCount;
        // The parser keeps only the network entries it can turn into a key and a line pair; the
        // count is that of all entries, skipped ones included, and for duplicate keys
        // MapModule.OfSeq keeps the last.
        if (networksNode is JsonArray arr)
        {
            sourceLineByPou = MapModule.OfSeq(
                SeqModule.Choose<JsonNode, Tuple<int, Tuple<int, int>>>(
                    SourceLineRangeParser.SourceLineRangeParserInstance,
                    arr));
            sourceLineCount = arr.Count;
        }
        else
        {
            sourceLineByPou = MapModule.Empty<int, Tuple<int, int>>();
            sourceLineCount = 0;
        }

        // iec-st runs the ST text alone; there is no ladder runner to compare against.
        if (string.Equals(vt, "iec-st"))
        {
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewOk(
                new PreparedStudioArtifactBundle(
                    FSharpOption<string>.Some(vt),
                    false,
                    true,
                    new StScanRunner(st),
                    logicFile,
                    null,
                    sourceMapSha,
                    sourceLineCount,
                    sourceLineByPou));
        }

        // plcopen-xml with lockstep runs ST as the primary runner and checks it against the
        // PLCopen XML ladder runner.
        if (verifyLdLockstep)
        {
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewOk(
                new PreparedStudioArtifactBundle(
                    FSharpOption<string>.Some(vt),
                    false,
                    true,
                    new StScanRunner(st),
                    logicFile,
                    FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(
                        Tuple.Create<IArtifactScanRunner, byte[]>(new LdXmlScanRunner(xmlText), xmlBytes)),
                    sourceMapSha,
                    sourceLineCount,
                    sourceLineByPou));
        }

        // plcopen-xml without lockstep runs the XML ladder directly; this is the only bundle here
        // whose first flag is true.
        return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewOk(
            new PreparedStudioArtifactBundle(
                FSharpOption<string>.Some(vt),
                true,
                true,
                new LdXmlScanRunner(xmlText),
                xmlBytes,
                null,
                sourceMapSha,
                sourceLineCount,
                sourceLineByPou));
    }

    /// <summary>
    /// vendorTarget reaches the runtime only through the closure, which captures the source, target
    /// and scan period and is called later with the compiled bundle and the lockstep flag.
    /// </summary>
    public static StudioArtifactSilsSummary runVendorTargetSils(
        string runId,
        string documentKey,
        string ds2Source,
        string vendorTarget,
        FSharpList<PlantProgram> plants,
        string entryWorkRef,
        string terminalWorkRef,
        int scanPeriodMs,
        int maxScans,
        bool verifyLdLockstep,
        int captureFramesLimit)
    {
        return SilsArtifactExternalIec.runStudioArtifactSilsWithPrepared(
            runId,
            documentKey,
            ds2Source,
            plants,
            entryWorkRef,
            terminalWorkRef,
            scanPeriodMs,
            maxScans,
            verifyLdLockstep,
            captureFramesLimit,
            FSharpOption<FSharpFunc<CompiledSilsRtBundle, FSharpFunc<bool, FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>>>>.Some(
                new StudioArtifactPrepareClosure(ds2Source, vendorTarget, scanPeriodMs)));
    }

    [Serializable]
    internal sealed partial class DiagnosticToText : FSharpFunc<ExportDiagnostic, string>
    {
        internal DiagnosticToText()
        {
        }
    }
}
