using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class XgtFieldbus
  {
    /// <summary>
    /// Rack probe over the given endpoints: reads input and output bytes 0..15 (%IB0, %QB0), the
    /// header of the last reply, and, when a contention slot (base, slot, points) is given and
    /// the safety interlock is confirmed, runs the active coil contention probe on %QXbase.slot.n.
    /// Scan time and slot mask have no read operation in this client and stay None.
    /// </summary>
    public static FSharpResult<XgtRackProbeReport, string> probeRack(XgtEndpointConfig primary, FSharpOption<XgtEndpointConfig> secondary, FSharpOption<Tuple<int, int, int>> contentionSlot, bool safetyInterlockConfirmed)
    {
      using (var client = new XgtDualClient(primary, secondary))
      {
        FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> inRes = client.ReadContinuousBytes("%IB0", 16);
        if (inRes.IsError) return FSharpResult<XgtRackProbeReport, string>.NewError(inRes.ErrorValue);
        FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> outRes = client.ReadContinuousBytes("%QB0", 16);
        if (outRes.IsError) return FSharpResult<XgtRackProbeReport, string>.NewError(outRes.ErrorValue);
        byte[] inBytes = inRes.ResultValue.Item2;
        byte[] outBytes = outRes.ResultValue.Item2;
        FSharpList<XgtSlotContentionItem> contention = FSharpList<XgtSlotContentionItem>.Empty;
        string preflightMode = "PASSIVE_READ";
        if (contentionSlot != null && safetyInterlockConfirmed)
        {
          var slot = contentionSlot.Value;
          FSharpList<XgtResolvedAddress> addrs = ListModule.Choose(new ChannelAddressParser(slot.Item2, slot.Item1), ListModule.OfSeq(Enumerable.Range(0, Math.Max(0, slot.Item3))));
          FSharpResult<FSharpList<XgtSlotContentionItem>, string> c = checkOutputCoilContention(client, addrs, 50);
          if (c.IsError) return FSharpResult<XgtRackProbeReport, string>.NewError(c.ErrorValue);
          contention = c.ResultValue;
          preflightMode = "ACTIVE_COIL_PROBE";
        }
        bool restoreVerified = contention.All(i => i.RestoredToFalseFlag);
        XgtHeaderDiag header = client.LastHeader != null ? client.LastHeader.Value : outRes.ResultValue.Item1;
        return FSharpResult<XgtRackProbeReport, string>.NewOk(new XgtRackProbeReport(
          client.ActiveEndpointLabel, client.ActiveTransportLabel, client.TcpToUdpFallbackActivated, preflightMode,
          (int)client.WriteFramesSent, restoreVerified, client.LastRttNs, header, null, null, inBytes, outBytes,
          SetBits("I", inBytes), SetBits("Q", outBytes), contention));
      }
    }

    /// <summary>Names of the set bits as %{area}X0.slot.bit, 64 bits per slot from bit 0 of byte 0.</summary>
    internal static FSharpList<string> SetBits(string area, byte[] bytes)
    {
      var names = new System.Collections.Generic.List<string>();
      for (int i = 0; i < bytes.Length * 8; i++)
        if ((bytes[i / 8] & (1 << (i % 8))) != 0) names.Add("%" + area + "X0." + (i / 64) + "." + (i % 64));
      return ListModule.OfSeq(names);
    }
  }
}
