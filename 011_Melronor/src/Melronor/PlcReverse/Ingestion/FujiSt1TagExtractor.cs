/*
 * Pulls PLC tag declarations out of OLE2 compound files named src.st1 and turns them into
 * NormalizedTag records. readOle2Stream checks the header, BuildFatAndFindStream gathers the DIFAT
 * and FAT sector tables, and FindDirectoryStream scans the directory for a named stream, reading
 * it through the mini stream or the regular FAT chain. ExtractFromSt1File decodes Global.VB, or
 * Global_Variables.VB when that is absent, as CP949 with a UTF-8 fallback, then
 * extractTagsFromText joins multi-line declarations, parses them with three regexes and drops
 * repeated names. ExtractFromSt1Files runs this over every src.st1 below a folder and merges the
 * results by original symbol. ensureProvider must run before CP949 is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion;

/// <summary>
/// Every member is static and stateless apart from the lazy encoding registration and the cached
/// regexes, so calls can be made in any order once ensureProvider has run for text decoding.
/// </summary>
[RequireQualifiedAccess]
public static class FujiSt1TagExtractor
{
    /// <summary>%AADD.D AT %IWm.n : Type : = init;</summary>
    internal const string TAG_ADDR_PATTERN =
        "^\\t(.+?)\\tAT\\s+(%\\w[\\w.]+)\\s+:\\s*(\\w+)(?:\\s*:=[^;]*)?;";

    /// <summary>LVarName:Type; (unmapped internal variable)</summary>
    internal const string TAG_NOADDR_PATTERN =
        "^\\t(.+?)\\t:\\s*(\\w+)(?:\\s*:=[^;]*)?;";

    /// <summary>@V n size flags \t Name \t AT \t type \t comment</summary>
    internal const string TAG_ATVAR_PATTERN =
        @"^@V\s+\d+\s+\d+\t(.+?)\tAT\s+(%[^\t]+?)\s*\t";

    /// <summary>
    /// Cap on continuation lines for one declaration: the opening line sets declMode to 1 and each
    /// following line adds one, so a declaration is dropped once an eleventh line passes with no
    /// semicolon; a semicolon on that same line still completes it, because the semicolon test runs
    /// first.
    /// </summary>
    internal const int MaxDeclContinuationLines = 10;

    /// <summary>
    /// The file length is compared with this 200 MiB limit before File.ReadAllBytes, so an
    /// oversized file is rejected without being loaded into memory.
    /// </summary>
    internal const int MaxSt1Bytes = 200 * 1024 * 1024;

    /// <summary>
    /// FindDirectoryStream cuts the directory chain into entries of this size and reads the name
    /// length at 0x40, the object type at 0x42, the start sector at 0x74 and the stream size at
    /// 0x78.
    /// </summary>
    internal const int DirEntrySize = 128;

    /// <summary>
    /// Mini sectors are addressed as sid * 64 inside the mini-stream container, with no header
    /// offset, unlike regular sectors.
    /// </summary>
    internal const int MINI_SECTOR_SIZE = 64;

    /// <summary>
    /// Only entries with this object type byte are returned, so storage or root entries with a
    /// matching name are skipped.
    /// </summary>
    internal const byte STREAM_OBJ_TYPE = 2;

    /// <summary>
    /// readOle2Stream compares these bytes with the start of the data and returns null on any
    /// mismatch.
    /// </summary>
    internal static byte[] OLE2_MAGIC { get; } =
    [
        0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1,
    ];

    /// <summary>
    /// Chain walks continue only while a sector ID is strictly below this value, so this marker and
    /// any value above it end a chain.
    /// </summary>
    internal static uint ENDOFCHAIN => 0xFFFFFFFE;
    internal static uint FREESECT => 0xFFFFFFFF;

    /// <summary>
    /// Ensures CP949 encoding provider is registered.
    /// .NET Core에서 CP949는 기본 지원되지 않으므로 명시 등록이 필수이다.
    /// </summary>
    internal static readonly Lazy<Unit> _providerInit = new(() =>
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // F# represents unit as null, so returning null gives the Lazy its unit value.
        return null;
    });

    /// <summary>
    /// Reading the Lazy value runs the registration once; a Lazy built from a delegate defaults to
    /// thread-safe execution, so concurrent callers also register only once.
    /// </summary>
    internal static void ensureProvider()
    {
        _ = _providerInit.Value;
    }

    /// <summary>
    /// Follows a sector chain: each table slot holds the next sector ID. The walk stops at
    /// ENDOFCHAIN or above, at an ID already visited, or at an ID outside the table. Example: table
    /// [1, 3, 7, ENDOFCHAIN] from start 0 gives [0, 1, 3]; a start of ENDOFCHAIN gives an empty
    /// array.
    /// </summary>
    private static int[] fatChainSectorSids(uint[] table, int tableLen, uint startSid)
    {
        var buf = new int[tableLen];
        var count = 0;
        var sid = startSid;
        // The visited set breaks cycles: a chain 2 → 5 → 2 yields [2, 5] instead of looping.
        // Because every kept ID is distinct and below tableLen, count can never exceed the buffer
        // size.
        var seen = new HashSet<uint>(tableLen);
        while (sid < ENDOFCHAIN && seen.Add(sid) && (int)sid < tableLen)
        {
            buf[count] = (int)sid;
            count++;
            sid = table[(int)sid];
        }
        return buf[..count];
    }

    /// <summary>
    /// The mini FAT is stored in ordinary sectors chained through the FAT, so their 32-bit entries
    /// are concatenated in chain order into one table.
    /// </summary>
    internal static uint[] ReadMiniFatTable(
        byte[] data, int dataLen, int sectorSize, uint[] fat, uint firstMiniFatSid, Unit unitVar)
    {
        var nums = fatChainSectorSids(fat, fat.Length, firstMiniFatSid);
        var totalDw = nums.Length * (sectorSize / 4);
        var miniFat = new uint[totalDw];
        for (var i = 0; i < nums.Length; i++)
        {
            // Regular sector n begins at (n + 1) * sectorSize because the first sector-sized block
            // holds the header; with 512-byte sectors, sector 3 begins at byte 2048.
            var offset = (nums[i] + 1) * sectorSize;
            for (var j = 0; j < sectorSize / 4; j++)
            {
                var fileOffset = offset + j * 4;
                // Entries that would read past the end of the data stay zero.
                if (fileOffset + 3 < dataLen)
                {
                    miniFat[i * (sectorSize / 4) + j] = BitConverter.ToUInt32(data, fileOffset);
                }
            }
        }
        return miniFat;
    }

    /// <summary>
    /// Collects the container that holds every mini sector by following the FAT chain that starts
    /// at the first directory entry's start-sector field.
    /// </summary>
    internal static byte[] ReadMiniStreamContainer(
        byte[] data, int dataLen, int sectorSize, uint[] fat, byte[] dirData, Unit unitVar)
    {
        var rootStartSid = (int)BitConverter.ToUInt32(dirData, 0x74);
        var rootSids = fatChainSectorSids(fat, fat.Length, (uint)rootStartSid);
        var totalBytes = rootSids.Length * sectorSize;
        var result = new byte[totalBytes];
        for (var i = 0; i < rootSids.Length; i++)
        {
            var offset = (rootSids[i] + 1) * sectorSize;
            // A sector cut short by the end of the data is left as zeros instead of being partly
            // copied.
            if (offset + sectorSize <= dataLen)
            {
                Buffer.BlockCopy(data, offset, result, i * sectorSize, sectorSize);
            }
        }
        return result;
    }

    /// <summary>
    /// Copies 64-byte mini sectors in mini FAT chain order and trims the result to the declared
    /// size. Example: size 100 with chain [4, 5] copies container bytes 256–319 and 320–383, then
    /// returns the first 100. If the chain is shorter than size, the untrimmed buffer comes back.
    /// </summary>
    internal static byte[] ReadMiniStreamData(
        uint[] miniFat, int miniFatLen, byte[] miniStreamContainer, int size, int start, Unit unitVar)
    {
        var miniSids = fatChainSectorSids(miniFat, miniFatLen, (uint)start);
        var rawLen = miniSids.Length * MINI_SECTOR_SIZE;
        var rawBuf = new byte[rawLen];
        for (var i = 0; i < miniSids.Length; i++)
        {
            var offset = miniSids[i] * MINI_SECTOR_SIZE;
            // Mini sectors lying beyond the container stay zero.
            if (offset + MINI_SECTOR_SIZE <= miniStreamContainer.Length)
            {
                Buffer.BlockCopy(miniStreamContainer, offset, rawBuf, i * MINI_SECTOR_SIZE, MINI_SECTOR_SIZE);
            }
        }
        var raw = rawBuf;
        if (size <= raw.Length)
        {
            var result = new byte[size];
            Buffer.BlockCopy(raw, 0, result, 0, size);
            return result;
        }
        return raw;
    }

    /// <summary>
    /// Reads a stream stored in regular sectors by following its FAT chain and trimming to the
    /// declared size. A size field of 2^31 or more turns negative in the int cast, and Math.Max
    /// then yields an empty array.
    /// </summary>
    internal static byte[] ReadFatStreamData(
        byte[] data, int dataLen, int sectorSize, uint[] fat, int size, int start, Unit unitVar)
    {
        var sids = fatChainSectorSids(fat, fat.Length, (uint)start);
        var rawLen = sids.Length * sectorSize;
        var rawBuf = new byte[rawLen];
        for (var i = 0; i < sids.Length; i++)
        {
            var offset = (sids[i] + 1) * sectorSize;
            if (offset + sectorSize <= dataLen)
            {
                Buffer.BlockCopy(data, offset, rawBuf, i * sectorSize, sectorSize);
            }
        }
        var raw = rawBuf;
        if (size <= raw.Length)
        {
            var result = new byte[Math.Max(size, 0)];
            Buffer.BlockCopy(raw, 0, result, 0, result.Length);
            return result;
        }
        return raw;
    }

    /// <summary>
    /// Loads the directory chain from header offset 0x30, reads the mini-stream cutoff at 0x38 and
    /// the mini FAT start at 0x3C, and scans the entries in order. It returns the first stream
    /// whose name matches, or null when none does.
    /// </summary>
    internal static FSharpOption<byte[]>? FindDirectoryStream(
        byte[] data, string streamName, int dataLen, int sectorSize, uint[] fat, Unit unitVar)
    {
        var dirStart = (int)BitConverter.ToUInt32(data, 0x30);
        var dirSids = fatChainSectorSids(fat, fat.Length, (uint)dirStart);
        var totalBytes = dirSids.Length * sectorSize;
        var dirBuf = new byte[totalBytes];
        for (var i = 0; i < dirSids.Length; i++)
        {
            var offset = (dirSids[i] + 1) * sectorSize;
            if (offset + sectorSize <= dataLen)
            {
                Buffer.BlockCopy(data, offset, dirBuf, i * sectorSize, sectorSize);
            }
        }
        var dirData = dirBuf;

        var miniStreamCutoff = (int)BitConverter.ToUInt32(data, 0x38);
        var miniFatStartSid = BitConverter.ToUInt32(data, 0x3C);

        uint[] miniFat;
        // With no mini FAT, miniFat stays empty and the miniFat.Length test below sends every
        // stream down the FAT path.
        if (miniFatStartSid >= ENDOFCHAIN)
        {
            miniFat = [];
        }
        else
        {
            miniFat = ReadMiniFatTable(data, dataLen, sectorSize, fat, miniFatStartSid, null);
        }

        byte[] miniStreamContainer;
        // The container is located through the first directory entry, so it is only read when at
        // least one full entry exists.
        if (miniFat.Length == 0 || dirData.Length < DirEntrySize)
        {
            miniStreamContainer = [];
        }
        else
        {
            miniStreamContainer = ReadMiniStreamContainer(data, dataLen, sectorSize, fat, dirData, null);
        }

        var numEntries = dirData.Length / DirEntrySize;
        FSharpOption<byte[]>? result = null;
        var entryIdx = 0;
        // The loop ends at the first match because result is then no longer null.
        while (entryIdx < numEntries && result is null)
        {
            var entry = new byte[DirEntrySize];
            Buffer.BlockCopy(dirData, entryIdx * DirEntrySize, entry, 0, DirEntrySize);

            // The stored length counts UTF-16 bytes including a two-byte terminator, so
            // "Global.VB" (9 characters) is stored as 20 and decoded from 18 bytes; entries
            // shorter than 2 are treated as unused.
            var nameLen = BitConverter.ToUInt16(entry, 0x40);
            if (nameLen >= 2)
            {
                var entryName = Encoding.Unicode.GetString(entry, 0, nameLen - 2);
                var objectType = entry[0x42];

                if (entryName.Equals(streamName, StringComparison.OrdinalIgnoreCase)
                    && objectType == STREAM_OBJ_TYPE)
                {
                    int streamSize = (int)BitConverter.ToUInt32(entry, 0x78);
                    int streamStart = (int)BitConverter.ToUInt32(entry, 0x74);

                    byte[] streamData;
                    // Streams strictly smaller than the cutoff live in the mini stream: with a
                    // cutoff of 4096, a 4095-byte stream is read through the mini FAT and a
                    // 4096-byte one through the FAT. A start that turned negative in the cast is
                    // routed to the FAT reader.
                    if (streamSize > 0 && streamSize < miniStreamCutoff
                        && miniFat.Length > 0 && streamStart >= 0)
                    {
                        streamData = ReadMiniStreamData(miniFat, miniFat.Length, miniStreamContainer,
                            streamSize, streamStart, null);
                    }
                    else
                    {
                        streamData = ReadFatStreamData(data, dataLen, sectorSize, fat,
                            streamSize, streamStart, null);
                    }
                    result = FSharpOption<byte[]>.Some(streamData);
                }
            }
            entryIdx++;
        }

        return result;
    }

    /// <summary>
    /// Turns the sector-size power into bytes (9 → 512, 12 → 4096), collects FAT sector IDs from
    /// the 109 header DIFAT slots at 0x4C plus any extra DIFAT sectors chained from 0x44, and
    /// concatenates those FAT sectors into one table before searching the directory.
    /// </summary>
    internal static FSharpOption<byte[]>? BuildFatAndFindStream(byte[] data, string streamName, int dataLen, int sectorSizePow, Unit unitVar)
    {
        var sectorSize = 1 << sectorSizePow;

        int[] difatNums;
        {
            var rawBuf = new int[109 + dataLen / sectorSize + 1];
            var rawLen = 0;
            for (var i = 0; i < 109; i++)
            {
                var entry = BitConverter.ToUInt32(data, 0x4C + i * 4);
                // Slot values of ENDOFCHAIN or above mark unused slots and are skipped.
                if (entry < ENDOFCHAIN)
                {
                    rawBuf[rawLen] = (int)entry;
                    rawLen++;
                }
            }

            var curDifatSid = BitConverter.ToUInt32(data, 0x44);
            var seen = new HashSet<uint>();
            // The visited set stops a DIFAT chain that loops back on itself.
            while (curDifatSid < ENDOFCHAIN && seen.Add(curDifatSid))
            {
                var offset = ((int)curDifatSid + 1) * sectorSize;
                // A DIFAT sector that runs past the end of the data ends the walk.
                if (offset + sectorSize <= dataLen)
                {
                    // Each DIFAT sector holds sectorSize / 4 − 1 FAT sector IDs, and its last slot
                    // points to the next DIFAT sector; with 512-byte sectors that is 127 IDs and a
                    // next pointer at byte 508.
                    var nEntries = sectorSize / 4 - 1;
                    for (var i = 0; i < nEntries; i++)
                    {
                        var v = BitConverter.ToUInt32(data, offset + i * 4);
                        if (v < ENDOFCHAIN)
                        {
                            rawBuf[rawLen] = (int)v;
                            rawLen++;
                        }
                    }
                    curDifatSid = BitConverter.ToUInt32(data, offset + nEntries * 4);
                }
                else
                {
                    curDifatSid = ENDOFCHAIN;
                }
            }

            difatNums = new int[rawLen];
            Buffer.BlockCopy(rawBuf, 0, difatNums, 0, rawLen * sizeof(int));
        }

        var numFat = difatNums.Length;
        var entriesPerSector = sectorSize / 4;
        var rawTotal = numFat * entriesPerSector;
        var fat = new uint[rawTotal];
        for (var i = 0; i < difatNums.Length; i++)
        {
            var sid = difatNums[i];
            var offset = (sid + 1) * sectorSize;
            for (var j = 0; j < entriesPerSector; j++)
            {
                var fileOffset = offset + j * 4;
                // FAT entries that would be read past the end of the data stay zero.
                if (fileOffset + 3 < dataLen)
                {
                    fat[i * entriesPerSector + j] = BitConverter.ToUInt32(data, fileOffset);
                }
            }
        }
        // A file with no FAT sectors cannot map any chain, so no stream is returned.
        if (numFat == 0)
        {
            return null;
        }

        return FindDirectoryStream(data, streamName, dataLen, sectorSize, fat, null);
    }

    /// <summary>Reads the OLE2 (Compound File Binary) container and returns the
    /// named stream's bytes.</summary>
    /// <param name="data">Raw bytes of the OLE2 file (src.st1).</param>
    /// <param name="streamName">Stream name to extract (e.g. "Global.VB").</param>
    internal static FSharpOption<byte[]>? readOle2Stream(byte[] data, string streamName)
    {
        var dataLen = data.Length;
        // Anything under 512 bytes cannot hold a full header; this check also keeps the magic
        // comparison and the header reads in bounds.
        if (dataLen < 512)
        {
            return null;
        }
        if (!ArrayModule.ForAll(
                FuncConvert.FromFunc<Tuple<int, byte>, bool>(t => data[t.Item1] == t.Item2),
                ArrayModule.Indexed(OLE2_MAGIC)))
        {
            return null;
        }

        // The header field at 0x1E gives the sector size as a power of two; values 7 to 28 (128
        // bytes to 256 MiB) are accepted.
        var sectorSizePow = BitConverter.ToUInt16(data, 0x1E);
        if (sectorSizePow < 7 || sectorSizePow > 28)
        {
            return null;
        }

        return BuildFatAndFindStream(data, streamName, dataLen, sectorSizePow, null);
    }

    /// <summary>
    /// Multiline lets ^ anchor at every line start. The name is taken lazily up to a tab followed
    /// by AT, the address must start with % and a word character, and any ":= …" initializer before
    /// the semicolon is skipped. Example: "\tLStart\tAT %IX0.1 : BOOL;" gives LStart, %IX0.1 and
    /// BOOL.
    /// </summary>
    internal static Regex tagAddrRe { get; } = new(
        TAG_ADDR_PATTERN, RegexOptions.Compiled | RegexOptions.Multiline);

    /// <summary>
    /// Example: "\tLTmp\t: INT := 0;" gives LTmp and INT; such declarations carry no address.
    /// </summary>
    internal static Regex tagNoAddrRe { get; } = new(
        TAG_NOADDR_PATTERN, RegexOptions.Compiled | RegexOptions.Multiline);

    // V4.5.2 .FUJ stores variables as tab-delimited records (not line-based VAR_GLOBAL)
    // Format: @V idx size flags \t Name \t AT \t type \t comment
    internal static Regex tagAtVarRe { get; } = new(
        TAG_ATVAR_PATTERN, RegexOptions.Compiled);

    /// <summary>
    /// The first group is greedy, so the split falls at the last dot that leaves 1–64 characters
    /// after it: "A.B.C" splits into "A.B" and "C". Names with either part over 64 characters do
    /// not match.
    /// </summary>
    internal static Regex rxFbInst { get; } = new(@"^(.{1,64})\.(.{1,64})$");

    /// <summary>
    /// Blank lines are removed by the split in extractTagsFromText, so they never reach the
    /// declaration state machine.
    /// </summary>
    internal static string[] s_nlSeps => Patterns.FileFormatPatterns.LineSeparators;

    // ─────────────────────────────────────────────────────────────────────────
    // I/O inference
    // ─────────────────────────────────────────────────────────────────────────

    /// <summary>%Q* → Out, %I* → In, variable → Memory.</summary>
    internal static IoKind inferIo(string name)
    {
        if (name.StartsWith("%QX") || name.StartsWith("%Q")) return IoKind.Out;
        if (name.StartsWith("%IX") || name.StartsWith("%I")) return IoKind.In;
        return IoKind.Memory;
    }

    // ─────────────────────────────────────────────────────────────────────────
    // Korean detection
    // ─────────────────────────────────────────────────────────────────────────

    /// <summary>True if the string contains any Korean Hangul character.</summary>
    internal static bool hasKorean(string s)
    {
        // An empty string has no characters and so returns false.
        return s.Any(ch =>
            (ch >= '가' && ch <= '힣') // Hangul Syllables
            || (ch >= 'ᄀ' && ch <= 'ᇿ') // Hangul Jamo
            || (ch >= '\u3130' && ch <= '㆏') // Hangul Compatibility
            || (ch >= 'ꥠ' && ch <= '꥿') // Hangul Jamo Ext-A
            || (ch >= 'ힰ' && ch <= '퟿'));// Hangul Jamo Ext-B
    }

    // ─────────────────────────────────────────────────────────────────────────
    // Device API split
    // ─────────────────────────────────────────────────────────────────────────

    /// <summary>
    /// Splits "S01_15.STATE_BIT" into ("S01_15", "_STATE_BIT").
    /// %-prefixed addresses are kept whole, with empty deviceApi.
    /// </summary>
    internal static Tuple<string, string> splitDeviceApi(string name)
    {
        // Example: "A.B.C" gives ("A.B", "_C"). When the part before the dot contains Hangul, the
        // whole name is kept with an empty API part.
        if (name.StartsWith("%")) return new(name, "");
        var m = rxFbInst.Match(name);
        if (m.Success && !hasKorean(m.Groups[1].Value))
        {
            return new(m.Groups[1].Value, $"_{m.Groups[2].ValueSpan}");
        }
        return new(name, "");
    }

    // ─────────────────────────────────────────────────────────────────────────
    // Tag line parser
    // ─────────────────────────────────────────────────────────────────────────

    /// <summary>
    /// Parses one logical declaration.
    /// Formats:
    ///   LVarName AT %AADDR : Type := init;
    ///   LVarName : Type [:= init];
    /// Returns (name, addr, type) or null.
    /// </summary>
    public static FSharpOption<Tuple<string, string, string>>? parseTagAddrLineTest(string line)
    {
        // Test entry point that returns all three capture groups trimmed, including the type,
        // which the extraction path itself discards.
        var m = tagAddrRe.Match(line);
        if (m.Success)
        {
            return FSharpOption<Tuple<string, string, string>>.Some(new(
                m.Groups[1].ValueSpan.Trim().ToString(),
                m.Groups[2].ValueSpan.Trim().ToString(),
                m.Groups[3].ValueSpan.Trim().ToString()));
        }
        return null;
    }

    /// <summary>
    /// Test counterpart for declarations without an address, returning the trimmed name and type.
    /// </summary>
    public static FSharpOption<Tuple<string, string>>? parseTagNoAddrLineTest(string line)
    {
        var m = tagNoAddrRe.Match(line);
        if (m.Success)
        {
            return FSharpOption<Tuple<string, string>>.Some(new(
                m.Groups[1].ValueSpan.Trim().ToString(),
                m.Groups[2].ValueSpan.Trim().ToString()));
        }
        return null;
    }

    internal static FSharpOption<Tuple<string, string>>? tryParseLogicalLine(string line)
    {
        // Trims both ends and returns the original instance when nothing was removed, so no new
        // string is built.
        static string trimEndOrSame(string s)
        {
            var trimmed = s.AsSpan().Trim();
            return trimmed.Length == s.Length ? s : trimmed.ToString();
        }

        var r1 = tagAddrRe.Match(line);
        if (r1.Success)
        {
            return FSharpOption<Tuple<string, string>>.Some(
                new(trimEndOrSame(r1.Groups[1].Value), r1.Groups[2].Value));
        }
        var r2 = tagNoAddrRe.Match(line);
        if (r2.Success)
        {
            return FSharpOption<Tuple<string, string>>.Some(
                new(trimEndOrSame(r2.Groups[1].Value), ""));
        }
        // Example: "@V 3 1 0\tLRun\tAT %QX1.2\tBOOL\t…" gives LRun and %QX1.2; spaces inside the
        // captured address are removed.
        var r3 = tagAtVarRe.Match(line);
        if (r3.Success)
        {
            var name = trimEndOrSame(r3.Groups[1].Value);
            // A name that trims to empty is rejected instead of producing a tag with no name.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return FSharpOption<Tuple<string, string>>.Some(
                new(name, r3.Groups[2].Value.Replace(" ", "")));
        }
        return null;
    }

    // ─────────────────────────────────────────────────────────────────────────
    // VAR_GLOBAL text extractor
    // ─────────────────────────────────────────────────────────────────────────

    /// <summary>
    /// Parses LD source text and returns normalized tags + dropped count.
    /// Duplicate detection is route-local (HashSet).
    /// </summary>
    internal static Tuple<NormalizedTag[], int> extractTagsFromText(string text)
    {
        // Splits into lines, joins multi-line declarations, parses each logical line and keeps the
        // first tag for each name. Arrays are sized by the line count because each line yields at
        // most one logical line and so at most one tag.
        var lines = text.Split(s_nlSeps, StringSplitOptions.RemoveEmptyEntries);
        var n = lines.Length;

        var tags = new NormalizedTag[n];
        var count = 0;

        // The default string comparer is ordinal and case-sensitive, so "LA" and "la" count as
        // different names.
        var seenNames = new HashSet<string>(n);
        int droppedContinuationCount = 0;

        // Multi-line declaration state machine
        var declBuilder = new StringBuilder(256);
        int declMode = 0; // 0 = Idle, >0 = counting continuation lines

        // Feeds one physical line through the state machine and returns the complete logical line,
        // or ValueNone when the line was buffered or ignored. Example: "\tLA\t:" opens a
        // declaration and "  INT;" closes it, producing "\tLA\t: INT;", which matches the
        // no-address pattern.
        static FSharpValueOption<string> stepLine(
            string line,
            ref int declMode,
            StringBuilder declBuilder,
            ref int droppedCount)
        {
            if (declMode > 0)
            {
                // Continuation lines are trimmed and joined with one space so the assembled text
                // still fits the single-line regexes.
                declBuilder.Append(' ').Append(line.Trim());
                declMode++;
                if (line.IndexOf(';') >= 0)
                {
                    var collected = declBuilder.ToString();
                    declBuilder.Clear();
                    declMode = 0;
                    return FSharpValueOption<string>.NewValueSome(collected);
                }
                if (declMode > MaxDeclContinuationLines)
                {
                    droppedCount++;
                    declBuilder.Clear();
                    declMode = 0;
                    return FSharpValueOption<string>.ValueNone;
                }
                return FSharpValueOption<string>.ValueNone;
            }

            // Any line containing a semicolon is passed on whole; lines that are not declarations
            // are then rejected by tryParseLogicalLine.
            if (line.IndexOf(';') >= 0)
            {
                // Complete single-line declaration.
                return FSharpValueOption<string>.NewValueSome(line);
            }

            // @V records are complete on one line and carry no semicolon.
            if (line.StartsWith("@V", StringComparison.Ordinal))
            {
                return FSharpValueOption<string>.NewValueSome(line);
            }

            // [B-10] `\t:` (VAR_GLOBAL AT 없는 형) 또는 `\tAT` (V4.5.2 @V 형) 진입 판정.
            if (line.Length > 0
                && line[0] == '\t'
                && (line.IndexOf("\t:") >= 0 || line.IndexOf("\tAT ") >= 0))
            {
                // Only trailing whitespace is removed, because every regex anchors on the leading
                // tab.
                declBuilder.Append(line.TrimEnd());
                declMode = 1;
                return FSharpValueOption<string>.ValueNone;
            }

            // Any other line without a semicolon is ignored.
            return FSharpValueOption<string>.ValueNone;
        }

        for (int i = 0; i < lines.Length; i++)
        {
            var stepped = stepLine(lines[i], ref declMode, declBuilder, ref droppedContinuationCount);

            // Tag 0 is ValueNone: the line was buffered or ignored.
            if (stepped.Tag == 0)
            {
                continue;
            }

            var logicalLine = stepped.Item;

            var parsedOpt = tryParseLogicalLine(logicalLine);
            // An F# None option is null at runtime, so a reference test detects a failed parse.
            if ((object?)parsedOpt == null)
            {
                continue;
            }

            var parsed = parsedOpt;
            var name = parsed.Value.Item1;
            var addr = parsed.Value.Item2;
            // A repeated name keeps the first declaration and skips later ones.
            if (!seenNames.Add(name))
            {
                continue;
            }

            var split = splitDeviceApi(name);
            var deviceName = split.Item1;
            var deviceApi = split.Item2;
            // The I/O kind comes from the address, not the name.
            tags[count] = new(deviceName, deviceApi, inferIo(addr), addr, name, null);
            count++;
        }

        // Residual continuation at EOF
        if (declMode > 0)
        {
            // A declaration still open when the text ends counts as one dropped declaration.
            droppedContinuationCount++;
        }

        var outTags = new NormalizedTag[count];
        Array.Copy(tags, outTags, count);

        return new(outTags, droppedContinuationCount);
    }

    /// <summary>
    /// Test wrapper that discards the dropped-declaration count.
    /// </summary>
    public static NormalizedTag[] extractTagsFromTextTest(string text)
    {
        return extractTagsFromText(text).Item1;
    }

    /// <summary>
    /// Parses Global.VB stream from src.st1; falls back to Global_Variables.VB when absent.
    /// </summary>
    internal static FSharpResult<NormalizedTag[], string> ExtractFromSt1File(
        string st1Path, List<string> warnings, Unit unitVar)
    {
        // The size is checked before the file is read; a missing file throws here, outside the try
        // block.
        var sz = new FileInfo(st1Path).Length;
        if (sz > MaxSt1Bytes)
        {
            return FSharpResult<NormalizedTag[], string>.NewError(
                $"src.st1 파일이 너무 큽니다 ({sz / 1024 / 1024} MB > 200 MB)");
        }

        // Any exception from reading, container parsing or tag extraction is returned as an Error
        // carrying the path.
        try
        {
            // CP949 is only available after the code-pages provider is registered.
            ensureProvider();
            var data = File.ReadAllBytes(st1Path);
            var g = readOle2Stream(data, "Global.VB");
            var gOpt = g != null ? FSharpOption<byte[]>.Some(g.Value) : null;
            FSharpOption<byte[]>? glbOpt;
            if (gOpt != null)
            {
                glbOpt = gOpt;
            }
            else
            {
                glbOpt = readOle2Stream(data, "Global_Variables.VB");
            }
            if (glbOpt == null)
            {
                return FSharpResult<NormalizedTag[], string>.NewError(
                    "Global.VB / Global_Variables.VB stream 없음: " + st1Path);
            }
            var bytes = glbOpt.Value;

            string text;
            try
            {
                // Decoding failure does not fail extraction: a warning is recorded and the bytes
                // are decoded as UTF-8.
                text = Encoding.GetEncoding(949).GetString(bytes);
            }
            catch (Exception ex)
            {
                warnings.Add($"[FujiSt1TagExtractor] CP949 디코딩 실패, UTF-8 폴백: {ex.Message}");
                text = Encoding.UTF8.GetString(bytes);
            }

            var tagCollection = extractTagsFromText(text);
            // Dropped declarations only add a warning; the tags found are still returned as Ok.
            if (tagCollection.Item2 > 0)
            {
                warnings.Add($"[FujiSt1TagExtractor] 다중 줄 VAR_GLOBAL 미종결/상한 초과 {tagCollection.Item2}건 — 태그 누락 가능 ({Path.GetFileName(st1Path)})");
            }

            return FSharpResult<NormalizedTag[], string>.NewOk(tagCollection.Item1);
        }
        catch (Exception ex)
        {
            return FSharpResult<NormalizedTag[], string>.NewError(
                $"src.st1 추출 예외 [{st1Path}]: {ex.Message}");
        }
    }

    /// <summary>
    /// A missing file becomes an Error result instead of the exception FileInfo.Length would raise.
    /// </summary>
    public static FSharpResult<NormalizedTag[], string> extractFromSt1(string st1Path, List<string> warnings)
    {
        if (!File.Exists(st1Path))
        {
            return FSharpResult<NormalizedTag[], string>.NewError("src.st1 없음: " + st1Path);
        }
        return ExtractFromSt1File(st1Path, warnings, null);
    }

    /// <summary>
    /// Searches every subfolder for files named exactly src.st1 and sorts the paths; F# string
    /// comparison is ordinal, so merge order is fixed and the first file in path order wins for a
    /// repeated symbol.
    /// </summary>
    internal static FSharpResult<NormalizedTag[], string> ExtractFromSt1Files(
        List<string> warnings, string cSxRPath, Unit unitVar)
    {
        var st1Paths = Directory.GetFiles(cSxRPath, "src.st1", SearchOption.AllDirectories);
        ArrayModule.SortInPlace(st1Paths);

        var fileCount = st1Paths.Length;
        // More than 10000 files throws an exception instead of returning an Error.
        if (fileCount > 10000)
        {
            var msg1 = $"src.st1 파일 수 상한 초과: {fileCount} > 10000";
            throw new Exception(msg1);
        }
        if (fileCount == 0)
        {
            return FSharpResult<NormalizedTag[], string>.NewError("C/C_SX/R 하위에 src.st1 없음: " + cSxRPath);
        }

        // Tags are merged across files by originalSymbol, so a symbol declared in several files
        // keeps its first occurrence.
        var seenSymbols = new HashSet<string>(fileCount);
        var allTags = new List<NormalizedTag>(fileCount);
        var errors = new List<string>(4);

        foreach (var st1 in st1Paths)
        {
            var tagsOpt = extractFromSt1(st1, warnings);
            // Tag 1 is the Error case of an F# Result.
            if (tagsOpt.Tag == 1)
            {
                errors.Add(tagsOpt.ErrorValue);
                continue;
            }
            var tagsForOne = tagsOpt.ResultValue;
            foreach (var t in tagsForOne)
            {
                if (seenSymbols.Add(t.originalSymbol))
                {
                    allTags.Add(t);
                }
            }
        }

        // Errors fail the whole call only when no tag was found at all; otherwise each failing
        // file's error is added as a warning.
        if (allTags.Count == 0 && errors.Count > 0)
        {
            // All per-file errors are joined with "; " into one message.
            return FSharpResult<NormalizedTag[], string>.NewError(
                Microsoft.FSharp.Core.StringModule.Concat("; ", errors));
        }
        foreach (var err in errors)
        {
            warnings.Add($"[FujiSt1TagExtractor] {err}");
        }

        return FSharpResult<NormalizedTag[], string>.NewOk(allTags.ToArray());
    }

    /// <summary>
    /// Enumerates C/C_SX/R/*/*/0/0/src.st1 and extracts tags from all mapping files.
    /// </summary>
    public static FSharpResult<NormalizedTag[], string> extractFromExtractedRoot(string extractedPath, List<string> warnings)
    {
        // Tag files are searched only under C/C_SX/R inside the extracted root.
        var cSxRPath = Path.Combine(extractedPath, "C", "C_SX", "R");
        if (!Directory.Exists(cSxRPath))
        {
            return FSharpResult<NormalizedTag[], string>.NewError("C/C_SX/R 없음: " + extractedPath);
        }
        return ExtractFromSt1Files(warnings, cSxRPath, null);
    }

    /// <summary>
    /// Read the named embedded stream directly from src.st1 (OLE2/CFB). Returns
    /// the raw stream bytes or null when not found.
    /// </summary>
    public static FSharpOption<byte[]>? readSt1Stream(string st1Path, string streamName)
    {
        // Returns null for a missing file, an oversized file, a file that is not a usable OLE2
        // container, a missing stream or any exception, so callers get no reason for the failure.
        if (!File.Exists(st1Path))
        {
            return null;
        }
        var sz = new FileInfo(st1Path).Length;
        if (sz > MaxSt1Bytes)
        {
            return null;
        }
        try
        {
            ensureProvider();
            var data = File.ReadAllBytes(st1Path);
            return readOle2Stream(data, streamName);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
