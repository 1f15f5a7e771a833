/*
 * Builds sections of a host JSON result object and resolves target positions between 0 and 1 for
 * works. PopulateResultObject is the entry point for the result object. It adds the sdf node, then
 * the vendor summaries its include flags select, then, if the work filter passes "plc", the code
 * strings, the IR round-trip JSON and the optional LS and Siemens bundles. The Siemens bundle goes
 * through WriteSiemensOpennessBundle. ResolveTargetPosition tries an explicit target first, then a
 * matching mutex through ResolveMutexPriority, then the name tests IsRetractWid and IsExtendWid,
 * which ResolveMutexPriority also uses. ParsePoseArrays, HasKeptWorkReference and
 * WriteCallBindings are standalone JSON checks and writers, and every writer here changes the
 * resultObj it is given in place.
 */
namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Builds one JSON object from the Siemens Openness bundle and stores it under
        /// "siemensOpennessBundle" on resultObj. The TIA user-FB fields are added only when
        /// wantsTia is true. The unit argument is ignored. PopulateResultObject calls this only
        /// after it has checked that s7BundleOpt is not None.
        /// </summary>
        internal static void WriteSiemensOpennessBundle(global::System.Text.Json.Nodes.JsonObject resultObj, bool wantsTia, global::System.Lazy<global::Melronor.Export.PlcVendors.SiemensTia.TiaUserFbBundle> tiaFb, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle> s7BundleOpt, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Precondition: s7BundleOpt must be Some. F# represents None as null at runtime, so
            // reading Value on None throws a NullReferenceException instead of skipping the
            // section.
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle> matchValue = s7BundleOpt;
            global::Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle s7Bundle = matchValue.Value;
            // The chains of oN locals that follow are all the same object as o8. Every key below
            // therefore lands on this one bundle object, which is attached to resultObj only at
            // the end.
            global::System.Text.Json.Nodes.JsonObject arg10 = new global::System.Text.Json.Nodes.JsonObject();
            global::System.Text.Json.Nodes.JsonObject o8 = arg10;
            global::System.Text.Json.Nodes.JsonObject o9 = o8;
            global::System.Text.Json.Nodes.JsonObject o10 = o9;
            global::System.Text.Json.Nodes.JsonObject o11 = o10;
            global::System.Text.Json.Nodes.JsonObject o12 = o11;
            global::System.Text.Json.Nodes.JsonObject o13 = o12;
            global::System.Text.Json.Nodes.JsonObject o14 = o13;
            global::System.Text.Json.Nodes.JsonObject o15 = o14;
            // JsonObject keeps insertion order, so the keys appear in the serialized output in
            // exactly the order they are written here.
            string inputValue = s7Bundle.TargetProfile;
            o15["targetProfile"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o16 = o8;
            global::System.Text.Json.Nodes.JsonObject o17 = o16;
            global::System.Text.Json.Nodes.JsonObject o18 = o17;
            global::System.Text.Json.Nodes.JsonObject o19 = o18;
            global::System.Text.Json.Nodes.JsonObject o20 = o19;
            global::System.Text.Json.Nodes.JsonObject o21 = o20;
            global::System.Text.Json.Nodes.JsonObject o22 = o21;
            string inputValue2 = s7Bundle.Vendor;
            o22["vendor"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue2, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o23 = o8;
            global::System.Text.Json.Nodes.JsonObject o24 = o23;
            global::System.Text.Json.Nodes.JsonObject o25 = o24;
            global::System.Text.Json.Nodes.JsonObject o26 = o25;
            global::System.Text.Json.Nodes.JsonObject o27 = o26;
            global::System.Text.Json.Nodes.JsonObject o28 = o27;
            global::System.Text.Json.Nodes.JsonObject o29 = o28;
            string inputValue3 = s7Bundle.PlcSeries;
            o29["plcSeries"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue3, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o30 = o8;
            global::System.Text.Json.Nodes.JsonObject o31 = o30;
            global::System.Text.Json.Nodes.JsonObject o32 = o31;
            global::System.Text.Json.Nodes.JsonObject o33 = o32;
            global::System.Text.Json.Nodes.JsonObject o34 = o33;
            global::System.Text.Json.Nodes.JsonObject o35 = o34;
            global::System.Text.Json.Nodes.JsonObject o36 = o35;
            string inputValue4 = s7Bundle.EngineeringTool;
            o36["engineeringTool"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue4, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o37 = o8;
            global::System.Text.Json.Nodes.JsonObject o38 = o37;
            global::System.Text.Json.Nodes.JsonObject o39 = o38;
            global::System.Text.Json.Nodes.JsonObject o40 = o39;
            global::System.Text.Json.Nodes.JsonObject o41 = o40;
            global::System.Text.Json.Nodes.JsonObject o42 = o41;
            global::System.Text.Json.Nodes.JsonObject o43 = o42;
            // The tag table, global DB, SCL program and FlgNet LAD values are copied into the JSON
            // as strings. Any XML or source text is embedded as an escaped string value, not as
            // nested JSON.
            string inputValue5 = s7Bundle.PlcTagTableXml;
            o43["plcTagTableXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue5, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o44 = o8;
            global::System.Text.Json.Nodes.JsonObject o45 = o44;
            global::System.Text.Json.Nodes.JsonObject o46 = o45;
            global::System.Text.Json.Nodes.JsonObject o47 = o46;
            global::System.Text.Json.Nodes.JsonObject o48 = o47;
            global::System.Text.Json.Nodes.JsonObject o49 = o48;
            global::System.Text.Json.Nodes.JsonObject o50 = o49;
            string inputValue6 = s7Bundle.GlobalDbXml;
            o50["globalDbXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue6, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o51 = o8;
            global::System.Text.Json.Nodes.JsonObject o52 = o51;
            global::System.Text.Json.Nodes.JsonObject o53 = o52;
            global::System.Text.Json.Nodes.JsonObject o54 = o53;
            global::System.Text.Json.Nodes.JsonObject o55 = o54;
            global::System.Text.Json.Nodes.JsonObject o56 = o55;
            global::System.Text.Json.Nodes.JsonObject o57 = o56;
            string inputValue7 = s7Bundle.SclProgram;
            o57["sclProgram"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue7, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o58 = o8;
            global::System.Text.Json.Nodes.JsonObject o59 = o58;
            global::System.Text.Json.Nodes.JsonObject o60 = o59;
            global::System.Text.Json.Nodes.JsonObject o61 = o60;
            global::System.Text.Json.Nodes.JsonObject o62 = o61;
            global::System.Text.Json.Nodes.JsonObject o63 = o62;
            global::System.Text.Json.Nodes.JsonObject o64 = o63;
            string inputValue8 = s7Bundle.FlgNetLadXml;
            o64["flgNetLadXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue8, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            // When wantsTia is false, the TIA user-FB fields are left out completely and the lazy
            // bundle is never read here. Readers must treat these keys as optional.
            if (wantsTia)
            {
                global::System.Text.Json.Nodes.JsonObject o65 = o8;
                global::System.Text.Json.Nodes.JsonObject o66 = o65;
                global::System.Text.Json.Nodes.JsonObject o67 = o66;
                global::System.Text.Json.Nodes.JsonObject o68 = o67;
                global::System.Text.Json.Nodes.JsonObject o69 = o68;
                global::System.Text.Json.Nodes.JsonObject o70 = o69;
                global::System.Text.Json.Nodes.JsonObject o71 = o70;
                // The first read of tiaFb.Value runs the lazy factory, and later reads in this
                // block reuse the cached bundle. The factory runs at most once here even though
                // Value is read ten times.
                string inputValue9 = tiaFb.Value.TargetProfile;
                o71["tiaUserFbProfile"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue9, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o72 = o8;
                global::System.Text.Json.Nodes.JsonObject o73 = o72;
                global::System.Text.Json.Nodes.JsonObject o74 = o73;
                global::System.Text.Json.Nodes.JsonObject o75 = o74;
                global::System.Text.Json.Nodes.JsonObject o76 = o75;
                global::System.Text.Json.Nodes.JsonObject o77 = o76;
                global::System.Text.Json.Nodes.JsonObject o78 = o77;
                string inputValue10 = tiaFb.Value.TiaBlocksLadXml;
                o78["tiaBlocksLadXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue10, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o79 = o8;
                global::System.Text.Json.Nodes.JsonObject o80 = o79;
                global::System.Text.Json.Nodes.JsonObject o81 = o80;
                global::System.Text.Json.Nodes.JsonObject o82 = o81;
                global::System.Text.Json.Nodes.JsonObject o83 = o82;
                global::System.Text.Json.Nodes.JsonObject o84 = o83;
                global::System.Text.Json.Nodes.JsonObject o85 = o84;
                string inputValue11 = tiaFb.Value.TiaUserFbScl;
                o85["tiaUserFbScl"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue11, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o86 = o8;
                global::System.Text.Json.Nodes.JsonObject o87 = o86;
                global::System.Text.Json.Nodes.JsonObject o88 = o87;
                global::System.Text.Json.Nodes.JsonObject o89 = o88;
                global::System.Text.Json.Nodes.JsonObject o90 = o89;
                global::System.Text.Json.Nodes.JsonObject o91 = o90;
                global::System.Text.Json.Nodes.JsonObject o92 = o91;
                string inputValue12 = tiaFb.Value.TiaGlobalDbXml;
                o92["tiaGlobalDbXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue12, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o93 = o8;
                global::System.Text.Json.Nodes.JsonObject o94 = o93;
                global::System.Text.Json.Nodes.JsonObject o95 = o94;
                global::System.Text.Json.Nodes.JsonObject o96 = o95;
                global::System.Text.Json.Nodes.JsonObject o97 = o96;
                global::System.Text.Json.Nodes.JsonObject o98 = o97;
                global::System.Text.Json.Nodes.JsonObject o99 = o98;
                string inputValue13 = tiaFb.Value.TiaPlcTagsXml;
                o99["tiaPlcTagsXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue13, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o100 = o8;
                global::System.Text.Json.Nodes.JsonObject o101 = o100;
                global::System.Text.Json.Nodes.JsonObject o102 = o101;
                global::System.Text.Json.Nodes.JsonObject o103 = o102;
                global::System.Text.Json.Nodes.JsonObject o104 = o103;
                global::System.Text.Json.Nodes.JsonObject o105 = o104;
                global::System.Text.Json.Nodes.JsonObject o106 = o105;
                string inputValue14 = tiaFb.Value.WinCcHmiTagsXml;
                o106["winCcHmiTagsXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue14, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o107 = o8;
                global::System.Text.Json.Nodes.JsonObject o108 = o107;
                global::System.Text.Json.Nodes.JsonObject o109 = o108;
                global::System.Text.Json.Nodes.JsonObject o110 = o109;
                global::System.Text.Json.Nodes.JsonObject o111 = o110;
                global::System.Text.Json.Nodes.JsonObject o112 = o111;
                global::System.Text.Json.Nodes.JsonObject o113 = o112;
                // The three rung figures are written as JSON numbers, not strings: two ints and,
                // below, a double percentage.
                int inputValue15 = tiaFb.Value.UserFbCount;
                o113["userFbCount"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue15, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o114 = o8;
                global::System.Text.Json.Nodes.JsonObject o115 = o114;
                global::System.Text.Json.Nodes.JsonObject o116 = o115;
                global::System.Text.Json.Nodes.JsonObject o117 = o116;
                global::System.Text.Json.Nodes.JsonObject o118 = o117;
                global::System.Text.Json.Nodes.JsonObject o119 = o118;
                global::System.Text.Json.Nodes.JsonObject o120 = o119;
                int inputValue16 = tiaFb.Value.FlatRungCount;
                o120["flatRungCount"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue16, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o121 = o8;
                global::System.Text.Json.Nodes.JsonObject o122 = o121;
                global::System.Text.Json.Nodes.JsonObject o123 = o122;
                global::System.Text.Json.Nodes.JsonObject o124 = o123;
                global::System.Text.Json.Nodes.JsonObject o125 = o124;
                global::System.Text.Json.Nodes.JsonObject o126 = o125;
                global::System.Text.Json.Nodes.JsonObject o127 = o126;
                int inputValue17 = tiaFb.Value.MinimizedRungCount;
                o127["minimizedRungCount"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue17, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o128 = o8;
                global::System.Text.Json.Nodes.JsonObject o129 = o128;
                global::System.Text.Json.Nodes.JsonObject o130 = o129;
                global::System.Text.Json.Nodes.JsonObject o131 = o130;
                global::System.Text.Json.Nodes.JsonObject o132 = o131;
                global::System.Text.Json.Nodes.JsonObject o133 = o132;
                global::System.Text.Json.Nodes.JsonObject o134 = o133;
                // RungReductionPct is copied as given. No rounding or range check is applied at
                // this point.
                double inputValue18 = tiaFb.Value.RungReductionPct;
                o134["rungReductionPct"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue18, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            }
            else
            {
            }
            global::System.Text.Json.Nodes.JsonObject o135 = o8;
            global::System.Text.Json.Nodes.JsonObject o136 = o135;
            global::System.Text.Json.Nodes.JsonObject o137 = o136;
            global::System.Text.Json.Nodes.JsonObject o138 = o137;
            global::System.Text.Json.Nodes.JsonObject o139 = o138;
            global::System.Text.Json.Nodes.JsonObject o140 = o139;
            global::System.Text.Json.Nodes.JsonObject o141 = o140;
            // sha256 is written after the optional TIA block, so it is the last key whether or not
            // the TIA fields are present.
            string inputValue19 = s7Bundle.Sha256;
            o141["sha256"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue19, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
            global::System.Text.Json.Nodes.JsonObject o142 = resultObj;
            global::System.Text.Json.Nodes.JsonObject o143 = o142;
            global::System.Text.Json.Nodes.JsonObject o144 = o143;
            global::System.Text.Json.Nodes.JsonObject o145 = o144;
            global::System.Text.Json.Nodes.JsonObject o146 = o145;
            global::System.Text.Json.Nodes.JsonObject o147 = o146;
            global::System.Text.Json.Nodes.JsonObject o148 = o147;
            // Assigning through the indexer replaces any earlier "siemensOpennessBundle" entry.
            // Calling this twice leaves only the second bundle.
            o148["siemensOpennessBundle"] = (global::System.Text.Json.Nodes.JsonNode?)o8;
        }

        /// <summary>
        /// Fills resultObj in a fixed order. The sdf node comes first, then each vendor summary
        /// whose include flag is set, then the PLC section if targetFilterOpt lets "plc" through.
        /// The Lazy bundles are only handed to the helper writers, so whether a summary is computed
        /// depends on those helpers. The unit argument is ignored.
        /// </summary>
        internal static void PopulateResultObject(bool isPublicMcp, global::System.Text.Json.Nodes.JsonObject resultObj, global::System.Text.Json.Nodes.JsonObject sdfNode, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>> targetFilterOpt, bool wantsXgi, bool wantsTia, global::System.Lazy<global::Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle> xgiFb, global::System.Lazy<global::Melronor.Export.PlcVendors.SiemensTia.TiaUserFbBundle> tiaFb, global::System.Lazy<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle> gxw3Fb, global::System.Lazy<global::Melronor.Export.PlcVendors.RockwellL5x.RockwellL5xAoiBundle> l5xFb, global::System.Lazy<global::Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle> sysmacFb, global::System.Lazy<global::Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle> codesysFb, global::System.Lazy<global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle> twincatFb, string stCode, string xmlCode, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle> xgBundleOpt, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle> s7BundleOpt, global::Microsoft.FSharp.Core.FSharpOption<string> s7SclOpt, bool includeXgiSummary, bool includeTiaSummary, bool includeGxw3Summary, bool includeL5xSummary, bool includeSysmacSummary, bool includeCodesysSummary, bool includeTwincatSummary, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Public MCP requests never receive the sdf node, whatever the filter says. For other
            // requests, HostSerializers.PassesWorkFilter decides on the "sdf" key.
            if (!isPublicMcp && HostSerializers.PassesWorkFilter(targetFilterOpt, "sdf"))
            {
                global::System.Text.Json.Nodes.JsonObject o149 = resultObj;
                global::System.Text.Json.Nodes.JsonObject o150 = o149;
                global::System.Text.Json.Nodes.JsonObject o151 = o150;
                global::System.Text.Json.Nodes.JsonObject o152 = o151;
                global::System.Text.Json.Nodes.JsonObject o153 = o152;
                global::System.Text.Json.Nodes.JsonObject o154 = o153;
                global::System.Text.Json.Nodes.JsonObject o155 = o154;
                o155["sdf"] = (global::System.Text.Json.Nodes.JsonNode?)sdfNode;
            }
            else
            {
            }
            // Each summary has its own independent include flag, and they are written in the order
            // XGI, TIA, GX Works3, L5X, Sysmac, CODESYS, TwinCAT. Several can be present at once.
            if (includeXgiSummary)
            {
                AddXgiUserFbBundle(resultObj, xgiFb, default);
            }
            else
            {
            }
            if (includeTiaSummary)
            {
                AddTiaUserFbBundle(resultObj, tiaFb, default);
            }
            else
            {
            }
            if (includeGxw3Summary)
            {
                AddGxw3UserFbBundle(resultObj, gxw3Fb, default);
            }
            else
            {
            }
            if (includeL5xSummary)
            {
                AddL5xAoiBundle(resultObj, l5xFb, default);
            }
            else
            {
            }
            if (includeSysmacSummary)
            {
                WriteOmronSysmacBundle(resultObj, sysmacFb, default);
            }
            else
            {
            }
            if (includeCodesysSummary)
            {
                WriteCodesysUserFbBundle(resultObj, codesysFb, default);
            }
            else
            {
            }
            if (includeTwincatSummary)
            {
                WriteBeckhoffTwincatBundle(resultObj, twincatFb, default);
            }
            else
            {
            }
            // Everything from here to the end depends on the "plc" filter. If the filter rejects
            // "plc", the code strings, the round trip and both bundles are all left out, even when
            // xgBundleOpt or s7BundleOpt hold values.
            if (HostSerializers.PassesWorkFilter(targetFilterOpt, "plc"))
            {
                global::System.Text.Json.Nodes.JsonObject o156 = resultObj;
                global::System.Text.Json.Nodes.JsonObject o157 = o156;
                global::System.Text.Json.Nodes.JsonObject o158 = o157;
                global::System.Text.Json.Nodes.JsonObject o159 = o158;
                global::System.Text.Json.Nodes.JsonObject o160 = o159;
                global::System.Text.Json.Nodes.JsonObject o161 = o160;
                global::System.Text.Json.Nodes.JsonObject o162 = o161;
                string inputValue20 = stCode;
                o162["stCode"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue20, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o163 = resultObj;
                global::System.Text.Json.Nodes.JsonObject o164 = o163;
                global::System.Text.Json.Nodes.JsonObject o165 = o164;
                global::System.Text.Json.Nodes.JsonObject o166 = o165;
                global::System.Text.Json.Nodes.JsonObject o167 = o166;
                global::System.Text.Json.Nodes.JsonObject o168 = o167;
                global::System.Text.Json.Nodes.JsonObject o169 = o168;
                string inputValue21 = xmlCode;
                o169["plcopenXml"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue21, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o170 = resultObj;
                global::System.Text.Json.Nodes.JsonObject o171 = o170;
                global::System.Text.Json.Nodes.JsonObject o172 = o171;
                global::System.Text.Json.Nodes.JsonObject o173 = o172;
                global::System.Text.Json.Nodes.JsonObject o174 = o173;
                global::System.Text.Json.Nodes.JsonObject o175 = o174;
                global::System.Text.Json.Nodes.JsonObject o176 = o175;
                // When s7SclOpt is None, siemensSclCode is still written, as an empty string. The
                // key is present whenever the PLC section is, so readers cannot use its presence
                // to tell that SCL was produced.
                string inputValue22 = global::Microsoft.FSharp.Core.Operators.DefaultArg<string>(s7SclOpt, "");
                o176["siemensSclCode"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue22, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o177 = resultObj;
                global::System.Text.Json.Nodes.JsonObject o178 = o177;
                global::System.Text.Json.Nodes.JsonObject o179 = o178;
                global::System.Text.Json.Nodes.JsonObject o180 = o179;
                global::System.Text.Json.Nodes.JsonObject o181 = o180;
                global::System.Text.Json.Nodes.JsonObject o182 = o181;
                // The round-trip JSON comes from a call that takes no arguments. It does not
                // depend on any of this method's inputs.
                global::System.Text.Json.Nodes.JsonNode value38 = global::Melronor.Export.PlcOpen.PlcOpenExportProvider.buildIrRoundtripJson();
                o182["irRoundtrip"] = value38;
                // None is null at runtime, so the LS XG5000 bundle is written only when
                // xgBundleOpt holds a value. The wantsXgi flag and the xgiFb lazy are passed on to
                // that writer.
                if (xgBundleOpt is null)
                {
                }
                else
                {
                    WriteLsXg5000Bundle(resultObj, wantsXgi, xgiFb, xgBundleOpt, default);
                }
                // This null check is what guards the unconditional Value read inside
                // WriteSiemensOpennessBundle. Removing it would make a None bundle throw.
                if (s7BundleOpt is null)
                {
                    return;
                }
                else
                {
                    WriteSiemensOpennessBundle(resultObj, wantsTia, tiaFb, s7BundleOpt, default);
                    return;
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Returns None unless node is a JSON object whose "position" and "quaternion" entries both
        /// exist and are arrays. Only then is the object passed to iww, whose result is returned
        /// unchanged.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<double>, global::Microsoft.FSharp.Collections.FSharpList<double>>> ParsePoseArrays(global::System.Text.Json.Nodes.JsonNode? node)
        {
            // A null node or any non-object node, such as an array or a number, gives None. There
            // is no exception for malformed input.
            if (node is null || !(node is global::System.Text.Json.Nodes.JsonObject))
            {
                return default;
            }
            else
            {
                global::System.Text.Json.Nodes.JsonObject obj = node.AsObject();
                if (!(obj.ContainsKey("position")))
                {
                    return default;
                }
                else
                {
                    global::System.Text.Json.Nodes.JsonNode? node2 = obj["position"];
                    // A key that is present but holds JSON null yields a null node and gives None,
                    // as does a key holding a string or an object. For example, {"position": null,
                    // "quaternion": []} returns None.
                    if (node2 is null || !(obj["position"] is global::System.Text.Json.Nodes.JsonArray))
                    {
                        return default;
                    }
                    else
                    {
                        if (!(obj.ContainsKey("quaternion")))
                        {
                            return default;
                        }
                        else
                        {
                            global::System.Text.Json.Nodes.JsonNode? node3 = obj["quaternion"];
                            // The quaternion check works the same way as the position check. The
                            // array lengths and element types are not checked here.
                            if (node3 is null || !(obj["quaternion"] is global::System.Text.Json.Nodes.JsonArray))
                            {
                                return default;
                            }
                            else
                            {
                                // Both arrays are known to exist at this point. Any further
                                // parsing, and any failure on bad elements, is left to iww.
                                return iww(obj, default);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides from the last dotted segment of a work id, compared case-insensitively, whether
        /// the work reads as a retract or backward move.
        /// </summary>
        internal static bool IsRetractWid(string wid)
        {
            // Only the text after the last dot counts. With no dot, the whole id is used, and an
            // id ending in a dot leaves an empty key that matches nothing.
            int idx = wid.LastIndexOf('.');
            // Example: "Line1.Cyl_A.Retract_Slow" gives the key "Retract_Slow", which becomes
            // "retract_slow" after lowercasing and then matches the "retract_" prefix.
            string keyToFind = idx >= 0 ? wid.Substring(idx + 1) : wid;
            // Invariant lowercasing makes "RETRACT", "Retract" and "retract" behave the same,
            // regardless of the current culture.
            string value2 = keyToFind.ToLowerInvariant();
            switch (value2)
            {
                case "retract":
                    {
                        return true;
                    }
                default:
                    {
                        // The prefix and suffix tests require an underscore. For example,
                        // "retractor" and "preretract" both return false, while "retract_a" and
                        // "a_retract" both return true.
                        bool retractStartsWithKey = value2.StartsWith("retract_");
                        if (retractStartsWithKey)
                        {
                            return true;
                        }
                        else
                        {
                            bool retractEndsWithKey = value2.EndsWith("_retract");
                            if (retractEndsWithKey)
                            {
                                return true;
                            }
                            else
                            {
                                // The last test checks a Korean term anywhere in the key, then
                                // "bwd" as the whole key or as a prefix or suffix joined by an
                                // underscore. "bwd" and "x_bwd" return true, but "bwdx" returns
                                // false.
                                return value2.Contains("후진")
                                       || "bwd" == value2
                                       || value2.StartsWith("bwd_")
                                       || value2.EndsWith("_bwd");
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Same segment and lowercasing rules as IsRetractWid, tested against extend and forward
        /// patterns instead. A key can satisfy both methods, for example "retract_extend".
        /// </summary>
        internal static bool IsExtendWid(string wid)
        {
            int idx = wid.LastIndexOf('.');
            string keyToFind = idx >= 0 ? wid.Substring(idx + 1) : wid;
            string value2 = keyToFind.ToLowerInvariant();
            switch (value2)
            {
                case "extend":
                    {
                        return true;
                    }
                default:
                    {
                        bool extendStartsWithKey = value2.StartsWith("extend_");
                        if (extendStartsWithKey)
                        {
                            return true;
                        }
                        else
                        {
                            bool extendEndsWithKey = value2.EndsWith("_extend");
                            if (extendEndsWithKey)
                            {
                                return true;
                            }
                            else
                            {
                                // Along with "fwd" as the whole key or as an underscore-joined
                                // prefix or suffix, two separate Korean terms count as extend when
                                // they appear anywhere in the key.
                                return value2.Contains("전진")
                                       || "fwd" == value2
                                       || value2.StartsWith("fwd_")
                                       || value2.EndsWith("_fwd")
                                       || value2.Contains("언로딩");
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Chooses 0 or 1 for wid within a two-sided mutex. The wid's own name is checked first,
        /// then the other side's name, and then the two works are ordered so that the two sides can
        /// split into 0 and 1. The unit argument is ignored.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<double> ResolveMutexPriority(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdMap, string wid, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrMutex> matchValue, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrMutex> mtx = matchValue;
            // Precondition: matchValue must be Some. ResolveTargetPosition calls this only after
            // its mutex lookup has succeeded.
            global::Melronor.Ir.IrMutex value = mtx.Value;
            // The comparison is ordinal and case-sensitive. If Left is not exactly wid, Left is
            // taken as the other side, even when wid does not match Right either.
            string other = string.Equals(value.Left, wid) ? value.Right : value.Left;
            // The wid's own name is checked before the other side's, and retract is checked before
            // extend. An id that matches both name tests therefore resolves to 0.
            if (IsRetractWid(wid))
            {
                return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(0);
            }
            else
            {
                if (IsExtendWid(wid))
                {
                    return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(1);
                }
                else
                {
                    // If wid's own name says nothing, the opposite position to the other side is
                    // chosen. When the other side is an extend work, wid gets 0; when it is a
                    // retract work, wid gets 1.
                    if (IsExtendWid(other))
                    {
                        return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(0);
                    }
                    else
                    {
                        if (IsRetractWid(other))
                        {
                            return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(1);
                        }
                        else
                        {
                            string primary;
                            string primaryId;
                            // Each side's key is its (Uid, Id) pair from worksByIdMap. A missing
                            // work gets a placeholder pair so that the comparison always has
                            // values.
                            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> matchValue2 = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(wid, worksByIdMap);
                            if (matchValue2 is null)
                            {
                                // For a missing wid, the Uid placeholder is the empty string, and
                                // the raw wid stands in for the Id.
                                primary = "";
                                primaryId = wid;
                            }
                            else
                            {
                                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> w = matchValue2;
                                global::Melronor.Ir.IrWork value2 = w.Value;
                                primary = value2.Uid;
                                primaryId = value2.Id;
                            }
                            global::System.Tuple<string, string> a = new global::System.Tuple<string, string>(primary, primaryId);
                            string other2;
                            string otherId;
                            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> matchValue3 = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(other, worksByIdMap);
                            if (matchValue3 is null)
                            {
                                // For a missing other side, the Uid placeholder is "~". The
                                // placeholder differs from the one used for wid, which changes how
                                // a missing side sorts against a found one.
                                other2 = "~";
                                otherId = other;
                            }
                            else
                            {
                                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> w2 = matchValue3;
                                global::Melronor.Ir.IrWork value3 = w2.Value;
                                other2 = value3.Uid;
                                otherId = value3.Id;
                            }
                            global::System.Tuple<string, string> b = new global::System.Tuple<string, string>(other2, otherId);
                            // F# generic comparison orders tuples by item then item, and compares
                            // strings ordinally. For example, ("W2","a") against ("W1","b") is
                            // greater because "W2" > "W1", and the Id is never consulted.
                            bool a2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<global::System.Tuple<string, string>>(a, b);
                            // The side with the greater key gets 0 and the other gets 1. With Uids
                            // "W2" and "W1", the "W2" work resolves to 0, and the call for the
                            // "W1" work resolves to 1.
                            return a2 ?
                                      global::Microsoft.FSharp.Core.FSharpOption<double>.Some(0)
                                      : global::Microsoft.FSharp.Core.FSharpOption<double>.Some(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a target position in [0,1] for work wid, or None. The sources are tried in
        /// priority order: an explicit target, then the first mutex matched for wid, then the
        /// retract or extend name tests.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<double> ResolveTargetPosition(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpMap<string, double> explicitTargets, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdMap, string wid)
        {
            // An explicit entry always wins, even over a mutex or a clear retract or extend name.
            global::Microsoft.FSharp.Core.FSharpOption<double> matchValue = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, double>(wid, explicitTargets);
            if (matchValue is null)
            {
            }
            else
            {
                global::Microsoft.FSharp.Core.FSharpOption<double> t = matchValue;
                double v0 = t.Value;
                double v = v0;
                // Explicit values are clamped to [0,1]. For example, 1.4 becomes 1, -0.2 becomes
                // 0, and 0.35 is kept as 0.35.
                double min = global::System.Math.Min(1d, v);
                double a = global::System.Math.Max(0d, min);
                return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(a);
            }
            // ListModule.TryFind returns the first mutex in ir.Mutexes that the MutexWidMatcher
            // built for wid accepts. Any later matching mutexes are ignored.
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrMutex> matchValue2 = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.IrMutex>(new global::Melronor.Host.HostStateModule.MutexWidMatcher(wid), ir.Mutexes);
            if (matchValue2 is null)
            {
            }
            else
            {
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrMutex> a = matchValue2;
                // Once a mutex is found, the result always comes from ResolveMutexPriority, and
                // that result is always Some 0 or Some 1.
                return ResolveMutexPriority(worksByIdMap, wid, a, default);
            }
            // Without an explicit target or a mutex, only the work's own name can decide, and
            // retract takes precedence over extend.
            if (IsRetractWid(wid))
            {
                return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(0);
            }
            else
            {
                if (IsExtendWid(wid))
                {
                    return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(1);
                }
                else
                {
                    // A work with no explicit target, no mutex and a neutral name has no resolved
                    // position, so the caller receives None.
                    return default;
                }
            }
        }

        /// <summary>
        /// Returns true only if n is a JSON array and at least one element passes the
        /// KeptWorkEndpointFilter built from the two kept-work sets.
        /// </summary>
        internal static bool HasKeptWorkReference(global::System.Collections.Generic.HashSet<string> keptWorkQids, global::System.Collections.Generic.HashSet<string> keptWorkIds, global::System.Text.Json.Nodes.JsonNode n)
        {
            // The "as" cast turns a null node, an object or a scalar into null, so all of those
            // give false instead of throwing.
            global::System.Text.Json.Nodes.JsonArray arr = n as global::System.Text.Json.Nodes.JsonArray;
            if (arr is null)
            {
                return false;
            }
            else
            {
                global::System.Text.Json.Nodes.JsonArray arr2 = arr;
                // SeqModule.Exists stops at the first element that passes, and an empty array
                // gives false.
                return global::Microsoft.FSharp.Collections.SeqModule.Exists<global::System.Text.Json.Nodes.JsonNode>(new global::Melronor.Host.HostStateModule.KeptWorkEndpointFilter(keptWorkQids, keptWorkIds), arr2);
            }
        }

        /// <summary>
        /// Writes every call binding of work w as a JSON array under "callBindings" on resultObj.
        /// Each binding holds its ids, its raw reference and a nested array of its interlocks. The
        /// unit argument is ignored.
        /// </summary>
        internal static void WriteCallBindings(global::System.Text.Json.Nodes.JsonObject resultObj, global::Melronor.Ir.IrWork w, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // The array is created and attached even when w has no call bindings, so the key is
            // always present, possibly as [].
            global::System.Text.Json.Nodes.JsonArray bindings = new global::System.Text.Json.Nodes.JsonArray();
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec> pending = w.CallBindings;
            // In an F# list, only the empty list has a null TailOrNull. The loop therefore visits
            // each element in list order, and HeadOrDefault is read only while a real head exists.
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec> tailBinding = pending.TailOrNull;
            while (tailBinding is not null)
            {
                global::Melronor.Ir.IrCallSpec item = pending.HeadOrDefault;
                global::System.Text.Json.Nodes.JsonObject arg10 = new global::System.Text.Json.Nodes.JsonObject();
                global::System.Text.Json.Nodes.JsonObject o8 = arg10;
                global::System.Text.Json.Nodes.JsonObject o9 = o8;
                global::System.Text.Json.Nodes.JsonObject o10 = o9;
                global::System.Text.Json.Nodes.JsonObject o11 = o10;
                global::System.Text.Json.Nodes.JsonObject o12 = o11;
                global::System.Text.Json.Nodes.JsonObject o13 = o12;
                // o13 and the other oN locals are the same object as arg10, so every key,
                // including "interlocks" below, is written onto this binding's object.
                string inputValue = item.CallId;
                o13["callId"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o14 = o8;
                global::System.Text.Json.Nodes.JsonObject o15 = o14;
                global::System.Text.Json.Nodes.JsonObject o16 = o15;
                global::System.Text.Json.Nodes.JsonObject o17 = o16;
                global::System.Text.Json.Nodes.JsonObject o18 = o17;
                global::System.Text.Json.Nodes.JsonObject o19 = o18;
                global::System.Text.Json.Nodes.JsonObject o20 = o19;
                string inputValue2 = item.TargetWorkId;
                o20["targetWorkId"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue2, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonObject o21 = o8;
                global::System.Text.Json.Nodes.JsonObject o22 = o21;
                global::System.Text.Json.Nodes.JsonObject o23 = o22;
                global::System.Text.Json.Nodes.JsonObject o24 = o23;
                global::System.Text.Json.Nodes.JsonObject o25 = o24;
                global::System.Text.Json.Nodes.JsonObject o26 = o25;
                global::System.Text.Json.Nodes.JsonObject o27 = o26;
                string inputValue3 = item.RawTargetRef;
                o27["rawTargetRef"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue3, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                global::System.Text.Json.Nodes.JsonArray inputNode = new global::System.Text.Json.Nodes.JsonArray();
                // Interlocks are walked in order with the same head and tail pattern, and a
                // binding with no interlocks gets an empty "interlocks" array.
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrInterlockSpec> pending2 = item.Interlocks;
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrInterlockSpec> tailBinding2 = pending2.TailOrNull;
                while (tailBinding2 is not null)
                {
                    global::Melronor.Ir.IrInterlockSpec item2 = pending2.HeadOrDefault;
                    global::System.Text.Json.Nodes.JsonObject arg20 = new global::System.Text.Json.Nodes.JsonObject();
                    global::System.Text.Json.Nodes.JsonObject o28 = arg20;
                    global::System.Text.Json.Nodes.JsonObject o29 = o28;
                    global::System.Text.Json.Nodes.JsonObject o30 = o29;
                    global::System.Text.Json.Nodes.JsonObject o31 = o30;
                    global::System.Text.Json.Nodes.JsonObject o32 = o31;
                    global::System.Text.Json.Nodes.JsonObject o33 = o32;
                    string inputValue4 = item2.SourceExpr;
                    // SourceExpr is written under the shorter key "expr".
                    o33["expr"] = global::System.Text.Json.Nodes.JsonValue.Create(inputValue4, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    global::System.Text.Json.Nodes.JsonObject o34 = o28;
                    global::System.Text.Json.Nodes.JsonObject o35 = o34;
                    global::System.Text.Json.Nodes.JsonObject o36 = o35;
                    global::System.Text.Json.Nodes.JsonObject o37 = o36;
                    global::System.Text.Json.Nodes.JsonObject o38 = o37;
                    global::System.Text.Json.Nodes.JsonObject o39 = o38;
                    global::System.Text.Json.Nodes.JsonObject o40 = o39;
                    global::Microsoft.FSharp.Core.FSharpOption<string> optionValue = item2.ReasonOpt;
                    global::System.Text.Json.Nodes.JsonValue value2;
                    if (optionValue is null)
                    {
                        // A None ReasonOpt leaves value2 null. The "reason" key is still written,
                        // with a JSON null value, so it is never missing from an interlock.
                        value2 = default;
                    }
                    else
                    {
                        global::Microsoft.FSharp.Core.FSharpOption<string> t = optionValue;
                        string v21 = t.Value;
                        string inputValue5 = v21;
                        value2 = global::System.Text.Json.Nodes.JsonValue.Create(inputValue5, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    }
                    o40["reason"] = (global::System.Text.Json.Nodes.JsonNode?)value2;
                    inputNode.Add((global::System.Text.Json.Nodes.JsonNode?)arg20);
                    pending2 = tailBinding2;
                    tailBinding2 = pending2.TailOrNull;
                }
                // The interlocks array is attached only after it has been filled. Each interlock
                // object is added exactly once, because a JsonNode can belong to only one parent.
                o13["interlocks"] = (global::System.Text.Json.Nodes.JsonNode?)inputNode;
                bindings.Add((global::System.Text.Json.Nodes.JsonNode?)arg10);
                // Moving pending to the saved tail and then reading its TailOrNull advances the
                // loop by one binding. The loop stops after the last element, whose tail is the
                // empty list.
                pending = tailBinding;
                tailBinding = pending.TailOrNull;
            }
            global::System.Text.Json.Nodes.JsonObject o41 = resultObj;
            global::System.Text.Json.Nodes.JsonObject o42 = o41;
            global::System.Text.Json.Nodes.JsonObject o43 = o42;
            global::System.Text.Json.Nodes.JsonObject o44 = o43;
            global::System.Text.Json.Nodes.JsonObject o45 = o44;
            global::System.Text.Json.Nodes.JsonObject o46 = o45;
            global::System.Text.Json.Nodes.JsonObject o47 = o46;
            // Replaces any existing "callBindings" value on resultObj with the new array.
            o47["callBindings"] = (global::System.Text.Json.Nodes.JsonNode?)bindings;
        }
    }
}
