/*
 * Finds the first FF FF FF FF marker in a POU blob and hands the bytes after it to ParsePouBody; a
 * missing marker, or nothing after it, discards the POU with a warning.
 */
using System.Collections.Generic;

namespace Melronor.PlcReverse.Ingestion;

internal static partial class GxwParser
{
    internal static Microsoft.FSharp.Core.FSharpOption<ProgramUnitDef> parsePou(byte[] data, string pouName, List<string> warnings)
    {
        int headerEnd = -1;
        // The bound i <= Length - 4 keeps i + 3 in range, and the loop ends at the first match.
        for (int i = 0; i <= data.Length - 4 && headerEnd < 0; i++)
        {
            if (data[i] == 0xFF && data[i + 1] == 0xFF && data[i + 2] == 0xFF && data[i + 3] == 0xFF)
            {
                headerEnd = i + 4;
            }
        }

        // headerEnd 미발견 — 명시 warning 후 폐기
        if (headerEnd < 0 || headerEnd >= data.Length)
        {
            warnings.Add($"[GxwParser] {pouName}: 헤더 종료 마커(FF FF FF FF) 미발견 또는 이후 데이터 없음 ({data.Length}B) — POU 폐기");
            return null;
        }

        return ParsePouBody(data, pouName, warnings, headerEnd);
    }
}
