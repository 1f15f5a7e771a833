/*
 * Turns a vendor program's HMI tag list and its alarm entries into import files for FactoryTalk
 * View, Omron Sysmac NA HMI and CODESYS WebVisu. Each set builder maps hmiTags(program) to tag
 * rows and resolves alarm sources through alarmSources with a vendor-specific name resolver. It
 * then writes a tag CSV and an alarm file under a per-vendor folder in hmi/vendors/ and returns
 * them, with tag and alarm counts, in a VendorHmiTagSet. Every writer walks the F# list head to
 * tail, so row and alarm order follow hmiTags and alarmSources, and alarm ids are numbered from 1
 * in that order.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Abstractions = Melronor.Export.Abstractions;
using Melronor.Export.Abstractions;

namespace Melronor.Export.HmiScada;

public static partial class VendorHmiTagExporters
{
    /// <summary>
    /// Builds the FactoryTalk View set: a tag CSV from factoryTalkHmiTagsCsv and an alarm-setup XML
    /// whose Trigger and Message elements are linked by matching T-ids.
    /// </summary>
    internal static VendorHmiTagSet rockwellFtView(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Codegen.VendorUserFbProgram program, global::Microsoft.FSharp.Collections.FSharpList<AlarmEntry> entries)
    {
        string dir = string.Concat("hmi/vendors/", "rockwell-ftview", "/");
        // Passed to alarmSources so each alarm's address and symbol are named the way the PLC side
        // names them.
        FSharpFunc<global::Melronor.Codegen.VendorGlobalSym, string> aliasFor = HmiTagNameMapper.PlcNameFormatterInstance;
        global::Microsoft.FSharp.Collections.FSharpList<HmiTagRow> tagRows = ListModule.Map<global::Melronor.Codegen.VendorGlobalSym, HmiTagRow>(HmiTagRowMapper2.RockwellTagRowBuilderInstance, hmiTags(program));
        global::Microsoft.FSharp.Collections.FSharpList<AlarmSource> alarms = alarmSources(program, ir, entries, aliasFor);
        global::System.Text.StringBuilder alarmXml = new global::System.Text.StringBuilder();
        alarmXml = alarmXml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FTAlarmSetup schema=\"melronor-ftview-alarm-setup/1\" application=\"MELRONOR\" plcShortcut=\"MELRONOR_PLC\">\n  <Triggers>\n");
        // The counter gives the 1-based trigger number; it must follow list order so the Messages
        // pass can reproduce the same ids.
        int i = 0;
        FSharpList<AlarmSource> alarms2 = alarms;
        FSharpList<AlarmSource> tailOrNull = alarms2.TailOrNull;
        // An F# list node with a null tail is the empty list, so the loop visits every element and
        // stops on the terminal node; an empty alarm list leaves Triggers empty.
        while (tailOrNull != null)
        {
            AlarmSource item = alarms2.HeadOrDefault;
            int num = i;
            // %03d pads to at least three digits: the first alarm (i = 0) gives T001 and the 42nd
            // gives T042, while a thousandth would print T1000. The address is wrapped in braces
            // as a tag expression, and the group becomes the label.
            alarmXml = alarmXml.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, string, string>>("    <Trigger id=\"T%03d\" type=\"Bit\" expression=\"{%s}\" ackTag=\"\" label=\"%s\"/>\n")).Invoke(num + 1).Invoke(Melronor.Codegen.VendorUserFbIr.xmlEscape(item.address)).Invoke(Melronor.Codegen.VendorUserFbIr.xmlEscape(item.group)));
            i++;
            alarms2 = tailOrNull;
            tailOrNull = alarms2.TailOrNull;
        }
        alarmXml = alarmXml.Append("  </Triggers>\n  <Messages>\n");
        // The counter is reset so that the second walk over the same list gives each Message the
        // same T-id as its Trigger; a mismatch would break the trigger link in the XML.
        i = 0;
        FSharpList<AlarmSource> alarms3 = alarms;
        FSharpList<AlarmSource> tailOrNull2 = alarms3.TailOrNull;
        while (tailOrNull2 != null)
        {
            AlarmSource item2 = alarms3.HeadOrDefault;
            int num2 = i;
            // Every message is written with value 1 and severity 2, with Korean and English text
            // and recovery instructions, each XML-escaped.
            alarmXml = alarmXml.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<int, string, string, string, string>>("    <Message trigger=\"T%03d\" value=\"1\" severity=\"2\">\n      <Text lang=\"ko-KR\">%s</Text>\n      <Text lang=\"en-US\">%s</Text>\n      <Instruction lang=\"ko-KR\">%s</Instruction>\n      <Instruction lang=\"en-US\">%s</Instruction>\n    </Message>\n")).Invoke(num2 + 1).Invoke(Melronor.Codegen.VendorUserFbIr.xmlEscape(item2.messageKo)).Invoke(Melronor.Codegen.VendorUserFbIr.xmlEscape(item2.messageEn)).Invoke(Melronor.Codegen.VendorUserFbIr.xmlEscape(item2.recoveryGuideKo)).Invoke(Melronor.Codegen.VendorUserFbIr.xmlEscape(item2.recoveryGuideEn)));
            i++;
            alarms3 = tailOrNull2;
            tailOrNull2 = alarms3.TailOrNull;
        }
        alarmXml = alarmXml.Append("  </Messages>\n</FTAlarmSetup>\n");
        // The CSV is emitted first and the XML second; both are marked with the notRun provenance.
        global::Microsoft.FSharp.Collections.FSharpList<Abstractions.GeneratedFile> files = FSharpList<Abstractions.GeneratedFile>.Cons(Abstractions.GeneratedFiles.ofText(dir + "rockwell_ftview_hmi_tags.csv", "text/csv;charset=utf-8", Abstractions.ExportProvenance.notRun, factoryTalkHmiTagsCsv(program)), FSharpList<Abstractions.GeneratedFile>.Cons(xmlFile(dir + "rockwell_ftview_alarms.xml", alarmXml.ToString()), FSharpList<Abstractions.GeneratedFile>.Empty));
        // The tag count is the number of mapped rows, and the alarm count is the number of
        // resolved alarm sources.
        return new VendorHmiTagSet("rockwell-ftview", "Rockwell Automation", "FactoryTalk View ME/SE", files, tagRows, tagRows.Length, alarms.Length);
    }

    /// <summary>
    /// Matching is case-insensitive because the input is upper-cased first: "string" becomes
    /// STRING[32]. Any type not listed is returned upper-cased rather than unchanged.
    /// </summary>
    internal static string sysmacDataType(string dt) => dt.ToUpperInvariant() switch
    {
        "BOOL" => "BOOL",
        "DINT" => "DINT",
        "REAL" => "REAL",
        "STRING" => "STRING[32]",
        var u => u,
    };

    /// <summary>
    /// Each tag gets an HMI variable named NA_ plus its controller name, so "Speed" becomes
    /// NA_Speed on controller tag Speed. Every row names the fixed device NJ501_PLC.
    /// </summary>
    public static string omronNaHmiTagsCsv(global::Melronor.Codegen.VendorUserFbProgram program)
    {
        global::System.Text.StringBuilder b = new global::System.Text.StringBuilder();
        b = b.Append("HmiVariableName,PlcDeviceName,ControllerTagName,DataType,AccessMode,Category,Comment\n");
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorGlobalSym> xs = hmiTags(program);
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorGlobalSym> tailOrNull = xs.TailOrNull;
        while (tailOrNull != null)
        {
            global::Melronor.Codegen.VendorGlobalSym s = xs.HeadOrDefault;
            string var = string.Concat("NA_", s.Name);
            // The comparison is exact and case-sensitive, so only "RW" gives ReadWrite and any
            // other value, including "rw" or null, gives ReadOnly. Because the result is one of
            // two literals, it is written without CSV escaping.
            string access = string.Equals(s.HmiAccess, "RW") ? "ReadWrite" : "ReadOnly";
            b = b.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("%s,NJ501_PLC,%s,%s,%s,%s,%s\n")).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(var)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(s.Name)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(sysmacDataType(s.DataType))).Invoke(access).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(s.HmiCategory))
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(s.Comment)));
            xs = tailOrNull;
            tailOrNull = xs.TailOrNull;
        }
        return b.ToString();
    }

    /// <summary>
    /// Builds the Omron NA set: the tag CSV and a troubleshooter alarm CSV whose HmiVariableName
    /// column uses the same NA_ prefix as the tag CSV.
    /// </summary>
    internal static VendorHmiTagSet omronNa(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Codegen.VendorUserFbProgram program, global::Microsoft.FSharp.Collections.FSharpList<AlarmEntry> entries)
    {
        string dir = string.Concat("hmi/vendors/", "omron-na", "/");
        global::Microsoft.FSharp.Collections.FSharpList<HmiTagRow> tagRows = ListModule.Map<global::Melronor.Codegen.VendorGlobalSym, HmiTagRow>(OmronHmiTagRowMapper.Instance, hmiTags(program));
        // OmronAlarmSourceResolver supplies the alarm symbols, which appear raw in
        // ControllerTagName and NA_-prefixed in HmiVariableName.
        global::Microsoft.FSharp.Collections.FSharpList<AlarmSource> alarms = alarmSources(program, ir, entries, OmronAlarmSourceResolver.Instance);
        global::System.Text.StringBuilder alarms2 = new global::System.Text.StringBuilder();
        alarms2 = alarms2.Append("AlarmId,ControllerTagName,HmiVariableName,Group,Level,Message_KO,Message_EN,RecoveryGuide\n");
        int i = 0;
        FSharpList<AlarmSource> alarms3 = alarms;
        FSharpList<AlarmSource> tailOrNull = alarms3.TailOrNull;
        while (tailOrNull != null)
        {
            AlarmSource a = alarms3.HeadOrDefault;
            int num = i;
            // The id is formatted separately as ALM_%03d, so the first alarm is ALM_001. Level is
            // always UserFault, and the single RecoveryGuide column receives the Korean recovery
            // guide.
            alarms2 = alarms2.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string>>>("%s,%s,%s,%s,%s,%s,%s,%s\n")).Invoke(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ALM_%03d")).Invoke(num + 1)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(a.symbol)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape("NA_" + a.symbol)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(a.group)).Invoke("UserFault")
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(a.messageKo))
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(a.messageEn))
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(a.recoveryGuideKo)));
            i++;
            alarms3 = tailOrNull;
            tailOrNull = alarms3.TailOrNull;
        }
        // The tag CSV comes before the alarm CSV, and both are marked with the notRun provenance.
        global::Microsoft.FSharp.Collections.FSharpList<Abstractions.GeneratedFile> files = FSharpList<Abstractions.GeneratedFile>.Cons(Abstractions.GeneratedFiles.ofText(dir + "omron_na_hmi_tags.csv", "text/csv;charset=utf-8", Abstractions.ExportProvenance.notRun, omronNaHmiTagsCsv(program)), FSharpList<Abstractions.GeneratedFile>.Cons(Abstractions.GeneratedFiles.ofText(dir + "omron_na_troubleshooter_alarms.csv", "text/csv;charset=utf-8", Abstractions.ExportProvenance.notRun, alarms2.ToString()), FSharpList<Abstractions.GeneratedFile>.Empty));
        return new VendorHmiTagSet("omron-na", "Omron", "Sysmac Studio NA HMI", files, tagRows, tagRows.Length, alarms.Length);
    }

    /// <summary>
    /// Works like sysmacDataType except that strings use the IEC parenthesised length, giving
    /// STRING(32).
    /// </summary>
    internal static string codesysDataType(string dt) => dt.ToUpperInvariant() switch
    {
        "BOOL" => "BOOL",
        "DINT" => "DINT",
        "REAL" => "REAL",
        "STRING" => "STRING(32)",
        var u => u,
    };

    /// <summary>
    /// Writes one CODESYS WebVisu row per HMI tag. Every tag is placed under the GVL_MELRONOR list
    /// in the Application.
    /// </summary>
    public static string codesysWebVisuTagsCsv(global::Melronor.Codegen.VendorUserFbProgram program)
    {
        global::System.Text.StringBuilder b = new global::System.Text.StringBuilder();
        b = b.Append("WebVisuTagName,ApplicationPath,OpcUaNodeId,DataType,AccessRight,IecAddress,Category,Comment\n");
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorGlobalSym> xs = hmiTags(program);
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorGlobalSym> tailOrNull = xs.TailOrNull;
        while (tailOrNull != null)
        {
            global::Melronor.Codegen.VendorGlobalSym sym = xs.HeadOrDefault;
            // CODESYS uses Read rather than ReadOnly for anything other than an exact "RW".
            string access = string.Equals(sym.HmiAccess, "RW") ? "ReadWrite" : "Read";
            string webName = string.Concat("VISU_", sym.Name);
            string appPath = string.Concat("Application.GVL_MELRONOR.", sym.Name);
            // The OPC UA node id is the fixed namespace-and-runtime prefix followed by the
            // application path, so a symbol named Speed gives "ns=4;s=|var|CODESYS Control Win
            // V3.Application.GVL_MELRONOR.Speed".
            string nodeId = string.Concat("ns=4;s=|var|CODESYS Control Win V3.", appPath);
            // A direct IEC address is produced only for a BOOL mailbox slot in the PHYS_IN_VALID
            // category; every other tag gets an empty IecAddress cell.
            string iecAddress;
            global::Melronor.Codegen.VendorAddressBinding binding = sym.Binding;
            if (binding is global::Melronor.Codegen.VendorAddressBinding.HmiMailboxSlot)
            {
                if (string.Equals(((global::Melronor.Codegen.VendorAddressBinding.HmiMailboxSlot)binding).dataType, "BOOL"))
                {
                    if (string.Equals(sym.HmiCategory, "PHYS_IN_VALID"))
                    {
                        int idx = ((global::Melronor.Codegen.VendorAddressBinding.HmiMailboxSlot)binding).hmiIdx;
                        // %% prints a literal percent sign. A negative index is clamped to 0
                        // before the byte and bit are split out of it. For example, index 13 gives
                        // byte 200 + 13 / 8 = 201 and bit 13 % 8 = 5, so the address is %MX201.5,
                        // and index 0 gives %MX200.0.
                        iecAddress = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%%MX%d.%d")).Invoke(200 + ((idx > 0 ? idx : 0) / 8)).Invoke((idx > 0 ? idx : 0) % 8);
                    }
                    else
                    {
                        iecAddress = "";
                    }
                }
                else
                {
                    iecAddress = "";
                }
            }
            else
            {
                iecAddress = "";
            }
            // The access field is written unescaped because it is one of two literals. Every other
            // field passes through csvEscape, including the node id, which contains semicolons and
            // pipes.
            b = b.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string>>>("%s,%s,%s,%s,%s,%s,%s,%s\n")).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(webName)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(appPath)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(nodeId)).Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(codesysDataType(sym.DataType)))
                .Invoke(access)
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(iecAddress))
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(sym.HmiCategory))
                .Invoke(Melronor.Codegen.VendorUserFbIr.csvEscape(sym.Comment)));
            xs = tailOrNull;
            tailOrNull = xs.TailOrNull;
        }
        return b.ToString();
    }
}
