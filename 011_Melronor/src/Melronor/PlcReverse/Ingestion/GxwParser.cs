/*
 * Reads the QCD section of a GX Works .gxw file into device tags. A table of 10-byte records
 * (device code, start address, count) comes first, followed by length-prefixed UTF-16LE comments.
 * A single running cursor deals the comments out to the records in order. Each non-empty comment
 * becomes a tag named from its comment symbol and its formatted device address. Problems are added
 * to the caller's warnings list instead of being thrown. The table properties forward to
 * InstructionLookup, and the *Test methods give tests direct access to internal steps with their
 * own warning lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melronor.Core;
using Patterns;

namespace Melronor.PlcReverse.Ingestion;

/// <summary>
/// GX Works .gxw 바이너리 파서.
///
/// 흐름:
/// parseQcd: 80B 섹션 헤더 → 레코드(devCode 2B + addr 4B + count 4B) → 코멘트(8B 헤더 + UTF-16LE).
/// parsePou: FF FF FF FF 헤더 매직 이후 → 0x03 + opcode dispatch.
/// </summary>
internal static partial class GxwParser
{
    // ==================== QCD section ====================
    /// <summary>MELSEC device code → prefix 문자열.</summary>
    internal static Dictionary<byte, string> devicePrefixTable => InstructionLookup.DeviceNamesByCode;

    internal static Dictionary<byte, string> deviceDescriptionTable => InstructionLookup.DeviceNames;

    internal static Tuple<byte, string>[] deviceTupleTable => InstructionLookup.DeviceCodeTable;

    /// <summary>16진수 인덱스 대상 디바이스 prefix 집합.</summary>
    internal static HashSet<string> hexAddrDevices => InstructionLookup.HexAddressedDevices;

    internal static string prefixOf(byte code)
    {
        if (devicePrefixTable.TryGetValue(code, out var p)) return p;
        // 미지 코드 → DEV{XX} (예 DEV9F) — 주소 보존, 출력에서 식별 가능
        return $"DEV{code:X2}";
    }

    internal static string formatAddress(byte devCode, uint address)
    {
        var prefix = prefixOf(devCode);
        // Prefixes in the hex set print the address in hex, others in decimal: address 31 becomes
        // "{prefix}1F" or "{prefix}31".
        return hexAddrDevices.Contains(prefix) ? $"{prefix}{address:X}" : $"{prefix}{address}";
    }

    /// <summary>opcode → 명령어 표.</summary>
    internal static Dictionary<byte, string> opcodeTable => InstructionLookup.InstructionNamesByCode;

    internal static Dictionary<byte, string> opcodeMnemonicTable => InstructionLookup.InstructionNames;

    internal static Tuple<byte, string>[] opcodeTupleTable => InstructionLookup.InstructionCodeTable;

    /// <summary>operand 없는 명령은 noOperandOpcodes 명시 룩업.</summary>
    internal static HashSet<byte> noOperandOpcodes => InstructionLookup.NoOperandCodes;

    /// <summary>parseQcd: 80B 헤더 이후 레코드 list + UTF-16 comment list를 결합해 태그 목록을 만든다.</summary>
    internal static Microsoft.FSharp.Collections.FSharpList<NormalizedTag> parseQcd(byte[] data, string panelName, List<string> warnings)
    {
        const int sectionHeaderSize = 80;
        // Inputs shorter than 80 bytes return an empty list with no warning.
        if (data.Length < sectionHeaderSize) return Microsoft.FSharp.Collections.FSharpList<NormalizedTag>.Empty;

        var recordCount = BitConverter.ToUInt16(data, 58);
        // The record count is a u16 at offset 58, and records start at 60 with 10 bytes each, so 3
        // records put the comments at offset 90.
        var dataOffset = 60 + (recordCount * 10);
        if (dataOffset >= data.Length)
        {
            warnings.Add($"QCD: dataOffset ({dataOffset}) >= data.Length ({data.Length}) — no device comments");
            return Microsoft.FSharp.Collections.FSharpList<NormalizedTag>.Empty;
        }

        return ParseQcdComments(data, panelName, warnings, recordCount, dataOffset);
    }

    internal static Microsoft.FSharp.Collections.FSharpList<NormalizedTag> ParseQcdComments(byte[] data, string panelName, List<string> warnings, int recordCount, int dataOffset)
    {
        const int maxCommentChars = 500;
        var records = new List<(ushort cmt, uint addr, uint count)>(recordCount);
        // The bound offset + 10 <= dataOffset reads exactly recordCount records; parseQcd has
        // already checked that dataOffset is inside the array.
        for (int offset = 60; offset + 10 <= dataOffset; offset += 10)
        {
            var cmt   = BitConverter.ToUInt16(data, offset);
            var addr  = BitConverter.ToUInt32(data, offset + 2);
            var count = BitConverter.ToUInt32(data, offset + 6);
            records.Add((cmt, addr, count));
        }

        // 코멘트: 8B 헤더(+4 위치에 문자 수) + UTF-16LE 문자열.
        // 손상 디코딩(�) 검출 시 warning.
        var comments = new List<string>(64);
        int cursor = dataOffset;
        while (cursor + 8 <= data.Length)
        {
            // A u32 above int.MaxValue turns negative here and is stopped by the charCount < 1
            // test below.
            int charCount = (int)BitConverter.ToUInt32(data, cursor + 4);
            // An empty comment still takes a slot, so later comments stay aligned with record
            // positions; only its 8-byte header is consumed.
            if (charCount == 0)
            {
                comments.Add("");
                cursor += 8;
                continue;
            }
            // An out-of-range length ends the scan, and any bytes after it are ignored without a
            // warning.
            if (charCount < 1 || charCount > maxCommentChars)
                break;
            // For example, cursor 90 and 5 chars give a string at 98..107 and a next header at
            // 108.
            int byteEnd = cursor + 8 + (charCount * 2);
            if (byteEnd > data.Length) break;
            // Trailing NUL padding inside the declared length is removed.
            string cmt = Encoding.Unicode.GetString(data, cursor + 8, charCount * 2).TrimEnd('\0');
            if (cmt.Any(c => c == '�'))
            {
                warnings.Add($"[GxwParser] {panelName}: QCD 코멘트 UTF-16 디코딩 오류 (U+FFFD {cmt.IndexOf('�')}번째 위치) — 일본어/CP932 원본 가능성");
            }
            comments.Add(cmt);
            cursor = byteEnd;
        }

        // Device-index → comment 매핑: 모든 인덱스 레코드에 걸쳐 단일 누적 커서를 유지한다.
        var sb = new List<NormalizedTag>(capacity: comments.Count);
        // Shared across records, so record k's comments start after the total counts of all
        // earlier records: counts 3 then 2 map comments 0–2 and 3–4.
        int totalConsumed = 0;
        foreach (var (cmtIdxRaw, addrStart, addrCount) in records)
        {
            ushort cmtIdx = cmtIdxRaw;
            // Records with count 0 are skipped, and once every comment is used, all remaining
            // records are skipped.
            if (addrCount == 0 || totalConsumed >= comments.Count) continue;
            uint remaining = (uint)(comments.Count - totalConsumed);
            // When a record asks for more than is left, it receives only the remainder and a
            // truncation warning is added.
            uint consumable = Math.Min(addrCount, remaining);
            if (consumable < addrCount)
            {
                warnings.Add($"[GxwParser] {panelName}: QCD 인덱스 count {addrCount} > 잔여 코멘트 {remaining} — 절단");
            }
            for (uint i = 0; i < consumable; i++)
            {
                var commentIndex = totalConsumed;
                if (commentIndex >= comments.Count) break;
                var comment = comments[commentIndex];
                totalConsumed++;
                // The slot is consumed even when the comment is empty, but no tag is emitted for
                // it.
                if (string.IsNullOrEmpty(comment)) continue;

                // Only the low byte of the 16-bit record field is used as the device code.
                byte devCode = (byte)(cmtIdx & 0xFF);
                // Each comment i of the record maps to address start + i.
                string soloAddr = formatAddress(devCode, addrStart + i);
                var prefix = prefixOf(devCode);
                IoKind kind;
                // The prefix decides the IoKind: X, B and SB are inputs, only Y is an output, and
                // every other prefix, including DEVxx, is memory.
                if (prefix == "X" || prefix == "B" || prefix == "SB")  // 비트 입력 (X/B/SB)
                    kind = IoKind.In;
                else if (prefix == "Y")  // 비트 출력 (Y만)
                    kind = IoKind.Out;
                else  // 워드/타이머/카운터
                    kind = IoKind.Memory;

                // 이름은 (코멘트 심볼)_주소.
                var cmtSymbol = AdapterCommon.segmentMelsecComment(comment);
                // With an empty symbol, the tag name is just the address; otherwise it is symbol,
                // underscore, address.
                string virt = cmtSymbol == "" ? soloAddr : $"{cmtSymbol}_{soloAddr}";
                sb.Add(new NormalizedTag(virt, soloAddr, kind, soloAddr, virt, Microsoft.FSharp.Core.FSharpOption<string>.Some(comment)));
            }
        }

        // Leftover comments are reported only if at least one was consumed; when none were mapped,
        // no warning is added.
        if (totalConsumed > 0 && totalConsumed < comments.Count)
        {
            warnings.Add($"[GxwParser] {panelName}: QCD 코멘트 레코드 {comments.Count - totalConsumed}건 미사용 — 인덱스 합계 부족");
        }

        return Microsoft.FSharp.Collections.SeqModule.ToList(sb);
    }

    /// <summary>테스트 전용 진입점: project-index XML 텍스트 → (매핑, 파서 내부 warnings).</summary>
    internal static Tuple<Dictionary<string, string>, Microsoft.FSharp.Collections.FSharpList<string>> parseProjectIndexXmlTextTest(string xmlText)
    {
        var warnings = new List<string>(4);
        var mapping = parseProjectIndexFromXml(xmlText, warnings);
        return Tuple.Create(mapping, Microsoft.FSharp.Collections.SeqModule.ToList(warnings));
    }

    /// <summary>BOM-aware 디코드를 격리 호출하는 테스트 진입점.</summary>
    internal static string decodeBomAwareTest(byte[] data)
    {
        return decodeBomAware(data);
    }

    /// <summary>코멘트 심볼이 있으면 {symbol}_{address}, 없으면 {address}.</summary>
    internal static string parseQcdVirtualSymbolTest(string cmt, string addr)
    {
        var sym = AdapterCommon.segmentMelsecComment(cmt);
        if (sym == "")
            return addr;
        return sym + "_" + addr;
    }

    internal static string formatAddressTest(byte devCode, uint address)
    {
        return formatAddress(devCode, address);
    }

    internal static string prefixOfTest(byte code)
    {
        return prefixOf(code);
    }

    /// <summary>parsePou를 파일 I/O 없이 호출하여 instruction list를 반환한다.</summary>
    internal static Microsoft.FSharp.Collections.FSharpList<IlInstruction> parsePouTest(byte[] data, string pouName)
    {
        var warnings = new List<string>();
        var pou = parsePou(data, pouName, warnings);
        // parsePou returns null for a discarded POU, and that becomes an empty list here.
        return pou != null ? pou.Value.instructions : Microsoft.FSharp.Collections.FSharpList<IlInstruction>.Empty;
    }

    /// <summary>parsePou를 호출하여 warnings 문자열만 회수.</summary>
    internal static Microsoft.FSharp.Collections.FSharpList<string> parsePouWarningsTest(byte[] data, string pouName)
    {
        var warnings = new List<string>();
        parsePou(data, pouName, warnings);
        return Microsoft.FSharp.Collections.SeqModule.ToList(warnings);
    }

    /// <summary>parseQcd 경로의 warnings 격리 검증용 노출.</summary>
    internal static Microsoft.FSharp.Collections.FSharpList<string> parseQcdWarningsTest(byte[] data, string panelName)
    {
        var warnings = new List<string>();
        parseQcd(data, panelName, warnings);
        return Microsoft.FSharp.Collections.SeqModule.ToList(warnings);
    }

    // ==================== POU parsing ====================
    internal static bool EndsWithAnySuffix(string[] pouSuffixes, string n)
    {
        bool result = false;
        // The comparison ignores case, and the loop stops at the first suffix that matches.
        for (int i = 0; i < pouSuffixes.Length && !result; i++)
            result = n.EndsWith(pouSuffixes[i], StringComparison.OrdinalIgnoreCase);
        return result;
    }
}
