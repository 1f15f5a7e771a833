/*
 * Holds the function objects behind the XgtFieldbus module's printf-style formatting, a few
 * address helpers, and the state of a mock PLC server. Most classes are curried stages: each
 * Invoke applies one argument to the wrapped FSharpFunc and wraps the partly applied result in the
 * next stage, until a final string comes out. The address helpers are stateless singletons over
 * XgtResolvedAddress. ChannelAddressParser builds an address text from its bank, slot and channel
 * indices and parses it with tryParseAddress. MockXgtPlcServer keeps memory areas, flags, packet
 * counters and its TCP and UDP endpoints, and disposal tears them down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.FSharp.Core;

#nullable enable
namespace Melronor.Runtime
{
  public static partial class XgtFieldbus
  {
    [Serializable]
    internal sealed partial class BoundStringFormatter : FSharpFunc<string, string>
    {
      /// <summary>
      /// Keeps an already partly applied formatter in Inner; Invoke passes the last string argument
      /// straight through to it.
      /// </summary>
      [DebuggerNonUserCode()]
      internal BoundStringFormatter(FSharpFunc<string, string> inner) => this.Inner = inner;
      public override string Invoke(string arg20) => this.Inner.Invoke(arg20);
    }

    /// <summary>
    /// First stage of a two-argument formatter that takes a SocketError and then a string.
    /// </summary>
    [Serializable]
    internal sealed class SocketErrorStage : FSharpFunc<SocketError, FSharpFunc<string, string>>
    {
      public FSharpFunc<SocketError, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal SocketErrorStage(FSharpFunc<SocketError, FSharpFunc<string, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, string> Invoke(SocketError arg10)
      {
        // Applying the SocketError yields a function still waiting for the string. It is wrapped
        // in BoundStringFormatter, so f.Invoke(err).Invoke("msg") reaches the wrapped function
        // with both arguments in that order.
        FSharpFunc<string, string> clo2 = this.innerFunc.Invoke(arg10);
        return new BoundStringFormatter(clo2);
      }
    }

    /// <summary>
    /// Second stage of StringPairStage. It only forwards the remaining string argument.
    /// </summary>
    [Serializable]
    internal sealed class StringStageAlt : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode()]
      internal StringStageAlt(FSharpFunc<string, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(string arg20) => this.innerFunc.Invoke(arg20);
    }

    /// <summary>
    /// Two-string curried formatter. Invoke on the first string returns a StringStageAlt that waits
    /// for the second, so f.Invoke("a").Invoke("b") calls innerFunc with "a" and then "b".
    /// </summary>
    [Serializable]
    internal sealed class StringPairStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringPairStage(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var clo2 = this.innerFunc.Invoke(arg10);
        return new StringStageAlt(clo2);
      }
    }

    /// <summary>
    /// Final stage returned by StringPairStageB. It forwards the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringStageC : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode()]
      internal StringStageC(FSharpFunc<string, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(string arg20) => this.innerFunc.Invoke(arg20);
    }

    /// <summary>
    /// Same two-string staging as StringPairStage, but it ends in StringStageC.
    /// </summary>
    [Serializable]
    internal sealed class StringPairStageB : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringPairStageB(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var clo2 = this.innerFunc.Invoke(arg10);
        return new StringStageC(clo2);
      }
    }

    /// <summary>
    /// Returns the bank of an address. It is shared through Instance because it holds no state, and
    /// suits grouping or ordering addresses by bank.
    /// </summary>
    [Serializable]
    internal sealed class AddressKeySelectors : FSharpFunc<XgtResolvedAddress, string>
    {
      [DebuggerNonUserCode()]
      internal AddressKeySelectors() { }
      public override string Invoke(XgtResolvedAddress a) => a.bank;
      internal static readonly AddressKeySelectors Instance = new AddressKeySelectors();
    }

    /// <summary>
    /// Shared predicate that passes only addresses for which isPhysicalOutputArea holds and whose
    /// dataSize is XgtBit. Word-sized or other-area addresses are rejected.
    /// </summary>
    [Serializable]
    internal sealed class AddressFilters : FSharpFunc<XgtResolvedAddress, bool>
    {
      [DebuggerNonUserCode()]
      internal AddressFilters() { }
      /// <summary>
      /// The dataSize check uses F# generic equality, so it compares union values structurally
      /// rather than by reference.
      /// </summary>
      public override bool Invoke(XgtResolvedAddress a) => isPhysicalOutputArea(a) && a.dataSize.Equals(XgtDataSize.XgtBit, LanguagePrimitives.GenericEqualityComparer);
      internal static readonly AddressFilters Instance = new AddressFilters();
    }

    /// <summary>
    /// Pairs each address with false, e.g. address A becomes (A, false). The flag can then start
    /// out cleared for every entry.
    /// </summary>
    [Serializable]
    internal sealed class AddressTuplers : FSharpFunc<XgtResolvedAddress, Tuple<XgtResolvedAddress, bool>>
    {
      [DebuggerNonUserCode()]
      internal AddressTuplers() { }
      public override Tuple<XgtResolvedAddress, bool> Invoke(XgtResolvedAddress a) => new Tuple<XgtResolvedAddress, bool>(a, false);
      internal static readonly AddressTuplers Instance = new AddressTuplers();
    }

    /// <summary>
    /// Last stage of the three-string chain started by StringCurriedStage. It forwards the third
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class StringStageD : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode()]
      internal StringStageD(FSharpFunc<string, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(string arg30) => this.innerFunc.Invoke(arg30);
    }

    /// <summary>
    /// Middle stage. It applies the second string and wraps the result in StringStageD.
    /// </summary>
    [Serializable]
    internal sealed class StringPairStageC : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringPairStageC(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        var clo3 = this.innerFunc.Invoke(arg20);
        return new StringStageD(clo3);
      }
    }

    /// <summary>
    /// Three-string curried formatter. f.Invoke(x).Invoke(y).Invoke(z) reaches innerFunc with x, y,
    /// z through StringPairStageC and StringStageD.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringCurriedStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        var clo2 = this.innerFunc.Invoke(arg10);
        return new StringPairStageC(clo2);
      }
    }

    /// <summary>
    /// Last stage of the StringCurriedStageB chain. It forwards the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringStageE : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode()]
      internal StringStageE(FSharpFunc<string, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(string arg30) => this.innerFunc.Invoke(arg30);
    }

    /// <summary>
    /// Middle stage of the StringCurriedStageB chain. It returns StringStageE.
    /// </summary>
    [Serializable]
    internal sealed class StringPairStageD : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringPairStageD(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> clo3 = this.innerFunc.Invoke(arg20);
        return new StringStageE(clo3);
      }
    }

    /// <summary>
    /// Same three-string staging as StringCurriedStage, built from the D and E stage classes.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedStageB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringCurriedStageB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> clo2 = this.innerFunc.Invoke(arg10);
        return new StringPairStageD(clo2);
      }
    }

    /// <summary>
    /// Final stage of StringPairStageE. It forwards the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringStageF : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode()]
      internal StringStageF(FSharpFunc<string, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(string arg20) => this.innerFunc.Invoke(arg20);
    }

    /// <summary>
    /// Two-string curried formatter that ends in StringStageF.
    /// </summary>
    [Serializable]
    internal sealed class StringPairStageE : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringPairStageE(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var clo2 = this.innerFunc.Invoke(arg10);
        return new StringStageF(clo2);
      }
    }

    /// <summary>
    /// Last stage of the string-then-three-ints chain. It applies the final int and produces the
    /// formatted string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringStage : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> innerFunc;
      [DebuggerNonUserCode()]
      internal IntToStringStage(FSharpFunc<int, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(int arg40) => this.innerFunc.Invoke(arg40);
    }

    /// <summary>
    /// Third stage. It applies the second int and returns IntToStringStage.
    /// </summary>
    [Serializable]
    internal sealed class IntPairStage : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal IntPairStage(FSharpFunc<int, FSharpFunc<int, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<int, string> Invoke(int arg30)
      {
        var clo4 = this.innerFunc.Invoke(arg30);
        return new IntToStringStage(clo4);
      }
    }

    /// <summary>
    /// Second stage. It applies the first int and returns IntPairStage.
    /// </summary>
    [Serializable]
    internal sealed class IntTripleStage : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc;
      [DebuggerNonUserCode()]
      internal IntTripleStage(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg20)
      {
        FSharpFunc<int, FSharpFunc<int, string>> clo3 = this.innerFunc.Invoke(arg20);
        return new IntPairStage(clo3);
      }
    }

    /// <summary>
    /// Formatter taking one string and then three ints, e.g.
    /// f.Invoke("s").Invoke(1).Invoke(2).Invoke(3). Each call peels one argument through
    /// IntTripleStage, IntPairStage and IntToStringStage.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntCurried : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunc;
      [DebuggerNonUserCode()]
      internal StringToIntCurried(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> clo2 = this.innerFunc.Invoke(arg10);
        return new IntTripleStage(clo2);
      }
    }

    /// <summary>
    /// Final stage of the three-int chain started by IntTripleStageB.
    /// </summary>
    [Serializable]
    internal sealed class IntStringStageB : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> innerFunc;
      [DebuggerNonUserCode()]
      internal IntStringStageB(FSharpFunc<int, string> innerFunc) => this.innerFunc = innerFunc;
      public override string Invoke(int arg30) => this.innerFunc.Invoke(arg30);
    }

    /// <summary>
    /// Middle stage of the three-int chain. It returns IntStringStageB.
    /// </summary>
    [Serializable]
    internal sealed class IntPairStageB : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> innerFunc;
      [DebuggerNonUserCode()]
      internal IntPairStageB(FSharpFunc<int, FSharpFunc<int, string>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<int, string> Invoke(int arg20)
      {
        FSharpFunc<int, string> clo3 = this.innerFunc.Invoke(arg20);
        return new IntStringStageB(clo3);
      }
    }

    /// <summary>
    /// Three-int curried formatter. The first int is applied here, then IntPairStageB and
    /// IntStringStageB take the other two.
    /// </summary>
    [Serializable]
    internal sealed class IntTripleStageB : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc;
      [DebuggerNonUserCode()]
      internal IntTripleStageB(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc) => this.innerFunc = innerFunc;
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
      {
        FSharpFunc<int, FSharpFunc<int, string>> clo2 = this.innerFunc.Invoke(arg10);
        return new IntPairStageB(clo2);
      }
    }

    /// <summary>
    /// Maps a channel number to a parsed address for a fixed bank and slot captured at
    /// construction. It gives None when the text does not parse, so callers can drop invalid
    /// channels.
    /// </summary>
    [Serializable]
    internal sealed class ChannelAddressParser : FSharpFunc<int, FSharpOption<XgtResolvedAddress>>
    {
      /// <summary>
      /// Slot index. It becomes the second number of the address text.
      /// </summary>
      public int sIdx;
      /// <summary>
      /// Bank index. It becomes the first number of the address text.
      /// </summary>
      public int bIdx;
      [DebuggerNonUserCode()]
      internal ChannelAddressParser(int sIdx, int bIdx) { this.sIdx = sIdx; this.bIdx = bIdx; }
      public override FSharpOption<XgtResolvedAddress> Invoke(int ch)
      {
        // In an F# format string "%%" is a literal percent sign, so bIdx 0, sIdx 1 and channel 5
        // produce "%QX0.1.5". The arguments are applied in bank, slot, channel order to match the
        // three %d slots.
        FSharpResult<XgtResolvedAddress, string> r = tryParseAddress(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("%%QX%d.%d.%d")).Invoke(bIdx).Invoke(sIdx).Invoke(ch));
        // A null FSharpOption is F# None, so a parse error gives None and the error text is
        // discarded.
        if (r.IsError) return null;
        return FSharpOption<XgtResolvedAddress>.Some(r.ResultValue);
      }
    }

    [Serializable]
    public partial class MockXgtPlcServer : IDisposable
    {
      /// <summary>
      /// Object used as a lock for the mock's memory state.
      /// </summary>
      internal object memLock;
      /// <summary>
      /// Byte buffers keyed by area name.
      /// </summary>
      internal Dictionary<string, byte[]> areas;
      internal HashSet<int> contendedQBits;
      /// <summary>
      /// Backing field for DropRequests.
      /// </summary>
      internal bool dropRequests;
      /// <summary>
      /// Backing field for TcpResetOnConnect.
      /// </summary>
      internal bool tcpReset;
      internal byte fenetPos;
      /// <summary>
      /// Counted with 64-bit fields. The public counters read them through Interlocked.Read so a
      /// value is never torn on 32-bit processes.
      /// </summary>
      internal long readPackets;
      internal long writePackets;
      /// <summary>
      /// Cancelled first on Dispose.
      /// </summary>
      internal CancellationTokenSource cts;
      internal TcpListener tcpListener;
      internal Socket udpSock;

      /// <summary>
      /// Reads the port from the listener's actual local endpoint, so tcpListener must already be
      /// set before this is read.
      /// </summary>
      public int TcpPort => ((IPEndPoint)tcpListener.LocalEndpoint).Port;
      public int UdpPort => ((IPEndPoint)udpSock.LocalEndPoint).Port;
      /// <summary>
      /// Endpoint text always names the loopback address and the port the listener holds.
      /// </summary>
      public string TcpEndpoint => $"xgt-tcp://127.0.0.1:{TcpPort}";
      public string UdpEndpoint => $"xgt-udp://127.0.0.1:{UdpPort}";
      public bool DropRequests { get => dropRequests; set => dropRequests = value; }
      public bool TcpResetOnConnect { get => tcpReset; set => tcpReset = value; }
      public long ReadPacketCount => Interlocked.Read(ref readPackets);
      public long WritePacketCount => Interlocked.Read(ref writePackets);

      /// <summary>
      /// Cancels the token before closing sockets. Each close sits in its own try block, so a
      /// failure in one does not stop the rest; the token source is disposed last.
      /// </summary>
      void IDisposable.Dispose()
      {
        cts.Cancel();
        try { tcpListener.Stop(); } catch (Exception) { }
        try { udpSock.Close(); } catch (Exception) { }
        try { udpSock.Dispose(); } catch (Exception) { }
        cts.Dispose();
      }
    }
  }
}
