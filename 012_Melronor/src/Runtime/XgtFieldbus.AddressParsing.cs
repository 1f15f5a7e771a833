/*
 * Turns textual XGT PLC device addresses and endpoint strings into typed records, and builds the
 * fixed 20-byte header that goes before a request body. tryParseAddress tries the hierarchical XGI
 * pattern first and otherwise hands off to ParseAnyAddress, which tries the flat, XGI word-bit,
 * XGK word-bit and XGK direct patterns in that order. Every successful parse ends in mkResolved,
 * which turns one absolute bit offset into typed and byte-based names. parseEndpoint checks for an
 * empty string, then ParseEndpointConfig maps the URI scheme to a transport, a wire protocol and a
 * fallback flag. buildXgtFrame uses companyIdBytes and computeBcc to fill the header.
 */
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {
  public static partial class XgtFieldbus {
    /// <summary>
    /// Builds the resolved record from an absolute bit offset. The typed index divides the offset
    /// by the size's bit width, and the byte position divides it by 8. For example, offset 40 with
    /// a 16-bit size gives typed index 2, byte 5 and bit 0, so the names become "%" + area + type
    /// char + "2" and "%" + area + "B5". The "%%" in each format writes one literal percent sign.
    /// </summary>
    [CompilationArgumentCounts(new int[] {
            1, 
            1, 
            1, 
            1, 
            1, 
            1})]
    internal static XgtFieldbus.XgtResolvedAddress mkResolved(string raw, string area, XgtFieldbus.XgtPlcSeries series, XgtFieldbus.XgtDataSize sz, int bitOffset, FSharpOption<Tuple<int, int, int>> bsiOpt) {
      int sizeChars = XgtFieldbus.bitWidthOf(sz);
      int typedIdx = (bitOffset / sizeChars);
      int bytePos = (bitOffset / 8);
      int bitInBytePos = (bitOffset % 8);
      PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>> typedFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("%%%s%s%d");
      string typedName = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(typedFormat).Invoke(area).Invoke(XgtFieldbus.typeCharOf(sz)).Invoke(typedIdx);
      PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>> byteFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%%%sB%d");
      string byteName = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(byteFormat).Invoke(area).Invoke(bytePos);
      return new XgtFieldbus.XgtResolvedAddress(raw, typedName, byteName, area, series, sz, bitOffset, bytePos, bitInBytePos, bsiOpt);
    }
    
    /// <summary>
    /// The caller has already confirmed that matchValue is Ok, so ResultValue is read here without
    /// a check. Groups 3, 4 and 5 hold the base, slot and channel numbers.
    /// </summary>
    internal static FSharpResult<XgtFieldbus.XgtResolvedAddress, string> ParseXgiHierarchicalAddress(string trimmed, Match mHier, string area, FSharpResult<XgtFieldbus.XgtDataSize, string> matchValue, Unit unitVar) {
      XgtFieldbus.XgtDataSize sz = matchValue.ResultValue;
      int baseIdx = int.Parse(((Capture)mHier.Groups[3]).Value, CultureInfo.InvariantCulture);
      int slotIdx = int.Parse(((Capture)mHier.Groups[4]).Value, CultureInfo.InvariantCulture);
      int channelIdx = int.Parse(((Capture)mHier.Groups[5]).Value, CultureInfo.InvariantCulture);
      int width = XgtFieldbus.bitWidthOf(sz);
      // Area U uses a wider layout and skips the slot and channel range checks. Each base covers
      // 16384 bits and each slot covers 512, so base 1, slot 2, channel 0 gives offset 17408.
      if (string.Equals(area, "U")) {
        int offsetU = baseIdx * 16384 + slotIdx * 512 + channelIdx * width;
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, area, XgtFieldbus.XgtPlcSeries.XgiSeries, sz, offsetU, FSharpOption<Tuple<int, int, int>>.Some(new Tuple<int, int, int>(baseIdx, slotIdx, channelIdx))));
      }
      // A slot holds 64 bits, so a 1-bit size allows channels 0..63 and a 16-bit size allows
      // channels 0..3.
      int channelsPerSlot = 64 / width;
      // Slots 0..15 at 64 bits each fill the 1024 bits of a base exactly, so a valid slot never
      // spills into the next base.
      if (slotIdx < 0 || slotIdx > 15) {
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("XGI slot index out of range (0..15) in '%s'.")).Invoke(trimmed));
      }
      if (channelIdx < 0 || channelIdx >= channelsPerSlot) {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<XgtFieldbus.XgtDataSize, FSharpFunc<string, string>>>> channelError = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<XgtFieldbus.XgtDataSize, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<XgtFieldbus.XgtDataSize, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<int, int, XgtFieldbus.XgtDataSize, string>>("XGI channel index %d out of range (0..%d) for %A in '%s'."));
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(channelError.Invoke(channelIdx).Invoke(channelsPerSlot - 1).Invoke(sz).Invoke(trimmed));
      }
      // For example, base 1, slot 2, channel 3 with a 1-bit size gives 1024 + 128 + 3 = 1155.
      int offset = baseIdx * 1024 + slotIdx * 64 + channelIdx * width;
      return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, area, XgtFieldbus.XgtPlcSeries.XgiSeries, sz, offset, FSharpOption<Tuple<int, int, int>>.Some(new Tuple<int, int, int>(baseIdx, slotIdx, channelIdx))));
    }
    
    /// <summary>
    /// Reads a word number and a bit index and resolves them to a single-bit address. Area P is
    /// marked as XGK series and every other area as XGI.
    /// </summary>
    internal static FSharpResult<XgtFieldbus.XgtResolvedAddress, string> ParseXgiWordBitAddress(string trimmed, Match mWb, Unit unitVar) {
      string area = ((Capture)mWb.Groups[1]).Value.ToUpperInvariant();
      int wordIdx = int.Parse(((Capture)mWb.Groups[2]).Value, CultureInfo.InvariantCulture);
      string bitChar = ((Capture)mWb.Groups[3]).Value;
      int bitIdx = -1;
      bool matchValue;
      // Decimal is tried first, so "10" means bit 10. Only when that fails is a single character
      // read as hex, so "A" also means bit 10. Two-character text such as "1F" fails both tests
      // and is rejected.
      if (int.TryParse(bitChar, NumberStyles.Integer, CultureInfo.InvariantCulture, out bitIdx) && bitIdx >= 0 && bitIdx <= 15) {
        matchValue = true;
      }
      else if (bitChar.Length == 1 && int.TryParse(bitChar, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bitIdx) && bitIdx >= 0 && bitIdx <= 15) {
        matchValue = true;
      }
      else {
        matchValue = false;
      }
      if (!matchValue) {
        FSharpFunc<string, FSharpFunc<string, string>> bitError = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Bit index '%s' out of range (0..15) in '%s'."));
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(bitError.Invoke(bitChar).Invoke(trimmed));
      }
      XgtFieldbus.XgtPlcSeries series = string.Equals(area, "P") ? XgtFieldbus.XgtPlcSeries.XgkSeries : XgtFieldbus.XgtPlcSeries.XgiSeries;
      // Word 3 with bit "A" gives offset 3 * 16 + 10 = 58.
      return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, area, series, XgtFieldbus.XgtDataSize.XgtBit, wordIdx * 16 + bitIdx, null));
    }
    
    /// <summary>
    /// Handles XGK register text that no earlier pattern matched. Group 1 is the register letter
    /// and group 2 is the digits that follow it.
    /// </summary>
    internal static FSharpResult<XgtFieldbus.XgtResolvedAddress, string> ParseXgkDirectAddress(string trimmed, Match mXgk, Unit unitVar) {
      string reg = ((Capture)mXgk.Groups[1]).Value.ToUpperInvariant();
      string rest = ((Capture)mXgk.Groups[2]).Value;
      // The D register is addressed by whole words. The entire rest is a decimal word number, so
      // word 5 starts at bit offset 80.
      if (string.Equals(reg, "D")) {
        int wordIdx = 0;
        if (int.TryParse(rest, NumberStyles.Integer, CultureInfo.InvariantCulture, out wordIdx)) {
          return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, reg, XgtFieldbus.XgtPlcSeries.XgkSeries, XgtFieldbus.XgtDataSize.XgtWord, wordIdx * 16, null));
        }
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid XGK D-register address '%s'.")).Invoke(trimmed));
      }
      // For other registers, the last character is a hex bit number and everything before it is a
      // decimal word number. For example, a rest of "0012" splits into word 1 and bit 2, giving
      // offset 18.
      if (rest.Length >= 2) {
        string wordPart = rest.Substring(0, rest.Length - 1);
        string bitPart = rest.Substring(rest.Length - 1, 1);
        int wordIdx = 0;
        int bitIdx = 0;
        if (int.TryParse(wordPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out wordIdx) && int.TryParse(bitPart, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bitIdx)) {
          return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, reg, XgtFieldbus.XgtPlcSeries.XgkSeries, XgtFieldbus.XgtDataSize.XgtBit, wordIdx * 16 + bitIdx, null));
        }
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid XGK bit address '%s'.")).Invoke(trimmed));
      }
      // A rest of one character cannot be split into a word part and a bit part, so it is reported
      // as ambiguous and not guessed.
      return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Ambiguous short XGK address '%s' (use e.g. %%PW0 or P0000).")).Invoke(trimmed));
    }
    
    /// <summary>
    /// The patterns are tried in a fixed order and the first match wins. Changing the order can
    /// change how text that fits more than one pattern is resolved.
    /// </summary>
    internal static FSharpResult<XgtFieldbus.XgtResolvedAddress, string> ParseAnyAddress(string trimmed, Unit unitVar) {
      Match mFlat = XgtFieldbus.xgiFlatPattern.Match(trimmed);
      if (((Group)mFlat).Success) {
        string area = ((Capture)mFlat.Groups[1]).Value.ToUpperInvariant();
        char sizeChar = ((Capture)mFlat.Groups[2]).Value[0];
        FSharpResult<XgtFieldbus.XgtDataSize, string> sizeResult = XgtFieldbus.parseSizeChar(sizeChar);
        if (sizeResult.Tag == 1) {
          return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(sizeResult.ErrorValue);
        }
        XgtFieldbus.XgtDataSize sz = sizeResult.ResultValue;
        // In a flat address the index counts units of the data size, so index 4 of a 16-bit size
        // starts at bit 64.
        int index = int.Parse(((Capture)mFlat.Groups[3]).Value, CultureInfo.InvariantCulture);
        int width = XgtFieldbus.bitWidthOf(sz);
        XgtFieldbus.XgtPlcSeries series = string.Equals(area, "P") ? XgtFieldbus.XgtPlcSeries.XgkSeries : XgtFieldbus.XgtPlcSeries.XgiSeries;
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, area, series, sz, index * width, null));
      }
      Match mWb = XgtFieldbus.xgiWordBitPattern.Match(trimmed);
      if (((Group)mWb).Success) {
        return XgtFieldbus.ParseXgiWordBitAddress(trimmed, mWb, null);
      }
      Match mXgkWb = XgtFieldbus.xgkWordBitPattern.Match(trimmed);
      if (((Group)mXgkWb).Success) {
        string area = ((Capture)mXgkWb.Groups[1]).Value.ToUpperInvariant();
        int wordIdx = int.Parse(((Capture)mXgkWb.Groups[2]).Value, CultureInfo.InvariantCulture);
        // The bit character is read as hex, so "B" means bit 11.
        int bitIdx = int.Parse(((Capture)mXgkWb.Groups[3]).Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewOk(XgtFieldbus.mkResolved(trimmed, area, XgtFieldbus.XgtPlcSeries.XgkSeries, XgtFieldbus.XgtDataSize.XgtBit, wordIdx * 16 + bitIdx, null));
      }
      Match mXgk = XgtFieldbus.xgkDirectPattern.Match(trimmed);
      if (((Group)mXgk).Success) {
        return XgtFieldbus.ParseXgkDirectAddress(trimmed, mXgk, null);
      }
      // Reached only when none of the four patterns match.
      return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Unrecognized XGT PLC address '%s'.")).Invoke(trimmed));
    }
    
    /// <summary>
    /// Public entry point. Null, empty or whitespace input returns an Error without any pattern
    /// matching. Otherwise the trimmed text is matched, so surrounding spaces do not affect the
    /// result.
    /// </summary>
    public static FSharpResult<XgtFieldbus.XgtResolvedAddress, string> tryParseAddress(string rawAddress) {
      if (string.IsNullOrWhiteSpace(rawAddress)) {
        return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError("Empty XGT PLC address.");
      }
      else {
        string trimmed = rawAddress.Trim();
        Match mHier = XgtFieldbus.xgiHierPattern.Match(trimmed);
        if (((Group)mHier).Success) {
          string area = ((Capture)mHier.Groups[1]).Value.ToUpperInvariant();
          // The first character of group 2 selects the data size. An unknown character returns
          // parseSizeChar's own error message unchanged.
          char sizeChar = ((Capture)mHier.Groups[2]).Value.ElementAt<char>(0);
          FSharpResult<XgtFieldbus.XgtDataSize, string> matchValue = XgtFieldbus.parseSizeChar(sizeChar);
          if (matchValue.Tag == 1) {
            return FSharpResult<XgtFieldbus.XgtResolvedAddress, string>.NewError(matchValue.ErrorValue);
          }
          else {
            return XgtFieldbus.ParseXgiHierarchicalAddress(trimmed, mHier, area, matchValue, null);
          }
        }
        else {
          return XgtFieldbus.ParseAnyAddress(trimmed, null);
        }
      }
    }
    
    /// <summary>
    /// The comparisons are ordinal and case-sensitive. They still work for any address from
    /// tryParseAddress, because every parse path upper-cases deviceArea. An area outside these nine
    /// returns false.
    /// </summary>
    public static bool isOutputOrWritableArea(XgtFieldbus.XgtResolvedAddress addr) {
      string a = addr.deviceArea;
      if ((string.Equals(a, "Q")  ||  (string.Equals(a, "M")  ||  (string.Equals(a, "D")  ||  (string.Equals(a, "L")  ||  (string.Equals(a, "K")  ||  (string.Equals(a, "R")  ||  (string.Equals(a, "W")  ||  (string.Equals(a, "U")  ||  string.Equals(a, "P"))))))))) != false) {
        return true;
      }
      else {
        return false;
      }
    }
    
    /// <summary>
    /// Narrower than isOutputOrWritableArea: only Q and P count here.
    /// </summary>
    public static bool isPhysicalOutputArea(XgtFieldbus.XgtResolvedAddress addr) {
      if (string.Equals(addr.deviceArea, "Q") != false) {
        return true;
      }
      else {
        return string.Equals(addr.deviceArea, "P");
      }
    }
    
    /// <summary>
    /// Requires a non-null rawEndpoint; parseEndpoint checks this before calling. Text without
    /// "://" gets the "xgt" scheme prepended, so a bare host with a port is read as dedicated TCP
    /// with fallback allowed. A URI that fails to parse, or that has an empty host, is rejected.
    /// </summary>
    internal static FSharpResult<XgtFieldbus.XgtEndpointConfig, string> ParseEndpointConfig(string rawEndpoint, int timeoutMs, Unit unitVar) {
      string trimmed = rawEndpoint.Trim();
      string candidate = (trimmed.Contains("://", StringComparison.Ordinal)? trimmed : string.Concat("xgt://", trimmed));
      Uri uri;
      if ((!Uri.TryCreate(candidate, UriKind.Absolute, out uri)) || string.IsNullOrWhiteSpace(uri.Host)) {
        return FSharpResult<XgtFieldbus.XgtEndpointConfig, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid XGT endpoint '%s'.")).Invoke(rawEndpoint));
      }
      else {
        // Schemes are lower-cased first, so "XGT-UDP" is accepted too. Each scheme maps to a
        // transport, a wire protocol and a flag for whether fallback is allowed. Only the plain
        // TCP and efmtb TCP schemes allow fallback.
        string matchValue = uri.Scheme.ToLowerInvariant();
        FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string> transportResult;
        if (string.Equals(matchValue, "xgt") || string.Equals(matchValue, "xgt-tcp") || string.Equals(matchValue, "tcp")) {
          transportResult = FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string>.NewOk(new Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>(XgtFieldbus.XgtTransportKind.XgtTcp, XgtFieldbus.XgtWireProtocol.XgtDedicated, true));
        }
        else if (string.Equals(matchValue, "xgt-notcpfallback") || string.Equals(matchValue, "xgt-strict-tcp")) {
          transportResult = FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string>.NewOk(new Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>(XgtFieldbus.XgtTransportKind.XgtTcp, XgtFieldbus.XgtWireProtocol.XgtDedicated, false));
        }
        else if (string.Equals(matchValue, "xgt-udp") || string.Equals(matchValue, "udp")) {
          transportResult = FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string>.NewOk(new Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>(XgtFieldbus.XgtTransportKind.XgtUdp, XgtFieldbus.XgtWireProtocol.XgtDedicated, false));
        }
        else if (string.Equals(matchValue, "xgt-efmtb") || string.Equals(matchValue, "efmtb") || string.Equals(matchValue, "efmt")) {
          transportResult = FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string>.NewOk(new Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>(XgtFieldbus.XgtTransportKind.XgtTcp, XgtFieldbus.XgtWireProtocol.XgtEfmtbBinary, true));
        }
        else if (string.Equals(matchValue, "xgt-efmtb-udp")) {
          transportResult = FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string>.NewOk(new Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>(XgtFieldbus.XgtTransportKind.XgtUdp, XgtFieldbus.XgtWireProtocol.XgtEfmtbBinary, false));
        }
        else {
          FSharpFunc<string, FSharpFunc<string, string>> schemeError = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Unsupported XGT URI scheme '%s' in '%s'."));
          transportResult = FSharpResult<Tuple<XgtFieldbus.XgtTransportKind, XgtFieldbus.XgtWireProtocol, bool>, string>.NewError(schemeError.Invoke(matchValue).Invoke(rawEndpoint));
        }
        if (transportResult.Tag == 1) {
          return FSharpResult<XgtFieldbus.XgtEndpointConfig, string>.NewError(transportResult.ErrorValue);
        }
        XgtFieldbus.XgtTransportKind transport = transportResult.ResultValue.Item1;
        XgtFieldbus.XgtWireProtocol protocol = transportResult.ResultValue.Item2;
        bool allowFallback = transportResult.ResultValue.Item3;
        // With no explicit port, or a non-positive one, UDP transports use 2005 and TCP transports
        // use 2004. Schemes unknown to Uri report a port of -1 when none is given, which the Port
        // <= 0 test also catches.
        int defaultPort = transport.IsXgtUdp ? 2005 : 2004;
        int port = (uri.IsDefaultPort || uri.Port <= 0) ? defaultPort : uri.Port;
        string query = uri.Query.TrimStart('?');
        // The query string is split on '&' with empty parts dropped, and the first part that
        // QueryParameterParser turns into a value becomes the fallback port. If none does, the
        // fallback port is 2005.
        FSharpOption<int> queryPort = ArrayModule.TryPick<string, int>(XgtFieldbus.QueryParameterParser.Instance, query.Split('&', StringSplitOptions.RemoveEmptyEntries));
        int fallbackPort = (queryPort != null) ? queryPort.Value : 2005;
        // The timeout has a floor of 50 ms, so a requested 10 becomes 50 while 500 is kept.
        return FSharpResult<XgtFieldbus.XgtEndpointConfig, string>.NewOk(new XgtFieldbus.XgtEndpointConfig(uri.Host, port, transport, protocol, allowFallback, fallbackPort, Math.Max(50, timeoutMs)));
      }
    }
    
    /// <summary>
    /// Public entry for endpoint parsing. Checking for empty input here keeps the Trim in
    /// ParseEndpointConfig away from null.
    /// </summary>
    [CompilationArgumentCounts(new int[] {
            1, 
            1})]
    public static FSharpResult<XgtFieldbus.XgtEndpointConfig, string> parseEndpoint(string rawEndpoint, int timeoutMs) {
      if (string.IsNullOrWhiteSpace(rawEndpoint)) {
        return FSharpResult<XgtFieldbus.XgtEndpointConfig, string>.NewError("Endpoint string must not be empty.");
      }
      else {
        return XgtFieldbus.ParseEndpointConfig(rawEndpoint, timeoutMs, null);
      }
    }
    
    /// <summary>
    /// buildXgtFrame copies the first 10 bytes of this array, so the array must hold at least 10
    /// bytes.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static byte[] companyIdBytes {
      get {
        return PlantFeatures.XgtAddressPatterns.VendorTagBytes;
      }
    }
    
    /// <summary>
    /// Adds up the first len bytes of frame, modulo 256. The &amp; 255 applies to the whole sum,
    /// because + binds tighter than &amp;. For example, bytes adding up to 300 give 44.
    /// </summary>
    [CompilationArgumentCounts(new int[] {
            1, 
            1})]
    internal static byte computeBcc(byte[] frame, int len) {
      int sum = 0;
      for (int i = 0;i < len; ++i) {
        sum = sum + frame[i] & 255;
      }
      return (byte)sum;
    }
    
    /// <summary>
    /// Returns a 20-byte header followed by a copy of body. Bytes 0..9 are filled from
    /// companyIdBytes, bytes 10 and 11 stay zero, and bytes 12 and 13 are set to fixed values.
    /// Bytes 14..17 hold invokeId and the body length, both little-endian. Byte 18 is zero.
    /// </summary>
    [CompilationArgumentCounts(new int[] {
            1, 
            1})]
    public static byte[] buildXgtFrame(ushort invokeId, byte[] body) {
      int total = 20 + body.Length;
      byte[] frame = ArrayModule.ZeroCreate<byte>(total);
      Buffer.BlockCopy(XgtFieldbus.companyIdBytes, 0, frame, 0, 10);
      frame[12] = 160;
      frame[13] = 51;
      BinaryPrimitives.WriteUInt16LittleEndian(MemoryExtensions.AsSpan<byte>(frame, 14, 2), invokeId);
      BinaryPrimitives.WriteUInt16LittleEndian(MemoryExtensions.AsSpan<byte>(frame, 16, 2), ((ushort)body.Length));
      frame[18] = 0;
      // The check byte covers header bytes 0..18 only, so it must be written after those bytes are
      // filled. The body copied next is not part of the checksum.
      frame[19] = XgtFieldbus.computeBcc(frame, 19);
      Buffer.BlockCopy(body, 0, frame, 20, body.Length);
      return frame;
    }
  }
}
