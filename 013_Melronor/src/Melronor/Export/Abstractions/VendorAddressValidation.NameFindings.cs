/*
 * Static helpers for a vendor export's address and name validation. They turn findings and reports
 * into JSON objects and turn error findings into export diagnostics. They also rewrite raw symbol
 * names into identifiers for the "xgi", "l5x" and "tia" targets and report names that break each
 * target's rules. Other helpers rewrite channel comments for bindings whose Tag is 2, parse three
 * forms of IEC address text into one linear number, and assign EtherCAT module slots through a
 * dictionary the caller owns. Each call adds its slot to that dictionary, so slots claimed earlier
 * take precedence over later requests.
 */
namespace Melronor.Export.Abstractions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Codegen;

public static partial class VendorAddressValidation {
    /// <summary>
    /// Builds a JSON object with the keys code, severity, symbol, address and message, in that
    /// order, each holding the matching string field of the finding.
    /// </summary>
    public static JsonNode findingToJson(VendorAddressFinding f) {
        string item = "code";
        string code = f.findingCode;
        JsonNodeOptions? options = null;
        Tuple<string, JsonNode> item2 = new(item, JsonValue.Create(code, options));
        string item3 = "severity";
        string text = f.findingSeverity;
        JsonNodeOptions? options2 = null;
        Tuple<string, JsonNode> item4 = new(item3, JsonValue.Create(text, options2));
        string item5 = "symbol";
        string text2 = f.findingSymbol;
        JsonNodeOptions? options3 = null;
        Tuple<string, JsonNode> item6 = new(item5, JsonValue.Create(text2, options3));
        string item7 = "address";
        string text3 = f.findingAddress;
        JsonNodeOptions? options4 = null;
        Tuple<string, JsonNode> item8 = new(item7, JsonValue.Create(text3, options4));
        string item9 = "message";
        string text4 = f.findingMessage;
        JsonNodeOptions? options5 = null;
        return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(item2, FSharpList<Tuple<string, JsonNode>>.Cons(item4, FSharpList<Tuple<string, JsonNode>>.Cons(item6, FSharpList<Tuple<string, JsonNode>>.Cons(item8, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(item9, JsonValue.Create(text4, options5)), FSharpList<Tuple<string, JsonNode>>.Empty))))));
    }

    /// <summary>
    /// Writes the report's status and convention as strings and its three counters as JSON numbers.
    /// It then adds a "findings" array built by mapping every finding in the report through
    /// FindingJsonMapper.
    /// </summary>
    public static JsonObject reportToJson(VendorAddressValidationReport report) {
        string item = "status";
        string status = report.reportStatus;
        JsonNodeOptions? options = null;
        Tuple<string, JsonNode> item2 = new(item, JsonValue.Create(status, options));
        string item3 = "convention";
        string convention = report.reportConvention;
        JsonNodeOptions? options2 = null;
        Tuple<string, JsonNode> item4 = new(item3, JsonValue.Create(convention, options2));
        string item5 = "physicalInputs";
        int physicalInputs = report.reportPhysicalInputs;
        JsonNodeOptions? options3 = null;
        Tuple<string, JsonNode> item6 = new(item5, JsonValue.Create(physicalInputs, options3));
        string item7 = "physicalOutputs";
        int physicalOutputs = report.reportPhysicalOutputs;
        JsonNodeOptions? options4 = null;
        Tuple<string, JsonNode> item8 = new(item7, JsonValue.Create(physicalOutputs, options4));
        string item9 = "logicalUnbound";
        int logicalUnbound = report.reportLogicalUnbound;
        JsonNodeOptions? options5 = null;
        return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(item2, FSharpList<Tuple<string, JsonNode>>.Cons(item4, FSharpList<Tuple<string, JsonNode>>.Cons(item6, FSharpList<Tuple<string, JsonNode>>.Cons(item8, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(item9, JsonValue.Create(logicalUnbound, options5)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("findings", EngineeringCommon.array(ListModule.Map(FindingJsonMapper.Instance, report.reportFindings))), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
    }

    /// <summary>
    /// Keeps only the findings that ErrorFindingFilter selects. A report with none of them passes
    /// through unchanged as Ok, even if it has other findings. Otherwise each selected finding
    /// becomes an ExportDiagnostic labelled with the given family and target, and the report itself
    /// is dropped.
    /// </summary>
    public static FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> rejectIfErrors(string family, string target, VendorAddressValidationReport report) {
        FSharpList<VendorAddressFinding> fSharpList = ListModule.Filter(ErrorFindingFilter.Instance, report.reportFindings);
        // An F# list whose TailOrNull is null is the empty list, so this branch means no error
        // findings were selected.
        if (fSharpList.TailOrNull == null) {
            return FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>>.NewOk(report);
        }
        return FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>>.NewError(ListModule.Map(new ExportDiagnosticMapper(family, target), fSharpList));
    }

    /// <summary>
    /// Trims the input, treating null as empty, and replaces each character that is not an ASCII
    /// letter, ASCII digit, underscore or Hangul syllable with an underscore. For example, " 1
    /// Pump-A " becomes "1_Pump_A" and then "V_1_Pump_A".
    /// </summary>
    public static string lsXgiIdentifier(string raw) {
        string text = ((raw == null) ? "" : raw.Trim());
        StringBuilder stringBuilder = new StringBuilder();
        int length = text.Length;
        for (int i = 0; i < length; i++) {
            char c = text[i];
            if (char.IsAsciiLetterOrDigit(c) || c == '_' || VendorUserFbIr.isHangulSyllable(c)) {
                stringBuilder.Append(c);
            }
            else {
                stringBuilder.Append('_');
            }
        }
        // Collapses runs of underscores to one and strips them from both ends, so "a--b!" gives
        // "a_b" rather than "a__b_".
        string text2 = Regex.Replace(stringBuilder.ToString(), "_+", "_").Trim('_');
        if (string.Equals(text2, "")) {
            return "SYM";
        }
        // A name that starts with a digit gets the prefix "V_". Input with no usable characters at
        // all falls back to "SYM" above.
        return (char.IsDigit(text2[0]) ? ("V_" + text2) : text2);
    }

    /// <summary>
    /// Applies the same character cleanup as lsXgiIdentifier but without the Hangul exception, so
    /// non-ASCII letters become underscores. The result is capped at 40 characters.
    /// </summary>
    public static string logixTagName(string raw) {
        string text = ((raw == null) ? "" : raw.Trim());
        StringBuilder stringBuilder = new StringBuilder();
        int length = text.Length;
        for (int i = 0; i < length; i++) {
            char c = text[i];
            if (char.IsAsciiLetterOrDigit(c) || c == '_') {
                stringBuilder.Append(c);
            }
            else {
                stringBuilder.Append('_');
            }
        }
        string text2 = Regex.Replace(stringBuilder.ToString(), "_+", "_").Trim('_');
        // An empty cleaned name becomes "TAG_" plus the hash of the trimmed input. Because the
        // hash comes from the input, different all-symbol names such as "##" and "%%" stay
        // distinct. A leading digit gets "T_".
        string text3 = ((!string.Equals(text2, "")) ? ((!char.IsDigit(text2[0])) ? text2 : ("T_" + text2)) : ("TAG_" + hash11(text)));
        // Over 40 characters, the name is cut to its first 28 characters, trailing underscores are
        // removed, and "_" plus the 11-character hash is added. For example, a 50-character name
        // yields at most 28 + 1 + 11 = 40 characters.
        if (text3.Length <= 40) {
            return text3;
        }
        return Regex.Replace(text3.Substring(0, 28).TrimEnd('_') + "_" + hash11(text), "_+", "_");
    }

    /// <summary>
    /// The flag compares the result with the untrimmed raw text. A name that differs only by
    /// surrounding spaces, or a null input, therefore counts as renamed.
    /// </summary>
    public static Tuple<string, bool> logixTagRename(string raw) {
        string text = logixTagName(raw);
        return new Tuple<string, bool>(text, !string.Equals(text, raw));
    }

    /// <summary>
    /// Duplicate names are removed first. LogixNameFindingMapper then yields at most one finding
    /// for each distinct name and can skip a name entirely.
    /// </summary>
    public static FSharpList<VendorAddressFinding> logixNameFindings(FSharpList<string> names) {
        return ListModule.Choose(LogixNameFindingMapper.Instance, ListModule.Distinct(names));
    }

    /// <summary>
    /// Embedded double quotes are removed before wrapping, so the quoted form cannot end early. A
    /// null input gives a pair of empty quotes.
    /// </summary>
    public static string tiaQuotedSymbol(string raw) {
        return "\"" + ((raw != null) ? raw.Replace("\"", "") : "") + "\"";
    }

    /// <summary>
    /// The cleanup is done by cleanVendorSlug; only the "SYM" fallback and the "V_" prefix for a
    /// leading digit are applied here.
    /// </summary>
    public static string tiaAsciiSymbol(string raw) {
        string text = ((raw == null) ? "" : raw);
        string text2 = VendorUserFbIr.cleanVendorSlug(text);
        if (string.Equals(text2, "")) {
            return "SYM";
        }
        return (char.IsDigit(text2[0]) ? ("V_" + text2) : text2);
    }

    /// <summary>
    /// Eleven upper-case hex digits of the SHA-256 of the text, a stable tag suffix.
    /// </summary>
    internal static string hash11(string text) {
        // A null text is hashed as the empty string, so a suffix is always produced.
        byte[] digest = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(text ?? ""));
        return Convert.ToHexString(digest).Substring(0, 11);
    }

    /// <summary>
    /// Cells needed for a STRING of the declared length, 30 characters per cell; 0 for a length
    /// of 0 or less.
    /// </summary>
    public static int lsTextCellCount(int declaredLength) {
        // Rounds up by adding 29 before the integer division. For example, a length of 30 gives 59
        // / 30 = 1 cell, and 31 gives 60 / 30 = 2 cells.
        return declaredLength <= 0 ? 0 : (declaredLength + 29) / 30;
    }

    /// <summary>
    /// Produces one name per cell in the "%s_C%d" pattern, with the index starting at 0. For
    /// example, "Msg" with length 61 gives Msg_C0, Msg_C1 and Msg_C2. A length of 0 or less makes
    /// the upper bound -1, so the list is empty.
    /// </summary>
    public static FSharpList<string> lsTextCellNames(string name, int declaredLength) {
        int num = lsTextCellCount(declaredLength) - 1;
        ListCollector<string> collector = default;
        for (int i = 0; i <= num; i++) {
            FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_C%d"));
            collector.Add(FSharpFunc<string, int>.InvokeFast(new CurriedStringIntApplier(format), name, i));
        }
        return collector.Close();
    }

    /// <summary>
    /// Checks each character with NonAsciiCharTest and stops at the first match. A null value is
    /// reported as false.
    /// </summary>
    public static bool lsTextHasNonAscii(string value) {
        if (value != null) {
            return SeqModule.Exists(NonAsciiCharTest.Instance, value);
        }
        return false;
    }

    /// <summary>
    /// Removes duplicate names, keeps those that IdentifierTooLongFilter selects for the given
    /// limit, and turns each kept name into one finding carrying the vendor label and the limit.
    /// </summary>
    internal static FSharpList<VendorAddressFinding> identifierLimitFindings(string vendor, int limit, FSharpList<string> names) {
        return ListModule.Map(new IdentifierLengthFindingFactory(vendor, limit), ListModule.Filter(new IdentifierTooLongFilter(limit), ListModule.Distinct(names)));
    }

    /// <summary>
    /// Collects the name of every global in the program and applies the rules for the vendor key.
    /// "l5x" uses the Logix name findings, "xgi" a 30-character limit and "tia" a 128-character
    /// limit. Keys are compared with exact case, and any other key yields no findings.
    /// </summary>
    public static FSharpList<VendorAddressFinding> identifierFindings(string vendorKey, VendorUserFbProgram prog) {
        FSharpList<string> fSharpList = ListModule.Map(GlobalSymNameSelector.Instance, prog.Globals);
        if (string.Equals(vendorKey, "l5x")) {
            return logixNameFindings(fSharpList);
        }
        if (string.Equals(vendorKey, "xgi")) {
            return identifierLimitFindings("XGI", 30, fSharpList);
        }
        if (string.Equals(vendorKey, "tia")) {
            return identifierLimitFindings("TIA", 128, fSharpList);
        }
        return FSharpList<VendorAddressFinding>.Empty;
    }

    /// <summary>
    /// Groups the names by DuplicateNameKey and keeps the groups that DuplicateGroupFilter selects.
    /// It then makes one finding per group, not one per name.
    /// </summary>
    internal static FSharpList<VendorAddressFinding> duplicateNameFindings(FSharpList<string> names) {
        return ListModule.Map(CaseCollisionFindingFactory.Instance, ListModule.Filter(DuplicateGroupFilter.Instance, ListModule.GroupBy(DuplicateNameKey.Instance, names)));
    }

    /// <summary>
    /// Returns the trimmed comment, with null treated as empty. Bindings whose Tag is not 2 get
    /// only this trimming.
    /// </summary>
    public static string formatChannelComment(VendorAddressBinding binding, string comment) {
        string text = ((comment == null) ? "" : comment.Trim());
        if (binding.Tag != 2) {
            return text;
        }
        // A comment that already starts with the marker, in any case, is returned as is, so
        // running the rewrite twice does not stack the prefix.
        if (text.StartsWith("AutoTemplateIo", StringComparison.OrdinalIgnoreCase)) {
            return text;
        }
        // The "Physical Input " or "Physical Output " prefix is swapped for the marker. For
        // example, "Physical Input X1" becomes "AutoTemplateIo (LOGICAL_UNBOUND, zero procurement)
        // X1".
        if (text.StartsWith("Physical Input ", StringComparison.OrdinalIgnoreCase)) {
            return "AutoTemplateIo (LOGICAL_UNBOUND, zero procurement) " + text.Substring("Physical Input ".Length);
        }
        if (text.StartsWith("Physical Output ", StringComparison.OrdinalIgnoreCase)) {
            return "AutoTemplateIo (LOGICAL_UNBOUND, zero procurement) " + text.Substring("Physical Output ".Length);
        }
        if (string.Equals(text, "")) {
            return "AutoTemplateIo (LOGICAL_UNBOUND, zero procurement)";
        }
        return "AutoTemplateIo (LOGICAL_UNBOUND, zero procurement): " + text;
    }

    /// <summary>
    /// Looks up the kind's slot range as a (start, end) pair. A kind with no entry uses
    /// overflowStart to 9999. The first choice is start plus the group index, with negative indexes
    /// clamped to 0. Whichever slot is chosen is written into claimedSlots, so later calls avoid
    /// it.
    /// </summary>
    internal static int ClaimSlot(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> kindBounds, string kind, int groupIdx, int overflowStart, string slotKey, Unit unitVar) {
        FSharpOption<Tuple<int, int>> found = MapModule.TryFind(kind, kindBounds);
        Tuple<int, int> tuple = ((found != null) ? found.Value : new Tuple<int, int>(overflowStart, 9999));
        int item = tuple.Item2;
        int item2 = tuple.Item1;
        int num = Math.Max(groupIdx, 0);
        int num2 = item2 + num;
        int num5;
        // The fallback base is fixed per kind at 40, 280, 520 or 760. For other kinds it is the
        // larger of overflowStart and the range start.
        if (string.Equals(kind, "DI")) {
            num5 = 40;
        }
        else if (string.Equals(kind, "DO")) {
            num5 = 280;
        }
        else if (string.Equals(kind, "AI")) {
            num5 = 520;
        }
        else if (string.Equals(kind, "AO")) {
            num5 = 760;
        }
        else
        {
            int num6;
            if (overflowStart >= item2) {
                num6 = overflowStart;
            }
            else {
                int num7 = item2;
                num6 = num7;
            }
            num5 = num6;
        }
        int num8 = num5;
        int num9 = num8 + num;
        int num10;
        // For example, kind "DI" with range (1, 8) and group 3 tries 4 first. If 4 is taken it
        // tries 43, and if 43 is taken too it scans upward.
        if (num2 >= item2 && num2 <= item && !claimedSlots.ContainsKey(num2)) {
            num10 = num2;
        }
        else if (num9 <= 999 && !claimedSlots.ContainsKey(num9)) {
            num10 = num9;
        }
        else {
            int num6;
            if (overflowStart >= item2) {
                num6 = overflowStart;
            }
            else {
                int num7 = item2;
                num6 = num7;
            }
            int num11 = num6;
            int num12 = num11;
            // The last resort takes the first free slot counting up from the larger of
            // overflowStart and the range start. This scan has no upper bound.
            while (claimedSlots.ContainsKey(num12)) {
                num12++;
            }
            num10 = num12;
        }
        int num13 = num10;
        claimedSlots[num13] = slotKey;
        return num13;
    }

    /// <summary>
    /// Forms the key "kind:groupIdx", for example "DI:3". If SlotKeyIndexMatcher picks a value from
    /// claimedSlots for that key, the value is returned and nothing new is claimed. Otherwise
    /// ClaimSlot assigns a slot and records it.
    /// </summary>
    public static int allocateEtherCatModuleSlot(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> kindBounds, string kind, int groupIdx, int overflowStart) {
        FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s:%d"));
        string slotKey = FSharpFunc<string, int>.InvokeFast(new GroupKeyFormatter(format), kind, groupIdx);
        FSharpOption<int> fSharpOption = SeqModule.TryPick(new SlotKeyIndexMatcher(slotKey), claimedSlots);
        if (fSharpOption != null) {
            return fSharpOption.Value;
        }
        return ClaimSlot(claimedSlots, kindBounds, kind, groupIdx, overflowStart, slotKey, null);
    }

    /// <summary>
    /// NumberStyles.None accepts only plain decimal digits: no sign, spaces or separators. Empty
    /// text or a value beyond the long range gives None.
    /// </summary>
    internal static FSharpOption<long> tryParseDec64(string text) {
        if (long.TryParse(text, NumberStyles.None, InvariantCulture, out var result)) {
            return FSharpOption<long>.Some(result);
        }
        return null;
    }

    /// <summary>
    /// HexNumber allows surrounding white space but no "0x" prefix. Sixteen-digit values with the
    /// top bit set read as negative, so "FFFFFFFFFFFFFFFF" gives -1.
    /// </summary>
    internal static FSharpOption<long> tryParseHexVal64(string text) {
        if (long.TryParse(text, NumberStyles.HexNumber, InvariantCulture, out var result)) {
            return FSharpOption<long>.Some(result);
        }
        return null;
    }

    /// <summary>
    /// All three patterns are matched, but the three-group form wins over the two-group form, which
    /// wins over the one-group form. If the winning form has a group that fails to parse, the
    /// result is None and the other forms are not tried.
    /// </summary>
    internal static FSharpOption<long> ParseIecAddress(Regex iecBit3, Regex iecBit2, Regex iecBit1, string addr) {
        Match m = iecBit3.Match(addr);
        Match m2 = iecBit2.Match(addr);
        Match m3 = iecBit1.Match(addr);
        // Combines the parts as group 2 × 1024 + group 3 × 64 + group 4. For example, 0, 1 and 5
        // give 69. The two-group form below uses group 2 × 8 + group 3, so 3 and 2 give 26.
        if (m.Success) {
            FSharpOption<long> fSharpOption = tryParseDec64(m.Groups[2].Value);
            FSharpOption<long> fSharpOption2 = tryParseDec64(m.Groups[3].Value);
            FSharpOption<long> fSharpOption3 = tryParseDec64(m.Groups[4].Value);
            if (fSharpOption != null && fSharpOption2 != null && fSharpOption3 != null) {
                FSharpOption<long> fSharpOption4 = fSharpOption;
                FSharpOption<long> fSharpOption5 = fSharpOption2;
                FSharpOption<long> fSharpOption6 = fSharpOption3;
                long value = fSharpOption5.Value;
                long value2 = fSharpOption4.Value;
                long value3 = fSharpOption6.Value;
                return FSharpOption<long>.Some(value2 * 1024 + value * 64 + value3);
            }
        }
        else if (m2.Success) {
            FSharpOption<long> fSharpOption7 = tryParseDec64(m2.Groups[2].Value);
            FSharpOption<long> fSharpOption8 = tryParseDec64(m2.Groups[3].Value);
            if (fSharpOption7 != null && fSharpOption8 != null) {
                FSharpOption<long> fSharpOption9 = fSharpOption7;
                long value4 = fSharpOption8.Value;
                long value5 = fSharpOption9.Value;
                return FSharpOption<long>.Some(value5 * 8 + value4);
            }
        }
        else if (m3.Success) {
            return tryParseDec64(m3.Groups[2].Value);
        }
        return null;
    }
}
