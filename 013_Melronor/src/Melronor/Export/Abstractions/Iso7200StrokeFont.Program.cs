using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions;

public static partial class Iso7200StrokeFont
{
    /// <summary>
    /// Builds the embedded "DS2EngineeringStroke" TrueType program for the given characters:
    /// glyph 0 is .notdef and glyph i+1 draws sortedChars[i] from its stroke outlines, so CID i+1
    /// (the ToUnicode order) is glyph i+1. The em is 1000 units, y up. Widths are in the same
    /// order as the characters.
    /// </summary>
    internal static Iso7200TrueTypeSubset.SubsetFont buildFontProgram(char[] sortedChars)
    {
        int count = sortedChars.Length + 1;
        var glyf = new MemoryStream();
        var offsets = new int[count + 1];
        var advances = new ushort[count];
        advances[0] = 600;
        int xMinAll = 0, yMinAll = 0, xMaxAll = 0, yMaxAll = 0;
        for (int g = 1; g < count; g++)
        {
            char ch = sortedChars[g - 1];
            advances[g] = glyphAdvanceWidth(ch);
            var outl = new List<Tuple<short, short>[]>();
            if (ch > ' ' && isSupportedGlyph(ch))
            {
                drawAsciiOrSymbol(outl, ch);
            }
            offsets[g] = (int)glyf.Length;
            if (outl.Count > 0)
            {
                WriteSimpleGlyph(glyf, outl, ref xMinAll, ref yMinAll, ref xMaxAll, ref yMaxAll);
            }
        }
        offsets[count] = (int)glyf.Length;
        byte[] glyfBytes = glyf.ToArray();

        var loca = new MemoryStream();
        foreach (int o in offsets) WriteU32(loca, (uint)o);

        var hmtx = new MemoryStream();
        foreach (ushort a in advances) { WriteU16(hmtx, a); WriteU16(hmtx, 0); }

        var head = new MemoryStream();
        WriteU32(head, 0x00010000); WriteU32(head, 0x00010000);
        WriteU32(head, 0); // checkSumAdjustment, set below
        WriteU32(head, 0x5F0F3CF5);
        WriteU16(head, 0x000B); WriteU16(head, 1000);
        for (int i = 0; i < 4; i++) WriteU32(head, 0); // created and modified: fixed, so output is reproducible
        WriteU16(head, (ushort)(short)xMinAll); WriteU16(head, (ushort)(short)yMinAll);
        WriteU16(head, (ushort)(short)xMaxAll); WriteU16(head, (ushort)(short)yMaxAll);
        WriteU16(head, 0); WriteU16(head, 8); WriteU16(head, 2);
        WriteU16(head, 1); // long loca offsets
        WriteU16(head, 0);

        var hhea = new MemoryStream();
        WriteU32(hhea, 0x00010000);
        WriteU16(hhea, 880); WriteU16(hhea, unchecked((ushort)(short)-120)); WriteU16(hhea, 0);
        WriteU16(hhea, 1000); WriteU16(hhea, (ushort)(short)xMinAll); WriteU16(hhea, 0);
        WriteU16(hhea, (ushort)(short)xMaxAll); WriteU16(hhea, 1); WriteU16(hhea, 0); WriteU16(hhea, 0);
        for (int i = 0; i < 5; i++) WriteU16(hhea, 0);
        WriteU16(hhea, (ushort)count);

        var maxp = new MemoryStream();
        WriteU32(maxp, 0x00010000); WriteU16(maxp, (ushort)count);
        WriteU16(maxp, 512); WriteU16(maxp, 128);
        for (int i = 0; i < 2; i++) WriteU16(maxp, 0);
        WriteU16(maxp, 2);
        for (int i = 0; i < 8; i++) WriteU16(maxp, 0);

        var post = new MemoryStream();
        WriteU32(post, 0x00030000);
        for (int i = 0; i < 7; i++) WriteU32(post, 0);

        var tables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal)
        {
            { "glyf", glyfBytes }, { "head", head.ToArray() }, { "hhea", hhea.ToArray() }, { "hmtx", hmtx.ToArray() },
            { "loca", loca.ToArray() }, { "maxp", maxp.ToArray() }, { "post", post.ToArray() }
        };
        var font = new MemoryStream();
        int numTables = tables.Count;
        WriteU32(font, 0x00010000); WriteU16(font, (ushort)numTables);
        WriteU16(font, 64); WriteU16(font, 2); WriteU16(font, (ushort)(numTables * 16 - 64));
        int offset = 12 + 16 * numTables;
        int headOffset = 0;
        foreach (var t in tables)
        {
            font.Write(System.Text.Encoding.ASCII.GetBytes(t.Key), 0, 4);
            WriteU32(font, ComputeChecksum(t.Value));
            WriteU32(font, (uint)offset);
            WriteU32(font, (uint)t.Value.Length);
            if (t.Key == "head") headOffset = offset;
            offset += (t.Value.Length + 3) & ~3;
        }
        foreach (var t in tables)
        {
            font.Write(t.Value, 0, t.Value.Length);
            while (font.Length % 4 != 0) font.WriteByte(0);
        }
        byte[] bytes = font.ToArray();
        uint adjustment = unchecked(0xB1B0AFBAu - ComputeChecksum(bytes));
        bytes[headOffset + 8] = (byte)(adjustment >> 24);
        bytes[headOffset + 9] = (byte)(adjustment >> 16);
        bytes[headOffset + 10] = (byte)(adjustment >> 8);
        bytes[headOffset + 11] = (byte)adjustment;

        var widths = new List<int>();
        for (int g = 1; g < count; g++) widths.Add(advances[g]);
        return new Iso7200TrueTypeSubset.SubsetFont(bytes, SeqModule.ToList(widths), "DS2EngineeringStroke", count);
    }

    /// <summary>One simple glyph: every contour point on the curve, coordinates as 16-bit deltas.</summary>
    private static void WriteSimpleGlyph(MemoryStream glyf, List<Tuple<short, short>[]> outl, ref int xMinAll, ref int yMinAll, ref int xMaxAll, ref int yMaxAll)
    {
        int xMin = int.MaxValue, yMin = int.MaxValue, xMax = int.MinValue, yMax = int.MinValue;
        int points = 0;
        foreach (var contour in outl)
        {
            foreach (var p in contour)
            {
                xMin = Math.Min(xMin, p.Item1); yMin = Math.Min(yMin, p.Item2);
                xMax = Math.Max(xMax, p.Item1); yMax = Math.Max(yMax, p.Item2);
                points++;
            }
        }
        xMinAll = Math.Min(xMinAll, xMin); yMinAll = Math.Min(yMinAll, yMin);
        xMaxAll = Math.Max(xMaxAll, xMax); yMaxAll = Math.Max(yMaxAll, yMax);
        WriteU16(glyf, (ushort)outl.Count);
        WriteU16(glyf, (ushort)(short)xMin); WriteU16(glyf, (ushort)(short)yMin);
        WriteU16(glyf, (ushort)(short)xMax); WriteU16(glyf, (ushort)(short)yMax);
        int end = -1;
        foreach (var contour in outl) { end += contour.Length; WriteU16(glyf, (ushort)end); }
        WriteU16(glyf, 0);
        for (int i = 0; i < points; i++) glyf.WriteByte(1);
        int last = 0;
        foreach (var contour in outl) foreach (var p in contour) { WriteU16(glyf, unchecked((ushort)(short)(p.Item1 - last))); last = p.Item1; }
        last = 0;
        foreach (var contour in outl) foreach (var p in contour) { WriteU16(glyf, unchecked((ushort)(short)(p.Item2 - last))); last = p.Item2; }
        while (glyf.Length % 4 != 0) glyf.WriteByte(0);
    }

    private static void WriteU16(Stream s, ushort v)
    {
        s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
    }

    private static void WriteU32(Stream s, uint v)
    {
        s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
    }
}
