/*
 * Turns the bytes of an LS .xgwx or .xml project into a parse result, decoding tags, program units
 * and ladder rungs straight from the project XML. The parseFile and parseBytes entry points lead
 * to parseBytesDetailed, which checks the size, extracts the XML text and hands it to
 * BuildDetailedResult. That method loads the project context, merges tags from three sources
 * through AddUniqueTags, indexes them by symbol and address, and passes the index to
 * tryDecodePous, which decodes each POU. One warnings list is shared along the whole path and is
 * copied into the final result, and decoding failures come back as warnings or error results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Classifier;

namespace Melronor.PlcReverse.Ingestion;

public static partial class XgwxDirectParser {

    /// <summary>
    /// TryPick returns the first Some that PrefixLineMatcher yields for the lines, and an F# None
    /// option is null, so the null test is the "no match" case, which gives an empty string.
    /// </summary>
    internal static string FirstLineWithPrefix(string[] lines, string prefix) {
        FSharpOption<string> match = ArrayModule.TryPick<string, string>(new XgwxDirectParser.PrefixLineMatcher(prefix), lines);

        if (match != null) {
            return match.Value;
        } else {
            return "";
        }
    }

    /// <summary>
    /// Returns the decoded program units and, separately, the rungs per POU, both in document
    /// order. A POU with rungs gets an empty instruction list, so no unit carries both. A POU from
    /// which nothing was decoded is left out, unless a rung decoder at least recognised its data.
    /// </summary>
    [CompilationArgumentCounts([1, 1, 1, 1, 1])]
    internal static Tuple<FSharpList<ProgramUnitDef>, FSharpList<Tuple<string, FSharpList<Rung>>>> tryDecodePous(XDocument doc, Dictionary<string, NormalizedTag> tagBySymbol, Dictionary<string, string> fbInstanceTypes, HashSet<string> boolVarNames, List<string> warnings) {

        List<ProgramUnitDef> pous = new List<ProgramUnitDef>();
        List<Tuple<string, FSharpList<Rung>>> rungsByPou = new List<Tuple<string, FSharpList<Rung>>>();
        // containerKinds is a subset of pouKinds; both go to the element filter, and
        // containerKinds is reused below to count rungs for the loss warning.
        FSharpSet<string> pouKinds = new FSharpSet<string>(new[] { "Program", "UserFunction", "UserFunctionBlock", "Function", "FunctionBlock", "LDProgram", "ST_Program", "LDRoutine" });
        FSharpSet<string> containerKinds = new FSharpSet<string>(new[] { "Program", "UserFunction", "UserFunctionBlock", "Function", "FunctionBlock" });
        FSharpList<XElement> pouElements = SeqModule.ToList<XElement>(SeqModule.Filter<XElement>(new XgwxDirectParser.IsRoutineOrProgramContainer(pouKinds, containerKinds), doc.Descendants()));

        foreach (XElement pouElement in pouElements) {

            string pouName;
            XAttribute nameAttribute = pouElement.Attribute(XName.Get("Name"));

            // Name order: the trimmed Name attribute, else the first text node picked from the
            // element, else a generated name. The count is of units already added, so after two
            // added units the next unnamed POU becomes POU_3, and a skipped POU uses up no number.
            if (nameAttribute == null) {
                FSharpOption<string> textName = SeqModule.TryPick<XNode, string>(XgwxDirectParser.ExtractTextNode.Instance, pouElement.Nodes());
                string text;

                if (textName != null) {
                    text = textName.Value;
                } else {
                    text = "";
                }

                if (string.IsNullOrWhiteSpace(text)) {
                    pouName = $"POU_{pous.Count + 1}";
                } else {
                    pouName = text;
                }
            } else {
                pouName = nameAttribute.Value.Trim();
            }

            // Both lists are taken from all descendants, so data nested deeper inside the POU
            // element is included too.
            FSharpList<XElement> programDataElements = SeqModule.ToList<XElement>(SeqModule.Filter<XElement>(XgwxDirectParser.IsProgramDataElement.Instance, pouElement.Descendants()));
            FSharpList<XElement> stProgramElements = SeqModule.ToList<XElement>(SeqModule.Filter<XElement>(XgwxDirectParser.InstructionElementFilter.Instance, pouElement.Descendants()));
            List<IlInstruction> instructions = new List<IlInstruction>();
            List<Rung> rungs = new List<Rung>();
            // Set as soon as a rung-producing decoder recognises the data, even when it yields no
            // rungs; this alone keeps the POU in the output with an empty rung list.
            bool hasDirectRungs = false;

            foreach (XElement dataElement in programDataElements) {

                try {
                    FSharpOption<byte[]> blob = decodeBase64Blob(dataElement);

                    // Blobs that fail to decode or hold 20 bytes or fewer are skipped without a
                    // warning.
                    if (blob != null && blob.Value.Length > 20) {
                        byte[] bytes = blob.Value;

                        if (isLdVer11Binary(bytes)) {
                            hasDirectRungs = true;
                            // Only the rung half of the returned pair is kept here; the
                            // instruction half is not added to instructions.
                            Tuple<FSharpList<Rung>, FSharpList<IlInstruction>> decoded = decodeLdVer11Pou(bytes, pouName, tagBySymbol, boolVarNames, false, warnings);
                            rungs.AddRange(decoded.Item1);
                        } else {
                            instructions.AddRange(decodeSyntheticProgramData(bytes, tagBySymbol));
                        }
                    }
                } catch (Exception ex) {
                    // A failing element only adds a warning, so the loop carries on with the next
                    // element and the POU keeps whatever was already decoded.
                    warnings.Add($"[XgwxDirectParser] ProgramData 디코딩 경고 ({pouName}): {ex.Message}");
                }
            }

            foreach (XElement stElement in stProgramElements) {

                try {
                    Tuple<FSharpList<Rung>, FSharpList<IlInstruction>> decoded = tryDecodeStProgram(stElement, tagBySymbol, fbInstanceTypes, warnings);
                    FSharpList<Rung> stRungs = decoded.Item1;
                    FSharpList<IlInstruction> stInstructions = decoded.Item2;

                    // ST instructions are kept only when the decoder returned no rungs, so an ST
                    // program that yields rungs contributes rungs alone.
                    if (!stRungs.IsEmpty || !stInstructions.IsEmpty) {
                        hasDirectRungs = hasDirectRungs || !stRungs.IsEmpty;
                        rungs.AddRange(stRungs);

                        if (stRungs.IsEmpty) {
                            instructions.AddRange(stInstructions);
                        }
                    }
                } catch (Exception ex) {
                    warnings.Add($"[XgwxDirectParser] ST_Program 디코딩 경고 ({pouName}): {ex.Message}");
                }
            }

            // The XML ladder routine decoder is a fallback, tried only when neither the binary
            // data nor the ST programs produced anything.
            if (rungs.Count == 0 && instructions.Count == 0) {
                try {
                    FSharpList<Rung> xmlRungs = tryDecodeXmlLdRoutines(pouName, pouElement, fbInstanceTypes, warnings);

                    if (!xmlRungs.IsEmpty) {
                        hasDirectRungs = true;
                        rungs.AddRange(xmlRungs);
                    }
                } catch (Exception ex) {
                    warnings.Add($"[XgwxDirectParser] LDRoutine XML 디코딩 경고 ({pouName}): {ex.Message}");
                }
            }

            // This count feeds nothing but the warning below; for example, 3 matching <Rung>
            // elements with nothing decoded produce a warning that reports 3.
            int xmlRungCount = SeqModule.Length<XElement>(SeqModule.Filter<XElement>(new XgwxDirectParser.IsOrphanRung(containerKinds, pouElement), pouElement.Descendants()));

            if (rungs.Count == 0 && instructions.Count == 0 && xmlRungCount > 0) {
                warnings.Add($"CAPABILITY_UNSUPPORTED: POU '{pouName}' 에 XML <Rung> {xmlRungCount}개가 있으나 해석 가능한 코일/명령으로 복원된 렁이 0개입니다 (ladder rung loss).");
            }

            // Cases: rungs or a recognised rung format give an empty instruction list plus a
            // rungsByPou entry; instructions alone give a unit with those instructions and no rung
            // entry; nothing at all drops the POU.
            if (hasDirectRungs || rungs.Count > 0 || instructions.Count > 0) {
                FSharpList<IlInstruction> pouInstructions;

                if (hasDirectRungs || rungs.Count > 0) {
                    pouInstructions = FSharpList<IlInstruction>.Empty;
                } else {
                    pouInstructions = SeqModule.ToList<IlInstruction>(instructions);
                }

                pous.Add(new ProgramUnitDef(pouName, pouInstructions));

                if (hasDirectRungs || rungs.Count > 0) {
                    rungsByPou.Add(new Tuple<string, FSharpList<Rung>>(pouName, SeqModule.ToList<Rung>(rungs)));
                }
            }
        }

        return new Tuple<FSharpList<ProgramUnitDef>, FSharpList<Tuple<string, FSharpList<Rung>>>>(SeqModule.ToList<ProgramUnitDef>(pous), SeqModule.ToList<Tuple<string, FSharpList<Rung>>>(rungsByPou));
    }

    /// <summary>
    /// Keys are "symbol|address", and HashSet.Add returns false for a key already seen, so the
    /// first tag with a key wins and the order of calls sets the priority. With the
    /// case-insensitive set used by BuildDetailedResult, "Start|%MX0" and "START|%mx0" count as
    /// duplicates.
    /// </summary>
    internal static void AddUniqueTags(List<NormalizedTag> allTags, HashSet<string> seenTagKeys, FSharpList<NormalizedTag> lst) {
        foreach (NormalizedTag tag in lst) {

            if (seenTagKeys.Add($"{tag.originalSymbol}|{tag.address}")) {
                allTags.Add(tag);
            }
        }
    }

    /// <summary>
    /// Expects matchValue to be Some, as parseBytesDetailed guarantees by checking for null first.
    /// Any exception thrown inside the try becomes an Error result that carries the file name and
    /// the exception message.
    /// </summary>
    internal static FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> BuildDetailedResult(string fileName, List<string> warnings, FSharpOption<string> matchValue, Unit unitVar) {

        string xml = matchValue.Value;

        try {
            Tuple<XDocument, string, bool, FSharpOption<FSharpList<NormalizedTag>>, Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>, FSharpList<XgkSlotConfig.Slot>, int> loaded = LoadProjectContext(warnings, xml, null);
            FSharpList<XgkSlotConfig.Slot> slots = loaded.Item6;
            string plcType = loaded.Item2;
            int slotMissCount = loaded.Item7;
            Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> moduleMap = loaded.Item5;
            bool isXgi = loaded.Item3;
            XDocument doc = loaded.Item1;
            FSharpOption<FSharpList<NormalizedTag>> preloadedTags = loaded.Item4;
            // Both collections compare case-insensitively and the same instances go to the archive
            // symbol decoder, to tryDecodePous and, for fbInstanceTypes, into the final result.
            Dictionary<string, string> fbInstanceTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> boolVarNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            FSharpList<NormalizedTag> commentTags = XgwxDirectParser.tryDecodeDirectCommentV2(doc, isXgi, slots, warnings);
            FSharpList<NormalizedTag> archiveTags = XgwxDirectParser.tryDecodeCArchiveSymbols(doc, isXgi, slots, fbInstanceTypes, boolVarNames, warnings);
            FSharpList<NormalizedTag> symbolTags;

            // The preloaded tags replace extraction only for an XGI project with no slots when the
            // context supplied some; otherwise the symbols are read from the document.
            if (isXgi && slots.IsEmpty && preloadedTags != null) {
                symbolTags = preloadedTags.Value;
            } else {
                symbolTags = XgwxDirectParser.tryExtractZentemexOrXmlSymbols(doc, isXgi, slots);
            }

            List<NormalizedTag> allTags = new List<NormalizedTag>();
            HashSet<string> seenTagKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Order sets priority: comment tags, then archive tags, then symbol tags win on
            // duplicate symbol|address keys.
            XgwxDirectParser.AddUniqueTags(allTags, seenTagKeys, commentTags);
            XgwxDirectParser.AddUniqueTags(allTags, seenTagKeys, archiveTags);
            XgwxDirectParser.AddUniqueTags(allTags, seenTagKeys, symbolTags);
            int unmatchedTagCount;

            // Non-XGI projects count the tags HasPrefixedKind selects for the slot list; this
            // number is added to the slot miss count in the result.
            if (isXgi) {
                unmatchedTagCount = 0;
            } else {
                unmatchedTagCount = SeqModule.Length<NormalizedTag>(SeqModule.Filter<NormalizedTag>(new XgwxDirectParser.HasPrefixedKind(slots), allTags));
            }

            Dictionary<string, NormalizedTag> tagBySymbol = new Dictionary<string, NormalizedTag>(StringComparer.OrdinalIgnoreCase);

            // Each tag is indexed under its symbol and under its address, and the first tag to
            // claim a key keeps it. If tag A has address "%MX0" and a later tag B has the symbol
            // "%MX0", lookups of "%MX0" return A.
            foreach (NormalizedTag tag in allTags) {

                if (!string.IsNullOrWhiteSpace(tag.originalSymbol) && !tagBySymbol.ContainsKey(tag.originalSymbol)) {
                    tagBySymbol[tag.originalSymbol] = tag;
                }

                if (!string.IsNullOrWhiteSpace(tag.address) && !tagBySymbol.ContainsKey(tag.address)) {
                    tagBySymbol[tag.address] = tag;
                }
            }

            Tuple<FSharpList<ProgramUnitDef>, FSharpList<Tuple<string, FSharpList<Rung>>>> decodedPous = XgwxDirectParser.tryDecodePous(doc, tagBySymbol, fbInstanceTypes, boolVarNames, warnings);
            FSharpList<ProgramUnitDef> pous = decodedPous.Item1;
            FSharpList<Tuple<string, FSharpList<Rung>>> rungsByPou = decodedPous.Item2;
            string projectName = Path.GetFileNameWithoutExtension(fileName);

            // Only a document with neither tags nor POUs is an error; tags with no program, or a
            // program with no tags, still succeed.
            if (allTags.Count == 0 && pous.IsEmpty) {
                return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewError($"LS XML/XGWX에서 심볼과 래더 프로그램을 찾지 못했습니다: {fileName}");
            }

            // The warnings are copied into an immutable list here, so warnings added after this
            // point would not appear in the result.
            LsplcParseResult parseResult = new LsplcParseResult(plcType, projectName, pous, SeqModule.ToList<NormalizedTag>(allTags), FSharpList<FujiRung>.Empty, fbInstanceTypes, SeqModule.ToList<string>(warnings), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>());
            // For example, 2 slot misses from loading plus 3 unmatched tags give an
            // XgkSlotMissCount of 5.
            return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewOk(new XgwxDirectParser.XgwxDetailedResult(parseResult, rungsByPou, moduleMap, slots, slotMissCount + unmatchedTagCount));
        } catch (Exception ex) {
            return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewError($"LS .xgwx/.xml 파싱 오류 ({fileName}): {ex.Message}");
        }
    }

    [CompilationArgumentCounts([1, 1])]
    public static FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> parseBytesDetailed(string fileName, byte[] data) {

        // Null and empty input are rejected before any decoding, and oversized input is rejected
        // next.
        if (data == null || data.Length == 0) {
            return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewError($"빈 파일입니다: {fileName}");
        }

        if (data.Length > XgwxDirectParser.MaxInputBytes) {
            // The size is shown in whole MB, using integer division by 1048576 bytes; for example,
            // 157286400 bytes shows as 150.
            return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewError($"파일이 너무 큽니다 ({data.Length / 1048576} MB > 100 MB): {fileName}");
        }

        List<string> warnings = new List<string>();
        // On failure, the warnings collected while extracting are joined with "; " into the
        // message; for example, warnings "a" and "b" become " (a; b)".
        FSharpOption<string> xml = XgwxDirectParser.decodeXmlBytes(data, warnings);

        if (xml == null) {
            string message = "LS .xgwx/.xml에서 Project XML을 추출할 수 없습니다: ";
            string detail;

            if (warnings.Count > 0) {
                detail = $" ({StringModule.Concat("; ", warnings)})";
            } else {
                detail = "";
            }

            return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewError($"{message}{fileName}{detail}");
        }

        // The same warnings list is passed on, so the extraction warnings come first in the final
        // result.
        return XgwxDirectParser.BuildDetailedResult(fileName, warnings, xml, null);
    }

    [CompilationArgumentCounts([1, 1])]
    public static FSharpResult<LsplcParseResult, string> parseBytes(string fileName, byte[] data) {
        // The detailed result is reduced to its parse result, and an error message is passed on
        // unchanged.
        FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> detailed = XgwxDirectParser.parseBytesDetailed(fileName, data);

        if (detailed.IsError) {
            return FSharpResult<LsplcParseResult, string>.NewError(detailed.ErrorValue);
        }

        return FSharpResult<LsplcParseResult, string>.NewOk(detailed.ResultValue.ParseResult2);
    }

    public static FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> parseFileDetailed(string filePath) {
        // Only a blank or missing path is turned into an error result; an exception thrown while
        // reading the file is not caught here.
        if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) {
            return FSharpResult<XgwxDirectParser.XgwxDetailedResult, string>.NewError("파일 없음: " + filePath);
        } else {
            byte[] data = File.ReadAllBytes(filePath);
            // Only the file name, not the full path, is passed on, so messages and the project
            // name use the bare file name.
            return XgwxDirectParser.parseBytesDetailed(Path.GetFileName(filePath), data);
        }
    }

    public static FSharpResult<LsplcParseResult, string> parseFile(string filePath) {
        // Same reduction as parseBytes, applied to the file-based detailed parse.
        FSharpResult<XgwxDirectParser.XgwxDetailedResult, string> detailed = XgwxDirectParser.parseFileDetailed(filePath);

        if (detailed.IsError) {
            return FSharpResult<LsplcParseResult, string>.NewError(detailed.ErrorValue);
        }

        return FSharpResult<LsplcParseResult, string>.NewOk(detailed.ResultValue.ParseResult2);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class XgwxDetailedResult : IEquatable<XgwxDirectParser.XgwxDetailedResult>, IStructuralEquatable {
        /// <summary>
        /// Each internal field is exposed read-only by the property with the matching field index
        /// below; Revision backs XgkSlotMissCount.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LsplcParseResult ParseResult2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, FSharpList<Rung>>> ProgramRungs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> ModuleMap;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<XgkSlotConfig.Slot> SlotList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Revision;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public LsplcParseResult ParseResult {
            [DebuggerNonUserCode]
            get {
                return ParseResult2;
            }
        }

        /// <summary>
        /// Holds only the POUs decoded through the rung path, in document order; units holding
        /// instructions only do not appear here.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<Tuple<string, FSharpList<Rung>>> DirectRungsByPou {
            [DebuggerNonUserCode]
            get {
                return ProgramRungs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> SlotMap {
            [DebuggerNonUserCode]
            get {
                return ModuleMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<XgkSlotConfig.Slot> XgkSlots {
            [DebuggerNonUserCode]
            get {
                return SlotList;
            }
        }

        /// <summary>
        /// The slot misses reported by the project loader, plus, for non-XGI projects, the tags
        /// with no matching slot.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int XgkSlotMissCount {
            [DebuggerNonUserCode]
            get {
                return Revision;
            }
        }

        /// <summary>
        /// Stores the references as given, so the dictionary and lists are shared with the caller
        /// rather than copied.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgwxDirectParser.XgwxDetailedResult))]
        public XgwxDetailedResult(LsplcParseResult parseResult, FSharpList<Tuple<string, FSharpList<Rung>>> directRungsByPou, Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, int xgkSlotMissCount) {
            ParseResult2 = parseResult;
            ProgramRungs = directRungsByPou;
            ModuleMap = slotMap;
            SlotList = xgkSlots;
            Revision = xgkSlotMissCount;
        }

        /// <summary>
        /// Formats the whole record with F#'s %+A structured printing, field names included.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgwxDirectParser.XgwxDetailedResult, string>>(new PrintfFormat<FSharpFunc<XgwxDirectParser.XgwxDetailedResult, string>, Unit, string, string, XgwxDirectParser.XgwxDetailedResult>("%+A")).Invoke(this);
        }
    }
}
