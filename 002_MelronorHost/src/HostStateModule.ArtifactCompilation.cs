/*
 * Compiles PLC source against a control-project IR into Structured Text and PLCopen text, and
 * turns a failed compile's first diagnostic into an exception. It also tries the LS XG5000 and
 * Siemens Openness bundle emitters, dropping some failures unless the caller explicitly asked for
 * that bundle. The results are assembled into ordered (category, file name, content) artifact
 * entries, where each absent F# option (null here) simply leaves its files out. Other helpers pick
 * AASX options out of a JSON payload, recognise AAS package file names, check ready items, and map
 * one bundle key to a single file.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Export.PlcVendors.BeckhoffTwincat;
using Melronor.Export.PlcVendors.CodesysV3;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Melronor.Export.PlcVendors.OmronSysmac;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Ir;

namespace Melronor.Host;

public static partial class HostStateModule
{
    /// <summary>
    /// Always throws. The code and message come from the first element of the "diagnostics" array.
    /// A missing, null or empty array falls back to an empty object, so both default texts are
    /// used.
    /// </summary>
    internal static void ThrowCompileFailure(JsonObject plcCompiled, Unit unitVar)
    {
        JsonObject firstDiagnostic =
            plcCompiled.ContainsKey("diagnostics")
            && plcCompiled["diagnostics"] is not null
            && plcCompiled["diagnostics"].AsArray().Count > 0
                ? plcCompiled["diagnostics"].AsArray()[0].AsObject()
                : new JsonObject();

        string code = firstDiagnostic.ContainsKey("code") && firstDiagnostic["code"] is not null
            ? firstDiagnostic["code"].GetValue<string>()
            : "PLC_PROGRAM_UNSUPPORTED";

        string message = firstDiagnostic.ContainsKey("message") && firstDiagnostic["message"] is not null
            ? firstDiagnostic["message"].GetValue<string>()
            : "Canonical PLC program compilation failed";

        // A numeric-profile failure is raised as its own exception type with the bare message, so
        // callers can catch it apart from the general failure below.
        if (string.Equals(code, "PLC_NUMERIC_PROFILE_UNSUPPORTED"))
        {
            throw new TypedPlcIr.NumericProfileUnsupported(message);
        }

        // Adds a "code: " prefix only when the message lacks it. For example, code "X" with
        // message "bad" becomes "X: bad", while the message "X: bad" is kept as is.
        string fullMessage = message.StartsWith(code + ":", StringComparison.Ordinal)
            ? message
            : code + ": " + message;
        throw new InvalidOperationException(fullMessage);
    }

    /// <summary>
    /// Returns the ST text, the PLCopen text, the source map as JSON text, and the whole compiled
    /// object for callers that need more fields.
    /// </summary>
    internal static Tuple<string, string, string, JsonObject> CompileForArtifacts(
      string src,
      ControlProjectIr ir,
      Unit unitVar0)
    {
        JsonObject compiled = PlcProgram.compileForArtifactExport(src, ir.ScanPeriodMs);
        // Any status other than "OK" throws through ThrowCompileFailure, so the reads below run
        // only on a successful compile.
        if (!string.Equals(compiled["status"].GetValue<string>(), "OK"))
        {
            ThrowCompileFailure(compiled, null);
        }
        string stText = compiled["st"]["text"].GetValue<string>();
        string plcopenText = compiled["plcopen"]["text"].GetValue<string>();
        // A missing or JSON-null source map becomes the text "[]", so callers always receive JSON
        // text.
        string sourceMap = compiled.ContainsKey("sourceMap") && compiled["sourceMap"] is not null
            ? compiled["sourceMap"].ToJsonString(HostSerializers.jsonOptions)
            : "[]";
        return new Tuple<string, string, string, JsonObject>(stText, plcopenText, sourceMap, compiled);
    }

    /// <summary>
    /// Returns None (null) when the emitter cannot produce the bundle for a tolerated reason, so
    /// artifact export can go on without these files.
    /// </summary>
    internal static FSharpOption<LsXg5000Bundle> TryGenerateLsXg5000Bundle(
      ControlProjectIr ir,
      bool explicitlyWantsLegacyXg5000,
      Unit unitVar)
    {
        try
        {
            return FSharpOption<LsXg5000Bundle>.Some(LsXg5000BundleEmitter.generateLsXg5000Bundle(ir));
        }
        catch (Exception ex)
        {
            // Guard-input and numeric-profile errors are swallowed only when the legacy XG5000
            // output was not explicitly requested. Otherwise the bare throw rethrows them with
            // their original stack trace.
            if (ex is GuardInputUnavailableException || ex is TypedPlcIr.NumericProfileUnsupported)
            {
                if (explicitlyWantsLegacyXg5000)
                    throw;
                return null;
            }
            // An InvalidOperationException is skipped only when IsMcuHardwareAbsent accepts it and
            // the bundle was not explicitly wanted. Every other exception propagates.
            if (ex is InvalidOperationException invalid && !explicitlyWantsLegacyXg5000 && IsMcuHardwareAbsent(invalid))
            {
                return null;
            }
            throw;
        }
    }

    /// <summary>
    /// Follows the same recovery rules as the XG5000 attempt above, keyed on the explicit S7
    /// request flag.
    /// </summary>
    internal static FSharpOption<SiemensOpennessBundle> TryGenerateSiemensOpennessBundle(
      ControlProjectIr ir,
      bool explicitlyWantsLegacyS7,
      Unit unitVar)
    {
        try
        {
            return FSharpOption<SiemensOpennessBundle>.Some(SiemensOpennessBundleEmitter.generateSiemensOpennessBundle(ir));
        }
        catch (Exception ex)
        {
            if (ex is GuardInputUnavailableException || ex is TypedPlcIr.NumericProfileUnsupported)
            {
                if (explicitlyWantsLegacyS7)
                    throw;
                return null;
            }
            if (ex is InvalidOperationException invalid && !explicitlyWantsLegacyS7 && IsMcuHardwareAbsent(invalid))
            {
                return null;
            }
            throw;
        }
    }

    /// <summary>
    /// Builds the entries in a fixed order. The SDF, ST and PLCopen files come first, then each
    /// optional file that is present, then the HMI, scene, AAS and timing files. The F# list keeps
    /// this order.
    /// </summary>
    internal static FSharpList<Tuple<string, string, string>> BuildArtifactEntries(
      string sdfJson,
      FSharpOption<LsXg5000CompactFiles> compactBundleOpt,
      string stCode,
      string xmlCode,
      FSharpOption<LsXg5000Bundle> xgBundleOpt,
      FSharpOption<string> s7SclOpt,
      FSharpOption<string> s7FlgNetLadOpt,
      string hmiHtml,
      FSharpOption<string> opcUaXmlOpt,
      string timingSvg,
      string usdaText,
      string aasSubJson,
      Unit unitVar)
    {
        var entries = new List<Tuple<string, string, string>>
        {
            new Tuple<string, string, string>("sdf", "sealed_sdf.json", sdfJson),
            new Tuple<string, string, string>("plc", "program_5zone.st", stCode),
            new Tuple<string, string, string>("plc", "plcopen_tc6.xml", xmlCode),
        };
        // From the compact bundle only the profile JSON is exported.
        if (compactBundleOpt != null)
        {
            entries.Add(new Tuple<string, string, string>("plc", "ls-xg5000-profile.json", compactBundleOpt.Value.ProfileJson));
        }
        if (xgBundleOpt != null)
        {
            LsXg5000Bundle xgBundle = xgBundleOpt.Value;
            entries.Add(new Tuple<string, string, string>("plc", "ls_xg5000_symbols.csv", xgBundle.SymbolTableCsv));
            entries.Add(new Tuple<string, string, string>("plc", "ls_xg5000_project.xml", xgBundle.Xg5000Xml));
        }
        if (s7SclOpt != null)
        {
            entries.Add(new Tuple<string, string, string>("plc", "siemens_s7_1500.scl", s7SclOpt.Value));
        }
        if (s7FlgNetLadOpt != null)
        {
            entries.Add(new Tuple<string, string, string>("plc", "siemens_flgnet_lad.xml", s7FlgNetLadOpt.Value));
        }
        if (opcUaXmlOpt != null)
        {
            entries.Add(new Tuple<string, string, string>("hmi", "scada_opcua_nodeset.xml", opcUaXmlOpt.Value));
        }
        // These four entries are always added, whatever optional bundles exist.
        entries.Add(new Tuple<string, string, string>("hmi", "hmi_panel.html", hmiHtml));
        entries.Add(new Tuple<string, string, string>("scene3d", "digital_twin_scene.usda", usdaText));
        entries.Add(new Tuple<string, string, string>("aas", "aas_submodels_sm01_07.json", aasSubJson));
        entries.Add(new Tuple<string, string, string>("docs", "timing_iso7200.svg", timingSvg));
        return ListModule.OfSeq(entries);
    }

    /// <summary>
    /// Returns None unless engineeringOptions holds a non-empty "aasx-bundle" object. The "shadow"
    /// and "dpp" objects are copied alongside it when they are present.
    /// </summary>
    internal static FSharpOption<JsonObject> BuildAasxOptions(JsonObject p, Unit unitVar)
    {
        JsonObject engineeringOptions = p["engineeringOptions"].AsObject();
        if (engineeringOptions["aasx-bundle"] is JsonObject aasxBundle && aasxBundle.Count > 0)
        {
            var options = new JsonObject();
            // DeepClone is needed because a System.Text.Json node can belong to only one parent.
            // Attaching the original node here would throw while it is still inside
            // engineeringOptions.
            options["aasx-bundle"] = aasxBundle.DeepClone();
            if (engineeringOptions["shadow"] is JsonObject shadow)
            {
                options["shadow"] = shadow.DeepClone();
            }
            if (engineeringOptions["dpp"] is JsonObject dpp)
            {
                options["dpp"] = dpp.DeepClone();
            }
            // The top-level "dppOptions" is used only as a fallback. A "dpp" object already taken
            // from engineeringOptions wins.
            if (p.ContainsKey("dppOptions") && p["dppOptions"] is JsonObject && !options.ContainsKey("dpp"))
            {
                options["dpp"] = p["dppOptions"].DeepClone();
            }
            return FSharpOption<JsonObject>.Some(options);
        }
        return null;
    }

    /// <summary>
    /// True for exactly three file names: the AAS environment JSON, the AASX package and the AAS
    /// submodels JSON.
    /// </summary>
    internal static bool IsAasPackageFile(string nm)
    {
        if (string.Equals(nm, "aas_environment_v3.json") || string.Equals(nm, "project.aasx"))
        {
            return true;
        }
        return string.Equals(nm, "aas_submodels_sm01_07.json");
    }

    /// <summary>
    /// True when any key pair satisfies a ReadyItemMatcher built from reqT. An empty list gives
    /// false.
    /// </summary>
    internal static bool HasReadyItem(List<Tuple<string, string>> readyItemKeys, string reqT)
    {
        return SeqModule.Exists<Tuple<string, string>>((FSharpFunc<Tuple<string, string>, bool>)new ReadyItemMatcher(reqT), readyItemKeys);
    }

    /// <summary>
    /// Maps a bundle key to a (file name, content) pair. The vendor bundles are Lazy, so only the
    /// one selected key forces its generator. For example, "tia" evaluates tiaFb alone and leaves
    /// the other six unbuilt.
    /// </summary>
    internal static Tuple<string, string> GetBundleFile(
      Lazy<XgiUserFbBundle> xgiFb,
      Lazy<TiaUserFbBundle> tiaFb,
      Lazy<Gxw3UserFbBundle> gxw3Fb,
      Lazy<RockwellL5xAoiBundle> l5xFb,
      Lazy<OmronSysmacBundle> sysmacFb,
      Lazy<CodesysUserFbBundle> codesysFb,
      Lazy<BeckhoffTwincatBundle> twincatFb,
      string sdfJson,
      string stCode,
      string hmiHtml,
      string timingSvg,
      string usdaText,
      string aasSubJson,
      string k)
    {
        switch (k)
        {
            // "plc" yields only the ST program, not the PLCopen XML.
            case "plc":
                return new Tuple<string, string>("program_5zone.st", stCode);
            case "xgi":
                return new Tuple<string, string>("ls_xgi_userfb_project.xgwx", xgiFb.Value.XgiNativeXml);
            case "tia":
                return new Tuple<string, string>("siemens_tia_blocks_lad.xml", tiaFb.Value.TiaBlocksLadXml);
            case "gxw3":
                return new Tuple<string, string>("mitsubishi_gxw3_userfb.xml", gxw3Fb.Value.Gxw3PlcopenXml);
            case "l5x":
                return new Tuple<string, string>("rockwell_studio5000_aoi.L5X", l5xFb.Value.Studio5000L5xXml);
            case "sysmac":
                return new Tuple<string, string>("omron_sysmac_userfb.xml", sysmacFb.Value.SysmacPlcopenXml);
            case "codesys":
                return new Tuple<string, string>("codesys_v3_userfb.xml", codesysFb.Value.CodesysPlcopenXml);
            case "twincat":
                return new Tuple<string, string>("beckhoff_twincat3_userfb.xml", twincatFb.Value.TwincatPlcopenXml);
            case "docs":
                return new Tuple<string, string>("timing_iso7200.svg", timingSvg);
            case "hmi":
                return new Tuple<string, string>("hmi_panel.html", hmiHtml);
            case "scene3d":
                return new Tuple<string, string>("digital_twin_scene.usda", usdaText);
            case "aas":
                return new Tuple<string, string>("aas_submodels_sm01_07.json", aasSubJson);
            // Any unmatched key, including null, falls back to the sealed SDF JSON.
            default:
                return new Tuple<string, string>("sealed_sdf.json", sdfJson);
        }
    }
}
