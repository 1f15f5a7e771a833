/*
 * Generates HMI import files from a VendorUserFbProgram: a tag-table XML and a discrete-alarm XML
 * in siemensWinCc, tab-separated tag and alarm-comment CSVs in mitsubishiGot2000, and
 * comma-separated tag text in factoryTalkHmiTagsCsv. The two bundle builders each pick HMI globals
 * and write one record per global. They write one record per alarm source returned by
 * alarmSources. They wrap the text as GeneratedFile entries in a VendorHmiTagSet, together with
 * audit rows and tag and alarm counts. All loops walk an F# list by head and tail, and numbered
 * records start at 1.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Codegen.VendorUserFbIr;
namespace Melronor.Export.HmiScada;
public static partial class VendorHmiTagExporters
{
  /// <summary>
  /// Maps an IR data type to the DataTypeName in the tag XML. The check is exact and
  /// case-sensitive: "BOOL" gives Bool and "REAL" gives Real. Every other value, including "bool"
  /// or "STRING", falls back to DInt.
  /// </summary>
  internal static string tiaTypeName(string _arg1) =>
    string.Equals(_arg1, "BOOL", StringComparison.Ordinal) ? "Bool" : string.Equals(_arg1, "REAL", StringComparison.Ordinal) ? "Real" : "DInt";
  /// <summary>
  /// Only HMI-flagged globals without an explicit hardware address (HmiGlobalFilters) go into the
  /// tag table and the WinCC alarm list.
  /// </summary>
  public static FSharpList<VendorGlobalSym> winCcHmiGlobals(VendorUserFbProgram program) => ListModule.Filter(HmiGlobalFilters.SharedInstance, program.Globals);
  /// <summary>
  /// Writes one Hmi.Tag.Tag per global from winCcHmiGlobals inside a single tag table with ID 0.
  /// Tags get IDs 1..n in list order, so three globals yield 1, 2 and 3. Header and footer are
  /// written even when no global qualifies, leaving an empty ObjectList.
  /// </summary>
  public static string winCcHmiTagsXml(VendorUserFbProgram program)
  {
    var sb = new StringBuilder();
    sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    sb.Append("<Document>\n");
    sb.Append("  <Engineering version=\"V18\"/>\n");
    sb.Append("  <Hmi.Tag.TagTable ID=\"0\">\n");
    sb.Append("    <AttributeList>\n");
    sb.Append("      <Name>MELRONOR_WinCC_HMI_Tags</Name>\n");
    sb.Append("    </AttributeList>\n");
    sb.Append("    <ObjectList>\n");
    var globals = winCcHmiGlobals(program);
    var idx = 0;
    var __tailList = globals;
    var __tail = __tailList.TailOrNull;
    // TailOrNull is null only for the empty list, so the loop visits each element once while
    // __tailList still starts with it.
    while (__tail != null)
    {
      var g = __tailList.HeadOrDefault;
      var i = idx;
      // Only the exact string "RW" grants ReadWrite; "rw", "W", null or empty all produce
      // ReadOnly.
      var access = string.Equals(g.HmiAccess, "RW", StringComparison.Ordinal) ? "ReadWrite" : "ReadOnly";
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("      <Hmi.Tag.Tag ID=\"%d\" CompositionName=\"Tags\">\n")).Invoke(i + 1));
      sb.Append("        <AttributeList>\n");
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <AccessMode>%s</AccessMode>\n")).Invoke(access));
      // Acquisition cycle and connection name are the same fixed values for every tag.
      sb.Append("          <AcquisitionCycle>100 ms</AcquisitionCycle>\n");
      // Category, name and comment go through xmlEscape; the access mode and data type come from
      // fixed word sets and are written as is.
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Category>%s</Category>\n")).Invoke(xmlEscape(g.HmiCategory)));
      sb.Append("          <Connection>HMI_Connection_S7_1500</Connection>\n");
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <DataTypeName>%s</DataTypeName>\n")).Invoke(tiaTypeName(g.DataType)));
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Name>%s</Name>\n")).Invoke(xmlEscape(g.Name)));
      // The PlcTag path reuses the global's name inside DB_MELRONOR_HMI, so the HMI tag name and
      // the PLC member name must match.
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <PlcTag>DB_MELRONOR_HMI.%s</PlcTag>\n")).Invoke(xmlEscape(g.Name)));
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Comment>%s</Comment>\n")).Invoke(xmlEscape(g.Comment)));
      sb.Append("        </AttributeList>\n");
      sb.Append("      </Hmi.Tag.Tag>\n");
      idx = idx + 1;
      __tailList = __tail;
      __tail = __tailList.TailOrNull;
    }
    sb.Append("    </ObjectList>\n");
    sb.Append("  </Hmi.Tag.TagTable>\n");
    sb.Append("</Document>\n");
    return sb.ToString();
  }
  /// <summary>
  /// Only the text is escaped; the culture is inserted as given, and multilingual passes fixed
  /// culture codes.
  /// </summary>
  internal static string MultilingualItemXml(string culture, string text) => PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("              <MultilingualTextItem><AttributeList><Culture>%s</Culture><Text>%s</Text></AttributeList></MultilingualTextItem>\n")).Invoke(culture).Invoke(xmlEscape(text));
  /// <summary>
  /// The ko-KR item always precedes en-US, and both items are written even when a text is empty.
  /// </summary>
  internal static string multilingual(string ko, string en) => MultilingualItemXml("ko-KR", ko) + MultilingualItemXml("en-US", en);
  /// <summary>
  /// Builds the bundle under hmi/vendors/siemens-wincc/. Rows come from the same filtered globals
  /// as the tag XML, so the reported tag count equals the number of Hmi.Tag.Tag elements. The alarm
  /// count equals the number of DiscreteAlarm elements.
  /// </summary>
  internal static VendorHmiTagSet siemensWinCc(ControlProjectIr ir, VendorUserFbProgram program, FSharpList<AlarmEntry> entries)
  {
    var dir = "hmi/vendors/" + "siemens-wincc" + "/";
    var tags = winCcHmiTagsXml(program);
    FSharpList<HmiTagRow> rows = ListModule.Map(HmiTagRowMappers.SharedInstance, winCcHmiGlobals(program));
    // The function given to alarmSources maps each global to its bare name, whereas
    // mitsubishiGot2000 passes a device-address lookup instead.
    var source = alarmSources(program, ir, entries, FuncConvert.FromFunc<VendorGlobalSym, string>(v => v.Name));
    // WinCC discrete alarm export: each source becomes a DiscreteAlarm triggered by its
    // symbol, with the message as EventText and the recovery guide as InfoText.
    var alarmSb = new StringBuilder();
    alarmSb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document>\n  <Engineering version=\"V18\"/>\n  <Hmi.Alarm.DiscreteAlarms ID=\"0\">\n    <AttributeList>\n      <Name>MELRONOR_WinCC_Discrete_Alarms</Name>\n    </AttributeList>\n    <ObjectList>\n");
    var sidx = 0;
    var __tailList2 = source;
    var __tail2 = __tailList2.TailOrNull;
    while (__tail2 != null)
    {
      var s = __tailList2.HeadOrDefault;
      var i = sidx;
      alarmSb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("      <Hmi.Alarm.DiscreteAlarm ID=\"%d\" CompositionName=\"DiscreteAlarms\">\n")).Invoke(i + 1));
      alarmSb.Append("        <AttributeList>\n");
      // For example, the first source with symbol Pump_Fault becomes ALM_001_Pump_Fault. %03d pads
      // to three digits, so the 1000th becomes ALM_1000_…. The index prefix keeps names distinct
      // even when two sources share a symbol.
      alarmSb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("          <Name>ALM_%03d_%s</Name>\n")).Invoke(i + 1).Invoke(xmlEscape(s.symbol)));
      alarmSb.Append("          <AlarmClass>Errors</AlarmClass>\n");
      alarmSb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <TriggerTag>%s</TriggerTag>\n")).Invoke(xmlEscape(s.symbol)));
      // Bit 0 of the trigger tag raises the alarm; class Errors and priority 1 are identical for
      // every alarm.
      alarmSb.Append("          <TriggerBit>0</TriggerBit>\n");
      alarmSb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Group>%s</Group>\n")).Invoke(xmlEscape(s.group)));
      alarmSb.Append("          <Priority>1</Priority>\n");
      alarmSb.Append("        </AttributeList>\n        <ObjectList>\n          <MultilingualText CompositionName=\"EventText\">\n            <ObjectList>\n");
      // EventText carries the message pair and InfoText below carries the recovery-guide pair,
      // each written Korean first.
      alarmSb.Append(multilingual(s.messageKo, s.messageEn));
      alarmSb.Append("            </ObjectList>\n          </MultilingualText>\n          <MultilingualText CompositionName=\"InfoText\">\n            <ObjectList>\n");
      alarmSb.Append(multilingual(s.recoveryGuideKo, s.recoveryGuideEn));
      alarmSb.Append("            </ObjectList>\n          </MultilingualText>\n        </ObjectList>\n      </Hmi.Alarm.DiscreteAlarm>\n");
      sidx = sidx + 1;
      __tailList2 = __tail2;
      __tail2 = __tailList2.TailOrNull;
    }
    alarmSb.Append("    </ObjectList>\n  </Hmi.Alarm.DiscreteAlarms>\n</Document>\n");
    // Cons order puts the tag file first and the alarm file second in the returned list.
    var files = FSharpList<GeneratedFile>.Cons(xmlFile(dir + "siemens_wincc_hmi_tags.xml", tags), FSharpList<GeneratedFile>.Cons(xmlFile(dir + "siemens_wincc_alarms.xml", alarmSb.ToString()), FSharpList<GeneratedFile>.Empty));
    return new VendorHmiTagSet("siemens-wincc", "Siemens", "WinCC Unified / TIA Comfort Panel", files, rows, rows.Length, source.Length);
  }
  /// <summary>
  /// Unlike tiaTypeName, the input is upper-cased first, so "bool" maps to Bit. Unknown types pass
  /// through upper-cased, e.g. "lreal" becomes LREAL.
  /// </summary>
  internal static string got2000DataType(string dt) { var u = dt.ToUpperInvariant(); return string.Equals(u, "BOOL", StringComparison.Ordinal) ? "Bit" : string.Equals(u, "DINT", StringComparison.Ordinal) ? "Signed BIN32" : string.Equals(u, "REAL", StringComparison.Ordinal) ? "Real(32bit)" : string.Equals(u, "STRING", StringComparison.Ordinal) ? "ASCII(32)" : u; }
  public static FSharpMap<string, string> buildMelsecAddressMap(VendorUserFbProgram program) => VendorAddressAllocation.buildMelsecAddressMap(false, program);
  /// <summary>
  /// Returns an empty string when the name has no entry, so an unallocated global yields a blank
  /// device cell rather than an exception.
  /// </summary>
  internal static string LookupTagAddress(FSharpMap<string, string> addrByName, VendorGlobalSym g) { var _m = MapModule.TryFind(g.Name, addrByName); return _m != null ? _m.Value : ""; }
  /// <summary>
  /// Encoding.Unicode yields UTF-16 little-endian bytes without a byte order mark. The two leading
  /// bytes are prepended as that mark to match the charset in the content type.
  /// </summary>
  internal static GeneratedFile CsvGeneratedFile(string path, string text) => GeneratedFiles.ofBytes(path, "text/csv;charset=utf-16le", ExportProvenance.notRun, ArrayModule.Append<byte>(new byte[] { 255, 254 }, System.Text.Encoding.Unicode.GetBytes(text)));
  /// <summary>
  /// Builds the bundle under hmi/vendors/mitsubishi-got2000/, taking tags from hmiTags rather than
  /// the winCcHmiGlobals filter. Both CSVs are tab-separated with CRLF line ends and written
  /// through CsvGeneratedFile.
  /// </summary>
  internal static VendorHmiTagSet mitsubishiGot2000(ControlProjectIr ir, VendorUserFbProgram program, FSharpList<AlarmEntry> entries)
  {
    var dir = "hmi/vendors/" + "mitsubishi-got2000" + "/";
    // The address map is computed once and shared between the tag CSV and the alarm
    // comment CSV so both files agree on each tag's device address.
    var addrByName = VendorAddressAllocation.buildMelsecAddressMap(false, program);
    // addrOf wraps the same lookup for alarmSources, so alarm device addresses come from the one
    // shared map.
    FSharpFunc<VendorGlobalSym, string> addrOf = FuncConvert.FromFunc<VendorGlobalSym, string>(g => LookupTagAddress(addrByName, g));
    var tags = hmiTags(program);
    var csv = new StringBuilder();
    csv.Append("TagName\tDevice\tDataType\tAccess\tCategory\tComment\r\n");
    {
      var __tailList = tags;
      var __tail = __tailList.TailOrNull;
      while (__tail != null)
      {
        var g = __tailList.HeadOrDefault;
        // Every cell passes through tsvCell, and the Device column is empty for any global missing
        // from the address map.
        csv.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("%s\t%s\t%s\t%s\t%s\t%s\r\n")).Invoke(tsvCell(g.Name)).Invoke(tsvCell(LookupTagAddress(addrByName, g))).Invoke(tsvCell(got2000DataType(g.DataType))).Invoke(tsvCell(g.HmiAccess)).Invoke(tsvCell(g.HmiCategory)).Invoke(tsvCell(g.Comment)));
        __tailList = __tail;
        __tail = __tailList.TailOrNull;
      }
    }
    // Audit rows carry the same device addresses as the CSV.
    FSharpList<HmiTagRow> rows = ListModule.Map(new HmiTagRowMapper(addrByName), tags);
    var source = alarmSources(program, ir, entries, addrOf);
    var comments = new StringBuilder();
    comments.Append("No\tDevice\tComment_KO\tComment_EN\tGroup\tRecoveryGuide\r\n");
    var ci = 0;
    var __tailList2 = source;
    var __tail2 = __tailList2.TailOrNull;
    while (__tail2 != null)
    {
      var s = __tailList2.HeadOrDefault;
      var i = ci;
      // Rows are numbered from 1. Only the Korean recovery guide is written, while the message
      // appears in both languages.
      comments.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<int, string, string, string, string, string>>("%d\t%s\t%s\t%s\t%s\t%s\r\n")).Invoke(i + 1).Invoke(tsvCell(s.address)).Invoke(tsvCell(s.messageKo)).Invoke(tsvCell(s.messageEn)).Invoke(tsvCell(s.group)).Invoke(tsvCell(s.recoveryGuideKo)));
      ci = ci + 1;
      __tailList2 = __tail2;
      __tail2 = __tailList2.TailOrNull;
    }
    var files = FSharpList<GeneratedFile>.Cons(CsvGeneratedFile(dir + "mitsubishi_got2000_tags.csv", csv.ToString()), FSharpList<GeneratedFile>.Cons(CsvGeneratedFile(dir + "mitsubishi_got2000_alarm_comments.csv", comments.ToString()), FSharpList<GeneratedFile>.Empty));
    // The tag count is rows.Length, one per element of tags, and the alarm count is one per alarm
    // source.
    return new VendorHmiTagSet("mitsubishi-got2000", "Mitsubishi Electric", "GT Designer3 (GOT2000)", files, rows, rows.Length, source.Length);
  }
  /// <summary>
  /// Returns plain CSV text rather than a GeneratedFile. The header line is always present, and
  /// rows end with LF.
  /// </summary>
  public static string factoryTalkHmiTagsCsv(VendorUserFbProgram program)
  {
    var sb = new StringBuilder();
    sb.Append("TagName,PlcShortcutAddress,DataType,Access,Category,Description\n");
    var __tailList = hmiTags(program);
    var __tail = __tailList.TailOrNull;
    while (__tail != null)
    {
      var g = __tailList.HeadOrDefault;
      // Case-insensitive: BOOL becomes Digital, STRING becomes String, and every other type,
      // including REAL and DINT, becomes Analog. ftType is written unescaped because it is always
      // one of these three words.
      var ftType = string.Equals(g.DataType.ToUpperInvariant(), "BOOL", StringComparison.Ordinal) ? "Digital" : (string.Equals(g.DataType.ToUpperInvariant(), "STRING", StringComparison.Ordinal) ? "String" : "Analog");
      // Built from the raw name and escaped later as a whole cell; for example, Tank_Level becomes
      // ::[MELRONOR_PLC]Tank_Level.
      var shortcut = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("::[MELRONOR_PLC]%s")).Invoke(g.Name);
      sb.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("%s,%s,%s,%s,%s,%s\n")).Invoke(csvEscape(g.Name)).Invoke(csvEscape(shortcut)).Invoke(ftType).Invoke(csvEscape(g.HmiAccess)).Invoke(csvEscape(g.HmiCategory)).Invoke(csvEscape(g.Comment)));
      __tailList = __tail;
      __tail = __tailList.TailOrNull;
    }
    return sb.ToString();
  }
}
