/*
 * Builds length-prefixed boxes of the kind used in MP4 files, reads RTSP traffic from a stream,
 * and defines an RTSP response record with structural equality. Each box is built in memory with a
 * zero size, and the real total length is written into its first four bytes once the content is
 * done. The reader first drains whatever is left in the supplied MemoryStream, from its current
 * position, and only then reads the underlying stream. This keeps any bytes that were already
 * buffered in order ahead of new network data.
 */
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
    /// <summary>
    /// The size slot is filled in after the content has been written, so it counts the whole box,
    /// header included. For example, 8 content bytes give 4 size + 4 type + 8 = 16.
    /// </summary>
    internal static byte[] boxOf(string type, FSharpFunc<MemoryStream, Unit> content)
    {
        using var ms = new MemoryStream();
        writeU32BE(ms, 0);
        writeFourCC(ms, type);
        content.Invoke(ms);
        var data = ms.ToArray();
        BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(0, 4), (uint)data.Length);
        return data;
    }

    internal static byte[] fullBoxOf(string type, byte version, uint flags, FSharpFunc<MemoryStream, Unit> content)
    {
        return boxOf(type, FuncConvert.FromAction<MemoryStream>(ms =>
        {
            // The version goes in the top byte and the flags are masked to 24 bits. For example,
            // version 1 with flags 0x1 gives 0x01000001, and any flag bits above bit 23 are
            // dropped.
            writeU32BE(ms, ((uint)version << 24) | (flags & 0x00FFFFFFu));
            content.Invoke(ms);
        }));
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

        /// <summary>
        /// Returns -1 at end of stream. When the buffer is empty, it takes exactly one byte per
        /// call from the stream.
        /// </summary>
        internal async Task<int> readByteAsync(CancellationToken ct)
        {
            var leftover = (int)(buf.Length - buf.Position);
            if (leftover > 0)
                return buf.ReadByte();
            var tmp = new byte[1];
            return await stream.ReadAsync(tmp, 0, 1, ct) > 0
                ? tmp[0]
                : -1;
        }

        /// <summary>
        /// Fills dst[offset..offset+count) from the buffer first and then from the stream, looping
        /// because a read may return fewer bytes than asked for. Returns false if the stream ends
        /// early, leaving dst only partly filled.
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
                    // Reads straight into the destination, so data from the stream never passes
                    // through buf.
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
        /// Splits on LF and drops every CR, mapping each byte to one char. A bare CRLF yields
        /// Some(""). End of stream with nothing read yields null, which F# sees as None, while a
        /// partial last line is returned as is.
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
                    // Only stored chars count toward the limit, so a maxChars of 4 allows four
                    // chars and throws on the fifth.
                    if (sb.Length > maxChars)
                        throw new InvalidOperationException($"RTSP message exceeds {maxChars} chars");
                }
            }
            return FSharpOption<string>.Some(sb.ToString());
        }
    }

    /// <summary>
    /// F#-style record holding a status code, a header multimap of name to values, and a body.
    /// Equality and hashing cover all three fields.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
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
            // Uses F# structured printing (%+A), which lists the field names and values.
            var format = new PrintfFormat<FSharpFunc<RtspResponse, string>, Unit, string, string, RtspResponse>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RtspResponse, string>>(format).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            int bodyHash = BodyText == null ? 0 : BodyText.GetHashCode();
            // Folds in the fields in the order body, headers, status, mixing the previous hash
            // with shifts each time. Keep this order in step with Equals so that equal records
            // hash the same.
            hash = -1640531527 + (bodyHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, HeadersValue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (StatusCodeValue + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(RtspResponse obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return StatusCodeValue == obj.StatusCodeValue
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, HeadersValue, obj.HeadersValue)
                && string.Equals(BodyText, obj.BodyText);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is RtspResponse other && Equals(other, comp);
        }

        /// <summary>
        /// Headers are compared with F#'s equivalence-relation equality here, while the overload
        /// that takes a comparer uses the given comparer. The body is always compared with ordinal
        /// string equality.
        /// </summary>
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
