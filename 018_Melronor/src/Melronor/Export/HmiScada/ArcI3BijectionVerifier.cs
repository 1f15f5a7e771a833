/*
 * Audits exported HMI/SCADA tag rows against a rule that writable tags must not reach physical
 * outputs, and builds a receipt and its JSON form. A row counts as writable unless its access tag
 * is 0. A writable row is flagged if its address matches one of the shared output regexes, if its
 * bit span overlaps a known output span, or if its upper-cased name fits one of the fixed name
 * patterns. auditWithPhysicalOutputs first merges the caller's output spans with spans taken from
 * rows marked as physical outputs, then filters, sorts and groups the rows into the receipt.
 * verifyWithPhysicalOutputs turns a non-empty violation list into an error diagnostic, and
 * receiptJson serialises the receipt with a fixed property order.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
namespace Melronor.Export.HmiScada
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class ArcI3BijectionVerifier
  {
    /// <summary>
    /// Regex list shared with the alarm export, so both exports classify physical output addresses
    /// with the same patterns.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<Regex> physicalOutputPatterns
    {
      get
      {
        return AlarmExport.ReceiptComparers.AddressPatterns;
      }
    }
    public static bool isPhysicalOutputAddress(string address)
    {
      // Null, empty or blank addresses are never treated as physical outputs.
      if (string.IsNullOrWhiteSpace(address))
        return false;
      // Surrounding whitespace is trimmed before matching, so a padded address matches the same
      // patterns as the bare one.
      string trimmed = address.Trim();
      return ListModule.Exists(FSharpFunc<Regex, bool>.FromConverter(pattern => pattern.IsMatch(trimmed)), physicalOutputPatterns);
    }

    /// <summary>
    /// Access tag 1 gives "ReadWrite" and tag 2 gives "WriteOnly". Tag 0 and any other value fall
    /// through to "ReadOnly".
    /// </summary>
    public static string accessText(HmiTagAccess access)
    {
      int tag680 = access.Tag;
      if (tag680 == 1)
        return "ReadWrite";
      if (tag680 == 2)
        return "WriteOnly";
      return "ReadOnly";
    }

    /// <summary>
    /// Only access tag 0 makes a row non-writable. Tags 1, 2 and any other value count as writable
    /// here.
    /// </summary>
    internal static bool isWritable(HmiTagRow row)
    {
      int tag687 = row.HmiTagAccess.Tag;
      if (tag687 == 0)
        return false;
      if (tag687 == 1)
        return true;
      if (tag687 == 2)
        return true;
      return true;
    }

    public static bool isNonMailboxWritableLeak(string tagName)
    {
      if (string.IsNullOrWhiteSpace(tagName))
        return false;
      // The name is trimmed and upper-cased with invariant rules before the ordinal checks, so a
      // lower-case or padded name matches the same patterns.
      string text = tagName.Trim().ToUpperInvariant();
      if ((((string.Equals(text, "MODE_DRIVE_PERMITS_SNAP") || text.StartsWith("CMD_START_", StringComparison.Ordinal)) || (text.StartsWith("API_", StringComparison.Ordinal) && text.EndsWith("_CMD_IN", StringComparison.Ordinal))) || text.StartsWith("IO_V_", StringComparison.Ordinal)) || text.StartsWith("HMI_PB_LATCH_RESUME_", StringComparison.Ordinal))
        return true;
      if (text.StartsWith("HMI_LATCH_RESUME_GEN_", StringComparison.Ordinal))
        return true;
      if (text.StartsWith("HMI_LR_", StringComparison.Ordinal))
        return true;
      return text.StartsWith("HMI_LG_", StringComparison.Ordinal);
    }

    /// <summary>
    /// Nothing is parsed here. Each row that is marked as a physical output and has a non-blank bit
    /// address becomes a (vendor, address, "") entry. These entries are placed ahead of the
    /// caller's list, giving one combined list for overlapsPhysicalOutput.
    /// </summary>
    internal static FSharpList<Tuple<string, string, string>> parsePhysicalOutputSpans(FSharpList<Tuple<string, string, string>> physicalOutputs, FSharpList<HmiTagRow> rows)
    {
      return ListModule.Append(ListModule.Map(FSharpFunc<HmiTagRow, Tuple<string, string, string>>.FromConverter(r => new Tuple<string, string, string>(r.VendorName, r.BitAddress, "")), ListModule.Filter(FSharpFunc<HmiTagRow, bool>.FromConverter(r => (r.IsPhysicalOutputAddress ? (!string.IsNullOrWhiteSpace(r.BitAddress)) : false)), rows)), physicalOutputs);
    }

    public static bool overlapsPhysicalOutput(FSharpList<Tuple<string, string, string>> physicalOutputs, HmiTagRow row)
    {
      // A row without a bit address cannot overlap anything, so it is rejected before the span
      // parser runs.
      if (string.IsNullOrWhiteSpace(row.BitAddress))
        return false;
      var spanOptA = VendorAddressAllocation.tryParseAuditDeviceBitSpan(row.VendorName, row.BitAddress, "");
      // The parser returns an optional (area, start, length) triple. If the row's address has no
      // parsable span, it cannot overlap any output.
      if (spanOptA == null)
        return false;
      var spanA = spanOptA.Value;
      long startA = spanA.Item2;
      long lenA = spanA.Item3;
      string areaA = spanA.Item1;
      return ListModule.Exists(FSharpFunc<Tuple<string, string, string>, bool>.FromConverter(tupledArg => {
        string a = tupledArg.Item1;
        string b = tupledArg.Item2;
        string c = tupledArg.Item3;
        // An output entry applies to the row only when its vendor is the wildcard "*" or equals
        // the row's vendor, ignoring case.
        if (!string.Equals(a, "*") && !string.Equals(a, row.VendorName, StringComparison.OrdinalIgnoreCase))
          return false;
        // The output address is parsed with the row's vendor name and the entry's third field, so
        // a wildcard entry is read in the row's own vendor format.
        var spanOptB = VendorAddressAllocation.tryParseAuditDeviceBitSpan(row.VendorName, b, c);
        if (spanOptB == null)
          return false;
        var spanB = spanOptB.Value;
        long startB = spanB.Item2;
        long lenB = spanB.Item3;
        string areaB = spanB.Item1;
        bool sameArea = string.Equals(areaA, areaB);
        // Half-open interval test on spans within the same area; the area names are compared
        // case-sensitively. Start 8 length 8 against start 12 length 1 gives 8<13 and 12<16, so
        // they overlap. Start 0 length 8 against start 8 length 1 fails 8<8, so adjacent spans do
        // not overlap.
        return sameArea && ((startA < startB + lenB) && (startB < startA + lenA));
      }), physicalOutputs);
    }

    /// <summary>
    /// A row violates ARC-I3 when it is writable and its address is a physical output, bit-overlaps
    /// one of the listed outputs, or its name is a non-mailbox writable signal.
    /// </summary>
    internal static bool isViolationWithPhysicalOutputs(FSharpList<Tuple<string, string, string>> physicalOutputs, HmiTagRow row)
    {
      if (!isWritable(row))
        return false;
      // The checks run in order and stop at the first true result, so the span parser only runs
      // for writable rows whose address matched no regex.
      return isPhysicalOutputAddress(row.BitAddress) || overlapsPhysicalOutput(physicalOutputs, row) || isNonMailboxWritableLeak(row.TagName);
    }

    internal static int ordinal(string a, string b)
    {
      return string.CompareOrdinal(a, b);
    }

    public static ArcI3Receipt auditWithPhysicalOutputs(FSharpList<Tuple<string, string, string>> physicalOutputs, FSharpList<HmiTagRow> rows)
    {
      // The spans are combined once, before filtering. A writable row marked as a physical output
      // can therefore match its own entry when its address parses.
      var parsedOutputs = parsePhysicalOutputSpans(physicalOutputs, rows);
      // Violations keep the input row order. Duplicate rows produce duplicate violations, and the
      // receipt's violation count is this list's length.
      var rawViolations = ListModule.Map(FSharpFunc<HmiTagRow, ArcI3Violation>.FromConverter(row => new ArcI3Violation(row.VendorName, row.FileName, row.TagName, row.BitAddress)), ListModule.Filter(FSharpFunc<HmiTagRow, bool>.FromConverter(row => isViolationWithPhysicalOutputs(parsedOutputs, row)), rows));
      FSharpFunc<string, FSharpFunc<string, int>> byOrdinal = FSharpFunc<string, FSharpFunc<string, int>>.FromConverter(left => FSharpFunc<string, int>.FromConverter(right => ordinal(left, right)));
      // Writable tag names are made distinct and then sorted ordinally, so the output does not
      // depend on row order. A name seen on both a writable row and a read-only row appears in
      // both lists.
      FSharpList<string> writableTags = ListModule.SortWith(byOrdinal, ListModule.Distinct(ListModule.Map(FSharpFunc<HmiTagRow, string>.FromConverter(row => row.TagName), ListModule.Filter(FSharpFunc<HmiTagRow, bool>.FromConverter(row => isWritable(row)), rows))));
      FSharpList<string> readOnlyTags = ListModule.SortWith(byOrdinal, ListModule.Distinct(ListModule.Map(FSharpFunc<HmiTagRow, string>.FromConverter(row => row.TagName), ListModule.Filter(FSharpFunc<HmiTagRow, bool>.FromConverter(x => (!isWritable(x))), rows))));
      FSharpFunc<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>, FSharpFunc<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>, int>> byFileKey = FSharpFunc<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>, FSharpFunc<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>, int>>.FromConverter(left => FSharpFunc<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>, int>.FromConverter(right => {
        int byVendor = string.CompareOrdinal(left.Item1.Item1, right.Item1.Item1);
        if (byVendor != 0)
          return byVendor;
        return string.CompareOrdinal(left.Item1.Item2, right.Item1.Item2);
      }));
      // Rows are grouped by (vendor, file) and the groups are ordered by vendor, then by file
      // name, both ordinally.
      FSharpList<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>> files = ListModule.SortWith(byFileKey, ListModule.GroupBy(FSharpFunc<HmiTagRow, Tuple<string, string>>.FromConverter(row => new Tuple<string, string>(row.VendorName, row.FileName)), rows));
      FSharpList<ArcI3FileAudit> filesAudited = ListModule.Map(FSharpFunc<Tuple<Tuple<string, string>, FSharpList<HmiTagRow>>, ArcI3FileAudit>.FromConverter(tupledArg => {
        Tuple<string, string> fileKey = tupledArg.Item1;
        FSharpList<HmiTagRow> fileRows = tupledArg.Item2;
        // Each file's writable and read-only counts are complementary filters, so together they
        // always equal the file's row count.
        return new ArcI3FileAudit(fileKey.Item1, fileKey.Item2, fileRows.Length, ListModule.Filter(FSharpFunc<HmiTagRow, bool>.FromConverter(row => isWritable(row)), fileRows).Length, ListModule.Filter(FSharpFunc<HmiTagRow, bool>.FromConverter(x => (!isWritable(x))), fileRows).Length);
      }), files);
      // The receipt carries a fixed schema string and invariant id, the total row count and the
      // violation count.
      return new ArcI3Receipt("melronor-hmi-arc-i3-receipt/1", "ARC-I3", rows.Length, rawViolations.Length, writableTags, readOnlyTags, filesAudited, rawViolations);
    }

    public static FSharpResult<ArcI3Receipt, ExportDiagnostic> verifyWithPhysicalOutputs(FSharpList<Tuple<string, string, string>> physicalOutputs, FSharpList<HmiTagRow> rows)
    {
      var receipt = auditWithPhysicalOutputs(physicalOutputs, rows);
      // A zero violation count means an Ok result that carries the full receipt.
      if (receipt.ReceiptDirectPhysicalOutputWriteTagCount == 0)
        return FSharpResult<ArcI3Receipt, ExportDiagnostic>.NewOk(receipt);
      // Head is safe here because the count equals the violation list's length, which is non-zero
      // on this path.
      var first = receipt.ReceiptViolationList.Head;
      string text = $"ARC-I3 violated: {receipt.ReceiptDirectPhysicalOutputWriteTagCount} writable tag(s) expose or bit-overlap a physical output; first {first.ViolationVendorName}/{first.ViolationFileName} '{first.ViolationTagName}' at '{first.ViolationAddress}'.";
      // The diagnostic has numeric code 500, the hmi-scada area and the receipt file name, and its
      // message names only the first violation.
      return FSharpResult<ArcI3Receipt, ExportDiagnostic>.NewError(new ExportDiagnostic("EXPORT-E500_ARC_I3_VIOLATION", 500, "hmi-scada", "hmi-arc-i3-receipt.json", text));
    }

    public static JsonObject receiptJson(ArcI3Receipt receipt)
    {
      Tuple<string, JsonNode> item = new Tuple<string, JsonNode>("schema", HmiScadaCommon.textNode(receipt.ReceiptSchema));
      Tuple<string, JsonNode> item2 = new Tuple<string, JsonNode>("invariant", HmiScadaCommon.textNode(receipt.ReceiptInvariant));
      // The rule text is a fixed string. It is not built from the regex list or from the overlap
      // and name checks.
      Tuple<string, JsonNode> item3 = new Tuple<string, JsonNode>("rule", HmiScadaCommon.textNode("No HMI/SCADA/OPC UA tag with ReadWrite or WriteOnly access may address a physical output (%Q*, Q*, Y*, Local:n:O)."));
      string propertyName = "totalTags";
      int total = receipt.ReceiptTotalTags;
      // A null options value creates the node with default JsonNodeOptions.
      JsonNodeOptions? options = null;
      Tuple<string, JsonNode> item4 = new Tuple<string, JsonNode>(propertyName, System.Text.Json.Nodes.JsonValue.Create(total, options));
      string propertyName2 = "directPhysicalOutputWriteTags";
      // The local total is reused to hold the violation count.
      total = receipt.ReceiptDirectPhysicalOutputWriteTagCount;
      int value = total;
      options = null;
      Tuple<string, JsonNode> item5 = new Tuple<string, JsonNode>(propertyName2, System.Text.Json.Nodes.JsonValue.Create(value, options));
      string propertyName3 = "verdict";
      // The verdict comes from the violation count alone: 0 gives "PASS" and anything else gives
      // "FAIL".
      string value2 = receipt.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL";
      // The nested Cons chain fixes the property order in the output: schema, invariant, rule,
      // counts, verdict, tag lists, per-file audits, violations, then three constant status
      // strings. The file and violation arrays keep the order they have in the receipt.
      return HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(item, FSharpList<Tuple<string, JsonNode>>.Cons(item2, FSharpList<Tuple<string, JsonNode>>.Cons(item3, FSharpList<Tuple<string, JsonNode>>.Cons(item4, FSharpList<Tuple<string, JsonNode>>.Cons(item5, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(propertyName3, HmiScadaCommon.textNode(value2)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("writableCommandMailboxTags", HmiScadaCommon.stringArray(receipt.ReceiptWritableCommandMailboxTagList)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("readOnlyStatusAndLampTags", HmiScadaCommon.stringArray(receipt.ReceiptReadOnlyStatusAndLampTagList)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("filesAudited", HmiScadaCommon.objectArray(ListModule.Map(FSharpFunc<ArcI3FileAudit, JsonObject>.FromConverter(f => HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("vendor", HmiScadaCommon.textNode(f.AuditVendorName)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("file", HmiScadaCommon.textNode(f.AuditFileName)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("tags", System.Text.Json.Nodes.JsonValue.Create(f.AuditTagCount)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("writable", System.Text.Json.Nodes.JsonValue.Create(f.AuditWritableCount)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("readOnly", System.Text.Json.Nodes.JsonValue.Create(f.AuditReadOnlyCount)), FSharpList<Tuple<string, JsonNode>>.Empty))))))), receipt.ReceiptFilesAuditedList))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("violations", HmiScadaCommon.objectArray(ListModule.Map(FSharpFunc<ArcI3Violation, JsonObject>.FromConverter(v => HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("vendor", HmiScadaCommon.textNode(v.ViolationVendorName)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("file", HmiScadaCommon.textNode(v.ViolationFileName)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("tag", HmiScadaCommon.textNode(v.ViolationTagName)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("address", HmiScadaCommon.textNode(v.ViolationAddress)), FSharpList<Tuple<string, JsonNode>>.Empty)))))), receipt.ReceiptViolationList))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("offlineValidation", HmiScadaCommon.textNode("STRUCTURAL_VERIFIED:ARC-I3-AUDIT-1")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("vendorIdeImport", HmiScadaCommon.textNode("NOT_RUN")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalAcceptance", HmiScadaCommon.textNode("NOT_RUN")), FSharpList<Tuple<string, JsonNode>>.Empty))))))))))))));
    }
  }
}
