using System;
using System.IO;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

// fMP4 (ISO BMFF) box bodies written by buildFmp4InitSegment / buildFmp4MediaSegment; the box
// header (and, for full boxes, version and flags) comes from boxOf / makeFullBox. One video
// track (ID 1) on the 90 kHz RTP clock.
public static partial class HostRtspRelay
{
    internal const uint VideoTimescale = 90000u;

    [Serializable]
    internal sealed class BoxSequenceWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[][] boxes;

        internal BoxSequenceWriter(params byte[][] boxes)
        {
            this.boxes = boxes;
        }

        public override Unit Invoke(MemoryStream ms)
        {
            foreach (byte[] box in boxes) writeBytes(ms, box);
            return null;
        }
    }

    /// <summary>minf children in the order the format requires: vmhd, dinf, stbl.</summary>
    [Serializable]
    internal sealed class MinfBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] stbl, dinf, vmhd;
        internal MinfBoxWriter(byte[] stbl, byte[] dinf, byte[] vmhd) { this.stbl = stbl; this.dinf = dinf; this.vmhd = vmhd; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, vmhd); writeBytes(ms, dinf); writeBytes(ms, stbl); return null; }
    }

    /// <summary>mdia children: mdhd, hdlr, minf.</summary>
    [Serializable]
    internal sealed class MdiaBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] minf, mdhd, hdlr;
        internal MdiaBoxWriter(byte[] minf, byte[] mdhd, byte[] hdlr) { this.minf = minf; this.mdhd = mdhd; this.hdlr = hdlr; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, mdhd); writeBytes(ms, hdlr); writeBytes(ms, minf); return null; }
    }

    /// <summary>trak children: tkhd, mdia.</summary>
    [Serializable]
    internal sealed class TrackBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] mdia, tkhd;
        internal TrackBoxWriter(byte[] mdia, byte[] tkhd) { this.mdia = mdia; this.tkhd = tkhd; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, tkhd); writeBytes(ms, mdia); return null; }
    }

    [Serializable]
    internal sealed class MvexBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] trex;
        internal MvexBoxWriter(byte[] trex) { this.trex = trex; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, trex); return null; }
    }

    /// <summary>moov children: mvhd, trak, mvex.</summary>
    [Serializable]
    internal sealed class MoovBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] trak, mvhd, mvex;
        internal MoovBoxWriter(byte[] trak, byte[] mvhd, byte[] mvex) { this.trak = trak; this.mvhd = mvhd; this.mvex = mvex; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, mvhd); writeBytes(ms, trak); writeBytes(ms, mvex); return null; }
    }

    /// <summary>traf children: tfhd, tfdt, trun (buildFmp4MediaSegment's data-offset position assumes this order).</summary>
    [Serializable]
    internal sealed class TrafBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] tfhd, tfdt, trun;
        internal TrafBoxWriter(byte[] tfhd, byte[] tfdt, byte[] trun) { this.tfhd = tfhd; this.tfdt = tfdt; this.trun = trun; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, tfhd); writeBytes(ms, tfdt); writeBytes(ms, trun); return null; }
    }

    /// <summary>moof children: mfhd, traf.</summary>
    [Serializable]
    internal sealed class MoofBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public byte[] mfhd, traf;
        internal MoofBoxWriter(byte[] mfhd, byte[] traf) { this.mfhd = mfhd; this.traf = traf; }
        public override Unit Invoke(MemoryStream ms) { writeBytes(ms, mfhd); writeBytes(ms, traf); return null; }
    }

    /// <summary>mdhd v0: times 0, 90 kHz timescale, duration 0 (fragmented), language "und".</summary>
    [Serializable]
    internal sealed class MdhdBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        internal static readonly MdhdBoxWriter MediaHeaderDefault = new MdhdBoxWriter();
        public override Unit Invoke(MemoryStream ms)
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, VideoTimescale);
            writeU32BE(ms, 0u);
            writeU16BE(ms, 0x55C4);
            writeU16BE(ms, 0);
            return null;
        }
    }

    /// <summary>hdlr: a video handler.</summary>
    [Serializable]
    internal sealed class HandlerWriter : FSharpFunc<MemoryStream, Unit>
    {
        internal static readonly HandlerWriter HandlerDefault = new HandlerWriter();
        public override Unit Invoke(MemoryStream ms)
        {
            writeU32BE(ms, 0u);
            writeFourCC(ms, "vide");
            writeZeros(ms, 12);
            writeBytes(ms, AsciiEncoding.GetBytes("VideoHandler\0"));
            return null;
        }
    }

    /// <summary>tkhd v0 (flags enabled|in-movie): track 1, no duration, unity matrix, width and height in 16.16.</summary>
    [Serializable]
    internal sealed class TkhdBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public int width, height;
        internal TkhdBoxWriter(int width, int height) { this.width = width; this.height = height; }
        public override Unit Invoke(MemoryStream ms)
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 1u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            writeZeros(ms, 8);
            writeU16BE(ms, 0);
            writeU16BE(ms, 0);
            writeU16BE(ms, 0);
            writeU16BE(ms, 0);
            writeUnityMatrix(ms);
            writeU32BE(ms, (uint)width << 16);
            writeU32BE(ms, (uint)height << 16);
            return null;
        }
    }

    /// <summary>mvhd v0: 90 kHz timescale, no duration, rate 1.0, volume 1.0, next track 2.</summary>
    [Serializable]
    internal sealed class MovieHeaderWriter : FSharpFunc<MemoryStream, Unit>
    {
        internal static readonly MovieHeaderWriter MovieHeaderDefault = new MovieHeaderWriter();
        public override Unit Invoke(MemoryStream ms)
        {
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, VideoTimescale);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0x00010000u);
            writeU16BE(ms, 0x0100);
            writeZeros(ms, 10);
            writeUnityMatrix(ms);
            writeZeros(ms, 24);
            writeU32BE(ms, 2u);
            return null;
        }
    }

    /// <summary>trex: defaults for track 1 (description 1; duration, size and flags come per sample from trun).</summary>
    [Serializable]
    internal sealed class TimingBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        internal static readonly TimingBoxWriter TimingBoxDefault = new TimingBoxWriter();
        public override Unit Invoke(MemoryStream ms)
        {
            writeU32BE(ms, 1u);
            writeU32BE(ms, 1u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            writeU32BE(ms, 0u);
            return null;
        }
    }

    [Serializable]
    internal sealed class MfhdBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public uint seqNum;
        internal MfhdBoxWriter(uint seqNum) { this.seqNum = seqNum; }
        public override Unit Invoke(MemoryStream ms) { writeU32BE(ms, seqNum); return null; }
    }

    /// <summary>tfhd body: track 1 only (default-base-is-moof is in the flags).</summary>
    [Serializable]
    internal sealed class DefaultFlagsWriter : FSharpFunc<MemoryStream, Unit>
    {
        internal static readonly DefaultFlagsWriter DefaultFlagsDefault = new DefaultFlagsWriter();
        public override Unit Invoke(MemoryStream ms) { writeU32BE(ms, 1u); return null; }
    }

    [Serializable]
    internal sealed class BaseDecodeTimeWriter : FSharpFunc<MemoryStream, Unit>
    {
        public ulong baseDecodeTime;
        internal BaseDecodeTimeWriter(ulong baseDecodeTime) { this.baseDecodeTime = baseDecodeTime; }
        public override Unit Invoke(MemoryStream ms) { writeU64BE(ms, baseDecodeTime); return null; }
    }

    /// <summary>trun with one sample: count, data offset (patched by the caller), duration, size, flags.</summary>
    [Serializable]
    internal sealed class TrunBoxWriter : FSharpFunc<MemoryStream, Unit>
    {
        public uint sampleDuration;
        public byte[] avccSample;
        public uint sampleFlags;
        internal TrunBoxWriter(uint sampleDuration, byte[] avccSample, uint sampleFlags) { this.sampleDuration = sampleDuration; this.avccSample = avccSample; this.sampleFlags = sampleFlags; }
        public override Unit Invoke(MemoryStream ms)
        {
            writeU32BE(ms, 1u);
            writeI32BE(ms, 0);
            writeU32BE(ms, sampleDuration);
            writeU32BE(ms, (uint)avccSample.Length);
            writeU32BE(ms, sampleFlags);
            return null;
        }
    }

    /// <summary>The relay's refusal: HTTP status, error code and message.</summary>
    internal sealed class RelayError : Exception
    {
        internal int status;
        internal string code;

        internal RelayError(int status, string code, string message) : base(message)
        {
            this.status = status;
            this.code = code;
        }
    }

    internal partial class BitReader
    {
        /// <summary>Reads buf from byte <paramref name="startByte"/> on (1 skips the NAL header).</summary>
        internal BitReader(byte[] buf, int startByte)
        {
            this.buf = buf;
            bitPos = startByte * 8;
            totalBits = buf.Length * 8;
        }
    }

    internal sealed partial class StringFuncWrapper
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncWrapper(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }
    }
}
