/*
 * Builds JSON summaries of four vendor PLC export bundles and hangs each one on a shared result
 * object under its own key. Each builder reads its lazily built bundle and copies into a fresh
 * JsonObject the profile, vendor, series and program fields, the block count and names, the rung
 * counts, the reduction percentage, the output write tags and the bundle hash. Each summary also
 * gets a preview URL built from the caller's source hash. The builders don't call each other and
 * each writes one distinct key on resultObj, so they can run in any order.
 */
using System;
using System.Text.Json.Nodes;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Adds the Rockwell AOI summary under "l5xAoiSummary". Its body and main rung keys are
        /// "aoiBodyRungCount" and "mainRllRungCount", where the other three builders use
        /// "userFbBodyRungCount" and "mainLdRungCount".
        /// </summary>
        internal static void BuildRockwellL5xAoiSummary(JsonObject resultObj, string srcShaHex, Lazy<Melronor.Export.PlcVendors.RockwellL5x.RockwellL5xAoiBundle> l5xFb, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Reading Value runs the bundle factory on first access, so any exception it throws
            // surfaces here and no summary key is written.
            var bundle = l5xFb.Value;
            JsonObject l5xSummary = new JsonObject();
            l5xSummary["targetProfile"] = JsonValue.Create(bundle.TargetProfile);
            l5xSummary["vendor"] = JsonValue.Create(bundle.Vendor);
            l5xSummary["plcSeries"] = JsonValue.Create(bundle.PlcSeries);
            l5xSummary["programName"] = JsonValue.Create(bundle.ProgramName);
            l5xSummary["aoiCount"] = JsonValue.Create(bundle.AoiCount);
            // The same AoiCount is also written under "userFbCount", so readers can use that key
            // for all four vendors.
            l5xSummary["userFbCount"] = JsonValue.Create(bundle.AoiCount);

            JsonArray aoiNamesArr = new JsonArray();
            // Names keep the bundle's enumeration order. An empty list still yields an empty array
            // rather than a missing key.
            foreach (string nm in bundle.AoiNames)
            {
                aoiNamesArr.Add(JsonValue.Create(nm));
            }

            l5xSummary["aoiNames"] = aoiNamesArr;
            l5xSummary["aoiBodyRungCount"] = JsonValue.Create(bundle.AoiBodyRungCount);
            l5xSummary["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount);
            l5xSummary["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount);
            l5xSummary["mainRllRungCount"] = JsonValue.Create(bundle.MainRllRungCount);
            l5xSummary["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct);
            l5xSummary["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags);
            l5xSummary["sha256"] = JsonValue.Create(bundle.Sha256);
            // The link uses srcShaHex, not bundle.Sha256, and inserts it unescaped; for srcShaHex
            // "ab12" the value is "/api/artifact/preview/ab12/rockwell_studio5000_aoi.L5X".
            l5xSummary["previewUrl"] = JsonValue.Create($"/api/artifact/preview/{srcShaHex}/rockwell_studio5000_aoi.L5X");
            // The JsonObject indexer replaces any earlier "l5xAoiSummary", so calling this twice
            // leaves only the latest summary.
            resultObj["l5xAoiSummary"] = l5xSummary;
        }

        /// <summary>
        /// Adds the Omron Sysmac summary under "sysmacUserFbSummary". Its field set and key names
        /// match the CODESYS and TwinCAT builders, which lets a reader treat those three alike.
        /// </summary>
        internal static void BuildOmronSysmacUserFbSummary(JsonObject resultObj, string srcShaHex, Lazy<Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle> sysmacFb, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Forces the lazy bundle here, so its construction cost or failure lands on this call.
            var bundle = sysmacFb.Value;
            JsonObject sysmacSummary = new JsonObject();
            sysmacSummary["targetProfile"] = JsonValue.Create(bundle.TargetProfile);
            sysmacSummary["vendor"] = JsonValue.Create(bundle.Vendor);
            sysmacSummary["plcSeries"] = JsonValue.Create(bundle.PlcSeries);
            sysmacSummary["programName"] = JsonValue.Create(bundle.ProgramName);
            sysmacSummary["userFbCount"] = JsonValue.Create(bundle.UserFbCount);

            JsonArray fbNamesArr = new JsonArray();
            // Copies the names in bundle order, and a bundle with no user blocks still gets an
            // empty "userFbNames" array.
            foreach (string n in bundle.UserFbNames)
            {
                fbNamesArr.Add(JsonValue.Create(n));
            }

            sysmacSummary["userFbNames"] = fbNamesArr;
            sysmacSummary["userFbBodyRungCount"] = JsonValue.Create(bundle.UserFbBodyRungCount);
            sysmacSummary["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount);
            sysmacSummary["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount);
            sysmacSummary["mainLdRungCount"] = JsonValue.Create(bundle.MainLdRungCount);
            sysmacSummary["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct);
            sysmacSummary["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags);
            sysmacSummary["sha256"] = JsonValue.Create(bundle.Sha256);
            // The preview path pairs the caller's source hash with the fixed file name
            // "omron_sysmac_userfb.xml".
            sysmacSummary["previewUrl"] = JsonValue.Create($"/api/artifact/preview/{srcShaHex}/omron_sysmac_userfb.xml");
            resultObj["sysmacUserFbSummary"] = sysmacSummary;
        }

        /// <summary>
        /// Adds the CODESYS V3 summary under "codesysUserFbSummary", following the Sysmac builder
        /// field for field.
        /// </summary>
        internal static void BuildCodesysUserFbSummary(JsonObject resultObj, string srcShaHex, Lazy<Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle> codesysFb, Microsoft.FSharp.Core.Unit unitVar)
        {
            var bundle = codesysFb.Value;
            JsonObject codesysSummary = new JsonObject();
            codesysSummary["targetProfile"] = JsonValue.Create(bundle.TargetProfile);
            codesysSummary["vendor"] = JsonValue.Create(bundle.Vendor);
            codesysSummary["plcSeries"] = JsonValue.Create(bundle.PlcSeries);
            codesysSummary["programName"] = JsonValue.Create(bundle.ProgramName);
            codesysSummary["userFbCount"] = JsonValue.Create(bundle.UserFbCount);

            JsonArray fbNamesArr = new JsonArray();
            // Same mapping as the other builders: one string node per name, in bundle order.
            foreach (string n in bundle.UserFbNames)
            {
                fbNamesArr.Add(JsonValue.Create(n));
            }

            codesysSummary["userFbNames"] = fbNamesArr;
            codesysSummary["userFbBodyRungCount"] = JsonValue.Create(bundle.UserFbBodyRungCount);
            codesysSummary["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount);
            codesysSummary["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount);
            codesysSummary["mainLdRungCount"] = JsonValue.Create(bundle.MainLdRungCount);
            codesysSummary["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct);
            codesysSummary["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags);
            codesysSummary["sha256"] = JsonValue.Create(bundle.Sha256);
            // The fixed file name "codesys_v3_userfb.xml" tells this preview apart from the other
            // vendors' previews for the same source hash.
            codesysSummary["previewUrl"] = JsonValue.Create($"/api/artifact/preview/{srcShaHex}/codesys_v3_userfb.xml");
            resultObj["codesysUserFbSummary"] = codesysSummary;
        }

        /// <summary>
        /// Adds the Beckhoff TwinCAT summary under "twincatUserFbSummary" with the same key set as
        /// the Sysmac and CODESYS summaries.
        /// </summary>
        internal static void BuildBeckhoffTwincatUserFbSummary(JsonObject resultObj, string srcShaHex, Lazy<Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle> twincatFb, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Forces the lazy bundle, so a factory error stops the method before resultObj
            // changes.
            var bundle = twincatFb.Value;
            JsonObject twincatSummary = new JsonObject();
            twincatSummary["targetProfile"] = JsonValue.Create(bundle.TargetProfile);
            twincatSummary["vendor"] = JsonValue.Create(bundle.Vendor);
            twincatSummary["plcSeries"] = JsonValue.Create(bundle.PlcSeries);
            twincatSummary["programName"] = JsonValue.Create(bundle.ProgramName);
            twincatSummary["userFbCount"] = JsonValue.Create(bundle.UserFbCount);

            JsonArray fbNamesArr = new JsonArray();
            foreach (string n in bundle.UserFbNames)
            {
                fbNamesArr.Add(JsonValue.Create(n));
            }

            twincatSummary["userFbNames"] = fbNamesArr;
            twincatSummary["userFbBodyRungCount"] = JsonValue.Create(bundle.UserFbBodyRungCount);
            twincatSummary["flatRungCount"] = JsonValue.Create(bundle.FlatRungCount);
            twincatSummary["minimizedRungCount"] = JsonValue.Create(bundle.MinimizedRungCount);
            twincatSummary["mainLdRungCount"] = JsonValue.Create(bundle.MainLdRungCount);
            twincatSummary["rungReductionPct"] = JsonValue.Create(bundle.RungReductionPct);
            twincatSummary["directPhysicalOutputWriteTags"] = JsonValue.Create(bundle.DirectPhysicalOutputWriteTags);
            twincatSummary["sha256"] = JsonValue.Create(bundle.Sha256);
            // Only the file name "beckhoff_twincat3_userfb.xml" differs from the other preview
            // URLs built from this srcShaHex.
            twincatSummary["previewUrl"] = JsonValue.Create($"/api/artifact/preview/{srcShaHex}/beckhoff_twincat3_userfb.xml");
            // Attaching the summary last means resultObj only ever holds a fully filled summary.
            resultObj["twincatUserFbSummary"] = twincatSummary;
        }
    }
}
