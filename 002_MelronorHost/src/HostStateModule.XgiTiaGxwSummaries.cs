/*
 * Builds three JSON summary objects, one per vendor bundle (XGI, TIA, GXW3), and attaches each to
 * a caller-supplied result object under its own key. Each builder forces its lazily computed
 * bundle and copies the profile, schedule and rung-count fields into a fresh JsonObject in a fixed
 * key order. It turns the F# list of user FB names into a JSON array and finishes with a preview
 * URL built from the source hash. The three methods share no state, so they can run in any order
 * or alone. They differ only in one extra count field and in the preview file name.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Export.PlcVendors.MitsubishiGxw3;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Reads xgiFb.Value many times. The first read runs the lazy factory, and later reads
        /// return that same bundle, so the bundle is built once per Lazy instance and only if this
        /// method runs. The summary is attached to resultObj only on the final line. If the factory
        /// or any field read throws, resultObj gets no "xgiUserFbSummary" key rather than a
        /// half-filled one.
        /// </summary>
        internal static void BuildXgiUserFbSummary(JsonObject resultObj, string srcShaHex, System.Lazy<XgiUserFbBundle> xgiFb, Microsoft.FSharp.Core.Unit unitVar)
        {
            // JsonObject keeps insertion order, so the emitted JSON lists keys in the order they
            // are assigned below. The TIA and GXW3 builders mirror this order for the keys they
            // share.
            JsonObject jsonObject = new JsonObject();
            JsonObject jsonObject2 = jsonObject;
            string key = "targetProfile";
            // JsonValue.Create returns null for a null string, so a missing profile appears as a
            // JSON null under this key rather than being left out.
            JsonNode? node = JsonValue.Create(xgiFb.Value.TargetProfile);
            jsonObject2[key] = node;
            JsonObject jsonObject3 = jsonObject;
            string key2 = "vendor";
            JsonNode? node2 = JsonValue.Create(xgiFb.Value.Vendor);
            jsonObject3[key2] = node2;
            JsonObject jsonObject4 = jsonObject;
            string key3 = "plcSeries";
            JsonNode? node3 = JsonValue.Create(xgiFb.Value.PlcSeries);
            jsonObject4[key3] = node3;
            JsonObject jsonObject5 = jsonObject;
            string key4 = "programName";
            JsonNode? node4 = JsonValue.Create(xgiFb.Value.ProgramName);
            jsonObject5[key4] = node4;
            JsonObject jsonObject6 = jsonObject;
            string key5 = "scanPeriodMs";
            JsonNode? node5 = JsonValue.Create(xgiFb.Value.ScanPeriodMs);
            jsonObject6[key5] = node5;
            JsonObject jsonObject7 = jsonObject;
            string key6 = "taskScheduleKind";
            JsonNode? node6 = JsonValue.Create(xgiFb.Value.TaskScheduleKind);
            jsonObject7[key6] = node6;
            JsonObject jsonObject8 = jsonObject;
            string key7 = "taskCycleMs";
            JsonNode? node7 = JsonValue.Create(xgiFb.Value.TaskCycleMs);
            jsonObject8[key7] = node7;
            JsonObject jsonObject9 = jsonObject;
            string key8 = "vendorIdeImport";
            // These two status fields are fixed at "NOT_RUN" and are never read from the bundle,
            // so every summary reports them the same way whatever the bundle holds.
            JsonNode? node8 = JsonValue.Create("NOT_RUN");
            jsonObject9[key8] = node8;
            JsonObject jsonObject10 = jsonObject;
            string key9 = "actualTimeMismatch";
            JsonNode? node9 = JsonValue.Create("NOT_RUN");
            jsonObject10[key9] = node9;
            JsonObject jsonObject11 = jsonObject;
            string key10 = "userFbCount";
            // The count is copied from the bundle as it is, not derived from the names list below,
            // so the two agree only as far as the bundle keeps them in step.
            JsonNode? node10 = JsonValue.Create(xgiFb.Value.UserFbCount);
            jsonObject11[key10] = node10;
            JsonArray jsonArray = new JsonArray();
            // Walks the F# list cell by cell. The cell whose TailOrNull is null is the empty-list
            // terminator, so the loop stops there without reading its head. For ["A"; "B"] it adds
            // "A", then "B", then reaches the terminator. An empty list still yields an empty JSON
            // array under userFbNames.
            for (FSharpList<string> fSharpList = xgiFb.Value.UserFbNames; !((object)fSharpList.TailOrNull == null); fSharpList = fSharpList.TailOrNull)
            {
                // HeadOrDefault returns a real element here because the loop condition has already
                // ruled out the terminator cell.
                string headOrDefault = fSharpList.HeadOrDefault;
                JsonArray namesArray = jsonArray;
                string value = headOrDefault;
                JsonNode? node11 = JsonValue.Create(value);
                namesArray.Add(node11);
            }
            JsonArray jsonArray2 = jsonArray;
            // The array keeps the list order, and duplicate names are copied as they are, with no
            // sorting or de-duplication.
            jsonObject["userFbNames"] = jsonArray2;
            JsonObject jsonObject12 = jsonObject;
            string key11 = "userFbBodyRungCount";
            JsonNode? node12 = JsonValue.Create(xgiFb.Value.UserFbBodyRungCount);
            jsonObject12[key11] = node12;
            JsonObject jsonObject13 = jsonObject;
            string key12 = "flatRungCount";
            JsonNode? node13 = JsonValue.Create(xgiFb.Value.FlatRungCount);
            jsonObject13[key12] = node13;
            JsonObject jsonObject14 = jsonObject;
            string key13 = "minimizedRungCount";
            JsonNode? node14 = JsonValue.Create(xgiFb.Value.MinimizedRungCount);
            jsonObject14[key13] = node14;
            JsonObject jsonObject15 = jsonObject;
            // The percentage is taken precomputed from the bundle. No arithmetic on flatRungCount
            // or minimizedRungCount happens here.
            string key14 = "rungReductionPct";
            JsonNode? node15 = JsonValue.Create(xgiFb.Value.RungReductionPct);
            jsonObject15[key14] = node15;
            JsonObject jsonObject16 = jsonObject;
            string key15 = "directPhysicalOutputWriteTags";
            JsonNode? node16 = JsonValue.Create(xgiFb.Value.DirectPhysicalOutputWriteTags);
            jsonObject16[key15] = node16;
            JsonObject jsonObject17 = jsonObject;
            string key16 = "sha256";
            // The bundle's sha256 is separate from srcShaHex, which feeds only the preview URL
            // below, so the two values can differ.
            JsonNode? node17 = JsonValue.Create(xgiFb.Value.Sha256);
            jsonObject17[key16] = node17;
            JsonObject jsonObject18 = jsonObject;
            string key17 = "previewUrl";
            // The format string substitutes srcShaHex for %s without escaping. A hash of "ab12"
            // gives "/api/artifact/preview/ab12/ls_xgi_userfb_project.xgwx".
            string text = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("/api/artifact/preview/%s/ls_xgi_userfb_project.xgwx")).Invoke(srcShaHex);
            JsonNode? node18 = JsonValue.Create(text);
            jsonObject18[key17] = node18;
            JsonNode? node19 = jsonObject;
            // The indexer replaces any earlier "xgiUserFbSummary" in resultObj and leaves its
            // other keys untouched.
            resultObj["xgiUserFbSummary"] = node19;
        }

        /// <summary>
        /// Follows the same pattern as the XGI builder over a TiaUserFbBundle and writes
        /// "tiaUserFbSummary". The lazy is forced on the first Value read, and the result key is
        /// set only after every field has been read, so a throwing bundle adds nothing to
        /// resultObj.
        /// </summary>
        internal static void BuildTiaUserFbSummary(JsonObject resultObj, string srcShaHex, System.Lazy<TiaUserFbBundle> tiaFb, Microsoft.FSharp.Core.Unit unitVar)
        {
            JsonObject jsonObject = new JsonObject();
            JsonObject jsonObject2 = jsonObject;
            string key = "targetProfile";
            JsonNode? node = JsonValue.Create(tiaFb.Value.TargetProfile);
            jsonObject2[key] = node;
            JsonObject jsonObject3 = jsonObject;
            string key2 = "vendor";
            JsonNode? node2 = JsonValue.Create(tiaFb.Value.Vendor);
            jsonObject3[key2] = node2;
            JsonObject jsonObject4 = jsonObject;
            string key3 = "plcSeries";
            JsonNode? node3 = JsonValue.Create(tiaFb.Value.PlcSeries);
            jsonObject4[key3] = node3;
            JsonObject jsonObject5 = jsonObject;
            string key4 = "programName";
            JsonNode? node4 = JsonValue.Create(tiaFb.Value.ProgramName);
            jsonObject5[key4] = node4;
            JsonObject jsonObject6 = jsonObject;
            string key5 = "scanPeriodMs";
            JsonNode? node5 = JsonValue.Create(tiaFb.Value.ScanPeriodMs);
            jsonObject6[key5] = node5;
            JsonObject jsonObject7 = jsonObject;
            string key6 = "taskScheduleKind";
            JsonNode? node6 = JsonValue.Create(tiaFb.Value.TaskScheduleKind);
            jsonObject7[key6] = node6;
            JsonObject jsonObject8 = jsonObject;
            string key7 = "taskCycleMs";
            JsonNode? node7 = JsonValue.Create(tiaFb.Value.TaskCycleMs);
            jsonObject8[key7] = node7;
            JsonObject jsonObject9 = jsonObject;
            string key8 = "vendorIdeImport";
            // As in the XGI builder, both status fields are fixed strings and not bundle data.
            JsonNode? node8 = JsonValue.Create("NOT_RUN");
            jsonObject9[key8] = node8;
            JsonObject jsonObject10 = jsonObject;
            string key9 = "actualTimeMismatch";
            JsonNode? node9 = JsonValue.Create("NOT_RUN");
            jsonObject10[key9] = node9;
            JsonObject jsonObject11 = jsonObject;
            string key10 = "userFbCount";
            JsonNode? node10 = JsonValue.Create(tiaFb.Value.UserFbCount);
            jsonObject11[key10] = node10;
            JsonArray jsonArray = new JsonArray();
            // Walks the list the same way as the XGI builder. It stops at the cell whose
            // TailOrNull is null, so an empty list gives an empty array.
            for (FSharpList<string> fSharpList = tiaFb.Value.UserFbNames; !((object)fSharpList.TailOrNull == null); fSharpList = fSharpList.TailOrNull)
            {
                string headOrDefault = fSharpList.HeadOrDefault;
                JsonArray namesArray = jsonArray;
                string value = headOrDefault;
                JsonNode? node11 = JsonValue.Create(value);
                namesArray.Add(node11);
            }
            JsonArray jsonArray2 = jsonArray;
            jsonObject["userFbNames"] = jsonArray2;
            JsonObject jsonObject12 = jsonObject;
            string key11 = "userFbBodyRungCount";
            JsonNode? node12 = JsonValue.Create(tiaFb.Value.UserFbBodyRungCount);
            jsonObject12[key11] = node12;
            JsonObject jsonObject13 = jsonObject;
            string key12 = "flatRungCount";
            JsonNode? node13 = JsonValue.Create(tiaFb.Value.FlatRungCount);
            jsonObject13[key12] = node13;
            JsonObject jsonObject14 = jsonObject;
            string key13 = "minimizedRungCount";
            JsonNode? node14 = JsonValue.Create(tiaFb.Value.MinimizedRungCount);
            jsonObject14[key13] = node14;
            JsonObject jsonObject15 = jsonObject;
            // Only the TIA summary carries mainCompileUnitCount. It sits between
            // minimizedRungCount and rungReductionPct, so from this point its key order differs
            // from the XGI summary.
            string key14 = "mainCompileUnitCount";
            JsonNode? node15 = JsonValue.Create(tiaFb.Value.MainCompileUnitCount);
            jsonObject15[key14] = node15;
            JsonObject jsonObject16 = jsonObject;
            string key15 = "rungReductionPct";
            JsonNode? node16 = JsonValue.Create(tiaFb.Value.RungReductionPct);
            jsonObject16[key15] = node16;
            JsonObject jsonObject17 = jsonObject;
            string key16 = "directPhysicalOutputWriteTags";
            JsonNode? node17 = JsonValue.Create(tiaFb.Value.DirectPhysicalOutputWriteTags);
            jsonObject17[key16] = node17;
            JsonObject jsonObject18 = jsonObject;
            string key17 = "sha256";
            // This is the bundle's own hash, not srcShaHex. Only the preview URL uses the caller's
            // hash.
            JsonNode? node18 = JsonValue.Create(tiaFb.Value.Sha256);
            jsonObject18[key17] = node18;
            JsonObject jsonObject19 = jsonObject;
            string key18 = "previewUrl";
            // Uses the same hash substitution as the XGI builder, pointing at a different preview
            // file. For example, "ab12" gives
            // "/api/artifact/preview/ab12/siemens_tia_blocks_lad.xml".
            string text = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("/api/artifact/preview/%s/siemens_tia_blocks_lad.xml")).Invoke(srcShaHex);
            JsonNode? node19 = JsonValue.Create(text);
            jsonObject19[key18] = node19;
            JsonNode? node20 = jsonObject;
            // Overwrites any earlier "tiaUserFbSummary" and leaves summaries from the other
            // builders in place.
            resultObj["tiaUserFbSummary"] = node20;
        }

        /// <summary>
        /// GXW3 counterpart of the two builders above, writing "gxw3UserFbSummary". The bundle is
        /// forced on the first Value read, and resultObj changes only on the last line.
        /// </summary>
        internal static void BuildGxw3UserFbSummary(JsonObject resultObj, string srcShaHex, System.Lazy<Gxw3UserFbBundle> gxw3Fb, Microsoft.FSharp.Core.Unit unitVar)
        {
            JsonObject jsonObject = new JsonObject();
            JsonObject jsonObject2 = jsonObject;
            string key = "targetProfile";
            JsonNode? node = JsonValue.Create(gxw3Fb.Value.TargetProfile);
            jsonObject2[key] = node;
            JsonObject jsonObject3 = jsonObject;
            string key2 = "vendor";
            JsonNode? node2 = JsonValue.Create(gxw3Fb.Value.Vendor);
            jsonObject3[key2] = node2;
            JsonObject jsonObject4 = jsonObject;
            string key3 = "plcSeries";
            JsonNode? node3 = JsonValue.Create(gxw3Fb.Value.PlcSeries);
            jsonObject4[key3] = node3;
            JsonObject jsonObject5 = jsonObject;
            string key4 = "programName";
            JsonNode? node4 = JsonValue.Create(gxw3Fb.Value.ProgramName);
            jsonObject5[key4] = node4;
            JsonObject jsonObject6 = jsonObject;
            string key5 = "scanPeriodMs";
            JsonNode? node5 = JsonValue.Create(gxw3Fb.Value.ScanPeriodMs);
            jsonObject6[key5] = node5;
            JsonObject jsonObject7 = jsonObject;
            string key6 = "taskScheduleKind";
            JsonNode? node6 = JsonValue.Create(gxw3Fb.Value.TaskScheduleKind);
            jsonObject7[key6] = node6;
            JsonObject jsonObject8 = jsonObject;
            string key7 = "taskCycleMs";
            JsonNode? node7 = JsonValue.Create(gxw3Fb.Value.TaskCycleMs);
            jsonObject8[key7] = node7;
            JsonObject jsonObject9 = jsonObject;
            string key8 = "vendorIdeImport";
            // These status fields are set to "NOT_RUN" here too, independent of the bundle.
            JsonNode? node8 = JsonValue.Create("NOT_RUN");
            jsonObject9[key8] = node8;
            JsonObject jsonObject10 = jsonObject;
            string key9 = "actualTimeMismatch";
            JsonNode? node9 = JsonValue.Create("NOT_RUN");
            jsonObject10[key9] = node9;
            JsonObject jsonObject11 = jsonObject;
            string key10 = "userFbCount";
            JsonNode? node10 = JsonValue.Create(gxw3Fb.Value.UserFbCount);
            jsonObject11[key10] = node10;
            JsonArray jsonArray = new JsonArray();
            // Uses the same list walk as the other builders: each non-terminator cell adds one
            // name in list order.
            for (FSharpList<string> fSharpList = gxw3Fb.Value.UserFbNames; !((object)fSharpList.TailOrNull == null); fSharpList = fSharpList.TailOrNull)
            {
                string headOrDefault = fSharpList.HeadOrDefault;
                JsonArray namesArray = jsonArray;
                string value = headOrDefault;
                JsonNode? node11 = JsonValue.Create(value);
                namesArray.Add(node11);
            }
            JsonArray jsonArray2 = jsonArray;
            jsonObject["userFbNames"] = jsonArray2;
            JsonObject jsonObject12 = jsonObject;
            string key11 = "userFbBodyRungCount";
            JsonNode? node12 = JsonValue.Create(gxw3Fb.Value.UserFbBodyRungCount);
            jsonObject12[key11] = node12;
            JsonObject jsonObject13 = jsonObject;
            string key12 = "flatRungCount";
            JsonNode? node13 = JsonValue.Create(gxw3Fb.Value.FlatRungCount);
            jsonObject13[key12] = node13;
            JsonObject jsonObject14 = jsonObject;
            string key13 = "minimizedRungCount";
            JsonNode? node14 = JsonValue.Create(gxw3Fb.Value.MinimizedRungCount);
            jsonObject14[key13] = node14;
            JsonObject jsonObject15 = jsonObject;
            // Only the GXW3 summary carries mainLdRungCount, in the same slot where the TIA
            // summary puts mainCompileUnitCount. Code that reads all three summaries alike must
            // allow for either key, or neither for XGI.
            string key14 = "mainLdRungCount";
            JsonNode? node15 = JsonValue.Create(gxw3Fb.Value.MainLdRungCount);
            jsonObject15[key14] = node15;
            JsonObject jsonObject16 = jsonObject;
            string key15 = "rungReductionPct";
            JsonNode? node16 = JsonValue.Create(gxw3Fb.Value.RungReductionPct);
            jsonObject16[key15] = node16;
            JsonObject jsonObject17 = jsonObject;
            string key16 = "directPhysicalOutputWriteTags";
            JsonNode? node17 = JsonValue.Create(gxw3Fb.Value.DirectPhysicalOutputWriteTags);
            jsonObject17[key16] = node17;
            JsonObject jsonObject18 = jsonObject;
            string key17 = "sha256";
            JsonNode? node18 = JsonValue.Create(gxw3Fb.Value.Sha256);
            jsonObject18[key17] = node18;
            JsonObject jsonObject19 = jsonObject;
            string key18 = "previewUrl";
            // For example, "ab12" gives "/api/artifact/preview/ab12/mitsubishi_gxw3_userfb.xml".
            // The hash is inserted as it is, as in the other builders.
            string text = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("/api/artifact/preview/%s/mitsubishi_gxw3_userfb.xml")).Invoke(srcShaHex);
            JsonNode? node19 = JsonValue.Create(text);
            jsonObject19[key18] = node19;
            JsonNode? node20 = jsonObject;
            // Setting this key replaces any earlier "gxw3UserFbSummary" and does not touch the XGI
            // or TIA entries.
            resultObj["gxw3UserFbSummary"] = node20;
        }
    }
}
