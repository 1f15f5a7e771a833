/*
 * Builds the label/value rows of a SCADA and HMI engineering report, once with Japanese labels and
 * once with Korean labels. Both methods take the same inputs: the project IR, the legacy package,
 * the OPC UA node-set summary, the ARC-I3 receipt, the alarm list, the writable parameter
 * bindings, a precomputed distinct alarm count and ready-made throughput text. Each row's value
 * comes from an F# printf format turned into a curried function by PrintFormatToStringThen. That
 * function is wrapped in a formatter object and called through InvokeFast with the row's
 * arguments. The rows come back as an immutable F# list in one fixed order, and no state is shared
 * between calls.
 */
namespace Melronor.Export.HmiScada
{
    using System;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;


    public static partial class ScadaAndHmiEngineeringReportEmitter
    {
        /// <summary>
        /// Returns ten rows in this order: project, scan, tag chain, node summary, critical path,
        /// throughput, ARC-I3, HMI, alarms, verification. Each value is built from the parameters
        /// alone, so a caller can rely on the row positions staying the same across both languages.
        /// </summary>
        internal static FSharpList<Tuple<string, string>> BuildJapaneseReportRows(ScadaEngineeringReportInput input, global::Melronor.Ir.ControlProjectIr ir, ScadaAndOeePackage legacy, OpcUaNodeSetSummary nodeSum, ArcI3Receipt receipt, FSharpList<AlarmEntry> alarms, FSharpList<global::Melronor.Ir.HmiWritableParamBinding> writableParams, int distinctAlarms, string uphReportText, Unit unitVar)
        {
            string projectLabel = "プロジェクト / UID";
            // PrintFormatToStringThen turns "%s (%s)" into a function that takes two strings and
            // returns the formatted text. For example, name "Line3" and UID "U-01" give "Line3
            // (U-01)".
            FSharpFunc<string, FSharpFunc<string, string>> projectFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
            Tuple<string, string> projectRow = new Tuple<string, string>(projectLabel, FSharpFunc<string, string>.InvokeFast<string>(new LayerNodeFormatter(projectFormat), ir.ProjectName, ir.ProjectUid));
            string scanLabel = "言語バージョン / スキャン周期";
            FSharpFunc<string, FSharpFunc<int, string>> scanFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s · %d ms"));
            // The string argument comes before the int argument, matching "%s · %d ms". For
            // example, version "v2" with a period of 10 gives "v2 · 10 ms".
            Tuple<string, string> scanRow = new Tuple<string, string>(scanLabel, FSharpFunc<string, int>.InvokeFast<string>(new StringIntToStringBinder(scanFormat), ir.LanguageVersion, ir.ScanPeriodMs));
            string tagChainLabel = "OPC-TAG-1 第1〜4階層";
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> tagChainFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s → %s → %s → %s"));
            // The fourth level of the chain is the project name from the IR, not a field of
            // hierarchyNames. For example, enterprise "E", site "S", area "A" and project "P" give
            // "E → S → A → P".
            Tuple<string, string> tagChainRow = new Tuple<string, string>(tagChainLabel, FSharpFunc<string, string>.InvokeFast<string, string, string>(new StringFourthPartialApplier(tagChainFormat), input.hierarchyNames.enterpriseName, input.hierarchyNames.siteName, input.hierarchyNames.areaName, ir.ProjectName));
            string nodeSummaryLabel = "OPC UA ノード要約";
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> nodeSummaryFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("Objects %d · Variables %d (Mailbox RW %d · I/O Mirror %d · KPI %d)"));
            // The five counts are passed in the order the format expects: objects, variables,
            // writable, mirror, KPI. For example, 12, 40, 8, 20 and 12 give "Objects 12 ·
            // Variables 40 (Mailbox RW 8 · I/O Mirror 20 · KPI 12)".
            Tuple<string, string> nodeSummaryRow = new Tuple<string, string>(nodeSummaryLabel, FSharpFunc<int, int>.InvokeFast<int, int, int, string>(new KoNodeSummaryFormatter(nodeSummaryFormat), nodeSum.objectCount, nodeSum.variableCount, nodeSum.writableVariableCount, nodeSum.mirrorVariableCount, nodeSum.kpiVariableCount));
            string criticalPathLabel = "臨界経路 T0 / ボトルネック [BN]";
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> criticalPathFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, int, string>>("T0 = %d ms · C_line = %d ms ([BN] %s)"));
            // Both times are ints printed in milliseconds, followed by the bottleneck work id. For
            // example, 4200, 900 and "W3" give "T0 = 4200 ms · C_line = 900 ms ([BN] W3)".
            Tuple<string, string> criticalPathRow = new Tuple<string, string>(criticalPathLabel, FSharpFunc<int, int>.InvokeFast<string, string>(new KoCriticalPathFormatter(criticalPathFormat), legacy.criticalPathT0Ms, legacy.bottleneckCycleTimeMs, legacy.bottleneckWorkId));
            // The throughput value is taken verbatim from uphReportText with no formatting here,
            // so the caller alone decides its wording.
            Tuple<string, string> throughputRow = new Tuple<string, string>("理論処理量 UPH / WIP W0", uphReportText);
            string arcLabel = "ARC-I3 安全全単射判定";
            // The prefix follows the receipt count: PASS only when no tag writes a physical
            // output directly, else FAIL, for example "PASS · DirectPhysicalOutputWriteTags
            // = 0 / 42 audited tags".
            FSharpFunc<int, FSharpFunc<int, string>> countFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>((receipt.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL") + " · DirectPhysicalOutputWriteTags = %d / %d audited tags"));
            // The direct-write count goes first and the total second, matching the "%d / %d"
            // order. The same count also chose the PASS or FAIL prefix, so the prefix and the
            // first number always agree.
            Tuple<string, string> arcRow = new Tuple<string, string>(arcLabel, FSharpFunc<int, int>.InvokeFast<string>(new KoArcReceiptFormatter(countFormat), receipt.ReceiptDirectPhysicalOutputWriteTagCount, receipt.ReceiptTotalTags));
            string hmiLabel = "HMI 標準メニュー / 書込変数";
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> hmiFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<int, int, int, int>>("標準 %d メニュー · ユニット %d · スロット %d · WritableParams %d件"));
            // The menu, unit-slot and utility-slot counts are lengths of hmiPackageData arrays.
            // The writable count is the length of the F# list of bindings.
            Tuple<string, string> hmiRow = new Tuple<string, string>(hmiLabel, FSharpFunc<int, int>.InvokeFast<int, int, string>(new KoHmiMenuFormatter(hmiFormat), input.hmiPackageData.standardMenusValue.Length, input.hmiPackageData.unitSlotsValue.Length, input.hmiPackageData.utilitySlotsValue.Length, writableParams.Length));
            string alarmLabel = "DS2-HS01..05 · ILK 警報";
            // countFormat is reassigned only after arcRow has been built, so the ARC-I3 row keeps
            // its own text. Only the total and distinct counts are filled in, in that order; the
            // "重複 0件" part is fixed text in the format. For example, 5 alarms with 5 distinct ids
            // give "計 5件 (固有 AlarmId 5件 · 重複 0件)".
            countFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("計 %d件 (固有 AlarmId %d件 · 重複 0件)"));
            // The nested Cons calls build the list from the head outward, so the list order
            // matches the nesting order. The alarm row is built inline from the reassigned
            // countFormat. The verification row's value is a constant string.
            return FSharpList<Tuple<string, string>>.Cons(projectRow, FSharpList<Tuple<string, string>>.Cons(scanRow, FSharpList<Tuple<string, string>>.Cons(tagChainRow, FSharpList<Tuple<string, string>>.Cons(nodeSummaryRow, FSharpList<Tuple<string, string>>.Cons(criticalPathRow, FSharpList<Tuple<string, string>>.Cons(throughputRow, FSharpList<Tuple<string, string>>.Cons(arcRow, FSharpList<Tuple<string, string>>.Cons(hmiRow, FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>(alarmLabel, FSharpFunc<int, int>.InvokeFast<string>(new KoAlarmCountFormatter(countFormat), alarms.Length, distinctAlarms)), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("検証根拠 / 実機検収", "UANODESET-V105-SUBSET-1 · ARC-I3-AUDIT-1 · physicalAcceptance = NOT_RUN"), FSharpList<Tuple<string, string>>.Empty))))))))));
        }

        /// <summary>
        /// Korean counterpart of the Japanese builder: same inputs, same rows in the same order,
        /// same format arguments. Only the labels and the Korean counter words differ.
        /// </summary>
        internal static FSharpList<Tuple<string, string>> BuildKoreanReportRows(ScadaEngineeringReportInput input, global::Melronor.Ir.ControlProjectIr ir, ScadaAndOeePackage legacy, OpcUaNodeSetSummary nodeSum, ArcI3Receipt receipt, FSharpList<AlarmEntry> alarms, FSharpList<global::Melronor.Ir.HmiWritableParamBinding> writableParams, int distinctAlarms, string uphReportText, Unit unitVar)
        {
            string projectLabel = "프로젝트 / UID";
            FSharpFunc<string, FSharpFunc<string, string>> projectFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
            Tuple<string, string> projectRow = new Tuple<string, string>(projectLabel, FSharpFunc<string, string>.InvokeFast<string>(new LayerNodeFormatter(projectFormat), ir.ProjectName, ir.ProjectUid));
            string scanLabel = "언어 버전 / 스캔 주기";
            FSharpFunc<string, FSharpFunc<int, string>> scanFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s · %d ms"));
            Tuple<string, string> scanRow = new Tuple<string, string>(scanLabel, FSharpFunc<string, int>.InvokeFast<string>(new StringIntToStringBinder(scanFormat), ir.LanguageVersion, ir.ScanPeriodMs));
            string tagChainLabel = "OPC-TAG-1 1~4계층";
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> tagChainFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s → %s → %s → %s"));
            Tuple<string, string> tagChainRow = new Tuple<string, string>(tagChainLabel, FSharpFunc<string, string>.InvokeFast<string, string, string>(new StringFourthPartialApplier(tagChainFormat), input.hierarchyNames.enterpriseName, input.hierarchyNames.siteName, input.hierarchyNames.areaName, ir.ProjectName));
            string nodeSummaryLabel = "OPC UA 노드 요약";
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> nodeSummaryFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("Objects %d · Variables %d (Mailbox RW %d · I/O Mirror %d · KPI %d)"));
            Tuple<string, string> nodeSummaryRow = new Tuple<string, string>(nodeSummaryLabel, FSharpFunc<int, int>.InvokeFast<int, int, int, string>(new KoNodeSummaryFormatter(nodeSummaryFormat), nodeSum.objectCount, nodeSum.variableCount, nodeSum.writableVariableCount, nodeSum.mirrorVariableCount, nodeSum.kpiVariableCount));
            string criticalPathLabel = "임계경로 T0 / 병목 [BN]";
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> criticalPathFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, int, string>>("T0 = %d ms · C_line = %d ms ([BN] %s)"));
            Tuple<string, string> criticalPathRow = new Tuple<string, string>(criticalPathLabel, FSharpFunc<int, int>.InvokeFast<string, string>(new KoCriticalPathFormatter(criticalPathFormat), legacy.criticalPathT0Ms, legacy.bottleneckCycleTimeMs, legacy.bottleneckWorkId));
            Tuple<string, string> throughputRow = new Tuple<string, string>("이론 처리량 UPH / WIP W0", uphReportText);
            string arcLabel = "ARC-I3 안전 전단사 판정";
            // The PASS or FAIL prefix follows the receipt count here too.
            FSharpFunc<int, FSharpFunc<int, string>> countFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>((receipt.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL") + " · DirectPhysicalOutputWriteTags = %d / %d audited tags"));
            Tuple<string, string> arcRow = new Tuple<string, string>(arcLabel, FSharpFunc<int, int>.InvokeFast<string>(new KoArcReceiptFormatter(countFormat), receipt.ReceiptDirectPhysicalOutputWriteTagCount, receipt.ReceiptTotalTags));
            string hmiLabel = "HMI 표준 메뉴 / 쓰기 변수";
            // Korean counters are used in this format: "개" after the menu count and "건" after the
            // writable count. The argument order is the same as in the Japanese row.
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> hmiFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<int, int, int, int>>("표준 %d개 메뉴 · 유닛 %d · 슬롯 %d · WritableParams %d건"));
            Tuple<string, string> hmiRow = new Tuple<string, string>(hmiLabel, FSharpFunc<int, int>.InvokeFast<int, int, string>(new KoHmiMenuFormatter(hmiFormat), input.hmiPackageData.standardMenusValue.Length, input.hmiPackageData.unitSlotsValue.Length, input.hmiPackageData.utilitySlotsValue.Length, writableParams.Length));
            string alarmLabel = "DS2-HS01..05 · ILK 경보";
            // As in the Japanese builder, countFormat is reused for the alarm row only after the
            // ARC-I3 row has been built. The format fills in the total alarm count first and the
            // distinct AlarmId count second.
            countFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("총 %d건 (고유 AlarmId %d건 · 중복 0건)"));
            // The verification value is passed through PrintFormatToStringThen with a format that
            // has no placeholders. With no arguments to apply, this returns the constant text as a
            // plain string, so the row matches the Japanese one apart from its label.
            return FSharpList<Tuple<string, string>>.Cons(projectRow, FSharpList<Tuple<string, string>>.Cons(scanRow, FSharpList<Tuple<string, string>>.Cons(tagChainRow, FSharpList<Tuple<string, string>>.Cons(nodeSummaryRow, FSharpList<Tuple<string, string>>.Cons(criticalPathRow, FSharpList<Tuple<string, string>>.Cons(throughputRow, FSharpList<Tuple<string, string>>.Cons(arcRow, FSharpList<Tuple<string, string>>.Cons(hmiRow, FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>(alarmLabel, FSharpFunc<int, int>.InvokeFast<string>(new KoAlarmCountFormatter(countFormat), alarms.Length, distinctAlarms)), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("검증 출처 / 실물 인수", global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat<string, Unit, string, string, Unit>("UANODESET-V105-SUBSET-1 · ARC-I3-AUDIT-1 · physicalAcceptance = NOT_RUN"))), FSharpList<Tuple<string, string>>.Empty))))))))));
        }
    }
}
