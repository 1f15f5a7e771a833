/*
 * Connects to one of two configured endpoints and supplies small F# function objects that the rest
 * of the client uses. The client picks the active endpoint config: the secondary if one is set and
 * active, otherwise the primary, switched to UDP on the fallback port when that endpoint's
 * TCP-to-UDP flag is set. It resolves the host to an address, connects with a timeout and reads
 * exact byte counts over TCP. The function objects curry formatters one argument at a time,
 * rebuild request frames from an invoke id, pick data sizes, keep IPv4 addresses and parse a
 * udpPort query parameter. Counters are read with Interlocked.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Runtime {
  public static partial class XgtFieldbus {
  
  internal sealed partial class QueryParameterParser : FSharpFunc<string, FSharpOption<int>> {
    /// <summary>
    /// Returns Some port only when the key is "udpPort" in any letter case and the value parses as
    /// a positive integer in the invariant culture. Every other input returns null, which F# reads
    /// as None. For example, "UDPPORT=2005" gives Some 2005, while "udpPort=0", "udpPort=x" and
    /// "host=1" all give None.
    /// </summary>
    public override FSharpOption<int> Invoke(string kv) {
      // Splitting with a count of 2 keeps any later '=' inside the value, so "udpPort=1=2" yields
      // the value "1=2", and that value then fails to parse.
      string[] parts = kv.Split('=', 2, StringSplitOptions.None);
      if ((parts.Length == 2) && parts[0].Equals("udpPort", StringComparison.OrdinalIgnoreCase)) {
        int port = 0;
        // Only zero and negative numbers are rejected here; the value is not checked against the
        // largest port number.
        if (int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out port) && port > 0) {
          return FSharpOption<int>.Some(port);
        }
        return null;
      }
      return null;
    }
    /// <summary>
    /// The parser holds no state, so this one shared instance serves all callers.
    /// </summary>
    internal static readonly QueryParameterParser Instance = new QueryParameterParser();
  }
  
  [Serializable]
  internal sealed class BoundIntFormatter : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;
    internal BoundIntFormatter(FSharpFunc<int, string> inner) {
      Inner = inner;
    }
    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class CurriedIntFormatter : FSharpFunc<int, FSharpFunc<int, string>> {
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    internal CurriedIntFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(int arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new BoundIntFormatter(next);
    }
  }
  
  [Serializable]
  internal sealed class BoundIntLabeler : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;
    internal BoundIntLabeler(FSharpFunc<int, string> inner) {
      Inner = inner;
    }
    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class CurriedIntLabeler : FSharpFunc<int, FSharpFunc<int, string>> {
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    internal CurriedIntLabeler(FSharpFunc<int, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(int arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new BoundIntLabeler(next);
    }
  }
  
  [Serializable]
  internal sealed class BoundIntNamer : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;
    internal BoundIntNamer(FSharpFunc<int, string> inner) {
      Inner = inner;
    }
    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class CurriedUshortFormatter : FSharpFunc<ushort, FSharpFunc<int, string>> {
    public FSharpFunc<ushort, FSharpFunc<int, string>> Inner;
    internal CurriedUshortFormatter(FSharpFunc<ushort, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(ushort arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new BoundIntNamer(next);
    }
  }
  
  [Serializable]
  internal sealed class BoundIntTitler : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;
    internal BoundIntTitler(FSharpFunc<int, string> inner) {
      Inner = inner;
    }
    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class BlockCountMismatchFormatter : FSharpFunc<int, FSharpFunc<int, string>> {
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    internal BlockCountMismatchFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(int arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new BoundIntTitler(next);
    }
  }
  
  [Serializable]
  internal sealed class BoundIntDescriber : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;
    internal BoundIntDescriber(FSharpFunc<int, string> inner) {
      Inner = inner;
    }
    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class CurriedUshortDescriber : FSharpFunc<ushort, FSharpFunc<int, string>> {
    public FSharpFunc<ushort, FSharpFunc<int, string>> Inner;
    internal CurriedUshortDescriber(FSharpFunc<ushort, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(ushort arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new BoundIntDescriber(next);
    }
  }
  
  [Serializable]
  public partial class XgtDualClient : IXgtFieldbusClient, IDisposable {
    /// <summary>
    /// Null means no secondary endpoint, and currentConfig then falls back to the primary even when
    /// activeIsSecondary is set.
    /// </summary>
    internal FSharpOption<XgtEndpointConfig> secondaryOpt;
    internal XgtEndpointConfig primary;
    internal object syncRoot;
    /// <summary>
    /// Null while no socket is open; closeCurrentSocket sets it back to null after closing.
    /// </summary>
    internal FSharpOption<Socket> sockOpt;
    internal bool activeIsSecondary;
    /// <summary>
    /// Each endpoint keeps its own TCP-to-UDP flag, so a fallback on one endpoint does not change
    /// the transport used on the other.
    /// </summary>
    internal bool tcpFallbackActiveOnPrimary;
    internal bool tcpFallbackActiveOnSecondary;
    internal int invokeCounter;
    /// <summary>
    /// The 64-bit counters are read with Interlocked.Read, which keeps each read atomic even on
    /// 32-bit processes.
    /// </summary>
    internal long failoverCount;
    internal long readFramesSent;
    internal long writeFramesSent;
    internal long commErrorCount;
    internal long lastRttNs;
    internal FSharpOption<XgtHeaderDiag> lastHeaderOpt;
    internal byte[] rxScratch;
    public long FailoverCount => Interlocked.Read(ref failoverCount);
    public long ReadFramesSent => Interlocked.Read(ref readFramesSent);
    public long WriteFramesSent => Interlocked.Read(ref writeFramesSent);
    public long CommErrorCount => Interlocked.Read(ref commErrorCount);
    public long LastRttNs => Interlocked.Read(ref lastRttNs);
    /// <summary>
    /// The explicit interface members forward to the class's own members, so both views report the
    /// same values.
    /// </summary>
    string IXgtFieldbusClient.ActiveEndpointLabel => ActiveEndpointLabel;
    string IXgtFieldbusClient.ActiveTransportLabel => ActiveTransportLabel;
    bool IXgtFieldbusClient.TcpToUdpFallbackActivated => TcpToUdpFallbackActivated;
    long IXgtFieldbusClient.FailoverCount => Interlocked.Read(ref failoverCount);
    long IXgtFieldbusClient.ReadFramesSent => Interlocked.Read(ref readFramesSent);
    long IXgtFieldbusClient.WriteFramesSent => Interlocked.Read(ref writeFramesSent);
    long IXgtFieldbusClient.CommErrorCount => Interlocked.Read(ref commErrorCount);
    long IXgtFieldbusClient.LastRttNs => Interlocked.Read(ref lastRttNs);
    FSharpOption<XgtHeaderDiag> IXgtFieldbusClient.LastHeader => LastHeader;
    FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> IXgtFieldbusClient.ReadContinuousBytes(string startByteVar, int byteCount) => ReadContinuousBytes(startByteVar, byteCount);
    FSharpResult<XgtScalarValue[], string> IXgtFieldbusClient.ReadScalars(Tuple<XgtResolvedAddress, bool>[] items) => ReadScalars(items);
    FSharpResult<Microsoft.FSharp.Core.Unit, string> IXgtFieldbusClient.WriteScalars(Tuple<XgtResolvedAddress, XgtScalarValue>[] items) => WriteScalars(items);
    /// <summary>
    /// Does nothing when no socket is open. Close and Dispose are each wrapped in their own try, so
    /// a failure in Close still lets Dispose run, and sockOpt is cleared either way.
    /// </summary>
    internal void closeCurrentSocket()  {
      FSharpOption<Socket> sOpt = sockOpt;
      if (sOpt == null) {
        return;
      }
      {
        var s = sOpt.Value;
        try {
          s.Close();
        } catch (Exception) {
        }
        try {
          s.Dispose();
        } catch (Exception) {
        }
        sockOpt = null;
      }
    }
    internal Tuple<XgtEndpointConfig, XgtTransportKind, int> currentConfig()  {
      // Both conditions are needed. With activeIsSecondary true and secondaryOpt null, useSec is
      // false, so the primary config and the primary's fallback flag are used.
      bool useSec = activeIsSecondary && secondaryOpt != null;
      XgtEndpointConfig cfg = (useSec ? secondaryOpt.Value : primary);
      bool tcp2Udp = (useSec ? tcpFallbackActiveOnSecondary : tcpFallbackActiveOnPrimary);
      // When fallback is on, the result is XgtUdp on udpFallbackPort whatever cfg.transport says;
      // otherwise the endpoint's own transport and port are returned.
      if (tcp2Udp) {
        return new Tuple<XgtEndpointConfig, XgtTransportKind, int>(cfg, XgtTransportKind.XgtUdp, cfg.udpFallbackPort);
      }
      else {
        return new Tuple<XgtEndpointConfig, XgtTransportKind, int>(cfg, cfg.transport, cfg.port);
      }
    }
    [CompilationArgumentCounts(new[] { 1, 1 })]
    internal IPEndPoint resolveIpEndpoint(string host, int port)  {
      System.Net.IPAddress ip = default(System.Net.IPAddress);
      if (System.Net.IPAddress.TryParse(host, out ip)) {
        return new IPEndPoint(ip, port);
      }
      System.Net.IPAddress[] addrs = System.Net.Dns.GetHostAddresses(host);
      // IPv4Filter keeps only InterNetwork addresses, so TryFind returns the first IPv4 entry in
      // DNS order.
      FSharpOption<System.Net.IPAddress> findV4 = ArrayModule.TryFind<System.Net.IPAddress>(IPv4Filter.Instance, addrs);
      System.Net.IPAddress pick = addrs[0];
      System.Net.IPAddress resolved;
      if (findV4 != null) {
        resolved = findV4.Value;
      }
      else {
        resolved = pick;
      }
      return new IPEndPoint(resolved, port);
    }
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    internal Socket connectSocket(XgtEndpointConfig cfg, XgtTransportKind tr, int port)  {
      IPEndPoint ep = resolveIpEndpoint(cfg.host, port);
      if (tr.Tag == 1) {
        Socket fresh = new Socket(ep.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        fresh.ReceiveTimeout = cfg.timeoutMs;
        fresh.SendTimeout = cfg.timeoutMs;
        // For UDP, Connect sends nothing on the network; it only fixes the default remote endpoint
        // for Send and Receive, and the timeouts set above bound those calls.
        fresh.Connect(ep);
        return fresh;
      }
      {
        Socket s = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        // Turning off Nagle's algorithm sends small request frames at once instead of holding them
        // back to merge with later data.
        s.NoDelay = true;
        s.ReceiveTimeout = cfg.timeoutMs;
        s.SendTimeout = cfg.timeoutMs;
        // A blocking Connect ignores ReceiveTimeout and SendTimeout, so the connect is started
        // asynchronously and waited on with the configured timeout. The wait handle is signalled
        // from the thread pool, so a busy pool can miss the timeout for a connect the socket has
        // already made; the socket itself is asked before the connect counts as timed out.
        var ar = s.BeginConnect(ep, null, null);
        bool done = ar.AsyncWaitHandle.WaitOne(cfg.timeoutMs) || s.Poll(0, SelectMode.SelectWrite);
        if (!done) {
          // The half-open socket is closed before the TimedOut SocketException is thrown, so a
          // timed-out attempt leaves no socket open.
          s.Close();
          throw new SocketException((int)SocketError.TimedOut);
        }
        // EndConnect finishes the connect and rethrows any error it hit, such as a refused
        // connection, so a socket is returned only once it is connected.
        s.EndConnect(ar);
        return s;
      }
    }
    [CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
    internal int readExactTcp(Socket s, byte[] buf, int offset, int count)  {
      int got = 0;
      while (got < count) {
        int n = s.Receive(buf, offset + got, count - got, SocketFlags.None);
        if (n <= 0) {
          throw new SocketException((int)SocketError.ConnectionReset);
        }
        got = got + n;
      }
      return got;
    }
  }
  
  [Serializable]
  internal sealed class TripleBoundIntFormatter : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;
    internal TripleBoundIntFormatter(FSharpFunc<int, string> inner) {
      Inner = inner;
    }
    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class CurriedStringFormatter : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;
    internal CurriedStringFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new TripleBoundIntFormatter(next);
    }
  }
  
  [Serializable]
  internal sealed class CurriedStringPairFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;
    internal CurriedStringPairFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(arg);
      return new CurriedStringFormatter(next);
    }
  }
  
  [Serializable]
  internal sealed class ReadContinuousFrameBuilder : FSharpFunc<ushort, byte[]> {
    public string startByteVar;
    public int byteCount;
    internal ReadContinuousFrameBuilder(string startByteVar, int byteCount) {
      this.startByteVar = startByteVar;
      this.byteCount = byteCount;
    }
    public override byte[] Invoke(ushort inv) {
      return buildDedicatedReadContinuousBytesFrame(inv, startByteVar, byteCount);
    }
  }
  
  [Serializable]
  internal sealed class ResolvedAddressSizeSelector : FSharpFunc<Tuple<int, XgtResolvedAddress, bool>, XgtDataSize> {
    internal ResolvedAddressSizeSelector() {
    }
    public override XgtDataSize Invoke(Tuple<int, XgtResolvedAddress, bool> tupledArg) {
      XgtResolvedAddress addr = tupledArg.Item2;
      return addr.dataSize;
    }
    internal static readonly ResolvedAddressSizeSelector Instance = new ResolvedAddressSizeSelector();
  }
  
  [Serializable]
  internal sealed class TupleFlattener : OptimizedClosures.FSharpFunc<int, Tuple<XgtResolvedAddress, bool>, Tuple<int, XgtResolvedAddress, bool>> {
    internal TupleFlattener() {
    }
    public override Tuple<int, XgtResolvedAddress, bool> Invoke(int i, Tuple<XgtResolvedAddress, bool> tupledArg) {
      XgtResolvedAddress addr = tupledArg.Item1;
      bool flag = tupledArg.Item2;
      return new Tuple<int, XgtResolvedAddress, bool>(i, addr, flag);
    }
    internal static readonly TupleFlattener Instance = new TupleFlattener();
  }
  
  [Serializable]
  internal sealed class ReadIndividualFrameBuilder : FSharpFunc<ushort, byte[]> {
    public XgtDataSize DataSize2;
    public FSharpList<string> varNames;
    internal ReadIndividualFrameBuilder(XgtDataSize dataSize, FSharpList<string> varNames) {
      this.DataSize2 = dataSize;
      this.varNames = varNames;
    }
    public override byte[] Invoke(ushort inv) {
      return buildDedicatedReadIndividualFrame(inv, DataSize2, varNames);
    }
  }
  
  [Serializable]
  internal sealed class ScalarWriteSizeSelector : FSharpFunc<Tuple<XgtResolvedAddress, XgtScalarValue>, XgtDataSize> {
    internal ScalarWriteSizeSelector() {
    }
    public override XgtDataSize Invoke(Tuple<XgtResolvedAddress, XgtScalarValue> tupledArg) {
      XgtResolvedAddress addr = tupledArg.Item1;
      return addr.dataSize;
    }
    internal static readonly ScalarWriteSizeSelector Instance = new ScalarWriteSizeSelector();
  }
  
  [Serializable]
  internal sealed class WriteIndividualFrameBuilder : FSharpFunc<ushort, byte[]> {
    public XgtDataSize DataSize3;
    public FSharpList<Tuple<string, byte[]>> encoded;
    internal WriteIndividualFrameBuilder(XgtDataSize dataSize, FSharpList<Tuple<string, byte[]>> encoded) {
      this.DataSize3 = dataSize;
      this.encoded = encoded;
    }
    public override byte[] Invoke(ushort inv) {
      return buildDedicatedWriteIndividualFrame(inv, DataSize3, encoded);
    }
  }
  
  [Serializable]
  internal sealed class IPv4Filter : FSharpFunc<System.Net.IPAddress, bool> {
    internal IPv4Filter() {
    }
    public override bool Invoke(System.Net.IPAddress addr) {
      return addr.AddressFamily == AddressFamily.InterNetwork;
    }
    internal static readonly IPv4Filter Instance = new IPv4Filter();
  }
  
  [Serializable]
  internal sealed class BoundUshortFormatter : FSharpFunc<ushort, string> {
    public FSharpFunc<ushort, string> Inner;
    internal BoundUshortFormatter(FSharpFunc<ushort, string> inner) {
      Inner = inner;
    }
    public override string Invoke(ushort arg) {
      return Inner.Invoke(arg);
    }
  }
  
  [Serializable]
  internal sealed class CurriedUshortPairFormatter : FSharpFunc<ushort, FSharpFunc<ushort, string>> {
    public FSharpFunc<ushort, FSharpFunc<ushort, string>> Inner;
    internal CurriedUshortPairFormatter(FSharpFunc<ushort, FSharpFunc<ushort, string>> inner) {
      Inner = inner;
    }
    public override FSharpFunc<ushort, string> Invoke(ushort arg) {
      FSharpFunc<ushort, string> next = Inner.Invoke(arg);
      return new BoundUshortFormatter(next);
    }
  }
  
  internal sealed partial class BoundStringFormatter : FSharpFunc<string, string> {
    /// <summary>
    /// The wrapped one-argument string function.
    /// </summary>
    public FSharpFunc<string, string> Inner;
  }
  }
}
