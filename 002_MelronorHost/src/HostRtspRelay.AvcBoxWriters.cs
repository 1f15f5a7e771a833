/*
 * Builds the byte bodies of the ISO base media file (MP4) boxes that describe one H.264 video
 * track, alongside an Exp-Golomb bit reader, a three-valued IP classification type and curried
 * function wrappers. Each box writer is an FSharpFunc<MemoryStream, Unit> that appends its body to
 * a stream the caller supplies. Nested content arrives as finished byte arrays, so callers build
 * inner boxes first: avcC before avc1, the avc1 entry before stsd, the five tables before stbl,
 * dref before the box that holds it. Writers that carry no data share one static Instance.
 * FullBoxHeaderWriter puts a version byte and 24-bit flags in front of any such body.
 */
namespace Melronor.Host
{
    using System;
    using System.Collections;
    using System.IO;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public static partial class HostRtspRelay
    {
        internal sealed partial class StringFuncWrapper : FSharpFunc<string, string>
        {
            /// <summary>
            /// Forwards the string straight to Inner, so this wrapper behaves exactly like the
            /// function it holds.
            /// </summary>
            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies only the first argument, then wraps the partial function that comes back, so
            /// the second argument also passes through a wrapper.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new StringFuncWrapper(next);
            }
        }

        /// <summary>
        /// Classification of an IP literal for the relay's slot-contract guard.
        /// </summary>
        [Serializable]
        internal sealed class IpClassification : IEquatable<IpClassification>, IStructuralEquatable, IComparable<IpClassification>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Holds 0, 1 or 2 for the three cases; equality, hashing and ordering all use this tag
            /// alone.
            /// </summary>
            internal readonly int _tag;

            /// <summary>
            /// The three cases are shared singletons, so the static properties always return the
            /// same instance for a given case.
            /// </summary>
            internal static readonly IpClassification _unique_PublicUnicast = new IpClassification(0);
            internal static readonly IpClassification _unique_PrivateLan = new IpClassification(1);
            internal static readonly IpClassification _unique_ForbiddenIp = new IpClassification(2);

            internal IpClassification(int tag)
            {
                _tag = tag;
            }

            internal static IpClassification PublicUnicast
            {
                get { return _unique_PublicUnicast; }
            }

            internal bool IsPublicUnicast
            {
                get { return Tag == 0; }
            }

            internal static IpClassification PrivateLan
            {
                get { return _unique_PrivateLan; }
            }

            internal bool IsPrivateLan
            {
                get { return Tag == 1; }
            }

            internal static IpClassification ForbiddenIp
            {
                get { return _unique_ForbiddenIp; }
            }

            internal bool IsForbiddenIp
            {
                get { return Tag == 2; }
            }

            internal int Tag
            {
                get { return _tag; }
            }

            /// <summary>
            /// Any tag other than 0 or 1 prints as ForbiddenIp.
            /// </summary>
            public override string ToString()
            {
                switch (_tag)
                {
                    case 0: return "PublicUnicast";
                    case 1: return "PrivateLan";
                    default: return "ForbiddenIp";
                }
            }

            /// <summary>
            /// Orders by tag, so PublicUnicast &lt; PrivateLan &lt; ForbiddenIp; a null argument
            /// counts as smaller and gives 1.
            /// </summary>
            public int CompareTo(IpClassification obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int left = _tag;
                int right = obj._tag;
                if (left == right)
                {
                    return 0;
                }
                return left - right;
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object of another type; null casts to
            /// null and gives 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((IpClassification)obj);
            }

            /// <summary>
            /// The comparer is ignored; ordering always uses the tag.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((IpClassification)obj);
            }

            /// <summary>
            /// The tag is the hash, so equal cases hash alike whatever comparer is passed.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return _tag;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(IpClassification obj, IEqualityComparer comp)
            {
                return obj != null && _tag == obj._tag;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                IpClassification other = obj as IpClassification;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(IpClassification obj)
            {
                return obj != null && _tag == obj._tag;
            }

            public sealed override bool Equals(object obj)
            {
                IpClassification other = obj as IpClassification;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Bit-level reader for Exp-Golomb variable-length decoding,
        /// MSB-first within each byte.
        /// </summary>
        [Serializable]
        internal partial class BitReader
        {
            /// <summary>
            /// Source bytes; bit n sits in byte n &gt;&gt; 3, most significant bit first.
            /// </summary>
            internal byte[] buf;
            /// <summary>
            /// Index of the next bit to read; it only moves forward.
            /// </summary>
            internal int bitPos;
            /// <summary>
            /// Bit count past which reads yield zeros instead of indexing buf.
            /// </summary>
            internal int totalBits;

            /// <summary>
            /// Once bitPos reaches totalBits, this returns 0 without advancing, so reads past the
            /// end never throw and never move bitPos.
            /// </summary>
            internal int ReadBit()
            {
                if (bitPos >= totalBits)
                {
                    return 0;
                }
                int b = buf[bitPos >> 3];
                // Example: with bitPos 10, the bit comes from byte 1 with shift 7 - 2 = 5, its
                // third-highest bit.
                int shift = 7 - (bitPos & 7);
                int bit = (b >> shift) & 1;
                bitPos = bitPos + 1;
                return bit;
            }

            /// <summary>
            /// Builds an n-bit unsigned value, first bit read as most significant; n of zero or
            /// less returns 0.
            /// </summary>
            internal int ReadBits(int n)
            {
                int acc = 0;
                for (int i = 1; i <= n; i++)
                {
                    acc = (acc << 1) | ReadBit();
                }
                return acc;
            }

            /// <summary>
            /// Counts zero bits up to the first 1, which the loop consumes. Then it reads that many
            /// more bits and adds 2^lz - 1. Example: bits 00111 give lz = 2, then 3 + 0b11 = 6. A
            /// leading 1 gives 0.
            /// </summary>
            internal int ReadUe()
            {
                int lz = 0;
                // bitPos < totalBits stops the count when the data runs out; whatever suffix
                // ReadBits then reads comes back as zeros.
                while (bitPos < totalBits && ReadBit() == 0 && lz < 31)
                {
                    lz = lz + 1;
                }
                if (lz == 0)
                {
                    return 0;
                }
                int v = lz;
                return (1 << v) - 1 + ReadBits(lz);
            }

            /// <summary>
            /// Maps the unsigned code k onto signed values 0, 1, -1, 2, -2 and so on. Example: k =
            /// 3 gives half 2, and odd k keeps it positive, so 2; k = 4 gives -2.
            /// </summary>
            internal int ReadSe()
            {
                int v = ReadUe();
                int half = (v + 1) >> 1;
                if ((v & 1) == 1)
                {
                    return half;
                }
                return -half;
            }
        }

        /// <summary>
        /// Full-box body: 1-byte version, 3-byte flags, then whatever fill writes.
        /// </summary>
        [Serializable]
        internal sealed class FullBoxHeaderWriter : FSharpFunc<MemoryStream, Unit>
        {
            public byte version;
            public uint flags;
            public FSharpFunc<MemoryStream, Unit> fill;

            internal FullBoxHeaderWriter(byte version, uint flags, FSharpFunc<MemoryStream, Unit> fill)
            {
                this.version = version;
                this.flags = flags;
                this.fill = fill;
            }

            /// <summary>
            /// Writes the header, then hands the same stream to fill, so the body follows directly
            /// after the four header bytes.
            /// </summary>
            public override Unit Invoke(MemoryStream ms)
            {
                ms.WriteByte(version);
                // Only the low 24 bits of flags are written, high byte first. Example: flags 1
                // becomes 00 00 01.
                ms.WriteByte((byte)(flags >> 16));
                ms.WriteByte((byte)(flags >> 8));
                ms.WriteByte((byte)flags);
                // Returns whatever fill returns instead of a fixed null.
                return fill.Invoke(ms);
            }
        }

        [Serializable]
        internal sealed class ByteToStringFuncWrapper : FSharpFunc<byte, string>
        {
            public FSharpFunc<byte, string> Inner;

            internal ByteToStringFuncWrapper(FSharpFunc<byte, string> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Passes the byte straight to Inner.
            /// </summary>
            public override string Invoke(byte value)
            {
                return Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class ByteCurriedStringFunc : FSharpFunc<byte, FSharpFunc<byte, string>>
        {
            public FSharpFunc<byte, FSharpFunc<byte, string>> Inner;

            internal ByteCurriedStringFunc(FSharpFunc<byte, FSharpFunc<byte, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Takes the second byte of the chain and wraps the one-byte function that remains.
            /// </summary>
            public override FSharpFunc<byte, string> Invoke(byte value)
            {
                FSharpFunc<byte, string> next = Inner.Invoke(value);
                return new ByteToStringFuncWrapper(next);
            }
        }

        /// <summary>
        /// Curried over three bytes. Each partial application is wrapped in turn: this class, then
        /// ByteCurriedStringFunc, then ByteToStringFuncWrapper, which yields the string.
        /// </summary>
        [Serializable]
        internal sealed class AvcCodecFormatter : FSharpFunc<byte, FSharpFunc<byte, FSharpFunc<byte, string>>>
        {
            public FSharpFunc<byte, FSharpFunc<byte, FSharpFunc<byte, string>>> Inner;

            internal AvcCodecFormatter(FSharpFunc<byte, FSharpFunc<byte, FSharpFunc<byte, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<byte, FSharpFunc<byte, string>> Invoke(byte value)
            {
                FSharpFunc<byte, FSharpFunc<byte, string>> next = Inner.Invoke(value);
                return new ByteCurriedStringFunc(next);
            }
        }

        /// <summary>ftyp body: major brand, minor version and compatible brands.</summary>
        [Serializable]
        internal sealed class FtypBoxContent : FSharpFunc<MemoryStream, Unit>
        {
            internal FtypBoxContent()
            {
            }

            public override Unit Invoke(MemoryStream ms)
            {
                // The major brand comes first and is repeated at the head of the compatible-brand
                // list.
                writeFourCC(ms, "isom");
                // 0x200 is minor version 512.
                writeU32BE(ms, 0x200u);                  // compat minor version
                FSharpList<string> brands = FSharpList<string>.Cons("isom", FSharpList<string>.Cons("iso5", FSharpList<string>.Cons("iso6", FSharpList<string>.Cons("avc1", FSharpList<string>.Cons("mp41", FSharpList<string>.Empty)))));
                // Brands are written in list order, four characters each, so the body is 8 + 5 × 4
                // = 28 bytes.
                foreach (string brand in brands)
                {
                    writeFourCC(ms, brand);
                }
                // null is how F# unit is returned from C#.
                return null;
            }

            /// <summary>
            /// The body depends on no state, so one instance is shared.
            /// </summary>
            internal static readonly FtypBoxContent Instance = new FtypBoxContent();
        }

        /// <summary>
        /// ISO/IEC 14496-15 AVCDecoderConfigurationRecord body.
        /// </summary>
        [Serializable]
        internal sealed class AvcCBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            /// <summary>
            /// Raw SPS and PPS bytes, copied in as they are behind their lengths.
            /// </summary>
            public byte[] sps;
            public byte[] pps;
            public byte profileIdc;
            public byte profileCompat;
            public byte levelIdc;

            internal AvcCBoxWriter(byte[] sps, byte[] pps, byte profileIdc, byte profileCompat, byte levelIdc)
            {
                this.sps = sps;
                this.pps = pps;
                this.profileIdc = profileIdc;
                this.profileCompat = profileCompat;
                this.levelIdc = levelIdc;
            }

            public override Unit Invoke(MemoryStream ms)
            {
                ms.WriteByte(1);                // configurationVersion
                ms.WriteByte(profileIdc);       // AVCProfileIndication
                ms.WriteByte(profileCompat);    // profile_compatibility
                ms.WriteByte(levelIdc);         // AVCLevelIndication
                ms.WriteByte(0xFF);             // reserved(6)=111111, lengthSizeMinusOne(2)=11 -> 4-byte length
                ms.WriteByte(0xE1);             // reserved(3)=111, numOfSequenceParameterSets=1
                // The lengths are cast to 16 bits. A parameter set longer than 65535 bytes would
                // have its length truncated while all its bytes are still written.
                writeU16BE(ms, (ushort)sps.Length);
                ms.Write(sps, 0, sps.Length);
                ms.WriteByte(0x01);             // numOfPictureParameterSets=1
                writeU16BE(ms, (ushort)pps.Length);
                ms.Write(pps, 0, pps.Length);
                // High-profile trailing fields; emitted only for the listed profiles.
                int profile = profileIdc;
                // Profiles whose configuration record carries the extra chroma and bit-depth
                // fields.
                FSharpList<int> highProfiles = FSharpList<int>.Cons(100, FSharpList<int>.Cons(110, FSharpList<int>.Cons(122, FSharpList<int>.Cons(244, FSharpList<int>.Cons(44, FSharpList<int>.Cons(83, FSharpList<int>.Cons(86, FSharpList<int>.Cons(118, FSharpList<int>.Cons(128, FSharpList<int>.Cons(138, FSharpList<int>.Empty))))))))));
                // On a match, four extra bytes follow the PPS: 4:2:0 chroma, 8-bit luma and
                // chroma, and no SPS extensions. Any other profile ends right after the PPS.
                if (ContainsValue<int>(profile, profile, highProfiles))
                {
                    ms.WriteByte(0xFD);         // reserved(6) + chroma_format_idc(2) -> 420
                    ms.WriteByte(0xF8);         // reserved(5) + bit_depth_luma_minus8
                    ms.WriteByte(0xF8);         // reserved(5) + bit_depth_chroma_minus8
                    ms.WriteByte(0);            // numOfSequenceParameterSetExt
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// avc1 visual sample entry body: reserved bytes, data reference index,
        /// width/height, 72 dpi rvelteria, frame count, compressor name, depth,
        /// then the avcC box.
        /// </summary>
        [Serializable]
        internal sealed class Avc1BoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            /// <summary>
            /// Written as 16-bit values, so only the low 16 bits of width and height reach the box.
            /// </summary>
            public int width;
            public int height;
            /// <summary>
            /// A finished avcC box, appended unchanged as the entry's last child.
            /// </summary>
            public byte[] avcC;

            internal Avc1BoxWriter(int width, int height, byte[] avcC)
            {
                this.width = width;
                this.height = height;
                this.avcC = avcC;
            }

            public override Unit Invoke(MemoryStream ms)
            {
                // Six reserved zero bytes start every sample entry.
                for (int i = 1; i <= 6; i++)
                {
                    ms.WriteByte(0);
                }
                // Index 1 points at the first data reference entry, the single url box that
                // DrefBoxWriter writes.
                writeU16BE(ms, 1);              // data_reference_index
                // Sixteen zero bytes of pre-defined and reserved fields come before the
                // dimensions.
                for (int i = 1; i <= 16; i++)
                {
                    ms.WriteByte(0);
                }
                writeU16BE(ms, (ushort)width);
                writeU16BE(ms, (ushort)height);
                // 0x00480000 is 72.0 in 16.16 fixed point.
                writeU32BE(ms, 0x00480000u);    // horizrvelteria 72 dpi
                writeU32BE(ms, 0x00480000u);    // vertrvelteria 72 dpi
                for (int i = 1; i <= 4; i++)
                {
                    ms.WriteByte(0);
                }
                writeU16BE(ms, 1);              // frame_count
                // A zero-filled 32-byte compressor name: the length byte is 0, so the name is
                // empty.
                for (int i = 1; i <= 32; i++)
                {
                    ms.WriteByte(0);            // compressorname
                }
                // 24 is the usual depth for colour images with no alpha.
                writeU16BE(ms, 24);             // depth
                writeU16BE(ms, 0xFFFF);         // pre_defined = -1
                ms.Write(avcC, 0, avcC.Length);
                return null;
            }
        }

        /// <summary>stsd body: entry count 1 followed by the avc1 entry.</summary>
        [Serializable]
        internal sealed class NalUnitWriter : FSharpFunc<MemoryStream, Unit>
        {
            /// <summary>
            /// A finished avc1 sample entry box, written after the entry count.
            /// </summary>
            public byte[] Data2;

            internal NalUnitWriter(byte[] data2)
            {
                Data2 = data2;
            }

            public override Unit Invoke(MemoryStream ms)
            {
                // The count of 1 must match the single entry that follows.
                writeU32BE(ms, 1u);
                ms.Write(Data2, 0, Data2.Length);
                return null;
            }
        }

        [Serializable]
        internal sealed class SttsBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal SttsBoxWriter()
            {
            }

            /// <summary>
            /// A zero entry count leaves the table empty, so this box lists no samples.
            /// </summary>
            public override Unit Invoke(MemoryStream ms)
            {
                writeU32BE(ms, 0u);
                return null;
            }

            internal static readonly SttsBoxWriter Instance = new SttsBoxWriter();
        }

        [Serializable]
        internal sealed class StscBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal StscBoxWriter()
            {
            }

            public override Unit Invoke(MemoryStream ms)
            {
                writeU32BE(ms, 0u);
                return null;
            }

            internal static readonly StscBoxWriter Instance = new StscBoxWriter();
        }

        [Serializable]
        internal sealed class StszBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal StszBoxWriter()
            {
            }

            /// <summary>
            /// Sample size 0 and sample count 0: no uniform size and no per-sample entries.
            /// </summary>
            public override Unit Invoke(MemoryStream ms)
            {
                writeU32BE(ms, 0u);
                writeU32BE(ms, 0u);
                return null;
            }

            internal static readonly StszBoxWriter Instance = new StszBoxWriter();
        }

        [Serializable]
        internal sealed class StcoBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal StcoBoxWriter()
            {
            }

            /// <summary>
            /// A zero chunk count, so no chunk offsets are listed.
            /// </summary>
            public override Unit Invoke(MemoryStream ms)
            {
                writeU32BE(ms, 0u);
                return null;
            }

            internal static readonly StcoBoxWriter Instance = new StcoBoxWriter();
        }

        /// <summary>stbl body: stsd, stts, stsc, stsz and stco in order.</summary>
        [Serializable]
        internal sealed class SampleTableWriter : FSharpFunc<MemoryStream, Unit>
        {
            /// <summary>
            /// Finished child boxes, copied in this fixed order with no bytes added between them.
            /// </summary>
            public byte[] stsd;
            public byte[] stts;
            public byte[] stsc;
            public byte[] stsz;
            public byte[] stco;

            internal SampleTableWriter(byte[] stsd, byte[] stts, byte[] stsc, byte[] stsz, byte[] stco)
            {
                this.stsd = stsd;
                this.stts = stts;
                this.stsc = stsc;
                this.stsz = stsz;
                this.stco = stco;
            }

            public override Unit Invoke(MemoryStream ms)
            {
                // stsd is written first so the sample description comes before the tables.
                ms.Write(stsd, 0, stsd.Length);
                ms.Write(stts, 0, stts.Length);
                ms.Write(stsc, 0, stsc.Length);
                ms.Write(stsz, 0, stsz.Length);
                ms.Write(stco, 0, stco.Length);
                return null;
            }
        }

        [Serializable]
        internal sealed class NoOpWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal NoOpWriter()
            {
            }

            /// <summary>
            /// Writes nothing, for full boxes whose whole content is their header.
            /// </summary>
            public override Unit Invoke(MemoryStream ms)
            {
                return null;
            }

            internal static readonly NoOpWriter Instance = new NoOpWriter();
        }

        /// <summary>dref body: entry count 1 and one self-contained 'url ' box.</summary>
        [Serializable]
        internal sealed class DrefBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal DrefBoxWriter()
            {
            }

            public override Unit Invoke(MemoryStream ms)
            {
                // The count of 1 matches the single url box written below.
                writeU32BE(ms, 1u);
                // Version 0, flags 1: the flag marks the media as in the same file, so the url box
                // has no location string and an empty body.
                byte[] url = makeFullBox("url ", 0, 1u, NoOpWriter.Instance);
                ms.Write(url, 0, url.Length);
                return null;
            }

            internal static readonly DrefBoxWriter Instance = new DrefBoxWriter();
        }

        [Serializable]
        internal sealed class DataReferenceWriter : FSharpFunc<MemoryStream, Unit>
        {
            public byte[] dref;

            internal DataReferenceWriter(byte[] dref)
            {
                this.dref = dref;
            }

            /// <summary>
            /// Copies the prebuilt dref box unchanged; it is this body's only content.
            /// </summary>
            public override Unit Invoke(MemoryStream ms)
            {
                ms.Write(dref, 0, dref.Length);
                return null;
            }
        }

        /// <summary>vmhd body: graphics mode + op color, all zero.</summary>
        [Serializable]
        internal sealed class VmhdBoxWriter : FSharpFunc<MemoryStream, Unit>
        {
            internal VmhdBoxWriter()
            {
            }

            public override Unit Invoke(MemoryStream ms)
            {
                // Eight zero bytes: a 16-bit graphics mode, then three 16-bit colour values.
                for (int i = 1; i <= 8; i++)
                {
                    ms.WriteByte(0);
                }
                return null;
            }

            internal static readonly VmhdBoxWriter Instance = new VmhdBoxWriter();
        }
    }
}
