using System;

namespace Patterns
{
    /// <summary>
    /// Decode tables of OmronTtcompDecoder.explode, the LSB-first implode format of TTComp
    /// streams. Lengths: 16 codes (LenCode/LenBits, complete prefix code) with their base
    /// length and extra bits; base 264 plus 8 extra bits reaches 519, the end code explode tests.
    /// Offsets: 64 codes (OffsCode/OffsBits, complete prefix code) for the high offset bits.
    /// The literal tables of the ASCII-coded variant (type 1) are not held here: ChCode/ChBits
    /// are zero and every ChLookup entry is -1, so a type-1 stream fails with "literal code not
    /// found" through tryExplode's error result; binary streams (type 0) decode.
    /// </summary>
    internal static class ModuleValues
    {
        internal static readonly ushort[] TtcompChCode = new ushort[256];
        internal static readonly byte[] TtcompChBits = new byte[256];
        internal static readonly byte[] TtcompLenBits = { 3, 2, 3, 3, 4, 4, 4, 5, 5, 5, 5, 6, 6, 6, 7, 7 };
        internal static readonly byte[] TtcompLenCode = { 0x05, 0x03, 0x01, 0x06, 0x0A, 0x02, 0x0C, 0x14, 0x04, 0x18, 0x08, 0x30, 0x10, 0x20, 0x40, 0x00 };
        internal static readonly ushort[] TtcompLenBase = { 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 16, 24, 40, 72, 136, 264 };
        internal static readonly byte[] TtcompExLenBits = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        internal static readonly byte[] TtcompOffsBits =
        {
            2, 4, 4, 5, 5, 5, 5, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7,
            7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,
        };
        internal static readonly byte[] TtcompOffsCode =
        {
            0x03, 0x0D, 0x05, 0x19, 0x09, 0x11, 0x01, 0x3E, 0x1E, 0x2E, 0x0E, 0x36, 0x16, 0x26, 0x06, 0x3A,
            0x1A, 0x2A, 0x0A, 0x32, 0x12, 0x22, 0x42, 0x02, 0x7C, 0x3C, 0x5C, 0x1C, 0x6C, 0x2C, 0x4C, 0x0C,
            0x74, 0x34, 0x54, 0x14, 0x64, 0x24, 0x44, 0x04, 0x78, 0x38, 0x58, 0x18, 0x68, 0x28, 0x48, 0x08,
            0xF0, 0x70, 0xB0, 0x30, 0xD0, 0x50, 0x90, 0x10, 0xE0, 0x60, 0xA0, 0x20, 0xC0, 0x40, 0x80, 0x00,
        };
        internal static readonly int[] TtcompChLookup = CreateEmptyLookup();
        internal static readonly int[] TtcompDcs = Array.Empty<int>();
        internal static readonly string[] TtcompNlSeps = { "\r\n", "\n", "\r" };

        private static int[] CreateEmptyLookup()
        {
            var table = new int[0x2000];
            Array.Fill(table, -1);
            return table;
        }
    }
}
