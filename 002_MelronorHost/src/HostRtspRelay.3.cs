using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostRtspRelay
{
    // ── H.264 tracks (pure ISOBMFF) ────────────────────────────────────

    internal static byte[] buildH264VideoInit(int width, int height, byte[] sps, byte[] pps)
    {
        var kvcc = writeAvcC(sps, pps);
        var stbl = boxOf("stbl", FuncConvert.FromAction<MemoryStream>(ms => {
            ms.Write(kvcc, 0, kvcc.Length);
            ms.Write(boxOf("stts", FuncConvert.FromAction<MemoryStream>(ms2 => { writeU32BE(ms2, 0u); writeU32BE(ms2, 0u); })), 0, 16);
            ms.Write(boxOf("stsc", FuncConvert.FromAction<MemoryStream>(ms2 => { writeU32BE(ms2, 0u); writeU32BE(ms2, 0u); })), 0, 16);
            ms.Write(boxOf("stsz", FuncConvert.FromAction<MemoryStream>(ms2 => { writeU32BE(ms2, 0u); writeU32BE(ms2, 0u); writeU32BE(ms2, 0u); })), 0, 20);
            // Each sample table is empty but must exist. stts, stsc and stco are 16 bytes (8
            // header, 4 version/flags, 4 entry count) and stsz is 20 (plus a 4-byte sample size),
            // so the fixed lengths passed to Write must change if these bodies change.
            ms.Write(boxOf("stco", FuncConvert.FromAction<MemoryStream>(ms2 => { writeU32BE(ms2, 0u); writeU32BE(ms2, 0u); })), 0, 16);
        }));
        var dinf = boxOf("dinf", FuncConvert.FromAction<MemoryStream>(ms =>
            ms.Write(boxOf("dref", FuncConvert.FromAction<MemoryStream>(ms2 =>
            {
                writeU32BE(ms2, 0u);
                // One data reference entry, the url box below.
                writeU32BE(ms2, 1u);
                ms2.Write(boxOf("url ", FuncConvert.FromAction<MemoryStream>(msb =>
                {
                    writeU32BE(msb, 0u); // version + flags = 0 + self-contained (flag 0x000001)
                    msb.WriteByte(0); msb.WriteByte(0); msb.WriteByte(0); msb.WriteByte(1);
                })));
            })))
        ));
        var vmhd = boxOf("vmhd", FuncConvert.FromAction<MemoryStream>(ms =>
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);     // graphics mode
            writeU16BE(ms, 0);      // opcolor r
        }));
        var minf = boxOf("minf", FuncConvert.FromAction<MemoryStream>(ms => {
            ms.Write(vmhd, 0, vmhd.Length);
            ms.Write(dinf, 0, dinf.Length);
            ms.Write(stbl, 0, stbl.Length);
        }));
        var hdlr = fullBoxOf("hdlr", 0, 0u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            writeU32BE(ms, 0u);
            writeFourCC(ms, "vide");
            for (int i = 0; i < 12; i++) ms.WriteByte(0);
            var name = AsciiEncoding.GetBytes("VideoHandler");
            ms.Write(name, 0, name.Length);
            ms.WriteByte(0);
        }));
        var mdhd = fullBoxOf("mdhd", 0, 0u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            // 90000 ticks per second. The same timescale is used in mvhd, and sample durations and
            // decode times are counted in these ticks.
            writeU32BE(ms, 90000u);
            writeU32BE(ms, 0u);
            writeU16BE(ms, 21956);       // language "und"
            writeU16BE(ms, 0);
        }));
        var mdia = boxOf("mdia", FuncConvert.FromAction<MemoryStream>(ms => {
            ms.Write(mdhd, 0, mdhd.Length);
            ms.Write(hdlr, 0, hdlr.Length);
            ms.Write(minf, 0, minf.Length);
        }));
        // flags 0x000007 (track_enabled | track_in_movie | track_in_preview)
        var tkhd = fullBoxOf("tkhd", 0, 0x00000007u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            // Track id 1 must match trex and tfhd, which also use 1.
            writeU32BE(ms, 1u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            for (int i = 0; i < 8; i++) ms.WriteByte(0);
            writeU16BE(ms, 0);
            writeU16BE(ms, 0);
            writeU16BE(ms, 0);
            writeU16BE(ms, 0);
            writeUnityMatrix(ms);
            // Width and height are 16.16 fixed point. Values above 65535 lose their high bits in
            // the shift.
            writeU32BE(ms, (uint)(width << 16));
            writeU32BE(ms, (uint)(height << 16));
        }));
        var trak = boxOf("trak", FuncConvert.FromAction<MemoryStream>(ms => {
            ms.Write(tkhd, 0, tkhd.Length);
            ms.Write(mdia, 0, mdia.Length);
        }));
        var mvhd = fullBoxOf("mvhd", 0, 0u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 90000u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0x00010000u);  // rate
            writeU16BE(ms, 0x0100);       // volume
            for (int i = 0; i < 10; i++) ms.WriteByte(0);
            writeUnityMatrix(ms);
            for (int i = 0; i < 24; i++) ms.WriteByte(0);
            // Only track 1 exists, so the next free id is 2.
            writeU32BE(ms, 2u);           // next track id
        }));
        var trex = fullBoxOf("trex", 0, 0u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            // Track 1, with sample description index 1 (the single avc entry).
            writeU32BE(ms, 1u);
            writeU32BE(ms, 1u);
            // Default sample duration of 6000 ticks at the 90000 timescale is 1/15 s per sample.
            // 0x01010000 below marks samples as non-sync and as depending on other samples unless
            // a fragment overrides it.
            writeU32BE(ms, 6000u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0x01010000u);
        }));
        var mvex = boxOf("mvex", FuncConvert.FromAction<MemoryStream>(ms => {
            ms.Write(trex, 0, trex.Length);
        }));
        return ftyp().Concat(boxOf("moov", FuncConvert.FromAction<MemoryStream>(ms => {
            ms.Write(mvhd, 0, mvhd.Length);
            ms.Write(trak, 0, trak.Length);
            ms.Write(mvex, 0, mvex.Length);
        }))).ToArray();
    }

    internal static byte[] buildMediaFragment(
        uint seqNum, ulong baseDecodeTime, uint sampleDuration, byte[] avccSample, uint sampleFlags)
    {
        // seqNum is written as given. Each fragment is a moof followed by a single mdat holding
        // the one sample.
        var mfhd = fullBoxOf("mfhd", 0, 0u, FuncConvert.FromAction<MemoryStream>(ms => writeU32BE(ms, seqNum)));
        // flags 0x020000 (default-base-is-moof)
        var tfhd = fullBoxOf("tfhd", 0, 0x020000u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            // Track id 1. The default-base-is-moof flag makes data offsets count from the start of
            // the moof.
            writeU32BE(ms, 1u);
        }));
        // Version 1 makes the decode time a 64-bit field, so baseDecodeTime does not wrap on long
        // streams.
        var tfdt = fullBoxOf("tfdt", 1, 0u, FuncConvert.FromAction<MemoryStream>(ms => writeU64BE(ms, baseDecodeTime)));
        // flags: data-offset | sample-duration | sample-size | sample-flags
        var trun = fullBoxOf("trun", 0, 0x000701u, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            writeU32BE(ms, 1u);
            writeI32BE(ms, 0);
            writeU32BE(ms, sampleDuration);
            writeU32BE(ms, (uint)avccSample.Length);
            writeU32BE(ms, sampleFlags);
        }));
        var traf = boxOf("traf", FuncConvert.FromAction<MemoryStream>(ms =>
        {
            ms.Write(tfhd, 0, tfhd.Length);
            ms.Write(tfdt, 0, tfdt.Length);
            ms.Write(trun, 0, trun.Length);
        }));
        var moof = boxOf("moof", FuncConvert.FromAction<MemoryStream>(ms =>
        {
            ms.Write(mfhd, 0, mfhd.Length);
            ms.Write(traf, 0, traf.Length);
        }));
        var mdat = boxOfSimple("mdat", avccSample);
        return moof.Concat(mdat).ToArray();
    }

    // ── ISO-BMFF helpers ──────────────────────────────────────────────

    static byte[] ftyp()
    {
        var ms = new MemoryStream();
        // Major brand isom with minor version 0, followed by the compatible brands.
        writeFourCC(ms, "isom");
        writeU32BE(ms, 0u);
        writeFourCC(ms, "isom");
        writeFourCC(ms, "iso6");
        writeFourCC(ms, "cmfc");
        return boxOfSimple("ftyp", ms.ToArray());
    }

    internal static byte[] boxOfSimple(string type, byte[] data)
    {
        var ms = new MemoryStream();
        // The 8 extra bytes are the size and type fields of the box header itself.
        writeU32BE(ms, (uint)(data.Length + 8));
        writeFourCC(ms, type);
        ms.Write(data, 0, data.Length);
        return ms.ToArray();
    }

    internal static byte[] boxOf(string type, FSharpFunc<MemoryStream, Unit> content)
    {
        using var ms = new MemoryStream();
        writeU32BE(ms, 0);
        writeFourCC(ms, type);
        content.Invoke(ms);
        var data = ms.ToArray();
        // The size is patched in after the content is written, because nested boxes only know
        // their length once built. It is 32 bits, so a box must stay under 4 GiB.
        BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(0, 4), (uint)data.Length);
        return data;
    }

    internal static byte[] fullBoxOf(string type, byte version, uint flags, FSharpFunc<MemoryStream, Unit> content)
    {
        return boxOf(type, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            // Version takes the top byte. Flags are masked to the low 24 bits so they cannot
            // overwrite the version.
            writeU32BE(ms, ((uint)version << 24) | (flags & 0x00FFFFFFu));
            content.Invoke(ms);
        }));
    }

    // ── Binary writers ────────────────────────────────────────────────

    static void writeU16BE(Stream s, int v)
    {
        s.WriteByte((byte)(v >> 8));
        s.WriteByte((byte)v);
    }

    static void writeU32BE(Stream s, uint v)
    {
        s.WriteByte((byte)(v >> 24));
        s.WriteByte((byte)(v >> 16));
        s.WriteByte((byte)(v >> 8));
        s.WriteByte((byte)v);
    }

    static void writeU64BE(Stream s, ulong v)
    {
        for (int i = 7; i >= 0; i--) s.WriteByte((byte)(v >> (i * 8)));
    }

    static void writeI32BE(Stream s, int v) => writeU32BE(s, (uint)v);

    static void writeFourCC(Stream s, string cc)
    {
        foreach (var c in cc) s.WriteByte((byte)c);
    }

    static void writeUnityMatrix(Stream s)
    {
        // A=1.0, B=0, C=0, D=0, E=1.0, F=0, U=0, V=0, W=1.0 in 16.16 fixed-point
        writeU32BE(s, 0x00010000u);
        writeU32BE(s, 0u);
        writeU32BE(s, 0u);
        writeU32BE(s, 0u);
        writeU32BE(s, 0x00010000u);
        writeU32BE(s, 0u);
        writeU32BE(s, 0u);
        writeU32BE(s, 0u);
        writeU32BE(s, 0x40000000u);
    }

    internal static byte[] writeAvcC(byte[] sps, byte[] pps)
    {
        var ms = new MemoryStream();
        ms.WriteByte(1);
        // Bytes 1 to 3 of the SPS (after the NAL header byte) are profile, compatibility flags and
        // level, so sps must hold at least 4 bytes or this throws.
        ms.WriteByte(sps[1]);
        ms.WriteByte(sps[2]);
        ms.WriteByte(sps[3]);
        ms.WriteByte(0xFF);
        // 0xFF sets lengthSizeMinusOne to 3, so every NAL unit in avccSample passed to
        // buildMediaFragment must carry a 4-byte big-endian length prefix. 0xE1 declares exactly
        // one SPS.
        ms.WriteByte(0xE1);
        // The lengths are written as 16 bits, so an SPS or PPS of 65536 bytes or more would get a
        // length that no longer matches its bytes.
        writeU16BE(ms, sps.Length);
        ms.Write(sps, 0, sps.Length);
        ms.WriteByte(1);
        writeU16BE(ms, pps.Length);
        ms.Write(pps, 0, pps.Length);
        return boxOfSimple("avcC", ms.ToArray());
    }

    // ── RTSP reading ──────────────────────────────────────────────────

    internal sealed class RtspStreamReader
    {
        readonly Stream stream;
        readonly MemoryStream buf;

        internal RtspStreamReader(Stream stream, MemoryStream buf)
        {
            this.stream = stream;
            this.buf = buf;
        }

        internal async Task<int> readByteAsync(CancellationToken ct)
        {
            // Returns the next byte, or -1 once the stream is at end and buf is drained.
            var leftover = (int)(buf.Length - buf.Position);
            if (leftover > 0)
                return buf.ReadByte();
            var tmp = new byte[1];
            return await stream.ReadAsync(tmp, 0, 1, ct) > 0
                ? tmp[0]
                : -1;
        }

        /// <summary>
        /// Returns false if the stream ends before count bytes arrive. dst may then be partly
        /// filled.
        /// </summary>
        internal async Task<bool> readBlockAsync(
            byte[] dst, int offset, int count,
            CancellationToken ct)
        {
            int rem = count, dstOff = offset;
            bool eof = false;
            while (rem > 0)
            {
                if (buf.Position < buf.Length)
                {
                    int fromBuf = (int)Math.Min(rem, buf.Length - buf.Position);
                    buf.ToArray().AsSpan((int)buf.Position, fromBuf).CopyTo(dst.AsSpan(dstOff));
                    buf.Position += fromBuf;
                    dstOff += fromBuf; rem -= fromBuf;
                }
                else
                {
                    int r = await stream.ReadAsync(dst.AsMemory(dstOff, rem), ct);
                    if (r == 0)
                    {
                        eof = true;
                        break;
                    }
                    dstOff += r; rem -= r;
                }
            }
            return !eof;
        }

        /// <summary>
        /// A line ends at LF and every CR is dropped. Returns null (None) at end of stream when no
        /// byte was read, otherwise the partial line. Throws once more than maxChars characters
        /// have been gathered, which caps how much a single line can buffer.
        /// </summary>
        internal async Task<FSharpOption<string>> readLineAsync(
            int maxChars, CancellationToken ct)
        {
            var sb = new StringBuilder();
            bool doneLine = false;
            while (!doneLine)
            {
                int b = await readByteAsync(ct);
                if (b == -1)
                {
                    if (sb.Length == 0) return null;
                    break;
                }
                if (b == '\n') { doneLine = true; }
                else if (b != '\r')
                {
                    sb.Append((char)b);
                    if (sb.Length > maxChars)
                        throw new InvalidOperationException($"RTSP message exceeds {maxChars} chars");
                }
            }
            return FSharpOption<string>.Some(sb.ToString());
        }
    }

    [Serializable]
    internal sealed class RtspResponse : IEquatable<RtspResponse>, IStructuralEquatable
    {
        internal int StatusCodeValue;
        internal Dictionary<string, List<string>> HeadersValue;
        internal string BodyText;

        internal int StatusCode => StatusCodeValue;

        internal Dictionary<string, List<string>> Headers => HeadersValue;

        internal string Body => BodyText;

        internal RtspResponse(int statusCode, Dictionary<string, List<string>> headers, string body)
        {
            StatusCodeValue = statusCode;
            HeadersValue = headers;
            BodyText = body;
        }

        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<RtspResponse, string>, Unit, string, string, RtspResponse>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RtspResponse, string>>(format).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            int bodyHash = BodyText == null ? 0 : BodyText.GetHashCode();
            // Body, headers and status are mixed in turn, so the hash covers the same three fields
            // that Equals compares.
            hash = -1640531527 + (bodyHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, HeadersValue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (StatusCodeValue + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(RtspResponse obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            // Headers are compared structurally through the given comparer, and the body by
            // ordinal string equality.
            return StatusCodeValue == obj.StatusCodeValue
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, HeadersValue, obj.HeadersValue)
                && string.Equals(BodyText, obj.BodyText);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is RtspResponse other && Equals(other, comp);
        }

        public bool Equals(RtspResponse obj)
        {
            if (obj == null) return false;
            return StatusCodeValue == obj.StatusCodeValue
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(HeadersValue, obj.HeadersValue)
                && string.Equals(BodyText, obj.BodyText);
        }

        public override bool Equals(object obj)
        {
            return obj is RtspResponse other && Equals(other);
        }
    }
}
