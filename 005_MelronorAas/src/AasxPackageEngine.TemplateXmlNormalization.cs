/*
 * Reads and normalizes the contents of an AASX archive: it decodes XML and JSON bytes, rewrites
 * older AAS XML namespaces, resolves OPC relationship targets into archive entry paths, sorts
 * identifiers by their URN prefixes, turns XML administration blocks into JSON, and roots file
 * paths relative to the package. discoverSpecPathsInArchive follows the root `_rels/.rels` to the
 * origin parts and then to the specification parts. Targets are resolved through resolveOpcTarget
 * into slash-free, dot-free keys that match the archive map. rebaseRelativePackagePath turns those
 * keys into paths with a leading slash. Blank inputs mostly yield "", "-" or None here rather than
 * an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
  public static partial class AasxPackageEngine
  {
    /// <summary>
    /// Thin wrapper. It differs from buildSequenceControlDataPureTemplateAasxBytes only in passing
    /// true rather than false as the mode flag.
    /// </summary>
    public static byte[] buildSequenceControlDataTemplateAasxBytes()
    {
      return buildSequenceControlDataTemplateAasxBytesWithMode(true);
    }

    public static byte[] buildSequenceControlDataPureTemplateAasxBytes()
    {
      return buildSequenceControlDataTemplateAasxBytesWithMode(false);
    }

    /// <summary>
    /// Returns "" both when the key is absent and when it holds JSON null. GetValue&lt;string&gt;
    /// throws InvalidOperationException if the value is present but is not a JSON string, such as a
    /// number.
    /// </summary>
    internal static string ReadStringProperty(JsonObject o, string k)
    {
      if (o.ContainsKey(k)) {
        var a = o[k];
        var b = Operators.op_Equality<JsonNode>(a, null);
        switch (b ? 1 : 0)
        {
          case 0:
            return o[k].GetValue<string>();
          default:
            break;
        }
      }
      return "";
    }

    /// <summary>
    /// Walks semanticId.keys[0].value and yields "" if any link in that chain is missing, null or
    /// empty. AsObject and AsArray throw if semanticId is not an object or keys is not an array.
    /// </summary>
    internal static string ReadSemanticIdValue(JsonObject o)
    {
      if (o.ContainsKey("semanticId")) {
        var a = o["semanticId"];
        var c = Operators.op_Equality<JsonNode>(a, null);
        switch (c ? 1 : 0)
        {
          case 0:
            var b = o["semanticId"].AsObject();
            if (b.ContainsKey("keys")) {
              a = b["keys"];
              var d = Operators.op_Equality<JsonNode>(a, null);
              switch (d ? 1 : 0)
              {
                case 0:
                  if (b["keys"].AsArray().Count > 0) {
                    return ReadStringProperty((b["keys"].AsArray())[0].AsObject(), "value");
                  }

                  break;
                default:
                  break;
              }
            }

            return "";
          default:
            break;
        }
      }

      return "";
    }

    /// <summary>
    /// The "-" placeholder, not "", marks both a missing or null qualifiers array and no matching
    /// qualifier. When several qualifiers match, TryPick returns the first one in array order.
    /// </summary>
    internal static string ReadQualifierValue(JsonObject o, string qType)
    {
      if (o.ContainsKey("qualifiers")) {
        var a = o["qualifiers"];
        var d = Operators.op_Equality<JsonNode>(a, null);
        switch (d ? 1 : 0)
        {
          case 0:
            var b = o["qualifiers"].AsArray();
            FSharpOption<string> c = SeqModule.TryPick<JsonNode, string>(new AasxPackageEngine.MatchJsonValueByType(qType), b);
            switch (c == null ? 0 : 1)
            {
              default:
                return "-";
              case 1:
                return c.Value;
            }
          default:
            break;
        }
      }

      return "-";
    }

    /// <summary>
    /// The model.ds2 entry is required and yields error AAS-E422 when absent, while
    /// twin.binding.json is optional and becomes "". Archive-read errors from readBoundedZipEntries
    /// are passed through unchanged. The Ok tuple is (model text, binding text).
    /// </summary>
    public static FSharpResult<Tuple<string, string>, Tuple<string, string>> extractAuthoringSources(byte[] aasxBytes)
    {
      var a = readBoundedZipEntries(aasxBytes);
      // In FSharpResult, Tag 0 is Ok, so case 0 of this switch is the error branch.
      switch (a.Tag == 0 ? 1 : 0)
      {
        case 0:
          return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(a.ErrorValue);
        default:
          var b = a.ResultValue;
          FSharpOption<byte[]> c = MapModule.TryFind<string, byte[]>("aasx/files/00_source/model.ds2", b);
          switch (c == null ? 0 : 1)
          {
            default:
              return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_MISSING_AUTHORING_SSOT", "AASX archive is missing 'aasx/files/00_source/model.ds2'."));
            case 1:
              var d = c;
              byte[] e = d.Value;
              string f = utf8NoBom.GetString(e);
              string g;
              FSharpOption<byte[]> h = MapModule.TryFind<string, byte[]>("aasx/files/00_source/twin.binding.json", b);
              switch (h == null ? 0 : 1)
              {
                case 0:
                  g = "";
                  break;
                default:
                  FSharpOption<byte[]> i = h;
                  g = utf8NoBom.GetString(i.Value);
                  break;
              }
              return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewOk(new Tuple<string, string>(f, g));
          }
      }
    }

    /// <summary>
    /// Whitespace-only input is returned as is. The regex steps run in order and are independent of
    /// each other.
    /// </summary>
    public static string normalizeAasXml(string xmlText)
    {
      switch (String.IsNullOrWhiteSpace(xmlText) ? 1 : 0)
      {
        case 1:
          return xmlText;
        default:
          var a = Regex.Replace(xmlText, "(xmlns(?::\\w+)?)=\"(?:http(?:s)?://www\\.admin-shell\\.io/aas/[123]/0|https://admin-shell\\.io/aas/3/1)\"", "$1=\"https://admin-shell.io/aas/3/0\"");
          // Renames an aasenv or aasEnv start tag, with any prefix, to an unprefixed environment.
          // The \b stops longer names such as <aasEnvX from matching. Attributes after the name
          // are kept.
          var b = Regex.Replace(a, "<(?:\\w+:)?aas[eE]nv\\b", "<environment");
          var c = Regex.Replace(b, "</(?:\\w+:)?aas[eE]nv>", "</environment>");
          return c;
      }
    }

    public static string fixMissingDataSpecifications(string xmlText)
    {
      // The core rewrite runs only when the text contains "embeddedDataSpecification" as an
      // ordinal, case-sensitive match. Other text, including blank text, is returned unchanged.
      switch (String.IsNullOrWhiteSpace(xmlText) ? 0 : xmlText.Contains("embeddedDataSpecification", StringComparison.Ordinal) ? 1 : 0)
      {
        case 0:
          return xmlText;
        default:
          break;
      }
      return FixMissingDataSpecificationsCore(xmlText, null);
    }

    /// <summary>
    /// Reached only after decodeXmlBytes has ruled out the UTF-8 and UTF-16LE byte order marks. It
    /// first checks for the UTF-16BE mark FE FF and drops it. Then it looks for "&lt;?" spelled in
    /// UTF-16 with no mark (3C 00 3F 00 is little-endian, 00 3C 00 3F is big-endian). Anything else
    /// is read with utf8NoBom.
    /// </summary>
    internal static string DecodeXmlByByteOrderMark(byte[] xmlBytes, Unit unitVar)
    {
      if (xmlBytes.Length >= 2 && ((int)xmlBytes[0] == 254 && (int)xmlBytes[1] == 255)) {
        return Encoding.BigEndianUnicode.GetString(xmlBytes, 2, xmlBytes.Length - 2);
      }
      switch (xmlBytes.Length >= 4 && ((int)xmlBytes[0] == 60 && (int)xmlBytes[1] == 0 && (int)xmlBytes[2] == 63 && (int)xmlBytes[3] == 0) ? 1 : 0)
      {
        case 1:
          return Encoding.Unicode.GetString(xmlBytes);
        default:
          switch (xmlBytes.Length >= 4 && ((int)xmlBytes[0] == 0 && (int)xmlBytes[1] == 60 && (int)xmlBytes[2] == 0 && (int)xmlBytes[3] == 63) ? 1 : 0)
          {
            case 1:
              return Encoding.BigEndianUnicode.GetString(xmlBytes);
            default:
              return utf8NoBom.GetString(xmlBytes);
          }
      }
    }

    /// <summary>
    /// Null or empty input gives "". The UTF-8 mark EF BB BF is tested before FF FE, so the
    /// three-byte check wins. Both marks are removed from the returned text.
    /// </summary>
    internal static string decodeXmlBytes(byte[] xmlBytes)
    {
      switch (xmlBytes == null ? 1 : xmlBytes.Length == 0 ? 1 : 0)
      {
        case 1:
          return "";
        default:
          break;
      }
      switch (xmlBytes.Length >= 3 && ((int)xmlBytes[0] == 239 && (int)xmlBytes[1] == 187 && (int)xmlBytes[2] == 191) ? 1 : 0)
      {
        case 1:
          return Encoding.UTF8.GetString(xmlBytes, 3, xmlBytes.Length - 3);
        default:
          switch (xmlBytes.Length >= 2 && ((int)xmlBytes[0] == 255 && (int)xmlBytes[1] == 254) ? 1 : 0)
          {
            case 1:
              return Encoding.Unicode.GetString(xmlBytes, 2, xmlBytes.Length - 2);
            default:
              return DecodeXmlByByteOrderMark(xmlBytes, null);
          }
      }
    }

    /// <summary>
    /// None is returned for null or empty bytes, for any parse exception, and for valid JSON whose
    /// root is not an object, such as an array, a scalar or the literal null.
    /// </summary>
    internal static FSharpOption<JsonObject> parseSafeJsonObj(byte[] jsonBytes)
    {
      switch (jsonBytes == null ? 1 : jsonBytes.Length == 0 ? 1 : 0)
      {
        case 1:
          return null;
        default:
          break;
      }
      try {
        var a = utf8NoBom.GetString(jsonBytes);
        string j;
        // If the decoder leaves a leading U+FEFF in the text, it is removed so that JsonNode.Parse
        // sees the JSON itself.
        switch (a.StartsWith("\uFEFF", StringComparison.Ordinal) ? 1 : 0)
        {
          case 1:
            j = a.Substring("\uFEFF".Length);
            break;
          default:
            j = a;
            break;
        }
        var b = j;
        var c = JsonNode.Parse(b);
        var d = c as JsonObject;
        switch (d == null ? 0 : 1)
        {
          default:
            return null;
          case 1:
            var e = d;
            return FSharpOption<JsonObject>.Some(e);
        }
      } catch (Exception) {
        return null;
      }
    }

    /// <summary>
    /// Turns a relationship target into an archive key with no leading slash. Example: source
    /// "aasx/sub/spec.xml" with target "../files/x.pdf#p=2" drops "#p=2", joins to
    /// "aasx/sub/../files/x.pdf" and resolves to "aasx/files/x.pdf".
    /// </summary>
    internal static string NormalizeOpcTargetPath(string sourcePartPath, string rawTarget, Unit unitVar)
    {
      // The fragment or query is cut off before unescaping. So an escaped %23 turns into a literal
      // '#' that stays part of the path.
      var a = rawTarget.IndexOfAny(new char[2]{'#', '?'});
      string h;
      switch (a >= 0 ? 1 : 0)
      {
        case 1:
          h = rawTarget.Substring(0, a);
          break;
        default:
          h = rawTarget;
          break;
      }
      var b = h;
      var c = Uri.UnescapeDataString(b).Replace('\\', '/').Trim();
      switch (String.IsNullOrWhiteSpace(c) ? 1 : 0)
      {
        case 1:
          return "";
        default:
          break;
      }
      string i;
      switch (c.StartsWith("/", StringComparison.Ordinal) ? 1 : 0)
      {
        case 1:
          i = c.TrimStart('/');
          break;
        default:
          // A target is relative to the source part's folder. With no slash in the source path,
          // for example the root source "", the target is taken from the archive root.
          var d = sourcePartPath.Replace('\\', '/').TrimStart('/');
          var e = d.LastIndexOf('/');
          switch (e > 0 ? 1 : 0)
          {
            default:
              i = c;
              break;
            case 1:
              i = d.Substring(0, e) + "/" + c;
              break;
          }
          break;
      }
      var f = i;
      var g = new List<string>();
      var j = f.Split(new char[1]{'/'}, StringSplitOptions.RemoveEmptyEntries);
      {
        int k = 0;
        while (k < j.Length) {
          var l = j[k];
          switch (string.Equals(l, ".") ? 1 : 0)
          {
            case 1:
              k = k + 1;
              continue;
            default:
              switch (string.Equals(l, "..") ? 1 : 0)
              {
                case 0:
                  g.Add(l);
                  k = k + 1;
                  continue;
                default:
                  // A ".." at the root is dropped instead of escaping the archive. For example,
                  // "../../a" gives "a".
                  switch (g.Count > 0 ? 1 : 0)
                  {
                    case 1:
                      g.RemoveAt(g.Count - 1);
                      break;
                    default:
                      break;
                  }

                  k = k + 1;
                  continue;
              }
          }
        }
      }
      // Targets made only of ".", ".." or empty segments collapse to "", which callers treat as
      // unresolvable.
      return StringModule.Concat("/", g);
    }

    /// <summary>
    /// Blank targets are rejected here. NormalizeOpcTargetPath can still return "" for targets such
    /// as "./".
    /// </summary>
    [CompilationArgumentCounts(new int[]{1, 1})]
    internal static string resolveOpcTarget(string sourcePartPath, string rawTarget)
    {
      switch (String.IsNullOrWhiteSpace(rawTarget) ? 1 : 0)
      {
        case 1:
          return "";
        default:
          break;
      }
      return NormalizeOpcTargetPath(sourcePartPath, rawTarget, null);
    }

    /// <summary>
    /// Follows the OPC rule that a part's relationships live in a _rels folder beside it.
    /// "aasx/data.xml" maps to "aasx/_rels/data.xml.rels". An empty part path maps to the package
    /// root file "_rels/.rels".
    /// </summary>
    internal static string opcRelsPathForPart(string partPath)
    {
      var a = partPath.Replace('\\', '/').TrimStart('/');
      var b = a.LastIndexOf('/');
      switch (b < 0 ? 1 : 0)
      {
        case 1:
          return "_rels/" + a + ".rels";
        default:
          return a.Substring(0, b) + "/_rels/" + a.Substring(b + 1) + ".rels";
      }
    }

    /// <summary>
    /// Returns a sequence of zero or one (Id, Type, resolved target) tuples so callers can collect
    /// over many elements. External targets (compared case-insensitively), elements without Type or
    /// Target, and targets that resolve to "" are skipped. A missing Id becomes "".
    /// </summary>
    internal static IEnumerable<Tuple<string, string, string>> ParseOpcRelationship(string sourcePartPath, XElement rel, Unit unitVar)
    {
      var a = rel.Attribute(XName.Get("Id"));
      var b = rel.Attribute(XName.Get("Type"));
      var c = rel.Attribute(XName.Get("Target"));
      var d = rel.Attribute(XName.Get("TargetMode"));
      switch (d == null ? 0 : d.Value.Equals("External", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
      {
        case 0:
          switch (b == null ? 0 : 1)
          {
            case 1:
              switch (c == null ? 0 : 1)
              {
                case 1:
                  var e = resolveOpcTarget(sourcePartPath, c.Value);
                  switch (String.IsNullOrWhiteSpace(e) ? 1 : 0)
                  {
                    case 1:
                      return SeqModule.Empty<Tuple<string, string, string>>();
                    default:
                      string j;
                      switch (a == null ? 1 : 0)
                      {
                        case 1:
                          j = "";
                          break;
                        default:
                          j = a.Value;
                          break;
                      }
                      var f = j;
                      return SeqModule.Singleton<Tuple<string, string, string>>(new Tuple<string, string, string>(f, b.Value, e));
                  }

                default:
                  return SeqModule.Empty<Tuple<string, string, string>>();
              }
            default:
              return SeqModule.Empty<Tuple<string, string, string>>();
          }
        default:
          return SeqModule.Empty<Tuple<string, string, string>>();
      }
    }

    /// <summary>
    /// Backslashes and leading slashes are normalized first. Then an ordinal, case-sensitive match
    /// against the five aasx/files/NN_ prefixes decides the result.
    /// </summary>
    internal static bool isMelronorManagedSupplPath(string rawPath)
    {
      var a = rawPath.Replace('\\', '/').TrimStart('/');
      switch (a.StartsWith("aasx/files/00_source/", StringComparison.Ordinal) ? 1 : 0)
      {
        case 0:
          switch (a.StartsWith("aasx/files/01_runtime_ir/", StringComparison.Ordinal) ? 1 : 0)
          {
            case 0:
              switch (a.StartsWith("aasx/files/02_plc_bundle/", StringComparison.Ordinal) ? 1 : 0)
              {
                case 0:
                  switch (a.StartsWith("aasx/files/03_hmi_scada/", StringComparison.Ordinal) ? 1 : 0)
                  {
                    case 0:
                      switch (a.StartsWith("aasx/files/04_proofs_and_docs/", StringComparison.Ordinal) ? 1 : 0)
                      {
                        default:
                          return false;
                        case 1:
                          return true;
                      }
                    default:
                      return true;
                  }

                default:
                  return true;
              }

            default:
              return true;
          }

        default:
          return true;
      }
    }

    [CompilationArgumentCounts(new int[]{1, 1})]
    internal static bool isMelronorShellId(string id, string globalAssetId)
    {
      var a = id == null ? "" : id.Trim();
      var b = globalAssetId == null ? "" : globalAssetId.Trim();
      switch (a.StartsWith("urn:melronor:aas:shell:", StringComparison.Ordinal) ? 1 : 0)
      {
        case 0:
          switch (b.StartsWith("urn:melronor:aas:asset:", StringComparison.Ordinal) ? 1 : 0)
          {
            case 0:
              switch (b.StartsWith("urn:melronor:asset:", StringComparison.Ordinal) ? 1 : 0)
              {
                default:
                  return false;
                case 1:
                  return true;
              }
            default:
              return true;
          }

        default:
          return true;
      }
    }

    [CompilationArgumentCounts(new int[]{1, 1})]
    internal static bool isMelronorSubmodelIdOrSemantic(string id, string semanticId)
    {
      var a = id == null ? "" : id.Trim();
      var b = semanticId == null ? "" : semanticId.Trim();
      // Ids ending in ":Models3D" or ":TechnicalData", and the Models3D semantics, return false
      // first. They are excluded even when they also carry one of the urn:melronor prefixes checked
      // below. Matching there is case-insensitive, while the prefixes are matched ordinally.
      switch (a.EndsWith(":Models3D", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
      {
        case 0:
          switch (a.EndsWith(":TechnicalData", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
          {
            case 0:
              switch (b.Equals("https://admin-shell.io/idta/Models3D/1/0", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
              {
                case 0:
                  switch (b.Equals("https://admin-shell.io/idta/Models3D/1/0/Template", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
                  {
                    case 0:
                      switch (b.Equals("0173-1#01-AFZ615#016", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
                      {
                        case 0:
                          switch (b.IndexOf("/Models3D/", StringComparison.OrdinalIgnoreCase) >= 0 ? 1 : 0)
                          {
                            case 0:
                              // Past the exclusions, the result is true if the id carries the sm
                              // or aid prefix, the semantic id carries the submodel prefix, or
                              // AasxSemantics.isSequenceControlDataSemanticUri accepts the
                              // semantic id.
                              switch (a.StartsWith("urn:melronor:aas:sm:", StringComparison.Ordinal) ? 1 : 0)
                              {
                                case 0:
                                  switch (a.StartsWith("urn:melronor:aas:aid:", StringComparison.Ordinal) ? 1 : 0)
                                  {
                                    case 0:
                                      switch (b.StartsWith("urn:melronor:aas:submodel:", StringComparison.Ordinal) ? 1 : 0)
                                      {
                                        case 0:
                                          switch (AasxSemantics.isSequenceControlDataSemanticUri(b) ? 1 : 0)
                                          {
                                            default:
                                              return false;
                                            case 1:
                                              return true;
                                          }

                                        default:
                                          return true;
                                      }

                                    default:
                                      return true;
                                  }

                                default:
                                  return true;
                              }

                            default:
                              return false;
                          }

                        default:
                          return false;
                      }
                    default:
                      return false;
                  }

                default:
                  return false;
              }
            default:
              return false;
          }

        default:
          return false;
      }
    }

    [CompilationArgumentCounts(new int[]{1, 1})]
    internal static FSharpOption<string> tryExtractSystemNameFromShell(string shellId, string idShort)
    {
      var a = shellId == null ? "" : shellId.Trim();
      var b = idShort == null ? "" : idShort.Trim();
      var c = a.IndexOf(":system:", StringComparison.Ordinal);
      switch (c >= 0 ? 1 : 0)
      {
        case 1:
          // The offset 8 is the length of ":system:". For "urn:x:system:Line1:sys_0123456789ab",
          // the text after the first ":system:" is "Line1:sys_0123456789ab". The regex then strips
          // the trailing twelve-hex-digit suffix, leaving "Line1".
          var d = a.Substring(c + 8);
          var e = Regex.Replace(d, ":sys_[0-9a-fA-F]{12}$", "");
          switch (String.IsNullOrWhiteSpace(e) ? 1 : 0)
          {
            default:
              return FSharpOption<string>.Some(e);
            case 1:
              return null;
          }

        default:
          // The length checks ensure something follows the prefix. "AAS_System_Press" and
          // "System_Press" both give "Press", while a bare "System_" gives None.
          switch (b.StartsWith("AAS_System_", StringComparison.Ordinal) && b.Length > 11 ? 1 : 0)
          {
            case 0:
              switch (b.StartsWith("System_", StringComparison.Ordinal) && b.Length > 7 ? 1 : 0)
              {
                default:
                  return null;
                case 1:
                  return FSharpOption<string>.Some(b.Substring(7));
              }

            default:
              return FSharpOption<string>.Some(b.Substring(11));
          }
      }
    }

    /// <summary>
    /// Delegates entirely to AasxSemantics.isBuiltInOrValleZoCdId.
    /// </summary>
    internal static bool isMelronorConceptDescriptionId(string id)
    {
      return AasxSemantics.isBuiltInOrValleZoCdId(id);
    }

    /// <summary>
    /// Looks only at direct children and returns the first one that the LocalNameMatcher accepts.
    /// </summary>
    [CompilationArgumentCounts(new int[]{1, 1})]
    internal static FSharpOption<XElement> xChild(XElement parent, string localName)
    {
      return SeqModule.TryFind<XElement>(new AasxPackageEngine.LocalNameMatcher(localName), parent.Elements());
    }

    /// <summary>
    /// XElement.Value joins the text of all descendant nodes, so a nested child yields its
    /// concatenated inner text rather than null.
    /// </summary>
    [CompilationArgumentCounts(new int[]{1, 1})]
    internal static FSharpOption<string> xChildVal(XElement parent, string localName)
    {
      FSharpOption<XElement> a = xChild(parent, localName);
      var b = a == null ? 0 : 1;
      switch (b)
      {
        default:
          return null;
        case 1:
          var c = a;
          XElement d = c.Value;
          return FSharpOption<string>.Some(d.Value);
      }
    }

    /// <summary>
    /// Capitalizes the first letter to form a model type name. For example,
    /// "submodelElementCollection" becomes "SubmodelElementCollection", and null or empty becomes
    /// "Property".
    /// </summary>
    internal static string xmlModelTypeFromLocalName(string localName)
    {
      switch (String.IsNullOrEmpty(localName) ? 1 : 0)
      {
        case 1:
          return "Property";
        default:
          break;
      }
      return char.ToUpperInvariant(localName[0]) + localName.Substring(1);
    }

    /// <summary>
    /// Returns None only when there is no administration child. If there is one, Some is returned
    /// even when no fields are found, which gives an empty JSON object.
    /// </summary>
    internal static FSharpOption<JsonObject> xmlAdministrationToJson(XElement parent)
    {
      JsonNodeOptions? d = default;
      FSharpOption<XElement> a = xChild(parent, "administration");
      switch (a == null ? 0 : 1)
      {
        default:
          return null;
        case 1:
          var b = a;
          XElement c = b.Value;
          var e = new JsonObject(d);
          FSharpOption<JsonArray> f = xmlEmbeddedDataSpecificationsToJson(c);
          switch (f == null ? 0 : 1)
          {
            case 1:
              var g = f;
              JsonArray h = g.Value;
              e["embeddedDataSpecifications"] = h;
              break;
            default:
              break;
          }

          // The loop runs while the current list still has a tail, which holds for every non-empty
          // list. So each of the three names is visited once, and a field is added only when its
          // child element exists.
          var i = FSharpList<string>.Cons("version", FSharpList<string>.Cons("revision", FSharpList<string>.Cons("templateId", FSharpList<string>.Empty)));
          var j = i.TailOrNull;
          while (j != null) {
            var k = i.HeadOrDefault;
            var l = xChildVal(c, k);
            switch (l == null ? 0 : 1)
            {
              case 1:
                var m = l;
                var n = m.Value;
                JsonObject r = e;
                string s = k;
                string t = n;
                d = default(JsonNodeOptions?);
                r[s] = JsonValue.Create(t, d);
                break;
              default:
                break;
            }

            i = j;
            j = i.TailOrNull;
          }

          var o = xChild(c, "creator");
          switch (o == null ? 0 : 1)
          {
            case 1:
              var p = o;
              XElement q = p.Value;
              e["creator"] = xmlReferenceToJson(q);
              break;
            default:
              break;
          }

          return FSharpOption<JsonObject>.Some(e);
      }
    }

    /// <summary>
    /// availableFiles keys have no leading slash, and every rewritten result gets one. Example:
    /// spec "aasx/data.xml" with raw path "files/a.pdf" first tries "aasx/files/a.pdf". If that key
    /// is absent, it tries the package-root key "files/a.pdf".
    /// </summary>
    [CompilationArgumentCounts(new int[]{1, 1, 1})]
    internal static string rebaseRelativePackagePath(string specPath, FSharpMap<string, byte[]> availableFiles, string rawPath)
    {
      // Blank input is returned untrimmed. Later branches return the trimmed text.
      switch (String.IsNullOrWhiteSpace(rawPath) ? 1 : 0)
      {
        case 1:
          return rawPath;
        default:
          break;
      }
      var a = rawPath.Trim();
      // Anything that begins like a URI scheme, such as "https:" or "file:", is returned as is. A
      // drive-letter path like "C:\x" matches this pattern too.
      switch (Regex.IsMatch(a, "^[A-Za-z][A-Za-z0-9+.-]*:") ? 1 : 0)
      {
        case 1:
          return a;
        default:
          switch (a.StartsWith("/", StringComparison.Ordinal) ? 1 : 0)
          {
            case 1:
              return a;
            default:
              var b = resolveOpcTarget(specPath, a);
              switch (MapModule.ContainsKey<string, byte[]>(b, availableFiles) ? 1 : 0)
              {
                case 1:
                  return "/" + b;
                default:
                  // The root-relative fallback only swaps backslashes and strips leading slashes.
                  // Unlike resolveOpcTarget, it does not unescape the path or resolve "." and
                  // "..".
                  var c = a.Replace('\\', '/').TrimStart('/');
                  switch (MapModule.ContainsKey<string, byte[]>(c, availableFiles) ? 1 : 0)
                  {
                    case 1:
                      return "/" + c;
                    default:
                      // When neither candidate exists, the spec-relative rvelteria is still
                      // returned, so the output is always rooted.
                      return "/" + b;
                  }
              }
          }
      }
    }

    /// <summary>
    /// Rewrites the field in place, and only when it exists and holds a non-blank JSON string.
    /// Missing fields, nulls, numbers, objects and arrays are left untouched, because
    /// TryGetValue&lt;string&gt; fails for them.
    /// </summary>
    internal static void RebaseJsonPackagePathField(string specPath, FSharpMap<string, byte[]> availableFiles, JsonObject owner, string fieldName)
    {
      switch (owner.ContainsKey(fieldName) ? 0 : 1)
      {
        case 0:
          var a = owner[fieldName];
          switch (a == null ? 1 : 0)
          {
            case 0:
              var b = owner[fieldName] as JsonValue;
              switch (b == null ? 1 : 0)
              {
                case 0:
                  var c = b;
                  string d;
                  var e = c.TryGetValue<string>(out d);
                  var f = e;
                  switch (f ? 1 : 0)
                  {
                    case 1:
                      switch (String.IsNullOrWhiteSpace(d) ? 1 : 0)
                      {
                        case 0:
                          var g = d;
                          JsonNodeOptions? h = default;
                          owner[fieldName] = JsonValue.Create(rebaseRelativePackagePath(specPath, availableFiles, g), h);
                          break;
                        default:
                          break;
                      }

                      break;
                    default:
                      break;
                  }

                  break;
                default:
                  break;
              }

              break;
            default:
              break;
          }

          break;
        default:
          break;
      }
    }

    [CompilationArgumentCounts(new int[]{1, 1, 1})]
    internal static JsonObject rebaseRelativePackagePathsInJson(string specPath, FSharpMap<string, byte[]> availableFiles, JsonObject rootObj)
    {
      // The recursive rewrite mutates the clone, so the caller's rootObj stays unchanged.
      var a = rootObj.DeepClone().AsObject();
      var e = specPath;
      var f = availableFiles;
      RebaseJsonPackagePathsRecursive(e, f, a);
      return a;
    }

    /// <summary>
    /// Returns the list of specification part paths and the root relationships that pass
    /// InternalRelationshipFilter. A missing root rels file yields an empty relationship list, and
    /// the search continues with the fallbacks below.
    /// </summary>
    internal static Tuple<FSharpList<string>, FSharpList<Tuple<string, string, string>>> discoverSpecPathsInArchive(FSharpMap<string, byte[]> files)
    {
      FSharpList<Tuple<string, string, string>> a;
      var b = files;
      FSharpOption<byte[]> c = MapModule.TryFind<string, byte[]>("_rels/.rels", b);
      var d = c == null ? 0 : 1;
      FSharpList<Tuple<string, string, string>> h;
      switch (d)
      {
        case 1:
          var e = c;
          // The empty source path makes root targets resolve from the archive root.
          h = parseOpcRelationships(e.Value, "");
          break;
        default:
          h = FSharpList<Tuple<string, string, string>>.Empty;
          break;
      }

      a = h;
      var f = a;
      // "aasx/aasx-origin" is always added as an origin candidate next to the root-rels choices,
      // and Distinct removes duplicates.
      FSharpList<string> i = ListModule.Distinct<string>(Operators.op_Append<string>(ListModule.Choose<Tuple<string, string, string>, string>(AasxPackageEngine.OriginPartSelector.OriginPartSelectorInstance, f), FSharpList<string>.Cons("aasx/aasx-origin", FSharpList<string>.Empty)));
      var k = new AasxPackageEngine.PartRelationshipsLoader(b);
      FSharpList<Tuple<string, string, string>> l = ListModule.Collect<string, Tuple<string, string, string>>(k, i);
      var m = new AasxPackageEngine.AasSpecPartSelector(b);
      FSharpList<string> n = ListModule.Choose<Tuple<string, string, string>, string>(m, l);
      var r = n;
      FSharpList<string> s;
      var t = r.TailOrNull;
      var u = t == null ? 0 : 1;
      // A null TailOrNull means the list is empty. In that case the search falls back to whichever
      // of aasx/data.json and aasx/data.xml exist, in that order.
      switch (u)
      {
        default:
          var v = FSharpList<string>.Cons("aasx/data.json", FSharpList<string>.Cons("aasx/data.xml", FSharpList<string>.Empty));
          var w = new AasxPackageEngine.ExistingFileFilter(b);
          var x = ListModule.Filter<string>(w, v);
          var y = x;
          FSharpList<string> z = ListModule.Distinct<string>(y);
          s = z;
          break;
        case 1:
          FSharpList<string> aa = r;
          s = ListModule.Distinct<string>(aa);
          break;
      }
      var ab = s;
      FSharpList<string> ac;
      var ad = ab;
      var ae = ad.TailOrNull;
      var af = ae == null ? 0 : 1;
      // If the fallback is also empty, every archive entry key accepted by ContentPartPredicate
      // becomes a candidate, in map key order.
      switch (af)
      {
        default:
          var ah = MapModule.ToList<string, byte[]>(b);
          var ai = AasxPackageEngine.EntryKeySelector.FirstItemSelectorInstance;
          var aj = ListModule.Map<Tuple<string, byte[]>, string>(ai, ah);
          var ak = ListModule.Filter<string>(AasxPackageEngine.ContentPartPredicate.ContentPartPredicateInstance, aj);
          ac = ak;
          break;
        case 1:
          FSharpList<string> am = ab;
          ac = am;
          break;
      }
      var an = files;
      var ao = new AasxPackageEngine.InternalRelationshipFilter(an);
      return new Tuple<FSharpList<string>, FSharpList<Tuple<string, string, string>>>(ac, ListModule.Filter<Tuple<string, string, string>>(ao, f));
    }
  }
}
