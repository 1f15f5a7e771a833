/*
 * Produces HMI tag and alarm exports for vendor HMI tools from a vendor program's global symbols.
 * For the LS XP-Builder target, lsXpBuilder first calls xpBuilderTagsCsv, which allocates XGI
 * addresses and writes the tag CSV. It then reuses that same name-to-address map to build the
 * HmiTagRow list and the alarm CSV, so a tag and its alarm bit device always show the same
 * address. AlarmSourcesFor decides the group and the bilingual message and recovery texts for each
 * alarm symbol. The AlarmSource comparison, equality and hash helpers all walk the same nine
 * fields, so they agree with each other. Small helpers encode output as TSV cells, UTF-16LE with a
 * BOM, or XML whose well-formedness is checked before the bytes are returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.HmiScada
{
  public static partial class VendorHmiTagExporters
  {
    /// <summary>
    /// Root prefix for every vendor output path; lsXpBuilder appends "ls-xpbuilder/" to it, giving
    /// "hmi/vendors/ls-xpbuilder/".
    /// </summary>
    public static string vendorFolder
    {
      [DebuggerNonUserCode]
      get => "hmi/vendors/";
    }

    /// <summary>
    /// Forwards the vendor descriptor list held in AlarmExport.VendorTagSetStatics; no copy is
    /// built here.
    /// </summary>
    public static FSharpList<VendorHmiTagExporters.VendorDescriptor> vendors => AlarmExport.VendorTagSetStatics.VendorDescriptors;

    public static FSharpList<string> vendorKeys => AlarmExport.VendorTagSetStatics.VendorLabels;

    /// <summary>
    /// Keeps only the globals that HmiTagFilter accepts, in their original order.
    /// </summary>
    internal static FSharpList<VendorGlobalSym> hmiTags(VendorUserFbProgram program)
    {
      return ListModule.Filter<VendorGlobalSym>((FSharpFunc<VendorGlobalSym, bool>) VendorHmiTagExporters.HmiTagFilter.Instance, program.Globals);
    }

    /// <summary>
    /// Only the exact, case-sensitive value "RW" grants read-write. Null, "rw", "W" or any other
    /// value falls back to read-only.
    /// </summary>
    internal static HmiTagAccess accessOf(VendorGlobalSym g)
    {
      return string.Equals(g.HmiAccess, "RW") ? HmiTagAccess.HmiReadWrite : HmiTagAccess.HmiReadOnly;
    }

    /// <summary>
    /// Copies the symbol's name, category and physical-output flag, and takes the address from the
    /// caller rather than looking it up, so the caller controls which address map applies.
    /// </summary>
    internal static HmiTagRow row(string vendor, string file, VendorGlobalSym g, string address)
    {
      return new HmiTagRow(vendor, file, g.Name, address, VendorHmiTagExporters.accessOf(g), g.HmiCategory, g.IsPhysicalOutput);
    }

    /// <summary>
    /// Encoding.Unicode.GetBytes returns no preamble, so the FF FE little-endian BOM is prepended
    /// by hand. For example, "AB" becomes 6 bytes: FF FE 41 00 42 00.
    /// </summary>
    internal static byte[] utf16LeBom(string text)
    {
      return ArrayModule.Append<byte>(new byte[2]{ byte.MaxValue, (byte) 254 }, Encoding.Unicode.GetBytes(text));
    }

    /// <summary>
    /// Null becomes an empty cell, and tab, CR and LF each become a space so the value cannot split
    /// a row or a column. For example, "a\tb\r\nc" becomes "a b  c".
    /// </summary>
    internal static string tsvCell(string value)
    {
      return (value == null ? "" : value).Replace("\t", " ").Replace("\r", " ").Replace("\n", " ");
    }

    internal static GeneratedFile textFile(string path, string contentType, string text)
    {
      // Text files made this way carry the notRun provenance, meaning no verifier checked them.
      return GeneratedFiles.ofText(path, contentType, ExportProvenance.notRun, text);
    }

    internal static GeneratedFile xmlFile(string path, string text)
    {
      // The text passes through HmiScadaCommon.lf before encoding, so the bytes that are checked
      // are the same bytes that get stored.
      byte[] bytes = ((System.Text.Encoding) HmiScadaCommon.utf8).GetBytes(HmiScadaCommon.lf(text));
      FSharpResult<Unit, string> fsharpResult = XmlSchemaVerifier.wellFormed(bytes);
      // A malformed document is never returned. The exception message is prefixed with the file
      // path, and the export error code is passed as the ArgumentException parameter name.
      if (fsharpResult.IsError)
      {
        string errorValue = fsharpResult.ErrorValue;
        string message = path + ": " + errorValue;
        throw new ArgumentException(message, "EXPORT-E500_GENERATION_FAILED");
      }
      // The structural provenance records that the well-formedness check passed for these exact
      // bytes.
      return GeneratedFiles.ofBytes(path, "application/xml", ExportProvenance.structural("XML-WELLFORMED-1"), bytes);
    }

    /// <summary>
    /// Tiebreaker used by CompareAlarmSources once the four leading key fields are equal. It
    /// compares ordinally, so uppercase sorts before lowercase ("B" before "a"). The first non-zero
    /// field result wins, and entryOpt is compared last with the default generic comparer.
    /// </summary>
    internal static int CompareSortFields(AlarmSource @this, AlarmSource obj, Unit unitVar)
    {
      int num1 = string.CompareOrdinal(@this.messageKo, obj.messageKo);
      if (num1 != 0)
        return num1;
      int num2 = string.CompareOrdinal(@this.messageEn, obj.messageEn);
      if (num2 != 0)
        return num2;
      int num3 = string.CompareOrdinal(@this.recoveryGuideKo, obj.recoveryGuideKo);
      if (num3 != 0)
        return num3;
      int num4 = string.CompareOrdinal(@this.recoveryGuideEn, obj.recoveryGuideEn);
      return num4 != 0 ? num4 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<AlarmEntry>>(LanguagePrimitives.GenericComparer, @this.entryOpt, obj.entryOpt);
    }

    /// <summary>
    /// A null obj sorts before this instance, so the method returns 1. Fields are compared in the
    /// order symbol, address, dataType, group, then the CompareSortFields fields. For example, with
    /// equal symbols "X1", the addresses "M0001" and "M0002" decide the result and give a negative
    /// value.
    /// </summary>
    internal static int CompareAlarmSources(AlarmSource @this, AlarmSource obj, Unit unitVar)
    {
      if (obj == null)
        return 1;
      int num1 = string.CompareOrdinal(@this.symbol, obj.symbol);
      if (num1 != 0)
        return num1;
      int num2 = string.CompareOrdinal(@this.address, obj.address);
      if (num2 != 0)
        return num2;
      int num3 = string.CompareOrdinal(@this.dataType, obj.dataType);
      if (num3 != 0)
        return num3;
      int num4 = string.CompareOrdinal(@this.group, obj.group);
      return num4 != 0 ? num4 : VendorHmiTagExporters.CompareSortFields(@this, obj, (Unit) null);
    }

    /// <summary>
    /// Same field order as CompareSortFields, but entryOpt is compared with the caller-supplied
    /// comparer instead of the default one.
    /// </summary>
    internal static int CompareSortFieldsWith(
      IComparer comp,
      AlarmSource @this,
      AlarmSource objTemp,
      Unit unitVar)
    {
      int num1 = string.CompareOrdinal(@this.messageKo, objTemp.messageKo);
      if (num1 != 0)
        return num1;
      int num2 = string.CompareOrdinal(@this.messageEn, objTemp.messageEn);
      if (num2 != 0)
        return num2;
      int num3 = string.CompareOrdinal(@this.recoveryGuideKo, objTemp.recoveryGuideKo);
      if (num3 != 0)
        return num3;
      int num4 = string.CompareOrdinal(@this.recoveryGuideEn, objTemp.recoveryGuideEn);
      if (num4 != 0)
        return num4;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<AlarmEntry>>(comp, @this.entryOpt, objTemp.entryOpt);
    }

    /// <summary>
    /// The null guard tests obj, but every field is read from objTemp. Both arguments must
    /// therefore refer to the same value for the guard to protect those reads.
    /// </summary>
    internal static int CompareAlarmSourcesWith(IComparer comp, AlarmSource @this, object obj, AlarmSource objTemp, Unit unitVar)
    {
      if ((AlarmSource) obj == null)
        return 1;
      int num1 = string.CompareOrdinal(@this.symbol, objTemp.symbol);
      if (num1 != 0)
        return num1;
      int num2 = string.CompareOrdinal(@this.address, objTemp.address);
      if (num2 != 0)
        return num2;
      int num3 = string.CompareOrdinal(@this.dataType, objTemp.dataType);
      if (num3 != 0)
        return num3;
      int num4 = string.CompareOrdinal(@this.group, objTemp.group);
      if (num4 != 0)
        return num4;
      return VendorHmiTagExporters.CompareSortFieldsWith(comp, @this, objTemp, (Unit) null);
    }

    /// <summary>
    /// Mixes fields in reverse declaration order, starting with entryOpt and ending with symbol.
    /// Each step adds the field hash to (num&lt;&lt;6)+(num&gt;&gt;2) and the fixed constant, and
    /// overflow wraps because the arithmetic is unchecked. A null string contributes 0.
    /// String.GetHashCode is randomized per process on .NET Core, so these hashes must not be
    /// persisted.
    /// </summary>
    internal static int HashAlarmSource(
      IEqualityComparer comp,
      AlarmSource @this,
      Unit unitVar)
    {
      int num = 0;
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<AlarmEntry>>(comp, @this.entryOpt) + ((num << 6) + (num >> 2)));
      string recoveryGuideEn = @this.recoveryGuideEn;
      num = -1640531527 + ((recoveryGuideEn != null ? ((object) recoveryGuideEn).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string recoveryGuideKo = @this.recoveryGuideKo;
      num = -1640531527 + ((recoveryGuideKo != null ? ((object) recoveryGuideKo).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string messageEn = @this.messageEn;
      num = -1640531527 + ((messageEn != null ? ((object) messageEn).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string messageKo = @this.messageKo;
      num = -1640531527 + ((messageKo != null ? ((object) messageKo).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string group = @this.group;
      num = -1640531527 + ((group != null ? ((object) group).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string dataType = @this.dataType;
      num = -1640531527 + ((dataType != null ? ((object) dataType).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string address = @this.address;
      num = -1640531527 + ((address != null ? ((object) address).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      string symbol = @this.symbol;
      num = -1640531527 + ((symbol != null ? ((object) symbol).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Uses ordinal string equality on the same fields as HashAlarmSource and compares entryOpt
    /// with comp. Unlike EqualAlarmSources it has no null guard, so obj must be non-null.
    /// </summary>
    internal static bool EqualAlarmSourcesWith(
      AlarmSource @this,
      AlarmSource obj,
      IEqualityComparer comp,
      Unit unitVar)
    {
      return string.Equals(@this.symbol, obj.symbol) && string.Equals(@this.address, obj.address) && string.Equals(@this.dataType, obj.dataType) && string.Equals(@this.group, obj.group) && string.Equals(@this.messageKo, obj.messageKo) && string.Equals(@this.messageEn, obj.messageEn) && string.Equals(@this.recoveryGuideKo, obj.recoveryGuideKo) && string.Equals(@this.recoveryGuideEn, obj.recoveryGuideEn) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<AlarmEntry>>(comp, @this.entryOpt, obj.entryOpt);
    }

    /// <summary>
    /// A null obj yields false. The fields are then compared in the same order as the comparison
    /// helpers.
    /// </summary>
    internal static bool EqualAlarmSources(AlarmSource @this, AlarmSource obj, Unit unitVar)
    {
      return obj != null && string.Equals(@this.symbol, obj.symbol) && string.Equals(@this.address, obj.address) && string.Equals(@this.dataType, obj.dataType) && string.Equals(@this.group, obj.group) && string.Equals(@this.messageKo, obj.messageKo) && string.Equals(@this.messageEn, obj.messageEn) && string.Equals(@this.recoveryGuideKo, obj.recoveryGuideKo) && string.Equals(@this.recoveryGuideEn, obj.recoveryGuideEn) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<AlarmEntry>>(@this.entryOpt, obj.entryOpt);
    }

    /// <summary>
    /// Always yields exactly one AlarmSource for g. A workBySymbol entry takes precedence over
    /// every fixed name below, so a mapped "HMI_ANY_FAULT" still gets work-alarm text. Name checks
    /// are case-sensitive and exact.
    /// </summary>
    internal static IEnumerable<AlarmSource> AlarmSourcesFor(
      FSharpList<AlarmEntry> entries,
      FSharpFunc<VendorGlobalSym, string> addressOf,
      FSharpMap<string, string> workBySymbol,
      VendorGlobalSym g,
      Unit unitVar)
    {
      // The mapped value is the key that AlarmKeyMatcher uses to pick the first matching
      // AlarmEntry.
      FSharpOption<string> fsharpOption = MapModule.TryFind<string, string>(g.Name, workBySymbol);
      if (fsharpOption != null)
      {
        string source = fsharpOption.Value;
        FSharpOption<AlarmEntry> matched = ListModule.TryFind<AlarmEntry>((FSharpFunc<AlarmEntry, bool>) new VendorHmiTagExporters.AlarmKeyMatcher(source), entries);
        if (matched != null)
        {
          AlarmEntry alarmEntry = matched.Value;
          // A matched entry supplies all texts and is kept in entryOpt. Every other branch leaves
          // entryOpt empty.
          return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, alarmEntry.group, alarmEntry.messageKo, alarmEntry.messageEn, alarmEntry.recoveryGuideKo, alarmEntry.recoveryGuideEn, FSharpOption<AlarmEntry>.Some(alarmEntry)));
        }
        // A mapped symbol with no matching entry becomes a HANDSHAKE watchdog alarm whose messages
        // append g.Comment. A null comment leaves only the prefix.
        return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, "HANDSHAKE", "[워치독초과] " + g.Comment, "[Watchdog fault] " + g.Comment, "공정 지연 원인 제거 후 알람 리셋 수행", "Remove the process delay cause, then reset the alarm", null));
      }
      if (string.Equals(g.Name, "HMI_ANY_FAULT"))
        return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, "LINE", "[설비고장] 하나 이상의 동작에서 고장이 래치됨", "[Equipment fault] At least one Work holds a latched fault", "개별 고장 알람 확인 후 원인 복구, 알람 리셋 PB 조작", "Check the individual fault alarms, restore the cause and press alarm reset", null));
      if (string.Equals(g.Name, "HMI_ALM_COMM_LOSS"))
        return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, "LINE", "[통신이상] HMI 하트비트 응답 시간 초과", "[Comm loss] HMI heartbeat timeout", "PLC-HMI 통신 상태 및 하트비트 갱신을 확인한 뒤 알람 리셋 PB 조작", "Check PLC-HMI communication link and heartbeat updates, then press alarm reset", null));
      if (string.Equals(g.Name, "ERR_TOKEN_COLLISION_R501"))
        return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, "TOKEN", "[토큰충돌 R501] 병렬 분기 합류에서 동일 제품 토큰 필드에 상충 값이 기록됨", "[Token collision R501] Parallel branches wrote conflicting values to the same product token field", "병렬 분기의 token 필드 쓰기 충돌 원인을 조치하고 정지 상태에서 알람 리셋 PB 조작", "Resolve conflicting parallel branch token field writes, stop active Works, and press alarm reset", null));
      // All five math fault flags share one MATH message, so operators cannot tell them apart from
      // the alarm text alone.
      if (string.Equals(g.Name, "ERR_MATH_DIV0_SNAP") || string.Equals(g.Name, "ERR_MATH_FAULT") || string.Equals(g.Name, "ERR_MATH_DIV0") || string.Equals(g.Name, "ERR_MATH_OVERFLOW") || string.Equals(g.Name, "ERR_MATH_NONFINITE"))
        return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, "MATH", "[연산오류 900] 0 나눗셈 또는 수치 오버플로/비유한 연산 오류 래치됨", "[Math fault 900] Divide-by-zero, integer overflow, or non-finite arithmetic fault latched", "연산식 입력·변수 범위를 점검하여 정상화한 뒤 정지 상태에서 알람 리셋 PB 조작", "Check arithmetic inputs and variable bounds, stop active Works, and press alarm reset", null));
      // Any unlisted symbol becomes a generic PLC alarm built from its comment.
      return SeqModule.Singleton<VendorHmiTagExporters.AlarmSource>(new VendorHmiTagExporters.AlarmSource(g.Name, addressOf.Invoke(g), g.DataType, "PLC", "[PLC경보] " + g.Comment, "[PLC alarm] " + g.Comment, "PLC 진단 코드 확인 후 알람 리셋", "Check the PLC diagnostic code, then reset the alarm", null));
    }

    public static FSharpMap<string, string> buildXgiAddressMap(
      FSharpList<VendorGlobalSym> orderedGlobals)
    {
      return VendorAddressAllocation.buildXgiAddressMap(orderedGlobals);
    }

    public static VendorGlobalSym xgiSystemOnSymbol => AlarmExport.VendorTagSetStatics.SystemAlwaysOnSymbol;

    /// <summary>
    /// Returns the tag CSV together with the address map used to write it, so callers reuse exactly
    /// these addresses. The system-on symbol is prepended before allocation, which means it takes
    /// part in address assignment and is visited first.
    /// </summary>
    public static Tuple<string, FSharpMap<string, string>> xpBuilderTagsCsv(
      VendorUserFbProgram xgiProgram)
    {
      FSharpList<VendorGlobalSym> fsharpList = FSharpList<VendorGlobalSym>.Cons(VendorHmiTagExporters.xgiSystemOnSymbol, xgiProgram.Globals);
      FSharpMap<string, string> map = VendorAddressAllocation.buildXgiAddressMap(fsharpList);
      StringBuilder stringBuilder = new StringBuilder();
      // Seven columns, matching the seven %s fields of the row format below.
      stringBuilder.Append("TagName,DataType,XgiAddress,Access,Category,InitialValue,Description\n");
      for (FSharpList<VendorGlobalSym> fsharpList1 = fsharpList; !fsharpList1.IsEmpty; fsharpList1 = fsharpList1.TailOrNull)
      {
        VendorGlobalSym headOrDefault = fsharpList1.HeadOrDefault;
        // Only HMI tags that are not physical outputs are written. The other globals still
        // received addresses in the map above.
        if (headOrDefault.IsHmiTag && !headOrDefault.IsPhysicalOutput)
        {
          // The map indexer throws if the name is missing. That cannot happen here, because the
          // map was built from this same list.
          string str = map[headOrDefault.Name];
          PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>, Unit, string, string> rowFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string>>("%s,%s,%s,%s,%s,%s,%s\n");
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> rowPrinter = (FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>) new VendorHmiTagExporters.StringCurry7Adapter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>(rowFormat));
          string name = VendorUserFbIr.csvEscape(headOrDefault.Name);
          // DataType, HmiAccess and HmiCategory are written without csvEscape, so a comma inside
          // them would shift the columns.
          string dataType = headOrDefault.DataType;
          string address = VendorUserFbIr.csvEscape(str);
          string hmiAccess = headOrDefault.HmiAccess;
          string hmiCategory = headOrDefault.HmiCategory;
          string initValue = VendorUserFbIr.csvEscape(headOrDefault.InitValue);
          string comment = VendorUserFbIr.csvEscape(headOrDefault.Comment);
          // The curried printer is fed the first five fields here and the last two on the next
          // line, producing one newline-terminated row.
          FSharpFunc<string, FSharpFunc<string, string>> rest = FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, string>>>(rowPrinter, name, dataType, address, hmiAccess, hmiCategory);
          stringBuilder.Append(FSharpFunc<string, string>.InvokeFast<string>(rest, initValue, comment));
        }
      }
      return new Tuple<string, FSharpMap<string, string>>(stringBuilder.ToString(), map);
    }

    /// <summary>
    /// Returns an empty string when the symbol has no allocated address, instead of throwing.
    /// </summary>
    internal static string LookupAddress(FSharpMap<string, string> addrByName, VendorGlobalSym g)
    {
      FSharpOption<string> fsharpOption = MapModule.TryFind<string, string>(g.Name, addrByName);
      return fsharpOption == null ? "" : fsharpOption.Value;
    }

    internal static VendorHmiTagSet lsXpBuilder(
      ControlProjectIr ir,
      VendorUserFbProgram xgiProgram,
      FSharpList<AlarmEntry> entries)
    {
      string str1 = vendorFolder + "ls-xpbuilder" + "/";
      // The map returned with the tag CSV drives both the row addresses and the alarm addresses,
      // which keeps the tag file and the alarm file consistent.
      Tuple<string, FSharpMap<string, string>> tuple = VendorHmiTagExporters.xpBuilderTagsCsv(xgiProgram);
      string item1 = tuple.Item1;
      FSharpMap<string, string> item2 = tuple.Item2;
      FSharpFunc<VendorGlobalSym, string> addressOf = (FSharpFunc<VendorGlobalSym, string>) new VendorHmiTagExporters.AddressLookupSelector(item2);
      // Rows come from xgiProgram's own globals through hmiTags, so the prepended system-on symbol
      // is not among them.
      FSharpList<HmiTagRow> rows = ListModule.Map<VendorGlobalSym, HmiTagRow>((FSharpFunc<VendorGlobalSym, HmiTagRow>) new VendorHmiTagExporters.HmiTagRowBuilder(item2), VendorHmiTagExporters.hmiTags(xgiProgram));
      FSharpList<VendorHmiTagExporters.AlarmSource> alarmSources = VendorHmiTagExporters.alarmSources(xgiProgram, ir, entries, addressOf);
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("No,Bit Device,Message_KO,Message_EN,Group,RecoveryGuide\n");
      // num counts the rows already written, and the printed No is num+1, so numbering starts at
      // 1. For example, the third alarm gets No 3.
      int num = 0;
      for (FSharpList<VendorHmiTagExporters.AlarmSource> fsharpList = alarmSources; !fsharpList.IsEmpty; fsharpList = fsharpList.TailOrNull)
      {
        VendorHmiTagExporters.AlarmSource headOrDefault = fsharpList.HeadOrDefault;
        int a = num;
        PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string> rowFormat = new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<int, string, string, string, string, string>>("%d,%s,%s,%s,%s,%s\n");
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> rowPrinter = (FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>) new VendorHmiTagExporters.AlarmCsvRowFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>(rowFormat));
        int num1 = a + 1;
        string address = VendorUserFbIr.csvEscape(headOrDefault.address);
        string messageKo = VendorUserFbIr.csvEscape(headOrDefault.messageKo);
        string messageEn = VendorUserFbIr.csvEscape(headOrDefault.messageEn);
        string group = VendorUserFbIr.csvEscape(headOrDefault.group);
        // Only the Korean recovery guide fills the RecoveryGuide column; recoveryGuideEn is not
        // exported to this file.
        string recoveryGuide = VendorUserFbIr.csvEscape(headOrDefault.recoveryGuideKo);
        stringBuilder.Append(FSharpFunc<int, string>.InvokeFast<string, string, string, FSharpFunc<string, string>>(rowPrinter, num1, address, messageKo, messageEn, group).Invoke(recoveryGuide));
        num++;
      }
      GeneratedFile[] generatedFileArray = new GeneratedFile[2]
      {
        GeneratedFiles.ofText(str1 + "ls_xpbuilder_tags.csv", "text/csv;charset=utf-8", ExportProvenance.notRun, item1),
        GeneratedFiles.ofText(str1 + "ls_xpbuilder_alarms.csv", "text/csv;charset=utf-8", ExportProvenance.notRun, stringBuilder.ToString())
      };
      FSharpList<VendorHmiTagExporters.AlarmSource> fsharpList1 = alarmSources;
      // The set reports the tag-row count and the alarm count separately. The tag count is
      // rows.Length, not the number of lines in the tag CSV.
      return new VendorHmiTagSet("ls-xpbuilder", "LS ELECTRIC", "XP-Builder", FSharpList<GeneratedFile>.Cons(generatedFileArray[0], FSharpList<GeneratedFile>.Cons(generatedFileArray[1], FSharpList<GeneratedFile>.Empty)), rows, rows.Length, fsharpList1.Length);
    }
  }
}
