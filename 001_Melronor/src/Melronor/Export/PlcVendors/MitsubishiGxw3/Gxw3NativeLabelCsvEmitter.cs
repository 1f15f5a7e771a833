/*
 * Turns a label CSV into a tab-separated UTF-16LE label file with a SHA-256 fingerprint, checks
 * such files for structure, and builds an I/O module map for a program's globals. generate feeds
 * parseGlobalLabelsCsv into renderNativeText and then encodeUtf16LeWithBom, and hashes the
 * resulting bytes. verify and provenanceOf read those bytes back and check the byte order mark,
 * the two header rows and the column count of each row. While rendering, each row's device token
 * goes through the unanchored device regex to get an IEC-style address. buildModuleMap uses the
 * anchored X/Y regex to put located labels into 16-point input and output modules and lists every
 * other label by name. The only shared state is read-only statics: the regexes, the header list
 * and the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Codegen;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.EngineeringCommon;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3;

public static class Gxw3NativeLabelCsvEmitter
{
    /// <summary>
    /// Same rule-set string that provenanceOf passes when verification succeeds.
    /// </summary>
    public static string structuralRuleSet { get { return "GXW3-LABEL-CSV-UTF16LE-1"; } }
    /// <summary>
    /// There are seven columns, and their order matters. renderNativeText joins them with tabs as
    /// the second header row, ValidateUtf16Content compares that row to this join exactly, and
    /// every data row must split into this many tab fields.
    /// </summary>
    public static FSharpList<string> headerColumns { get; } = FSharpList<string>.Cons("Label Name", FSharpList<string>.Cons("Class", FSharpList<string>.Cons("Data Type", FSharpList<string>.Cons("Data Type Information", FSharpList<string>.Cons("Constant", FSharpList<string>.Cons("Device", FSharpList<string>.Cons("Comment", FSharpList<string>.Empty)))))));

    public static string defaultCpuModel { get { return "R08CPU"; } }
    public static FSharpList<string> allowedCpuModels { get; } = FSharpList<string>.Cons("R04CPU", FSharpList<string>.Cons("R08CPU", FSharpList<string>.Cons("R16CPU", FSharpList<string>.Cons("R32CPU", FSharpList<string>.Cons("R120CPU", FSharpList<string>.Empty)))));
    /// <summary>
    /// These part names are the same strings that buildModuleMap writes as literals into the map
    /// record and its JSON.
    /// </summary>
    public static string baseUnit { get { return "R38B"; } }
    public static string powerSupply { get { return "R61P"; } }
    public static string networkModule { get { return "RJ71EN71"; } }
    public static string inputModule { get { return "RX40C7"; } }
    public static string outputModule { get { return "RY40PT5P"; } }
    public static string partSelectionBasis { get { return "ENGINEERING_REFERENCE_NOT_PROCUREMENT"; } }

    /// <summary>
    /// Used so hex and decimal device numbers parse the same way under any current culture.
    /// </summary>
    internal static CultureInfo inv { get { return CultureInfo.InvariantCulture; } }
    /// <summary>
    /// Not anchored, so Match returns the leftmost hit anywhere in the token. For "SD100" the match
    /// starts at position 0 as SD with digits "100", rather than D at position 1. The digit group
    /// accepts hex letters, so a decimal-only kind may still fail later in ParseDigitsOrMinusOne.
    /// </summary>
    internal static Regex device { get; } = new Regex("(?<kind>SD|SM|X|Y|M|D|W|B)(?<num>[0-9A-F]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    // X/Y device numbers are hexadecimal in MELSEC (X0..X1F = 0..31).
    internal static Regex xyDevice { get; } = new Regex("^([XY])([0-9A-F]+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Ends the current field and then the row. The row is copied into an F# list before fields is
    /// cleared, because the same fields list and builder are reused for the next row.
    /// </summary>
    internal static void FlushCsvRow(List<FSharpList<string>> rows, List<string> fields, StringBuilder sb, Unit unitVar0) {
        fields.Add(sb.ToString());
        sb.Clear();
        rows.Add(ListModule.OfSeq(fields));
        fields.Clear();
    }

    // CSV with RFC-4180 quoting. Quotes inside a quoted field are doubled ("").
    public static FSharpList<FSharpList<string>> parseCsv(string text) {
        // rows, fields and sb carry state across iterations. sb holds the field being built, and
        // fields holds the completed fields of the current row.
        var rows = new List<FSharpList<string>>();
        var fields = new List<string>();
        var sb = new StringBuilder();
        string normalized;
        // Null input is read as empty text, which yields an empty row list.
        if (text == null) {
            normalized = "";
        }
        else {
            normalized = text;
        }
        var input = normalized;
        var inQuotes = false;
        var ii = 0;
        while (ii < input.Length) {
            var ch = input[ii];
            if (inQuotes) {
                if (ch == '"') {
                    // Inside quotes, "" becomes one literal quote and the second quote is skipped.
                    // Any other quote closes the quoted part. For example, "a""b" yields a"b.
                    if (ii + 1 < input.Length && input[ii + 1] == '"') {
                        sb.Append('"');
                        ii = ii + 1;
                    }
                    else {
                        inQuotes = false;
                    }
                }
                else {
                    sb.Append(ch);
                }
            }
            else if (ch == '"') {
                // A quote opens quoting wherever it appears, even in the middle of an unquoted
                // field. Inside quotes, commas, CR and LF are kept as field text.
                inQuotes = true;
            }
            else if (ch == ',') {
                fields.Add(sb.ToString());
                sb.Clear();
            }
            else if (ch == '\r') {
            }
            else if (ch == '\n') {
                // Only LF ends a row, and CR outside quotes is dropped, so CRLF and LF files parse
                // alike. A blank line still produces a row holding one empty field.
                FlushCsvRow(rows, fields, sb, null);
            }
            else {
                sb.Append(ch);
            }
            ii = ii + 1;
        }
        // Flushes a last line that has no trailing newline. After a final LF both sb and fields
        // are empty, so no extra empty row is added.
        if (sb.Length > 0 || fields.Count > 0) {
            FlushCsvRow(rows, fields, sb, null);
        }
        return ListModule.OfSeq(rows);
    }

    internal static string ColumnOrEmpty(FSharpList<string> row, int index) {
        // A short row gives "" for any missing column instead of throwing.
        if (index < row.Length) {
            return row[index];
        }
        return "";
    }

    public static FSharpList<Gxw3LabelRow> parseGlobalLabelsCsv(string globalLabelsCsv) {
        var rows = parseCsv(globalLabelsCsv);
        // An empty parse has no tail. Otherwise the first row is treated as a header and dropped.
        if (rows.TailOrNull == null) {
            return FSharpList<Gxw3LabelRow>.Empty;
        }
        var rest = rows.TailOrNull;
        // Rows whose cells are all empty, such as blank lines, are removed. Each remaining row
        // fills the seven constructor arguments from columns 0 to 6 in order. Columns beyond the
        // seventh are ignored.
        return ListModule.Map(FSharpFunc<FSharpList<string>, Gxw3LabelRow>.FromConverter(r => new Gxw3LabelRow(ColumnOrEmpty(r, 0), ColumnOrEmpty(r, 1), ColumnOrEmpty(r, 2), ColumnOrEmpty(r, 3), ColumnOrEmpty(r, 4), ColumnOrEmpty(r, 5), ColumnOrEmpty(r, 6))), ListModule.Filter(FSharpFunc<FSharpList<string>, bool>.FromConverter(row => ListModule.Exists(FSharpFunc<string, bool>.FromConverter(c => !string.Equals(c, "")), row)), rest));
    }

    // GX Works3 "Data Type" appears as the long form. Words are 16 bit.
    internal static bool isWide(string dataType) {
        string raw;
        if (dataType == null) {
            raw = "";
        }
        else {
            raw = dataType;
        }
        // A type counts as wide when the trimmed text starts with DOUBLE WORD or SINGLE PRECISION,
        // in any case. Null counts as not wide.
        var d = raw.Trim().ToUpperInvariant();
        if (d.StartsWith("DOUBLE WORD", StringComparison.OrdinalIgnoreCase)) {
            return true;
        }
        return d.StartsWith("SINGLE PRECISION", StringComparison.OrdinalIgnoreCase);
    }

    internal static long ParseDigitsToLong(string digits, Unit unitVar0) {
        // X and Y device numbers are hex. For example, "1F" parses to 31.
        return long.Parse(digits, NumberStyles.HexNumber, inv);
    }

    internal static long ParseDigitsOrMinusOne(string digits, Unit unitVar0) {
        // The other kinds are decimal. Any non-digit, such as a hex letter in "10A", returns -1 so
        // the caller emits no address.
        if (SeqModule.ForAll(FSharpFunc<char, bool>.FromConverter(c => char.IsDigit(c)), digits)) {
            return long.Parse(digits, NumberStyles.None, inv);
        }
        return -1L;
    }

    internal static string BuildIecAddress(string dataType, Match m, Unit unitVar) {
        // The named groups are numbered kind = 1 and num = 2, because the pattern has no unnamed
        // groups.
        var digits = m.Groups[2].Value;
        var kind = m.Groups[1].Value;
        if (string.Equals(kind, "X")) {
            // X1F becomes %IX31 and Y10 becomes %QX16. The doubled %% prints one literal percent
            // sign.
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%IX%d")).Invoke(ParseDigitsToLong(digits, null));
        }
        if (string.Equals(kind, "Y")) {
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%QX%d")).Invoke(ParseDigitsToLong(digits, null));
        }
        if (string.Equals(kind, "M")) {
            // M and SM map to bit addresses with prefixes 0 and 10. For example, M100 becomes
            // %MX0.100 and SM400 becomes %MX10.400.
            var target = ParseDigitsOrMinusOne(digits, null);
            if (target < 0L) {
                return "";
            }
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%MX0.%d")).Invoke(target);
        }
        if (string.Equals(kind, "SM")) {
            var target = ParseDigitsOrMinusOne(digits, null);
            if (target < 0L) {
                return "";
            }
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%MX10.%d")).Invoke(target);
        }
        if (string.Equals(kind, "D")) {
            var target = ParseDigitsOrMinusOne(digits, null);
            if (target < 0L) {
                return "";
            }
            // The D prefix depends on the label's data type. For D200, a DOUBLE WORD type gives
            // %MD0.200, and a word type gives %MW0.200.
            if (isWide(dataType)) {
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%MD0.%d")).Invoke(target);
            }
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%MW0.%d")).Invoke(target);
        }
        if (string.Equals(kind, "SD")) {
            var target = ParseDigitsOrMinusOne(digits, null);
            if (target < 0L) {
                return "";
            }
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("%%MW10.%d")).Invoke(target);
        }
        // W and B match the device regex but get no address, and neither does any other kind.
        return "";
    }

    public static string iecAddressOfDevice(string deviceToken, string dataType) {
        string raw;
        if (deviceToken == null) {
            raw = "";
        }
        else {
            raw = deviceToken;
        }
        // The token is trimmed and upper-cased, so the exact string comparisons on kind in
        // BuildIecAddress match lower-case input too.
        var d = raw.Trim().ToUpperInvariant();
        var m = device.Match(d);
        if (!m.Success) {
            return "";
        }
        return BuildIecAddress(dataType, m, null);
    }

    internal static string tsvClean(string value) {
        if (string.IsNullOrEmpty(value)) {
            return "";
        }
        // Tabs and line breaks inside a value become spaces. This keeps each label on one CRLF
        // line with the expected number of tab fields.
        return value.Replace('\t', ' ').Replace("\r", " ").Replace("\n", " ");
    }

    public static string renderNativeText(string projectName, FSharpList<Gxw3LabelRow> rows) {
        var sb = new StringBuilder();
        sb.Append("Project Name\t");
        string name;
        // A null or blank project name falls back to a fixed default, so the first header row
        // always has a value.
        if (string.IsNullOrWhiteSpace(projectName)) {
            name = "MELRONOR_GXW3_PROJECT";
        }
        else {
            name = projectName;
        }
        sb.Append(tsvClean(name)).Append("\r\n");
        sb.Append(string.Join("\t", headerColumns)).Append("\r\n");
        var current = rows;
        var rest = current.TailOrNull;
        // Walks the F# list by hand. TailOrNull is null only for the empty list, so the loop stops
        // after the last cons cell, and HeadOrDefault is always a real row.
        while (rest != null) {
            var r = current.HeadOrDefault;
            // Writes seven tab-separated fields: the label name, class, data type, constant,
            // device, the IEC address derived from the device and data type, and the comment. The
            // address may be an empty field. Every line ends in CRLF, as the verifier's split
            // expects.
            sb.Append(tsvClean(r.labelName)).Append('\t').Append(tsvClean(r.labelClass)).Append('\t').Append(tsvClean(r.dataType)).Append('\t').Append(tsvClean(r.constant)).Append('\t').Append(tsvClean(r.device)).Append('\t').Append(iecAddressOfDevice(r.device, r.dataType)).Append('\t').Append(tsvClean(r.comment)).Append("\r\n");
            current = rest;
            rest = current.TailOrNull;
        }
        return sb.ToString();
    }

    public static byte[] encodeUtf16LeWithBom(string text) {
        string safe;
        if (text == null) {
            safe = "";
        }
        else {
            safe = text;
        }
        // Prepends the FF FE byte order mark to the UTF-16LE bytes. Null text yields just the two
        // mark bytes.
        return new byte[] { ((byte)255), ((byte)254) }.Concat(Encoding.Unicode.GetBytes(safe)).ToArray();
    }

    public static Gxw3NativeLabelCsv generate(string projectName, string globalLabelsCsv) {
        var rows = parseGlobalLabelsCsv(globalLabelsCsv);
        var text = renderNativeText(projectName, rows);
        var bytes = encodeUtf16LeWithBom(text);
        // The hash covers the encoded bytes including the mark, written as lower-case hex after
        // "sha256:". This gives 64 hex characters.
        return new Gxw3NativeLabelCsv(rows, text, bytes, "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant());
    }

    internal static FSharpResult<Unit, FSharpList<string>> ValidateUtf16Content(byte[] bytes, Unit unitVar) {
        // Callers must guarantee at least two bytes. verify does this before calling here.
        if (bytes[0] != 255 || bytes[1] != 254) {
            return FSharpResult<Unit, FSharpList<string>>.NewError(FSharpList<string>.Cons("UTF-16LE byte order mark FF FE is missing.", FSharpList<string>.Empty));
        }
        var text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
        // Splits on CRLF and drops empty pieces. A trailing CRLF therefore adds no line, and blank
        // lines anywhere are skipped.
        var lines = ArrayModule.Filter(FSharpFunc<string, bool>.FromConverter(l => !string.Equals(l, "")), text.Split(new string[] { "\r\n" }, StringSplitOptions.None));
        var errors = new List<string>();
        // With fewer than two lines only this one error is reported. Otherwise all checks below
        // run and their errors accumulate.
        if (lines.Length < 2) {
            errors.Add("Two header rows are required.");
        }
        else {
            if (!lines[0].StartsWith("Project Name\t", StringComparison.OrdinalIgnoreCase)) {
                errors.Add("First header row must start with 'Project Name'.");
            }
            // The second row must match the joined header exactly, including case. The first row
            // only needs its prefix, compared case-insensitively.
            if (!string.Equals(lines[1], string.Join("\t", headerColumns))) {
                errors.Add("Second header row does not list the GX Works3 label columns.");
            }
            // Checks data lines from the third line on. Index 0 is reported as "Row 3", so the
            // numbers count the two header rows when no blank lines were skipped.
            ArrayModule.IterateIndexed(FSharpFunc<int, FSharpFunc<string, Unit>>.FromConverter(index => FSharpFunc<string, Unit>.FromConverter(line => {
                var columns = line.Split('\t').Length;
                if (columns != headerColumns.Length) {
                    errors.Add(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("Row %d has %d columns; expected %d.")).Invoke(index + 3).Invoke(columns).Invoke(headerColumns.Length));
                }
                return null;
            })), ArrayModule.Skip(2, lines));
        }
        if (errors.Count == 0) {
            return FSharpResult<Unit, FSharpList<string>>.NewOk(null);
        }
        return FSharpResult<Unit, FSharpList<string>>.NewError(ListModule.OfSeq(errors));
    }

    public static FSharpResult<Unit, FSharpList<string>> verify(byte[] bytes) {
        // Null, zero bytes and a single byte all give the same "File is empty." error.
        if (bytes == null || bytes.Length < 2) {
            return FSharpResult<Unit, FSharpList<string>>.NewError(FSharpList<string>.Cons("File is empty.", FSharpList<string>.Empty));
        }
        return ValidateUtf16Content(bytes, null);
    }

    public static VerificationProvenance provenanceOf(byte[] bytes) {
        var result = verify(bytes);
        // Any verification error gives notRun rather than a failed result, so the error texts are
        // available only from verify.
        if (!result.IsError) {
            return ExportProvenance.structural("GXW3-LABEL-CSV-UTF16LE-1");
        }
        return ExportProvenance.notRun;
    }

    internal static FSharpOption<Tuple<string, int>> ParseXyDevice(string token) {
        var pattern = xyDevice;
        string raw;
        if (token == null) {
            raw = "";
        }
        else {
            raw = token;
        }
        // The anchored pattern requires the whole trimmed token to be X or Y followed by hex
        // digits. "x1f" gives ("X", 31), while "D100" or "X1 " plus extra text gives None.
        var m = pattern.Match(raw.Trim().ToUpperInvariant());
        if (m.Success) {
            return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(m.Groups[1].Value, int.Parse(m.Groups[2].Value, NumberStyles.HexNumber, inv)));
        }
        else {
            return null;
        }
    }

    public static IqrModuleMap buildModuleMap(string cpuModel, VendorUserFbProgram prog, FSharpList<Gxw3LabelRow> rows) {
        // Maps label name to device token. With duplicate names, Map.ofList keeps the entry that
        // comes later in the list.
        var deviceByLabel = MapModule.OfList(ListModule.Map(FSharpFunc<Gxw3LabelRow, Tuple<string, string>>.FromConverter(r => new Tuple<string, string>(r.labelName, r.device)), rows));
        // Only located globals are placed, kept in Globals order. Unbound internal globals are
        // only listed by name, sorted.
        var locatedNames = ListModule.Choose(FSharpFunc<VendorGlobalSym, FSharpOption<string>>.FromConverter(g => !g.Binding.IsUnboundInternal ? FSharpOption<string>.Some(g.Name) : null), prog.Globals);
        var unbound = ListModule.Sort(ListModule.Choose(FSharpFunc<VendorGlobalSym, FSharpOption<string>>.FromConverter(g => g.Binding.IsUnboundInternal ? FSharpOption<string>.Some(g.Name) : null), prog.Globals));
        // Sorts each located name into one of two groups. A name that has an X or Y device joins
        // placed as (name, kind, number). Every other name joins registers, including names with
        // no label row. Both lists are built in reverse, and the order is fixed by later sorting.
        var fold = ListModule.Fold(FSharpFunc<Tuple<FSharpList<Tuple<string, string, int>>, FSharpList<string>>, FSharpFunc<string, Tuple<FSharpList<Tuple<string, string, int>>, FSharpList<string>>>>.FromConverter(tupledArg => {
            var placed = tupledArg.Item1;
            var registers = tupledArg.Item2;
            return FSharpFunc<string, Tuple<FSharpList<Tuple<string, string, int>>, FSharpList<string>>>.FromConverter(name => {
                var found = MapModule.TryFind(name, deviceByLabel);
                string token;
                if (found == null) {
                    token = "";
                }
                else {
                    token = found.Value;
                }
                var xy = ParseXyDevice(token);
                if (xy == null) {
                    return new Tuple<FSharpList<Tuple<string, string, int>>, FSharpList<string>>(placed, FSharpList<string>.Cons(name, registers));
                }
                var kind = xy.Value.Item1;
                var num = xy.Value.Item2;
                return new Tuple<FSharpList<Tuple<string, string, int>>, FSharpList<string>>(FSharpList<Tuple<string, string, int>>.Cons(new Tuple<string, string, int>(name, kind, num), placed), registers);
            });
        }), new Tuple<FSharpList<Tuple<string, string, int>>, FSharpList<string>>(FSharpList<Tuple<string, string, int>>.Empty, FSharpList<string>.Empty), locatedNames);
        var registerOnly = fold.Item2;
        var placedDevices = fold.Item1;
        // Groups placed points by kind and 16-point block head (number / 16 * 16), then orders all
        // X blocks before Y blocks by head. For example, X31 falls in block ("X", 16).
        var modules = ListModule.MapIndexed(FSharpFunc<int, FSharpFunc<Tuple<Tuple<string, int>, FSharpList<Tuple<string, string, int>>>, IqrIoModule>>.FromConverter(index => FSharpFunc<Tuple<Tuple<string, int>, FSharpList<Tuple<string, string, int>>>, IqrIoModule>.FromConverter(tupledArg => {
            var head = tupledArg.Item1;
            var pts = tupledArg.Item2;
            var kind = head.Item1;
            var num = head.Item2;
            // The index after sorting decides the slot, so slots start at 1 and input modules get
            // the lower slot numbers. Slot 0 is named separately in the JSON as the network
            // module.
            var slot = 1 + index;
            string moduleName;
            if (string.Equals(kind, "X")) {
                moduleName = "RX40C7";
            }
            else {
                moduleName = "RY40PT5P";
            }
            // The head device prints as the kind plus upper-case hex, so ("X", 16) becomes X10.
            // Points is always 16, used is the number of labels in the block, and the labels are
            // sorted by name.
            return new IqrIoModule(slot, moduleName, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s%X")).Invoke(kind).Invoke(num), 16, pts.Length, ListModule.Sort(ListModule.Map(FSharpFunc<Tuple<string, string, int>, string>.FromConverter(v => v.Item1), pts)));
        })), ListModule.SortBy(FSharpFunc<Tuple<Tuple<string, int>, FSharpList<Tuple<string, string, int>>>, Tuple<int, int>>.FromConverter(p => new Tuple<int, int>(string.Equals(p.Item1.Item1, "X") ? 0 : 1, p.Item1.Item2)), ListModule.GroupBy(FSharpFunc<Tuple<string, string, int>, Tuple<string, int>>.FromConverter(v => new Tuple<string, int>(v.Item2, v.Item3 / 16 * 16)), placedDevices)));
        var labelJson = FSharpFunc<string, JsonNode>.FromConverter((value) => { var o = JsonValue.Create(value); return o; });
        var moduleJson = FSharpFunc<IqrIoModule, JsonNode>.FromConverter(m => CreateJsonObject(
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("slot", JsonValue.Create(m.slotNumber)),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("module", JsonValue.Create(m.moduleName)),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("headDevice", JsonValue.Create(m.headDeviceName)),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("points", JsonValue.Create(m.pointCount)),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("used", JsonValue.Create(m.usedCount)),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("labels", array(ListModule.Map(labelJson, m.labelList))),
            FSharpList<Tuple<string, JsonNode>>.Empty))))))));
        // The JSON repeats the fixed rack parts and writes cpuModel exactly as given. This method
        // does not check it against allowedCpuModels. The import and acceptance fields are always
        // written as NOT_RUN.
        var json = CreateJsonObject(
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("schema", JsonValue.Create("melronor-mitsubishi-iqr-module-map/1")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("base", JsonValue.Create("R38B")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("powerSupply", JsonValue.Create("R61P")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("cpu", JsonValue.Create(cpuModel)),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("slot0Network", JsonValue.Create("RJ71EN71")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("partSelectionBasis", JsonValue.Create("ENGINEERING_REFERENCE_NOT_PROCUREMENT")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("vendorIdeImport", JsonValue.Create("NOT_RUN")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalAcceptance", JsonValue.Create("NOT_RUN")),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("ioModules", array(ListModule.Map(moduleJson, modules))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("registerOnlyLabels", array(ListModule.Map(FSharpFunc<string, JsonNode>.FromConverter(value => { var o = JsonValue.Create(value); return o; }), ListModule.Sort(registerOnly)))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("logicalUnbound", array(ListModule.Map(FSharpFunc<string, JsonNode>.FromConverter(value => { var o = JsonValue.Create(value); return o; }), unbound))),
            FSharpList<Tuple<string, JsonNode>>.Empty))))))))))));
        // The record carries the same sorted register-only and unbound lists as the JSON, so both
        // views agree.
        return new IqrModuleMap("R38B", "R61P", cpuModel, "RJ71EN71", modules, ListModule.Sort(registerOnly), unbound, json);
    }

}
