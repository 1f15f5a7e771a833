/*
 * Decodes raw project bytes into XML text, unpacks Base64 and optionally compressed blobs, splits
 * binary records into strings and raw byte runs, formats numeric device numbers as address text,
 * and builds normalized tags with an inferred I/O kind. Byte input goes through decodeXmlBytes,
 * which tries XgwxModuleParser.tryExtractXml first and otherwise sniffs signatures: ZIP, UTF-16
 * byte order marks, then UTF-8 text. Binary records are cut into tokens around an FF FE FF marker
 * that starts each length-prefixed UTF-16 string. Address strings are classified by
 * isLikelyBoolAddress and inferIoKindFromAddress, and makeTag combines name, address and comment
 * through splitDeviceApi.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion;

public static partial class XgwxDirectParser
{
  /// <summary>
  /// 104857600 bytes is 100 MiB.
  /// </summary>
  internal const int MaxInputBytes = 104857600;

  /// <summary>
  /// 134217728 bytes is 128 MiB, somewhat larger than the input cap.
  /// </summary>
  internal const int MaxDecodedBlobBytes = 134217728;

  internal const int MaxConditionAstNodes = 64;

  internal const int MaxCompactedLeaves = 24;

  /// <summary>
  /// Each of these properties reads Patterns.SyntaxTables again on every access; nothing is cached
  /// in this class.
  /// </summary>
  internal static Regex s_iecAddrRx => Patterns.SyntaxTables.IecAddressPattern;

  internal static Regex s_specialAddrRx => Patterns.SyntaxTables.SymbolicAddressPattern;

  internal static FSharpSet<string> s_dataTypes => Patterns.SyntaxTables.DataTypeNames;

  internal static FSharpSet<string> s_areas => Patterns.SyntaxTables.StorageClassNames;

  internal static char[] s_devApiSeps => Patterns.SyntaxTables.IdentifierSeparators;

  internal static FSharpSet<string> s_dataOnlyOps => Patterns.SyntaxTables.InstructionNames;

  internal static FSharpSet<string> s_timerOps => Patterns.SyntaxTables.TimerBlockNames;

  internal static FSharpSet<string> s_counterOps => Patterns.SyntaxTables.CounterBlockNames;

  internal static Regex s_cmpOpPrefixRx => Patterns.SyntaxTables.ComparisonOperatorPattern;

  internal static Regex s_stBlockCommentRx => Patterns.SyntaxTables.BlockCommentPattern;

  internal static Regex s_stLineCommentRx => Patterns.SyntaxTables.LineCommentPattern;

  internal static Regex IfRegex => Patterns.SyntaxTables.IfStatementPattern;

  internal static Regex s_stElsifRx => Patterns.SyntaxTables.ElsifStatementPattern;

  internal static Regex s_stAssignRx => Patterns.SyntaxTables.AssignmentPattern;

  internal static Tuple<string, string> SplitAroundIndex(
    string trimmed,
    int idx,
    Unit unitVar)
  {
    // Splits around the character at idx and drops that character; both ends are clamped, so idx 0
    // gives an empty head and idx at or past the last index gives an empty tail. For "AB.CD" with
    // idx 2 the result is ("AB", "CD"). unitVar is not used.
    var headLast = Math.Min(idx - 1, trimmed.Length - 1);
    var item = headLast + 1 <= 0 ? string.Empty : trimmed.Substring(0, headLast + 1);
    var tailStart = Math.Max(idx + 1, 0);
    var tailLength = trimmed.Length - tailStart;
    var item2 = tailLength <= 0 ? string.Empty : trimmed.Substring(tailStart, tailLength);
    return Tuple.Create<string, string>(item1: item, item2: item2);
  }

  internal static Tuple<string, string> splitDeviceApi(string name)
  {
    // SymbolNormalizer gets the first chance; its result is used only when it yields a non-blank
    // API part, and its device part falls back to the trimmed name.
    var source = SymbolNormalizer.splitDeviceApi(name);
    var item1 = source.Item1;
    var item = source.Item2;
    FSharpOption<string> fSharpOption;
    string value;
    if ((object)item != null)
    {
      fSharpOption = item;
      value = fSharpOption.Value;
      if (!string.IsNullOrWhiteSpace(value))
      {
        value = fSharpOption.Value;
        var item2 = string.IsNullOrWhiteSpace(item1) ? name.Trim() : item1;
        return Tuple.Create<string, string>(item1: item2, item2: value);
      }
    }

    string text2;
    if (string.IsNullOrWhiteSpace(name))
    {
      text2 = "";
    }
    else if (name.EndsWith("_O", StringComparison.OrdinalIgnoreCase) || name.EndsWith("_I", StringComparison.OrdinalIgnoreCase))
    {
      // Keeps all but the last two characters, so "VALVE_A_O" becomes "VALVE_A"; this branch does
      // not trim.
      var last = Math.Min(name.Length - 3, name.Length - 1);
      text2 = last + 1 <= 0 ? string.Empty : name.Substring(0, last + 1);
    }
    else
      text2 = name.Trim();

    value = text2;
    // A separator at index 0, at the last index, or none at all (-1) leaves the whole text as the
    // device with an empty API part; otherwise the text is split around the last separator.
    var num = value.LastIndexOfAny(s_devApiSeps);
    return num <= 0 || num >= value.Length - 1
      ? Tuple.Create<string, string>(item1: value, item2: "")
      : SplitAroundIndex(trimmed: value, idx: num, unitVar: null);
  }

  internal static FSharpOption<string> DecodeTextBytes(byte[] data, Unit unitVar)
  {
    // A UTF-8 byte order mark is skipped before decoding.
    if (data.Length >= 3 && data[0] == 239 && data[1] == 187 && data[2] == 191)
      return FSharpOption<string>.Some(Encoding.UTF8.GetString(data, 3, data.Length - 3));
    // '<' followed by zero bytes at offsets 1 and 3 is read as UTF-16 little-endian text without a
    // byte order mark.
    if (data.Length >= 4 && data[1] == 0 && data[3] == 0 && data[0] == 60)
      return FSharpOption<string>.Some(Encoding.Unicode.GetString(data));
    var text = Encoding.UTF8.GetString(data);
    // Anything before the first '<' is discarded; with no '<' the result is None, which F#
    // represents as null.
    var num = text.IndexOf('<');
    return num >= 0 ? FSharpOption<string>.Some(text.Substring(num)) : null;
  }

  internal static FSharpOption<string> DecodeXmlPayload(
    byte[] data,
    List<string> warnings,
    Unit unitVar)
  {
    try
    {
      // Checks run in order: a "PK" ZIP signature, the FF FE UTF-16LE mark, the FE FF big-endian
      // mark, then plain text sniffing. Both byte order marks are stripped before decoding.
      return data.Length >= 4 && data[0] == 80 && data[1] == 75
        ? ExtractXmlFromZip(data, null)
        : data.Length >= 2 && data[0] == 255 && data[1] == 254
            ? FSharpOption<string>.Some(Encoding.Unicode.GetString(data, 2, data.Length - 2))
            : data.Length >= 2 && data[0] == 254 && data[1] == 255
                ? FSharpOption<string>.Some(Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2))
                : DecodeTextBytes(data, null);
    }
    catch (Exception ex)
    {
      // Any decoding exception, including one from ZIP extraction, becomes a warning and None
      // instead of propagating.
      warnings.Add("[XgwxDirectParser] XML 디코딩 실패: " + ex.Message);
      return null;
    }
  }

  internal static FSharpOption<string> decodeXmlBytes(byte[] data, List<string> warnings)
  {
    // A blank module-parser result counts as a miss, so the signature-based fallback still runs.
    var fSharpOption = XgwxModuleParser.tryExtractXml(data, warnings);
    if ((object)fSharpOption != null)
    {
      var value = fSharpOption.Value;
      if (!string.IsNullOrWhiteSpace(value))
      {
        value = fSharpOption.Value;
        return FSharpOption<string>.Some(value);
      }
    }

    return DecodeXmlPayload(data, warnings, null);
  }

  internal static FSharpOption<byte[]> decodeBase64Blob(XElement el)
  {
    var value = el.Value;
    if (string.IsNullOrWhiteSpace(value))
      return null;
    byte[] array;
    try
    {
      // Base64 text containing whitespace is retried below after all whitespace is removed.
      array = Convert.FromBase64String(value);
    }
    catch (Exception)
    {
      var input = Regex.Replace(value, "\\s+", "");
      array = !string.IsNullOrEmpty(input) ? Convert.FromBase64String(input) : Array.Empty<byte>();
    }

    var data = array;
    // An empty payload, whether from empty text or from a successful decode of nothing, yields
    // None.
    if (data.Length == 0)
      return null;
    var attribute = el.Attribute(XName.Get("Compressed"));
    string value2;
    if ((object)attribute != null)
      value2 = attribute.Value.Trim();
    else
      value2 = "0";
    var compressedFlag = value2;
    // Decompression runs when the Compressed attribute is exactly "1" after trimming, or when the
    // data starts with the "BZh" bzip2 header even without the attribute.
    if (string.Equals(compressedFlag, "1") || (data.Length >= 3 && data[0] == 66 && data[1] == 90 && data[2] == 104))
      return DecompressBlob(data, null);
    return FSharpOption<byte[]>.Some(data);
  }

  internal static int findMarkerRange(byte[] data, int startAt, int endExclusive)
  {
    // last is the final index where a three-byte marker still fits; for length 10 and endExclusive
    // 10, indices 0 to 7 are checked. Returns -1 when no FF FE FF is found.
    var last = Math.Min(endExclusive, data.Length) - 3;
    var index = startAt;
    var found = -1;
    while (found < 0 && index <= last)
    {
      if (data[index] == byte.MaxValue && data[index + 1] == 254 && data[index + 2] == byte.MaxValue)
        found = index;
      else
        index++;
    }

    return found;
  }

  private static FSharpOption<Tuple<string, int>> ReadCArchiveUnicodeStringAt(byte[] data, int at, int bound, Unit unitVar)
  {
    var num = at + 4;
    // The byte after the marker is the length in UTF-16 characters. 0xFF escapes to a 16-bit
    // little-endian length, and 0xFFFF there escapes again to a 32-bit length. A -1 length marks a
    // read that would pass bound.
    int item = data[at + 3];
    if (item == byte.MaxValue)
    {
      if (num + 2 > bound)
      {
        item = -1;
      }
      else
      {
        item = BinaryPrimitives.ReadUInt16LittleEndian(new ReadOnlySpan<byte>(data, num, 2));
        num += 2;
        if (item == ushort.MaxValue)
        {
          if (num + 4 > bound)
          {
            item = -1;
          }
          else
          {
            uint num2 = BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(data, num, 4));
            // 32-bit lengths above 1,000,000 characters are rejected, which also keeps item * 2
            // from overflowing.
            item = num2 > 1000000U ? -1 : (int)num2;
            num += 4;
          }
        }
      }
    }

    var num5 = item * 2;
    // For FF FE FF 03 followed by six bytes, three characters are decoded and the returned next
    // offset is at + 10.
    if (item < 0 || num5 < 0 || num + num5 > bound)
      return null;
    var item2 = Encoding.Unicode.GetString(data, num, num5);
    return FSharpOption<Tuple<string, int>>.Some(Tuple.Create<string, int>(item1: item2, item2: num + num5));
  }

  internal static FSharpOption<Tuple<string, int>> readCArchiveUnicodeStringBounded(
    byte[] data,
    int at,
    int endExclusive)
  {
    var num = Math.Min(endExclusive, data.Length);
    // At least four bytes (the marker and the first length byte) must fit before endExclusive,
    // which is clamped to the array length.
    return at < 0 || at + 4 > num || data[at] != byte.MaxValue || data[at + 1] != 254 || data[at + 2] != byte.MaxValue
      ? null
      : ReadCArchiveUnicodeStringAt(data, at, num, null);
  }

  internal static FSharpList<Tuple<bool, string, byte[]>> readCArchiveTokens(byte[] record)
  {
    // Each token is (isString, text, bytes): string tokens carry an empty byte array, and raw runs
    // carry an empty string.
    var list = new List<Tuple<bool, string, byte[]>>();
    var i = 0;
    while (i < record.Length)
    {
      if (i + 4 <= record.Length && record[i] == byte.MaxValue && record[i + 1] == 254 && record[i + 2] == byte.MaxValue)
      {
        var fSharpOption = readCArchiveUnicodeStringBounded(record, i, record.Length);
        if ((object)fSharpOption != null)
        {
          var value = fSharpOption.Value;
          list.Add(Tuple.Create<bool, string, byte[]>(item1: true, item2: value.Item1, item3: Array.Empty<byte>()));
          i = value.Item2;
          continue;
        }

        // When a marker is present but its string does not fit the record, the scan moves one byte
        // forward and continues from there.
        ++i;
      }
      else
      {
        // A raw run extends up to the next marker or to the record end.
        var num = findMarkerRange(record, i, record.Length);
        var num2 = num >= 0 ? num : record.Length;
        var from = Math.Max(i, 0);
        var to = Math.Min(num2 - 1, record.Length - 1);
        var num5 = to - from + 1;
        var num6 = num5 >= 0 ? num5 : 0;
        var array = new byte[num6];
        for (var index = 0; index <= num6 - 1; ++index)
          array[index] = record[from + index];
        list.Add(Tuple.Create<bool, string, byte[]>(item1: false, item2: "", item3: array));
        i = num2;
      }
    }

    return SeqModule.ToList(list);
  }

  internal static string formatXgkAddress(string areaRaw, uint rawNumber, bool isBit)
  {
    // A blank area defaults to "M". For bit addresses in P, M, K and F, the number splits into a
    // word part and a hex bit digit, so 35 gives "P00023". Word addresses in these areas print the
    // number in four digits.
    var upperInvariant = string.IsNullOrWhiteSpace(areaRaw) ? "M" : areaRaw.Trim().ToUpperInvariant();
    if (string.Equals(upperInvariant, "P") || string.Equals(upperInvariant, "M") || string.Equals(upperInvariant, "K") || string.Equals(upperInvariant, "F"))
    {
      return isBit
        ? $"{upperInvariant}{rawNumber / 16U:D4}{rawNumber % 16U:X1}"
        : $"{upperInvariant}{rawNumber:D4}";
    }

    // L uses five-digit word numbers; a bit number of 35 gives "L000023".
    if (string.Equals(upperInvariant, "L"))
      return isBit
        ? $"L{rawNumber / 16U:D5}{rawNumber % 16U:X1}"
        : $"L{rawNumber:D5}";
    // U bit addresses pack the fields as bits 9 and up, bits 4 to 8, and bits 0 to 3. For 533 that
    // gives "U01.01.5". Word addresses use bits 5 and up and bits 0 to 4.
    return string.Equals(upperInvariant, "U")
      ? isBit
        ? $"U{rawNumber >> 9:X2}.{(rawNumber >> 4) & 31U:D2}.{rawNumber & 15U:X1}"
        : $"U{rawNumber >> 5:X2}.{rawNumber & 31U:D2}"
      : string.Equals(upperInvariant, "T") || string.Equals(upperInvariant, "C") || string.Equals(upperInvariant, "S")
          ? $"{upperInvariant}{rawNumber:D4}"
          : string.Equals(upperInvariant, "D") || string.Equals(upperInvariant, "R") || string.Equals(upperInvariant, "N") || (string.Equals(upperInvariant, "Z") || string.Equals(upperInvariant, "ZR"))
              ? $"{upperInvariant}{rawNumber:D5}"
              : $"{upperInvariant}{rawNumber:D5}";
  }

  internal static string formatIecAddress(string areaRaw, uint nDevice)
  {
    var text = string.IsNullOrWhiteSpace(areaRaw) ? "M" : areaRaw.Trim().ToUpperInvariant();
    // The top byte of nDevice selects the size letter and the low 24 bits are the offset. For
    // example, 0x01000010 with area "M" gives "%MX16", and an unlisted top byte gives "W".
    var i = nDevice >> 24;
    var num = nDevice & 16777215U;
    var p2 = i switch
    {
      1U => "X",
      8U => "B",
      16U => "W",
      32U => "D",
      64U => "L",
      _ => "W"
    };
    return $"%{text}{p2}{num}";
  }

  internal static bool isLikelyBoolAddress(string addr)
  {
    if (string.IsNullOrWhiteSpace(addr))
      return false;
    var upperInvariant = addr.Trim().ToUpperInvariant();
    if (upperInvariant.StartsWith("%", StringComparison.Ordinal))
    {
      // For IEC addresses, any 'X' or '.' counts as a bit address, so "%MX16" and "%MW1.3" both
      // qualify.
      return upperInvariant.Contains("X", StringComparison.Ordinal) || upperInvariant.Contains(".", StringComparison.Ordinal);
    }

    // These patterns match the bit forms produced by formatXgkAddress, such as "P00023" and
    // "U01.01.5".
    return Regex.IsMatch(upperInvariant, "^[PMKFL]\\d{4,5}[0-9A-F]$") || Regex.IsMatch(upperInvariant, "^U[0-9A-F]{2}\\.\\d{2}\\.[0-9A-F]$");
  }

  internal static IoKind InferIoKindFromSymbolHint(bool allowSymHint, string s)
  {
    // Without permission or text the hint gives Memory. Output markers are tested before input
    // markers, so "SOL_I" is classified as Out.
    if (!(allowSymHint & !string.IsNullOrWhiteSpace(s)))
      return IoKind.Memory;
    var upperInvariant = s.ToUpperInvariant();
    return upperInvariant.EndsWith("_O", StringComparison.Ordinal) || upperInvariant.Contains("SOL", StringComparison.Ordinal) || (upperInvariant.Contains("LAMP", StringComparison.Ordinal) || upperInvariant.Contains("_CMD", StringComparison.Ordinal))
      ? IoKind.Out
      : upperInvariant.EndsWith("_I", StringComparison.Ordinal) || upperInvariant.Contains("_LS", StringComparison.Ordinal) || upperInvariant.Contains("SEN", StringComparison.Ordinal) ? IoKind.In : IoKind.Memory;
  }

  internal static IoKind inferIoKindFromAddress(
    bool isIec,
    FSharpList<XgkSlotConfig.Slot> slots,
    string addr,
    string symHint,
    bool allowSymHint)
  {
    // The symbol hint is consulted only for blank addresses and for IEC addresses without a '%'
    // prefix.
    if (string.IsNullOrWhiteSpace(addr))
      return InferIoKindFromSymbolHint(allowSymHint, symHint);
    if (isIec)
      return addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) ? IoKind.In : (addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) ? IoKind.Out : (addr.StartsWith("%", StringComparison.Ordinal) ? IoKind.Memory : InferIoKindFromSymbolHint(allowSymHint, symHint)));
    switch (char.ToUpperInvariant(addr[0]))
    {
      case 'P':
      case 'U':
        {
          // P and U addresses are classified by the slot configuration. Command bits map to Out
          // and Observe bits map to In, while a missing slot or any other kind maps to Memory.
          var fSharpOption = XgkSlotConfig.lookupKind(slots, addr);
          if ((object)fSharpOption == null)
            return IoKind.Memory;
          var fSharpOption2 = fSharpOption;
          switch (fSharpOption2.Value.Tag)
          {
            default:
              break;
            case BitKind.Tags.Command:
              return IoKind.Out;
            case BitKind.Tags.Observe:
              return IoKind.In;
          }

          return IoKind.Memory;
        }
    }

    return addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) ? IoKind.In : (addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) ? IoKind.Out : IoKind.Memory);
  }

  internal static NormalizedTag makeTag(
    string name,
    string addr,
    string comment,
    IoKind ioKind)
  {
    string trimmed;
    if (string.IsNullOrWhiteSpace(name))
    {
      // With no name, the symbol comes from the comment through SymbolNormalizer, or else from the
      // trimmed address.
      trimmed = !string.IsNullOrWhiteSpace(comment) ? SymbolNormalizer.lsCommentToSymbol(comment, addr) : addr.Trim();
    }
    else
      trimmed = name.Trim();

    var str = trimmed;
    string text;
    // A derived or untrimmed symbol ending in "_" plus the address has that suffix removed. For
    // "CYL_UP_P00023" with address "P00023", num is 13 - 6 - 2 = 5, which leaves "CYL_UP".
    if (!string.Equals(str, name) && !string.IsNullOrEmpty(addr) && str.EndsWith("_" + addr, StringComparison.OrdinalIgnoreCase))
    {
      var num = str.Length - addr.Length - 2;
      var length = str.Length;
      var last = Math.Min(num, length - 1);
      text = last + 1 <= 0 ? string.Empty : str.Substring(0, last + 1);
    }
    else
      text = str;

    var split = splitDeviceApi(text);
    var item1 = split.Item1;
    var item2 = split.Item2;
    // The full symbol is used as the tag name when splitting leaves no device part. The untouched
    // symbol is kept as Symbol.
    var tagName = string.IsNullOrWhiteSpace(item1) ? str : item1;
    var deviceApi = item2;
    var kind = ioKind;
    var address = addr.Trim();
    var symbol = str;
    var comment1 = string.IsNullOrWhiteSpace(comment) ? null : FSharpOption<string>.Some(comment.Trim());
    return new NormalizedTag(tagName, deviceApi, kind, address, symbol, comment1);
  }

  internal static int findSqliteMagicOffset(byte[] raw)
  {
    var bytes = Encoding.ASCII.GetBytes("SQLite format 3");
    // The 15-byte ASCII header "SQLite format 3" is searched at offsets 0 through 64, limited by
    // the array length. An array shorter than the header skips the loop and returns -1.
    var num1 = Math.Min(64, raw.Length - bytes.Length);
    var num2 = -1;
    for (var index = 0; num2 < 0 && index <= num1; ++index)
    {
      var flag = true;
      for (var index2 = 0; index2 < bytes.Length && flag; ++index2)
      {
        if (raw[index + index2] != bytes[index2])
          flag = false;
      }

      if (flag)
        num2 = index;
    }

    return num2;
  }

  /// <summary>
  /// Reads Patterns.SyntaxTables.OperandPattern again on every access, like the properties above.
  /// </summary>
  internal static Regex rxConcretePlcAddress => Patterns.SyntaxTables.OperandPattern;
}
