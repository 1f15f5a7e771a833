/*
 * Encodes and decodes XGT fieldbus frames for EFMTB exchanges. The two request builders map an
 * area letter to a memory-code byte, fill a fixed little-endian payload and pass it to
 * buildXgtFrame with the invoke id. Every response path starts with decodeHeader, which checks the
 * 20-byte header and the declared body length before BuildHeaderDiag turns the header fields into
 * an XgtHeaderDiag. Read responses then pass through ParseReadResponseBody and ParseBlockList,
 * which split the body into length-prefixed blocks, and the continuous variant requires exactly
 * one block. Write responses are checked for body length, command word and error status.
 */
namespace Melronor.Runtime;

using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// XGT fieldbus frame codec: builds EFMTB read/write request frames, decodes the 20-byte binary
/// frame header and parses dedicated read/write responses.
/// </summary>
public static partial class XgtFieldbus
{
    // ------------------------------------------------------------------ EFMTB area → memory-code byte

    internal static FSharpResult<byte, string> efmtbMemCodeOfArea(string area) =>
        area switch
        {
            "P" => FSharpResult<byte, string>.NewOk(0x00),
            "M" => FSharpResult<byte, string>.NewOk(0x01),
            "L" => FSharpResult<byte, string>.NewOk(0x02),
            "K" => FSharpResult<byte, string>.NewOk(0x03),
            "F" => FSharpResult<byte, string>.NewOk(0x04),
            "I" => FSharpResult<byte, string>.NewOk(0x09),
            "Q" => FSharpResult<byte, string>.NewOk(0x0A),
            "D" => FSharpResult<byte, string>.NewOk(0x10),
            "U" => FSharpResult<byte, string>.NewOk(0x11),
            "R" => FSharpResult<byte, string>.NewOk(0x13),
            "W" => FSharpResult<byte, string>.NewOk(0x14),
            _ => FSharpResult<byte, string>.NewError(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "Unsupported EFMTB memory code for area '%s'.")).Invoke(area))
        };

    // ------------------------------------------------------------------ EFMTB request builders

    public static FSharpResult<byte[], string> buildEfmtbReadFrame(
        ushort invokeId, XgtResolvedAddress addr, int byteCount)
    {
        // An area letter outside the lookup table ends the build here with the lookup's error
        // text, before any payload is allocated.
        FSharpResult<byte, string> r1 = efmtbMemCodeOfArea(addr.deviceArea);
        if (!r1.IsOk)
            return FSharpResult<byte[], string>.NewError(r1.ErrorValue);
        // Ten-byte payload: the fixed word 0x1000 at 0-1, the memory code at 2, 0x00 at 3, the
        // byte offset as a little-endian Int32 at 4-7 and the byte count as a little-endian UInt16
        // at 8-9.
        byte[] payload = new byte[10];
        BinaryPrimitives.WriteUInt16LittleEndian(payload.AsSpan(0, 2), 0x1000);
        payload[2] = r1.ResultValue;
        payload[3] = 0x00;
        BinaryPrimitives.WriteInt32LittleEndian(payload.AsSpan(4, 4), addr.byteOffset);
        // The cast keeps only the low 16 bits, so a byteCount of 70000 is sent as 4464 and a
        // negative count wraps as well; callers must stay within 0..65535.
        BinaryPrimitives.WriteUInt16LittleEndian(payload.AsSpan(8, 2), (ushort)byteCount);
        // The finished payload and invokeId go to buildXgtFrame, whose bytes become the Ok value.
        return FSharpResult<byte[], string>.NewOk(buildXgtFrame(invokeId, payload));
    }

    /// <summary>
    /// Builds a single-bit write request; unlike the read builder it addresses by addr.bitOffset
    /// and carries one data byte.
    /// </summary>
    public static FSharpResult<byte[], string> buildEfmtbWriteBitFrame(
        ushort invokeId, XgtResolvedAddress addr, bool value)
    {
        // Same area lookup and early error return as the read builder.
        FSharpResult<byte, string> r1 = efmtbMemCodeOfArea(addr.deviceArea);
        if (!r1.IsOk)
            return FSharpResult<byte[], string>.NewError(r1.ErrorValue);
        // Eleven-byte payload: word 0x1010 at 0-1, memory code at 2, 0x80 at 3, the bit offset as
        // an Int32 at 4-7, a count of 1 at 8-9 and the bit value at 10.
        byte[] payload = new byte[11];
        BinaryPrimitives.WriteUInt16LittleEndian(payload.AsSpan(0, 2), 0x1010);
        payload[2] = r1.ResultValue;
        payload[3] = 0x80;
        BinaryPrimitives.WriteInt32LittleEndian(payload.AsSpan(4, 4), addr.bitOffset);
        BinaryPrimitives.WriteUInt16LittleEndian(payload.AsSpan(8, 2), 1);
        // true is sent as 0x01 and false as 0x00; no other byte value is produced.
        payload[10] = value ? (byte)0x01 : (byte)0x00;
        return FSharpResult<byte[], string>.NewOk(buildXgtFrame(invokeId, payload));
    }

    // ------------------------------------------------------------------ Header decode

    internal static FSharpResult<Tuple<XgtHeaderDiag, int>, string> BuildHeaderDiag(
        ushort plcInfo, byte cpuByte, byte sof, ushort invokeId, int bodyLen, byte fenet,
        Unit unitVar)
    {
        // Known CPU type bytes map to fixed names; any other byte is shown in hex, so 0x7F yields
        // "0x7F".
        string cpuName = cpuByte switch
        {
            0xA0 => "XGK",
            0xA4 => "XGI",
            0xA8 => "XGR",
            0xB0 => "XGB_MK",
            0xB4 => "XGB_IEC",
            _ => PrintfModule.PrintFormatToStringThen<FSharpFunc<byte, string>>(
                new PrintfFormat<FSharpFunc<byte, string>, Unit, string, string, byte>(
                    "0x%02X")).Invoke(cpuByte)
        };
        // The high nibble of the module byte is the shelf and the low nibble the slot: 0x23 gives
        // shelf 2, slot 3 and the name "EFMTB_BASE2_SLOT3".
        int shelf = (int)(fenet >>> 4), slot = (int)(fenet & (byte)0x0F);
        // A zero byte gets the built-in name instead, while shelf and slot are still reported as 0
        // and 0.
        string moduleName = fenet == (byte)0x00
            ? "CPU_BUILT_IN_ETHERNET"
            : FSharpFunc<int, int>.InvokeFast<string>(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                        "EFMTB_BASE%d_SLOT%d")),
                shelf,
                slot);
        // Run counts if bit 0 or bit 4 of plcInfo is set, stop is bit 1, and fault is bit 7 or bit
        // 14.
        bool runBitSet = (plcInfo & 1) != 0 || (plcInfo & 16) != 0;
        bool stopBitSet = (plcInfo & 2) != 0;
        bool faultBitSet = (plcInfo & 128) != 0 || (plcInfo & 16384) != 0;
        // The reported running flag requires run without stop, so plcInfo 0x0003, which has both
        // bits, is stored as not running and stopped; the fault flag is independent of both.
        XgtHeaderDiag diag = new XgtHeaderDiag(
            cpuByte, cpuName, sof, invokeId, plcInfo, runBitSet && !stopBitSet, stopBitSet, faultBitSet, fenet, moduleName, shelf, slot);
        // This step never fails; the body length is passed through unchanged alongside the
        // diagnostics.
        return FSharpResult<Tuple<XgtHeaderDiag, int>, string>.NewOk(
            new Tuple<XgtHeaderDiag, int>(diag, bodyLen));
    }

    /// <summary>
    /// Validates the fixed 20-byte header and returns its diagnostics with the declared body
    /// length; the read and write response parsers begin here.
    /// </summary>
    public static FSharpResult<Tuple<XgtHeaderDiag, int>, string> decodeHeader(byte[] frame)
    {
        // The null and length check comes first, so every fixed offset read below, up to byte 18,
        // is in range.
        if (frame is null || frame.Length < 20)
            return FSharpResult<Tuple<XgtHeaderDiag, int>, string>.NewError(
                "XGT frame shorter than 20-byte header.");
        // The first eight bytes must match the signature exactly under ordinal comparison; bytes
        // 8-9 are not inspected.
        if (!string.Equals(Encoding.ASCII.GetString(frame, 0, 8), "LSIS-XGT"))
            return FSharpResult<Tuple<XgtHeaderDiag, int>, string>.NewError(
                "Invalid XGT company signature (expected 'LSIS-XGT').");

        // Header fields are little-endian: plcInfo at 10-11, CPU byte at 12, source-of-frame at
        // 13, invoke id at 14-15, body length at 16-17 and the module byte at 18; byte 19 is not
        // read.
        ushort plcInfo = BinaryPrimitives.ReadUInt16LittleEndian(
            frame.AsSpan(10, 2));
        byte cpuByte = frame[12];
        byte sof = frame[13];
        ushort invokeId = BinaryPrimitives.ReadUInt16LittleEndian(
            frame.AsSpan(14, 2));
        int bodyLen = BinaryPrimitives.ReadUInt16LittleEndian(
            frame.AsSpan(16, 2));
        byte fenet = frame[18];

        // Checks that the declared body actually arrived: bodyLen 12 needs at least 32 bytes, so a
        // 28-byte frame fails with "header specifies 12 bytes, received 8". Extra bytes beyond the
        // body are accepted.
        if (frame.Length < 20 + bodyLen)
            return FSharpResult<Tuple<XgtHeaderDiag, int>, string>.NewError(
                FSharpFunc<int, int>.InvokeFast<string>(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "Truncated XGT body: header specifies %d bytes, received %d.")),
                    bodyLen,
                    frame.Length - 20));

        // null is the runtime form of the F# unit argument.
        return BuildHeaderDiag(plcInfo, cpuByte, sof, invokeId, bodyLen, fenet, null);
    }

    // ------------------------------------------------------------------ Tail-block extraction

    internal static FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string> ParseBlockList(
        byte[] frame, XgtHeaderDiag hdr, int bodyLen, int blkCount, Unit unitVar)
    {
        // Offset 30 is the first block, right after the block count word at 28-29 that
        // ParseReadResponseBody has already read.
        int p = 30;
        // Reads are bounded by the declared body end, not by frame.Length; decodeHeader has
        // ensured the frame is at least this long, so every range kept within end lies inside the
        // array.
        int end = 20 + bodyLen;
        var blocks = new List<byte[]>(blkCount);
        FSharpOption<string> err = null;
        for (int i = 0; err is null && i < blkCount; i++)
        {
            // Each block begins with a two-byte little-endian length; a length word that would
            // cross the body end stops the loop with an error.
            if (p + 2 > end)
            {
                err = FSharpOption<string>.Some("Truncated block length in XGT 0x0055 response.");
                break;
            }
            int blkLen = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(p, 2));
            p += 2;
            // Example: bodyLen 14 gives end 34. A length of 2 read at 30-31 moves p to 32, and 32
            // + 2 = 34 fits, so bytes 32-33 become the block.
            if (p + blkLen > end)
            {
                err = FSharpOption<string>.Some("Truncated block payload in XGT 0x0055 response.");
                break;
            }
            // Each block is copied into its own array, so the returned blocks do not share storage
            // with frame.
            byte[] payload = new byte[blkLen];
            Buffer.BlockCopy(frame, p, payload, 0, blkLen);
            blocks.Add(payload);
            // Bytes left between the last block and end are ignored, and a blkCount of 0 yields an
            // empty list.
            p += blkLen;
        }
        // The first error wins; on success the header is returned unchanged with the blocks in
        // wire order.
        return err is { } errVal
            ? FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(errVal.Value)
            : FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewOk(
                new Tuple<XgtHeaderDiag, FSharpList<byte[]>>(hdr, SeqModule.ToList(blocks)));
    }

    /// <summary>
    /// Precondition: the caller has checked bodyLen &gt;= 8, so the command word at 20-21 and the
    /// error status at 26-27 lie inside the frame.
    /// </summary>
    internal static FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string> ParseReadResponseBody(
        byte[] frame, int expectedCount, XgtHeaderDiag hdr, int bodyLen,
        Unit unitVar)
    {
        ushort ifType = BinaryPrimitives.ReadUInt16LittleEndian(
            frame.AsSpan(20, 2));
        ushort errCode = BinaryPrimitives.ReadUInt16LittleEndian(
            frame.AsSpan(26, 2));
        // The command check precedes the status check, so a frame with the wrong command reports
        // that even if its status is non-zero.
        if (ifType != 0x0055)
            return FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<ushort, string>>(
                    new PrintfFormat<FSharpFunc<ushort, string>, Unit, string, string, ushort>(
                        "Unexpected XGT response command 0x%04X (expected 0x0055).")).Invoke(ifType));
        if (errCode != 0)
        {
            // The byte at 28 is read only when the body reaches it (bodyLen >= 9); otherwise 0 is
            // reported in the error.
            int blockNo = bodyLen >= 9
                ? (int)frame[28]
                : 0;
            return FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(
                FSharpFunc<ushort, int>.InvokeFast<string>(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<ushort, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<ushort, FSharpFunc<int, string>>, Unit, string, string, Tuple<ushort, int>>(
                            "XGT PLC read error status=0x%04X code=0x%02X.")),
                    errCode,
                    blockNo));
        }
        // With a zero status, the body must also hold the two-byte block count at 28-29.
        if (bodyLen < 10)
            return FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                    new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                        "XGT 0x0055 response body missing block count (%d bytes).")).Invoke(bodyLen));
        int actualCount = BinaryPrimitives.ReadUInt16LittleEndian(
            frame.AsSpan(28, 2));
        // A count that differs from expectedCount fails before any block is walked, so
        // ParseBlockList only ever receives the expected count.
        return actualCount != expectedCount
            ? FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(
                FSharpFunc<int, int>.InvokeFast<string>(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "XGT 0x0055 block count mismatch: expected %d, got %d.")),
                    expectedCount,
                    actualCount))
            : ParseBlockList(frame, hdr, bodyLen, actualCount, null);
    }

    // ------------------------------------------------------------------ Dedicated Read (0x0055) response parser

    public static FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string> parseDedicatedReadIndividualResponse(
        byte[] frame, int expectedCount)
    {
        // A header failure is re-wrapped with the same message in this method's result type.
        switch (decodeHeader(frame))
        {
            case { IsOk: false } err:
                return FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(err.ErrorValue);
            case var decoded:
            {
                XgtHeaderDiag hdr = decoded.ResultValue.Item1;
                int bodyLen = decoded.ResultValue.Item2;
                // Only responses whose header SourceOfFrame2 value equals 0x11 are accepted.
                if (hdr.SourceOfFrame2 != 0x11)
                    return FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<byte, string>>(
                            new PrintfFormat<FSharpFunc<byte, string>, Unit, string, string, byte>(
                                "Unexpected XGT response SourceOfFrame 0x%02X (expected 0x11).")).Invoke(hdr.SourceOfFrame2));
                // Eight body bytes are the minimum ParseReadResponseBody needs to read its command
                // and status words.
                if (bodyLen < 8)
                    return FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string>.NewError(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "XGT 0x0055 response body too short (%d bytes).")).Invoke(bodyLen));
                return ParseReadResponseBody(frame, expectedCount, hdr, bodyLen, null);
            }
        }
    }

    /// <summary>
    /// Continuous reads reuse the individual parser with an expected count of 1 and return the sole
    /// block's bytes.
    /// </summary>
    public static FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> parseDedicatedReadContinuousResponse(
        byte[] frame)
    {
        switch (parseDedicatedReadIndividualResponse(frame, 1))
        {
            case { IsOk: false } err:
                return FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string>.NewError(err.ErrorValue);
            // An F# list node whose tail has a null TailOrNull holds exactly one element; the
            // empty list fails this pattern because its own TailOrNull is null.
            case { ResultValue.Item2: { TailOrNull: { TailOrNull: null } } blocks } ok:
            {
                byte[] payload = blocks.HeadOrDefault;
                XgtHeaderDiag diag = ok.ResultValue.Item1;
                return FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string>.NewOk(
                    new Tuple<XgtHeaderDiag, byte[]>(diag, payload));
            }
            // Any other list shape lands here with a generic error.
            default:
                return FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string>.NewError(
                    "Unexpected block count in continuous read response.");
        }
    }

    // ------------------------------------------------------------------ Dedicated Write (0x0059) response parser

    public static FSharpResult<XgtHeaderDiag, string> parseDedicatedWriteResponse(byte[] frame)
    {
        // A header failure passes through with its message; no source-of-frame check follows,
        // unlike the read parser.
        switch (decodeHeader(frame))
        {
            case { IsOk: false } err:
                return FSharpResult<XgtHeaderDiag, string>.NewError(err.ErrorValue);
            case var decoded:
            {
                XgtHeaderDiag hdr = decoded.ResultValue.Item1;
                int bodyLen = decoded.ResultValue.Item2;
                // This check comes before the word reads below, which need bytes up to offset 27.
                if (bodyLen < 8)
                    return FSharpResult<XgtHeaderDiag, string>.NewError(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "XGT 0x0059 response body too short (%d bytes).")).Invoke(bodyLen));
                // Same layout as the read response: command word at 20-21 and error status at
                // 26-27.
                ushort ifType = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(20, 2));
                ushort errCode = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(26, 2));
                // Two command words are accepted, 0x0059 and 0x1011; any other value fails even
                // when the status is zero.
                if (ifType != 0x0059 && ifType != 0x1011)
                    return FSharpResult<XgtHeaderDiag, string>.NewError(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<ushort, string>>(
                            new PrintfFormat<FSharpFunc<ushort, string>, Unit, string, string, ushort>(
                                "Unexpected XGT write response command 0x%04X.")).Invoke(ifType));
                // As with reads, the byte at 28 is included only when bodyLen >= 9, and 0 is used
                // otherwise.
                if (errCode != 0)
                    return FSharpResult<XgtHeaderDiag, string>.NewError(
                        FSharpFunc<ushort, int>.InvokeFast<string>(
                            PrintfModule.PrintFormatToStringThen<FSharpFunc<ushort, FSharpFunc<int, string>>>(
                                new PrintfFormat<FSharpFunc<ushort, FSharpFunc<int, string>>, Unit, string, string, Tuple<ushort, int>>(
                                    "XGT PLC write error status=0x%04X code=0x%02X.")),
                            errCode,
                            bodyLen >= 9
                                ? (int)frame[28]
                                : 0));
                // On success only the header diagnostics are returned; the rest of the body is not
                // examined.
                return FSharpResult<XgtHeaderDiag, string>.NewOk(hdr);
            }
        }
    }
}
