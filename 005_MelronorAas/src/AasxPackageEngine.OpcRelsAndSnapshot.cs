/*
 * Builds the Open Packaging Conventions metadata parts of an AASX package as XML text, and
 * assembles a JSON snapshot package from them. The snapshot method filters submodels and
 * supplementary files, renders the environment JSON and may add a thumbnail. It then passes the
 * supplementary entry paths to both the content-types builder and the supplementary-relationships
 * builder, so the two parts list the same files. inferMimeTypeForPath supplies content types for
 * extensions outside the fixed default table. The finished entry list is zipped and labelled with
 * a SHA-256 digest of the ZIP bytes, while ToPascalIdentifier is a separate helper that turns free
 * text into an identifier.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
  public static partial class AasxPackageEngine
  {
    /// <summary>
    /// Looks only at the extension, lowercased invariantly, so "Drawing.PDF" and "drawing.pdf" both
    /// give application/pdf. A path with no extension or an unlisted one falls through to
    /// application/octet-stream. Its table is wider than the default list in
    /// buildOpcContentTypesXmlForEntries, which calls it only for extensions missing from that
    /// list.
    /// </summary>
    internal static string inferMimeTypeForPath(string entryPath)
    {
      string ext = Path.GetExtension(entryPath).TrimStart('.').ToLowerInvariant();
      if (string.Equals(ext, "rels"))
        return "application/vnd.openxmlformats-package.relationships+xml";
      if (string.Equals(ext, "xml") || string.Equals(ext, "xgwx") || string.Equals(ext, "l5x"))
      {
        return "application/xml";
      }
      else if (string.Equals(ext, "json"))
      {
        return "application/json";
      }
      else if (string.Equals(ext, "ds2") || string.Equals(ext, "st") || string.Equals(ext, "scl") || string.Equals(ext, "usda") || string.Equals(ext, "txt") || string.Equals(ext, "md"))
      {
        return "text/plain";
      }
      else if (string.Equals(ext, "csv"))
      {
        return "text/csv";
      }
      else if (string.Equals(ext, "tsv"))
      {
        return "text/tab-separated-values";
      }
      else if (string.Equals(ext, "html") || string.Equals(ext, "htm"))
      {
        return "text/html";
      }
      else if (string.Equals(ext, "svg"))
      {
        return "image/svg+xml";
      }
      else if (string.Equals(ext, "pdf"))
      {
        return "application/pdf";
      }
      else if (string.Equals(ext, "dwg"))
      {
        return "application/acad";
      }
      else if (string.Equals(ext, "dxf"))
      {
        return "image/vnd.dxf";
      }
      else if (string.Equals(ext, "xlsx"))
      {
        return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
      }
      else if (string.Equals(ext, "png"))
      {
        return "image/png";
      }
      else if (string.Equals(ext, "jpg") || string.Equals(ext, "jpeg"))
      {
        return "image/jpeg";
      }
      else if (string.Equals(ext, "gif"))
      {
        return "image/gif";
      }
      else if (string.Equals(ext, "webp"))
      {
        return "image/webp";
      }
      else if (string.Equals(ext, "glb"))
      {
        return "model/gltf-binary";
      }
      else if (string.Equals(ext, "gltf"))
      {
        return "model/gltf+json";
      }
      else if (string.Equals(ext, "zip"))
      {
        return "application/zip";
      }
      else
      {
        return "application/octet-stream";
      }
    }

    /// <summary>
    /// Produces [Content_Types].xml text in a fixed order. It writes the built-in defaults, then
    /// one Default per new extension found in the entry paths. It then writes the Overrides for the
    /// origin part, for data.xml when present and for data.json, and finally one for each
    /// extensionless path. Sorting the paths first makes the result independent of the input order.
    /// </summary>
    internal static string buildOpcContentTypesXmlForEntries(FSharpList<string> extraEntryPaths)
    {
      // These defaults are always emitted, even when no entry uses them. L5X is written in
      // uppercase here, while path extensions are matched case-insensitively below.
      FSharpList<Tuple<string, string>> defaultExts = ListModule.OfArray(new Tuple<string, string>[]{new Tuple<string,string>("rels", "application/vnd.openxmlformats-package.relationships+xml"), new Tuple<string, string>("xml", "application/xml"), new Tuple<string, string>("json", "application/json"), new Tuple<string, string>("ds2", "text/plain"), new Tuple<string, string>("st", "text/plain"), new Tuple<string, string>("scl", "text/plain"), new Tuple<string, string>("csv", "text/csv"), new Tuple<string, string>("tsv", "text/tab-separated-values"), new Tuple<string, string>("html", "text/html"), new Tuple<string, string>("svg", "image/svg+xml"), new Tuple<string, string>("png", "image/png"), new Tuple<string, string>("usda", "text/plain"), new Tuple<string, string>("xgwx", "application/xml"), new Tuple<string, string>("L5X", "application/xml")});
      // Case-insensitive, so an entry extension that differs only in case from one already seen,
      // such as "PNG" against the default "png", adds no second Default.
      HashSet<string> seenExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      FSharpList<Tuple<string, string>> defaults_ = defaultExts;

      while (!defaults_.IsEmpty)
      {
        string ext = defaults_.Head.Item1;
        seenExts.Add(ext);
        defaults_ = defaults_.Tail;
      }

      List<Tuple<string, string>> overrides = new List<Tuple<string, string>>();
      List<Tuple<string, string>> extraDefaults = new List<Tuple<string, string>>();
      bool hasDataXml = false;
      // The ordinal sort decides which spelling of a repeated extension is kept. For "docs/A.PDF"
      // and "docs/b.pdf", 'A' (0x41) sorts before 'b' (0x62), so the Default is written with
      // Extension "PDF" and gets application/pdf from the lowercased lookup.
      FSharpList<string> sortedPaths = ListModule.SortWith<string>(FuncConvert.FromFunc<string, string, int>((x, y) => string.CompareOrdinal(x, y)), extraEntryPaths);

      while (!sortedPaths.IsEmpty)
      {
        string p = sortedPaths.Head;
        // Backslashes become slashes and leading slashes are dropped, so "\aasx\data.xml" matches
        // the fixed names below and override part names get exactly one leading slash.
        string normalized = p.Replace('\\', '/').TrimStart('/');
        // data.xml only switches on its dedicated text/xml Override instead of being handled as an
        // ordinary entry.
        if (string.Equals(normalized, "aasx/data.xml"))
        {
          hasDataXml = true;
        }
        else if (!string.Equals(normalized, "[Content_Types].xml") && !string.Equals(normalized, "aasx/aasx-origin") && !string.Equals(normalized, "aasx/data.json"))
        {
          string extension = Path.GetExtension(normalized).TrimStart('.');
          // A path with no extension cannot be covered by any Default, so it gets its own
          // Override, e.g. "/docs/README" with application/octet-stream.
          if (string.IsNullOrWhiteSpace(extension))
          {
            overrides.Add(new Tuple<string, string>("/" + normalized, "application/octet-stream"));
          }
          else if (seenExts.Add(extension))
          {
            extraDefaults.Add(new Tuple<string, string>(extension, inferMimeTypeForPath(normalized)));
          }
        }

        sortedPaths = sortedPaths.Tail;
      }

      List<string> lines = new List<string>();
      lines.Add("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      lines.Add("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">");

      FSharpList<Tuple<string, string>> defaults_1 = defaultExts;

      while (!defaults_1.IsEmpty)
      {
        Tuple<string, string> head = defaults_1.Head;
        string ext = head.Item1;
        string mime = head.Item2;
        lines.Add($"  <Default Extension=\"{sanitizeXmlAttr(ext)}\" ContentType=\"{sanitizeXmlAttr(mime)}\" />");
        defaults_1 = defaults_1.Tail;
      }

      List<Tuple<string, string>>.Enumerator enumerator = extraDefaults.GetEnumerator();

      try
      {
        while (enumerator.MoveNext())
        {
          Tuple<string, string> entry = enumerator.Current;
          lines.Add($"  <Default Extension=\"{sanitizeXmlAttr(entry.Item1)}\" ContentType=\"{sanitizeXmlAttr(entry.Item2)}\" />");
        }
      }
      finally
      {
        enumerator.Dispose();
      }

      // The origin and data.json Overrides are written even when the caller passes no paths.
      lines.Add("  <Override PartName=\"/aasx/aasx-origin\" ContentType=\"text/plain\" />");
      if (hasDataXml)
      {
        lines.Add("  <Override PartName=\"/aasx/data.xml\" ContentType=\"text/xml\" />");
      }

      lines.Add("  <Override PartName=\"/aasx/data.json\" ContentType=\"application/json\" />");

      List<Tuple<string, string>>.Enumerator enumerator_1 = overrides.GetEnumerator();

      try
      {
        while (enumerator_1.MoveNext())
        {
          Tuple<string, string> over = enumerator_1.Current;
          lines.Add($"  <Override PartName=\"{sanitizeXmlAttr(over.Item1)}\" ContentType=\"{sanitizeXmlAttr(over.Item2)}\" />");
        }
      }
      finally
      {
        enumerator_1.Dispose();
      }

      lines.Add("</Types>");
      // The trailing empty element makes the joined text end with a newline.
      lines.Add("");
      return StringModule.Concat("\n", lines);
    }

    /// <summary>
    /// Content types for a package with no supplementary entries: only the defaults and the fixed
    /// origin and data.json Overrides.
    /// </summary>
    internal static string buildOpcContentTypesXml()
    {
      return buildOpcContentTypesXmlForEntries(FSharpList<string>.Empty);
    }

    /// <summary>
    /// Writes the package-root _rels/.rels, with the origin relationship R_ORIGIN always first.
    /// Each extra tuple is read as (id, relationship type, entry path) and becomes one
    /// Relationship, in list order.
    /// </summary>
    internal static string buildRootRelsXmlWithExtras(FSharpList<Tuple<string, string, string>> extraRels)
    {
      List<string> lines = new List<string>();
      lines.Add("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      lines.Add("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
      lines.Add("  <Relationship Type=\"http://admin-shell.io/aasx/relationships/aasx-origin\" Target=\"/aasx/aasx-origin\" Id=\"R_ORIGIN\" />");

      int idx = 0;
      FSharpList<Tuple<string, string, string>> rels_ = extraRels;

      while (!rels_.IsEmpty)
      {
        Tuple<string, string, string> head = rels_.Head;
        int index = idx;
        string rawId = head.Item1;
        string relType = head.Item2;
        string entryPath = head.Item3;
        // The target always gets exactly one leading slash and forward slashes, e.g.
        // "aasx\icon.png" becomes "/aasx/icon.png".
        string normalizedPath = "/" + entryPath.Replace('\\', '/').TrimStart('/');
        string stableId;
        // Both thumbnail spellings map to the one Id R_DS_THUMBNAIL, and every other caller id is
        // replaced by a positional Id. The position counts all extras, thumbnails included, so for
        // extras [thumbnail, x] the second gets R_ROOT_EXTRA_0002.
        if (string.Equals(rawId, "DS_THUMBNAIL") || string.Equals(rawId, "R_DS_THUMBNAIL"))
        {
          stableId = "R_DS_THUMBNAIL";
        }
        else
        {
          stableId = $"R_ROOT_EXTRA_{index + 1:D4}";
        }

        lines.Add($"  <Relationship Type=\"{sanitizeXmlAttr(relType)}\" Target=\"{sanitizeXmlAttr(normalizedPath)}\" Id=\"{stableId}\" />");
        idx = idx + 1;
        rels_ = rels_.Tail;
      }

      lines.Add("</Relationships>");
      lines.Add("");
      return StringModule.Concat("\n", lines);
    }

    internal static string buildRootRelsXml()
    {
      return buildRootRelsXmlWithExtras(FSharpList<Tuple<string, string, string>>.Empty);
    }

    /// <summary>
    /// Root relationships for the DS variant: the origin plus a thumbnail relationship to
    /// /aasx/ds_aasx_thumbnail_icon.png with Id R_DS_THUMBNAIL.
    /// </summary>
    internal static string buildDsRootRelsXml()
    {
      return buildRootRelsXmlWithExtras(ListModule.OfArray(new Tuple<string, string, string>[]{new Tuple<string, string, string>("DS_THUMBNAIL", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail", "aasx/ds_aasx_thumbnail_icon.png")}));
    }

    /// <summary>
    /// Origin relationships naming both data.xml and data.json as specification parts. The snapshot
    /// path uses buildSingleJsonOriginRelsXml instead.
    /// </summary>
    internal static string buildOriginRelsXml()
    {
      return StringModule.Concat("\n", ListModule.OfArray(new string[]{"<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">", "  <Relationship Type=\"http://admin-shell.io/aasx/relationships/aas-spec\" Target=\"/aasx/data.xml\" Id=\"R_AAS_SPEC\" />", "  <Relationship Type=\"http://admin-shell.io/aasx/relationships/aas-spec\" Target=\"/aasx/data.json\" Id=\"R_AAS_SPEC_JSON\" />", "</Relationships>", ""}));
    }

    internal static string buildSingleJsonOriginRelsXml()
    {
      return StringModule.Concat("\n", ListModule.OfArray(new string[]{"<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">", "  <Relationship Type=\"http://admin-shell.io/aasx/relationships/aas-spec\" Target=\"/aasx/data.json\" Id=\"R_AAS_SPEC_JSON\" />", "</Relationships>", ""}));
    }

    /// <summary>
    /// Writes the relationships for data.json, one aas-suppl Relationship per supplementary path.
    /// Paths are sorted ordinally first, so the Ids R_SUPPL_0001, R_SUPPL_0002 and so on follow
    /// sorted order, not input order.
    /// </summary>
    internal static string buildSpecSupplRelsXml(FSharpList<string> supplPaths)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
      sb.Append("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\n");
      FSharpList<string> sortedPaths = ListModule.SortWith<string>(FuncConvert.FromFunc<string, string, int>((x, y) => string.CompareOrdinal(x, y)), supplPaths);

      int idx = 0;
      FSharpList<string> idx_ = sortedPaths;
      // The loop walks the list one tail ahead. An empty list has a null TailOrNull and writes no
      // relationships. In a non-empty list the last cell's tail is the empty list, not null, so
      // the last path is still written before the walk stops.
      FSharpList<string> rest = idx_.TailOrNull;

      while (rest != null)
      {
        string p = idx_.HeadOrDefault;
        int index = idx;
        // Leading slashes are collapsed to one, so "aasx/a.pdf" and "/aasx/a.pdf" both give
        // "/aasx/a.pdf".
        string normalizedPath = "/" + p.TrimStart('/');
        sb.Append($"  <Relationship Type=\"http://admin-shell.io/aasx/relationships/aas-suppl\" Target=\"{sanitizeXmlAttr(normalizedPath)}\" Id=\"R_SUPPL_{index + 1:D4}\" />\n");
        idx = idx + 1;
        idx_ = rest;
        rest = idx_.TailOrNull;
      }

      sb.Append("</Relationships>\n");
      return sb.ToString();
    }
    /// <summary>
    /// Builds a JSON-only snapshot AASX and returns (digest, ZIP bytes), where the digest is
    /// "sha256:" plus the lowercase hex SHA-256 of the ZIP. The entry list holds the six fixed
    /// package parts followed by the supplementary files, with an added thumbnail first among
    /// those.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static Tuple<string, byte[]> serializeType2SnapshotAasxWithConceptDescriptions(FSharpList<AasShellDoc> shells, FSharpList<AasSubmodelDoc> submodels, FSharpList<JsonObject> foreignConceptDescriptions, FSharpMap<string, byte[]> availableSupplFiles)
    {
      // filterForSnapshotSerialization yields the submodels to serialize and the supplementary
      // (path, bytes) entries to package.
      Tuple<FSharpList<AasSubmodelDoc>, FSharpList<Tuple<string, byte[]>>> filterTuple = AasType2Model.filterForSnapshotSerialization(availableSupplFiles, submodels);
      FSharpList<Tuple<string, byte[]>> suppl = filterTuple.Item2;
      FSharpList<AasSubmodelDoc> subs = filterTuple.Item1;

      string snapshotJson = AasType2Model.environmentToIdtaJson(shells, subs);
      string environmentJson;
      // With no foreign concept descriptions the rendered environment JSON is stored unchanged.
      // Otherwise ect receives the descriptions together with that JSON, and its result becomes
      // data.json.
      if (foreignConceptDescriptions.IsEmpty)
      {
        environmentJson = snapshotJson;
      }
      else
      {
        environmentJson = ect(foreignConceptDescriptions, snapshotJson, null);
      }

      // isDsAasx is true when any shell matches ShellExistsPredicate. It selects the DS root
      // relationships and the thumbnail step.
      bool isDsAasx = ListModule.Exists<AasShellDoc>(ShellExistsPredicate.Instance, shells);
      FSharpList<Tuple<string, byte[]>> allSuppl;
      // The thumbnail is added only if filtering did not already supply one at that exact path.
      // Its bytes come from availableSupplFiles when that map holds the path, and from
      // DsAasxThumbnail otherwise.
      if (isDsAasx && !ListModule.Exists<Tuple<string, byte[]>>(FuncConvert.FromFunc<Tuple<string, byte[]>, bool>(entry => string.Equals(entry.Item1, "aasx/ds_aasx_thumbnail_icon.png")), suppl))
      {
        string key = "aasx/ds_aasx_thumbnail_icon.png";
        FSharpOption<byte[]> finderValue = MapModule.TryFind<string, byte[]>("aasx/ds_aasx_thumbnail_icon.png", availableSupplFiles);
        byte[] value = finderValue != null ? finderValue.Value : DsAasxThumbnail.bytes();

        allSuppl = FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>(key, value), suppl);
      }
      else
      {
        allSuppl = suppl;
      }

      // The same path list feeds both the content types and the data.json relationships, so every
      // supplementary file, an added thumbnail included, gets a type and an aas-suppl
      // relationship.
      FSharpList<string> supplEntryPaths = ListModule.Map<Tuple<string, byte[]>, string>(FuncConvert.FromFunc<Tuple<string, byte[]>, string>(entry => entry.Item1), allSuppl);
      byte[] contentTypes = AasxPackageEngine.utf8NoBom.GetBytes(buildOpcContentTypesXmlForEntries(supplEntryPaths));
      byte[] rels = AasxPackageEngine.utf8NoBom.GetBytes(isDsAasx ? buildDsRootRelsXml() : buildRootRelsXml());
      // aasx-origin holds only this fixed text; it is the part the origin relationships are
      // attached to.
      byte[] output = AasxPackageEngine.utf8NoBom.GetBytes("Intentionally empty.\n");
      byte[] originRels = AasxPackageEngine.utf8NoBom.GetBytes(buildSingleJsonOriginRelsXml());
      byte[] specRels = AasxPackageEngine.utf8NoBom.GetBytes(buildSpecSupplRelsXml(supplEntryPaths));
      byte[] spec = AasxPackageEngine.utf8NoBom.GetBytes(environmentJson);
      FSharpList<Tuple<string, byte[]>> body = Operators.op_Append<Tuple<string, byte[]>>(FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("[Content_Types].xml", contentTypes), FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("_rels/.rels", rels), FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/aasx-origin", output), FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/_rels/aasx-origin.rels", originRels), FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/_rels/data.json.rels", specRels), FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/data.json", spec), FSharpList<Tuple<string, byte[]>>.Empty)))))), allSuppl);
      byte[] zip = createDeterministicZip(body);
      // Yields "sha256:" followed by 64 hex digits, because SHA-256 gives 32 bytes.
      // ToLowerInvariant turns the uppercase output of Convert.ToHexString into lowercase.
      string hash = "sha256:" + Convert.ToHexString(SHA256.HashData(zip)).ToLowerInvariant();
      return new Tuple<string, byte[]>(hash, zip);
    }
    /// <summary>
    /// The same snapshot without foreign concept descriptions, so data.json holds the environment
    /// JSON as rendered.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static Tuple<string, byte[]> serializeType2SnapshotAasx(FSharpList<AasShellDoc> shells, FSharpList<AasSubmodelDoc> submodels, FSharpMap<string, byte[]> availableSupplFiles)
    {
      return serializeType2SnapshotAasxWithConceptDescriptions(shells, submodels, FSharpList<JsonObject>.Empty, availableSupplFiles);
    }

    /// <summary>
    /// Turns free text into a PascalCase identifier. It splits on '-', '_', space and '.', strips
    /// every character that is not an ASCII letter or digit from each token, and capitalizes each
    /// token's first character while keeping the rest as written. For example, "left-arm_2" gives
    /// "LeftArm2".
    /// </summary>
    internal static string ToPascalIdentifier(string raw, int fallbackIdx)
    {
      string source = raw;
      // Null is treated as empty text, which leads to the fallback name below.
      if (source == null) source = "";
      string[] toks = source.Split(new char[] { '-', '_', ' ', '.' }, StringSplitOptions.RemoveEmptyEntries);
      string[] mapped = new string[toks.Length];
      for (int i = 0; i < toks.Length; i++)
      {
        string cleaned = Regex.Replace(toks[i], "[^A-Za-z0-9]", "");
        // A token made only of removed characters, such as "ä", contributes nothing.
        if (string.IsNullOrWhiteSpace(cleaned))
        {
          mapped[i] = "";
        }
        else
        {
          string head = char.ToUpperInvariant(cleaned[0]).ToString();
          string tail = cleaned.Length > 1 ? cleaned.Substring(1) : "";
          mapped[i] = head + tail;
        }
      }
      string pascal = StringModule.Concat("", mapped);
      // When nothing usable is left, e.g. for null or "--", the result is "Joint" plus the
      // fallback index, such as "Joint5".
      if (string.IsNullOrWhiteSpace(pascal)) return "Joint" + fallbackIdx.ToString(CultureInfo.InvariantCulture);
      // A leading digit gets a J prefix, so "3rd axis" becomes "3rdAxis" and then "J3rdAxis".
      if (char.IsDigit(pascal[0])) return "J" + pascal;
      return pascal;
    }
  }
}
