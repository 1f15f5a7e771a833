/*
 * Provides the low-level pieces for writing a sectioned binary drawing file. These are three
 * checksum routines, an LZ77-style encoder and decoder whose opcode layouts mirror each other, a
 * bit-level writer, and two records that describe section pages and sections. DwgBitStream packs
 * values most-significant-bit first into a pending byte and flushes each completed byte to a
 * MemoryStream. DwgMergedWriter runs three such streams (main, text, handles) side by side, then
 * splices text and handles onto the main bits and back-patches a size placeholder. The compression
 * helpers pass source and destination cursors as shared FSharpRef cells, so every helper they call
 * advances the same position. Tables and fixed values come from properties over shared static
 * storage, and ScratchCount is mutable state shared by all callers.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

/// <summary>
/// Static module holding the checksum, compression, date and record helpers, plus the nested writer
/// and record types that use them.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
internal static class DwgAc1032Internal
{
  /// <summary>
  /// Returns a DateTime held in shared static storage instead of reading the clock, so every caller
  /// embeds the same value while that storage is unchanged.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.DateTime fixedTimestampUtc
  {
    get
    {
      return global::AddressParsing.fl.aoc;
    }
  }

  /// <summary>
  /// Fixed short constants: each read returns the same literal and computes nothing.
  /// </summary>
  internal static short acadVersionCode
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return (short)33;
    }
  }

  internal static short acadMaintenanceVer
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return (short)228;
    }
  }

  /// <summary>
  /// Lookup table read by computeCrc8. It is indexed by a value masked to one byte, so it must hold
  /// at least 256 entries.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static ushort[] crc8Table
  {
    get
    {
      return global::AddressParsing.fl.aod;
    }
  }

  /// <summary>
  /// Lookup table read by computeCrc32. The index is masked with &amp; 255, so at least 256 entries
  /// are needed.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static uint[] crc32Table
  {
    get
    {
      return global::AddressParsing.fl.aoe;
    }
  }

  /// <summary>
  /// Computes one reflected 32-bit CRC table entry for a byte index. It runs eight rounds of
  /// shift-right, folding in the constant whenever the bit shifted out was 1. Index 0 gives 0.
  /// Index 128 shifts seven zero bits down to 1, and the eighth round gives (1 &gt;&gt; 1) ^
  /// 3988292384, so its entry equals the constant itself.
  /// </summary>
  internal static uint ComputeCrc32Entry(int idx)
  {
    uint num = (uint)idx;
    int num2 = 0;
    while (num2 < 8)
    {
      if ((num & 1U) != 0U)
      {
        // Low bit set: shift it out, then xor the constant into the remaining bits.
        num = num >> 1 ^ 3988292384U;
      }
      else
      {
        num >>= 1;
      }
      num2++;
    }
    return num;
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static uint[] LookupTable32
  {
    get
    {
      return global::AddressParsing.fl.aof;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] magicSequence
  {
    get
    {
      return global::AddressParsing.fl.aog;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] ScratchBytes
  {
    get
    {
      return global::AddressParsing.fl.aoh;
    }
  }

  /// <summary>
  /// The getter and setter both read and write one shared static field, so a change made by any
  /// caller is seen by every other caller; it belongs to no instance.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static int ScratchCount
  {
    get
    {
      return global::AddressParsing.fl.aoi;
    }

    set
    {
      global::AddressParsing.fl.aoi = value;
    }
  }

  /// <summary>
  /// Table-driven 16-bit checksum over buf[offset .. offset+length-1], starting from the caller's
  /// seed with no inversion at either end. The value it returns can be passed back as the seed for
  /// the next block, which continues the same checksum over the joined data.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
  internal static ushort computeCrc8(ushort seed, byte[] buf, int offset, int length)
  {
    ushort result = seed;
    // End index is inclusive. With length 0, j is offset - 1, the loop never runs and the seed
    // comes back unchanged.
    int j = offset + length - 1;
    for (int i = offset; i <= j; i++)
    {
      // Only the low byte of the running value meets the data byte, so the table index always
      // falls in 0..255.
      int num = (int)((byte)(ushort)(result & 255)) ^ (int)buf[i];
      ushort num2 = result;
      // The high byte moves down, and the table entry supplies the bits that depend on the byte
      // just consumed.
      result = (ushort)((uint)(ushort)(num2 >>> 8) ^ (uint)global::Melronor.Export.Abstractions.DwgAc1032Internal.crc8Table[num]);
    }
    return result;
  }

  /// <summary>
  /// Reflected table-driven 32-bit CRC over buf[offset .. offset+length-1]. The seed is inverted on
  /// entry and the result on exit, so feeding one call's result as the next call's seed is the same
  /// as one call over the joined bytes. Length 0 returns the seed unchanged.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
  internal static uint computeCrc32(uint seed, byte[] buf, int offset, int length)
  {
    uint num = ~seed;
    int j = offset + length - 1;
    for (int i = offset; i <= j; i++)
    {
      // Low byte of the register xor the data byte picks the table entry; the mask keeps the index
      // in 0..255.
      int num2 = ((int)num ^ (int)buf[i]) & 255;
      num = (num >> 8 ^ global::Melronor.Export.Abstractions.DwgAc1032Internal.crc32Table[num2]);
    }
    return ~num;
  }

  /// <summary>
  /// Adler-32 over buf[offset .. offset+size-1], continuing from seed: the low 16 bits are the
  /// running byte sum and the high 16 bits the sum of sums. Chaining works like computeCrc32, and
  /// size 0 returns the seed. The first call's seed is left to the caller, since the method adds no
  /// start value of its own.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
  internal static uint computeAdler32(uint seed, byte[] buf, int offset, int size)
  {
    // Splits the seed into the byte sum (num) and the sum of sums (num2).
    uint num = seed & 65535U;
    uint num2 = seed >> 16;
    int i = offset;
    int num3 = size;
    while (num3 > 0)
    {
      int num4;
      int num5 = num3;
      // At most 5552 bytes are added before the modulo is taken. For Adler-32 that is the largest
      // block whose sums are known to stay within 32 bits, so taking the modulo once per block
      // instead of once per byte cannot overflow.
      if (5552 < num5)
      {
        num4 = 5552;
      }
      else
      {
        num4 = num5;
      }
      // The remaining count drops by this block's size, so the outer loop ends exactly when every
      // requested byte has been summed.
      num3 -= num4;
      int j = num4 - 1;
      for (int k = 0; k <= j; k++)
      {
        num += buf[i];
        num2 += num;
        i++;
      }
      // Both sums are reduced modulo 65521 after each block, keeping them below 16 bits before
      // they are packed.
      num %= 65521U;
      num2 %= 65521U;
    }
    // Packs the sum of sums into the high half and the byte sum into the low half.
    return num2 << 16 | num & 65535U;
  }

  /// <summary>
  /// Returns how many bytes must follow a block of the given length to reach the next multiple of
  /// 32. Length 0 gives 0, 1 gives 31, 2 gives 30, 32 gives 0 and 33 gives 31.
  /// </summary>
  internal static int padAlignment32(int length)
  {
    return 31 - (length + 32 - 1) % 32;
  }

  /// <summary>
  /// Converts a DateTime to a pair: an integer Julian day number, and milliseconds into that day,
  /// where days start at noon. For 2000-01-01 12:00 the shifted time is 2000-01-01 00:00. Then a =
  /// 1, y = 6799, and the day is 1 + 306 + 2481635 + 1699 - 67 + 16 - 32045 = 2451545, with 0 ms.
  /// </summary>
  internal static global::System.Tuple<int, int> dateToJulian(global::System.DateTime dt)
  {
    // Moving back 12 hours makes the day number change at noon. The time-of-day part is taken from
    // this shifted value, so 06:00 on a date counts as 18 hours into the previous Julian day.
    global::System.DateTime dateTime = dt.AddHours(-12.0);
    // num is 1 for January and February and 0 otherwise, so those months count as months 11 and 12
    // of the previous year in the day formula.
    int num = (int)global::System.Math.Floor((double)(14 - dateTime.Month) / 12.0);
    int num2 = dateTime.Year + 4800 - num;
    int month = dateTime.Month;
    int item = dateTime.Day + (int)global::System.Math.Floor(((double)(153 * (month + 12 * num - 3)) + 2.0) / 5.0) + 365 * num2 + (int)global::System.Math.Floor((double)num2 / 4.0) - (int)global::System.Math.Floor((double)num2 / 100.0) + (int)global::System.Math.Floor((double)num2 / 400.0) - 32045;
    // Milliseconds since the shifted midnight, in the range 0..86,399,999.
    int item2 = dateTime.Millisecond + dateTime.Second * 1000 + dateTime.Minute * 60000 + dateTime.Hour * 3600000;
    return new global::System.Tuple<int, int>(item, item2);
  }

  /// <summary>
  /// Maps a line weight in millimetres to the position of its code in DxfInternal.lineWeightCodes.
  /// Positions 0..23 are returned as they are; a code that is missing (IndexOf gives -1) or found
  /// at 24 or later returns 31.
  /// </summary>
  internal static byte lineWeightToDwgIndex(double mm)
  {
    int lineWeightCode = global::Melronor.Export.Abstractions.DxfInternal.lineWeightCode(mm);
    int num = global::System.Array.IndexOf<int>(global::Melronor.Export.Abstractions.DxfInternal.lineWeightCodes, lineWeightCode);
    if (num >= 0 && num < 24)
    {
      return (byte)num;
    }
    else
    {
      return (byte)31;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] headerSentinelStart
  {
    get
    {
      return global::AddressParsing.fl.aoj;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] headerSentinelEnd
  {
    get
    {
      return global::AddressParsing.fl.aok;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] classesSentinelStart
  {
    get
    {
      return global::AddressParsing.fl.aol;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] classesSentinelEnd
  {
    get
    {
      return global::AddressParsing.fl.aom;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] previewSentinelStart
  {
    get
    {
      return global::AddressParsing.fl.aon;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static byte[] previewSentinelEnd
  {
    get
    {
      return global::AddressParsing.fl.aoo;
    }
  }

  /// <summary>
  /// Writes a length with a variable number of bytes: one zero byte for each 255 taken off, then
  /// the remainder. For 600 it writes 0, 0, 90 (600 - 255 - 255 = 90). ReadExtendedLength reverses
  /// this once the caller's base is added.
  /// </summary>
  internal static void WriteExtendedLength(global::System.IO.MemoryStream dest, int len0)
  {
    int num = len0;
    // The loop is strictly greater-than, so the last byte is 1..255 and never zero. A zero there
    // would be read back as another 255 step; only an input of 0 itself writes a single 0.
    while (num > 255)
    {
      num -= 255;
      dest.WriteByte((byte)0);
    }
    dest.WriteByte((byte)num);
  }

  /// <summary>
  /// Writes an opcode byte carrying a length. If compOffset fits within threshold, it writes the
  /// opcode OR'd with compOffset - 2. Otherwise it writes the bare opcode (length bits zero)
  /// followed by the extended length compOffset - threshold. The decoder reads zero length bits as
  /// "extended length follows" and adds its own base back.
  /// </summary>
  internal static void WriteOpCode(global::System.IO.MemoryStream dest, int opCode, int compOffset, int threshold)
  {
    if (compOffset <= threshold)
    {
      // compOffset - 2 is OR'd into the low bits. Callers pick thresholds so that this value stays
      // inside the length field of their opcode: four bits for literals, five for opcode 32 and
      // three for opcode 16.
      dest.WriteByte((byte)((uint)opCode | (uint)(int)(byte)(compOffset - 2)));
    }
    else
    {
      dest.WriteByte((byte)(opCode + 0));
      global::Melronor.Export.Abstractions.DwgAc1032Internal.WriteExtendedLength(dest, compOffset - threshold);
    }
  }

  /// <summary>
  /// Emits a literal run of length bytes copied from source starting at currOffset. The cursor is
  /// only read here, so the caller must advance it by length afterwards.
  /// </summary>
  internal static void WriteLiteralRun(byte[] source, global::System.IO.MemoryStream dest, global::Microsoft.FSharp.Core.FSharpRef<int> currOffset, int length)
  {
    if (length > 0)
    {
      // Runs of 1 to 3 bytes get no opcode. These are expected to ride in the two low bits of the
      // preceding match record (litMask), which the decoder copies straight after the match.
      if (length > 3)
      {
        // Passing length - 1 with threshold 17 gives opcode byte length - 3 for runs of 4..18. For
        // 20 bytes it gives 0, then the extended length 19 - 17 = 2, which the decoder adds to its
        // base 18 to get 20.
        global::Melronor.Export.Abstractions.DwgAc1032Internal.WriteOpCode(dest, 0, length - 1, 17);
      }
      int j = length - 1;
      for (int i = 0; i <= j; i++)
      {
        dest.WriteByte(source[currOffset.contents + i]);
      }
    }
  }

  /// <summary>
  /// Emits one back-reference of compLen bytes, matchDist0 bytes back, in one of three layouts that
  /// decompressLz77Ac18 takes apart. litMask values 0..3 go into the low two bits of the first
  /// offset byte and tell the decoder how many literal bytes follow the match.
  /// </summary>
  internal static void WriteMatchRecord(global::System.IO.MemoryStream dest, int matchDist0, int compLen, int litMask)
  {
    int num = matchDist0;
    int num2 = 0;
    int num3 = 0;
    // Short form only for compLen under 15 and distances up to 1024. Anything longer or farther
    // uses a two-byte offset after an opcode byte of 32 or 16.
    if (compLen >= 15 || num > 1024)
    {
      // Distances up to 16384 use opcode 32 and store distance - 1. Lengths up to 33 fit in the
      // opcode byte, and longer ones spill into an extended length.
      if (num <= 16384)
      {
        num -= 1;
        global::Melronor.Export.Abstractions.DwgAc1032Internal.WriteOpCode(dest, 32, compLen, 33);
      }
      else
      {
        // Farther distances use opcode 16 and store distance - 16384. Bit 14 of that remainder
        // moves into opcode bit 3, and the decoder adds 16384 back.
        num -= 16384;
        global::Melronor.Export.Abstractions.DwgAc1032Internal.WriteOpCode(dest, 16 | num >> 11 & 8, compLen, 9);
      }
      // The first offset byte holds the low six offset bits shifted left by two; the byte cast
      // drops the rest. The second byte holds the offset from bit 6 up, so the decoder rebuilds
      // (b1 >> 2) | (b2 << 6).
      num2 = (num & 255) << 2;
      num3 = num >> 6;
    }
    else
    {
      num -= 1;
      // Short form: compLen + 1 goes in the high nibble, the low two offset bits in bits 2-3, and
      // the rest of the offset in the next byte. For compLen 5 and distance 10 (stored 9): byte1 =
      // 0x60 | 0x04 = 0x64 and byte2 = 2. The decoder gets length 6 - 1 = 5 and offset (1 | 8) + 1
      // = 10.
      num2 = compLen + 1 << 4 | (num & 3) << 2;
      num3 = num >> 2;
    }
    // A litMask of 4 or more is left out of the record entirely, so the low two bits stay zero.
    if (litMask < 4)
    {
      num2 |= litMask;
    }
    dest.WriteByte((byte)num2);
    dest.WriteByte((byte)num3);
  }

  /// <summary>
  /// Looks for an earlier copy of the bytes at currPosition, using block as a hash table of
  /// last-seen positions. It returns Some(length, distance) for a match of three or more bytes, and
  /// None otherwise. Each call records currPosition in the slot it examined, except when a second
  /// probe fails and it stores there instead. source[pos..pos+3] is read unconditionally, so at
  /// least four bytes must remain.
  /// </summary>
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, int>> FindLzMatch(byte[] source, int offset, int[] block, int totalOffset, global::Microsoft.FSharp.Core.FSharpRef<int> currPosition, global::Microsoft.FSharp.Core.Unit unitVar0)
  {
    // Mixes four bytes into one integer with shifts and xors, so positions starting with the same
    // four bytes land in the same slot.
    int num = ((((int)source[currPosition.contents + 3] << 6 ^ (int)source[currPosition.contents + 2]) << 5 ^ (int)source[currPosition.contents + 1]) << 5 ^ (int)source[currPosition.contents]);
    // Addition binds tighter than &, so the index is (num + (num >> 5)) & 32767. It always lies in
    // 0..32767, and block needs at least 32768 entries.
    int num2 = num + (num >> 5) & 32767;
    int num3 = block[num2];
    int num4 = currPosition.contents - num3;
    bool flag = false;
    // A candidate counts only if it lies at or after offset and within 49151 bytes. That is the
    // farthest distance the 16-plus-opcode layout can express: 16384 plus a 15-bit remainder.
    if (num3 >= offset && num4 <= 49151)
    {
      // For distances over 1024, a mismatch in the fourth byte triggers a second probe at a slot
      // derived from the first index.
      if (num4 > 1024 && source[currPosition.contents + 3] != source[num3 + 3])
      {
        num2 = (num2 & 2047 ^ 16415);
        num3 = block[num2];
        num4 = currPosition.contents - num3;
        // If the second candidate also fails the range or fourth-byte test, it is replaced by the
        // current position and the search gives up.
        if (!(num3 >= offset && num4 <= 49151 && (num4 <= 1024 || source[currPosition.contents + 3] == source[num3 + 3])))
        {
          block[num2] = currPosition.contents;
          flag = true;
        }
      }
      // Confirms the first three bytes really match, since a shared slot proves nothing by itself.
      if (!flag && (int)source[currPosition.contents] == (int)source[num3] && (int)source[currPosition.contents + 1] == (int)source[num3 + 1] && (int)source[currPosition.contents + 2] == (int)source[num3 + 2])
      {
        int num5 = 3;
        int num6 = num3 + 3;
        int num7 = currPosition.contents + 3;
        // Extends the match byte by byte up to totalOffset, which bounds reads on the current
        // side. Overlapping copies are fine because the decoder also copies one byte at a time.
        while (num7 < totalOffset && (int)source[num6] == (int)source[num7])
        {
          num5++;
          num6++;
          num7++;
        }
        // The slot is updated to the current position, so the next search finds the nearest
        // occurrence rather than an older one.
        block[num2] = currPosition.contents;
        return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, int>>.Some(new global::System.Tuple<int, int>(num5, num4));
      }
      else if (!flag)
      {
        block[num2] = currPosition.contents;
        return null;
      }
      else
      {
        return null;
      }
    }
    else
    {
      block[num2] = currPosition.contents;
      return null;
    }
  }

  /// <summary>
  /// Reads an extended length written by WriteExtendedLength and adds initial. It adds 255 for each
  /// zero byte and then the first nonzero byte, advancing the shared cursor. Bytes 0, 0, 90 with
  /// initial 18 give 18 + 510 + 90 = 618. It assumes a nonzero byte arrives before the array ends.
  /// </summary>
  internal static int ReadExtendedLength(byte[] compressed, global::Microsoft.FSharp.Core.FSharpRef<int> sp, int initial)
  {
    int num = initial;
    int num2 = (int)compressed[sp.contents];
    sp.contents++;
    while (num2 == 0)
    {
      num += 255;
      num2 = (int)compressed[sp.contents];
      sp.contents++;
    }
    return num + num2;
  }

  /// <summary>
  /// Copies count bytes from compressed to dst, advancing both shared cursors. A byte is skipped
  /// when either the output is full or the input is used up, so bad lengths stop the copying but
  /// never raise an exception.
  /// </summary>
  internal static void CopyLiteralBytes(byte[] compressed, int decompressedSize, byte[] dst, global::Microsoft.FSharp.Core.FSharpRef<int> sp, global::Microsoft.FSharp.Core.FSharpRef<int> dp, int count)
  {
    int j = count - 1;
    for (int i = 0; i <= j; i++)
    {
      if (dp.contents < decompressedSize && sp.contents < compressed.Length)
      {
        dst[dp.contents] = compressed[sp.contents];
        dp.contents++;
        sp.contents++;
      }
    }
  }

  /// <summary>
  /// Decodes data in the layout the writer methods above produce into an array of exactly
  /// decompressedSize bytes. Any part the stream does not fill stays zero. Decoding stops at opcode
  /// 17, at any opcode below 16, or when input runs out. Literal runs, matches and trailing
  /// literals all move the same two FSharpRef cursors: fSharpRef over the input and fSharpRef2 over
  /// the output.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  internal static byte[] decompressLz77Ac18(byte[] compressed, int decompressedSize)
  {
    byte[] array = global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<byte>(decompressedSize);
    global::Microsoft.FSharp.Core.FSharpRef<int> fSharpRef = new global::Microsoft.FSharp.Core.FSharpRef<int>(0);
    global::Microsoft.FSharp.Core.FSharpRef<int> fSharpRef2 = new global::Microsoft.FSharp.Core.FSharpRef<int>(0);
    // Empty input returns the all-zero array without reading anything.
    if (compressed.Length > 0)
    {
      int b = compressed[fSharpRef.contents];
      fSharpRef.contents++;
      // A first byte with a zero high nibble opens a literal run. A nonzero low nibble gives
      // length nibble + 3 (4..18), and a zero low nibble means an extended length on top of 18.
      // Either way the opcode after the run is loaded into b.
      if ((int)(b & 240) == 0)
      {
        int num;
        if ((int)(b & 15) == 0)
        {
          num = global::Melronor.Export.Abstractions.DwgAc1032Internal.ReadExtendedLength(compressed, fSharpRef, 18);
        }
        else
        {
          num = (int)(b & 15) + 3;
        }
        int count = num;
        global::Melronor.Export.Abstractions.DwgAc1032Internal.CopyLiteralBytes(compressed, decompressedSize, array, fSharpRef, fSharpRef2, count);
        if (fSharpRef.contents < compressed.Length)
        {
          b = compressed[fSharpRef.contents];
          fSharpRef.contents++;
        }
      }
      bool terminateAc = false;
      // The cursors may reach the array ends without failing the test. Reads past the input inside
      // a branch are left to the array bounds check, and the copy guards below keep the output
      // inside its array.
      while (!terminateAc && fSharpRef.contents <= compressed.Length && fSharpRef2.contents <= decompressedSize)
      {
        // Byte 17 is the end marker; it never reaches the opcode branches.
        if (b == 17)
        {
          terminateAc = true;
        }
        else
        {
          int num2 = 0;
          int matchOffset = 0;
          int num3;
          int num4;
          if (b >= 64)
          {
            // Short form, 64..255: high nibble minus one is the length (3..14). Bits 2-3 of b and
            // the next byte give offset - 1. The low two bits of b still hold the trailing-literal
            // count for use below.
            num2 = ((int)(b & 240) >> 4) - 1;
            num3 = (int)compressed[fSharpRef.contents];
            fSharpRef.contents++;
            matchOffset = (b >> 2 & 3 | num3 << 2);
            matchOffset++;
          }
          else if (b >= 32)
          {
            // Opcode 32..63: five length bits, plus 2, or an extended length on top of 33 when
            // they are zero. Two offset bytes follow.
            num2 = (int)(b & 31);
            if (num2 == 0)
            {
              num2 = global::Melronor.Export.Abstractions.DwgAc1032Internal.ReadExtendedLength(compressed, fSharpRef, 33);
            }
            else
            {
              num2 += 2;
            }
            num3 = (int)compressed[fSharpRef.contents];
            num4 = (int)compressed[fSharpRef.contents + 1];
            fSharpRef.contents += 2;
            matchOffset = (num3 >> 2 | num4 << 6) + 1;
            // b now takes the first offset byte, because its low two bits carry the
            // trailing-literal count for this record.
            b = (byte)num3;
          }
          else if (b >= 16)
          {
            // Opcode 16..31: three length bits, plus 2, or an extended length on top of 9 when
            // they are zero.
            num2 = (int)(b & 7);
            if (num2 == 0)
            {
              num2 = global::Melronor.Export.Abstractions.DwgAc1032Internal.ReadExtendedLength(compressed, fSharpRef, 9);
            }
            else
            {
              num2 += 2;
            }
            // Opcode bit 3 becomes offset bit 14, and the fixed 16384 added below restores what
            // the writer took away.
            num3 = ((int)(b & 8) << 11);
            num4 = (int)compressed[fSharpRef.contents];
            int num5 = (int)compressed[fSharpRef.contents + 1];
            fSharpRef.contents += 2;
            matchOffset = (num3 + (num4 >> 2 | num5 << 6) + 16384);
            b = (byte)num4;
          }
          else
          {
            // Bytes 0..15 reaching this point mean nothing to the match decoder, so decoding stops
            // here.
            terminateAc = true;
          }
          if (!terminateAc)
          {
            // Start of the copy source in the output. Copying goes one byte at a time, so when the
            // distance is shorter than the length the copy repeats bytes it has just written.
            // Distance 1 with length 4 repeats the last byte four times.
            int num6 = fSharpRef2.contents - matchOffset;
            int j = num2 - 1;
            for (int k = 0; k <= j; k++)
            {
              // Copies that would read before the start of the output or past the bytes already
              // written, or write past decompressedSize, are skipped rather than raising an
              // exception.
              if (fSharpRef2.contents < decompressedSize && num6 + k >= 0 && num6 + k < fSharpRef2.contents)
              {
                array[fSharpRef2.contents] = array[num6 + k];
                fSharpRef2.contents++;
              }
            }
            // One to three literal bytes follow directly after the match, and the byte after them
            // is the next opcode.
            int num7 = b & 3;
            if (num7 > 0)
            {
              global::Melronor.Export.Abstractions.DwgAc1032Internal.CopyLiteralBytes(compressed, decompressedSize, array, fSharpRef, fSharpRef2, num7);
              if (fSharpRef.contents < compressed.Length)
              {
                b = compressed[fSharpRef.contents];
                fSharpRef.contents++;
              }
              else
              {
                terminateAc = true;
              }
            }
            else if (fSharpRef.contents < compressed.Length)
            {
              // With no trailing literals, the next byte may itself be a literal-run opcode (zero
              // high nibble), decoded the same way as the leading run before the loop.
              b = compressed[fSharpRef.contents];
              fSharpRef.contents++;
              if ((int)(b & 240) == 0)
              {
                int num8;
                if ((int)(b & 15) == 0)
                {
                  num8 = global::Melronor.Export.Abstractions.DwgAc1032Internal.ReadExtendedLength(compressed, fSharpRef, 18);
                }
                else
                {
                  num8 = (int)(b & 15) + 3;
                }
                int count2 = num8;
                global::Melronor.Export.Abstractions.DwgAc1032Internal.CopyLiteralBytes(compressed, decompressedSize, array, fSharpRef, fSharpRef2, count2);
                if (fSharpRef.contents < compressed.Length)
                {
                  b = compressed[fSharpRef.contents];
                  fSharpRef.contents++;
                }
                else
                {
                  terminateAc = true;
                }
              }
            }
            else
            {
              terminateAc = true;
            }
          }
        }
      }
    }
    return array;
  }

  /// <summary>
  /// Orders two pages by DecompressedSize, then PageSize, Checksum and Oda, returning -1, 0 or 1 at
  /// the first field that differs. It is the tail of the ordering chain that CompareTo starts.
  /// </summary>
  internal static int CompareDecompressedOrder(LocalSectionPage @this, LocalSectionPage obj, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
    ulong num = @this.DecompressedSizeValue;
    ulong num2 = obj.DecompressedSizeValue;
    // Builds the sign as (a > b) - (a < b) rather than subtracting, which cannot overflow for
    // these unsigned and 64-bit fields.
    int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
    if (num3 < 0)
    {
      return num3;
    }
    else if (num3 > 0)
    {
      return num3;
    }
    else
    {
      gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      long num4 = @this.PageSizeValue;
      long num5 = obj.PageSizeValue;
      int num6 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
      if (num6 < 0)
      {
        return num6;
      }
      else if (num6 > 0)
      {
        return num6;
      }
      else
      {
        gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        num = @this.ChecksumValue;
        num2 = obj.ChecksumValue;
        int num7 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
        if (num7 < 0)
        {
          return num7;
        }
        else if (num7 > 0)
        {
          return num7;
        }
        else
        {
          gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          uint num8 = @this.OdaValue;
          uint num9 = obj.OdaValue;
          return ((num8 > num9) ? 1 : 0) - ((num8 < num9) ? 1 : 0);
        }
      }
    }
  }

  /// <summary>
  /// Continues the chain CompareTo starts after PageNumber and SectionMap: Offset, Seeker, Size and
  /// CompressedSize, then hands ties on to CompareDecompressedOrder. Together the chain compares
  /// all ten fields in declaration order.
  /// </summary>
  internal static int CompareStorageOrder(LocalSectionPage @this, LocalSectionPage obj, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
    ulong num = @this.OffsetValue;
    ulong num2 = obj.OffsetValue;
    int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
    if (num3 < 0)
    {
      return num3;
    }
    else if (num3 > 0)
    {
      return num3;
    }
    else
    {
      gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      long num4 = @this.SeekerValue;
      long num5 = obj.SeekerValue;
      int num6 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
      if (num6 < 0)
      {
        return num6;
      }
      else if (num6 > 0)
      {
        return num6;
      }
      else
      {
        gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        num4 = @this.SizeValue;
        num5 = obj.SizeValue;
        int num7 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
        if (num7 < 0)
        {
          return num7;
        }
        else if (num7 > 0)
        {
          return num7;
        }
        else
        {
          gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          num = @this.CompressedSizeValue;
          num2 = obj.CompressedSizeValue;
          int num8 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
          if (num8 < 0)
          {
            return num8;
          }
          else if (num8 > 0)
          {
            return num8;
          }
          else
          {
            return global::Melronor.Export.Abstractions.DwgAc1032Internal.CompareDecompressedOrder((LocalSectionPage)@this, (LocalSectionPage)obj, (global::Microsoft.FSharp.Core.Unit)null);
          }
        }
      }
    }
  }

  /// <summary>
  /// Same field order and result as CompareDecompressedOrder. It is the tail of the chain for
  /// CompareTo(object, IComparer), which ignores the comparer it is given.
  /// </summary>
  internal static int CompareDecompressedKeys(LocalSectionPage @this, LocalSectionPage objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    ulong num = @this.DecompressedSizeValue;
    ulong num2 = objTemp.DecompressedSizeValue;
    int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
    if (num3 < 0)
    {
      return num3;
    }
    else if (num3 > 0)
    {
      return num3;
    }
    else
    {
      long num4 = @this.PageSizeValue;
      long num5 = objTemp.PageSizeValue;
      int num6 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
      if (num6 < 0)
      {
        return num6;
      }
      else if (num6 > 0)
      {
        return num6;
      }
      else
      {
        num = @this.ChecksumValue;
        num2 = objTemp.ChecksumValue;
        int num7 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
        if (num7 < 0)
        {
          return num7;
        }
        else if (num7 > 0)
        {
          return num7;
        }
        else
        {
          uint num8 = @this.OdaValue;
          uint num9 = objTemp.OdaValue;
          return ((num8 > num9) ? 1 : 0) - ((num8 < num9) ? 1 : 0);
        }
      }
    }
  }

  /// <summary>
  /// Same field order as CompareStorageOrder, ending in CompareDecompressedKeys, for the IComparer
  /// overload.
  /// </summary>
  internal static int CompareStorageKeys(LocalSectionPage @this, LocalSectionPage objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    ulong num = @this.OffsetValue;
    ulong num2 = objTemp.OffsetValue;
    int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
    if (num3 < 0)
    {
      return num3;
    }
    else if (num3 > 0)
    {
      return num3;
    }
    else
    {
      long num4 = @this.SeekerValue;
      long num5 = objTemp.SeekerValue;
      int num6 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
      if (num6 < 0)
      {
        return num6;
      }
      else if (num6 > 0)
      {
        return num6;
      }
      else
      {
        num4 = @this.SizeValue;
        num5 = objTemp.SizeValue;
        int num7 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
        if (num7 < 0)
        {
          return num7;
        }
        else if (num7 > 0)
        {
          return num7;
        }
        else
        {
          num = @this.CompressedSizeValue;
          num2 = objTemp.CompressedSizeValue;
          int num8 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
          if (num8 < 0)
          {
            return num8;
          }
          else if (num8 > 0)
          {
            return num8;
          }
          else
          {
            return global::Melronor.Export.Abstractions.DwgAc1032Internal.CompareDecompressedKeys((LocalSectionPage)@this, (LocalSectionPage)objTemp, (global::Microsoft.FSharp.Core.Unit)null);
          }
        }
      }
    }
  }

  /// <summary>
  /// Folds all ten page fields into one hash, from Oda back to PageNumber, mixing each with num =
  /// constant + field + (num &lt;&lt; 6) + (num &gt;&gt; 2). A 64-bit field is first reduced to 32
  /// bits by xoring its two halves, so values differing only in a way that cancels under that xor
  /// hash alike.
  /// </summary>
  internal static int GetLocalPageHash(LocalSectionPage @this, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = 0;
    num = -1640531527 + (int)@this.OdaValue + (num << 6) + (num >> 2);
    ulong num2 = @this.ChecksumValue;
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    long num3 = @this.PageSizeValue;
    num = -1640531527 + (((int)num3 ^ (int)(num3 >> 32)) + ((num << 6) + (num >> 2)));
    num2 = @this.DecompressedSizeValue;
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    num2 = @this.CompressedSizeValue;
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    num3 = @this.SizeValue;
    num = -1640531527 + (((int)num3 ^ (int)(num3 >> 32)) + ((num << 6) + (num >> 2)));
    num3 = @this.SeekerValue;
    num = -1640531527 + (((int)num3 ^ (int)(num3 >> 32)) + ((num << 6) + (num >> 2)));
    num2 = @this.OffsetValue;
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    // The two int fields enter without folding, and PageNumber is mixed in last.
    num = -1640531527 + @this.SectionMapValue + (num << 6) + (num >> 2);
    return -1640531527 + @this.PageNumberValue + (num << 6) + (num >> 2);
  }

  /// <summary>
  /// Checks every page field except PageNumber, stopping at the first that differs.
  /// LocalSectionPage.Equals(obj, comp) calls it only after comparing PageNumber itself.
  /// </summary>
  internal static bool EqualsExceptPageNumber(LocalSectionPage @this, LocalSectionPage obj, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    if (@this.SectionMapValue == obj.SectionMapValue)
    {
      if (@this.OffsetValue == obj.OffsetValue)
      {
        if (@this.SeekerValue == obj.SeekerValue)
        {
          if (@this.SizeValue == obj.SizeValue)
          {
            if (@this.CompressedSizeValue == obj.CompressedSizeValue)
            {
              if (@this.DecompressedSizeValue == obj.DecompressedSizeValue)
              {
                if (@this.PageSizeValue == obj.PageSizeValue)
                {
                  if (@this.ChecksumValue == obj.ChecksumValue)
                  {
                    return @this.OdaValue == obj.OdaValue;
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Field-by-field equality over all ten fields in declaration order; this is the check used by
  /// the typed Equals.
  /// </summary>
  internal static bool EqualsAllFields(LocalSectionPage @this, LocalSectionPage obj, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    if (@this.PageNumberValue == obj.PageNumberValue)
    {
      if (@this.SectionMapValue == obj.SectionMapValue)
      {
        if (@this.OffsetValue == obj.OffsetValue)
        {
          if (@this.SeekerValue == obj.SeekerValue)
          {
            if (@this.SizeValue == obj.SizeValue)
            {
              if (@this.CompressedSizeValue == obj.CompressedSizeValue)
              {
                if (@this.DecompressedSizeValue == obj.DecompressedSizeValue)
                {
                  if (@this.PageSizeValue == obj.PageSizeValue)
                  {
                    if (@this.ChecksumValue == obj.ChecksumValue)
                    {
                      return @this.OdaValue == obj.OdaValue;
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Hashes a section descriptor from the pages list back to Name, with the same mixing step as
  /// GetLocalPageHash. The list is hashed through F# generic hashing with the given comparer; the
  /// other fields ignore the comparer.
  /// </summary>
  internal static int GetSectionDescriptorHash(global::System.Collections.IEqualityComparer comp, SectionDescriptor @this, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = 0;
    num = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Collections.Generic.List<LocalSectionPage>>(comp, (global::System.Collections.Generic.List<LocalSectionPage>)@this.PagesList) + (num << 6) + (num >> 2);
    num = -1640531527 + @this.PageCountValue + (num << 6) + (num >> 2);
    num = -1640531527 + @this.CompressedCodeValue + (num << 6) + (num >> 2);
    ulong num2 = @this.DecompressedSizeValue;
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    num2 = @this.CompressedSizeValue;
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    num = -1640531527 + @this.SectionIdValue + (num << 6) + (num >> 2);
    string obj = @this.NameValue;
    int num3 = num;
    int num4;
    // A null Name adds 0. Otherwise string.GetHashCode is used, which in .NET Core is randomized
    // per process, so these hashes are only comparable within one run.
    if (obj == null)
    {
      num4 = 0;
    }
    else
    {
      num4 = obj.GetHashCode();
    }
    num = -1640531527 + num4 + (num3 << 6) + (num3 >> 2);
    return num;
  }

  /// <summary>
  /// Bit-level writer over a growable MemoryStream. Bits are packed from the most significant bit
  /// down into lastByte, and the byte is written to Buffer only when all eight bits are filled.
  /// Until then the partial byte lives in lastByte, not in the stream. Call WriteSpearShift before
  /// reading the bytes, or the last partial byte is missing.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  internal class DwgBitStream
  {
    internal global::System.IO.MemoryStream Buffer = new global::System.IO.MemoryStream();

    /// <summary>
    /// Number of bits already placed in lastByte, 0..7; 0 means the next write starts a fresh byte.
    /// </summary>
    internal int bitShift;

    /// <summary>
    /// Pending partial byte. Only its top bitShift bits are meaningful, and the rest must be zero
    /// so later ORs fill them correctly.
    /// </summary>
    internal byte lastByte;

    internal global::System.IO.MemoryStream Stream
    {
      get
      {
        return this.Buffer;
      }
    }

    /// <summary>
    /// Bit offset of the next write. It counts flushed bytes before the stream position plus the
    /// bits still pending in lastByte, so after 3 full bytes and 5 pending bits it is 29.
    /// </summary>
    internal long PositionInBits
    {
      get
      {
        return this.Buffer.Position * 8L + this.bitShift;
      }
    }

    /// <summary>
    /// Rewinds to zero, clears the pending bits and truncates, leaving the stream ready to be
    /// reused.
    /// </summary>
    internal void ResetStream()
    {
      this.Buffer.Position = 0L;
      this.resetShift();
      this.Buffer.SetLength(0L);
    }

    /// <summary>
    /// Writes one bit at position 7 - bitShift of the pending byte. Writing 1, 0, 1 into a fresh
    /// byte leaves lastByte = 0b10100000 with bitShift 3. The eighth bit lands in bit 0, and then
    /// the byte is flushed and the state cleared.
    /// </summary>
    internal void WriteBit(bool value)
    {
      if (this.bitShift < 7)
      {
        if (value)
        {
          this.lastByte = (byte)(this.lastByte | (byte)(1 << (7 - this.bitShift)));
        }
        this.bitShift++;
        return;
      }
      if (value)
      {
        this.lastByte = (byte)(this.lastByte | 1);
      }
      this.Buffer.WriteByte(this.lastByte);
      this.resetShift();
    }

    /// <summary>
    /// Writes the low two bits of value. With room for both, they go straight into the pending
    /// byte; at bitShift 6 they finish the byte. At bitShift 7 the pair straddles two bytes: its
    /// high bit ends the current byte and its low bit starts the next one at bit 7, leaving
    /// bitShift 1.
    /// </summary>
    internal void Write2Bits(byte value)
    {
      byte bits = (byte)(value & 3);
      if (this.bitShift < 6)
      {
        this.lastByte = (byte)(this.lastByte | (byte)(bits << (6 - this.bitShift)));
        this.bitShift += 2;
        return;
      }
      if (this.bitShift == 6)
      {
        this.lastByte = (byte)(this.lastByte | bits);
        this.Buffer.WriteByte(this.lastByte);
        this.resetShift();
        return;
      }
      this.lastByte = (byte)(this.lastByte | (byte)(bits >> 1));
      this.Buffer.WriteByte(this.lastByte);
      this.lastByte = (byte)(bits << 7);
      this.bitShift = 1;
    }

    /// <summary>
    /// Writes bits 2, 1 and 0 of value, in that order, through WriteBit; higher bits are ignored.
    /// </summary>
    internal void Write3Bits(byte value)
    {
      this.WriteBit((value & 4) != 0);
      this.WriteBit((value & 2) != 0);
      this.WriteBit((value & 1) != 0);
    }

    /// <summary>
    /// Writes a full byte at any bit alignment without changing bitShift. If aligned it goes
    /// straight to the stream. Otherwise the pending bits plus the value's high bits are flushed,
    /// and its low bits become the new pending byte. At bitShift 3 with lastByte 0b10100000,
    /// writing 0xFF emits 0b10111111 and leaves 0b11100000 pending.
    /// </summary>
    internal void WriteByte(byte value)
    {
      if (this.bitShift == 0)
      {
        this.Buffer.WriteByte(value);
        return;
      }
      int remaining = 8 - this.bitShift;
      this.Buffer.WriteByte((byte)(this.lastByte | (byte)(value >> this.bitShift)));
      this.lastByte = (byte)(value << remaining);
    }

    /// <summary>
    /// Writes count bytes from arr starting at offset. When aligned this is one stream write;
    /// otherwise each byte is split across two output bytes exactly as in WriteByte.
    /// </summary>
    internal void WriteBytes(byte[] arr, int offset, int count)
    {
      if (this.bitShift == 0)
      {
        this.Buffer.Write(arr, offset, count);
        return;
      }
      int remaining = 8 - this.bitShift;
      int last = offset + count - 1;
      for (int i = offset; i <= last; i++)
      {
        byte value = arr[i];
        this.Buffer.WriteByte((byte)(this.lastByte | (byte)(value >> this.bitShift)));
        this.lastByte = (byte)(value << remaining);
      }
    }

    internal void WriteBytesAll(byte[] arr)
    {
      this.WriteBytes(arr, 0, arr.Length);
    }

    /// <summary>
    /// The raw writers take their bytes from BitConverter in the machine's byte order, which is
    /// little-endian on the usual .NET platforms.
    /// </summary>
    internal void WriteRawShort(short value)
    {
      byte[] bytes = global::System.BitConverter.GetBytes(value);
      this.WriteBytes(bytes, 0, bytes.Length);
    }

    internal void WriteRawUShort(ushort value)
    {
      byte[] bytes = global::System.BitConverter.GetBytes(value);
      this.WriteBytes(bytes, 0, bytes.Length);
    }

    internal void WriteRawInt(int value)
    {
      byte[] bytes = global::System.BitConverter.GetBytes(value);
      this.WriteBytes(bytes, 0, bytes.Length);
    }

    internal void WriteRawLong(long value)
    {
      byte[] bytes = global::System.BitConverter.GetBytes((int)value);
      this.WriteBytes(bytes, 0, bytes.Length);
    }

    internal void WriteRawDouble(double value)
    {
      byte[] bytes = global::System.BitConverter.GetBytes(value);
      this.WriteBytes(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Two raw doubles, x then y, 16 bytes with no prefix bits.
    /// </summary>
    internal void Write2RawDouble(double x, double y)
    {
      this.WriteRawDouble(x);
      this.WriteRawDouble(y);
    }

    /// <summary>
    /// Writes a short with a 2-bit size code: 2 for zero, 1 plus one byte for 1..255, 3 for exactly
    /// 256 with no payload, and 0 plus two little-endian bytes otherwise. Negative values always
    /// take the full form: 300 becomes code 0, then 0x2C and 0x01.
    /// </summary>
    internal void WriteBitShort(short value)
    {
      if (value == 0)
      {
        this.Write2Bits(2);
        return;
      }
      if (value > 0 && value < 256)
      {
        this.Write2Bits(1);
        this.WriteByte((byte)value);
        return;
      }
      if (value == 256)
      {
        this.Write2Bits(3);
        return;
      }
      this.Write2Bits(0);
      this.WriteByte((byte)(value & 255));
      this.WriteByte((byte)(value >> 8 & 255));
    }

    /// <summary>
    /// Same scheme for a 32-bit int without the 256 shortcut. Zero costs 2 bits, 1..255 costs 10
    /// bits, and anything else, negatives included, costs 34 bits written low byte first.
    /// </summary>
    internal void WriteBitLong(int value)
    {
      if (value == 0)
      {
        this.Write2Bits(2);
        return;
      }
      if (value > 0 && value < 256)
      {
        this.Write2Bits(1);
        this.WriteByte((byte)value);
        return;
      }
      this.Write2Bits(0);
      this.WriteByte((byte)(value & 255));
      this.WriteByte((byte)(value >> 8 & 255));
      this.WriteByte((byte)(value >> 16 & 255));
      this.WriteByte((byte)(value >> 24 & 255));
    }

    /// <summary>
    /// Writes a 3-bit byte count, then that many bytes low byte first, counting only up to the
    /// highest nonzero byte. 0x1234 gives count 2, then 0x34 and 0x12; zero gives count 0 and no
    /// payload.
    /// </summary>
    internal void WriteBitLongLong(long value)
    {
      byte count = 0;
      ulong remaining = (ulong)value;
      while (remaining != 0UL)
      {
        remaining >>= 8;
        count++;
      }
      // Write3Bits keeps only the low three bits of the count.
      this.Write3Bits(count);
      remaining = (ulong)value;
      for (int i = 0; i < count; i++)
      {
        this.WriteByte((byte)(remaining & 255UL));
        remaining >>= 8;
      }
    }

    /// <summary>
    /// Writes a double with a 2-bit code: 2 for zero (negative zero included, since it compares
    /// equal), 1 for exactly 1.0, and 0 followed by the eight raw bytes otherwise.
    /// </summary>
    internal void WriteBitDouble(double value)
    {
      if (value == 0.0)
      {
        this.Write2Bits(2);
        return;
      }
      if (value == 1.0)
      {
        this.Write2Bits(1);
        return;
      }
      this.Write2Bits(0);
      this.WriteRawDouble(value);
    }

    internal void Write2BitDouble(double x, double y)
    {
      this.WriteBitDouble(x);
      this.WriteBitDouble(y);
    }

    internal void Write3BitDouble(double x, double y, double z)
    {
      this.WriteBitDouble(x);
      this.WriteBitDouble(y);
      this.WriteBitDouble(z);
    }

    /// <summary>
    /// Writes a single 1 bit for zero thickness. Any other value is a 0 bit followed by a full
    /// bit-double.
    /// </summary>
    internal void WriteBitThickness(double thickness)
    {
      if (thickness == 0.0)
      {
        this.WriteBit(true);
        return;
      }
      this.WriteBit(false);
      this.WriteBitDouble(thickness);
    }

    /// <summary>
    /// Writes a single 1 bit when the vector is exactly (0, 0, 1). Anything else is a 0 bit
    /// followed by three bit-doubles.
    /// </summary>
    internal void WriteBitExtrusion(double nx, double ny, double nz)
    {
      if (nx == 0.0 && ny == 0.0 && nz == 1.0)
      {
        this.WriteBit(true);
        return;
      }
      this.WriteBit(false);
      this.Write3BitDouble(nx, ny, nz);
    }

    /// <summary>
    /// Writes target relative to a default: code 0 when equal, and otherwise as few of target's
    /// bytes as the default lets it drop. Matching bytes are counted from index 7 down, which on a
    /// little-endian machine is the sign-and-exponent end. Four or more matching high bytes write
    /// code 1 and bytes 0..3; two or three write code 2 and then bytes 4, 5, 0, 1, 2, 3; fewer
    /// write code 3 and all eight bytes.
    /// </summary>
    internal void WriteBitDoubleWithDefault(double target, double defaultVal)
    {
      if (target == defaultVal)
      {
        this.Write2Bits(0);
        return;
      }
      byte[] targetBytes = global::System.BitConverter.GetBytes(target);
      byte[] defaultBytes = global::System.BitConverter.GetBytes(defaultVal);
      int sameCount = 0;
      int i = 7;
      // Counting stops at the first differing byte from the top, so matches lower down do not
      // count.
      while (i >= 0 && targetBytes[i] == defaultBytes[i])
      {
        sameCount++;
        i--;
      }
      if (sameCount >= 4)
      {
        this.Write2Bits(1);
        this.WriteBytes(targetBytes, 0, 4);
        return;
      }
      if (sameCount >= 2)
      {
        this.Write2Bits(2);
        this.WriteByte(targetBytes[4]);
        this.WriteByte(targetBytes[5]);
        // Code 2 puts bytes 4 and 5 first, then bytes 0..3; the reader must expect that order.
        this.WriteByte(targetBytes[0]);
        this.WriteByte(targetBytes[1]);
        this.WriteByte(targetBytes[2]);
        this.WriteByte(targetBytes[3]);
        return;
      }
      this.Write2Bits(3);
      this.WriteBytes(targetBytes, 0, targetBytes.Length);
    }

    /// <summary>
    /// Applies the default-relative encoding to each coordinate on its own, X then Y.
    /// </summary>
    internal void Write2BitDoubleWithDefault(global::System.Tuple<double, double> point, global::System.Tuple<double, double> defaultPoint)
    {
      this.WriteBitDoubleWithDefault(point.Item1, defaultPoint.Item1);
      this.WriteBitDoubleWithDefault(point.Item2, defaultPoint.Item2);
    }

    /// <summary>
    /// Writes an object type with a 2-bit code: 0 plus one byte for values up to 255, 1 plus value
    /// - 496 for 496..751 (500 gives code 1 and byte 4), and 2 plus a raw two-byte short otherwise.
    /// Negative values also pass the first test and keep only their low byte.
    /// </summary>
    internal void WriteObjectType(short value)
    {
      if (value <= 255)
      {
        this.Write2Bits(0);
        this.WriteByte((byte)value);
        return;
      }
      if (value >= 496 && value <= 751)
      {
        this.Write2Bits(1);
        this.WriteByte((byte)(value - 496));
        return;
      }
      this.Write2Bits(2);
      this.WriteRawShort(value);
    }

    /// <summary>
    /// Writes a UTF-16 string as a bit-short count of UTF-16 code units, then the Encoding.Unicode
    /// (UTF-16 little-endian) bytes. The count is cast to short, so a string longer than 32767
    /// units produces a wrong count. Null and empty both write count 0 with no payload.
    /// </summary>
    internal void WriteVariableText(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        this.WriteBitShort(0);
        return;
      }
      this.WriteBitShort((short)value.Length);
      byte[] bytes = global::System.Text.Encoding.Unicode.GetBytes(value);
      this.WriteBytes(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Writes a raw ushort holding the length plus one for the terminator, then the UTF-16
    /// little-endian text and two zero bytes. Null is written as an empty string: count 1, then
    /// just the terminator.
    /// </summary>
    internal void WriteTextUnicodeNullTerm(string value)
    {
      string text = value ?? "";
      this.WriteRawUShort((ushort)(text.Length + 1));
      byte[] bytes = global::System.Text.Encoding.Unicode.GetBytes(text);
      this.WriteBytes(bytes, 0, bytes.Length);
      this.WriteByte(0);
      this.WriteByte(0);
    }

    /// <summary>
    /// Writes a bit-short 0, a bit-long built from four little-endian bytes, and a trailing zero
    /// byte. The top byte is 192 for index 256, 193 for index 0, and 195 for anything else, with
    /// the index in the low byte. That top byte makes the int negative, so the bit-long always
    /// takes its full 4-byte form. Index 1 gives bytes 1, 0, 0, 195.
    /// </summary>
    internal void WriteCmColorIndex(short aciIndex)
    {
      this.WriteBitShort(0);
      byte[] colorBytes = new byte[4];
      if (aciIndex == 256)
      {
        colorBytes[3] = 192;
      }
      else if (aciIndex == 0)
      {
        colorBytes[3] = 193;
      }
      else
      {
        colorBytes[3] = 195;
        colorBytes[0] = (byte)(aciIndex & 255);
      }
      this.WriteBitLong(global::System.BitConverter.ToInt32(colorBytes, 0));
      this.WriteByte(0);
    }

    /// <summary>
    /// Writes the index as a bit-short; zero goes through the same two-bit zero code.
    /// </summary>
    internal void WriteEnColorIndex(short aciIndex)
    {
      if (aciIndex == 0)
      {
        this.WriteBitShort(0);
        return;
      }
      this.WriteBitShort(aciIndex);
    }

    /// <summary>
    /// Writes the Julian day and the milliseconds from dateToJulian as two bit-longs.
    /// </summary>
    internal void WriteDateTime(global::System.DateTime dt)
    {
      global::System.Tuple<int, int> julian = global::Melronor.Export.Abstractions.DwgAc1032Internal.dateToJulian(dt);
      this.WriteBitLong(julian.Item1);
      this.WriteBitLong(julian.Item2);
    }

    /// <summary>
    /// Writes the same day and milliseconds pair as two raw four-byte values, eight bytes in all.
    /// </summary>
    internal void Write8BitJulianDate(global::System.DateTime dt)
    {
      global::System.Tuple<int, int> julian = global::Melronor.Export.Abstractions.DwgAc1032Internal.dateToJulian(dt);
      this.WriteRawLong(julian.Item1);
      this.WriteRawLong(julian.Item2);
    }

    /// <summary>
    /// Writes a zero day count and zero milliseconds, two bits each.
    /// </summary>
    internal void WriteTimeSpanZero()
    {
      this.WriteBitLong(0);
      this.WriteBitLong(0);
    }

    /// <summary>
    /// Writes a handle reference with refCode in the high nibble (its upper bits are lost in the
    /// shift) and the byte count in the low nibble. The handle follows in as few big-endian bytes
    /// as fit, and zero adds no bytes. refCode 4 with handle 0x1A2B gives 0x42, 0x1A, 0x2B.
    /// </summary>
    internal void HandleReference(byte refCode, ulong handle)
    {
      byte code = (byte)(refCode << 4);
      if (handle == 0UL)
      {
        this.WriteByte(code);
        return;
      }
      if (handle < 256UL)
      {
        this.WriteByte((byte)(code | 1));
        this.WriteByte((byte)handle);
        return;
      }
      if (handle < 65536UL)
      {
        this.WriteByte((byte)(code | 2));
        this.WriteByte((byte)(handle >> 8));
        this.WriteByte((byte)handle);
        return;
      }
      if (handle < 16777216UL)
      {
        this.WriteByte((byte)(code | 3));
        this.WriteByte((byte)(handle >> 16));
        this.WriteByte((byte)(handle >> 8));
        this.WriteByte((byte)handle);
        return;
      }
      if (handle < 4294967296UL)
      {
        this.WriteByte((byte)(code | 4));
        this.WriteByte((byte)(handle >> 24));
        this.WriteByte((byte)(handle >> 16));
        this.WriteByte((byte)(handle >> 8));
        this.WriteByte((byte)handle);
        return;
      }
      // Handles of 2^32 or more skip counts 5 to 7 and always use all eight bytes.
      this.WriteByte((byte)(code | 8));
      for (int shift = 56; shift >= 0; shift -= 8)
      {
        this.WriteByte((byte)(handle >> shift));
      }
    }

    /// <summary>
    /// Pads the pending byte with zero bits up to the byte boundary. The last WriteBit flushes it,
    /// so afterwards bitShift is 0 and every written bit is in Buffer; when already aligned,
    /// nothing is written.
    /// </summary>
    internal void WriteSpearShift()
    {
      if (this.bitShift > 0)
      {
        for (int i = this.bitShift; i < 8; i++)
        {
          this.WriteBit(false);
        }
      }
    }

    /// <summary>
    /// Moves the write cursor to an arbitrary bit offset, usually backwards to patch earlier data.
    /// If the offset falls inside a byte, that byte's earlier bits are loaded into lastByte so
    /// later writes keep them. Positions past the end start from an empty pending byte.
    /// </summary>
    internal void SetPositionInBits(long posInBits)
    {
      long bytePosition = posInBits / 8L;
      this.bitShift = (int)(posInBits % 8L);
      this.Buffer.Position = bytePosition;
      if (this.bitShift > 0)
      {
        int current = this.Buffer.ReadByte();
        if (current < 0)
        {
          this.lastByte = 0;
        }
        else
        {
          // Keeps only the top bitShift bits; the rest of the byte will be filled by the next
          // writes, and its old tail is added back by WriteShiftValue.
          byte mask = (byte)(255 << (8 - this.bitShift) & 255);
          this.lastByte = (byte)((byte)current & mask);
        }
      }
      else
      {
        this.lastByte = 0;
      }
      // Restores the byte position after ReadByte moved it, so the next flush overwrites that same
      // byte.
      this.Buffer.Position = bytePosition;
    }

    /// <summary>
    /// Finishes a patch made in mid-stream by merging the pending high bits with the low 8 -
    /// bitShift bits already stored in the byte at the current position. Without it, the bits after
    /// the patched field would be lost; it does nothing when aligned.
    /// </summary>
    internal void WriteShiftValue()
    {
      if (this.bitShift > 0)
      {
        long position = this.Buffer.Position;
        int current = this.Buffer.ReadByte();
        byte tail;
        if (current < 0)
        {
          tail = 0;
        }
        else
        {
          tail = (byte)(current & (byte)(255 >> this.bitShift));
        }
        this.Buffer.Position = position;
        // Writes the merged byte over the old one and leaves the position one byte further on.
        this.Buffer.WriteByte((byte)(this.lastByte | tail));
      }
    }

    /// <summary>
    /// Writes a size as one, two or three raw ushorts. Values below 32768 use one ushort. Larger
    /// ones are split into 15-bit groups written high part first, with the top bit set on each
    /// lower group. 40000 writes 1 and then 7232 | 0x8000 = 40000. Values of 2^30 or more start
    /// with pos &gt;&gt; 30.
    /// </summary>
    internal void SetPositionByFlag(long pos)
    {
      if (pos >= 32768L)
      {
        if (pos >= 1073741824L)
        {
          this.WriteRawUShort((ushort)(pos >> 30 & 65535L));
          this.WriteRawUShort((ushort)(pos >> 15 & 32767L | 32768L));
        }
        else
        {
          this.WriteRawUShort((ushort)(pos >> 15 & 65535L));
        }
        this.WriteRawUShort((ushort)(pos & 32767L | 32768L));
        return;
      }
      this.WriteRawUShort((ushort)pos);
    }

    /// <summary>
    /// Clears the pending bit state without touching the stream contents or position.
    /// </summary>
    internal void resetShift()
    {
      this.bitShift = 0;
      this.lastByte = 0;
    }
  }

  /// <summary>
  /// Builds one object's data from three bit streams written side by side: main data, strings and
  /// handle references. WriteSpearShift joins them into main in that order and records where the
  /// handles begin. The caller fills all three, calls WriteSpearShift once, and then reads the
  /// result with ToByteArray.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  internal class DwgMergedWriter
  {
    internal DwgBitStream main = new DwgBitStream();

    internal DwgBitStream text = new DwgBitStream();

    internal DwgBitStream handles = new DwgBitStream();

    /// <summary>
    /// Set by SavePositionForSize; tells WriteSpearShift whether a size placeholder must be
    /// patched.
    /// </summary>
    internal bool hasSavedSizePos;

    /// <summary>
    /// Bit offset in main of the size placeholder.
    /// </summary>
    internal long savedSizePosBits;

    /// <summary>
    /// Bit offset in main where the handle data starts; valid only after WriteSpearShift.
    /// </summary>
    internal long handleStartBits;

    internal DwgBitStream Main
    {
      get
      {
        return this.main;
      }
    }

    internal DwgBitStream Text
    {
      get
      {
        return this.text;
      }
    }

    internal DwgBitStream Handles
    {
      get
      {
        return this.handles;
      }
    }

    internal long HandleStartBits
    {
      get
      {
        return this.handleStartBits;
      }
    }

    /// <summary>
    /// Clears all three streams and the saved positions so the writer can build the next object.
    /// </summary>
    internal void ResetStream()
    {
      this.main.ResetStream();
      this.text.ResetStream();
      this.handles.ResetStream();
      this.hasSavedSizePos = false;
      this.savedSizePosBits = 0L;
      this.handleStartBits = 0L;
    }

    /// <summary>
    /// Records the current bit offset in main and reserves four zero bytes there. WriteSpearShift
    /// later overwrites them with the combined size.
    /// </summary>
    internal void SavePositionForSize()
    {
      this.hasSavedSizePos = true;
      this.savedSizePosBits = this.main.PositionInBits;
      this.main.WriteRawLong(0L);
    }

    /// <summary>
    /// Joins main, text and handles into main. It patches the size placeholder if one was saved,
    /// appends the text bits followed by a text size field and a flag bit (or a single 0 flag bit
    /// when there is no text), then pads and appends the handle bytes. The sizes are taken first,
    /// before any padding, so they count only bits actually written.
    /// </summary>
    internal void WriteSpearShift()
    {
      long mainSizeBits = this.main.PositionInBits;
      long textSizeBits = this.text.PositionInBits;
      // Padding pushes the pending bits into the stream so the earlier placeholder can be reached
      // by seeking; the cursor is moved back to mainSizeBits afterwards.
      this.main.WriteSpearShift();
      if (this.hasSavedSizePos)
      {
        // Size in bits = main + text + 1 flag bit + 16 for each ushort SetPositionByFlag will
        // write. For 1000 main bits and 200 text bits that is 1000 + 200 + 1 + 16 = 1217; text of
        // 32768 bits or more adds another 16.
        int size = (int)(mainSizeBits + textSizeBits + 1L);
        if (textSizeBits > 0L)
        {
          size += 16;
          if (textSizeBits >= 32768L)
          {
            size += 16;
            if (textSizeBits >= 1073741824L)
            {
              size += 16;
            }
          }
        }
        // Seeks back to the placeholder, rewrites it with the size, and merges the pending bits
        // with the next stored byte so the surrounding bits stay intact.
        this.main.SetPositionInBits(this.savedSizePosBits);
        this.main.WriteRawLong(size);
        this.main.WriteShiftValue();
      }
      // Returns to the end of the main bits, before the padding, so the text bits follow the main
      // data directly.
      this.main.SetPositionInBits(mainSizeBits);
      if (textSizeBits > 0L)
      {
        this.text.WriteSpearShift();
        // GetBuffer returns the stream's underlying array, which may be longer than the data, so
        // the copy is bounded by Length. Padding the text first makes its last partial byte part
        // of that buffer.
        this.main.WriteBytes(this.text.Buffer.GetBuffer(), 0, (int)this.text.Buffer.Length);
        this.main.WriteSpearShift();
        // Moves to just after the real text bits, which drops any padding copied above, and writes
        // the text size field and a 1 flag bit there.
        this.main.SetPositionInBits(mainSizeBits + textSizeBits);
        this.main.SetPositionByFlag(textSizeBits);
        this.main.WriteBit(true);
      }
      else
      {
        this.main.WriteBit(false);
      }
      // The handle bytes are appended after the text flag, and their start position is kept for
      // the caller.
      this.handles.WriteSpearShift();
      this.handleStartBits = this.main.PositionInBits;
      this.main.WriteBytes(this.handles.Buffer.GetBuffer(), 0, (int)this.handles.Buffer.Length);
      // Final padding completes the last byte, so ToByteArray returns every bit written.
      this.main.WriteSpearShift();
    }

    /// <summary>
    /// Copies main's bytes. Only bits already flushed are included, so call it after
    /// WriteSpearShift.
    /// </summary>
    internal byte[] ToByteArray()
    {
      return this.main.Buffer.ToArray();
    }
  }

  /// <summary>
  /// Record of one page of a section, with ten fields that are all settable. Equality, hashing and
  /// ordering use every field. Ordering is lexicographic in declaration order, from PageNumber down
  /// to Oda.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class LocalSectionPage : global::System.IEquatable<LocalSectionPage>, global::System.Collections.IStructuralEquatable, global::System.IComparable<LocalSectionPage>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int PageNumberValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int SectionMapValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ulong OffsetValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal long SeekerValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal long SizeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ulong CompressedSizeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ulong DecompressedSizeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal long PageSizeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ulong ChecksumValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal uint OdaValue;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    internal int PageNumber
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PageNumberValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.PageNumberValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    internal int SectionMap
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.SectionMapValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.SectionMapValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    internal ulong Offset
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.OffsetValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.OffsetValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    internal long Seeker
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.SeekerValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.SeekerValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    internal long Size
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.SizeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.SizeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    internal ulong CompressedSize
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.CompressedSizeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.CompressedSizeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    internal ulong DecompressedSize
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.DecompressedSizeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.DecompressedSizeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    internal long PageSize
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PageSizeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.PageSizeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    internal ulong Checksum
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.ChecksumValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.ChecksumValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    internal uint Oda
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.OdaValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.OdaValue = value;
      }
    }

    /// <summary>
    /// Stores the ten values in declaration order; no value is checked.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LocalSectionPage))]
    internal LocalSectionPage(int pageNumber, int sectionMap, ulong offset, long seeker, long size, ulong compressedSize, ulong decompressedSize, long pageSize, ulong checksum, uint oda)
    {
      this.PageNumberValue = pageNumber;
      this.SectionMapValue = sectionMap;
      this.OffsetValue = offset;
      this.SeekerValue = seeker;
      this.SizeValue = size;
      this.CompressedSizeValue = compressedSize;
      this.DecompressedSizeValue = decompressedSize;
      this.PageSizeValue = pageSize;
      this.ChecksumValue = checksum;
      this.OdaValue = oda;
    }

    /// <summary>
    /// Formats the record with the F# "%+A" structured printer, listing the field names and values.
    /// </summary>
    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<LocalSectionPage, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<LocalSectionPage, string>, global::Microsoft.FSharp.Core.Unit, string, string, LocalSectionPage>("%+A")).Invoke((LocalSectionPage)this);
    }

    /// <summary>
    /// Orders by PageNumber, then SectionMap, then the remaining fields through
    /// CompareStorageOrder. A null argument sorts before any page, so a non-null page compares
    /// greater than null.
    /// </summary>
    public int CompareTo(LocalSectionPage obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int num = this.PageNumberValue;
          int num2 = obj.PageNumberValue;
          int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
          if (num3 < 0)
          {
            return num3;
          }
          else if (num3 > 0)
          {
            return num3;
          }
          else
          {
            gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int num4 = this.SectionMapValue;
            int num5 = obj.SectionMapValue;
            int num6 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
            if (num6 < 0)
            {
              return num6;
            }
            else if (num6 > 0)
            {
              return num6;
            }
            else
            {
              return DwgAc1032Internal.CompareStorageOrder((LocalSectionPage)this, (LocalSectionPage)obj, (global::Microsoft.FSharp.Core.Unit)null);
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else
      {
        if (obj != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Casts the argument, so passing any other type raises InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((LocalSectionPage)obj);
    }

    /// <summary>
    /// Same ordering as the typed CompareTo; the supplied comparer is ignored because every field
    /// is a primitive.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      LocalSectionPage localSectionPage = (LocalSectionPage)obj;
      if (this != null)
      {
        if ((LocalSectionPage)obj != null)
        {
          int num = this.PageNumberValue;
          int num2 = localSectionPage.PageNumberValue;
          int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
          if (num3 < 0)
          {
            return num3;
          }
          else if (num3 > 0)
          {
            return num3;
          }
          else
          {
            int num4 = this.SectionMapValue;
            int num5 = localSectionPage.SectionMapValue;
            int num6 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
            if (num6 < 0)
            {
              return num6;
            }
            else if (num6 > 0)
            {
              return num6;
            }
            else
            {
              return DwgAc1032Internal.CompareStorageKeys((LocalSectionPage)this, (LocalSectionPage)obj, (global::Microsoft.FSharp.Core.Unit)null);
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else
      {
        if ((LocalSectionPage)obj != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Delegates to GetLocalPageHash, which ignores the comparer; both GetHashCode overloads return
    /// the same value.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        return DwgAc1032Internal.GetLocalPageHash((LocalSectionPage)this, (global::Microsoft.FSharp.Core.Unit)null);
      }
      else
      {
        return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equality used by the structural-equality interface: PageNumber first, then the other nine
    /// fields through EqualsExceptPageNumber. It gives the same answer as the typed Equals.
    /// </summary>
    internal bool Equals(LocalSectionPage obj, global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (this.PageNumberValue == obj.PageNumberValue)
          {
            return DwgAc1032Internal.EqualsExceptPageNumber((LocalSectionPage)this, (LocalSectionPage)obj, (global::Microsoft.FSharp.Core.Unit)null);
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// Returns false for null or a non-page argument instead of throwing.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      LocalSectionPage _unboxPlusPlus = this;
      LocalSectionPage localSectionPage = obj as LocalSectionPage;
      if (localSectionPage != null)
      {
        return _unboxPlusPlus.Equals(localSectionPage, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Equality across all ten fields via EqualsAllFields, matching what GetHashCode hashes.
    /// </summary>
    public bool Equals(LocalSectionPage obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          return DwgAc1032Internal.EqualsAllFields((LocalSectionPage)this, (LocalSectionPage)obj, (global::Microsoft.FSharp.Core.Unit)null);
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    public sealed override bool Equals(object obj)
    {
      LocalSectionPage localSectionPage = obj as LocalSectionPage;
      if (localSectionPage != null)
      {
        return this.Equals(localSectionPage);
      }
      else
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Record describing a section: name, id, compressed and decompressed sizes, a compression code,
  /// a page count and the list of its pages. Name, SectionId and Pages can only be set through the
  /// constructor; the other four fields have setters. Equality and hashing cover every field, the
  /// list included.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class SectionDescriptor : global::System.IEquatable<SectionDescriptor>, global::System.Collections.IStructuralEquatable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string NameValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int SectionIdValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ulong CompressedSizeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ulong DecompressedSizeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int CompressedCodeValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int PageCountValue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::System.Collections.Generic.List<LocalSectionPage> PagesList;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    internal string Name
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.NameValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    internal int SectionId
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.SectionIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    internal ulong CompressedSize
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.CompressedSizeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.CompressedSizeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    internal ulong DecompressedSize
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.DecompressedSizeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.DecompressedSizeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    internal int CompressedCode
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.CompressedCodeValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.CompressedCodeValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    internal int PageCount
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PageCountValue;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      set
      {
        this.PageCountValue = value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    internal global::System.Collections.Generic.List<LocalSectionPage> Pages
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PagesList;
      }
    }

    /// <summary>
    /// Keeps the list reference it is given, so later changes to that list show through Pages and
    /// affect equality and hashing.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SectionDescriptor))]
    internal SectionDescriptor(string name, int sectionId, ulong compressedSize, ulong decompressedSize, int compressedCode, int pageCount, global::System.Collections.Generic.List<LocalSectionPage> pages)
    {
      this.NameValue = name;
      this.SectionIdValue = sectionId;
      this.CompressedSizeValue = compressedSize;
      this.DecompressedSizeValue = decompressedSize;
      this.CompressedCodeValue = compressedCode;
      this.PageCountValue = pageCount;
      this.PagesList = pages;
    }

    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SectionDescriptor, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SectionDescriptor, string>, global::Microsoft.FSharp.Core.Unit, string, string, SectionDescriptor>("%+A")).Invoke((SectionDescriptor)this);
    }

    /// <summary>
    /// Delegates to GetSectionDescriptorHash with the supplied comparer, which is applied to the
    /// pages list.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        return DwgAc1032Internal.GetSectionDescriptorHash(comp, (SectionDescriptor)this, (global::Microsoft.FSharp.Core.Unit)null);
      }
      else
      {
        return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares Name with String.Equals, which is ordinal and treats two nulls as equal, then the
    /// five numeric fields. Pages are compared last, using F# generic equality with the supplied
    /// comparer.
    /// </summary>
    internal bool Equals(SectionDescriptor obj, global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (global::System.String.Equals(this.NameValue, obj.NameValue))
          {
            if (this.SectionIdValue == obj.SectionIdValue)
            {
              if (this.CompressedSizeValue == obj.CompressedSizeValue)
              {
                if (this.DecompressedSizeValue == obj.DecompressedSizeValue)
                {
                  if (this.CompressedCodeValue == obj.CompressedCodeValue)
                  {
                    if (this.PageCountValue == obj.PageCountValue)
                    {
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.List<LocalSectionPage>>(comp, (global::System.Collections.Generic.List<LocalSectionPage>)this.PagesList, (global::System.Collections.Generic.List<LocalSectionPage>)obj.PagesList);
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      SectionDescriptor _unboxPlusPlus = this;
      SectionDescriptor sectionDescriptor = obj as SectionDescriptor;
      if (sectionDescriptor != null)
      {
        return _unboxPlusPlus.Equals(sectionDescriptor, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Same field order as the comparer overload, but the pages list is compared with F# generic
    /// equality in its default mode.
    /// </summary>
    public bool Equals(SectionDescriptor obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (global::System.String.Equals(this.NameValue, obj.NameValue))
          {
            if (this.SectionIdValue == obj.SectionIdValue)
            {
              if (this.CompressedSizeValue == obj.CompressedSizeValue)
              {
                if (this.DecompressedSizeValue == obj.DecompressedSizeValue)
                {
                  if (this.CompressedCodeValue == obj.CompressedCodeValue)
                  {
                    if (this.PageCountValue == obj.PageCountValue)
                    {
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Collections.Generic.List<LocalSectionPage>>((global::System.Collections.Generic.List<LocalSectionPage>)this.PagesList, (global::System.Collections.Generic.List<LocalSectionPage>)obj.PagesList);
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// Returns false for null or a non-descriptor argument; otherwise the typed Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      SectionDescriptor sectionDescriptor = obj as SectionDescriptor;
      if (sectionDescriptor != null)
      {
        return this.Equals(sectionDescriptor);
      }
      else
      {
        return false;
      }
    }
  }
}
