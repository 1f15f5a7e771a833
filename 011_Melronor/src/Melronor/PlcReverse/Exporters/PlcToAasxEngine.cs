/*
 * Packages PLC reverse-engineering output as an AASX. buildWithSdf first builds a core package
 * from DS2 text with an SDF option, then appends the non-blank CSV and JSON reports as evidence
 * entries, and hashes the final bytes. When splitDevices is set, it also groups the CSV rows by
 * device, generates a small DS2 v2 model per device, builds one AASX from each, and wraps them in
 * one deterministic ZIP. The helper methods near the top implement the ordering, hashing and
 * equality of PlcAasxResult, which compare fields in declaration order, and the content-type
 * bookkeeping for added ZIP entries.
 */
namespace Melronor.PlcReverse.Exporters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Compression;
  using System.Linq;
  using System.Security.Cryptography;
  using System.Text;
  using System.Xml.Linq;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Melronor.Aas;
  using Melronor.Core;
  using Melronor.PlcReverse;

  /// Builds a PLC-reverse AASX package from in-memory tool outputs.
  public static partial class PlcToAasxEngine {

    /// UTF-8 encoding without byte-order mark, shared with the ZIP helpers.
    internal static UTF8Encoding utf8NoBom {
      // buildWithSdf encodes every evidence text with this encoding, so those entries start with
      // no byte-order mark.
      get { return Patterns.ZipDefaults.Utf8NoBom; }
    }

    /// Fixed entry timestamp used for deterministic ZIP output.
    internal static DateTimeOffset fixedZipTimestamp {
      get { return Patterns.ZipDefaults.DosEpoch; }
    }

    /// <summary>
    /// Orders two results field by field and stops at the first field that differs, using the
    /// default generic comparer. A null right side sorts before any instance, so the result is 1.
    /// The left side is dereferenced without a check, because it is always the instance that
    /// CompareTo was called on.
    /// </summary>
    internal static int CompareResults(PlcAasxResult left, PlcAasxResult right) {
      if (right == null) {
        return 1;
      }
      // The package bytes are compared structurally through the F# generic comparer, not by
      // reference, so two separately built but identical packages tie here.
      int bytesOrder = LanguagePrimitives.GenericComparisonWithComparer<byte[]>(LanguagePrimitives.GenericComparer, left.packageBytes, right.packageBytes);
      if (bytesOrder != 0) {
        return bytesOrder;
      }
      int shaOrder = string.CompareOrdinal(left.packageSha256, right.packageSha256);
      if (shaOrder != 0) {
        return shaOrder;
      }
      int profileOrder = string.CompareOrdinal(left.profileName, right.profileName);
      if (profileOrder != 0) {
        return profileOrder;
      }
      int submodelOrder = left.submodelTotal.CompareTo(right.submodelTotal);
      // Only a negative submodel result returns here. A positive result or a tie is passed to
      // CompareRemainingFields, which returns the positive value itself or goes on to the later
      // fields.
      if (submodelOrder < 0) {
        return submodelOrder;
      }
      return CompareRemainingFields(left, right, submodelOrder);
    }

    /// <summary>
    /// Same field order as CompareResults, but the caller's comparer is used for the byte array,
    /// the optional device ZIP and the warning list. This is the path that IStructuralComparable
    /// takes.
    /// </summary>
    internal static int CompareResultsWithComparer(IComparer comp, PlcAasxResult left, PlcAasxResult right) {
      if (right == null) {
        return 1;
      }
      int bytesOrder = LanguagePrimitives.GenericComparisonWithComparer<byte[]>(comp, left.packageBytes, right.packageBytes);
      if (bytesOrder != 0) {
        return bytesOrder;
      }
      int shaOrder = string.CompareOrdinal(left.packageSha256, right.packageSha256);
      if (shaOrder != 0) {
        return shaOrder;
      }
      int profileOrder = string.CompareOrdinal(left.profileName, right.profileName);
      if (profileOrder != 0) {
        return profileOrder;
      }
      int submodelOrder = left.submodelTotal.CompareTo(right.submodelTotal);
      if (submodelOrder < 0) {
        return submodelOrder;
      }
      return CompareRemainingFieldsWithComparer(comp, left, right, submodelOrder);
    }

    /// A positive submodelOrder decides; on a tie the rest of the fields follow in declaration
    /// order: entry total, device ZIP bytes, device bundle total, warnings.
    internal static int CompareRemainingFields(PlcAasxResult left, PlcAasxResult right, int submodelOrder) {
      return CompareRemainingFieldsWithComparer(LanguagePrimitives.GenericComparer, left, right, submodelOrder);
    }

    /// <summary>
    /// The submodelOrder passed in is never negative, because the callers return negative values
    /// first. So a positive value decides, and zero falls through to the remaining fields.
    /// </summary>
    internal static int CompareRemainingFieldsWithComparer(IComparer comp, PlcAasxResult left, PlcAasxResult right, int submodelOrder) {
      if (submodelOrder > 0) {
        return submodelOrder;
      }
      int entryOrder = left.entryTotal.CompareTo(right.entryTotal);
      if (entryOrder != 0) {
        return entryOrder;
      }
      // With the F# generic comparer, an absent device ZIP (null for None) sorts before Some
      // bytes. Two Some values compare their arrays element by element.
      int zipOrder = LanguagePrimitives.GenericComparisonWithComparer<FSharpOption<byte[]>>(comp, left.deviceZipBytes, right.deviceZipBytes);
      if (zipOrder != 0) {
        return zipOrder;
      }
      int bundleOrder = left.deviceBundleTotal.CompareTo(right.deviceBundleTotal);
      if (bundleOrder != 0) {
        return bundleOrder;
      }
      // The warning lists are compared as F# lists through IStructuralComparable with the same
      // comparer, so the warnings are ordered element by element.
      return ((IStructuralComparable)left.warningList).CompareTo(right.warningList, comp);
    }

    /// <summary>
    /// Folds every field into one int in reverse declaration order, warnings first and package
    /// bytes last. Each step adds the fixed constant to the field hash plus the running hash
    /// shifted left by 6 and right by 2. The first step starts from 0, so it yields the constant
    /// plus the warnings hash. Overflow wraps because the arithmetic is unchecked.
    /// </summary>
    internal static int HashResult(IEqualityComparer comp, PlcAasxResult result) {
      int hash = 0;
      hash = -1640531527 + (result.warningList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (result.deviceBundleTotal + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<byte[]>>(comp, result.deviceZipBytes) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (result.entryTotal + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (result.submodelTotal + ((hash << 6) + (hash >> 2)));
      // A null profile or hash string counts as 0 instead of throwing, which matches string.Equals
      // treating two nulls as equal in EqualResults.
      int profileHash = result.profileName == null ? 0 : result.profileName.GetHashCode();
      hash = -1640531527 + (profileHash + ((hash << 6) + (hash >> 2)));
      int shaHash = result.packageSha256 == null ? 0 : result.packageSha256.GetHashCode();
      hash = -1640531527 + (shaHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<byte[]>(comp, result.packageBytes) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Checks the same fields as the comparison, in the same order, and short-circuits at the first
    /// mismatch. Neither argument is null-checked here; Equals(PlcAasxResult, IEqualityComparer)
    /// rejects a null right side before calling this method.
    /// </summary>
    internal static bool EqualResults(PlcAasxResult left, PlcAasxResult right, IEqualityComparer comp) {
      return LanguagePrimitives.GenericEqualityWithComparer<byte[]>(comp, left.packageBytes, right.packageBytes)
        && string.Equals(left.packageSha256, right.packageSha256)
        && string.Equals(left.profileName, right.profileName)
        && left.submodelTotal == right.submodelTotal
        && left.entryTotal == right.entryTotal
        && LanguagePrimitives.GenericEqualityWithComparer<FSharpOption<byte[]>>(comp, left.deviceZipBytes, right.deviceZipBytes)
        && left.deviceBundleTotal == right.deviceBundleTotal
        && left.warningList.Equals((object)right.warningList, comp);
    }

    /// Map a file extension to its OPC content type.
    internal static string contentTypeForExt(string ext) {
      // Accepts the extension with or without leading dots and in any case: ".CSV" becomes "csv",
      // which maps to text/csv.
      string e = ext.TrimStart('.').ToLowerInvariant();
      if (string.Equals(e, "rels")) {
        return "application/vnd.openxmlformats-package.relationships+xml";
      }
      if (string.Equals(e, "xml")) {
        return "application/xml";
      }
      if (string.Equals(e, "json")) {
        return "application/json";
      }
      if (string.Equals(e, "ds2")) {
        return "text/plain";
      }
      if (string.Equals(e, "st")) {
        return "text/plain";           // Structured Text is plain text
      }
      if (string.Equals(e, "csv")) {
        return "text/csv";
      }
      if (string.Equals(e, "svg")) {
        return "image/svg+xml";
      }
      if (string.Equals(e, "png")) {
        return "image/png";
      }
      // Any extension not listed above, including the empty one, falls back to the generic binary
      // type.
      return "application/octet-stream";
    }

    /// Add `<Default Extension="<ext>" ContentType="..."/>` elements to
    /// `[Content_Types].xml` for every new extension in the added paths.
    internal static void AddMissingContentTypeDefaults(ZipArchive zip, FSharpList<string> addedPaths, XDocument xdoc, XElement root, ZipArchiveEntry ctEntry) {
      // New Default elements reuse the root's namespace, so they match the existing elements that
      // the lookup below finds.
      XNamespace ns = root.Name.Namespace;
      // Existing extensions are gathered case-insensitively, so a declared "XML" already covers a
      // new "xml" path.
      HashSet<string> existingExts = new HashSet<string>(
        root.Elements(ns + "Default")
          .Select(e => e.Attribute(XName.Get("Extension")))
          .Where(attr => attr != null)
          .Select(attr => attr.Value),
        StringComparer.OrdinalIgnoreCase);
      bool changed = false;
      foreach (string p in addedPaths) {
        string ext = Path.GetExtension(p).TrimStart('.').ToLowerInvariant();
        // Paths with no extension are skipped. HashSet.Add also returns false for an extension
        // already seen earlier in addedPaths, so each extension gets at most one Default element.
        if (!string.IsNullOrWhiteSpace(ext) && existingExts.Add(ext)) {
          root.Add(new XElement(
            ns + "Default",
            new XAttribute(XName.Get("Extension"), ext),
            new XAttribute(XName.Get("ContentType"), contentTypeForExt(ext))));
          changed = true;
        }
      }
      if (changed) {
        // Keeps the document's own XML declaration when it has one; otherwise a UTF-8 version 1.0
        // declaration is written in front of the serialized root.
        string decl = xdoc.Declaration == null
          ? "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
          : xdoc.Declaration.ToString();
        string text = decl + "\n" + root.ToString(SaveOptions.None) + "\n";
        // The stale entry is removed before the rewritten text is stored under the same name.
        // ZipArchiveEntry.Delete requires the archive to be open in Update mode.
        ctEntry.Delete();
        createEntry(zip, "[Content_Types].xml", text);
      }
    }

    /// Build one AASX per device and wrap them into a single ZIP.
    internal static Tuple<FSharpOption<byte[]>, int> BuildDeviceBundlesZip(Dictionary<string, List<Ds2CsvEmitter.CsvRow>> byDevice) {
      List<Tuple<string, byte[]>> entries = new List<Tuple<string, byte[]>>();
      // Cap at 40 devices.
      List<string> ordered = byDevice.Keys.OrderBy(k => k, StringComparer.Ordinal).Take(40).ToList();
      foreach (string devId in ordered) {
        List<Ds2CsvEmitter.CsvRow> rows = byDevice[devId];
        // The sanitized name is used as the project prefix, the system name, the qualifier in
        // Main's calls and the .aasx file name.
        string deviceName = Ds2V2Emitter.safeIdent("Dev", devId);
        // Build a per-device DS2 v2 with one action per live CAP on this device.
        StringBuilder sb = new StringBuilder();
        sb.Append("ds2 v2;\n");
        sb.Append("project " + deviceName + "_Proj {\n");
        sb.Append("  active Main;\n");
        sb.Append("  system " + deviceName + " {\n    flow Flow {\n");
        // One cap per distinct sanitized API, in the order rows first mention it. Rows with the
        // same API share one work in the device flow.
        List<string> liveCaps = rows.Select(r => Ds2V2Emitter.safeIdent("Act", r.rowApi)).Distinct().ToList();
        // A device whose rows yield no cap still gets a placeholder Do work chained to Rearm, so
        // its flow is never empty.
        if (liveCaps.Count == 0) {
          sb.Append("      work Do;\n      work Rearm;\n      Do =|> Rearm;\n");
        } else if (liveCaps.Count == 1) {
          string cap = liveCaps[0];
          sb.Append($"      work {cap};\n      work Rearm;\n      {cap} =|> Rearm;\n");
        } else {
          // With caps A and B, this emits "work A; work B finished; A <|> B;" and no Rearm. With a
          // third cap C, it also emits work C, work Rearm and C =|> Rearm.
          string firstStep = liveCaps[0];
          string secondStep = liveCaps[1];
          List<string> rest = liveCaps.Skip(2).ToList();
          sb.Append($"      work {firstStep};\n      work {secondStep} finished;\n");
          foreach (string m in rest) {
            sb.Append("      work " + m + ";\n");
          }
          // Rearm is declared only when there are caps past the second, because only those caps
          // are chained to it.
          if (rest.Count > 0) {
            sb.Append("      work Rearm;\n");
          }
          sb.Append($"      {firstStep} <|> {secondStep};\n");
          foreach (string m in rest) {
            sb.Append("      " + m + " =|> Rearm;\n");
          }
        }
        sb.Append("    }\n");
        // Flow API block
        foreach (string cap in liveCaps) {
          sb.Append($"    api {cap} = Flow.{cap};\n");
        }
        sb.Append("  }\n");
        // Top-level Main system invoking the device's Flow API.
        sb.Append("  system Main {\n    flow Main {\n");
        // Output addresses are tracked per device and case-insensitively. A second row driving the
        // same output, even in another letter case, declares no second output port.
        HashSet<string> emittedCat = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        int rowIdx = 0;
        List<string> sequence = new List<string>();
        foreach (Ds2CsvEmitter.CsvRow r in rows) {
          rowIdx = rowIdx + 1;
          string capName = Ds2V2Emitter.safeIdent("Act", r.rowApi);
          // The row number makes step names unique even when rows share an API; for example, the
          // third row with API cap X becomes Step_3_X.
          string stepName = $"Step_{rowIdx}_{capName}";
          sequence.Add(stepName);
          List<string> conj = new List<string>();
          // Only double quotes are escaped before an address is placed inside the quoted literal.
          if (!string.IsNullOrWhiteSpace(r.rowOutAddress) && emittedCat.Add(r.rowOutAddress)) {
            // Output port, declared once per device.
            string safeCat = r.rowOutAddress.Replace("\"", "\\\"");
            conj.Add("output bool at \"" + safeCat + "\" = true;");
          }
          if (!string.IsNullOrWhiteSpace(r.rowInAddress)) {
            // Input port with a Boolean precondition.
            string safeCar = r.rowInAddress.Replace("\"", "\\\"");
            conj.Add("input bool at \"" + safeCar + "\" == true;");
          }
          // The contact and sensing clauses are added only when the row has at least one port. A
          // row with neither gets a plain call with no block.
          if (conj.Count > 0) {
            conj.Add("contact no;");
            conj.Add("sensing normal;");
            string conjStr = string.Join(" ", conj);
            sb.Append($"      work {stepName} {{ {deviceName}.{capName} {{ {conjStr} }} }}\n");
          } else {
            sb.Append($"      work {stepName} {{ {deviceName}.{capName}; }}\n");
          }
        }
        // Consecutive Main-work invocations per row.
        for (int i = 0; i <= sequence.Count - 2; i++) {
          // Links consecutive steps in row order: three steps give Step_1 => Step_2 and Step_2 =>
          // Step_3. With zero or one step the loop does not run.
          sb.Append($"      {sequence[i]} => {sequence[i + 1]};\n");
        }
        sb.Append("    }\n  }\n}\n");
        string ds2Text = sb.ToString();
        // Each device model is built with the same fixed arguments as the core package, except
        // that the DS2 text and name are its own and there is no SDF.
        StudioAasxSaveResult deviceResult = AasxPackageEngine.buildStudioSavePackage(ds2Text, FSharpOption<string>.Some(deviceName), null, null, null, 10);
        entries.Add(new Tuple<string, byte[]>(deviceName + ".aasx", deviceResult.AasxBytes));
      }
      // Final zip - wrap up entries into a single ZIP.
      if (entries.Count == 0) {
        // A null tuple item is F# None. This branch is reached only when byDevice is empty,
        // because each listed device adds exactly one entry.
        return new Tuple<FSharpOption<byte[]>, int>(null, 0);
      }
      // The count returned is the number of packages built, which is at most 40 and can be less
      // than the number of devices in byDevice.
      return new Tuple<FSharpOption<byte[]>, int>(FSharpOption<byte[]>.Some(AasxPackageEngine.createDeterministicZip(ListModule.OfSeq<Tuple<string, byte[]>>(entries))), entries.Count);
    }

    /// Group the CSV rows by device and emit a per-device AASX bundle.
    /// Returns the bundle zip bytes + count when there is at least one device.
    internal static Tuple<FSharpOption<byte[]>, int> buildSingleDeviceBundle(string projectName, NormalizedTag[] tags, FSharpList<Ds2CsvEmitter.CsvRow> csvRows, List<string> warnings) {
      // Group by device (skip "-" padding rows)
      Dictionary<string, List<Ds2CsvEmitter.CsvRow>> byDevice = new Dictionary<string, List<Ds2CsvEmitter.CsvRow>>(StringComparer.OrdinalIgnoreCase);
      // Groups keep the rows in their input order, which fixes the cap order and step numbering in
      // each device model.
      foreach (Ds2CsvEmitter.CsvRow r in csvRows) {
        // Padding rows whose API is "-" and rows with a blank device are left out. Device keys are
        // case-insensitive, so "PLC1" and "plc1" share one group under the spelling seen first.
        if (!string.Equals(r.rowApi, "-") && !string.IsNullOrWhiteSpace(r.rowDevice)) {
          List<Ds2CsvEmitter.CsvRow> group;
          if (!byDevice.TryGetValue(r.rowDevice, out group)) {
            group = new List<Ds2CsvEmitter.CsvRow>();
            byDevice[r.rowDevice] = group;
          }
          group.Add(r);
        }
      }
      // With no usable rows, the bundle step is skipped and the result has no device ZIP and a
      // count of 0.
      if (byDevice.Count == 0) {
        return new Tuple<FSharpOption<byte[]>, int>(null, 0);
      }
      return BuildDeviceBundlesZip(byDevice);
    }

    public static PlcToAasxEngine.PlcAasxResult buildWithSdf(string projectName, string ds2Text, string csvText, string ioTagJson, string errorTagsJson, string qualityJson, string gapJson, FSharpList<Ds2CsvEmitter.CsvRow> csvRows, NormalizedTag[] tags, bool splitDevices, FSharpOption<SdfDocument> preParsedSdfOpt) {
      List<string> warnings = new List<string>();
      // The core package comes first; its profile and submodel count pass unchanged into the
      // result.
      StudioAasxSaveResult r = AasxPackageEngine.buildStudioSavePackageWithSdf(ds2Text, FSharpOption<string>.Some(projectName), null, null, null, 10, preParsedSdfOpt);

      byte[] coreBytes = r.AasxBytes;
      string pkgProfile = r.PackageProfile;
      int submodelCount = r.SubmodelCount;
      List<Tuple<string, byte[]>> extraList = new List<Tuple<string, byte[]>>();
      // Each report is added only when its text is not blank, so the evidence entries depend on
      // which tool outputs were supplied. All of them go under the 05_plc_reverse folder.
      if (!string.IsNullOrWhiteSpace(csvText)) {
        extraList.Add(new Tuple<string, byte[]>("aasx/files/05_plc_reverse/ds2-table.csv", PlcToAasxEngine.utf8NoBom.GetBytes(csvText)));
      }
      if (!string.IsNullOrWhiteSpace(ioTagJson)) {
        extraList.Add(new Tuple<string, byte[]>("aasx/files/05_plc_reverse/io-tags.json", PlcToAasxEngine.utf8NoBom.GetBytes(ioTagJson)));
      }
      if (!string.IsNullOrWhiteSpace(errorTagsJson)) {
        extraList.Add(new Tuple<string, byte[]>("aasx/files/05_plc_reverse/error-usertags.json", PlcToAasxEngine.utf8NoBom.GetBytes(errorTagsJson)));
      }
      if (!string.IsNullOrWhiteSpace(qualityJson)) {
        extraList.Add(new Tuple<string, byte[]>("aasx/files/05_plc_reverse/quality-report.json", PlcToAasxEngine.utf8NoBom.GetBytes(qualityJson)));
      }
      if (!string.IsNullOrWhiteSpace(gapJson)) {
        extraList.Add(new Tuple<string, byte[]>("aasx/files/05_plc_reverse/gap-report.json", PlcToAasxEngine.utf8NoBom.GetBytes(gapJson)));
      }
      FSharpList<Tuple<string, byte[]>> extraEntries = ListModule.OfSeq<Tuple<string, byte[]>>(extraList);
      // Item1 holds the package bytes with the evidence appended, and Item2 becomes EntryCount.
      Tuple<byte[], int> evResult = PlcToAasxEngine.appendEvidenceToAasx(coreBytes, extraEntries);

      byte[] outBytes = evResult.Item1;
      int outEntryCount = evResult.Item2;
      // Optional per-device AASX bundle
      Tuple<FSharpOption<byte[]>, int> devBundle;
      // When splitDevices is off, no device rows are grouped, and the result has a null device ZIP
      // and a count of 0.
      if (splitDevices) {
        devBundle = PlcToAasxEngine.buildSingleDeviceBundle(projectName, tags, csvRows, warnings);
      } else {
        devBundle = new Tuple<FSharpOption<byte[]>, int>(null, 0);
      }

      FSharpOption<byte[]> deviceBundleZipBytes = devBundle.Item1;
      int deviceBundleCount = devBundle.Item2;
      // The hash covers the bytes after the evidence is appended, so AasxSha256 always matches
      // AasxBytes. Convert.ToHexString returns uppercase, so the text is lowercased.
      return new PlcToAasxEngine.PlcAasxResult(outBytes, Convert.ToHexString(SHA256.HashData(outBytes)).ToLowerInvariant(), pkgProfile, submodelCount, outEntryCount, deviceBundleZipBytes, deviceBundleCount, ListModule.OfSeq<string>(warnings));
    }

    /// Result of building a PLC-reverse AASX package.
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlcAasxResult : IEquatable<PlcAasxResult>, IStructuralEquatable, IComparable<PlcAasxResult>, IComparable, IStructuralComparable {
      /// <summary>
      /// Immutable record state, set only by the constructor. Every comparison, hash and equality
      /// member reads these fields directly.
      /// </summary>
      internal byte[] packageBytes;
      internal string packageSha256;
      internal string profileName;
      internal int submodelTotal;
      internal int entryTotal;
      internal FSharpOption<byte[]> deviceZipBytes;
      internal int deviceBundleTotal;
      internal FSharpList<string> warningList;

      /// Package bytes.
      public byte[] AasxBytes {
        get { return packageBytes; }
      }

      /// SHA-256 of AasxBytes, lowercase hex.
      public string AasxSha256 {
        get { return packageSha256; }
      }

      /// Package profile propagated unchanged from the underlying package build.
      public string PackageProfile {
        get { return profileName; }
      }

      /// Number of submodels emitted.
      public int SubmodelCount {
        get { return submodelTotal; }
      }

      /// Number of evidence entries added to the package.
      public int EntryCount {
        get { return entryTotal; }
      }

      /// Optional ZIP of per-device .aasx files.
      public FSharpOption<byte[]> DeviceBundleZipBytes {
        get { return deviceZipBytes; }
      }

      /// Number of device-specific .aasx entries; 0 when there is no bundle.
      public int DeviceBundleCount {
        get { return deviceBundleTotal; }
      }

      /// Warning strings produced during packaging.
      public FSharpList<string> Warnings {
        get { return warningList; }
      }

      /// <summary>
      /// Stores the arguments as given, without copying the arrays or checking for null.
      /// </summary>
      public PlcAasxResult(byte[] aasxBytes, string aasxSha256, string packageProfile, int submodelCount, int entryCount, FSharpOption<byte[]> deviceBundleZipBytes, int deviceBundleCount, FSharpList<string> warnings) {
        packageBytes = aasxBytes;
        packageSha256 = aasxSha256;
        profileName = packageProfile;
        submodelTotal = submodelCount;
        entryTotal = entryCount;
        deviceZipBytes = deviceBundleZipBytes;
        deviceBundleTotal = deviceBundleCount;
        warningList = warnings;
      }

      /// <summary>
      /// Uses F# structured formatting ("%+A"), which prints every field with its name.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString(
          new PrintfFormat<FSharpFunc<PlcAasxResult, string>, Unit, string, string, PlcAasxResult>("%+A")).Invoke(this);
      }

      /// <summary>
      /// The instance is always the left operand, so comparing against null gives 1.
      /// </summary>
      public int CompareTo(PlcAasxResult obj) {
        return PlcToAasxEngine.CompareResults(this, obj);
      }

      /// <summary>
      /// A null argument casts to null and compares as 1; an object of any other type makes the
      /// cast throw InvalidCastException.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((PlcAasxResult)obj);
      }

      public int CompareTo(object obj, IComparer comp) {
        return PlcToAasxEngine.CompareResultsWithComparer(comp, this, (PlcAasxResult)obj);
      }

      public int GetHashCode(IEqualityComparer comp) {
        return PlcToAasxEngine.HashResult(comp, this);
      }

      /// <summary>
      /// Uses the default F# equality comparer, so equal results under Equals(object) hash alike.
      /// </summary>
      public override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(PlcAasxResult obj, IEqualityComparer comp) {
        if (obj == null) {
          return false;
        }
        return PlcToAasxEngine.EqualResults(this, obj, comp);
      }

      public bool Equals(object obj, IEqualityComparer comp) {
        PlcAasxResult other = obj as PlcAasxResult;
        if (other != null) {
          return Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Uses F# equivalence-relation equality, which compares arrays, options and lists element by
      /// element, in the same field order as EqualResults.
      /// </summary>
      public bool Equals(PlcAasxResult obj) {
        if (obj == null) {
          return false;
        }
        return LanguagePrimitives.GenericEqualityER<byte[]>(packageBytes, obj.packageBytes)
          && string.Equals(packageSha256, obj.packageSha256)
          && string.Equals(profileName, obj.profileName)
          && submodelTotal == obj.submodelTotal
          && entryTotal == obj.entryTotal
          && LanguagePrimitives.GenericEqualityER<FSharpOption<byte[]>>(deviceZipBytes, obj.deviceZipBytes)
          && deviceBundleTotal == obj.deviceBundleTotal
          && LanguagePrimitives.GenericEqualityER<FSharpList<string>>(warningList, obj.warningList);
      }

      public override bool Equals(object obj) {
        PlcAasxResult other = obj as PlcAasxResult;
        if (other != null) {
          return Equals(other);
        }
        return false;
      }
    }
  }
}
