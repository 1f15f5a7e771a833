/*
 * Turns PLC project input, either uploaded files held in memory or a local file or folder, into
 * one IngestedPlcProject record or an error string. A local folder is first classified into a
 * format key and vendor family by ranked folder-name, file-name, extension and XML-content checks.
 * runSingleVendor then refuses keys outside the opened set and any file without the .xgwx
 * extension, before runSingleVendorUnchecked hands the files to the matching adapter and IR rung
 * converter. Each successful path ends in BuildIngestedProject or buildXgwxIngestedProject, which
 * append parser errors to a shared mutable warnings list, snapshot it and strip per-POU
 * instruction lists. The nested records carry F#-style structural equality, and the small
 * FSharpFunc classes at the end are the predicates and mappers handed to the array and list
 * helpers.
 */
#pragma warning disable 1182

namespace Melronor.PlcReverse.Ingestion {
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Adapter;
using Melronor.PlcReverse.Classifier;

[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class UnifiedPlcIngestor
{
  internal const int MaxExtractedFiles = 2000;

  /// <summary>
  /// 157286400 equals 150 × 1024 × 1024 bytes; the long type lets the limit and any running byte
  /// total pass int range without overflow.
  /// </summary>
  internal const long MaxExtractedBytes = 157286400L;

  /// <summary>
  /// Total ordering behind VendorFormatSpec.CompareTo. Fields are compared in declaration order and
  /// the first non-zero result wins. Strings use ordinal comparison, so "A" sorts before "a" and a
  /// null string sorts before any non-null one. The extension lists are compared item by item with
  /// F#'s generic comparer.
  /// </summary>
  internal static int CompareVendorFormatSpecs(UnifiedPlcIngestor.VendorFormatSpec @this, UnifiedPlcIngestor.VendorFormatSpec obj, Unit unitVar)
  {
    IComparer genericComparer = LanguagePrimitives.GenericComparer;
    int num = string.CompareOrdinal(@this.specKey, obj.specKey);
    if (num != 0)
      return num;
    int num2 = string.CompareOrdinal(@this.specVendor, obj.specVendor);
    if (num2 != 0)
      return num2;
    int num3 = string.CompareOrdinal(@this.specDisplayName, obj.specDisplayName);
    if (num3 != 0)
      return num3;
    // Lists compare lexicographically: [".cxp"] against [".cxp"; ".cxt"] gives a negative result
    // because the shorter list is a prefix of the longer one.
    int num4 = @this.specExtensions.CompareTo((object) obj.specExtensions, genericComparer);
    if (num4 != 0)
      return num4;
    return string.CompareOrdinal(@this.specDescription, obj.specDescription);
  }

  /// <summary>
  /// Same field order as CompareVendorFormatSpecs, but the extension lists use the comparer the
  /// caller supplies, which is what the IStructuralComparable overload passes in.
  /// </summary>
  internal static int CompareVendorFormatSpecsWithComparer(
    IComparer comp,
    UnifiedPlcIngestor.VendorFormatSpec @this,
    UnifiedPlcIngestor.VendorFormatSpec objTemp,
    Unit unitVar)
  {
    int num1 = string.CompareOrdinal(@this.specKey, objTemp.specKey);
    if (num1 != 0)
      return num1;
    int num2 = string.CompareOrdinal(@this.specVendor, objTemp.specVendor);
    if (num2 != 0)
      return num2;
    int num3 = string.CompareOrdinal(@this.specDisplayName, objTemp.specDisplayName);
    if (num3 != 0)
      return num3;
    int num4 = @this.specExtensions.CompareTo((object) objTemp.specExtensions, comp);
    if (num4 != 0)
      return num4;
    return string.CompareOrdinal(@this.specDescription, objTemp.specDescription);
  }

  /// <summary>
  /// Structural hash of an IngestedPlcProject. Starting from 0, each field is folded in as hash =
  /// -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)). The fold runs from the last
  /// declared field, the miss count, back to formatKey, so field order changes the result. Null
  /// strings count as 0 and the bool as 1 or 0.
  /// </summary>
  internal static int GetIngestedPlcProjectHash(
    IEqualityComparer comp,
    UnifiedPlcIngestor.IngestedPlcProject @this,
    Unit unitVar)
  {
    int hash = 0;
    // Worked step: with hash 0 and a miss count of 3, the shifts add nothing and hash becomes
    // -1640531527 + 3 = -1640531524.
    hash = -1640531527 + (@this.xgkSlotMissTotal + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.xgkSlotList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    // Dictionary has no structural hash, so this term falls back to the dictionary's own
    // GetHashCode, which is tied to the instance rather than its entries.
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>>(comp, @this.slotMapByKey) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.warningList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.detectedFileList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.rungsPerPou.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.parseResult.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.isLsVendor ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    string vendorFamily = @this.vendorFamily;
    int num6 = vendorFamily == null ? 0 : vendorFamily.GetHashCode();
    hash = -1640531527 + (num6 + ((hash << 6) + (hash >> 2)));
    string formatKey = @this.formatKey;
    int num7 = formatKey == null ? 0 : formatKey.GetHashCode();
    hash = -1640531527 + (num7 + ((hash << 6) + (hash >> 2)));
    return hash;
  }

  /// <summary>
  /// Field-by-field equality shared by both Equals overloads. The cheap string and bool checks come
  /// first, so most mismatches stop early. F# lists compare item by item. The slot Dictionary only
  /// equals itself, so equality also requires both records to hold the same slot-map instance.
  /// </summary>
  internal static bool IngestedPlcProjectEquals(
    UnifiedPlcIngestor.IngestedPlcProject @this,
    UnifiedPlcIngestor.IngestedPlcProject obj,
    Unit unitVar)
  {
    return string.Equals(@this.formatKey, obj.formatKey)
      && string.Equals(@this.vendorFamily, obj.vendorFamily)
      && @this.isLsVendor == obj.isLsVendor
      && @this.parseResult.Equals(obj.parseResult)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, FSharpList<Rung>>>>(@this.rungsPerPou, obj.rungsPerPou)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.detectedFileList, obj.detectedFileList)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.warningList, obj.warningList)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>>(@this.slotMapByKey, obj.slotMapByKey)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<XgkSlotConfig.Slot>>(@this.xgkSlotList, obj.xgkSlotList)
      && @this.xgkSlotMissTotal == obj.xgkSlotMissTotal;
  }

  /// <summary>
  /// Format keys accepted by isFormatOpened, taken from the format registry; lookups are made with
  /// the trimmed, lower-cased key.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  public static FSharpSet<string> openedFormatKeys => global::Patterns.FormatRegistry.SupportedFormatIds;

  /// <summary>
  /// True only for a non-blank key whose trimmed, lower-invariant form is in openedFormatKeys; for
  /// example, " LS-XGWX " is looked up as "ls-xgwx". Null, empty and whitespace keys return false
  /// without touching the set.
  /// </summary>
  public static bool isFormatOpened(string formatKey)
  {
    return !string.IsNullOrWhiteSpace(formatKey) && UnifiedPlcIngestor.openedFormatKeys.Contains(formatKey.Trim().ToLowerInvariant());
  }

  /// <summary>
  /// Registry list of vendor format descriptions, exposed unchanged to callers that list formats.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  public static FSharpList<UnifiedPlcIngestor.VendorFormatSpec> supportedFormats => global::Patterns.FormatRegistry.VendorFormatSpecs;

  [CompilationMapping(SourceConstructFlags.Value)]
  internal static HashSet<string> nativeArchiveExts => global::Patterns.FormatRegistry.OtherProjectExtensions;

  /// <summary>
  /// Extensions refused up front with the fixed guidance text. classifyRoot throws on them, and
  /// both the upload entry and the single-path entry return an error. They are matched against
  /// Path.GetExtension, which keeps the leading dot, using the set's own comparer.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static HashSet<string> tiaBlockedExts => global::Patterns.FormatRegistry.ZapProjectExtensions;

  /// <summary>
  /// Turns an uploaded relative name into a relative path built only from plain segments.
  /// Backslashes become slashes and empty segments vanish. ".", ".." and any segment containing ':'
  /// are dropped, invalid file-name characters become '_', and whitespace-only segments become
  /// "item". Null input, or input with no segment left, yields "upload.bin". Example:
  /// "../dir/./a.xgwx" splits into "..", "dir", "." and "a.xgwx"; the filter keeps "dir" and
  /// "a.xgwx", and Path.Combine joins them with the platform separator.
  /// </summary>
  internal static string sanitizeFileNameRel(string raw)
  {
    string raw1 = raw ?? "upload.bin";
    // Replacing '\\' before splitting on '/' treats both separators alike, and RemoveEmptyEntries
    // drops the empty pieces that a leading or doubled slash would leave.
    string[] segments = ArrayModule.Filter<string>(UnifiedPlcIngestor.PathSegmentFilter.Instance, raw1.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries));
    string[] strArray = new string[segments.Length];
    for (int index = 0; index < strArray.Length; ++index)
    {
      string mapped = StringModule.Map(UnifiedPlcIngestor.InvalidFileNameCharReplacer.Instance, segments[index]);
      // Only a segment that arrived as spaces can be blank here, because the replacer maps
      // characters to '_' and never to whitespace.
      strArray[index] = string.IsNullOrWhiteSpace(mapped) ? "item" : mapped;
    }
    // Every segment was filtered out, as with ".." or "C:", and Path.Combine of zero parts would
    // give an empty string, so the default name is used instead.
    if (strArray.Length == 0)
      return "upload.bin";
    return Path.Combine(strArray);
  }

  /// <summary>
  /// Guesses the format of one XML file from the text readHeadText returns for a 16384 limit. All
  /// checks ignore case and the first hit wins: PLCopen markers, then the RSLogix5000 root, then
  /// TIA markers, then LS markers; anything else is "unknown-xml". Because "&lt;project" also
  /// matches "&lt;Project", a header holding both "&lt;Project" and "&lt;pous" is PLCopen even if
  /// LS markers are present too.
  /// </summary>
  internal static string classifyXmlFile(string path)
  {
    string str = UnifiedPlcIngestor.readHeadText(path, 16384);
    if (str.Contains("tc6_0201", StringComparison.OrdinalIgnoreCase) || (str.Contains("<project", StringComparison.OrdinalIgnoreCase) && str.Contains("<pous", StringComparison.OrdinalIgnoreCase)))
      return "plcopen-xml";
    if (str.Contains("RSLogix5000Content", StringComparison.OrdinalIgnoreCase))
      return "ab-l5x";
    // "<Document>" alone is enough for siemens-tia, so any header with that element that missed
    // the two earlier checks lands here.
    if (str.Contains("SW.Blocks", StringComparison.OrdinalIgnoreCase) || str.Contains("SW.Tags", StringComparison.OrdinalIgnoreCase) || str.Contains("Engineering/PLC/Tags", StringComparison.OrdinalIgnoreCase) || str.Contains("<Document>", StringComparison.OrdinalIgnoreCase))
      return "siemens-tia";
    // A "<Project" element counts as LS only together with one of the three LS-side markers;
    // without them the file falls through to the remaining tests.
    bool lsProject = str.Contains("<Project", StringComparison.OrdinalIgnoreCase)
      && (str.Contains("DirectVarComment", StringComparison.OrdinalIgnoreCase) || str.Contains("ProgramData", StringComparison.OrdinalIgnoreCase) || str.Contains("<LS", StringComparison.OrdinalIgnoreCase));
    // A "<Symbol" element qualifies only if "Address" also appears somewhere in the same header
    // text.
    bool lsSymbol = str.Contains("<Symbol", StringComparison.OrdinalIgnoreCase) && str.Contains("Address", StringComparison.OrdinalIgnoreCase);
    if (str.Contains("<XG5000", StringComparison.OrdinalIgnoreCase) || lsProject || str.Contains("<Symbols", StringComparison.OrdinalIgnoreCase) || lsSymbol)
      return "ls-xml";
    return "unknown-xml";
  }

  /// <summary>
  /// Returns the first path whose extension equals ext, ignoring case. ext must include the dot,
  /// because Path.GetExtension returns ".acd", and a file with no extension gives an empty string
  /// that never matches. The result is null (None) when nothing matches.
  /// </summary>
  internal static FSharpOption<string> FindFileByExtension(string[] allFiles, string ext)
  {
    // TryFind walks allFiles in array order, so the earliest matching path is returned.
    return ArrayModule.TryFind<string>((FSharpFunc<string, bool>) new UnifiedPlcIngestor.ExtensionFilter(ext), allFiles);
  }

  /// <summary>
  /// Fallback detection used when classifyRoot found no stronger signal. The ranking is fixed: any
  /// .acd file wins over everything else, then the omron-sysmac, omron-cxp and siemens-step7
  /// extensions, .st, LS files, .csv, and finally the first .xml file, whose content decides.
  /// Example: a folder holding both main.st and tags.csv is "iec-st", because .st is tested first.
  /// With no match the key is "unsupported".
  /// </summary>
  internal static string DetectVendorFormat(string[] allFiles, Unit unitVar)
  {
    // FindFileByExtension returns null for F# None, so '!= null' means some file matched.
    if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".acd") != null)
      return "ab-acd";
    // The ?? chain stops at the first extension that finds a file; the whole expression is null
    // only when none of the three match.
    if ((UnifiedPlcIngestor.FindFileByExtension(allFiles, ".smc2") ?? UnifiedPlcIngestor.FindFileByExtension(allFiles, ".csm2") ?? UnifiedPlcIngestor.FindFileByExtension(allFiles, ".slr")) != null)
      return "omron-sysmac";
    if ((UnifiedPlcIngestor.FindFileByExtension(allFiles, ".cxp") ?? UnifiedPlcIngestor.FindFileByExtension(allFiles, ".cxt")) != null)
      return "omron-cxp";
    if ((UnifiedPlcIngestor.FindFileByExtension(allFiles, ".awl") ?? UnifiedPlcIngestor.FindFileByExtension(allFiles, ".scl") ?? UnifiedPlcIngestor.FindFileByExtension(allFiles, ".src")) != null)
      return "siemens-step7";
    // Tested before .csv and .xml, so a folder that mixes .st sources with exported .xml or .csv
    // files is classed iec-st.
    if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".st") != null)
      return "iec-st";
    // LS project files are recognised through isLsLsplcFile rather than a fixed extension.
    if (ArrayModule.TryFind<string>(UnifiedPlcIngestor.LsplcFileFilter.Instance, allFiles) != null)
      return "ls-lsplc";
    if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".csv") != null)
      return "melsec-csv";
    // Only the first .xml file in array order is inspected; the sorted list from ingestLocalPath
    // makes this choice repeatable.
    FSharpOption<string> xmlFile = UnifiedPlcIngestor.FindFileByExtension(allFiles, ".xml");
    if (xmlFile != null)
      return UnifiedPlcIngestor.classifyXmlFile(xmlFile.Value);
    return "unsupported";
  }

  /// <summary>
  /// Decides the format key and vendor family for a folder. Every file is first scanned for a
  /// blocked extension, which throws rather than returns, so the caller's catch turns it into an
  /// error. A non-blank hint, trimmed and lower-cased, wins outright; otherwise folder names, fixed
  /// file names and extensions are tried in order before DetectVendorFormat. Example: hint " Ab-L5X
  /// " gives ("ab-l5x", "Rockwell"); "auto" on a folder with a "PLC tags" subfolder gives
  /// ("siemens-tia", "Siemens").
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1, 1})]
  internal static Tuple<string, string> classifyRoot(
    string rootDir,
    string[] allFiles,
    string hint)
  {
    // Null or blank hints behave like "auto".
    string str2 = string.IsNullOrWhiteSpace(hint) ? "auto" : hint.Trim().ToLowerInvariant();
    for (int num1 = 0; num1 < allFiles.Length; ++num1)
    {
      string allFile = allFiles[num1];
      // GetExtension keeps the leading dot, the same form the blocked set is checked with.
      string ext = Path.GetExtension(allFile);
      // The scan runs before the hint is read, so an explicit hint cannot get a blocked archive
      // past this point.
      if (UnifiedPlcIngestor.tiaBlockedExts.Contains(ext))
        throw new Exception(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("TIA Portal binary project archive '%P()' (%P()) requires TIA Portal export. %P()", new object[3]
        {
          (object) Path.GetFileName(allFile),
          (object) ext,
          (object) "✗ Siemens .zap 프로젝트는 직접 파싱할 수 없습니다.\n\n.zap 은 TIA Portal 압축 프로젝트로 PLC 블록 코드가 독점 바이너리 (.pbb / .rdf / .cfs) 로 저장되어 있어 TIA Portal 없이 해석 불가능합니다.\n\n**두 가지 변환 옵션:**\n\n[A] TIA Portal V16+ 사용 (Openness XML — 완전):\n\u00A0\u00A01. TIA Portal V18 에서 .zap 열기 (Project > Retrieve)\n\u00A0\u00A02. PLC 디바이스 우클릭 → Export sources (Openness)\n\u00A0\u00A03. 'PLC tags' + 'Program blocks' 폴더 포함된 export 결과를 zip 으로 압축 → 첨부\n\n[B] STEP 7 V5 Classic 사용 (텍스트 source — 완전):\n\u00A0\u00A01. STEP 7 Manager 에서 프로젝트 열기\n\u00A0\u00A02. 블록 폴더 우클릭 → Generate Source → .awl 또는 .scl 생성\n\u00A0\u00A03. 그 .awl/.scl 파일 (또는 폴더) 을 첨부"
        }, (Type[]) null)));
    }
    // Order matters here: TIA folder names beat Fuji markers, which beat .xgwx, then the MELSEC
    // and Rockwell extensions. For example, a folder holding both CROSSREF.CSV and a .xgwx file is
    // classed fuji-micrex.
    string formatKey;
    // A hint is taken as given without checking that it is a known key; runSingleVendor later
    // checks it against the opened set.
    if (!string.Equals(str2, "auto"))
      formatKey = str2;
    else if (Directory.Exists(Path.Combine(rootDir, "Program blocks")) || Directory.Exists(Path.Combine(rootDir, "PLC tags")))
      formatKey = "siemens-tia";
    else if (File.Exists(Path.Combine(rootDir, "CROSSREF.CSV")) || ArrayModule.Exists<string>(UnifiedPlcIngestor.CrossrefOrSt1FileTest.Instance, allFiles) || UnifiedPlcIngestor.FindFileByExtension(allFiles, ".zwt") != null)
      formatKey = "fuji-micrex";
    else if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".xgwx") != null)
      formatKey = "ls-xgwx";
    else if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".gx3") != null)
      formatKey = "melsec-gx3";
    else if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".gxw") != null)
      formatKey = "melsec-gxw";
    else if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".l5x") != null)
      formatKey = "ab-l5x";
    else if (UnifiedPlcIngestor.FindFileByExtension(allFiles, ".l5k") != null)
      formatKey = "ab-l5k";
    else
      formatKey = UnifiedPlcIngestor.DetectVendorFormat(allFiles, (Unit) null);
    string str3 = formatKey;
    string str5;
    // Key-to-family table. Keys are compared ordinally, so only lower-case keys match, which the
    // hint normalisation and the detection functions both produce. Keys with no family here, such
    // as "unsupported" or "unknown-xml", map to "Unsupported".
    if (string.Equals(str3, "ls-xgwx") || string.Equals(str3, "ls-xgk") || string.Equals(str3, "ls-xgi") || string.Equals(str3, "ls-xml") || string.Equals(str3, "ls-lsplc"))
      str5 = "LS";
    else if (string.Equals(str3, "melsec-gx3") || string.Equals(str3, "melsec-gxw") || string.Equals(str3, "melsec-csv"))
      str5 = "Mitsubishi";
    else if (string.Equals(str3, "siemens-tia") || string.Equals(str3, "siemens-step7"))
      str5 = "Siemens";
    else if (string.Equals(str3, "ab-l5x") || string.Equals(str3, "ab-l5k") || string.Equals(str3, "ab-acd"))
      str5 = "Rockwell";
    else if (string.Equals(str3, "omron-cxp") || string.Equals(str3, "omron-sysmac"))
      str5 = "OMRON";
    else if (string.Equals(str3, "fuji-micrex"))
      str5 = "Fuji";
    else if (string.Equals(str3, "plcopen-xml") || string.Equals(str3, "iec-st"))
      str5 = "IEC";
    else
      str5 = "Unsupported";
    return new Tuple<string, string>(str3, str5);
  }

  /// <summary>
  /// Returns a copy of the parse result with every POU's instruction list emptied and the raw rung
  /// list set to empty. Names, tags, the FB type map, errors, counts and annotations are kept.
  /// Every caller converts rungs before calling this, so the IR rungs travel separately in the
  /// project record.
  /// </summary>
  internal static LsplcParseResult stripUnusedPouIl(LsplcParseResult pr)
  {
    return new LsplcParseResult(pr.VendorName, pr.PanelNameText, ListModule.Map<ProgramUnitDef, ProgramUnitDef>(UnifiedPlcIngestor.PouInstructionStripper.Instance, pr.PouList), pr.GlobalTagList, FSharpList<FujiRung>.Empty, pr.FbTypeMap, pr.ErrorList, pr.UndeterminedCount, pr.AnnotationMap);
  }

  /// <summary>
  /// Wraps a detailed .xgwx parse into a project record. Program rungs already built by the parser
  /// are used when present; only an empty list triggers conversion from ParseResult2, and that
  /// conversion appends its warnings to the shared list. Parser errors are then appended as
  /// warnings and the whole list is snapshotted. The module map, the slot list and det.Revision
  /// fill the last three record fields.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1, 1})]
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> buildXgwxIngestedProject(
    FSharpList<string> fileNames,
    XgwxDirectParser.XgwxDetailedResult det,
    List<string> warnings)
  {
    FSharpList<Tuple<string, FSharpList<Rung>>> fsharpList;
    // TailOrNull is null only for the empty F# list, so this tests for "no program rungs".
    if (det.ProgramRungs.TailOrNull == null)
      fsharpList = LsIlToIrRung.convertProject(det.ParseResult2, warnings);
    else
      fsharpList = det.ProgramRungs;
    FSharpList<Tuple<string, FSharpList<Rung>>> rungsByPou = fsharpList;
    FSharpList<string> adS = det.ParseResult2.ErrorList;
    FSharpList<string> tailOrNull;
    // Walks the F# list node by node: HeadOrDefault is the current item, and the loop stops at the
    // empty terminal node, whose TailOrNull is null. Errors are appended in list order after any
    // conversion warnings.
    for (tailOrNull = adS.TailOrNull; tailOrNull != null; tailOrNull = adS.TailOrNull)
    {
      string headOrDefault = adS.HeadOrDefault;
      warnings.Add(headOrDefault);
      adS = tailOrNull;
    }
    // Results from this path are always tagged "ls-xgwx" / "LS" with isLsVendor true.
    // SeqModule.ToList copies the warnings present at this moment; anything added to the List
    // afterwards does not reach the record.
    return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewOk(new UnifiedPlcIngestor.IngestedPlcProject("ls-xgwx", "LS", true, UnifiedPlcIngestor.stripUnusedPouIl(det.ParseResult2), rungsByPou, fileNames, SeqModule.ToList<string>((IEnumerable<string>) warnings), det.ModuleMap, det.SlotList, det.Revision));
  }

  /// <summary>
  /// Returns the first file whose extension equals any entry of exts, ignoring case; each entry
  /// needs its leading dot.
  /// </summary>
  internal static FSharpOption<string> FindFileByExtensions(string[] allFiles, FSharpList<string> exts)
  {
    return ArrayModule.TryFind<string>((FSharpFunc<string, bool>) new UnifiedPlcIngestor.ExtensionsAnyFilter(exts), allFiles);
  }

  /// <summary>
  /// Returns every file whose extension equals any entry of exts, kept in input order.
  /// </summary>
  internal static string[] FilterFilesByExtensions(string[] allFiles, FSharpList<string> exts)
  {
    return ArrayModule.Filter<string>((FSharpFunc<string, bool>) new UnifiedPlcIngestor.ExtensionsFilter(exts), allFiles);
  }

  /// <summary>
  /// Common tail of the non-.xgwx branches. It appends parser errors to warnings, snapshots the
  /// list and strips the IL. isLsVendor comes from an exact, case-sensitive match of vendorFamily
  /// with "LS". The miss count is fixed at 0, and TError only fills the Result's error type, since
  /// this always returns Ok.
  /// </summary>
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, TError> BuildIngestedProject<TError>(
    string formatKey,
    string vendorFamily,
    List<string> warnings,
    FSharpList<string> fileNames,
    Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> slotMap,
    FSharpList<XgkSlotConfig.Slot> xgkSlots,
    LsplcParseResult parseRes,
    FSharpList<Tuple<string, FSharpList<Rung>>> rungs)
  {
    // Errors go after any warnings the converters already added, so the record holds one ordered
    // list.
    FSharpList<string> fsharpList = parseRes.ErrorList;
    for (FSharpList<string> tailOrNull = fsharpList.TailOrNull; tailOrNull != null; tailOrNull = fsharpList.TailOrNull)
    {
      string headOrDefault = fsharpList.HeadOrDefault;
      warnings.Add(headOrDefault);
      fsharpList = tailOrNull;
    }
    return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, TError>.NewOk(new UnifiedPlcIngestor.IngestedPlcProject(formatKey, vendorFamily, string.Equals(vendorFamily, "LS"), UnifiedPlcIngestor.stripUnusedPouIl(parseRes), rungs, fileNames, SeqModule.ToList<string>((IEnumerable<string>) warnings), slotMap, xgkSlots, 0));
  }

  /// <summary>
  /// Path-based .xgwx ingest, which requires exactly one .xgwx file. Zero files give an error, and
  /// more than one gives a CAPABILITY_UNSUPPORTED error listing their names; files with other
  /// extensions are ignored here. The single file is parsed with parseFileDetailed and passed on
  /// with just its name as the detected-file list.
  /// </summary>
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> IngestXgwxFiles(
    string[] allFiles,
    List<string> warnings,
    Unit unitVar)
  {
    string[] array = UnifiedPlcIngestor.FilterFilesByExtensions(allFiles, FSharpList<string>.Cons(".xgwx", FSharpList<string>.Empty));
    // Only files with the .xgwx extension are counted; other entries in allFiles play no part
    // here.
    if (array.Length == 0)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No LS ELECTRIC XG5000 (.xgwx) file found. Only the .xgwx extension is currently enabled (this format is not open yet).");
    if (array.Length > 1)
    {
      if (array == null)
        throw new ArgumentNullException("array");
      string[] strArray = new string[array.Length];
      for (int index = 0; index < strArray.Length; ++index)
        strArray[index] = Path.GetFileName(array[index]);
      // Example: files a.xgwx and b.xgwx put the count 2 and the list "a.xgwx, b.xgwx" into the
      // message.
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, string>>("CAPABILITY_UNSUPPORTED: Multiple .xgwx project files (%P() files: %P()) are not supported in a single conversion call because each .xgwx archive defines an independent PLC CPU rack and address space. Upload one .xgwx file per call.", new object[2]
      {
        (object) array.Length,
        (object) StringModule.Concat(", ", (IEnumerable<string>) strArray)
      }, (Type[]) null)));
    }
    // Only the bare file name goes into the detected-file list, not the full path.
    string fileName = Path.GetFileName(array[0]);
    FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> detailedResult = XgwxDirectParser.parseFileDetailed(array[0]);
    // Tag 0 is Ok; any other tag carries the parser's error text, which is returned unchanged.
    if (detailedResult.Tag != 0)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(detailedResult.ErrorValue);
    return UnifiedPlcIngestor.buildXgwxIngestedProject(FSharpList<string>.Cons(fileName, FSharpList<string>.Empty), detailedResult.ResultValue, warnings);
  }

  /// <summary>
  /// Finds the folder that holds a TIA export and parses it. The station root is rootDir if it
  /// directly has "Program blocks" or "PLC tags", else the first subdirectory at any depth that has
  /// either, else a staging folder built from the loose .xml files. Tags and project data come from
  /// SiemensTiaAdapter. IR rungs come only from a "Program blocks" folder; without one the rung
  /// list is empty.
  /// </summary>
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> IngestSiemensTiaFolder(
    string formatKey,
    string vendorFamily,
    string rootDir,
    string[] allFiles,
    List<string> warnings,
    FSharpList<string> fileNames,
    Unit unitVar)
  {
    string stationRootDir = rootDir;
    // rootDir itself is the station root when it directly holds either export folder.
    if (!Directory.Exists(Path.Combine(rootDir, "Program blocks")) && !Directory.Exists(Path.Combine(rootDir, "PLC tags")))
    {
      // GetDirectories with AllDirectories includes nested folders, so an export placed one or
      // more levels down is still found; the first hit in enumeration order wins.
      FSharpOption<string> fsharpOption = ArrayModule.TryFind<string>(UnifiedPlcIngestor.SiemensTiaFolderTest.Instance, Directory.GetDirectories(rootDir, "*", SearchOption.AllDirectories));
      if (fsharpOption != null)
      {
        stationRootDir = fsharpOption.Value;
      }
      else
      {
        // No export layout was found, so one is assembled under rootDir/_tia_staged with both
        // expected subfolders; CreateDirectory does nothing when a folder already exists.
        string path2 = Path.Combine(rootDir, "_tia_staged");
        string path = Path.Combine(path2, "Program blocks");
        string path2_1 = Path.Combine(path2, "PLC tags");
        Directory.CreateDirectory(path);
        Directory.CreateDirectory(path2_1);
        // Every .xml file in allFiles is routed, whatever subfolder it came from.
        foreach (string str in UnifiedPlcIngestor.FilterFilesByExtensions(allFiles, FSharpList<string>.Cons(".xml", FSharpList<string>.Empty)))
        {
          string head = UnifiedPlcIngestor.readHeadText(str, 8192);
          // Routing reads the text readHeadText returns for an 8192 limit: a header that mentions
          // SW.Tags or TagTable goes to "PLC tags", and every other .xml file goes to "Program
          // blocks".
          string targetDir = head.Contains("SW.Tags", StringComparison.OrdinalIgnoreCase) || head.Contains("TagTable", StringComparison.OrdinalIgnoreCase) ? path2_1 : path;
          // Copies flatten the subfolders and overwrite, so when two .xml files share a name only
          // the one copied last remains.
          global::System.IO.File.Copy(str, Path.Combine(targetDir, Path.GetFileName(str)), true);
        }
        stationRootDir = path2;
      }
    }
    // Adapter errors are returned unchanged; the station root picked above is the only folder the
    // adapter sees.
    FSharpResult<LsplcParseResult, string> fsharpResult = SiemensTiaAdapter.parseProject(stationRootDir);
    if (fsharpResult.Tag != 0)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
    LsplcParseResult resultValue = fsharpResult.ResultValue;
    // Rung conversion reads "Program blocks" directly and adds its warnings to the shared list; a
    // station root that holds only "PLC tags" gets no rungs.
    FSharpList<Tuple<string, FSharpList<Rung>>> rungs = !Directory.Exists(Path.Combine(stationRootDir, "Program blocks")) ? FSharpList<Tuple<string, FSharpList<Rung>>>.Empty : ArrayModule.ToList<Tuple<string, FSharpList<Rung>>>(SiemensXmlToIrRung.convertProjectFromFolderWithWarnings(stationRootDir, warnings));
    return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
  }

  /// <summary>
  /// Fuji project or station parse. Station markers are CROSSREF.CSV files and .st1 files, and
  /// their distinct parent folders decide between a single-station parse and a whole-project parse.
  /// A POE folder at rootDir or rootDir/1/2 always means a project parse. Example: two .st1 files
  /// in one folder give one distinct folder, so parseStation runs on that folder; markers spread
  /// over two folders give parseProject(rootDir).
  /// </summary>
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> IngestFujiProject(
    string formatKey,
    string vendorFamily,
    string rootDir,
    string[] allFiles,
    List<string> warnings,
    FSharpList<string> fileNames,
    Unit unitVar)
  {
    string[] stationFiles = ArrayModule.Filter<string>(UnifiedPlcIngestor.CrossrefOrSt1FileTest.Instance, allFiles);
    string[] stationDirs = new string[stationFiles.Length];
    for (int index = 0; index < stationDirs.Length; ++index)
      stationDirs[index] = Path.GetDirectoryName(stationFiles[index]);
    // Distinct uses ordinal string equality and keeps first occurrences, so one folder with many
    // marker files counts once.
    string[] stationRootDirs = ArrayModule.Distinct<string>(stationDirs);
    FSharpResult<LsplcParseResult, string> fsharpResult;
    // A POE folder directly under rootDir, or under rootDir/1/2, marks a full project layout and
    // takes precedence over the station-folder count.
    if (Directory.Exists(Path.Combine(rootDir, "POE")) || Directory.Exists(Path.Combine(rootDir, "1", "2", "POE")))
      fsharpResult = FujiPlcAdapter.parseProject(rootDir);
    else
      fsharpResult = stationRootDirs.Length == 1 ? FujiPlcAdapter.parseStation(stationRootDirs[0]) : FujiPlcAdapter.parseProject(rootDir);
    if (fsharpResult.Tag != 0)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
    LsplcParseResult resultValue = fsharpResult.ResultValue;
    // Rungs are grouped per POU using the FB type map from the same parse; the grouping writes its
    // warnings to the shared list.
    FSharpList<Tuple<string, FSharpList<Rung>>> rungs = FujiToIrRung.groupByPouWithWarnings(resultValue.FbTypeMap, resultValue.RungList, warnings);
    return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
  }

  /// <summary>
  /// Dispatches a resolved format key to its adapter and IR converter, with no opening checks of
  /// its own; runSingleVendor is the guarded entry. Each branch picks its input file or files from
  /// allFiles and returns the adapter's error text unchanged on failure. On success it finishes
  /// through BuildIngestedProject, except ls-xgwx, which goes through IngestXgwxFiles. The
  /// detected-file list holds the bare names of all files given, not only the file parsed.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1, 1, 1, 1})]
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> runSingleVendorUnchecked(
    string formatKey,
    string vendorFamily,
    string rootDir,
    string[] allFiles,
    List<string> warnings)
  {
    // Null allFiles throws before any branch runs; an empty array is left to each branch's own
    // missing-file error.
    if (allFiles == null)
      throw new ArgumentNullException("array");
    string[] array = new string[allFiles.Length];
    for (int index = 0; index < array.Length; ++index)
      array[index] = Path.GetFileName(allFiles[index]);
    FSharpList<string> fileNames = ArrayModule.ToList<string>(array);
    // ls-xgwx ignores fileNames and builds its own one-item list from the chosen file.
    if (string.Equals(formatKey, "ls-xgwx"))
      return UnifiedPlcIngestor.IngestXgwxFiles(allFiles, warnings, (Unit) null);
    // The four other LS keys take the first entry of allFiles, whatever its extension, and parse
    // it through the command-line adapter; an empty array gives the missing-file error.
    if (string.Equals(formatKey, "ls-lsplc") || string.Equals(formatKey, "ls-xgk") || string.Equals(formatKey, "ls-xgi") || string.Equals(formatKey, "ls-xml"))
    {
      FSharpOption<string> fsharpOption = ArrayModule.TryHead<string>(allFiles);
      if (fsharpOption == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No LS _LSPLC file found.");
      string str = fsharpOption.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = LSXGTAdapter.parseViaCli(str);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      // LS IL conversion writes its warnings straight into the shared list.
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = LsIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    FSharpOption<string> fsharpOption1;
    string str1;
    // The single-file branches below share one pattern: the first file with a listed extension, in
    // allFiles order, is parsed and the others are ignored.
    if (string.Equals(formatKey, "melsec-gx3"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".gx3", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .gx3 file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = MelsecAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = MelsecIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    if (string.Equals(formatKey, "melsec-gxw"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".gxw", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .gxw file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = GxwParser.parseGxw(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = MelsecIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    // All matching .csv files go to the adapter in one call, rather than the first match only.
    if (string.Equals(formatKey, "melsec-csv"))
    {
      string[] array1 = UnifiedPlcIngestor.FilterFilesByExtensions(allFiles, FSharpList<string>.Cons(".csv", FSharpList<string>.Empty));
      if (array1.Length == 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .csv files found.");
      FSharpResult<LsplcParseResult, string> fsharpResult = MelsecCsvAdapter.parseFiles(array1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = MelsecIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    if (string.Equals(formatKey, "siemens-tia"))
      return UnifiedPlcIngestor.IngestSiemensTiaFolder(formatKey, vendorFamily, rootDir, allFiles, warnings, fileNames, (Unit) null);
    // A single STEP 7 text source is parsed on its own; with two or more, the adapter is given
    // rootDir instead of the filtered list.
    if (string.Equals(formatKey, "siemens-step7"))
    {
      string[] array1 = UnifiedPlcIngestor.FilterFilesByExtensions(allFiles, FSharpList<string>.Cons(".awl", FSharpList<string>.Cons(".scl", FSharpList<string>.Cons(".src", FSharpList<string>.Empty))));
      if (array1.Length == 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No STEP 7 (.awl/.scl/.src) files found.");
      FSharpResult<LsplcParseResult, string> fsharpResult = array1.Length != 1 ? Step7AwlAdapter.parseFolder(rootDir) : Step7AwlAdapter.parseFile(array1[0]);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = Step7IlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    if (string.Equals(formatKey, "ab-l5x"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".l5x", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .L5X file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = AbL5xAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = AbIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    if (string.Equals(formatKey, "ab-l5k"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".l5k", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .L5K file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = AbL5kAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = AbIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    if (string.Equals(formatKey, "ab-acd"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".acd", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .ACD file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = AbAcdAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = AbIlToIrRung.convertProject(resultValue, warnings);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    // The Omron converter returns its warnings instead of writing them to the shared list, so they
    // are appended here before BuildIngestedProject snapshots the list.
    if (string.Equals(formatKey, "omron-cxp"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".cxp", FSharpList<string>.Cons(".cxt", FSharpList<string>.Empty)));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .cxp/.cxt file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = OmronAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      Tuple<Tuple<string, FSharpList<Rung>>[], FSharpList<string>> tuple = OmronIlToIrRung.convertProject(resultValue);
      Tuple<string, FSharpList<Rung>>[] items = tuple.Item1;
      FSharpList<string> item2 = tuple.Item2;
      FSharpList<string> fsharpList = item2;
      for (FSharpList<string> tailOrNull = fsharpList.TailOrNull; tailOrNull != null; tailOrNull = fsharpList.TailOrNull)
      {
        string headOrDefault = fsharpList.HeadOrDefault;
        warnings.Add(headOrDefault);
        fsharpList = tailOrNull;
      }
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = ArrayModule.ToList<Tuple<string, FSharpList<Rung>>>(items);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    // Same flow as omron-cxp, with the Sysmac extensions and the Sysmac adapter.
    if (string.Equals(formatKey, "omron-sysmac"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".smc2", FSharpList<string>.Cons(".csm2", FSharpList<string>.Cons(".slr", FSharpList<string>.Empty))));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .smc2/.csm2/.slr file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = OmronSysmacAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      Tuple<Tuple<string, FSharpList<Rung>>[], FSharpList<string>> tuple = OmronIlToIrRung.convertProject(resultValue);
      Tuple<string, FSharpList<Rung>>[] items = tuple.Item1;
      FSharpList<string> item2 = tuple.Item2;
      FSharpList<string> fsharpList = item2;
      for (FSharpList<string> tailOrNull = fsharpList.TailOrNull; tailOrNull != null; tailOrNull = fsharpList.TailOrNull)
      {
        string headOrDefault = fsharpList.HeadOrDefault;
        warnings.Add(headOrDefault);
        fsharpList = tailOrNull;
      }
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = ArrayModule.ToList<Tuple<string, FSharpList<Rung>>>(items);
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    // A .zwt archive is extracted to a folder whose path comes back as the Ok value; without a
    // .zwt file, the loose-file Fuji path is used instead.
    if (string.Equals(formatKey, "fuji-micrex"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".zwt", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return UnifiedPlcIngestor.IngestFujiProject(formatKey, vendorFamily, rootDir, allFiles, warnings, fileNames, (Unit) null);
      string str2 = fsharpOption1.Value;
      // Extraction writes its own warnings to the shared list before parsing starts.
      FSharpResult<string, string> fsharpResult = ZwtExtractor.extract(str2, warnings);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      string resultValue1 = fsharpResult.ResultValue;
      // Once extraction has succeeded, the finally block passes the extracted folder to cleanup on
      // the Ok path, on an early Error return and on an exception alike. On the Ok path cleanup
      // runs after BuildIngestedProject has snapshotted the warnings, so cleanup warnings do not
      // appear in the record.
      try
      {
        FSharpResult<LsplcParseResult, string> fsharpResult1 = FujiPlcAdapter.parseProject(resultValue1);
        if (fsharpResult1.Tag != 0)
          return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult1.ErrorValue);
        LsplcParseResult resultValue2 = fsharpResult1.ResultValue;
        FSharpList<Tuple<string, FSharpList<Rung>>> rungs = FujiToIrRung.groupByPouWithWarnings(resultValue2.FbTypeMap, resultValue2.RungList, warnings);
        return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue2, rungs);
      }
      finally
      {
        ZwtExtractor.cleanup(resultValue1, warnings);
      }
    }
    // Only the first .xml file is parsed as PLCopen. convertAll returns a map keyed by POU name,
    // and MapModule.ToList yields the pairs in key order.
    if (string.Equals(formatKey, "plcopen-xml"))
    {
      fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".xml", FSharpList<string>.Empty));
      if (fsharpOption1 == null)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No PLCopen .xml file found.");
      str1 = fsharpOption1.Value;
      FSharpResult<LsplcParseResult, string> fsharpResult = PlcOpenXmlAdapter.parseFile(str1);
      if (fsharpResult.Tag != 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(fsharpResult.ErrorValue);
      LsplcParseResult resultValue = fsharpResult.ResultValue;
      FSharpList<Tuple<string, FSharpList<Rung>>> rungs = MapModule.ToList<string, FSharpList<Rung>>(PlcOpenToIrRung.convertAll(resultValue.PouList));
      return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, resultValue, rungs);
    }
    // Any key not matched above, including "unsupported" and "unknown-xml", ends here with an
    // error that names the key.
    if (!string.Equals(formatKey, "iec-st"))
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(string.Concat("Unsupported PLC format key: '", formatKey, "'"));
    fsharpOption1 = UnifiedPlcIngestor.FindFileByExtensions(allFiles, FSharpList<string>.Cons(".st", FSharpList<string>.Empty));
    if (fsharpOption1 == null)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No .st file found.");
    str1 = fsharpOption1.Value;
    // .st text is read by the PLCopen adapter's ST entry point and converted with the same PLCopen
    // converter used for XML.
    FSharpResult<LsplcParseResult, string> stResult = PlcOpenXmlAdapter.parseStFile(str1);
    if (stResult.Tag != 0)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(stResult.ErrorValue);
    LsplcParseResult stParsed = stResult.ResultValue;
    FSharpList<Tuple<string, FSharpList<Rung>>> stRungs = MapModule.ToList<string, FSharpList<Rung>>(PlcOpenToIrRung.convertAll(stParsed.PouList));
    return UnifiedPlcIngestor.BuildIngestedProject<string>(formatKey, vendorFamily, warnings, fileNames, new Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>(), FSharpList<XgkSlotConfig.Slot>.Empty, stParsed, stRungs);
  }

  /// <summary>
  /// True when the extension is .xgwx in any letter case: "a.XGWX" passes, "a.xgwx.bak" does not,
  /// and null or blank names are false.
  /// </summary>
  internal static bool hasXgwxExtension(string fileName)
  {
    return !string.IsNullOrWhiteSpace(fileName) && Path.GetExtension(fileName).Equals(".xgwx", StringComparison.OrdinalIgnoreCase);
  }

  /// <summary>
  /// Guarded dispatch: the key must be in openedFormatKeys and every file must carry the .xgwx
  /// extension, otherwise an error is returned before any parsing. An empty file array passes the
  /// ForAll check, so the chosen branch reports its own missing-file error.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1, 1, 1, 1})]
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> runSingleVendor(
    string formatKey,
    string vendorFamily,
    string rootDir,
    string[] allFiles,
    List<string> warnings)
  {
    // The message text is the same whatever key was refused; only the key and family values
    // change.
    if (!UnifiedPlcIngestor.isFormatOpened(formatKey))
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("Vendor/format '%P()' (%P()) is not open yet. Currently only LS ELECTRIC XG5000 (.xgwx) is enabled.", new object[2]
      {
        (object) formatKey,
        (object) vendorFamily
      }, (Type[]) null)));
    if (!ArrayModule.ForAll<string>(UnifiedPlcIngestor.XgwxExtensionTest.Instance, allFiles))
    {
      // ForAll failed, so at least one file lacks .xgwx and Find cannot throw; the first such file
      // in array order is named in the error.
      string fileName = Path.GetFileName(ArrayModule.Find<string>(UnifiedPlcIngestor.NonXgwxFileTest.Instance, allFiles));
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("Only LS ELECTRIC XG5000 (.xgwx) extension is enabled; '" + fileName + "' is not open yet.");
    }
    return UnifiedPlcIngestor.runSingleVendorUnchecked(formatKey, vendorFamily, rootDir, allFiles, warnings);
  }

  /// <summary>
  /// Byte-based ingest for uploads, reached after ingestUploadedFiles has checked that the list is
  /// non-empty and every name ends in .xgwx. A blank or "auto" hint maps to "ls-xgwx", and the
  /// resolved key must be opened. Past that gate the key is not used again: the single file is
  /// always parsed as .xgwx from its bytes. Any exception, including one from the parser, becomes a
  /// "PLC ingest failed" error.
  /// </summary>
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> IngestUploadedFilesForVendor(
    FSharpList<UnifiedPlcIngestor.UploadedPlcFile> files,
    string vendorHint,
    Unit unitVar)
  {
    // Example: null, "" or " AUTO " all become "auto" and then "ls-xgwx"; "LS-XGWX" becomes
    // "ls-xgwx".
    string str2 = string.IsNullOrWhiteSpace(vendorHint) ? "auto" : vendorHint.Trim().ToLowerInvariant();
    string formatKey = string.Equals(str2, "auto") ? "ls-xgwx" : str2;
    if (!UnifiedPlcIngestor.isFormatOpened(formatKey))
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("Vendor/format '" + formatKey + "' (LS) is not open yet. Currently only LS ELECTRIC XG5000 (.xgwx) is enabled.");
    List<string> warnings = new List<string>();
    try
    {
      // Only the file-name part of each upload name is kept, so directory parts sent with an
      // upload never reach the error text or the record.
      FSharpList<string> fileNames = ListModule.Map<UnifiedPlcIngestor.UploadedPlcFile, string>(UnifiedPlcIngestor.UploadedFileNameSelector.Instance, files);
      // Example: three uploads put the count 3 and their names joined with ", " into the message.
      if (files.Length > 1)
      {
        string str5 = StringModule.Concat(", ", (IEnumerable<string>) fileNames);
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, string>>("CAPABILITY_UNSUPPORTED: Multiple .xgwx project files (%P() files: %P()) are not supported in a single conversion call because each .xgwx archive defines an independent PLC CPU rack and address space. Upload one .xgwx file per call.", new object[2]
        {
          (object) files.Length,
          (object) str5
        }, (Type[]) null)));
      }
      // Head would throw on an empty list; ingestUploadedFiles returns an error for that case
      // before this is reached.
      UnifiedPlcIngestor.UploadedPlcFile uploadedPlcFile = files.Head;
      string fileName1 = Path.GetFileName(uploadedPlcFile.uploadName);
      // The parser works from the uploaded bytes, with the bare file name passed alongside.
      FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> detailedResult = XgwxDirectParser.parseBytesDetailed(fileName1, uploadedPlcFile.uploadBytes);
      return detailedResult.Tag == 0 ? UnifiedPlcIngestor.buildXgwxIngestedProject(FSharpList<string>.Cons(fileName1, FSharpList<string>.Empty), detailedResult.ResultValue, warnings) : FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(detailedResult.ErrorValue);
    }
    catch (Exception ex)
    {
      // Exceptions become an Error whose text is the exception message after a fixed prefix, so
      // callers get a Result either way.
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("PLC ingest failed: " + ex.Message);
    }
  }

  /// <summary>
  /// Public entry for uploaded files. Checks run in a fixed order: empty list, then any name with a
  /// blocked extension, which gets the long guidance text, then any name without .xgwx. Only when
  /// all three pass does the byte-based ingest run. Because the blocked check comes first, an
  /// upload that mixes a blocked archive with other files reports the blocked archive.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1})]
  public static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> ingestUploadedFiles(
    FSharpList<UnifiedPlcIngestor.UploadedPlcFile> files,
    string vendorHint)
  {
    if (files.TailOrNull == null)
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("No PLC files provided.");
    FSharpOption<UnifiedPlcIngestor.UploadedPlcFile> fsharpOption1 = ListModule.TryFind<UnifiedPlcIngestor.UploadedPlcFile>(UnifiedPlcIngestor.TiaBlockedUploadTest.Instance, files);
    FSharpOption<UnifiedPlcIngestor.UploadedPlcFile> fsharpOption2;
    UnifiedPlcIngestor.UploadedPlcFile uploadedPlcFile;
    string str1;
    if (fsharpOption1 != null)
    {
      fsharpOption2 = fsharpOption1;
      uploadedPlcFile = fsharpOption2.Value;
      str1 = Path.GetExtension(uploadedPlcFile.uploadName);
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("TIA Portal binary project archive '%P()' (%P()) is not open yet. Currently only LS ELECTRIC XG5000 (.xgwx) files are enabled. %P()", new object[3]
      {
        (object) Path.GetFileName(uploadedPlcFile.uploadName),
        (object) str1,
        (object) "✗ Siemens .zap 프로젝트는 직접 파싱할 수 없습니다.\n\n.zap 은 TIA Portal 압축 프로젝트로 PLC 블록 코드가 독점 바이너리 (.pbb / .rdf / .cfs) 로 저장되어 있어 TIA Portal 없이 해석 불가능합니다.\n\n**두 가지 변환 옵션:**\n\n[A] TIA Portal V16+ 사용 (Openness XML — 완전):\n\u00A0\u00A01. TIA Portal V18 에서 .zap 열기 (Project > Retrieve)\n\u00A0\u00A02. PLC 디바이스 우클릭 → Export sources (Openness)\n\u00A0\u00A03. 'PLC tags' + 'Program blocks' 폴더 포함된 export 결과를 zip 으로 압축 → 첨부\n\n[B] STEP 7 V5 Classic 사용 (텍스트 source — 완전):\n\u00A0\u00A01. STEP 7 Manager 에서 프로젝트 열기\n\u00A0\u00A02. 블록 폴더 우클릭 → Generate Source → .awl 또는 .scl 생성\n\u00A0\u00A03. 그 .awl/.scl 파일 (또는 폴더) 을 첨부"
      }, (Type[]) null)));
    }
    // The first upload in list order without the .xgwx extension is reported; the others are not
    // listed.
    FSharpOption<UnifiedPlcIngestor.UploadedPlcFile> fsharpOption3 = ListModule.TryFind<UnifiedPlcIngestor.UploadedPlcFile>(UnifiedPlcIngestor.NonXgwxUploadTest.Instance, files);
    if (fsharpOption3 != null)
    {
      fsharpOption2 = fsharpOption3;
      uploadedPlcFile = fsharpOption2.Value;
      str1 = Path.GetFileName(uploadedPlcFile.uploadName);
      string extension = Path.GetExtension(str1);
      // A name with no extension shows the whole name in place of the extension; for example,
      // "Makefile" appears in both slots of the message.
      string str3 = !string.IsNullOrEmpty(extension) ? extension : str1;
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("Extension '%P()' ('%P()') is not open yet. Currently only LS ELECTRIC XG5000 (.xgwx) extension is enabled.", new object[2]
      {
        (object) str3,
        (object) str1
      }, (Type[]) null)));
    }
    return UnifiedPlcIngestor.IngestUploadedFilesForVendor(files, vendorHint, (Unit) null);
  }

  /// <summary>
  /// Handles an existing single file. The blocked-extension and .xgwx checks return errors first.
  /// The hint then resolves as in the upload path, and the file runs through runSingleVendor with
  /// vendor family "LS" and its own folder as root.
  /// </summary>
  internal static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> IngestSingleLocalPath(
    string inputPath,
    string vendorHint,
    Unit unitVar)
  {
    string extension = Path.GetExtension(inputPath);
    // Refused before the hint is read, so no hint can route such a file to a parser.
    if (UnifiedPlcIngestor.tiaBlockedExts.Contains(extension))
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("TIA Portal binary project archive '%P()' (%P()) is not open yet. Currently only LS ELECTRIC XG5000 (.xgwx) files are enabled. %P()", new object[3]
      {
        (object) Path.GetFileName(inputPath),
        (object) extension,
        (object) "✗ Siemens .zap 프로젝트는 직접 파싱할 수 없습니다.\n\n.zap 은 TIA Portal 압축 프로젝트로 PLC 블록 코드가 독점 바이너리 (.pbb / .rdf / .cfs) 로 저장되어 있어 TIA Portal 없이 해석 불가능합니다.\n\n**두 가지 변환 옵션:**\n\n[A] TIA Portal V16+ 사용 (Openness XML — 완전):\n\u00A0\u00A01. TIA Portal V18 에서 .zap 열기 (Project > Retrieve)\n\u00A0\u00A02. PLC 디바이스 우클릭 → Export sources (Openness)\n\u00A0\u00A03. 'PLC tags' + 'Program blocks' 폴더 포함된 export 결과를 zip 으로 압축 → 첨부\n\n[B] STEP 7 V5 Classic 사용 (텍스트 source — 완전):\n\u00A0\u00A01. STEP 7 Manager 에서 프로젝트 열기\n\u00A0\u00A02. 블록 폴더 우클릭 → Generate Source → .awl 또는 .scl 생성\n\u00A0\u00A03. 그 .awl/.scl 파일 (또는 폴더) 을 첨부"
      }, (Type[]) null)));
    // Any extension other than .xgwx is refused here, before runSingleVendor repeats the same test
    // on the one-item array.
    if (!UnifiedPlcIngestor.hasXgwxExtension(inputPath))
    {
      string fileName = Path.GetFileName(inputPath);
      string str1 = string.IsNullOrEmpty(extension) ? fileName : extension;
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("Extension '%P()' ('%P()') is not open yet. Currently only LS ELECTRIC XG5000 (.xgwx) extension is enabled.", new object[2]
      {
        (object) str1,
        (object) fileName
      }, (Type[]) null)));
    }
    string hintKey = string.IsNullOrWhiteSpace(vendorHint) ? "auto" : vendorHint.Trim().ToLowerInvariant();
    string formatKey = string.Equals(hintKey, "auto") ? "ls-xgwx" : hintKey;
    List<string> warnings = new List<string>();
    // GetDirectoryName gives null for a root path, which becomes "" so the root argument is never
    // null.
    string directoryName = Path.GetDirectoryName(inputPath);
    string rootDir = directoryName == null ? "" : directoryName;
    try
    {
      // The vendor family is fixed to "LS" whatever key the hint resolved to; the opened-key gate
      // in runSingleVendor still applies.
      return UnifiedPlcIngestor.runSingleVendor(formatKey, "LS", rootDir, new string[1]
      {
        inputPath
      }, warnings);
    }
    catch (Exception ex)
    {
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("PLC ingest failed: " + ex.Message);
    }
  }

  /// <summary>
  /// Public entry for a local path. A blank path, or one that is neither a file nor a folder,
  /// returns an error; a file goes to IngestSingleLocalPath. A folder is listed recursively,
  /// sorted, classified and dispatched. Exceptions on the folder path, including the one
  /// classifyRoot throws for a blocked archive, come back as "PLC directory ingest failed: "
  /// followed by the message.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1})]
  public static FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string> ingestLocalPath(
    string inputPath,
    string vendorHint)
  {
    if (string.IsNullOrWhiteSpace(inputPath))
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("Empty input path.");
    // File.Exists is tested first, so a path that is a file never reaches folder classification.
    if (global::System.IO.File.Exists(inputPath))
      return UnifiedPlcIngestor.IngestSingleLocalPath(inputPath, vendorHint, (Unit) null);
    if (!Directory.Exists(inputPath))
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("Path does not exist: " + inputPath);
    List<string> warnings = new List<string>();
    try
    {
      // Sorting with F# comparison orders the paths ordinally, so every "first matching file"
      // choice downstream is the same from run to run, whatever order the file system returns
      // entries in.
      string[] array = ArrayModule.Sort<string>(Directory.GetFiles(inputPath, "*", SearchOption.AllDirectories));
      // A folder with no files at any depth is an error before classification runs.
      if (array.Length == 0)
        return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("Directory contains no files: " + inputPath);
      // classifyRoot receives the folder itself, so folder-name checks such as "Program blocks"
      // are made directly against inputPath.
      Tuple<string, string> tuple = UnifiedPlcIngestor.classifyRoot(inputPath, array, vendorHint);
      return UnifiedPlcIngestor.runSingleVendor(tuple.Item1, tuple.Item2, inputPath, array, warnings);
    }
    catch (Exception ex)
    {
      return FSharpResult<UnifiedPlcIngestor.IngestedPlcProject, string>.NewError("PLC directory ingest failed: " + ex.Message);
    }
  }

  /// <summary>
  /// Uploaded file as a name plus raw bytes. Equality and ordering are structural: names compare
  /// ordinally first, then the byte arrays with F#'s generic comparison. The hash mixes the bytes
  /// and then the name, using the same scheme as the project hash.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class UploadedPlcFile : IEquatable<UnifiedPlcIngestor.UploadedPlcFile>, IStructuralEquatable, IComparable<UnifiedPlcIngestor.UploadedPlcFile>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string uploadName;
    /// <summary>
    /// The constructor stores the caller's array reference directly, so the caller's array and this
    /// record share content.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal byte[] uploadBytes;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string FileName
    {
      [DebuggerNonUserCode] get
      {
        return uploadName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public byte[] Bytes
    {
      [DebuggerNonUserCode] get
      {
        return uploadBytes;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (UnifiedPlcIngestor.UploadedPlcFile))]
    public UploadedPlcFile(string fileName, byte[] bytes)
    {
      uploadName = fileName;
      uploadBytes = bytes;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UnifiedPlcIngestor.UploadedPlcFile, string>>(new PrintfFormat<FSharpFunc<UnifiedPlcIngestor.UploadedPlcFile, string>, Unit, string, string, UnifiedPlcIngestor.UploadedPlcFile>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by ordinal name first, then by bytes; a null other instance sorts before this one.
    /// </summary>
    public int CompareTo(UnifiedPlcIngestor.UploadedPlcFile obj)
    {
      if (this == null)
        return obj == null ? 0 : -1;
      if (obj == null)
        return 1;
      int num = string.CompareOrdinal(this.uploadName, obj.uploadName);
      if (num != 0)
        return num;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.GenericComparer, this.uploadBytes, obj.uploadBytes);
    }

    public int CompareTo(object obj)
    {
      return ((IComparable<UnifiedPlcIngestor.UploadedPlcFile>) this).CompareTo((UnifiedPlcIngestor.UploadedPlcFile) obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      UnifiedPlcIngestor.UploadedPlcFile uploadedPlcFile = (UnifiedPlcIngestor.UploadedPlcFile) obj;
      if (this == null)
        return uploadedPlcFile == null ? 0 : -1;
      if ((UnifiedPlcIngestor.UploadedPlcFile) obj == null)
        return 1;
      int num = string.CompareOrdinal(this.uploadName, uploadedPlcFile.uploadName);
      return num != 0 ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this.uploadBytes, uploadedPlcFile.uploadBytes);
    }

    /// <summary>
    /// Starts from 0 and folds in the byte-array hash and then the name hash (0 for a null name),
    /// each step computing hash = -1640531527 + (part + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)).
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      int hash = 0;
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.uploadBytes) + ((hash << 6) + (hash >> 2)));
      string name = this.uploadName;
      int num3 = name == null ? 0 : name.GetHashCode();
      hash = -1640531527 + (num3 + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Uses F#'s generic equality comparer so the hash agrees with Equals(object).
    /// </summary>
    public sealed override int GetHashCode()
    {
      return ((IStructuralEquatable) this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The supplied comparer is applied to the byte arrays only; names always compare ordinally.
    /// </summary>
    public bool Equals(UnifiedPlcIngestor.UploadedPlcFile obj, IEqualityComparer comp)
    {
      return this != null ? obj != null && string.Equals(this.uploadName, obj.uploadName) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.uploadBytes, obj.uploadBytes) : obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      UnifiedPlcIngestor.UploadedPlcFile uploadedPlcFile = obj as UnifiedPlcIngestor.UploadedPlcFile;
      return uploadedPlcFile != null && this.Equals(uploadedPlcFile, comp);
    }

    /// <summary>
    /// ER equality compares byte arrays item by item, so two uploads with the same name and the
    /// same content are equal even when they hold different array instances.
    /// </summary>
    public bool Equals(UnifiedPlcIngestor.UploadedPlcFile obj)
    {
      return this != null ? obj != null && string.Equals(this.uploadName, obj.uploadName) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(this.uploadBytes, obj.uploadBytes) : obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      UnifiedPlcIngestor.UploadedPlcFile uploadedPlcFile = obj as UnifiedPlcIngestor.UploadedPlcFile;
      return uploadedPlcFile != null && this.Equals(uploadedPlcFile);
    }
  }

  /// <summary>
  /// Descriptive record for one vendor format: key, vendor, display name, extensions and
  /// description. Comparison goes key first through CompareVendorFormatSpecs. The hash folds the
  /// same fields in reverse order, starting from the description, so equal specs hash equally.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class VendorFormatSpec : IEquatable<UnifiedPlcIngestor.VendorFormatSpec>, IStructuralEquatable, IComparable<UnifiedPlcIngestor.VendorFormatSpec>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string specKey;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string specVendor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string specDisplayName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> specExtensions;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string specDescription;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Key
    {
      [DebuggerNonUserCode] get
      {
        return specKey;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Vendor
    {
      [DebuggerNonUserCode] get
      {
        return specVendor;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string DisplayName
    {
      [DebuggerNonUserCode] get
      {
        return specDisplayName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpList<string> Extensions
    {
      [DebuggerNonUserCode] get
      {
        return specExtensions;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Description
    {
      [DebuggerNonUserCode] get
      {
        return specDescription;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (UnifiedPlcIngestor.VendorFormatSpec))]
    public VendorFormatSpec(
      string key,
      string vendor,
      string displayName,
      FSharpList<string> extensions,
      string description)
    {
      specKey = key;
      specVendor = vendor;
      specDisplayName = displayName;
      specExtensions = extensions;
      specDescription = description;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UnifiedPlcIngestor.VendorFormatSpec, string>>(new PrintfFormat<FSharpFunc<UnifiedPlcIngestor.VendorFormatSpec, string>, Unit, string, string, UnifiedPlcIngestor.VendorFormatSpec>("%+A")).Invoke(this);
    }

    public int CompareTo(UnifiedPlcIngestor.VendorFormatSpec obj)
    {
      return this != null ? (obj != null ? UnifiedPlcIngestor.CompareVendorFormatSpecs(this, obj, (Unit) null) : 1) : (obj == null ? 0 : -1);
    }

    public int CompareTo(object obj)
    {
      return ((IComparable<UnifiedPlcIngestor.VendorFormatSpec>) this).CompareTo((UnifiedPlcIngestor.VendorFormatSpec) obj);
    }

    /// <summary>
    /// The IStructuralComparable path handles null on either side the same way CompareTo does, then
    /// compares fields through CompareVendorFormatSpecsWithComparer with the given comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      UnifiedPlcIngestor.VendorFormatSpec vendorFormatSpec = (UnifiedPlcIngestor.VendorFormatSpec) obj;
      if (this == null)
        return vendorFormatSpec == null ? 0 : -1;
      return (UnifiedPlcIngestor.VendorFormatSpec) obj != null ? UnifiedPlcIngestor.CompareVendorFormatSpecsWithComparer(comp, this, vendorFormatSpec, (Unit) null) : 1;
    }

    /// <summary>
    /// Same fold as the other hashes in this file, beginning with the description and ending with
    /// the key; null strings contribute 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      int hash = 0;
      string description = this.specDescription;
      int num4 = description == null ? 0 : description.GetHashCode();
      hash = -1640531527 + (num4 + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (this.specExtensions.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      string displayName = this.specDisplayName;
      int num5 = displayName == null ? 0 : displayName.GetHashCode();
      hash = -1640531527 + (num5 + ((hash << 6) + (hash >> 2)));
      string vendor = this.specVendor;
      int num7 = vendor == null ? 0 : vendor.GetHashCode();
      hash = -1640531527 + (num7 + ((hash << 6) + (hash >> 2)));
      string key = this.specKey;
      int num9 = key == null ? 0 : key.GetHashCode();
      hash = -1640531527 + (num9 + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    public sealed override int GetHashCode()
    {
      return ((IStructuralEquatable) this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Strings compare ordinally here; only the extension lists go through the supplied comparer.
    /// </summary>
    public bool Equals(UnifiedPlcIngestor.VendorFormatSpec obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        return obj != null && string.Equals(this.specKey, obj.specKey) && (string.Equals(this.specVendor, obj.specVendor) && (string.Equals(this.specDisplayName, obj.specDisplayName) && this.specExtensions.Equals((object) obj.specExtensions, comp))) && string.Equals(this.specDescription, obj.specDescription);
      }
      else
      {
        if (obj != null)
          return false;
        return true;
      }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      UnifiedPlcIngestor.VendorFormatSpec obj1 = obj as UnifiedPlcIngestor.VendorFormatSpec;
      return obj1 != null && this.Equals(obj1, comp);
    }

    public bool Equals(UnifiedPlcIngestor.VendorFormatSpec obj)
    {
      if (this != null)
      {
        return obj != null && string.Equals(this.specKey, obj.specKey) && (string.Equals(this.specVendor, obj.specVendor) && (string.Equals(this.specDisplayName, obj.specDisplayName) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.specExtensions, obj.specExtensions))) && string.Equals(this.specDescription, obj.specDescription);
      }
      else
      {
        if (obj != null)
          return false;
        return true;
      }
    }

    public sealed override bool Equals(object obj)
    {
      UnifiedPlcIngestor.VendorFormatSpec vendorFormatSpec = obj as UnifiedPlcIngestor.VendorFormatSpec;
      return vendorFormatSpec != null && this.Equals(vendorFormatSpec);
    }
  }

  /// <summary>
  /// Result of one ingest. It holds the resolved key and family, the IL-stripped parse result, IR
  /// rungs per POU as (name, rungs) pairs, bare input file names, a warnings snapshot, and LS slot
  /// data that non-.xgwx paths leave empty. The record supports equality but not ordering, and its
  /// equality goes through IngestedPlcProjectEquals.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class IngestedPlcProject : IEquatable<UnifiedPlcIngestor.IngestedPlcProject>, IStructuralEquatable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string formatKey;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string vendorFamily;
    /// <summary>
    /// Always true on the .xgwx path; on the other paths it is true only when vendorFamily is
    /// exactly "LS".
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool isLsVendor;
    /// <summary>
    /// Parse result whose per-POU instruction lists and raw rung list were emptied by
    /// stripUnusedPouIl.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal LsplcParseResult parseResult;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<string, FSharpList<Rung>>> rungsPerPou;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> detectedFileList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> warningList;
    /// <summary>
    /// Keyed by an int pair; non-.xgwx paths store a new empty dictionary.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> slotMapByKey;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<XgkSlotConfig.Slot> xgkSlotList;
    /// <summary>
    /// The .xgwx path fills this from det.Revision; BuildIngestedProject always sets 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int xgkSlotMissTotal;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string FormatKey
    {
      [DebuggerNonUserCode] get
      {
        return formatKey;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string VendorFamily
    {
      [DebuggerNonUserCode] get
      {
        return vendorFamily;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool IsLsVendor
    {
      [DebuggerNonUserCode] get
      {
        return isLsVendor;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public LsplcParseResult ParseResult
    {
      [DebuggerNonUserCode] get
      {
        return parseResult;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<Tuple<string, FSharpList<Rung>>> RungsByPou
    {
      [DebuggerNonUserCode] get
      {
        return rungsPerPou;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<string> DetectedFiles
    {
      [DebuggerNonUserCode] get
      {
        return detectedFileList;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpList<string> Warnings
    {
      [DebuggerNonUserCode] get
      {
        return warningList;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> XgwxSlotMap
    {
      [DebuggerNonUserCode] get
      {
        return slotMapByKey;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpList<XgkSlotConfig.Slot> XgkSlots
    {
      [DebuggerNonUserCode] get
      {
        return xgkSlotList;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public int XgkSlotMissCount
    {
      [DebuggerNonUserCode] get
      {
        return xgkSlotMissTotal;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (UnifiedPlcIngestor.IngestedPlcProject))]
    public IngestedPlcProject(
      string formatKey,
      string vendorFamily,
      bool isLsVendor,
      LsplcParseResult parseResult,
      FSharpList<Tuple<string, FSharpList<Rung>>> rungsByPou,
      FSharpList<string> detectedFiles,
      FSharpList<string> warnings,
      Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> xgwxSlotMap,
      FSharpList<XgkSlotConfig.Slot> xgkSlots,
      int xgkSlotMissCount)
    {
      this.formatKey = formatKey;
      this.vendorFamily = vendorFamily;
      this.isLsVendor = isLsVendor;
      this.parseResult = parseResult;
      this.rungsPerPou = rungsByPou;
      this.detectedFileList = detectedFiles;
      this.warningList = warnings;
      this.slotMapByKey = xgwxSlotMap;
      this.xgkSlotList = xgkSlots;
      this.xgkSlotMissTotal = xgkSlotMissCount;
    }

    /// <summary>
    /// Prints the record with F#'s %+A structured formatting, so field names appear in the output.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UnifiedPlcIngestor.IngestedPlcProject, string>>(new PrintfFormat<FSharpFunc<UnifiedPlcIngestor.IngestedPlcProject, string>, Unit, string, string, UnifiedPlcIngestor.IngestedPlcProject>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      return this != null ? UnifiedPlcIngestor.GetIngestedPlcProjectHash(comp, this, (Unit) null) : 0;
    }

    public sealed override int GetHashCode()
    {
      return ((IStructuralEquatable) this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The comparer is not consulted; the key, family and flag checks are repeated inside
    /// IngestedPlcProjectEquals along with the remaining fields.
    /// </summary>
    public bool Equals(UnifiedPlcIngestor.IngestedPlcProject obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      return obj != null && string.Equals(this.formatKey, obj.formatKey) && (string.Equals(this.vendorFamily, obj.vendorFamily) && this.isLsVendor == obj.isLsVendor) && UnifiedPlcIngestor.IngestedPlcProjectEquals(this, obj, (Unit) null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      UnifiedPlcIngestor.IngestedPlcProject obj1 = obj as UnifiedPlcIngestor.IngestedPlcProject;
      return obj1 != null && this.Equals(obj1, comp);
    }

    public bool Equals(UnifiedPlcIngestor.IngestedPlcProject obj)
    {
      if (this == null)
        return obj == null;
      return obj != null && UnifiedPlcIngestor.IngestedPlcProjectEquals(this, obj, (Unit) null);
    }

    public sealed override bool Equals(object obj)
    {
      UnifiedPlcIngestor.IngestedPlcProject ingestedPlcProject = obj as UnifiedPlcIngestor.IngestedPlcProject;
      return ingestedPlcProject != null && this.Equals(ingestedPlcProject);
    }
  }

  /// <summary>
  /// Segment predicate for sanitizeFileNameRel: false for ".", ".." and any segment containing ':',
  /// which removes drive prefixes such as "C:". A segment like "a:b" is dropped whole.
  /// </summary>
  [Serializable]
  internal sealed class PathSegmentFilter : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal PathSegmentFilter()
    {
    }

    public override bool Invoke(string p)
    {
      if (!string.Equals(p, ".") && !string.Equals(p, ".."))
        return !p.Contains(':');
      return false;
    }

    internal static readonly UnifiedPlcIngestor.PathSegmentFilter Instance = new UnifiedPlcIngestor.PathSegmentFilter();
  }

  [Serializable]
  internal sealed class InvalidFileNameCharReplacer : FSharpFunc<char, char>
  {
    [DebuggerNonUserCode]
    internal InvalidFileNameCharReplacer()
    {
    }

    /// <summary>
    /// Maps one character to '_' when Path.GetInvalidFileNameChars lists it. The set is fetched on
    /// each call and differs by platform, so Unix replaces fewer characters than Windows.
    /// </summary>
    public override char Invoke(char c)
    {
      char[] invalidChars = Path.GetInvalidFileNameChars();
      return Array.IndexOf(invalidChars, c) >= 0 ? '_' : c;
    }

    internal static readonly UnifiedPlcIngestor.InvalidFileNameCharReplacer Instance = new UnifiedPlcIngestor.InvalidFileNameCharReplacer();
  }

  [Serializable]
  internal sealed partial class ExtensionFilter : FSharpFunc<string, bool>
  {
    public string ext;

    [DebuggerNonUserCode]
    internal ExtensionFilter(string ext)
    {
      this.ext = ext;
    }
    /// <summary>
    /// Compares the file's extension, dot included, with the stored ext, ignoring case.
    /// </summary>
    public override bool Invoke(string f)
    {
      return Path.GetExtension(f).Equals(this.ext, StringComparison.OrdinalIgnoreCase);
    }
  }

  [Serializable]
  internal sealed class LsplcFileFilter : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal LsplcFileFilter()
    {
    }

    /// <summary>
    /// Delegates to isLsLsplcFile so the test can be passed to ArrayModule.TryFind.
    /// </summary>
    public override bool Invoke(string f)
    {
      return UnifiedPlcIngestor.isLsLsplcFile(f);
    }

    internal static readonly UnifiedPlcIngestor.LsplcFileFilter Instance = new UnifiedPlcIngestor.LsplcFileFilter();
  }

  [Serializable]
  internal sealed class PouInstructionStripper : FSharpFunc<ProgramUnitDef, ProgramUnitDef>
  {
    [DebuggerNonUserCode]
    internal PouInstructionStripper()
    {
    }

    /// <summary>
    /// Rebuilds the POU with only its name and an empty instruction list.
    /// </summary>
    public override ProgramUnitDef Invoke(ProgramUnitDef p)
    {
      return new ProgramUnitDef(p.name, FSharpList<IlInstruction>.Empty);
    }

    internal static readonly UnifiedPlcIngestor.PouInstructionStripper Instance = new UnifiedPlcIngestor.PouInstructionStripper();
  }

  /// <summary>
  /// The stored value is the file path under test, since ExtensionsAnyFilter passes f; Invoke
  /// compares that path's extension with each candidate extension from the list.
  /// </summary>
  [Serializable]
  internal sealed class PathExtensionMatcher : FSharpFunc<string, bool>
  {
    public string extension;

    [DebuggerNonUserCode]
    internal PathExtensionMatcher(string extension)
    {
      this.extension = extension;
    }

    public override bool Invoke(string candidate)
    {
      return Path.GetExtension(this.extension).Equals(candidate, StringComparison.OrdinalIgnoreCase);
    }
  }

  [Serializable]
  internal sealed partial class ExtensionsAnyFilter : FSharpFunc<string, bool>
  {
    public FSharpList<string> exts;

    [DebuggerNonUserCode]
    internal ExtensionsAnyFilter(FSharpList<string> exts)
    {
      this.exts = exts;
    }
    /// <summary>
    /// True when any listed extension matches f's extension; for example, [".cxp"; ".cxt"] accepts
    /// "A.CXT".
    /// </summary>
    public override bool Invoke(string f)
    {
      return ListModule.Exists<string>((FSharpFunc<string, bool>) new UnifiedPlcIngestor.PathExtensionMatcher(f), this.exts);
    }
  }

  /// <summary>
  /// Same test as PathExtensionMatcher, used by ExtensionsFilter: the stored value is the file
  /// path, and each candidate is a list entry.
  /// </summary>
  [Serializable]
  internal sealed class PathExtensionEqualityMatcher : FSharpFunc<string, bool>
  {
    public string extension;

    [DebuggerNonUserCode]
    internal PathExtensionEqualityMatcher(string extension)
    {
      this.extension = extension;
    }

    public override bool Invoke(string candidate)
    {
      return Path.GetExtension(this.extension).Equals(candidate, StringComparison.OrdinalIgnoreCase);
    }
  }

  [Serializable]
  internal sealed partial class ExtensionsFilter : FSharpFunc<string, bool>
  {
    public FSharpList<string> exts;

    [DebuggerNonUserCode]
    internal ExtensionsFilter(FSharpList<string> exts)
    {
      this.exts = exts;
    }
    /// <summary>
    /// Keeps f when any listed extension equals its extension, ignoring case.
    /// </summary>
    public override bool Invoke(string f)
    {
      return ListModule.Exists<string>((FSharpFunc<string, bool>) new UnifiedPlcIngestor.PathExtensionEqualityMatcher(f), this.exts);
    }
  }

  [Serializable]
  internal sealed class SiemensTiaFolderTest : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal SiemensTiaFolderTest()
    {
    }

    /// <summary>
    /// True for a folder that has a "Program blocks" or a "PLC tags" subfolder. Names are combined
    /// as given, so case sensitivity follows the file system.
    /// </summary>
    public override bool Invoke(string d)
    {
      return Directory.Exists(Path.Combine(d, "Program blocks")) || Directory.Exists(Path.Combine(d, "PLC tags"));
    }

    internal static readonly UnifiedPlcIngestor.SiemensTiaFolderTest Instance = new UnifiedPlcIngestor.SiemensTiaFolderTest();
  }

  [Serializable]
  internal sealed class CrossrefOrSt1FileTest : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal CrossrefOrSt1FileTest()
    {
    }

    /// <summary>
    /// Marks Fuji station files: the exact name CROSSREF.CSV in any letter case, or any file with
    /// the .st1 extension.
    /// </summary>
    public override bool Invoke(string f)
    {
      return Path.GetFileName(f).Equals("CROSSREF.CSV", StringComparison.OrdinalIgnoreCase) || Path.GetExtension(f).Equals(".st1", StringComparison.OrdinalIgnoreCase);
    }

    internal static readonly UnifiedPlcIngestor.CrossrefOrSt1FileTest Instance = new UnifiedPlcIngestor.CrossrefOrSt1FileTest();
  }

  [Serializable]
  internal sealed class XgwxExtensionTest : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal XgwxExtensionTest()
    {
    }

    /// <summary>
    /// Wraps hasXgwxExtension for ArrayModule.ForAll.
    /// </summary>
    public override bool Invoke(string fileName)
    {
      return UnifiedPlcIngestor.hasXgwxExtension(fileName);
    }

    internal static readonly UnifiedPlcIngestor.XgwxExtensionTest Instance = new UnifiedPlcIngestor.XgwxExtensionTest();
  }

  [Serializable]
  internal sealed class NonXgwxFileTest : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal NonXgwxFileTest()
    {
    }

    /// <summary>
    /// Negation of hasXgwxExtension, used to find the first file that is not .xgwx.
    /// </summary>
    public override bool Invoke(string f)
    {
      return !UnifiedPlcIngestor.hasXgwxExtension(f);
    }

    internal static readonly UnifiedPlcIngestor.NonXgwxFileTest Instance = new UnifiedPlcIngestor.NonXgwxFileTest();
  }

  [Serializable]
  internal sealed class TiaBlockedUploadTest : FSharpFunc<UnifiedPlcIngestor.UploadedPlcFile, bool>
  {
    [DebuggerNonUserCode]
    internal TiaBlockedUploadTest()
    {
    }

    /// <summary>
    /// Tests the uploaded name's extension against tiaBlockedExts, using that set's own comparer.
    /// </summary>
    public override bool Invoke(UnifiedPlcIngestor.UploadedPlcFile f)
    {
      return UnifiedPlcIngestor.tiaBlockedExts.Contains(Path.GetExtension(f.uploadName));
    }

    internal static readonly UnifiedPlcIngestor.TiaBlockedUploadTest Instance = new UnifiedPlcIngestor.TiaBlockedUploadTest();
  }

  [Serializable]
  internal sealed class NonXgwxUploadTest : FSharpFunc<UnifiedPlcIngestor.UploadedPlcFile, bool>
  {
    [DebuggerNonUserCode]
    internal NonXgwxUploadTest()
    {
    }

    /// <summary>
    /// True for any upload whose name lacks .xgwx, including null or blank names.
    /// </summary>
    public override bool Invoke(UnifiedPlcIngestor.UploadedPlcFile f)
    {
      return !UnifiedPlcIngestor.hasXgwxExtension(f.uploadName);
    }

    internal static readonly UnifiedPlcIngestor.NonXgwxUploadTest Instance = new UnifiedPlcIngestor.NonXgwxUploadTest();
  }

  [Serializable]
  internal sealed class UploadedFileNameSelector : FSharpFunc<UnifiedPlcIngestor.UploadedPlcFile, string>
  {
    [DebuggerNonUserCode]
    internal UploadedFileNameSelector()
    {
    }

    /// <summary>
    /// Keeps only the file-name part, dropping any directory part of the upload name.
    /// </summary>
    public override string Invoke(UnifiedPlcIngestor.UploadedPlcFile f)
    {
      return Path.GetFileName(f.uploadName);
    }

    internal static readonly UnifiedPlcIngestor.UploadedFileNameSelector Instance = new UnifiedPlcIngestor.UploadedFileNameSelector();
  }
}
}
