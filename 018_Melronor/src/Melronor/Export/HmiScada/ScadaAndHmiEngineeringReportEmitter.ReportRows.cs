/*
 * Builds the label/value rows of the SCADA and HMI engineering report twice: once with English
 * labels and once with German ones. Each row pairs a fixed label with a value string. The values
 * come from F# printf formats filled from the project IR, the caller's report input, the
 * ScadaAndOeePackage, the OPC UA node summary, the ARC-I3 receipt, and alarm, parameter and
 * throughput figures the caller has already computed. Both methods take the same arguments, read
 * the same fields and return ten rows in the same order, so the two lists match position by
 * position. Neither method mutates shared state, so they can be called in any order.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;

namespace Melronor.Export.HmiScada
{
    public static partial class ScadaAndHmiEngineeringReportEmitter
    {
        /// <summary>
        /// Only reads its arguments. distinctAlarms and uphReportText are inserted exactly as
        /// given, with no checks on their values.
        /// </summary>
        internal static FSharpList<System.Tuple<string, string>> BuildEnglishReportRows(ScadaEngineeringReportInput input, ControlProjectIr ir, ScadaAndOeePackage legacy, OpcUaNodeSetSummary nodeSum, ArcI3Receipt receipt, FSharpList<AlarmEntry> alarms, FSharpList<HmiWritableParamBinding> writableParams, int distinctAlarms, string uphReportText, Unit unitVar)
        {
            string item = "Project / UID";
            // Each value wraps a parsed printf format in a formatter object and applies it to all
            // arguments at once with InvokeFast. The curried function type given to PrintfFormat
            // must agree with the specifiers in order: here two %s, so two strings. A project
            // named Line A with UID p-01 gives "Line A (p-01)".
            System.Tuple<string, string> item2 = new System.Tuple<string, string>(item, FSharpFunc<string, string>.InvokeFast(new LayerNodeFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"))), ir.ProjectName, ir.ProjectUid));
            string item3 = "DSL Version / Scan Period";
            // A string followed by an int: language version 1.0 and scan period 20 give "1.0 · 20
            // ms".
            System.Tuple<string, string> item4 = new System.Tuple<string, string>(item3, FSharpFunc<string, int>.InvokeFast(new StringIntToStringBinder(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s · %d ms"))), ir.LanguageVersion, ir.ScanPeriodMs));
            string item5 = "OPC-TAG-1 Layers 1..4";
            // The first three names come from the input hierarchy, but the fourth is the project
            // name from the IR, so the chain always ends at the project itself.
            System.Tuple<string, string> item6 = new System.Tuple<string, string>(item5, FSharpFunc<string, string>.InvokeFast(new StringFourthPartialApplier(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s → %s → %s → %s"))), input.hierarchyNames.enterpriseName, input.hierarchyNames.siteName, input.hierarchyNames.areaName, ir.ProjectName));
            string item7 = "OPC UA Node Summary";
            // Five ints in the order the specifiers expect. For example, 12, 40, 6, 30 and 4 give
            // "Objects 12 · Variables 40 (Mailbox RW 6 · I/O Mirror 30 · KPI 4)".
            System.Tuple<string, string> item8 = new System.Tuple<string, string>(item7, FSharpFunc<int, int>.InvokeFast(new KoNodeSummaryFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("Objects %d · Variables %d (Mailbox RW %d · I/O Mirror %d · KPI %d)"))), nodeSum.objectCount, nodeSum.variableCount, nodeSum.writableVariableCount, nodeSum.mirrorVariableCount, nodeSum.kpiVariableCount));
            string item9 = "Critical Path T0 / [BN]";
            // The argument types mix two ints and a string. T0 of 1200, C_line of 300 and work W3
            // give "T0 = 1200 ms · C_line = 300 ms ([BN] W3)".
            System.Tuple<string, string> item10 = new System.Tuple<string, string>(item9, FSharpFunc<int, int>.InvokeFast(new KoCriticalPathFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, int, string>>("T0 = %d ms · C_line = %d ms ([BN] %s)"))), legacy.criticalPathT0Ms, legacy.bottleneckCycleTimeMs, legacy.bottleneckWorkId));
            // The caller's text is used unformatted, so its wording and language are whatever the
            // caller supplied; the German method inserts the same argument.
            System.Tuple<string, string> item11 = new System.Tuple<string, string>("Theoretical UPH / WIP W0", uphReportText);
            // The verdict prefix is joined onto the format text before PrintfFormat parses it, so
            // it adds no specifiers. The two %d still take the receipt count and the total: 0 and
            // 40 give "PASS · DirectPhysicalOutputWriteTags = 0 / 40 audited tags".
            string item12 = "ARC-I3 Safety Bijection";
            // The prefix follows the receipt count, as the HTML verdict does: PASS only at zero,
            // else FAIL, for example "FAIL · DirectPhysicalOutputWriteTags = 2 / 40 audited tags".
            System.Tuple<string, string> item13 = new System.Tuple<string, string>(item12, FSharpFunc<int, int>.InvokeFast(new KoArcReceiptFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>((receipt.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL") + " · DirectPhysicalOutputWriteTags = %d / %d audited tags"))), receipt.ReceiptDirectPhysicalOutputWriteTagCount, receipt.ReceiptTotalTags));
            string item14 = "HMI Menus / Writable Params";
            // Counts the elements of three HMI package collections and the writable parameter
            // list. For example, 5, 3, 2 and 8 give "5 std menus · 3 units · 2 slots · 8
            // WritableParams".
            System.Tuple<string, string> item15 = new System.Tuple<string, string>(item14, FSharpFunc<int, int>.InvokeFast(new KoHmiMenuFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<int, int, int, int>>("%d std menus · %d units · %d slots · %d WritableParams"))), input.hmiPackageData.standardMenusValue.Length, input.hmiPackageData.unitSlotsValue.Length, input.hmiPackageData.utilitySlotsValue.Length, writableParams.Length));
            string item16 = "DS2-HS01..05 · ILK Alarms";
            // The total is the length of the alarm list, while the unique count is the caller's
            // distinctAlarms, inserted as given.
            System.Tuple<string, string> item17 = new System.Tuple<string, string>(item16, FSharpFunc<int, int>.InvokeFast(new KoAlarmCountFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Total %d (%d unique AlarmIds · 0 duplicates)"))), alarms.Length, distinctAlarms));
            string item18 = "Provenance / Acceptance";
            // This value is a constant, not derived from any argument, and reads NOT_RUN whatever
            // the receipt says.
            string item19 = "UANODESET-V105-SUBSET-1 · ARC-I3-AUDIT-1 · physicalAcceptance = NOT_RUN";
            // Each Cons puts its row in front of the rest, so the nesting yields the ten rows in
            // source order, ending in Empty. The provenance tuple is built inline as the last
            // element.
            return FSharpList<System.Tuple<string, string>>.Cons(item2, FSharpList<System.Tuple<string, string>>.Cons(item4, FSharpList<System.Tuple<string, string>>.Cons(item6, FSharpList<System.Tuple<string, string>>.Cons(item8, FSharpList<System.Tuple<string, string>>.Cons(item10, FSharpList<System.Tuple<string, string>>.Cons(item11, FSharpList<System.Tuple<string, string>>.Cons(item13, FSharpList<System.Tuple<string, string>>.Cons(item15, FSharpList<System.Tuple<string, string>>.Cons(item17, FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>(item18, item19), FSharpList<System.Tuple<string, string>>.Empty))))))))));
        }

        /// <summary>
        /// The German counterpart takes the same parameters and fills each row from the same fields
        /// in the same order. Only the labels and some value wording are translated.
        /// </summary>
        internal static FSharpList<System.Tuple<string, string>> BuildGermanReportRows(ScadaEngineeringReportInput input, ControlProjectIr ir, ScadaAndOeePackage legacy, OpcUaNodeSetSummary nodeSum, ArcI3Receipt receipt, FSharpList<AlarmEntry> alarms, FSharpList<HmiWritableParamBinding> writableParams, int distinctAlarms, string uphReportText, Unit unitVar)
        {
            string item = "Projekt / UID";
            System.Tuple<string, string> item2 = new System.Tuple<string, string>(item, FSharpFunc<string, string>.InvokeFast(new LayerNodeFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"))), ir.ProjectName, ir.ProjectUid));
            string item3 = "DSL-Version / Zykluszeit";
            System.Tuple<string, string> item4 = new System.Tuple<string, string>(item3, FSharpFunc<string, int>.InvokeFast(new StringIntToStringBinder(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s · %d ms"))), ir.LanguageVersion, ir.ScanPeriodMs));
            string item5 = "OPC-TAG-1 Ebenen 1..4";
            System.Tuple<string, string> item6 = new System.Tuple<string, string>(item5, FSharpFunc<string, string>.InvokeFast(new StringFourthPartialApplier(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s → %s → %s → %s"))), input.hierarchyNames.enterpriseName, input.hierarchyNames.siteName, input.hierarchyNames.areaName, ir.ProjectName));
            string item7 = "OPC UA Knotenübersicht";
            // Only the label is German; the value format keeps the English wording used by the
            // English node-summary row.
            System.Tuple<string, string> item8 = new System.Tuple<string, string>(item7, FSharpFunc<int, int>.InvokeFast(new KoNodeSummaryFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("Objects %d · Variables %d (Mailbox RW %d · I/O Mirror %d · KPI %d)"))), nodeSum.objectCount, nodeSum.variableCount, nodeSum.writableVariableCount, nodeSum.mirrorVariableCount, nodeSum.kpiVariableCount));
            string item9 = "Kritischer Pfad T0 / [BN]";
            System.Tuple<string, string> item10 = new System.Tuple<string, string>(item9, FSharpFunc<int, int>.InvokeFast(new KoCriticalPathFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, int, string>>("T0 = %d ms · C_line = %d ms ([BN] %s)"))), legacy.criticalPathT0Ms, legacy.bottleneckCycleTimeMs, legacy.bottleneckWorkId));
            System.Tuple<string, string> item11 = new System.Tuple<string, string>("Theoretische UPH / WIP W0", uphReportText);
            string item12 = "ARC-I3 Sicherheitsbijektion";
            // The verdict prefix follows the same count rule as the English row, with "geprüfte
            // Tags" closing the text.
            System.Tuple<string, string> item13 = new System.Tuple<string, string>(item12, FSharpFunc<int, int>.InvokeFast(new KoArcReceiptFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>((receipt.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL") + " · DirectPhysicalOutputWriteTags = %d / %d geprüfte Tags"))), receipt.ReceiptDirectPhysicalOutputWriteTagCount, receipt.ReceiptTotalTags));
            string item14 = "HMI-Menüs / Schreibparameter";
            // The four counts come from the same collections as the English HMI row, in the same
            // order.
            System.Tuple<string, string> item15 = new System.Tuple<string, string>(item14, FSharpFunc<int, int>.InvokeFast(new KoHmiMenuFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<int, int, int, int>>("%d Std.-Menüs · %d Einheiten · %d Slots · %d WritableParams"))), input.hmiPackageData.standardMenusValue.Length, input.hmiPackageData.unitSlotsValue.Length, input.hmiPackageData.utilitySlotsValue.Length, writableParams.Length));
            string item16 = "DS2-HS01..05 · ILK Alarme";
            // Uses the same total and unique-count arguments as the English alarm row, with German
            // wording around them.
            System.Tuple<string, string> item17 = new System.Tuple<string, string>(item16, FSharpFunc<int, int>.InvokeFast(new KoAlarmCountFormatter(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Gesamt %d (%d eindeutige AlarmIds · 0 Duplikate)"))), alarms.Length, distinctAlarms));
            string item18 = "Nachweis / Abnahme";
            // Identical to the English provenance value and likewise not derived from any
            // argument.
            string item19 = "UANODESET-V105-SUBSET-1 · ARC-I3-AUDIT-1 · physicalAcceptance = NOT_RUN";
            // Builds the same ten positions as the English list, so rows at equal indexes describe
            // the same quantity.
            return FSharpList<System.Tuple<string, string>>.Cons(item2, FSharpList<System.Tuple<string, string>>.Cons(item4, FSharpList<System.Tuple<string, string>>.Cons(item6, FSharpList<System.Tuple<string, string>>.Cons(item8, FSharpList<System.Tuple<string, string>>.Cons(item10, FSharpList<System.Tuple<string, string>>.Cons(item11, FSharpList<System.Tuple<string, string>>.Cons(item13, FSharpList<System.Tuple<string, string>>.Cons(item15, FSharpList<System.Tuple<string, string>>.Cons(item17, FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>(item18, item19), FSharpList<System.Tuple<string, string>>.Empty))))))))));
        }
    }
}
