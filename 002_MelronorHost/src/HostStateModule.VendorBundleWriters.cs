/*
 * Turns four vendor-specific PLC export bundles into JSON for a shared result object. Each writer
 * builds a fresh JsonObject from one bundle record and stores it under a fixed key of the caller's
 * resultObj, replacing any node already at that key. Three writers copy the same field layout:
 * profile and naming strings, rung counts and reduction percentage, direct output tags, four
 * vendor artifacts, then sha256. The LS writer needs an option that holds a value and a flag that
 * decides whether a lazily built XGI user-FB bundle is forced and merged in. None of the writers
 * reads its Unit parameter.
 */
namespace Melronor.Host {

using System;
using System.Text.Json.Nodes;
using Melronor.Export.PlcVendors;
using OmronSysmac = Melronor.Export.PlcVendors.OmronSysmac;
using CodesysV3 = Melronor.Export.PlcVendors.CodesysV3;
using BeckhoffTwincat = Melronor.Export.PlcVendors.BeckhoffTwincat;
using LsXgi = Melronor.Export.PlcVendors.LsXgi;
using Microsoft.FSharp.Core;

public static partial class HostStateModule
{
    /// <summary>
    /// Reading sysmacFb.Value forces the lazy bundle on first access, and later reads return the
    /// cached instance, so the repeated .Value calls below build it at most once.
    /// </summary>
    internal static void WriteOmronSysmacBundle(
        JsonObject resultObj,
        Lazy<OmronSysmac.OmronSysmacBundle> sysmacFb,
        Unit unitVar)
    {
        // JsonObject keeps insertion order, so the serialized keys come out in the order written
        // here, with sha256 last.
        var inner = new JsonObject();
        inner["targetProfile"] = JsonValue.Create(sysmacFb.Value.TargetProfile);
        inner["vendor"] = JsonValue.Create(sysmacFb.Value.Vendor);
        inner["plcSeries"] = JsonValue.Create(sysmacFb.Value.PlcSeries);
        inner["engineeringTool"] = JsonValue.Create(sysmacFb.Value.EngineeringTool);
        inner["programName"] = JsonValue.Create(sysmacFb.Value.ProgramName);
        inner["userFbCount"] = JsonValue.Create(sysmacFb.Value.UserFbCount);
        inner["flatRungCount"] = JsonValue.Create(sysmacFb.Value.FlatRungCount);
        inner["minimizedRungCount"] = JsonValue.Create(sysmacFb.Value.MinimizedRungCount);
        inner["rungReductionPct"] = JsonValue.Create(sysmacFb.Value.RungReductionPct);
        inner["directPhysicalOutputWriteTags"] = JsonValue.Create(sysmacFb.Value.DirectPhysicalOutputWriteTags);
        inner["sysmacPlcopenXml"] = JsonValue.Create(sysmacFb.Value.SysmacPlcopenXml);
        inner["sysmacUserFbSt"] = JsonValue.Create(sysmacFb.Value.SysmacUserFbSt);
        inner["sysmacEtherCatTagsTsv"] = JsonValue.Create(sysmacFb.Value.SysmacEtherCatTagsTsv);
        inner["omronNaHmiTagsCsv"] = JsonValue.Create(sysmacFb.Value.OmronNaHmiTagsCsv);
        inner["sha256"] = JsonValue.Create(sysmacFb.Value.Sha256);
        // Setting through the indexer replaces an existing sysmacUserFbBundle entry instead of
        // throwing, so a second call leaves only the latest bundle.
        resultObj["sysmacUserFbBundle"] = inner;
    }

    /// <summary>
    /// Uses the same layout and lazy evaluation as WriteOmronSysmacBundle; only the four artifact
    /// keys and the result key differ.
    /// </summary>
    internal static void WriteCodesysUserFbBundle(
        JsonObject resultObj,
        Lazy<CodesysV3.CodesysUserFbBundle> codesysFb,
        Unit unitVar)
    {
        var inner = new JsonObject();
        inner["targetProfile"] = JsonValue.Create(codesysFb.Value.TargetProfile);
        inner["vendor"] = JsonValue.Create(codesysFb.Value.Vendor);
        inner["plcSeries"] = JsonValue.Create(codesysFb.Value.PlcSeries);
        inner["engineeringTool"] = JsonValue.Create(codesysFb.Value.EngineeringTool);
        inner["programName"] = JsonValue.Create(codesysFb.Value.ProgramName);
        inner["userFbCount"] = JsonValue.Create(codesysFb.Value.UserFbCount);
        inner["flatRungCount"] = JsonValue.Create(codesysFb.Value.FlatRungCount);
        inner["minimizedRungCount"] = JsonValue.Create(codesysFb.Value.MinimizedRungCount);
        inner["rungReductionPct"] = JsonValue.Create(codesysFb.Value.RungReductionPct);
        inner["directPhysicalOutputWriteTags"] = JsonValue.Create(codesysFb.Value.DirectPhysicalOutputWriteTags);
        // These four keys carry the CODESYS-specific artifacts in place of the four vendor
        // artifacts written by the other writers.
        inner["codesysPlcopenXml"] = JsonValue.Create(codesysFb.Value.CodesysPlcopenXml);
        inner["codesysUserFbSt"] = JsonValue.Create(codesysFb.Value.CodesysUserFbSt);
        inner["codesysSymbolConfigXml"] = JsonValue.Create(codesysFb.Value.CodesysSymbolConfigXml);
        inner["codesysWebVisuTagsCsv"] = JsonValue.Create(codesysFb.Value.CodesysWebVisuTagsCsv);
        inner["sha256"] = JsonValue.Create(codesysFb.Value.Sha256);
        resultObj["codesysUserFbBundle"] = inner;
    }

    /// <summary>
    /// Uses the same layout and lazy evaluation as WriteOmronSysmacBundle, with TwinCAT artifact
    /// keys and the result key twincatUserFbBundle.
    /// </summary>
    internal static void WriteBeckhoffTwincatBundle(
        JsonObject resultObj,
        Lazy<BeckhoffTwincat.BeckhoffTwincatBundle> twincatFb,
        Unit unitVar)
    {
        var inner = new JsonObject();
        inner["targetProfile"] = JsonValue.Create(twincatFb.Value.TargetProfile);
        inner["vendor"] = JsonValue.Create(twincatFb.Value.Vendor);
        inner["plcSeries"] = JsonValue.Create(twincatFb.Value.PlcSeries);
        inner["engineeringTool"] = JsonValue.Create(twincatFb.Value.EngineeringTool);
        inner["programName"] = JsonValue.Create(twincatFb.Value.ProgramName);
        inner["userFbCount"] = JsonValue.Create(twincatFb.Value.UserFbCount);
        inner["flatRungCount"] = JsonValue.Create(twincatFb.Value.FlatRungCount);
        inner["minimizedRungCount"] = JsonValue.Create(twincatFb.Value.MinimizedRungCount);
        inner["rungReductionPct"] = JsonValue.Create(twincatFb.Value.RungReductionPct);
        inner["directPhysicalOutputWriteTags"] = JsonValue.Create(twincatFb.Value.DirectPhysicalOutputWriteTags);
        inner["twincatPlcopenXml"] = JsonValue.Create(twincatFb.Value.TwincatPlcopenXml);
        inner["twincatUserFbSt"] = JsonValue.Create(twincatFb.Value.TwincatUserFbSt);
        inner["twincatEtherCatLinksTsv"] = JsonValue.Create(twincatFb.Value.TwincatEtherCatLinksTsv);
        inner["beckhoffTcHmiTagsCsv"] = JsonValue.Create(twincatFb.Value.BeckhoffTcHmiTagsCsv);
        inner["sha256"] = JsonValue.Create(twincatFb.Value.Sha256);
        resultObj["twincatUserFbBundle"] = inner;
    }

    /// <summary>
    /// Unlike the other writers, the base data comes from an already evaluated option, and the lazy
    /// argument is only an optional extension.
    /// </summary>
    internal static void WriteLsXg5000Bundle(
        JsonObject resultObj,
        bool wantsXgi,
        Lazy<LsXgi.XgiUserFbBundle> xgiFb,
        FSharpOption<LsXgi.LsXg5000Bundle> xgBundleOpt,
        Unit unitVar)
    {
        // xgBundleOpt must hold a value, because F# represents None as null and reading .Value
        // here throws before anything reaches resultObj.
        LsXgi.LsXg5000Bundle xgBundle = xgBundleOpt.Value;
        var inner = new JsonObject();
        inner["targetProfile"] = JsonValue.Create(xgBundle.TargetProfile);
        inner["vendor"] = JsonValue.Create(xgBundle.Vendor);
        inner["plcSeries"] = JsonValue.Create(xgBundle.PlcSeries);
        inner["engineeringTool"] = JsonValue.Create(xgBundle.EngineeringTool);
        inner["symbolTableCsv"] = JsonValue.Create(xgBundle.SymbolTableCsv);
        inner["xg5000Xml"] = JsonValue.Create(xgBundle.Xg5000Xml);
        // xgiFb is forced only inside this branch. When wantsXgi is false the XGI bundle is never
        // built, and the rung count and reduction keys are missing from this node, unlike the
        // other three bundles.
        if (wantsXgi) {
            // The XGI profile goes under its own key so it does not overwrite the targetProfile
            // taken from the XG5000 bundle.
            inner["xgiUserFbProfile"] = JsonValue.Create(xgiFb.Value.TargetProfile);
            inner["xgiNativeXml"] = JsonValue.Create(xgiFb.Value.XgiNativeXml);
            inner["xgiUserFbSt"] = JsonValue.Create(xgiFb.Value.XgiUserFbSt);
            inner["localVariablesTsv"] = JsonValue.Create(xgiFb.Value.LocalVariablesTsv);
            inner["xpBuilderTagsCsv"] = JsonValue.Create(xgiFb.Value.XpBuilderTagsCsv);
            inner["userFbCount"] = JsonValue.Create(xgiFb.Value.UserFbCount);
            inner["flatRungCount"] = JsonValue.Create(xgiFb.Value.FlatRungCount);
            inner["minimizedRungCount"] = JsonValue.Create(xgiFb.Value.MinimizedRungCount);
            inner["rungReductionPct"] = JsonValue.Create(xgiFb.Value.RungReductionPct);
        }
        // The hash is always taken from the XG5000 bundle, whether or not XGI fields were merged
        // in above.
        inner["sha256"] = JsonValue.Create(xgBundle.Sha256);
        resultObj["lsXg5000Bundle"] = inner;
    }
}
}
