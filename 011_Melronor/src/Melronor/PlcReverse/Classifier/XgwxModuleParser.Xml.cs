using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Classifier;

public static partial class XgwxModuleParser {

    /// <summary>
    /// Kind of an LS XGT module from its model name: XGI- input cards, XGQ- output cards, XGH-
    /// mixed I/O, XGL- communication, XGF- special (analog, positioning, motion).
    /// </summary>
    internal static ModuleKind moduleKindOfName(string name) {
        string u = (name ?? "").Trim().ToUpperInvariant();
        if (u.StartsWith("XGI-")) {
            return ModuleKind.InputCard;
        } else if (u.StartsWith("XGQ-")) {
            return ModuleKind.OutputCard;
        } else if (u.StartsWith("XGH-")) {
            return ModuleKind.Mixed;
        } else if (u.StartsWith("XGL-")) {
            return ModuleKind.Comm;
        } else if (u.StartsWith("XGF-")) {
            return ModuleKind.Special;
        } else {
            return ModuleKind.Unknown;
        }
    }

    /// <summary>
    /// Every &lt;Module Base=".." Slot=".." Name=".."/&gt; of the configuration XML, keyed by
    /// (base, slot). A tag without base or slot is skipped; a repeated key keeps the first.
    /// </summary>
    internal static Dictionary<ValueTuple<int, int>, ModuleInfo> parseModulesFromXml(string xml) {
        Dictionary<ValueTuple<int, int>, ModuleInfo> map = new Dictionary<ValueTuple<int, int>, ModuleInfo>();
        if (string.IsNullOrEmpty(xml)) {
            return map;
        }
        foreach (Match m in moduleRx.Matches(xml)) {
            string attrs = m.Groups[1].Value;
            Match b = baseRx.Match(attrs);
            Match s = slotRx.Match(attrs);
            if (!b.Success || !s.Success) {
                continue;
            }
            Match n = nameRx.Match(attrs);
            string name = n.Success ? n.Groups[1].Value.Trim() : "";
            int baseN = int.Parse(b.Groups[1].Value);
            int slot = int.Parse(s.Groups[1].Value);
            map.TryAdd(new ValueTuple<int, int>(baseN, slot), new ModuleInfo(baseN, slot, name, moduleKindOfName(name)));
        }
        return map;
    }

    /// <summary>
    /// Project XML out of an .xgwx body: plain (or BOM-prefixed) XML as it stands, a zip
    /// container's XML entry, else the first gzip member that unpacks to XML. None, with a
    /// warning, when none of these holds XML.
    /// </summary>
    internal static FSharpOption<string> tryExtractXml(byte[] data, List<string> warnings) {
        FSharpOption<string> plain = tryDecodePlainXml(data);
        if (plain != null) {
            return plain;
        }
        if (data.Length >= 4 && data[0] == 0x50 && data[1] == 0x4B) {
            try {
                FSharpOption<string> zipped = Melronor.PlcReverse.Ingestion.XgwxDirectParser.ExtractXmlFromZip(data, null);
                if (zipped != null) {
                    return zipped;
                }
            } catch (Exception ex) {
                warnings.Add("[XgwxModuleParser] zip 해제 실패: " + ex.Message);
            }
        }
        int start = findGzipStartFrom(data, 0);
        while (start >= 0) {
            try {
                using MemoryStream input = new MemoryStream(data, start, data.Length - start, false);
                using GZipStream gz = new GZipStream(input, CompressionMode.Decompress);
                using MemoryStream output = new MemoryStream();
                gz.CopyTo(output);
                FSharpOption<string> xml = tryDecodePlainXml(output.ToArray());
                if (xml != null) {
                    return xml;
                }
            } catch (InvalidDataException) {
                // Not a gzip member after all: look for the next magic.
            }
            start = findGzipStartFrom(data, start + 1);
        }
        warnings.Add("[XgwxModuleParser] Project XML을 찾지 못했습니다");
        return null;
    }
}
