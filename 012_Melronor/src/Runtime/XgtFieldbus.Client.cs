using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class XgtFieldbus
  {
    // ------------------------------------------------------------------ Dedicated protocol requests
    // Body layout: command (2), data type (2), reserved (2), block count (2), then the blocks.

    static void putU16(List<byte> b, int v) { b.Add((byte)(v & 0xFF)); b.Add((byte)((v >> 8) & 0xFF)); }

    static void putName(List<byte> b, string name)
    {
      byte[] n = Encoding.ASCII.GetBytes(name);
      putU16(b, n.Length);
      b.AddRange(n);
    }

    /// <summary>Read (0x0054) of byteCount bytes from one byte variable, data type 0x0014.</summary>
    internal static byte[] buildDedicatedReadContinuousBytesFrame(ushort invokeId, string startByteVar, int byteCount)
    {
      var b = new List<byte>();
      putU16(b, 0x0054); putU16(b, 0x0014); putU16(b, 0); putU16(b, 1);
      putName(b, startByteVar);
      putU16(b, byteCount);
      return buildXgtFrame(invokeId, b.ToArray());
    }

    /// <summary>Read (0x0054) of one value per named variable, all of the same data size.</summary>
    internal static byte[] buildDedicatedReadIndividualFrame(ushort invokeId, XgtDataSize dataSize, FSharpList<string> varNames)
    {
      var b = new List<byte>();
      putU16(b, 0x0054); putU16(b, dataTypeCode(dataSize)); putU16(b, 0); putU16(b, varNames.Length);
      foreach (string n in varNames) putName(b, n);
      return buildXgtFrame(invokeId, b.ToArray());
    }

    /// <summary>Write (0x0058): every variable name first, then every value, in the same order.</summary>
    internal static byte[] buildDedicatedWriteIndividualFrame(ushort invokeId, XgtDataSize dataSize, FSharpList<Tuple<string, byte[]>> encoded)
    {
      var b = new List<byte>();
      putU16(b, 0x0058); putU16(b, dataTypeCode(dataSize)); putU16(b, 0); putU16(b, encoded.Length);
      foreach (Tuple<string, byte[]> e in encoded) putName(b, e.Item1);
      foreach (Tuple<string, byte[]> e in encoded) { putU16(b, e.Item2.Length); b.AddRange(e.Item2); }
      return buildXgtFrame(invokeId, b.ToArray());
    }

    /// <summary>
    /// Drives every bit output ON, lets the PLC scan settle, reads it back (a bit the ladder pulls
    /// back to OFF is contended), then drives it OFF again and checks the restore.
    /// </summary>
    internal static FSharpResult<FSharpList<XgtSlotContentionItem>, string> ProbeOutputCoilContention(IXgtFieldbusClient client, int settleDelayMs, FSharpList<XgtResolvedAddress> addrs, FSharpResult<XgtScalarValue[], string> initialRead, Unit unitVar)
    {
      XgtScalarValue[] initial = initialRead.ResultValue;
      var items = new List<XgtSlotContentionItem>();
      int i = 0;
      foreach (XgtResolvedAddress a in addrs)
      {
        bool init = initial[i++] is XgtScalarValue.XgtBoolVal b0 && b0.Item;
        bool ReadBit(out string err)
        {
          FSharpResult<XgtScalarValue[], string> r = client.ReadScalars(new[] { Tuple.Create(a, false) });
          err = r.IsError ? r.ErrorValue : null;
          return !r.IsError && r.ResultValue[0] is XgtScalarValue.XgtBoolVal b && b.Item;
        }
        FSharpResult<Unit, string> w = client.WriteScalars(new[] { Tuple.Create(a, XgtScalarValue.NewXgtBoolVal(true)) });
        if (w.IsError) return FSharpResult<FSharpList<XgtSlotContentionItem>, string>.NewError(w.ErrorValue);
        if (settleDelayMs > 0) Thread.Sleep(settleDelayMs);
        bool latched = ReadBit(out string e1);
        if (e1 != null) return FSharpResult<FSharpList<XgtSlotContentionItem>, string>.NewError(e1);
        w = client.WriteScalars(new[] { Tuple.Create(a, XgtScalarValue.NewXgtBoolVal(false)) });
        if (w.IsError) return FSharpResult<FSharpList<XgtSlotContentionItem>, string>.NewError(w.ErrorValue);
        if (settleDelayMs > 0) Thread.Sleep(settleDelayMs);
        bool stillOn = ReadBit(out string e2);
        if (e2 != null) return FSharpResult<FSharpList<XgtSlotContentionItem>, string>.NewError(e2);
        items.Add(new XgtSlotContentionItem(a.RawText, a.DeviceArea, a.BitOffset, init, latched, !latched, !stillOn));
      }
      return FSharpResult<FSharpList<XgtSlotContentionItem>, string>.NewOk(SeqModule.ToList(items));
    }

    public partial class XgtDualClient
    {
      public string ActiveEndpointLabel
      {
        get
        {
          var c = currentConfig();
          return (activeIsSecondary && secondaryOpt != null ? "secondary" : "primary") + ":" + c.Item1.host + ":" + c.Item3;
        }
      }

      public string ActiveTransportLabel => currentConfig().Item2.Tag == 1 ? "UDP" : "TCP";

      public bool TcpToUdpFallbackActivated => tcpFallbackActiveOnPrimary || tcpFallbackActiveOnSecondary;

      public FSharpOption<XgtHeaderDiag> LastHeader => lastHeaderOpt;

      public void Dispose()
      {
        lock (syncRoot) closeCurrentSocket();
      }

      void IDisposable.Dispose() => Dispose();

      /// <summary>
      /// Sends one request frame and returns the reply frame. A socket failure closes the socket,
      /// then (once) switches a TCP endpoint that allows it to its UDP fallback, or fails over to
      /// the other endpoint when a secondary is configured, and retries.
      /// </summary>
      internal FSharpResult<byte[], string> exchange(FSharpFunc<ushort, byte[]> buildFrame, bool isWrite)
      {
        lock (syncRoot)
        {
          string lastErr = null;
          for (int attempt = 0; attempt < 2; attempt++)
          {
            var cfg = currentConfig();
            try
            {
              if (sockOpt == null) sockOpt = FSharpOption<Socket>.Some(connectSocket(cfg.Item1, cfg.Item2, cfg.Item3));
              Socket s = sockOpt.Value;
              byte[] frame = buildFrame.Invoke(NextInvokeCounter(this, null));
              long t0 = Stopwatch.GetTimestamp();
              s.Send(frame);
              RecordFrameSent(this, isWrite, null);
              byte[] reply;
              if (cfg.Item2.Tag == 1)
              {
                if (rxScratch == null || rxScratch.Length < 65536) rxScratch = new byte[65536];
                int n = s.Receive(rxScratch);
                reply = new byte[n];
                Buffer.BlockCopy(rxScratch, 0, reply, 0, n);
              }
              else
              {
                byte[] head = new byte[20];
                readExactTcp(s, head, 0, 20);
                int bodyLen = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(16, 2));
                reply = new byte[20 + bodyLen];
                Buffer.BlockCopy(head, 0, reply, 0, 20);
                readExactTcp(s, reply, 20, bodyLen);
              }
              Interlocked.Exchange(ref lastRttNs, (Stopwatch.GetTimestamp() - t0) * 1000000000L / Stopwatch.Frequency);
              return FSharpResult<byte[], string>.NewOk(reply);
            }
            catch (SocketException ex)
            {
              Interlocked.Increment(ref commErrorCount);
              closeCurrentSocket();
              lastErr = "XGT_COMM_ERROR: " + ex.SocketErrorCode + " (" + cfg.Item1.host + ":" + cfg.Item3 + ")";
              bool onSecondary = activeIsSecondary && secondaryOpt != null;
              if (cfg.Item2.Tag == 0 && cfg.Item1.autoTcpToUdpFallback && !(onSecondary ? tcpFallbackActiveOnSecondary : tcpFallbackActiveOnPrimary))
              {
                if (onSecondary) tcpFallbackActiveOnSecondary = true; else tcpFallbackActiveOnPrimary = true;
              }
              else if (secondaryOpt != null)
              {
                activeIsSecondary = !activeIsSecondary;
                Interlocked.Increment(ref failoverCount);
              }
              else break;
            }
          }
          return FSharpResult<byte[], string>.NewError(lastErr ?? "XGT_COMM_ERROR");
        }
      }

      public FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> ReadContinuousBytes(string startByteVar, int byteCount)
      {
        FSharpResult<byte[], string> r = exchange(new ReadContinuousFrameBuilder(startByteVar, byteCount), false);
        if (r.IsError) return FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string>.NewError(r.ErrorValue);
        FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> p = parseDedicatedReadContinuousResponse(r.ResultValue);
        if (!p.IsError) lastHeaderOpt = FSharpOption<XgtHeaderDiag>.Some(p.ResultValue.Item1);
        return p;
      }

      /// <summary>
      /// One read request per data size; values come back in the order of items, as REAL where
      /// the item asks for it.
      /// </summary>
      public FSharpResult<XgtScalarValue[], string> ReadScalars(Tuple<XgtResolvedAddress, bool>[] items)
      {
        var result = new XgtScalarValue[items.Length];
        FSharpList<Tuple<int, XgtResolvedAddress, bool>> indexed = ListModule.OfArray(ArrayModule.MapIndexed(TupleFlattener.Instance, items));
        foreach (Tuple<XgtDataSize, FSharpList<Tuple<int, XgtResolvedAddress, bool>>> group in ListModule.GroupBy(ResolvedAddressSizeSelector.Instance, indexed))
        {
          FSharpList<string> names = ListModule.Map(FuncConvert.FromFunc<Tuple<int, XgtResolvedAddress, bool>, string>(t => t.Item2.CanonicalFlatVariable), group.Item2);
          FSharpResult<byte[], string> r = exchange(new ReadIndividualFrameBuilder(group.Item1, names), false);
          if (r.IsError) return FSharpResult<XgtScalarValue[], string>.NewError(r.ErrorValue);
          FSharpResult<Tuple<XgtHeaderDiag, FSharpList<byte[]>>, string> p = parseDedicatedReadIndividualResponse(r.ResultValue, names.Length);
          if (p.IsError) return FSharpResult<XgtScalarValue[], string>.NewError(p.ErrorValue);
          lastHeaderOpt = FSharpOption<XgtHeaderDiag>.Some(p.ResultValue.Item1);
          byte[][] blocks = ListModule.ToArray(p.ResultValue.Item2);
          int k = 0;
          foreach (Tuple<int, XgtResolvedAddress, bool> t in group.Item2) result[t.Item1] = decodeScalarBytes(group.Item1, t.Item3, blocks[k++]);
        }
        return FSharpResult<XgtScalarValue[], string>.NewOk(result);
      }

      /// <summary>One write request per data size.</summary>
      public FSharpResult<Unit, string> WriteScalars(Tuple<XgtResolvedAddress, XgtScalarValue>[] items)
      {
        foreach (Tuple<XgtDataSize, FSharpList<Tuple<XgtResolvedAddress, XgtScalarValue>>> group in ListModule.GroupBy(ScalarWriteSizeSelector.Instance, ListModule.OfArray(items)))
        {
          FSharpList<Tuple<string, byte[]>> encoded = ListModule.Map(FuncConvert.FromFunc<Tuple<XgtResolvedAddress, XgtScalarValue>, Tuple<string, byte[]>>(t => Tuple.Create(t.Item1.CanonicalFlatVariable, encodeScalarBytes(group.Item1, t.Item2))), group.Item2);
          FSharpResult<byte[], string> r = exchange(new WriteIndividualFrameBuilder(group.Item1, encoded), true);
          if (r.IsError) return FSharpResult<Unit, string>.NewError(r.ErrorValue);
          FSharpResult<XgtHeaderDiag, string> p = parseDedicatedWriteResponse(r.ResultValue);
          if (p.IsError) return FSharpResult<Unit, string>.NewError(p.ErrorValue);
          lastHeaderOpt = FSharpOption<XgtHeaderDiag>.Some(p.ResultValue);
        }
        return FSharpResult<Unit, string>.NewOk(null);
      }
    }

    public partial class MockXgtPlcServer
    {
      /// <summary>
      /// Answers one dedicated-protocol request: a read (0x0054, per variable or one continuous
      /// byte block) with 0x0055, a write (0x0058) with 0x0059. A malformed frame or an unknown
      /// variable gets an error status; with DropRequests set nothing is answered.
      /// </summary>
      internal FSharpOption<byte[]> handleRequest(byte[] frame)
      {
        if (dropRequests) return null;
        FSharpResult<Tuple<XgtHeaderDiag, int>, string> h = decodeHeader(frame);
        if (h.IsError || h.ResultValue.Item2 < 8) return null;
        ushort inv = h.ResultValue.Item1.InvokeId;
        int end = 20 + h.ResultValue.Item2;
        ushort cmd = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(20, 2));
        ushort dtype = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(22, 2));
        int count = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(26, 2));
        int p = 28;
        var names = new List<string>();
        for (int i = 0; i < count && p + 2 <= end; i++)
        {
          int len = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(p, 2));
          p += 2;
          if (p + len > end) break;
          names.Add(Encoding.ASCII.GetString(frame, p, len));
          p += len;
        }
        byte[] Reply(ushort respCmd, ushort status, List<byte[]> blocks)
        {
          var b = new List<byte>();
          putU16(b, respCmd); putU16(b, dtype); putU16(b, 0); putU16(b, status); putU16(b, blocks?.Count ?? 0);
          if (blocks != null) foreach (byte[] blk in blocks) { putU16(b, blk.Length); b.AddRange(blk); }
          return buildServerFrame(inv, b.ToArray());
        }
        bool write = cmd == 0x0058;
        ushort respCode = (ushort)(write ? 0x0059 : 0x0055);
        if ((cmd != 0x0054 && !write) || names.Count != count) return FSharpOption<byte[]>.Some(Reply(respCode, 0xFFFF, null));
        var addrs = new List<XgtResolvedAddress>();
        foreach (string n in names)
        {
          FSharpResult<XgtResolvedAddress, string> a = tryParseAddress(n);
          if (a.IsError) return FSharpOption<byte[]>.Some(Reply(respCode, 0x0011, null));
          addrs.Add(a.ResultValue);
        }
        lock (memLock)
        {
          if (!write)
          {
            Interlocked.Increment(ref readPackets);
            var blocks = new List<byte[]>();
            if (dtype == 0x0014)
            {
              int byteCount = p + 2 <= end ? BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(p, 2)) : 0;
              blocks.Add(readAddrBytesUnlocked(addrs[0], FSharpOption<int>.Some(byteCount)));
            }
            else foreach (XgtResolvedAddress a in addrs) blocks.Add(readAddrBytesUnlocked(a, null));
            return FSharpOption<byte[]>.Some(Reply(respCode, 0, blocks));
          }
          Interlocked.Increment(ref writePackets);
          foreach (XgtResolvedAddress a in addrs)
          {
            if (p + 2 > end) return FSharpOption<byte[]>.Some(Reply(respCode, 0x0012, null));
            int len = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(p, 2));
            p += 2;
            if (p + len > end) return FSharpOption<byte[]>.Some(Reply(respCode, 0x0012, null));
            byte[] payload = new byte[len];
            Buffer.BlockCopy(frame, p, payload, 0, len);
            p += len;
            writeAddrBytesUnlocked(a, payload);
          }
          return FSharpOption<byte[]>.Some(Reply(respCode, 0, new List<byte[]>()));
        }
      }
    }

    /// <summary>
    /// One TCP client of the mock PLC: whole frames are read (header, then the body length it
    /// announces) and answered until the client goes away or the server stops. With
    /// TcpResetOnConnect the connection is reset at once.
    /// </summary>
    internal sealed class TcpClientSession
    {
      public MockXgtPlcServer @this;
      public TcpClient client;

      internal TcpClientSession(MockXgtPlcServer @this, TcpClient client)
      {
        this.@this = @this;
        this.client = client;
      }

      internal void Invoke()
      {
        try
        {
          if (@this.tcpReset)
          {
            client.Client.LingerState = new System.Net.Sockets.LingerOption(true, 0);
            return;
          }
          NetworkStream ns = client.GetStream();
          byte[] head = new byte[20];
          while (!@this.cts.IsCancellationRequested)
          {
            if (!readExact(ns, head, 0, 20)) return;
            int bodyLen = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(16, 2));
            byte[] frame = new byte[20 + bodyLen];
            Buffer.BlockCopy(head, 0, frame, 0, 20);
            if (!readExact(ns, frame, 20, bodyLen)) return;
            FSharpOption<byte[]> rep = @this.handleRequest(frame);
            if (rep != null) ns.Write(rep.Value, 0, rep.Value.Length);
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          client.Close();
        }
      }

      static bool readExact(NetworkStream ns, byte[] buf, int offset, int count)
      {
        int got = 0;
        while (got < count)
        {
          int n = ns.Read(buf, offset + got, count - got);
          if (n <= 0) return false;
          got += n;
        }
        return true;
      }
    }
  }
}
