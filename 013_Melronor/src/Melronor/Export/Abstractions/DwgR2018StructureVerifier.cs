/*
 * Checks that a byte buffer holds a consistent AC1032 DWG container and, if it does, counts the
 * object handle entries in its AcDb:Handles section. A single method works through the file from
 * the top: the XOR-decoded file header at 0x80 and its CRC32, the second header copy, the
 * SectionPageMap page, the SectionMap page, every section page header and finally the assembled
 * handles data. Each stage reads addresses and sizes found by the stage before it, and the page
 * dictionary built from the SectionPageMap feeds both the page checks and the handle assembly.
 * Problems are collected into one error list and returned as an F# Result whose Ok case carries
 * the handle count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melronor.Ir;

namespace Melronor.Export.Abstractions;

/// <summary>
/// Stateless; every call works only on the buffer it is given and on the shared tables in
/// DwgAc1032Internal.
/// </summary>
public static class DwgR2018StructureVerifier
{
    /// <summary>
    /// Names of section descriptors that must appear in the decoded SectionMap; each missing name
    /// adds its own error.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<string> requiredSections =>
        global::AddressParsing.fl.aop;

    /// <summary>
    /// Decodes byte i of the 108-byte region starting at offset 128 (0x80) by XOR with entry i of
    /// magicSequence, so magicSequence must have at least 108 entries for the loop that calls this.
    /// </summary>
    internal static byte DecryptHeaderByte(byte[] bytes, int i) => (byte)(bytes[128 + i] ^ DwgAc1032Internal.magicSequence[i]);

    /// <summary>
    /// Returns Ok with the number of handle entries counted, or Error with every message gathered;
    /// a null or short buffer fails at once, before any other check.
    /// </summary>
    public static Microsoft.FSharp.Core.FSharpResult<int, Microsoft.FSharp.Collections.FSharpList<string>> verifyStructure(byte[] bytes)
    {
        // Errors pile up rather than stopping the walk, so a caller can see several faults from
        // one call; later stages also read Count to decide whether to run at all.
        var errors = new List<string>();
        int handleCount = 0;

        // The 512-byte floor guarantees that the fixed reads below (6 magic bytes, 108 header
        // bytes from 0x80) stay inside the buffer.
        if (bytes == null || bytes.Length < 512)
            return Microsoft.FSharp.Core.FSharpResult<int, Microsoft.FSharp.Collections.FSharpList<string>>.NewError(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "DWG byte buffer is null or shorter than the 512-byte minimum container size." }));

        // The version string is checked but does not stop the walk, so a wrong version still lets
        // the header checks report their own results.
        string magic = System.Text.Encoding.ASCII.GetString(bytes, 0, 6);
        if (!string.Equals(magic, "AC1032", StringComparison.Ordinal))
            errors.Add($"Expected DWG version 'AC1032', found '{magic}'.");

        // Only the decoded copy is parsed; the raw bytes at 0x80 stay encrypted and are used later
        // for the second-copy comparison.
        byte[] decodedFileHeader = new byte[108];
        for (int i = 0; i < decodedFileHeader.Length; i++)
            decodedFileHeader[i] = DecryptHeaderByte(bytes, i);

        string fileHeaderMagic = System.Text.Encoding.ASCII.GetString(decodedFileHeader, 0, 11);
        // Byte 11 must be a NUL terminator after the 11 signature characters; without the
        // signature no header field is trusted and the whole chain below is skipped.
        if (!string.Equals(fileHeaderMagic, "AcFssFcAJMB", StringComparison.Ordinal) || decodedFileHeader[11] != 0)
        {
            errors.Add("Decrypted R2004/R2018 file header at 0x80 is missing 'AcFssFcAJMB\\0' signature.");
        }
        else
        {
            // The CRC32 is stored at decoded offset 104 and is computed over all 108 bytes with
            // that field set to zero, starting from a seed of 0.
            uint storedCrc = BitConverter.ToUInt32(decodedFileHeader, 104);
            var crcedHeader = (byte[])decodedFileHeader.Clone();
            Buffer.BlockCopy(BitConverter.GetBytes(0u), 0, crcedHeader, 104, 4);
            uint calculatedCrc = DwgAc1032Internal.computeCrc32(0u, crcedHeader, 0, 108);
            if (storedCrc != calculatedCrc)
                errors.Add($"R2004/R2018 file header CRC32 mismatch: stored=0x{storedCrc:X8}, calculated=0x{calculatedCrc:X8}.");

            // The second header address must leave room for a full 108-byte copy; for a 1000-byte
            // file the highest accepted address is 892.
            int secondHeaderAddr = (int)BitConverter.ToUInt64(decodedFileHeader, 52);
            if (secondHeaderAddr < 256 || secondHeaderAddr > bytes.Length - 108)
            {
                errors.Add($"SecondHeaderAddr ({secondHeaderAddr}) is outside file bounds ({bytes.Length}).");
            }
            else
            {
                for (int i = 0; i < 108; i++)
                {
                    // Compares the raw encrypted bytes, so the second copy must be stored with the
                    // same XOR encoding as the primary.
                    if (bytes[128 + i] != bytes[secondHeaderAddr + i])
                    {
                        // One message is added per differing byte, but only while the list holds
                        // fewer than 8 errors, which keeps a badly damaged copy from flooding the
                        // result.
                        if (errors.Count < 8)
                            errors.Add("Second file header copy does not match primary 0x80 file header.");
                    }
                }
            }

            int smId = (int)BitConverter.ToUInt32(decodedFileHeader, 80);
            // The stored SectionPageMap value is relative; adding 256 turns it into a file offset,
            // and a 20-byte page header must fit from there.
            int spmAddr = (int)(BitConverter.ToUInt64(decodedFileHeader, 84) + 256);
            int lastPageId = (int)BitConverter.ToUInt32(decodedFileHeader, 92);

            if (spmAddr < 256 || spmAddr > bytes.Length - 20)
            {
                errors.Add($"SectionPageMap seeker ({spmAddr}) is out of bounds.");
            }
            else if (errors.Count == 0)
            {
                int spmMarker = BitConverter.ToInt32(bytes, spmAddr);
                int spmUncomp = BitConverter.ToInt32(bytes, spmAddr + 4);
                int spmComp = BitConverter.ToInt32(bytes, spmAddr + 8);
                // The page header is 20 bytes: marker at 0, decompressed size at 4, compressed
                // size at 8 and checksum at 16.
                uint spmChecksum = BitConverter.ToUInt32(bytes, spmAddr + 16);

                if (spmMarker != 0x41630E3B)
                {
                    errors.Add($"Invalid SectionPageMap marker 0x{spmMarker:X8}.");
                }
                else if (spmComp < 0 || spmUncomp < 0)
                {
                    errors.Add("SectionPageMap payload sizes are negative.");
                }
                else if (spmComp > bytes.Length - spmAddr - 20)
                {
                    errors.Add("SectionPageMap compressed payload exceeds file length.");
                }
                else
                {
                    // The checksum is taken over the header with its own checksum field zeroed,
                    // then continued over the compressed payload; the two Adler32 calls below
                    // chain the running value in that order.
                    var spmHeaderForChecksum = (byte[])bytes.Skip(spmAddr).Take(20).ToArray();
                    Buffer.BlockCopy(BitConverter.GetBytes(0u), 0, spmHeaderForChecksum, 16, 4);
                    var compressedSpmData = bytes.Skip(spmAddr + 20).Take(spmComp).ToArray();

                    uint adler1 = DwgAc1032Internal.computeAdler32(0u, spmHeaderForChecksum, 0, 20);
                    uint calculatedChecksum = DwgAc1032Internal.computeAdler32(adler1, compressedSpmData, 0, compressedSpmData.Length);
                    if (calculatedChecksum != spmChecksum)
                    {
                        errors.Add("SectionPageMap Adler32 checksum mismatch.");
                    }
                    else
                    {
                        // The decompressed map is a run of 8-byte (id, size) records; a trailing
                        // piece shorter than 8 bytes is ignored.
                        var spmData = DwgAc1032Internal.decompressLz77Ac18(compressedSpmData, spmUncomp);
                        var pageMap = new Dictionary<int, Tuple<int, int>>();
                        // Page addresses are not stored; they are rebuilt by summing sizes from
                        // 0x100.
                        int currentAddr = 0x100;
                        for (int offset = 0; offset + 8 <= spmData.Length; offset += 8)
                        {
                            int id = BitConverter.ToInt32(spmData, offset);
                            int size = BitConverter.ToInt32(spmData, offset + 4);
                            // currentAddr % 32 is added back to currentAddr: starting at 256
                            // nothing changes, but after a page of size 100 the address 356 gives
                            // 4 and becomes 360.
                            int pageSize = currentAddr % 32;
                            if (pageSize > 0)
                                currentAddr += pageSize;

                            // Records with id 0 or less still advance the address but are not
                            // entered; a repeated id keeps the later address.
                            if (id > 0)
                                pageMap[id] = Tuple.Create(currentAddr, size);
                            currentAddr += size;
                        }

                        // The SectionMap id from the file header must be a known page; the page
                        // actually read next is the one named by the header field at offset 92.
                        if (!pageMap.ContainsKey(smId))
                            errors.Add("SectionPageMap does not list its own page number.");

                        if (!pageMap.TryGetValue(lastPageId, out var smPageInfo))
                        {
                            errors.Add($"SectionMap page {lastPageId} missing from SectionPageMap.");
                        }
                        else
                        {
                            int smAddr = smPageInfo.Item1;
                            // A 20-byte SectionMap header must fit at the rebuilt address.
                            if (smAddr < 0 || smAddr > bytes.Length - 20)
                            {
                                errors.Add("SectionMap page address out of bounds.");
                            }
                            else
                            {
                                int headerMarker = BitConverter.ToInt32(bytes, smAddr);
                                int uncompSize = BitConverter.ToInt32(bytes, smAddr + 4);
                                int compSize = BitConverter.ToInt32(bytes, smAddr + 8);
                                uint checksum = BitConverter.ToUInt32(bytes, smAddr + 16);

                                if (headerMarker != 0x4163003B)
                                {
                                    errors.Add($"Invalid SectionMap marker 0x{headerMarker:X8}.");
                                }
                                else if (compSize < 0 || uncompSize < 0)
                                {
                                    errors.Add("SectionMap payload sizes are negative.");
                                }
                                else
                                {
                                    // Same checksum scheme as the SectionPageMap: header with
                                    // bytes 16 to 19 zeroed, then the compressed payload, both
                                    // chained from seed 0.
                                    var smHeaderForChecksum = (byte[])bytes.Skip(smAddr).Take(20).ToArray();
                                    Buffer.BlockCopy(BitConverter.GetBytes(0u), 0, smHeaderForChecksum, 16, 4);
                                    var compressedData = bytes.Skip(smAddr + 20).Take(compSize).ToArray();
                                    uint adlerSm1 = DwgAc1032Internal.computeAdler32(0u, smHeaderForChecksum, 0, 20);
                                    uint calculatedSmChecksum = DwgAc1032Internal.computeAdler32(adlerSm1, compressedData, 0, compressedData.Length);

                                    if (calculatedSmChecksum != checksum)
                                    {
                                        errors.Add("SectionMap Adler32 checksum mismatch.");
                                    }
                                    else
                                    {
                                        var decompData = DwgAc1032Internal.decompressLz77Ac18(compressedData, uncompSize);
                                        // The first four bytes give the descriptor count, and
                                        // descriptors begin at offset 20; a buffer under four
                                        // bytes yields no descriptors.
                                        int numDescriptions = decompData.Length >= 4 ? BitConverter.ToInt32(decompData, 0) : 0;

                                        var sectionDescriptors = new Dictionary<string, Tuple<ulong, int, int, Microsoft.FSharp.Collections.FSharpList<Tuple<int, int, ulong>>>>(StringComparer.Ordinal);
                                        int doff = 20;
                                        // Each descriptor is 96 bytes (size at 0, page count at 8,
                                        // maximum decompressed page size at 12, the value at 20
                                        // kept as Item3, NUL-terminated name of up to 64 bytes at
                                        // 32) followed by one 16-byte entry per page; a truncated
                                        // table ends the loop early.
                                        for (int i = 0; i < numDescriptions; i++)
                                        {
                                            if (doff + 96 > decompData.Length) break;
                                            ulong sectionSize = BitConverter.ToUInt64(decompData, doff);
                                            int numPages = BitConverter.ToInt32(decompData, doff + 8);
                                            int maxDecompSize = BitConverter.ToInt32(decompData, doff + 12);
                                            int secType = BitConverter.ToInt32(decompData, doff + 20);

                                            int npos = 0;
                                            // Stops at the first NUL or after 64 bytes, so a name
                                            // without a terminator is cut to 64 characters.
                                            while (npos < 64 && decompData[doff + 32 + npos] != 0)
                                                npos++;

                                            string name = System.Text.Encoding.ASCII.GetString(decompData, doff + 32, npos);
                                            doff += 96;

                                            var pages = new List<Tuple<int, int, ulong>>();
                                            for (int p = 0; p < numPages; p++)
                                            {
                                                if (doff + 16 > decompData.Length) break;
                                                int pId = BitConverter.ToInt32(decompData, doff);
                                                int pCompSize = BitConverter.ToInt32(decompData, doff + 4);
                                                ulong decompOffset = BitConverter.ToUInt64(decompData, doff + 8);
                                                pages.Add(Tuple.Create(pId, pCompSize, decompOffset));
                                                doff += 16;
                                            }
                                            // A repeated name replaces the earlier descriptor, so
                                            // only the last one with that name is checked.
                                            sectionDescriptors[name] = Tuple.Create(sectionSize, maxDecompSize, secType, Microsoft.FSharp.Collections.ListModule.OfSeq(pages));
                                        }

                                        foreach (var rs in requiredSections)
                                        {
                                            if (!sectionDescriptors.ContainsKey(rs))
                                                errors.Add($"Missing required AC1032 section descriptor: {rs}");
                                        }

                                        foreach (var kvp in sectionDescriptors)
                                        {
                                            foreach (var page in kvp.Value.Item4)
                                            {
                                                int pId = page.Item1;
                                                int pCompSize = page.Item2;

                                                // Every page named in any descriptor must exist in
                                                // the page map; a missing or out-of-range page is
                                                // reported and the rest of its checks are skipped.
                                                if (!pageMap.TryGetValue(pId, out var pageInfo))
                                                {
                                                    errors.Add($"Section '{kvp.Key}' page {pId} missing from page map.");
                                                    continue;
                                                }

                                                int addr = pageInfo.Item1;
                                                // The page needs its 32-byte header plus pCompSize
                                                // data bytes inside the buffer.
                                                if (addr < 0 || pCompSize < 0 || addr > bytes.Length - 32 - pCompSize)
                                                {
                                                    errors.Add($"Section '{kvp.Key}' page {pId} exceeds file bounds.");
                                                    continue;
                                                }

                                                var pHeader = (byte[])bytes.Skip(addr).Take(32).ToArray();
                                                // The mask is the constant XORed with the page's own
                                                // address, so the same header bytes decode
                                                // differently at different offsets; all eight 4-byte
                                                // words of the header are unmasked with it.
                                                var maskMarkerBytes = BitConverter.GetBytes(0x4164536B ^ addr);
                                                ulong pOff = 0;
                                                while (pOff < 8)
                                                {
                                                    int offsetInHdr = (int)pOff * 4;
                                                    for (int i = 0; i < 4; i++)
                                                        pHeader[offsetInHdr + i] = (byte)(pHeader[offsetInHdr + i] ^ maskMarkerBytes[i]);
                                                    pOff += 1UL;
                                                }

                                                int pMarker = BitConverter.ToInt32(pHeader, 0);
                                                uint pDataChecksum = BitConverter.ToUInt32(pHeader, 28);
                                                uint pHeaderChecksum = BitConverter.ToUInt32(pHeader, 24);

                                                if (pMarker != 0x4163043B)
                                                    errors.Add($"Section '{kvp.Key}' page {pId} invalid page type 0x{pMarker:X8}.");

                                                // The data checksum covers only the compressed bytes
                                                // after the header, starting from seed 0.
                                                uint calculatedDataChecksum = DwgAc1032Internal.computeAdler32(0u, bytes, addr + 32, pCompSize);
                                                if (calculatedDataChecksum != pDataChecksum)
                                                    errors.Add($"Section '{kvp.Key}' page {pId} data Adler32 mismatch.");

                                                // The header checksum is seeded with the stored data
                                                // checksum and covers the decoded header with its
                                                // own field (offset 24) zeroed; the data checksum
                                                // field at 28 stays in place.
                                                Buffer.BlockCopy(BitConverter.GetBytes(0u), 0, pHeader, 24, 4);
                                                uint calculatedHeaderChecksum = DwgAc1032Internal.computeAdler32(pDataChecksum, pHeader, 0, 32);
                                                if (calculatedHeaderChecksum != pHeaderChecksum)
                                                    errors.Add($"Section '{kvp.Key}' page {pId} header Adler32 mismatch.");
                                            }
                                        }

                                        if (sectionDescriptors.TryGetValue("AcDb:Handles", out var hDesc))
                                        {
                                            ulong decompSize = hDesc.Item1;
                                            var pages = hDesc.Item4;
                                            int compType = hDesc.Item3;
                                            int maxDecompSize = hDesc.Item2;

                                            // The declared size must be non-negative-bounded, fit
                                            // in an array, and not exceed page count times the
                                            // per-page maximum; for example 3 pages of 0x7400
                                            // allow up to 0x15C00 bytes.
                                            bool sizeWithinPages = maxDecompSize >= 0
                                                && decompSize <= (ulong)Array.MaxLength
                                                && decompSize <= (ulong)pages.Length * (ulong)maxDecompSize;
                                            if (!sizeWithinPages)
                                                errors.Add("AcDb:Handles section size exceeds its page capacity.");
                                            // When the size check fails an error is added, so the
                                            // Count test below skips every page and the empty
                                            // array leaves the chunk loop with nothing to read.
                                            var handleData = sizeWithinPages ? new byte[decompSize] : Array.Empty<byte>();
                                            foreach (var p in pages)
                                            {
                                                ulong decompOffset = p.Item3;
                                                int pCompSize = p.Item2;
                                                int pId = p.Item1;
                                                // Pages are copied only while the list is still
                                                // empty, so a failure anywhere earlier stops handle
                                                // counting.
                                                if (!pageMap.TryGetValue(pId, out var pInfo) || errors.Count != 0) continue;
                                                if (decompOffset >= decompSize) continue;
                                                int addr = pInfo.Item1;
                                                var compData = bytes.Skip(addr + 32).Take(pCompSize).ToArray();
                                                // An Item3 value of 2 means the page is decompressed
                                                // up to the per-page maximum; any other value copies
                                                // the stored bytes as they are.
                                                var decomp = compType == 2 ? DwgAc1032Internal.decompressLz77Ac18(compData, maxDecompSize) : compData;
                                                // The copy is clipped to what remains of the
                                                // section: with size 100 and a page at offset 64
                                                // that decodes to 64 bytes, only 36 are written.
                                                int copyLen = Math.Min(decomp.Length, (int)(decompSize - decompOffset));
                                                if (copyLen > 0)
                                                    Buffer.BlockCopy(decomp, 0, handleData, (int)decompOffset, copyLen);
                                            }

                                            int off = 0;
                                            bool stop = false;
                                            while (off + 2 <= handleData.Length && !stop)
                                            {
                                                // Each chunk starts with a big-endian 2-byte length
                                                // that counts those two bytes but not the 2-byte
                                                // check value after the chunk.
                                                int chunkLen = ((int)handleData[off] << 8) | handleData[off + 1];
                                                if (chunkLen < 2 || off + chunkLen + 2 > handleData.Length)
                                                {
                                                    errors.Add("Invalid AcDb:Handles chunk length.");
                                                    stop = true;
                                                    break;
                                                }

                                                // The check value is read big-endian and compared
                                                // with computeCrc8 over the chunk, seeded with
                                                // 0xC0C1.
                                                ushort storedCrc16 = (ushort)(((ushort)(handleData[off + chunkLen] << 8)) | handleData[off + chunkLen + 1]);
                                                ushort calcCrc16 = DwgAc1032Internal.computeCrc8(0xC0C1, handleData, off, chunkLen);
                                                if (storedCrc16 != calcCrc16)
                                                    errors.Add("AcDb:Handles chunk CRC8 mismatch.");

                                                // A chunk of length 2 carries no entries and ends
                                                // the section.
                                                if (chunkLen == 2)
                                                {
                                                    stop = true;
                                                }
                                                else
                                                {
                                                    int pos = off + 2;
                                                    int end = off + chunkLen;
                                                    // Each entry is two variable-length values whose
                                                    // bytes continue while the high bit is set; one pair
                                                    // counts as one handle, so bytes 0x81 0x01 0x05 form
                                                    // a single entry.
                                                    while (pos < end)
                                                    {
                                                        while (pos < end && (handleData[pos] & 0x80) != 0) pos++;
                                                        pos++;
                                                        while (pos < end && (handleData[pos] & 0x80) != 0) pos++;
                                                        pos++;
                                                        handleCount++;
                                                    }
                                                }
                                                off += chunkLen + 2;
                                            }
                                        }

                                        // A structurally valid file whose handles section yields
                                        // no entries still counts as a failure.
                                        if (errors.Count == 0 && handleCount <= 0)
                                            errors.Add("AcDb:Handles contains zero object handles.");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every collected message is returned together, in the order found.
        if (errors.Count > 0)
            return Microsoft.FSharp.Core.FSharpResult<int, Microsoft.FSharp.Collections.FSharpList<string>>.NewError(Microsoft.FSharp.Collections.ListModule.OfSeq(errors));

        if (handleCount <= 0)
            return Microsoft.FSharp.Core.FSharpResult<int, Microsoft.FSharp.Collections.FSharpList<string>>.NewError(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "AcDb:Handles contains zero verified object handles." }));

        // Ok is reached only when no error was recorded and at least one handle pair was counted.
        return Microsoft.FSharp.Core.FSharpResult<int, Microsoft.FSharp.Collections.FSharpList<string>>.NewOk(handleCount);
    }
}
