using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion;

internal static partial class GxwParser
{
    /// <summary>Text with its BOM honoured (UTF-8, UTF-16LE/BE); UTF-8 without one.</summary>
    internal static string decodeBomAware(byte[] data)
    {
        if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
            return Encoding.UTF8.GetString(data, 3, data.Length - 3);
        if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            return Encoding.Unicode.GetString(data, 2, data.Length - 2);
        if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            return Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
        return Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// The project index XML of a .gxw. Its element layout is not known here, so no stream is
    /// mapped to a program name and the index is reported as unsupported.
    /// </summary>
    internal static Dictionary<string, string> parseProjectIndexFromXml(string xmlText, List<string> warnings)
    {
        warnings.Add("CAPABILITY_UNSUPPORTED: GX 프로젝트 인덱스 XML 은 해석되지 않았습니다.");
        return new Dictionary<string, string>(StringComparer.Ordinal);
    }

    internal static Tuple<Dictionary<string, string>, FSharpList<string>> parseProjectIndexBytesTest(byte[] xmlBytes)
    {
        return parseProjectIndexXmlTextTest(decodeBomAware(xmlBytes));
    }

    /// <summary>The comment tags of several QCD streams, in order, with their warnings.</summary>
    internal static Tuple<FSharpList<NormalizedTag>, FSharpList<string>> parseQcdMergedTest(Tuple<byte[], string>[] entries)
    {
        var warnings = new List<string>();
        var tags = new List<NormalizedTag>();
        foreach (Tuple<byte[], string> e in entries)
            tags.AddRange(parseQcd(e.Item1, e.Item2, warnings));
        return Tuple.Create(ListModule.OfSeq(tags), ListModule.OfSeq(warnings));
    }

    /// <summary>
    /// A GX Developer .gxw project. Its compound-file stream layout is not known here (which
    /// streams hold programs and comments), so the file is refused with a CAPABILITY_UNSUPPORTED
    /// reason through the parse error path.
    /// </summary>
    internal static FSharpResult<LsplcParseResult, string> parseGxw(string path)
    {
        if (!File.Exists(path))
            return FSharpResult<LsplcParseResult, string>.NewError("파일이 없습니다: " + path);
        return FSharpResult<LsplcParseResult, string>.NewError("CAPABILITY_UNSUPPORTED: GX Developer .gxw 프로젝트 구성은 해석되지 않았습니다: " + Path.GetFileName(path));
    }
}
