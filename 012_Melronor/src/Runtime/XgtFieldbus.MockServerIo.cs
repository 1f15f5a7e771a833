/*
 * Serves a mock PLC from in-memory byte arrays kept per device area, and any area not found falls
 * back to "M". A read returns a zero-padded copy, and a write changes the area array in place.
 * After a write to Q or P, any bit listed in contendedQBits is forced back to 0. Reply frames get
 * a 20-byte header in front of the body. A TCP accept loop starts one background thread per
 * client, and a UDP loop sends each datagram to handleRequest and returns any reply to the sender.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Net.Sockets;
using System.Net;

namespace Melronor.Runtime
{
    public static partial class XgtFieldbus
    {
        public partial class MockXgtPlcServer : IDisposable
        {
            /// <summary>
            /// Always returns a fresh array. Bytes that fall past the end of the area stay zero, so
            /// an offset beyond the array gives all zeros rather than an error.
            /// </summary>
            internal byte[] readAddrBytesUnlocked(XgtFieldbus.XgtResolvedAddress addr, FSharpOption<int> byteCountOpt)
            {
                byte[] bytes;
                byte[] tmp0 = null;
                byte[] tmp1;
                if (areas.TryGetValue(addr.deviceArea, out tmp0))
                {
                    tmp1 = tmp0;
                } else
                {
                    tmp1 = areas["M"];
                }
                bytes = tmp1;
                XgtFieldbus.XgtDataSize dt = addr.dataSize;
                // A given byte count overrides the data size, even for a bit address. For example,
                // with a 100-byte area, offset 98 and n = 4, only 2 bytes can be copied, so bytes
                // 2 and 3 of the result stay 0.
                if (byteCountOpt != null)
                {
                    var n = byteCountOpt.Value;
                    var res = ArrayModule.ZeroCreate<byte>(n);
                    var avail = bytes.Length - addr.byteOffset;
                    int tmp2;
                    if (n < avail)
                    {
                        tmp2 = n;
                    } else
                    {
                        tmp2 = avail;
                    }
                    var toCopy = tmp2;
                    int tmp3;
                    if (0 < toCopy)
                    {
                        tmp3 = toCopy;
                    } else
                    {
                        tmp3 = 0;
                    }
                    var safeCopy = tmp3;
                    if (safeCopy > 0)
                    {
                        global::System.Buffer.BlockCopy((Array)bytes, addr.byteOffset, (Array)res, 0, safeCopy);
                    }
                    return res;
                }
                // Tag 0 reads one bit and returns it as a single byte, 1 or 0. The bit index is
                // masked to 0–7, so bitInByte 10 tests bit 2.
                if (dt.Tag == 0)
                {
                    if (addr.byteOffset >= 0 && addr.byteOffset < bytes.Length)
                    {
                        var bVal = bytes[addr.byteOffset];
                        var bitIdx = addr.bitInByte;
                        var isSet = (bVal & (1 << (bitIdx & 7))) != 0;
                        {
                            var cc1 = default(Microsoft.FSharp.Core.CompilerServices.ArrayCollector<byte>);
                            var acc = cc1;
                            if (isSet)
                            {
                                acc.Add((byte)1);
                            } else
                            {
                                acc.Add((byte)0);
                            }
                            return acc.Close();
                        }
                    }
                    else
                    {
                        return new byte[]{
                            (byte)0
                        };
                    }
                }
                {
                    // Every other size uses the clamped copy above, with its width taken from
                    // byteWidthOf.
                    var n = XgtFieldbus.byteWidthOf(dt);
                    var res = ArrayModule.ZeroCreate<byte>(n);
                    var avail = bytes.Length - addr.byteOffset;
                    int tmp4;
                    if (n < avail)
                    {
                        tmp4 = n;
                    } else
                    {
                        tmp4 = avail;
                    }
                    var toCopy = tmp4;
                    int tmp5;
                    if (0 < toCopy)
                    {
                        tmp5 = toCopy;
                    } else
                    {
                        tmp5 = 0;
                    }
                    var safeCopy = tmp5;
                    if (safeCopy > 0)
                    {
                        global::System.Buffer.BlockCopy((Array)bytes, addr.byteOffset, (Array)res, 0, safeCopy);
                    }
                    return res;
                }
            }

            /// <summary>
            /// Changes the shared area array directly, with no copy and no lock of its own.
            /// </summary>
            internal void writeAddrBytesUnlocked(XgtFieldbus.XgtResolvedAddress addr, byte[] payload)
            {
                byte[] bytes;
                byte[] tmp6 = null;
                byte[] tmp7;
                if (areas.TryGetValue(addr.deviceArea, out tmp6))
                {
                    tmp7 = tmp6;
                } else
                {
                    tmp7 = areas["M"];
                }
                bytes = tmp7;
                XgtFieldbus.XgtDataSize dt = addr.dataSize;
                switch (dt.Tag)
                {
                    case 0:
                            // An offset outside the array or an empty payload leaves the area
                            // unchanged. Only the low bit of payload[0] counts, so 0x02 clears the
                            // bit.
                            if (addr.byteOffset >= 0 && addr.byteOffset < bytes.Length && payload.Length > 0)
                            {
                                var bitIdx = addr.bitInByte;
                                var mask = (byte)(1 << (bitIdx & 7));
                                if ((payload[0] & 1) != 0)
                                {
                                    bytes[addr.byteOffset] = (byte)((uint)bytes[addr.byteOffset] | (uint)mask);
                                } else
                                {
                                    bytes[addr.byteOffset] = (byte)((uint)bytes[addr.byteOffset] & (uint)(byte)~mask);
                                }
                                // For Q or P, a contended bit is cleared after being set, so
                                // writing 1 reads back as 0. The check uses the absolute
                                // bitOffset, not the byte and bit pair.
                                var isContended = (string.Equals(addr.deviceArea, "Q") || string.Equals(addr.deviceArea, "P")) ? contendedQBits.Contains(addr.bitOffset) : false;
                                if (isContended)
                                {
                                    bytes[addr.byteOffset] = (byte)((uint)bytes[addr.byteOffset] & (uint)(byte)~mask);
                                }
                            }
                            break;
                    default:
                            {
                                // The copy length is the smallest of the payload length, the data
                                // width and the space left in the array, floored at 0. For
                                // example, a 4-byte payload with width 2 at offset 9 of a 10-byte
                                // array gives min(4, 2) = 2, then 1, so one byte is copied.
                                var desired = payload.Length;
                                var avail = XgtFieldbus.byteWidthOf(dt);
                                int tmp8;
                                if (desired < avail)
                                {
                                    tmp8 = desired;
                                } else
                                {
                                    tmp8 = avail;
                                }
                                var wantToCopy = tmp8;
                                var availInArr = bytes.Length - addr.byteOffset;
                                int tmp9;
                                if (wantToCopy < availInArr)
                                {
                                    tmp9 = wantToCopy;
                                } else
                                {
                                    tmp9 = availInArr;
                                }
                                var toCopy = tmp9;
                                int tmp10;
                                if (0 < toCopy)
                                {
                                    tmp10 = toCopy;
                                } else
                                {
                                    tmp10 = 0;
                                }
                                var safeCopy = tmp10;
                                if (safeCopy > 0)
                                {
                                    global::System.Buffer.BlockCopy((Array)payload, 0, (Array)bytes, addr.byteOffset, safeCopy);
                                }
                                // Checks each bit just copied by its absolute index, byteOffset *
                                // 8 + i. For example, offset 3 with 2 bytes copied checks bits
                                // 24–39 and clears any that are contended.
                                if (string.Equals(addr.deviceArea, "Q") || string.Equals(addr.deviceArea, "P"))
                                {
                                    int _idx0 = 0;
                                    // When nothing was copied the limit is -1, so the loop is
                                    // skipped.
                                    int _lim0 = safeCopy * 8 - 1;
                                    if (_lim0 >= _idx0)
                                    {
                                        while (true)
                                        {
                                            var indexBit = (addr.byteOffset * 8) + _idx0;
                                            if (contendedQBits.Contains(indexBit))
                                            {
                                                var bitPos = indexBit / 8;
                                                var inner = indexBit % 8;
                                                bytes[bitPos] = (byte)((uint)bytes[bitPos] & (uint)(byte)~(1 << (inner & 7)));
                                            }
                                            _idx0 = _idx0 + 1;
                                            if (_idx0 == _lim0 + 1)
                                                break;
                                        }
                                    }
                                }
                            }
                            break;
                }
            }

            /// <summary>
            /// Reply layout: bytes 0–9 are companyIdBytes, 10–11 are 277 little-endian, 12–13 are
            /// fixed, 14–15 echo the invoke id, 16–17 hold the body length, 18 is fenetPos, and 19
            /// is a check byte. The body starts at 20.
            /// </summary>
            internal byte[] buildServerFrame(ushort invokeId, byte[] body)
            {
                var frame = ArrayModule.ZeroCreate<byte>(20 + body.Length);
                // Exactly 10 bytes are copied, so companyIdBytes must hold at least that many.
                global::System.Buffer.BlockCopy((Array)XgtFieldbus.companyIdBytes, 0, (Array)frame, 0, 10);
                global::System.Buffers.Binary.BinaryPrimitives.WriteUInt16LittleEndian((Span<byte>)global::System.MemoryExtensions.AsSpan<byte>(frame, 10, 2), (ushort)277);
                frame[12] = (byte)164;
                frame[13] = (byte)17;
                global::System.Buffers.Binary.BinaryPrimitives.WriteUInt16LittleEndian((Span<byte>)global::System.MemoryExtensions.AsSpan<byte>(frame, 14, 2), invokeId);
                // The cast keeps only the low 16 bits of the body length.
                global::System.Buffers.Binary.BinaryPrimitives.WriteUInt16LittleEndian((Span<byte>)global::System.MemoryExtensions.AsSpan<byte>(frame, 16, 2), (ushort)body.Length);
                frame[18] = fenetPos;
                // Bytes 0–18 are passed to computeBcc with length 19, so they must all be final
                // before this line runs.
                frame[19] = XgtFieldbus.computeBcc(frame, 19);
                global::System.Buffer.BlockCopy((Array)body, 0, (Array)frame, 20, body.Length);
                return frame;
            }
        }

        /// <summary>
        /// Holds the server and runs the accept loop on its own thread. Cancellation is seen only
        /// between accepts, so the loop stops once a blocking accept returns or throws after
        /// cancel.
        /// </summary>
        [Serializable]
        internal sealed class TcpAcceptLoop
        {
            public XgtFieldbus.MockXgtPlcServer @this;

            internal void Invoke()
            {
                while (!this.@this.cts.IsCancellationRequested)
                {
                    try
                    {
                        TcpClient client = this.@this.tcpListener.AcceptTcpClient();
                        // Each client has its own session thread, so a slow session never holds up
                        // accepting the next one.
                        var th = new global::System.Threading.Thread(new global::System.Threading.ThreadStart(new XgtFieldbus.TcpClientSession(this.@this, client).Invoke));
                        // Background threads do not keep the process alive once foreground threads
                        // end.
                        th.IsBackground = true;
                        th.Start();
                    } catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Holds the server and answers datagrams one by one, reusing a single 2048-byte receive
        /// buffer.
        /// </summary>
        [Serializable]
        internal sealed class UdpReceiveLoop
        {
            public XgtFieldbus.MockXgtPlcServer @this;

            internal void Invoke()
            {
                byte[] buffer = ArrayModule.ZeroCreate<byte>(2048);
                while (!this.@this.cts.IsCancellationRequested)
                {
                    try
                    {
                        // ReceiveFrom fills this fresh endpoint with the sender's address, and the
                        // reply goes there.
                        EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                        int n = this.@this.udpSock.ReceiveFrom(buffer, ref remote);
                        // A datagram shorter than 20 bytes, the header size, is dropped with no
                        // reply.
                        if (n >= 20)
                        {
                            // The data is copied out because the shared buffer is overwritten on
                            // the next receive.
                            byte[] slice = ArrayModule.ZeroCreate<byte>(n);
                            global::System.Buffer.BlockCopy((Array)buffer, 0, (Array)slice, 0, n);
                            FSharpOption<byte[]> rep = this.@this.handleRequest(slice);
                            // When handleRequest returns None, nothing is sent back.
                            if (rep != null)
                            {
                                byte[] repData = rep.Value;
                                this.@this.udpSock.SendTo(repData, remote);
                            }
                        }
                    } catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Client contract: labels and counters for the active transport and failover, plus byte
        /// and scalar reads and writes. Each operation returns an FSharpResult whose error case is
        /// a string.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public interface IXgtFieldbusClient : IDisposable
        {
            string ActiveEndpointLabel { get; }
            string ActiveTransportLabel { get; }
            bool TcpToUdpFallbackActivated { get; }
            long FailoverCount { get; }
            long ReadFramesSent { get; }
            long WriteFramesSent { get; }
            long CommErrorCount { get; }
            long LastRttNs { get; }
            FSharpOption<XgtFieldbus.XgtHeaderDiag> LastHeader { get; }
            /// <summary>
            /// Returns the header diagnostics together with the bytes read, starting from the named
            /// byte variable.
            /// </summary>
            FSharpResult<Tuple<XgtFieldbus.XgtHeaderDiag, byte[]>, string> ReadContinuousBytes(string startByteVar, int byteCount);
            FSharpResult<XgtFieldbus.XgtScalarValue[], string> ReadScalars(Tuple<XgtFieldbus.XgtResolvedAddress, bool>[] items);
            FSharpResult<Unit, string> WriteScalars(Tuple<XgtFieldbus.XgtResolvedAddress, XgtFieldbus.XgtScalarValue>[] items);
        }
    }
}
