/*
 * Four methods each force a deferred vendor export bundle for LS XGI, Siemens TIA, Mitsubishi GX
 * Works3 or Rockwell L5X, copy its values into a new JSON object, and store that object under its
 * own key on a caller-supplied result object. They share no state and each writes only its own
 * key, so any subset can be called in any order. Every section carries the same targetProfile,
 * vendor, plcSeries, engineeringTool, programName, rung-count, rungReductionPct,
 * directPhysicalOutputWriteTags and sha256 keys, so readers can treat them alike. Each section
 * then adds that tool's own text artifacts.
 */
namespace Melronor.Host
{
    using global::System;
    using global::System.Text.Json.Nodes;
    using global::Microsoft.FSharp.Core;
    using global::Melronor.Export.PlcVendors.LsXgi;
    using global::Melronor.Export.PlcVendors.SiemensTia;
    using global::Melronor.Export.PlcVendors.MitsubishiGxw3;
    using global::Melronor.Export.PlcVendors.RockwellL5x;


    public static partial class HostStateModule
    {
        /// <summary>
        /// Adds the LS XGI user FB bundle to the result as `xgiUserFbBundle`.
        /// </summary>
        internal static void AddXgiUserFbBundle(JsonObject resultObj, Lazy<XgiUserFbBundle> xgiFb, Unit unitVar)
        {
            // Reading Value runs the deferred bundle build if it has not yet run, so the XGI
            // export is only produced when this section is actually requested.
            var bundle = xgiFb.Value;
            // Property order here becomes key order in the serialized JSON; the summary fields
            // come first, then the large artifact strings, then the sha256 value.
            var section = new JsonObject
            {
                ["targetProfile"] = JsonValue.Create(bundle.TargetProfile),
                ["vendor"] = JsonValue.Create(bundle.Vendor),
                ["plcSeries"] = JsonValue.Create(bundle.PlcSeries),
                ["engineeringTool"] = JsonValue.Create(bundle.EngineeringTool),
                ["programName"] = JsonValue.Create(bundle.ProgramName),
                ["userFbCount"] = JsonValue.Create(bundle.UserFbCount),
                ["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount),
                ["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount),
                ["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct),
                ["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags),
                ["xgiNativeXml"] = JsonValue.Create(bundle.XgiNativeXml),
                ["xgiUserFbSt"] = JsonValue.Create(bundle.XgiUserFbSt),
                ["localVariablesTsv"] = JsonValue.Create(bundle.LocalVariablesTsv),
                ["xpBuilderTagsCsv"] = JsonValue.Create(bundle.XpBuilderTagsCsv),
                ["sha256"] = JsonValue.Create(bundle.Sha256),
            };
            // Setting through the indexer replaces any earlier xgiUserFbBundle entry rather than
            // throwing, so a repeated call leaves only the latest section.
            resultObj["xgiUserFbBundle"] = section;
        }

        /// <summary>
        /// Adds the Siemens TIA user FB bundle to the result as `tiaUserFbBundle`.
        /// </summary>
        internal static void AddTiaUserFbBundle(JsonObject resultObj, Lazy<TiaUserFbBundle> tiaFb, Unit unitVar)
        {
            // Forces the TIA bundle only at this point; if this method is never called, the export
            // is never built.
            var bundle = tiaFb.Value;
            // Same shared keys as the XGI section plus mainCompileUnitCount, and the artifacts are
            // the LAD blocks XML, SCL source, global DB, PLC tags and WinCC HMI tags instead of
            // the XGI files.
            var section = new JsonObject
            {
                ["targetProfile"] = JsonValue.Create(bundle.TargetProfile),
                ["vendor"] = JsonValue.Create(bundle.Vendor),
                ["plcSeries"] = JsonValue.Create(bundle.PlcSeries),
                ["engineeringTool"] = JsonValue.Create(bundle.EngineeringTool),
                ["programName"] = JsonValue.Create(bundle.ProgramName),
                ["userFbCount"] = JsonValue.Create(bundle.UserFbCount),
                ["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount),
                ["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount),
                ["mainCompileUnitCount"] = JsonValue.Create(bundle.MainCompileUnitCount),
                ["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct),
                ["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags),
                ["tiaBlocksLadXml"] = JsonValue.Create(bundle.TiaBlocksLadXml),
                ["tiaUserFbScl"] = JsonValue.Create(bundle.TiaUserFbScl),
                ["tiaGlobalDbXml"] = JsonValue.Create(bundle.TiaGlobalDbXml),
                ["tiaPlcTagsXml"] = JsonValue.Create(bundle.TiaPlcTagsXml),
                ["winCcHmiTagsXml"] = JsonValue.Create(bundle.WinCcHmiTagsXml),
                ["sha256"] = JsonValue.Create(bundle.Sha256),
            };
            // Stores the section under its own key; any existing tiaUserFbBundle value is
            // overwritten.
            resultObj["tiaUserFbBundle"] = section;
        }

        /// <summary>
        /// Adds the Mitsubishi GX Works3 user FB bundle to the result as `gxw3UserFbBundle`.
        /// </summary>
        internal static void AddGxw3UserFbBundle(JsonObject resultObj, Lazy<Gxw3UserFbBundle> gxw3Fb, Unit unitVar)
        {
            // Triggers the GX Works3 bundle build on first access to Value.
            var bundle = gxw3Fb.Value;
            // Uses the same keys as the XGI section, with the PLCopen XML, structured text, global
            // labels CSV and GOT2000 HMI tags CSV as the vendor artifacts.
            var section = new JsonObject
            {
                ["targetProfile"] = JsonValue.Create(bundle.TargetProfile),
                ["vendor"] = JsonValue.Create(bundle.Vendor),
                ["plcSeries"] = JsonValue.Create(bundle.PlcSeries),
                ["engineeringTool"] = JsonValue.Create(bundle.EngineeringTool),
                ["programName"] = JsonValue.Create(bundle.ProgramName),
                ["userFbCount"] = JsonValue.Create(bundle.UserFbCount),
                ["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount),
                ["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount),
                ["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct),
                ["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags),
                ["gxw3PlcopenXml"] = JsonValue.Create(bundle.Gxw3PlcopenXml),
                ["gxw3UserFbSt"] = JsonValue.Create(bundle.Gxw3UserFbSt),
                ["gxw3GlobalLabelsCsv"] = JsonValue.Create(bundle.Gxw3GlobalLabelsCsv),
                ["got2000HmiTagsCsv"] = JsonValue.Create(bundle.Got2000HmiTagsCsv),
                ["sha256"] = JsonValue.Create(bundle.Sha256),
            };
            // Indexer assignment adds or replaces gxw3UserFbBundle without touching other
            // sections.
            resultObj["gxw3UserFbBundle"] = section;
        }

        /// <summary>
        /// Adds the Rockwell L5X AOI bundle to the result as `l5xAoiBundle`.
        /// </summary>
        internal static void AddL5xAoiBundle(JsonObject resultObj, Lazy<RockwellL5xAoiBundle> l5xFb, Unit unitVar)
        {
            // Builds the Rockwell bundle only when this method runs.
            var bundle = l5xFb.Value;
            // The function-block count is emitted as aoiCount rather than userFbCount, and
            // mainRllRungCount is added, so readers that expect userFbCount in every section will
            // not find it here.
            var section = new JsonObject
            {
                ["targetProfile"] = JsonValue.Create(bundle.TargetProfile),
                ["vendor"] = JsonValue.Create(bundle.Vendor),
                ["plcSeries"] = JsonValue.Create(bundle.PlcSeries),
                ["engineeringTool"] = JsonValue.Create(bundle.EngineeringTool),
                ["programName"] = JsonValue.Create(bundle.ProgramName),
                ["aoiCount"] = JsonValue.Create(bundle.AoiCount),
                ["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount),
                ["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount),
                ["mainRllRungCount"] = JsonValue.Create(bundle.MainRllRungCount),
                ["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct),
                ["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags),
                ["studio5000L5xXml"] = JsonValue.Create(bundle.Studio5000L5xXml),
                ["rockwellCompanionSt"] = JsonValue.Create(bundle.RockwellCompanionSt),
                ["factoryTalkHmiTagsCsv"] = JsonValue.Create(bundle.FactoryTalkHmiTagsCsv),
                ["sha256"] = JsonValue.Create(bundle.Sha256),
            };
            // Writes or replaces l5xAoiBundle on the shared result object.
            resultObj["l5xAoiBundle"] = section;
        }
    }
}
