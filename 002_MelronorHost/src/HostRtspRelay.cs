/*
 * Helpers for an HTTP-facing relay that turns an H.264 RTSP stream into fragmented MP4 for
 * browsers. The CORS and origin checks, the owner-token check and the IP classifier decide whether
 * a request or target address is accepted. parseSpsDimensions reads picture size from an SPS NAL.
 * buildFmp4InitSegment then emits ftyp plus moov once per stream, and buildFmp4MediaSegment wraps
 * each AVCC sample in moof plus mdat. The big-endian writers and box writers serialize the ISO
 * BMFF boxes, and the MD5/SHA-256 hex helpers and challenge comparison serve RTSP digest
 * authentication.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostRtspRelay
{
    /// <summary>
    /// Strict UTF-8 encoder shared through the serialization layer; used for token bytes and digest
    /// hashing input.
    /// </summary>
    internal static UTF8Encoding Utf8Encoding => global::Serialization.SharedEncoders.Utf8Strict;

    internal static Encoding AsciiEncoding => global::Serialization.SharedEncoders.Ascii;

    /// <summary>
    /// Shared semaphore that gates concurrent relay requests; every holder must release it, or
    /// later requests stay blocked.
    /// </summary>
    internal static SemaphoreSlim relaySlots => global::Serialization.SharedEncoders.RequestGate;

    /// <summary>
    /// Always throws a RelayError carrying the HTTP status and error code. The generic return type
    /// lets it stand where a value of any type is expected; it never returns.
    /// </summary>
    internal static T Fail<T>(int status, string code, string message)
    {
        throw new RelayError(status, code, message);
    }

    internal static bool isSameRequestOrigin(HttpContext ctx, string originRaw)
    {
        string host = ctx.Request.Host.Value;
        // Blank Origin or a missing Host header never counts as same-origin.
        if (string.IsNullOrWhiteSpace(originRaw) || string.IsNullOrWhiteSpace(host))
            return false;
        string expected = $"{ctx.Request.Scheme}://{host}";
        return string.Equals(originRaw.Trim().TrimEnd('/'), expected.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads a comma- or semicolon-separated origin list from the named environment variable and
    /// stops at the first case-insensitive match. Unset or blank variables yield false.
    /// </summary>
    internal static bool MatchesOriginAllowList(string trimmed, string varName)
    {
        string raw = Environment.GetEnvironmentVariable(varName);
        if (string.IsNullOrWhiteSpace(raw))
            return false;
        string[] entries = raw.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        bool found = false;
        for (int i = 0; !found && i < entries.Length; i++)
        {
            string entry = entries[i].Trim().TrimEnd('/');
            // Empty entries and a bare "*" are never treated as matches, so a wildcard in the list
            // cannot open access.
            found = entry != "" && entry != "*" && string.Equals(entry, trimmed, StringComparison.OrdinalIgnoreCase);
        }
        return found;
    }

    /// <summary>
    /// The caller must pass a non-null origin; isAllowedCorsOrigin filters blanks first. The Unit
    /// argument is not read.
    /// </summary>
    internal static bool IsKnownOrigin(string originRaw, Unit unitVar)
    {
        string trimmed = originRaw.Trim().TrimEnd('/');
        // A literal wildcard Origin is rejected before the allow lists are consulted.
        if (trimmed == "*")
            return false;
        // Either environment list grants the origin; otherwise only parsed absolute URIs reach the
        // built-in rules below.
        if (MatchesOriginAllowList(trimmed, "MELRONOR_HILS_ALLOWED_ORIGINS") || MatchesOriginAllowList(trimmed, "MELRONOR_CORS_ORIGINS"))
            return true;
        if (!Uri.TryCreate(trimmed, UriKind.Absolute, out Uri uri))
            return false;
        string host = uri.Host.ToLowerInvariant();
        bool isHttps = string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase);
        bool isHttp = string.Equals(uri.Scheme, "http", StringComparison.OrdinalIgnoreCase);
        // The fixed domain and its subdomains are accepted only over https.
        bool isOwnDomain = isHttps && (host == "vallezo.ai" || host.EndsWith(".vallezo.ai", StringComparison.Ordinal));
        // Loopback host names are accepted over http or https on any port.
        bool isLoopback = (isHttp || isHttps) && (host == "localhost" || host == "127.0.0.1" || host == "::1" || host == "[::1]");
        return isOwnDomain || isLoopback;
    }

    internal static bool isAllowedCorsOrigin(string originRaw)
    {
        if (string.IsNullOrWhiteSpace(originRaw))
            return false;
        return IsKnownOrigin(originRaw, null);
    }

    /// <summary>
    /// Returns true when the request may proceed. No Origin header, or a blank one, passes without
    /// CORS headers. More than one Origin header, or an origin that is neither same-origin nor
    /// known, returns false with no headers written.
    /// </summary>
    internal static bool applyCorsAndPnaHeaders(HttpContext ctx)
    {
        var origins = ctx.Request.Headers["Origin"];
        if (origins.Count == 0)
            return true;
        if (origins.Count > 1)
            return false;
        string origin = origins.ToString().Trim();
        if (string.IsNullOrWhiteSpace(origin))
            return true;
        if (isSameRequestOrigin(ctx, origin) || isAllowedCorsOrigin(origin))
        {
            // The exact origin is echoed rather than "*". Vary: Origin keeps shared caches from
            // serving one origin's response to another.
            ctx.Response.Headers["Access-Control-Allow-Origin"] = origin;
            ctx.Response.Headers["Vary"] = "Origin";
            ctx.Response.Headers["Access-Control-Allow-Methods"] = "POST, OPTIONS";
            ctx.Response.Headers["Access-Control-Allow-Headers"] = "Content-Type, Authorization, X-Melronor-Hils-Token";
            ctx.Response.Headers["Access-Control-Expose-Headers"] = "X-Melronor-Video-Codec";
            // Private Network Access preflights ask with this header. The allow response is sent
            // only when the value is "true".
            if (ctx.Request.Headers.ContainsKey("Access-Control-Request-Private-Network")
                && ctx.Request.Headers["Access-Control-Request-Private-Network"].ToString().Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                ctx.Response.Headers["Access-Control-Allow-Private-Network"] = "true";
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks X-Melronor-Hils-Token against the MELRONOR_HILS_OWNER_TOKEN environment variable. If
    /// the variable is unset or blank, every request fails this check.
    /// </summary>
    internal static bool hasValidHilsOwnerToken(HttpContext ctx)
    {
        string expected = Environment.GetEnvironmentVariable("MELRONOR_HILS_OWNER_TOKEN");
        if (string.IsNullOrWhiteSpace(expected))
            return false;
        string supplied = ctx.Request.Headers.ContainsKey("X-Melronor-Hils-Token")
            ? ctx.Request.Headers["X-Melronor-Hils-Token"].ToString().Trim()
            : "";
        if (string.IsNullOrEmpty(supplied))
            return false;
        // Both sides are trimmed and UTF-8 encoded so the byte comparison ignores surrounding
        // whitespace.
        byte[] expectedBytes = Utf8Encoding.GetBytes(expected.Trim());
        byte[] suppliedBytes = Utf8Encoding.GetBytes(supplied);
        if (expectedBytes.Length == suppliedBytes.Length)
            return CryptographicOperations.FixedTimeEquals(expectedBytes, suppliedBytes);
        return false;
    }

    /// <summary>
    /// Handles IPv4 ranges that need the first two octets. 169.254/16 link-local, 100.64/10 shared
    /// address space and 198.18/15 benchmarking are forbidden. 10/8, 172.16/12 and 192.168/16 are
    /// private LAN, and everything else is public. The Unit argument is not read.
    /// </summary>
    internal static IpClassification ClassifyIpv4(int b0, int b1, Unit unitVar)
    {
        if (b0 == 169 && b1 == 254)
            return IpClassification.ForbiddenIp;
        if (b0 == 100 && b1 >= 64 && b1 <= 127)
            return IpClassification.ForbiddenIp;
        if (b0 == 198 && (b1 == 18 || b1 == 19))
            return IpClassification.ForbiddenIp;
        if (b0 == 10 || (b0 == 172 && b1 >= 16 && b1 <= 31) || (b0 == 192 && b1 == 168))
            return IpClassification.PrivateLan;
        return IpClassification.PublicUnicast;
    }

    internal static IpClassification ClassifyIp(IPAddress rawIp, Unit unitVar)
    {
        IPAddress ip = rawIp.IsIPv4MappedToIPv6 ? rawIp.MapToIPv4() : rawIp;
        // Loopback, unspecified and broadcast addresses, plus IPv6 None, are forbidden in either
        // family.
        if (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.Any) || ip.Equals(IPAddress.Broadcast)
            || ip.Equals(IPAddress.IPv6Any) || ip.Equals(IPAddress.IPv6None))
            return IpClassification.ForbiddenIp;
        if (ip.AddressFamily == AddressFamily.InterNetwork)
        {
            byte[] bytes = ip.GetAddressBytes();
            int b0 = bytes[0];
            int b1 = bytes[1];
            // 0/8, 127/8 and 224 and above (multicast and reserved) are forbidden before the finer
            // IPv4 rules run.
            if (b0 == 0 || b0 == 127 || b0 >= 224)
                return IpClassification.ForbiddenIp;
            return ClassifyIpv4(b0, b1, null);
        }
        if (ip.AddressFamily == AddressFamily.InterNetworkV6)
        {
            // IPv6 link-local, multicast and the deprecated site-local prefix are forbidden.
            if (ip.IsIPv6LinkLocal || ip.IsIPv6Multicast || ip.IsIPv6SiteLocal)
                return IpClassification.ForbiddenIp;
            byte[] bytes = ip.GetAddressBytes();
            // Masking the low bit of the first byte tests fc00::/7, the unique-local range, which
            // counts as private LAN; e.g. fd12:: gives 0xFD & 0xFE = 0xFC.
            if ((bytes[0] & 254) == 252)
                return IpClassification.PrivateLan;
            return IpClassification.PublicUnicast;
        }
        // Any other address family is forbidden.
        return IpClassification.ForbiddenIp;
    }

    /// <summary>
    /// A null address is forbidden instead of throwing.
    /// </summary>
    internal static IpClassification classifyIpAddress(IPAddress rawIp)
    {
        if (rawIp is null)
            return IpClassification.ForbiddenIp;
        return ClassifyIp(rawIp, null);
    }

    /// <summary>
    /// Turns an H.264 NAL payload into RBSP by dropping each 0x03 byte that follows two or more
    /// zero bytes. For example, 00 00 03 01 becomes 00 00 01. The zero count resets after a dropped
    /// byte, so 00 00 03 00 00 03 loses both 03 bytes.
    /// </summary>
    internal static byte[] removeEmulationPreventionBytes(byte[] nal)
    {
        var result = new List<byte>(nal.Length);
        int zeroRun = 0;
        for (int i = 0; i < nal.Length; i++)
        {
            byte value = nal[i];
            if (zeroRun >= 2 && value == 3)
            {
                zeroRun = 0;
            }
            else
            {
                result.Add(value);
                zeroRun = value == 0 ? zeroRun + 1 : 0;
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Linear search of an F# list for profileIdc; the second argument is not read.
    /// </summary>
    internal static bool ContainsProfileIdc<T>(int profileIdc, T e, FSharpList<int> xs1)
    {
        for (var node = xs1; !node.IsEmpty; node = node.Tail)
        {
            if (profileIdc == node.Head)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns (width, height) from an SPS NAL, or 1920x1080 when the data is too short, the result
    /// is outside 64..8192 in either dimension, or any read throws.
    /// </summary>
    internal static Tuple<int, int> parseSpsDimensions(byte[] spsNal)
    {
        try
        {
            byte[] rbsp = removeEmulationPreventionBytes(spsNal);
            if (rbsp.Length < 4)
                return new Tuple<int, int>(1920, 1080);
            // Reading starts at byte 1, skipping the one-byte NAL header, so the first field read
            // is profile_idc. The next two 8-bit reads are constraint flags and level_idc, and the
            // ue read is seq_parameter_set_id.
            var reader = new BitReader(rbsp, 1);
            int profileIdc = reader.ReadBits(8);
            reader.ReadBits(8);
            reader.ReadBits(8);
            reader.ReadUe();
            // Non-high profiles carry no chroma_format_idc and imply 4:2:0, which is value 1.
            int chromaFormatIdc = 1;
            var highProfiles = ListModule.OfArray(new[] { 100, 110, 122, 244, 44, 83, 86, 118, 128, 138, 139, 134, 135 });
            // Only these high and extension profiles carry chroma format, bit depths and optional
            // scaling matrices.
            if (ContainsProfileIdc(profileIdc, profileIdc, highProfiles))
            {
                chromaFormatIdc = reader.ReadUe();
                // For 4:4:4 chroma the separate_colour_plane_flag bit follows.
                if (chromaFormatIdc == 3)
                    reader.ReadBit();
                reader.ReadUe();
                reader.ReadUe();
                reader.ReadBit();
                // seq_scaling_matrix_present_flag. Eight lists are present, or twelve for 4:4:4;
                // the first six are 4x4 (16 coefficients) and the rest 8x8 (64).
                if (reader.ReadBit() == 1)
                {
                    int listCount = chromaFormatIdc != 3 ? 8 : 12;
                    for (int i = 0; i < listCount; i++)
                    {
                        if (reader.ReadBit() == 1)
                        {
                            int size = i < 6 ? 16 : 64;
                            int lastScale = 8;
                            int nextScale = 8;
                            for (int j = 0; j < size; j++)
                            {
                                // Deltas are read only while nextScale is nonzero. Once it hits
                                // zero, the rest of the list repeats lastScale and consumes no
                                // bits.
                                if (nextScale != 0)
                                {
                                    int delta = reader.ReadSe();
                                    nextScale = (lastScale + delta + 256) % 256;
                                }
                                lastScale = nextScale == 0 ? lastScale : nextScale;
                            }
                        }
                    }
                }
            }
            // log2_max_frame_num_minus4, followed by the picture order count type that decides
            // which fields come next.
            reader.ReadUe();
            int picOrderCntType = reader.ReadUe();
            if (picOrderCntType == 0)
            {
                reader.ReadUe();
            }
            else if (picOrderCntType == 1)
            {
                reader.ReadBit();
                reader.ReadSe();
                reader.ReadSe();
                int cycleLength = reader.ReadUe();
                // The cycle length is capped at 256 reads so a corrupt value cannot drive a huge
                // loop.
                int limit = cycleLength < 256 ? cycleLength : 256;
                for (int i = 1; i <= limit; i++)
                    reader.ReadSe();
            }
            // Skips max_num_ref_frames and gaps_in_frame_num_allowed_flag to reach the size
            // fields.
            reader.ReadUe();
            reader.ReadBit();
            int widthInMbsMinus1 = reader.ReadUe();
            int heightInMapUnitsMinus1 = reader.ReadUe();
            int frameMbsOnly = reader.ReadBit();
            // Without frame_mbs_only, mb_adaptive_frame_field_flag is present. Height map units
            // then count field pairs, hence the (2 - frameMbsOnly) factor below.
            if (frameMbsOnly == 0)
                reader.ReadBit();
            // direct_8x8_inference_flag, then frame_cropping_flag.
            reader.ReadBit();
            int frameCropping = reader.ReadBit();
            int cropLeft = 0;
            int cropRight = 0;
            int cropTop = 0;
            int cropBottom = 0;
            if (frameCropping == 1)
            {
                cropLeft = reader.ReadUe();
                cropRight = reader.ReadUe();
                cropTop = reader.ReadUe();
                cropBottom = reader.ReadUe();
            }
            // Crop offsets are in chroma sample units. For 4:2:0, one unit is 2 luma pixels each
            // way, and vertical units double for field coding.
            int subWidthC = chromaFormatIdc == 1 || chromaFormatIdc == 2 ? 2 : 1;
            int subHeightC = chromaFormatIdc == 1 ? 2 : 1;
            int cropUnitX = chromaFormatIdc == 0 ? 1 : subWidthC;
            int cropUnitY = (chromaFormatIdc == 0 ? 1 : subHeightC) * (2 - frameMbsOnly);
            // Example: widthInMbsMinus1 119 gives 120*16 = 1920. Height map units 67 with
            // frame_mbs_only 1 gives 1088, and crop bottom 4 at unit 2 trims 8, giving 1080.
            int width = (widthInMbsMinus1 + 1) * 16 - (cropLeft + cropRight) * cropUnitX;
            int height = (2 - frameMbsOnly) * (heightInMapUnitsMinus1 + 1) * 16 - (cropTop + cropBottom) * cropUnitY;
            if (width >= 64 && width <= 8192 && height >= 64 && height <= 8192)
                return new Tuple<int, int>(width, height);
            return new Tuple<int, int>(1920, 1080);
        }
        catch (Exception)
        {
            return new Tuple<int, int>(1920, 1080);
        }
    }

    internal static void writeU16BE(MemoryStream ms, ushort v)
    {
        // Writes the high byte first (big-endian), as all ISO BMFF integer fields require.
        ms.WriteByte((byte)(v >> 8));
        ms.WriteByte((byte)v);
    }

    internal static void writeU32BE(MemoryStream ms, uint v)
    {
        ms.WriteByte((byte)(v >> 24));
        ms.WriteByte((byte)(v >> 16));
        ms.WriteByte((byte)(v >> 8));
        ms.WriteByte((byte)v);
    }

    internal static void writeI32BE(MemoryStream ms, int v)
    {
        writeU32BE(ms, (uint)v);
    }

    internal static void writeU64BE(MemoryStream ms, ulong v)
    {
        // High 32 bits are written before low 32 bits.
        writeU32BE(ms, (uint)(v >> 32));
        writeU32BE(ms, (uint)v);
    }

    /// <summary>
    /// Writes exactly four ASCII bytes, so the box type must be at least four characters long.
    /// </summary>
    internal static void writeFourCC(MemoryStream ms, string fourcc)
    {
        ms.Write(AsciiEncoding.GetBytes(fourcc), 0, 4);
    }

    /// <summary>
    /// Wraps fill in a FullBox header of one version byte plus 24-bit flags, then sizes the box
    /// through boxOf.
    /// </summary>
    internal static byte[] makeFullBox(string fourcc, byte version, uint flags, FSharpFunc<MemoryStream, Unit> fill)
    {
        return boxOf(fourcc, new FullBoxHeaderWriter(version, flags, fill));
    }

    internal static void writeBytes(MemoryStream ms, byte[] arr)
    {
        ms.Write(arr, 0, arr.Length);
    }

    internal static void writeZeros(MemoryStream ms, int count)
    {
        for (int i = 1; i <= count; i++)
            ms.WriteByte(0);
    }

    /// <summary>
    /// Identity transformation matrix for mvhd and tkhd: 1.0 entries in 16.16 fixed point, with the
    /// last entry in 2.30 fixed point.
    /// </summary>
    internal static void writeUnityMatrix(MemoryStream ms)
    {
        uint[] matrix = { 65536u, 0u, 0u, 0u, 65536u, 0u, 0u, 0u, 1073741824u };
        for (int i = 0; i < matrix.Length; i++)
            writeU32BE(ms, matrix[i]);
    }

    /// <summary>
    /// Linear membership test over an F# list; the second argument is not read.
    /// </summary>
    internal static bool ContainsValue<T>(int value, T e, FSharpList<int> xs1)
    {
        for (var node = xs1; !node.IsEmpty; node = node.Tail)
        {
            if (value == node.Head)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the one-track init segment and returns it with its RFC 6381 codec string. Inner boxes
    /// are built first because each parent box embeds its children's finished bytes.
    /// </summary>
    public static Tuple<byte[], string> buildFmp4InitSegment(byte[] sps, byte[] pps, int width, int height)
    {
        // SPS bytes 1 to 3 are profile, constraint flags and level. For example, SPS 67 64 00 28
        // yields "avc1.640028". Missing bytes default to 66, 0 and 40.
        byte profile = sps.Length > 1 ? sps[1] : (byte)66;
        byte compat = sps.Length > 2 ? sps[2] : (byte)0;
        byte level = sps.Length > 3 ? sps[3] : (byte)40;
        string codec = $"avc1.{profile:X2}{compat:X2}{level:X2}";
        byte[] ftyp = boxOf("ftyp", FtypBoxContent.Instance);
        byte[] avcC = boxOf("avcC", new AvcCBoxWriter(sps, pps, profile, compat, level));
        byte[] avc1 = boxOf("avc1", new Avc1BoxWriter(width, height, avcC));
        byte[] stsd = makeFullBox("stsd", 0, 0u, new NalUnitWriter(avc1));
        // The stts, stsc, stsz and stco boxes come from fixed writers, as fragmented MP4 keeps
        // per-sample data in each fragment's trun.
        byte[] stts = makeFullBox("stts", 0, 0u, SttsBoxWriter.Instance);
        byte[] stsc = makeFullBox("stsc", 0, 0u, StscBoxWriter.Instance);
        byte[] stsz = makeFullBox("stsz", 0, 0u, StszBoxWriter.Instance);
        byte[] stco = makeFullBox("stco", 0, 0u, StcoBoxWriter.Instance);
        byte[] stbl = boxOf("stbl", new SampleTableWriter(stsd, stts, stsc, stsz, stco));
        byte[] dref = makeFullBox("dref", 0, 0u, DrefBoxWriter.Instance);
        byte[] dinf = boxOf("dinf", new DataReferenceWriter(dref));
        byte[] vmhd = makeFullBox("vmhd", 0, 1u, VmhdBoxWriter.Instance);
        byte[] minf = boxOf("minf", new MinfBoxWriter(stbl, dinf, vmhd));
        byte[] mdhd = makeFullBox("mdhd", 0, 0u, MdhdBoxWriter.MediaHeaderDefault);
        byte[] hdlr = makeFullBox("hdlr", 0, 0u, HandlerWriter.HandlerDefault);
        byte[] mdia = boxOf("mdia", new MdiaBoxWriter(minf, mdhd, hdlr));
        // tkhd flags 3 mark the track as enabled and in the movie.
        byte[] tkhd = makeFullBox("tkhd", 0, 3u, new TkhdBoxWriter(width, height));
        byte[] trak = boxOf("trak", new TrackBoxWriter(mdia, tkhd));
        byte[] mvhd = makeFullBox("mvhd", 0, 0u, MovieHeaderWriter.MovieHeaderDefault);
        // trex inside mvex declares the file as fragmented, so media arrives in moof/mdat pairs
        // after this segment.
        byte[] trex = makeFullBox("trex", 0, 0u, TimingBoxWriter.TimingBoxDefault);
        byte[] mvex = boxOf("mvex", new MvexBoxWriter(trex));
        byte[] moov = boxOf("moov", new MoovBoxWriter(trak, mvhd, mvex));
        byte[] result = new byte[ftyp.Length + moov.Length];
        Buffer.BlockCopy(ftyp, 0, result, 0, ftyp.Length);
        Buffer.BlockCopy(moov, 0, result, ftyp.Length, moov.Length);
        return new Tuple<byte[], string>(result, codec);
    }

    /// <summary>
    /// Builds one fragment holding a single sample: moof, then an mdat header, then the AVCC-framed
    /// sample bytes.
    /// </summary>
    public static byte[] buildFmp4MediaSegment(uint seqNum, ulong baseDecodeTime, uint sampleDuration, bool isKeyFrame, byte[] avccSample)
    {
        // Keyframes are flagged as not depending on other samples. Other frames are flagged as
        // dependent and non-sync, so players seek only to keyframes.
        uint sampleFlags = isKeyFrame ? 33554432u : 16842752u;
        byte[] mfhd = makeFullBox("mfhd", 0, 0u, new MfhdBoxWriter(seqNum));
        // tfhd flag 0x20000 (default-base-is-moof) makes trun's data offset relative to the start
        // of this moof.
        byte[] tfhd = makeFullBox("tfhd", 0, 131072u, DefaultFlagsWriter.DefaultFlagsDefault);
        byte[] tfdt = makeFullBox("tfdt", 1, 0u, new BaseDecodeTimeWriter(baseDecodeTime));
        // trun flags 0x701 declare a data offset plus per-sample duration, size and flags.
        byte[] trun = makeFullBox("trun", 0, 1793u, new TrunBoxWriter(sampleDuration, avccSample, sampleFlags));
        // Byte position of trun's data_offset inside moof: the moof header, mfhd, the traf header,
        // tfhd and tfdt, then trun's 12-byte full-box header and 4-byte sample count. This sum
        // holds only while mfhd precedes traf and tfhd and tfdt precede trun.
        int dataOffsetPos = 8 + mfhd.Length + 8 + tfhd.Length + tfdt.Length + 12 + 4;
        byte[] traf = boxOf("traf", new TrafBoxWriter(tfhd, tfdt, trun));
        byte[] moof = boxOf("moof", new MoofBoxWriter(mfhd, traf));
        // The data offset is written after moof exists because it needs moof's final length; the
        // extra 8 skips the mdat header to land on the first sample byte.
        BinaryPrimitives.WriteInt32BigEndian(moof.AsSpan(dataOffsetPos, 4), moof.Length + 8);
        int mdatSize = 8 + avccSample.Length;
        byte[] result = new byte[moof.Length + mdatSize];
        Buffer.BlockCopy(moof, 0, result, 0, moof.Length);
        BinaryPrimitives.WriteUInt32BigEndian(result.AsSpan(moof.Length, 4), (uint)mdatSize);
        result[moof.Length + 4] = (byte)'m';
        result[moof.Length + 5] = (byte)'d';
        result[moof.Length + 6] = (byte)'a';
        result[moof.Length + 7] = (byte)'t';
        Buffer.BlockCopy(avccSample, 0, result, moof.Length + 8, avccSample.Length);
        return result;
    }

    /// <summary>
    /// Lowercase hex digests of UTF-8 text, the form digest authentication uses for its hash
    /// values.
    /// </summary>
    internal static string md5HexLower(string s)
    {
        var bytes = MD5.HashData(Utf8Encoding.GetBytes(s));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }
    internal static string sha256HexLower(string s)
    {
        var bytes = SHA256.HashData(Utf8Encoding.GetBytes(s));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }
    /// <summary>
    /// Orders challenges by realm, then nonce, then qop, opaque and algorithm, returning the first
    /// nonzero result. Realm and nonce compare ordinally; the other fields use F# generic
    /// comparison.
    /// </summary>
    internal static int CompareChallenges(DigestChallenge @this, DigestChallenge obj, Unit unitVar)
    {
        int r1 = string.CompareOrdinal(@this.RealmValue, obj.RealmValue);
        if (r1 < 0) return r1;
        if (r1 > 0) return r1;
        int r2 = string.CompareOrdinal(@this.NonceValue, obj.NonceValue);
        if (r2 < 0) return r2;
        if (r2 > 0) return r2;
        int r3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.QopValue, obj.QopValue);
        if (r3 < 0) return r3;
        if (r3 > 0) return r3;
        int r4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.OpaqueValue, obj.OpaqueValue);
        if (r4 < 0) return r4;
        if (r4 > 0) return r4;
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.AlgorithmValue, obj.AlgorithmValue);
    }
}
