using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion;

public static partial class XgwxDirectParser {

    /// <summary>
    /// Guard of the branch after an IF/ELSIF chain: none of the earlier branch conditions holds,
    /// NOT (c1 OR c2 ...). The caller simplifies the result.
    /// </summary>
    internal static CoilCondition bru(List<CoilCondition> branches) {
        if (branches.Count == 0) {
            return CoilCondition.AlwaysTrue;
        }
        return CoilCondition.NewNot(branches.Count == 1 ? branches[0] : CoilCondition.NewOr(branches.ToArray()));
    }

    /// <summary>
    /// Turns the grid cells read from ProgramData (rung key, column, element letter, operand) into
    /// IL: per rung in key order, the cells left to right; the first is a LOAD, the middle ones
    /// AND, the right-most the OUT coil. A rung with a single cell gives only its coil.
    /// </summary>
    internal static void bry(List<IlInstruction> acc, List<Tuple<int, int, byte, string>> cells, Unit unitVar) {
        foreach (IGrouping<int, Tuple<int, int, byte, string>> rung in cells.GroupBy(c => c.Item1).OrderBy(g => g.Key)) {
            Tuple<int, int, byte, string>[] row = rung.OrderBy(c => c.Item2).ToArray();
            for (int i = 0; i < row.Length; i++) {
                string op = i == row.Length - 1 ? "OUT" : (i == 0 ? "LOAD" : "AND");
                acc.Add(new IlInstruction(rung.Key, op, FSharpList<string>.Cons(row[i].Item4, FSharpList<string>.Empty)));
            }
        }
    }

    /// <summary>
    /// Project XML from a zip container: the first entry whose name ends in ".xml" (or, failing
    /// that, the first entry) decoded as text. None when the archive holds no entry.
    /// </summary>
    internal static FSharpOption<string> ExtractXmlFromZip(byte[] data, Unit unitVar) {
        using MemoryStream ms = new MemoryStream(data, false);
        using ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Read);
        ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => e.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) ?? zip.Entries.FirstOrDefault(e => e.Length > 0);
        if (entry == null) {
            return null;
        }
        using Stream s = entry.Open();
        using MemoryStream outMs = new MemoryStream();
        s.CopyTo(outMs);
        return DecodeTextBytes(outMs.ToArray(), null);
    }

    /// <summary>
    /// Unpacks a compressed blob: bzip2 ("BZh"), gzip (1F 8B) or zlib (78 xx); anything else is
    /// taken as raw deflate. None when it does not unpack.
    /// </summary>
    internal static FSharpOption<byte[]> DecompressBlob(byte[] data, Unit unitVar) {
        try {
            using MemoryStream input = new MemoryStream(data, false);
            using MemoryStream output = new MemoryStream();
            Stream unpack;
            if (data.Length >= 3 && data[0] == 66 && data[1] == 90 && data[2] == 104) {
                unpack = SharpCompress.Compressors.BZip2.BZip2Stream.Create(input, SharpCompress.Compressors.CompressionMode.Decompress, false, false, false);
            } else if (data.Length >= 2 && data[0] == 0x1F && data[1] == 0x8B) {
                unpack = new GZipStream(input, CompressionMode.Decompress);
            } else if (data.Length >= 2 && data[0] == 0x78) {
                unpack = new ZLibStream(input, CompressionMode.Decompress);
            } else {
                unpack = new DeflateStream(input, CompressionMode.Decompress);
            }
            using (unpack) {
                unpack.CopyTo(output);
            }
            byte[] result = output.ToArray();
            return result.Length == 0 ? null : FSharpOption<byte[]>.Some(result);
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Parses the Project XML and reads what the decoders need around it: the CPU type (the
    /// first Type/PLCType/CPUType attribute of a Configuration, else "XGI" when the XML uses
    /// IEC %I/%Q/%M addresses, else "XGK"), whether it is an XGI (IEC) project, the module slot
    /// map, the P-area slots (direct I/O, then HSLink) and the count of modules whose point
    /// count is unknown. No tags are preloaded here.
    /// </summary>
    internal static Tuple<XDocument, string, bool, FSharpOption<FSharpList<NormalizedTag>>, Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>, FSharpList<XgkSlotConfig.Slot>, int> LoadProjectContext(List<string> warnings, string xml, Unit unitVar) {
        XDocument doc = XDocument.Parse(xml);
        string plcType = "";
        foreach (XElement cfg in SeqModule.Filter<XElement>(IsConfigurationElement.Instance, doc.Descendants())) {
            XAttribute typeAttr = cfg.Attributes().FirstOrDefault(a => a.Name.LocalName == "Type" || a.Name.LocalName == "PLCType" || a.Name.LocalName == "CPUType");
            if (typeAttr != null && !string.IsNullOrWhiteSpace(typeAttr.Value)) {
                plcType = typeAttr.Value.Trim();
                break;
            }
        }
        bool iecAddresses = xml.Contains("%IX", StringComparison.OrdinalIgnoreCase) || xml.Contains("%QX", StringComparison.OrdinalIgnoreCase) || xml.Contains("%MX", StringComparison.OrdinalIgnoreCase);
        if (string.IsNullOrWhiteSpace(plcType)) {
            plcType = iecAddresses ? "XGI" : "XGK";
        }
        string upper = plcType.ToUpperInvariant();
        bool isXgi = upper.Contains("XGI") || upper.Contains("XGR") || upper.Contains("XEC");
        Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> moduleMap = XgwxModuleParser.parseModulesFromXml(xml);
        Tuple<FSharpList<XgkSlotConfig.Slot>, int> direct = XgkSlotConfig.parseDirectIoSlotsWithDiagnostics(xml);
        FSharpList<XgkSlotConfig.Slot> slots = ListModule.OfSeq<XgkSlotConfig.Slot>(direct.Item1.Concat(XgkSlotConfig.parseHsLinkSlotsFromXml(xml)));
        if (!isXgi && direct.Item2 > 0) {
            warnings.Add($"[XgwxDirectParser] {direct.Item2} module(s) without a known point count: their P ranges are not mapped");
        }
        return new Tuple<XDocument, string, bool, FSharpOption<FSharpList<NormalizedTag>>, Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo>, FSharpList<XgkSlotConfig.Slot>, int>(doc, plcType, isXgi, null, moduleMap, slots, direct.Item2);
    }

    /// <summary>Attribute value, else the child element's text, else "".</summary>
    internal static string AttrOrChild(XElement e, string name) {
        XAttribute a = e.Attributes().FirstOrDefault(x => string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        if (a != null) {
            return a.Value.Trim();
        }
        XElement c = e.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        return c == null ? "" : c.Value.Trim();
    }

    /// <summary>
    /// Symbols declared in the XML (Symbol and Variable elements, name/address/comment as
    /// attributes or child elements). Direction comes from the address: IEC %I/%Q for XGI,
    /// the slot table for XGK P/U addresses, the name's suffix when there is no address.
    /// </summary>
    internal static FSharpList<NormalizedTag> tryExtractZentemexOrXmlSymbols(XDocument doc, bool isXgi, FSharpList<XgkSlotConfig.Slot> slots) {
        List<NormalizedTag> tags = new List<NormalizedTag>();
        foreach (XElement e in doc.Descendants().Where(x => x.Name.LocalName == "Symbol" || x.Name.LocalName == "Variable")) {
            string name = AttrOrChild(e, "Name");
            string addr = AttrOrChild(e, "Address");
            string comment = AttrOrChild(e, "Comment");
            if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(addr)) {
                continue;
            }
            IoKind kind = inferIoKindFromAddress(isXgi || addr.StartsWith("%", StringComparison.Ordinal), slots, addr, name, true);
            tags.Add(makeTag(name, addr, comment, kind));
        }
        return SeqModule.ToList<NormalizedTag>(tags);
    }
}
