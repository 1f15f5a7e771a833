/*
 * Builds two-dimensional drawing content as fixed-layout binary entity records and, in parallel,
 * as comparable CadPrimitive values. CadCanvasBuilder is the entry point: its simple shape methods
 * drop non-finite input and then encode one line, circle or text record through encodeDwgLine,
 * encodeDwgCircle or encodeDwgText, storing the bytes in entities and the matching value in
 * primitives at the same index. Its composite shapes (rectangles, arrows, dashed and centre lines,
 * arcs, hatching, hex tags) are built only from AddLine and AddText calls. Text passes through
 * sanitizeCadText, which reduces it to at most 120 ASCII characters before its bytes are written.
 * drawIso7200SheetFrame uses a builder to lay out a whole sheet: borders, a grid reference, a
 * title block and a revision table; computeDwgCrc16 and EscapePdfLiteral are standalone helpers.
 */
using Melronor.Ir;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PrintfFormat = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>;
using PrintfFormat1 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>;
using PrintfFormat2 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.Ac1009DwgWriter.CadPrimitive, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Export.Abstractions.Ac1009DwgWriter.CadPrimitive>;
using PrintfFormat3 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.Ac1009DwgWriter.CadPrimitive, string>, Microsoft.FSharp.Core.Unit, string, string, string>;

namespace Melronor.Export.Abstractions
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class Ac1009DwgWriter
  {
    /// <summary>
    /// Evaluated on every read; it returns AddressParsing.CompressedPayload.PayloadHex unchanged,
    /// so nothing in this class checks or converts that text.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static string ac1009BlankTemplateGzipHex => AddressParsing.CompressedPayload.PayloadHex;

    /// <summary>
    /// Runs a bitwise 16-bit CRC over data[offset] through data[offset + count - 1], taking the
    /// bits of each byte least-significant first. There is no final XOR, so the result of one call
    /// can be passed as the seed of the next to continue across several ranges. Example: seed 0 and
    /// the single byte 0x01 set the feedback bit on all eight steps and finish at 0xC0C1.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static ushort computeDwgCrc16(ushort seed, byte[] data, int offset, int count)
    {
      ushort crc = seed;

      // end is inclusive. With count 0 it is offset - 1, which is below index, so the loop is
      // skipped and the seed is returned as is.
      int end = offset + count - 1;
      int index = offset;

      if (!(end < index))
      {
        // There is no range check here: offset + count must stay within data.Length, or the array
        // read throws IndexOutOfRangeException.
        while (true)
        {
          byte bv = data[index];

          for(int k = 0; k < 8; k = k + 1)
          {
            // The bit to feed back is the current CRC's low bit XOR bit k of the data byte; k runs
            // 0 to 7, so data bits enter from least to most significant.
            int bit = (crc ^ (bv >> k)) & 1;
            ushort base_v = crc;

            // The ushort is widened to int before shifting, so the shift always brings in a zero
            // at the top and the cast back keeps 16 bits.
            crc = (ushort)(base_v >>> 1);

            if (bit != 0)
            {
              // The feedback constant is applied only when the bit shifted out differs from the
              // incoming data bit.
              crc = (ushort)(crc ^ 0xA001U);
            }
          }

          index = index + 1;

          // Stops right after the inclusive last index has been processed.
          if (index == end + 1)
          {
            break;
          }
        }
      }

      return crc;
    }

    /// <summary>
    /// Maps each UTF-16 unit of raw to an ASCII spelling, then trims and caps the result at 120
    /// characters. unitVar is not read. raw must not be null, since raw.Length is read first;
    /// sanitizeCadText guarantees that for every caller shown here. Every branch appends only
    /// characters in the 32–126 range, which lets encodeDwgText use one ASCII byte per character.
    /// </summary>
    internal static string TransliterateCadChars(string raw, Microsoft.FSharp.Core.Unit unitVar)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      int i = 0;
      int endV = raw.Length - 1;

      // An empty string gives endV = -1, so the loop is skipped and the result is "".
      if (endV >= i)
      {
        do
        {
          char ch = raw[i];
          int code = ch;

          // Printable ASCII is copied as is. Tabs, newlines and other control codes are not in
          // this range and end up as '_' in the final branch.
          if (code >= 32 && code <= 126)
          {
            sb.Append(ch);
          }
          else if (ch == '\u00b7' || ch == '\u2022')
          {
            sb.Append('-');
          }
          else if (ch == '\u2192' || ch == '\u25b6')
          {
            sb.Append("->");
          }
          else if (ch == '\u2194')
          {
            sb.Append("<->");
          }
          else if (ch == '\u2190' || ch == '\u25c0')
          {
            sb.Append("<-");
          }
          else if (ch == '\u00b1')
          {
            sb.Append("+/-");
          }
          else if (ch == '\u03a9' || ch == '\u2126')
          {
            sb.Append("OHM");
          }
          else if (ch == '\u0394' || ch == '\u2206')
          {
            sb.Append("d");
          }
          else if (ch == '\u2264')
          {
            sb.Append("<=");
          }
          else if (ch == '\u2265')
          {
            sb.Append(">=");
          }
          else if (ch == '\u2260')
          {
            sb.Append("!=");
          }
          else if (ch == '\u00d7')
          {
            sb.Append('x');
          }
          else if (ch == '\u00b0')
          {
            sb.Append("deg");
          }
          else if (ch == '\u03bc' || ch == '\u00b5')
          {
            sb.Append('u');
          }
          else if (ch == '\u00b2')
          {
            sb.Append('2');
          }
          else if (ch == '\u00b3')
          {
            sb.Append('3');
          }
          else if (ch == '\u2013' || ch == '\u2014' || ch == '\u2212')
          {
            sb.Append('-');
          }
          else if (code >= 44032 && code <= 55203)
          {
            /* Hangul syllable block U+AC00..U+D7A3: romanized from its lead, vowel and tail parts. */
            int bi = code - 44032;
            // Each lead covers 21 vowels times 28 tails, which is 588 syllables. Example: U+D55C
            // is 54620; bi = 10588, lead = 10588 / 588 = 18 ("H"), vow = (10588 / 28) % 21 = 378 %
            // 21 = 0 ("A"), tail = 10588 % 28 = 4 ("N"), giving "HAN".
            int lead = bi / 588;
            int vow = (bi / 28) % 21;
            int tail = bi % 28;
            // Index 11 is empty, so syllables with that lead start directly with their vowel
            // spelling. The three tables have 19, 21 and 28 entries, matching the divisors above.
            string[] leads = { "G", "KK", "N", "D", "TT", "R", "M", "B", "PP", "S", "SS", "", "J", "JJ", "CH", "K", "T", "P", "H" };
            string[] vows = { "A", "AE", "YA", "YAE", "EO", "E", "YEO", "YE", "O", "WA", "WAE", "OE", "YO", "U", "WEO", "WE", "WI", "YU", "EU", "UI", "I" };
            string[] tails = { "", "K", "K", "KS", "N", "NJ", "NH", "T", "L", "LK", "LM", "LB", "LS", "LT", "LP", "LH", "M", "P", "PS", "T", "T", "NG", "T", "T", "K", "T", "P", "T" };

            // The indexes stay in range: the last syllable has bi = 11171, which gives lead 18,
            // vow 20 and tail 27, each the last entry of its table.
            sb.Append(leads[lead]).Append(vows[vow]).Append(tails[tail]);
          }
          else
          {
            // Any other unit, including other scripts and each half of a surrogate pair, becomes
            // one underscore. A character outside the Basic Multilingual Plane therefore becomes
            // two.
            sb.Append('_');
          }

          i = i + 1;
        } while (i != endV + 1);
      }

      // After the mapping, space is the only whitespace that can remain, so Trim strips only
      // spaces. A trailing newline has already become '_' and is kept.
      string outS = sb.ToString().Trim();

      // The cut can split an expanded sequence. Sixty-one arrows give 122 characters, and cutting
      // at 120 leaves the last "->" complete; sixty-one "<->" give 183, and the cut ends inside
      // one.
      return outS.Length > 120 ?
        outS.Substring(0, 120)
      : outS;
    }

    /// <summary>
    /// Null, empty and whitespace-only input all become "" without calling the transliterator, so
    /// TransliterateCadChars never sees null from here.
    /// </summary>
    public static string sanitizeCadText(string raw)
    {
      return string.IsNullOrWhiteSpace(raw) ?
        ""
      : Ac1009DwgWriter.TransliterateCadChars(raw, null);
    }

    /// <summary>
    /// Tie-break for two lines that already match on color and x1 (checked in
    /// CompareCadPrimitives): compares y1, then x2, then y2. Each double uses &lt;, &gt; and ==
    /// directly. Only when all three are false, which happens when a NaN is involved, does the call
    /// go to F#'s GenericComparer.
    /// </summary>
    internal static int CompareLineCoordinates(Ac1009DwgWriter.CadPrimitive.CadPrimLine thisCast, Ac1009DwgWriter.CadPrimitive.CadPrimLine objCast, Microsoft.FSharp.Core.Unit unitVar)
    {
      System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
      double y = thisCast._y1;
      double y2 = objCast._y1;

      // For ordinary numbers one of the first three tests decides; the comparer call is reached
      // only for NaN operands.
      int cY = y < y2 ?
        -1
      : y > y2 ?
      1
      : y == y2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y, y2);

      if (cY != 0)
      {
        return cY;
      }

      double y1 = thisCast._x2;
      double y2a = objCast._x2;

      int cX2 = y1 < y2a ?
        -1
      : y1 > y2a ?
      1
      : y1 == y2a ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1, y2a);

      if (cX2 != 0)
      {
        return cX2;
      }

      double y1a = thisCast._y2;
      double y2b = objCast._y2;

      return y1a < y2b ?
        -1
      : y1a > y2b ?
      1
      : y1a == y2b ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1a, y2b);
    }

    /// <summary>
    /// Tie-break for circles with equal color. The full circle order is color, cx, cy, then r,
    /// using the same NaN fallback as the line comparison.
    /// </summary>
    internal static int CompareCircleCoordinates(Ac1009DwgWriter.CadPrimitive.CadPrimCircle thisCast, Ac1009DwgWriter.CadPrimitive.CadPrimCircle objCast, Microsoft.FSharp.Core.Unit unitVar)
    {
      System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
      double y = thisCast._cx;
      double y2 = objCast._cx;

      int cY = y < y2 ?
        -1
      : y > y2 ?
      1
      : y == y2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y, y2);

      if (cY != 0)
      {
        return cY;
      }

      double y1 = thisCast._cy;
      double y2a = objCast._cy;

      int cX2 = y1 < y2a ?
        -1
      : y1 > y2a ?
      1
      : y1 == y2a ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1, y2a);

      if (cX2 != 0)
      {
        return cX2;
      }

      double y1a = thisCast._r;
      double y2b = objCast._r;

      return y1a < y2b ?
        -1
      : y1a > y2b ?
      1
      : y1a == y2b ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1a, y2b);
    }

    /// <summary>
    /// Tie-break for text with equal color and x: compares y, then height, then the text by ordinal
    /// char codes. Ordinal order puts "B" (66) before "a" (97), and string.CompareOrdinal places a
    /// null text before any non-null one.
    /// </summary>
    internal static int CompareTextCoordinates(Ac1009DwgWriter.CadPrimitive.CadPrimText thisCast, Ac1009DwgWriter.CadPrimitive.CadPrimText objCast, Microsoft.FSharp.Core.Unit unitVar)
    {
      System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
      double y = thisCast._y;
      double y2 = objCast._y;

      int cY = y < y2 ?
        -1
      : y > y2 ?
      1
      : y == y2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y, y2);

      if (cY != 0)
      {
        return cY;
      }

      double y1 = thisCast._height;
      double y2a = objCast._height;

      int cX2 = y1 < y2a ?
        -1
      : y1 > y2a ?
      1
      : y1 == y2a ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1, y2a);

      if (cX2 != 0)
      {
        return cX2;
      }

      return string.CompareOrdinal(thisCast._text, objCast._text);
    }

    internal static int CompareCadPrimitives(Ac1009DwgWriter.CadPrimitive @this, Ac1009DwgWriter.CadPrimitive obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      Ac1009DwgWriter.CadPrimitive i1 = @this;
      System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimCircle)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp3 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp4 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)obj;
        // (a > b) - (a < b) yields -1, 0 or 1 without subtracting the colors, so extreme values
        // such as int.MinValue cannot overflow the result.
        int cX3 = ((tmp3._color > tmp4._color ? 1 : 0) - (tmp3._color < tmp4._color ? 1 : 0));

        if (cX3 != 0)
        {
          return cX3;
        }

        return Ac1009DwgWriter.CompareCircleCoordinates(tmp3, tmp4, null);
      }

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimText)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp5 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp6 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)obj;
        int cX5 = ((tmp5._color > tmp6._color ? 1 : 0) - (tmp5._color < tmp6._color ? 1 : 0));

        if (cX5 != 0)
        {
          return cX5;
        }

        // Text compares x here before handing y, height and text to CompareTextCoordinates.
        double tx = tmp5._x;
        double tx2 = tmp6._x;

        int cX52 = tx < tx2 ?
          -1
        : tx > tx2 ?
        1
        : tx == tx2 ?
        0
        : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, tx, tx2);

        if (cX52 != 0)
        {
          return cX52;
        }

        return Ac1009DwgWriter.CompareTextCoordinates(tmp5, tmp6, null);
      }

      // Anything that is neither a circle nor a text is treated as a line.
      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)@this;
      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp2 = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)obj;
      int cX = ((tmp._color > tmp2._color ? 1 : 0) - (tmp._color < tmp2._color ? 1 : 0));

      if (cX != 0)
      {
        return cX;
      }

      double lx = tmp._x1;
      double lx2 = tmp2._x1;

      int cX2 = lx < lx2 ?
        -1
      : lx > lx2 ?
      1
      : lx == lx2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, lx, lx2);

      if (cX2 != 0)
      {
        return cX2;
      }

      return Ac1009DwgWriter.CompareLineCoordinates(tmp, tmp2, null);
    }

    /// <summary>
    /// Same field order as CompareLineCoordinates, but the NaN fallback uses the comparer passed in
    /// through IStructuralComparable.CompareTo instead of the fixed GenericComparer.
    /// </summary>
    internal static int CompareLineCoordinatesWith(System.Collections.IComparer comp, Ac1009DwgWriter.CadPrimitive.CadPrimLine thisCastu, Ac1009DwgWriter.CadPrimitive.CadPrimLine thatCastu, Microsoft.FSharp.Core.Unit unitVar)
    {
      double y = thisCastu._y1;
      double y2 = thatCastu._y1;

      int cY = y < y2 ?
        -1
      : y > y2 ?
      1
      : y == y2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y, y2);

      if (cY != 0)
      {
        return cY;
      }

      double y1 = thisCastu._x2;
      double y2a = thatCastu._x2;

      int cX2 = y1 < y2a ?
        -1
      : y1 > y2a ?
      1
      : y1 == y2a ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1, y2a);

      if (cX2 != 0)
      {
        return cX2;
      }

      double y1a = thisCastu._y2;
      double y2b = thatCastu._y2;

      return y1a < y2b ?
        -1
      : y1a > y2b ?
      1
      : y1a == y2b ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1a, y2b);
    }

    /// <summary>
    /// Comparer-taking twin of CompareCircleCoordinates: cx, cy, r, with NaN cases decided by comp.
    /// </summary>
    internal static int CompareCircleCoordinatesWith(System.Collections.IComparer comp, Ac1009DwgWriter.CadPrimitive.CadPrimCircle thisCastu, Ac1009DwgWriter.CadPrimitive.CadPrimCircle thatCastu, Microsoft.FSharp.Core.Unit unitVar)
    {
      double y = thisCastu._cx;
      double y2 = thatCastu._cx;

      int cY = y < y2 ?
        -1
      : y > y2 ?
      1
      : y == y2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y, y2);

      if (cY != 0)
      {
        return cY;
      }

      double y1 = thisCastu._cy;
      double y2a = thatCastu._cy;

      int cX2 = y1 < y2a ?
        -1
      : y1 > y2a ?
      1
      : y1 == y2a ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1, y2a);

      if (cX2 != 0)
      {
        return cX2;
      }

      double y1a = thisCastu._r;
      double y2b = thatCastu._r;

      return y1a < y2b ?
        -1
      : y1a > y2b ?
      1
      : y1a == y2b ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1a, y2b);
    }

    /// <summary>
    /// Comparer-taking twin of CompareTextCoordinates: y, height, then ordinal text; comp is used
    /// only for the double fallbacks.
    /// </summary>
    internal static int CompareTextCoordinatesWith(System.Collections.IComparer comp, Ac1009DwgWriter.CadPrimitive.CadPrimText thisCastu, Ac1009DwgWriter.CadPrimitive.CadPrimText thatCastu, Microsoft.FSharp.Core.Unit unitVar)
    {
      double y = thisCastu._y;
      double y2 = thatCastu._y;

      int cY = y < y2 ?
        -1
      : y > y2 ?
      1
      : y == y2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y, y2);

      if (cY != 0)
      {
        return cY;
      }

      double y1 = thisCastu._height;
      double y2a = thatCastu._height;

      int cX2 = y1 < y2a ?
        -1
      : y1 > y2a ?
      1
      : y1 == y2a ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, y1, y2a);

      if (cX2 != 0)
      {
        return cX2;
      }

      return string.CompareOrdinal(thisCastu._text, thatCastu._text);
    }

    internal static int CompareCadPrimitivesWith(System.Collections.IComparer comp, Ac1009DwgWriter.CadPrimitive @this, Ac1009DwgWriter.CadPrimitive objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      Ac1009DwgWriter.CadPrimitive i1 = @this;

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimCircle)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp3 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp4 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)objTemp;
        // Same overflow-free sign idiom as in CompareCadPrimitives.
        int cX3 = ((tmp3._color > tmp4._color ? 1 : 0) - (tmp3._color < tmp4._color ? 1 : 0));

        if (cX3 != 0)
        {
          return cX3;
        }

        return Ac1009DwgWriter.CompareCircleCoordinatesWith(comp, tmp3, tmp4, null);
      }

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimText)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp5 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp6 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)objTemp;
        int cX5 = ((tmp5._color > tmp6._color ? 1 : 0) - (tmp5._color < tmp6._color ? 1 : 0));

        if (cX5 != 0)
        {
          return cX5;
        }

        double tx = tmp5._x;
        double tx2 = tmp6._x;

        int cX52 = tx < tx2 ?
          -1
        : tx > tx2 ?
        1
        : tx == tx2 ?
        0
        : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, tx, tx2);

        if (cX52 != 0)
        {
          return cX52;
        }

        return Ac1009DwgWriter.CompareTextCoordinatesWith(comp, tmp5, tmp6, null);
      }

      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)@this;
      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp2 = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)objTemp;
      int cX = ((tmp._color > tmp2._color ? 1 : 0) - (tmp._color < tmp2._color ? 1 : 0));

      if (cX != 0)
      {
        return cX;
      }

      double lx = tmp._x1;
      double lx2 = tmp2._x1;

      int cX2 = lx < lx2 ?
        -1
      : lx > lx2 ?
      1
      : lx == lx2 ?
      0
      : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, lx, lx2);

      if (cX2 != 0)
      {
        return cX2;
      }

      return Ac1009DwgWriter.CompareLineCoordinatesWith(comp, tmp, tmp2, null);
    }

    internal static int HashCadPrimitive(System.Collections.IEqualityComparer comp, Ac1009DwgWriter.CadPrimitive @this, Microsoft.FSharp.Core.Unit unitVar)
    {
      int tag = 0;
      Ac1009DwgWriter.CadPrimitive i1 = @this;

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimCircle)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp2 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)@this;

        tag = 1;
        tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp2._r) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp2._cy) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp2._cx) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (tmp2._color + ((tag << 6) + (tag >> 2)));

        return tag;
      }

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimText)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp3 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)@this;

        tag = 2;
        // A null text contributes 0 instead of calling GetHashCode.
        tag = -1640531527 + (((tmp3._text == null) ? 0 : tmp3._text.GetHashCode()) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp3._height) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp3._y) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp3._x) + ((tag << 6) + (tag >> 2)));
        tag = -1640531527 + (tmp3._color + ((tag << 6) + (tag >> 2)));

        return tag;
      }

      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)@this;

      // The line case starts from 0, its case number, like the circle and text branches start from
      // 1 and 2.
      tag = 0;
      tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp._y2) + ((tag << 6) + (tag >> 2)));
      tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp._x2) + ((tag << 6) + (tag >> 2)));
      tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp._y1) + ((tag << 6) + (tag >> 2)));
      tag = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp._x1) + ((tag << 6) + (tag >> 2)));
      tag = -1640531527 + (tmp._color + ((tag << 6) + (tag >> 2)));

      return tag;
    }

    /// <summary>
    /// Field-by-field equality for two values already known to share a case; it backs
    /// Equals(CadPrimitive, IEqualityComparer). Doubles are compared with ==, so a NaN field makes
    /// two otherwise identical values unequal. Text uses string.Equals, which is ordinal and treats
    /// two nulls as equal.
    /// </summary>
    internal static bool CadPrimitiveFieldsEqual(Ac1009DwgWriter.CadPrimitive @this, Ac1009DwgWriter.CadPrimitive obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      Ac1009DwgWriter.CadPrimitive i1 = @this;

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimCircle)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp3 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp4 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)obj;

        return tmp3._color == tmp4._color && tmp3._cx == tmp4._cx && tmp3._cy == tmp4._cy && tmp3._r == tmp4._r;
      }

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimText)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp5 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimText tmp6 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)obj;

        return tmp5._color == tmp6._color
          && tmp5._x == tmp6._x
          && tmp5._y == tmp6._y
          && tmp5._height == tmp6._height
          && string.Equals(tmp5._text, tmp6._text);
      }

      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)@this;
      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp2 = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)obj;

      return tmp._color == tmp2._color
        && tmp._x1 == tmp2._x1
        && tmp._y1 == tmp2._y1
        && tmp._x2 == tmp2._x2
        && tmp._y2 == tmp2._y2;
    }

    /// <summary>
    /// Compares x1, y1, x2 and y2 in that order and stops at the first mismatch. x != x is true
    /// only for NaN, so two NaN coordinates count as equal here. Color is checked by the caller.
    /// </summary>
    internal static bool LineCoordinatesEqual(Ac1009DwgWriter.CadPrimitive.CadPrimLine thisCast, Ac1009DwgWriter.CadPrimitive.CadPrimLine objCast, Microsoft.FSharp.Core.Unit unitVar)
    {
      double y = thisCast._x1;
      double y2 = objCast._x1;

      if (!(y == y2 || (y != y && y2 != y2)))
      {
        return false;
      }

      double y1 = thisCast._y1;
      double y2a = objCast._y1;

      if (!(y1 == y2a || (y1 != y1 && y2a != y2a)))
      {
        return false;
      }

      double y1a = thisCast._x2;
      double y2b = objCast._x2;

      if (!(y1a == y2b || (y1a != y1a && y2b != y2b)))
      {
        return false;
      }

      double y1b = thisCast._y2;
      double y2c = objCast._y2;

      return y1b == y2c || (y1b != y1b && y2c != y2c);
    }

    /// <summary>
    /// Checks color, x, y and height, then the text with string.Equals. Two NaN doubles count as
    /// equal. Both arguments must be text cases, or the casts throw.
    /// </summary>
    internal static bool TextCoordinatesEqual(Ac1009DwgWriter.CadPrimitive @this, Ac1009DwgWriter.CadPrimitive obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      Ac1009DwgWriter.CadPrimitive.CadPrimText tmp = (Ac1009DwgWriter.CadPrimitive.CadPrimText)@this;
      Ac1009DwgWriter.CadPrimitive.CadPrimText tmp2 = (Ac1009DwgWriter.CadPrimitive.CadPrimText)obj;

      if (tmp._color != tmp2._color)
      {
        return false;
      }

      double y = tmp._x;
      double y2 = tmp2._x;

      if (!(y == y2 || (y != y && y2 != y2)))
      {
        return false;
      }

      double y1 = tmp._y;
      double y2a = tmp2._y;

      if (!(y1 == y2a || (y1 != y1 && y2a != y2a)))
      {
        return false;
      }

      double y1a = tmp._height;
      double y2b = tmp2._height;

      if (!(y1a == y2b || (y1a != y1a && y2b != y2b)))
      {
        return false;
      }

      return string.Equals(tmp._text, tmp2._text);
    }

    /// <summary>
    /// Backs Equals(CadPrimitive). Unlike CadPrimitiveFieldsEqual, it treats NaN as equal to NaN in
    /// every double field, so the two Equals overloads can disagree on values that hold NaN.
    /// </summary>
    internal static bool CadPrimitiveValuesEqual(Ac1009DwgWriter.CadPrimitive @this, Ac1009DwgWriter.CadPrimitive obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      Ac1009DwgWriter.CadPrimitive i1 = @this;

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimCircle)
      {
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp3 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)@this;
        Ac1009DwgWriter.CadPrimitive.CadPrimCircle tmp4 = (Ac1009DwgWriter.CadPrimitive.CadPrimCircle)obj;

        if (tmp3._color != tmp4._color)
        {
          return false;
        }

        double y = tmp3._cx;
        double y2 = tmp4._cx;

        if (!(y == y2 || (y != y && y2 != y2)))
        {
          return false;
        }

        double y1 = tmp3._cy;
        double y2a = tmp4._cy;

        if (!(y1 == y2a || (y1 != y1 && y2a != y2a)))
        {
          return false;
        }

        double y1a = tmp3._r;
        double y2b = tmp4._r;

        return y1a == y2b || (y1a != y1a && y2b != y2b);
      }

      if (i1 is Ac1009DwgWriter.CadPrimitive.CadPrimText)
      {
        return Ac1009DwgWriter.TextCoordinatesEqual(@this, obj, null);
      }

      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)@this;
      Ac1009DwgWriter.CadPrimitive.CadPrimLine tmp2 = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)obj;

      if (tmp._color != tmp2._color)
      {
        return false;
      }

      return Ac1009DwgWriter.LineCoordinatesEqual(tmp, tmp2, null);
    }

    /// <summary>
    /// Maps a color index to a four-value tuple for indexes 1 through 9. Every other index,
    /// including 0 and negative values, gets the default tuple.
    /// </summary>
    /// <summary>
    /// One R12 entity record: type, flags (1 = a colour byte follows), the record's total size,
    /// layer index 0, no options, the colour, then the entity's own data. Coordinates are
    /// little-endian doubles.
    /// </summary>
    internal static byte[] encodeDwgEntity(byte entityType, int color, byte[] data)
    {
      // Record size is the 8-byte header plus the payload: a line is 8 + 32 = 40 bytes, a circle 8
      // + 24 = 32, and a two-character text 8 + 24 + 2 + 2 = 36.
      byte[] record = new byte[8 + data.Length];
      int size = record.Length;
      record[0] = entityType;
      record[1] = 1;
      // The size is written low byte first into two bytes. The largest payload produced here is a
      // 120-character text, 154 bytes in total, so the high byte stays 0 for everything in this
      // file.
      record[2] = (byte)(size & 0xFF);
      record[3] = (byte)((size >> 8) & 0xFF);
      // The cast keeps only the low eight bits: color 256 is written as 0, 257 as 1 and -1 as 255.
      record[7] = (byte)color;
      Buffer.BlockCopy(data, 0, record, 8, data.Length);
      return record;
    }

    internal static byte[] packDoubles(params double[] values)
    {
      // Eight bytes per value, in argument order; three values give 24 bytes and four give 32. The
      // byte order is whatever BitConverter.GetBytes produces.
      byte[] bytes = new byte[values.Length * 8];
      for (int i = 0; i < values.Length; i++)
      {
        Buffer.BlockCopy(BitConverter.GetBytes(values[i]), 0, bytes, i * 8, 8);
      }
      return bytes;
    }

    /// <summary>LINE (type 1): start x, y, end x, y.</summary>
    public static byte[] encodeDwgLine(int color, double x1, double y1, double x2, double y2)
    {
      // Payload order is x1, y1, x2, y2.
      return encodeDwgEntity(1, color, packDoubles(x1, y1, x2, y2));
    }

    /// <summary>CIRCLE (type 3): centre x, y, radius.</summary>
    public static byte[] encodeDwgCircle(int color, double cx, double cy, double r)
    {
      // Payload order is cx, cy, r.
      return encodeDwgEntity(3, color, packDoubles(cx, cy, r));
    }

    /// <summary>
    /// TEXT (type 7): insertion x, y, height, then the sanitized ASCII text with a 2-byte length.
    /// </summary>
    public static byte[] encodeDwgText(int color, double x, double y, double height, string text)
    {
      // Sanitizing here guarantees pure ASCII of at most 120 characters, whatever text the caller
      // keeps elsewhere. A null or blank string encodes as a zero-length text.
      byte[] chars = System.Text.Encoding.ASCII.GetBytes(Ac1009DwgWriter.sanitizeCadText(text));
      byte[] coords = packDoubles(x, y, height);
      byte[] data = new byte[coords.Length + 2 + chars.Length];
      Buffer.BlockCopy(coords, 0, data, 0, coords.Length);
      // The character count goes in two bytes, low byte first, right after the three doubles. With
      // at most 120 characters the high byte is 0.
      data[coords.Length] = (byte)(chars.Length & 0xFF);
      data[coords.Length + 1] = (byte)((chars.Length >> 8) & 0xFF);
      Buffer.BlockCopy(chars, 0, data, coords.Length + 2, chars.Length);
      return encodeDwgEntity(7, color, data);
    }

    internal static System.Tuple<double, double, double, double> AciColorToRgba(int color)
    {
      // Only the exact values 1 to 9 have their own tuples. Unlike encodeDwgEntity, no byte
      // truncation happens here, so 257 gets the default tuple and not the one for 1. A new tuple
      // is created on each call.
      switch (color)
      {
        case 1:
        {
          return new System.Tuple<double, double, double, double>(0.8, 0.08, 0.12, 0.34);
        }
        case 2:
        {
          return new System.Tuple<double, double, double, double>(0.68, 0.36, 0.0, 0.3);
        }
        case 3:
        {
          return new System.Tuple<double, double, double, double>(0.04, 0.44, 0.2, 0.32);
        }
        case 4:
        {
          return new System.Tuple<double, double, double, double>(0.0, 0.38, 0.62, 0.3);
        }
        case 5:
        {
          return new System.Tuple<double, double, double, double>(0.08, 0.26, 0.74, 0.32);
        }
        case 6:
        {
          return new System.Tuple<double, double, double, double>(0.54, 0.1, 0.68, 0.3);
        }
        case 7:
        {
          return new System.Tuple<double, double, double, double>(0.05, 0.08, 0.14, 0.38);
        }
        case 8:
        {
          return new System.Tuple<double, double, double, double>(0.24, 0.3, 0.38, 0.18);
        }
        case 9:
        {
          return new System.Tuple<double, double, double, double>(0.48, 0.54, 0.64, 0.14);
        }
        default:
        {
          return new System.Tuple<double, double, double, double>(0.1, 0.14, 0.2, 0.26);
        }
      }
    }

    /// <summary>
    /// Produces text for a PDF literal string. The input is first sanitized to trimmed ASCII of at
    /// most 120 characters, then the three characters that are special in a literal, '(', ')' and
    /// '\', are each preceded by a backslash. Example: a(b)\ becomes a\(b\)\\.
    /// </summary>
    internal static string EscapePdfLiteral(string raw)
    {
      string clean = Ac1009DwgWriter.sanitizeCadText(raw);
      // The extra 8 in the capacity leaves room for a few escapes before the builder has to grow.
      System.Text.StringBuilder sb = new System.Text.StringBuilder(clean.Length + 8);
      int i = 0;
      int limV = clean.Length - 1;

      // Empty sanitized text skips the loop and returns "".
      if (limV >= i)
      {
        do
        {
          char ch = clean[i];

          // Append returns the same builder, so the result is discarded and only the side effect
          // matters.
          System.Text.StringBuilder ignored = ch == '('
            ?
              sb.Append("\\(")
            : ch == ')'
            ?
              sb.Append("\\)")
            : ch == '\\'
            ?
              sb.Append("\\\\")
            :
              sb.Append(ch);

          i = i + 1;
        } while (i != limV + 1);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Draws a complete sheet layout onto cad, using sheet units with the origin at the lower-left
    /// corner. It draws the outline, corner ticks, centring marks and arrows, an inset trim
    /// rectangle and a double drawing frame. It adds a 16-column by 6-row grid reference in the
    /// margins, a 244 by 64 title block at the lower right, and a 24-high revision table above it.
    /// drawingTitle must be non-null because its Length is read directly. Example sizes below use
    /// sheetW = 841 and sheetH = 594.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1, 1 })]
    public static void drawIso7200SheetFrame(Ac1009DwgWriter.CadCanvasBuilder cad, double sheetW, double sheetH, string docCategory, string drawingTitle, string projectName, string standardRef, string dwgNo)
    {
      cad.AddRect(8, 0.0, 0.0, sheetW, sheetH);

      // Each tuple holds a corner's x and y followed by tick offsets whose signs point into the
      // sheet, so every tick is 10 long and lies inside the outline.
      FSharpList<System.Tuple<double, double, double, double>> corners = FSharpList<System.Tuple<double, double, double, double>>.Cons(new System.Tuple<double, double, double, double>(0.0, 0.0, 10.0, 10.0), FSharpList<System.Tuple<double, double, double, double>>.Cons(new System.Tuple<double, double, double, double>(sheetW, 0.0, -10.0, 10.0), FSharpList<System.Tuple<double, double, double, double>>.Cons(new System.Tuple<double, double, double, double>(0.0, sheetH, 10.0, -10.0), FSharpList<System.Tuple<double, double, double, double>>.Cons(new System.Tuple<double, double, double, double>(sheetW, sheetH, -10.0, -10.0), FSharpList<System.Tuple<double, double, double, double>>.Empty))));
      FSharpList<System.Tuple<double, double, double, double>> cornersV = corners;
      FSharpList<System.Tuple<double, double, double, double>> curV = cornersV.TailOrNull;

      // Walks the F# list by hand. The loop stops when cornersV reaches the empty list, whose
      // TailOrNull is null, so all four corners are drawn. The other list loops in this method
      // follow the same pattern.
      while (curV is not null)
      {
        System.Tuple<double, double, double, double> t = cornersV.HeadOrDefault;
        double dy = t.Item4;
        double dx = t.Item3;
        double cy = t.Item2;
        double cx = t.Item1;

        cad.AddLine(7, cx, cy, cx + dx, cy);
        cad.AddLine(7, cx, cy, cx, cy + dy);

        cornersV = curV;

        curV = cornersV.TailOrNull;
      }

      // Two small circles on the left margin, 40 above and 40 below mid-height, each crossed by a
      // 7-long horizontal tick from x = 6.5 to 13.5.
      cad.AddCircle(8, 10.0, sheetH * 0.5 - 40.0, 2.8);
      cad.AddCircle(8, 10.0, sheetH * 0.5 + 40.0, 2.8);
      cad.AddLine(8, 6.5, sheetH * 0.5 - 40.0, 13.5, sheetH * 0.5 - 40.0);
      cad.AddLine(8, 6.5, sheetH * 0.5 + 40.0, 13.5, sheetH * 0.5 + 40.0);

      double xStart = 20.0;
      double yStart = 10.0;

      // Inset rectangle with a 14 margin on the left and 4 on the other sides; for 841 by 594 it
      // is 823 by 586.
      cad.AddRect(8, 14.0, 4.0, sheetW - 14.0 - 4.0, sheetH - 4.0 - 4.0);
      // The drawing frame has a 20 margin on the left and 10 elsewhere. The second frame is 0.6
      // inside it, so its width and height shrink by 1.2.
      cad.AddRect(7, xStart, yStart, sheetW - xStart - 10.0, sheetH - yStart - 10.0);
      cad.AddRect(7, xStart + 0.6, yStart + 0.6, sheetW - (xStart + 10.0) - 1.2, sheetH - (yStart + 10.0) - 1.2);

      // Midpoints of the drawing frame, used to aim the four centring arrows; for 841 by 594 they
      // are 430.5 and 297.
      double xMidV = xStart + (sheetW - xStart - 10.0) * 0.5;
      double yMidV = yStart + (sheetH - yStart - 10.0) * 0.5;

      // Each arrow is 9 long and points inward from near the sheet edge toward the frame. The
      // bottom one runs from y = 3 to y = 12, the left one from x = 13 to x = 22.
      cad.AddArrow(7, xMidV, 3.0, xMidV, 0.0 + 4.0 + 8.0, 2.8);
      cad.AddArrow(7, xMidV, sheetH - 3.0, xMidV, sheetH - 0.0 - 4.0 - 8.0, 2.8);
      cad.AddArrow(7, 0.0 + 4.0 + 9.0, yMidV, xStart + 2.0, yMidV, 2.8);
      cad.AddArrow(7, sheetW - 3.0, yMidV, sheetW - 0.0 - 4.0 - 8.0, yMidV, 2.8);

      double xRangeV = sheetW - xStart - 10.0;
      double yRangeV = sheetH - yStart - 10.0;
      int i = 1;

      while (i < 17)
      {
        // Left edge of column i. For sheetW 841 the frame width is 811, so each of the 16 columns
        // is 50.6875 wide.
        double divXV = xStart + xRangeV * (i - 1) / 16.0;

        // Column 1 starts at the frame edge itself, so dividers are drawn only from i = 2, as
        // short strokes in the bottom margin (y 4 to 10) and the top margin.
        if (i > 1)
        {
          cad.AddLine(8, divXV, 4.0, divXV, yStart);
          cad.AddLine(8, divXV, sheetH - yStart, divXV, sheetH - 4.0);
        }

        // "%02d" pads to two digits, so the labels run "01" through "16".
        string letV = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat1("%02d")).Invoke(i);

        // The label sits half a column in from the divider (xRange / 32) and is pulled back 2.8 to
        // centre it; for sheetW 841 the first label starts at x ≈ 42.54.
        cad.AddText(7, divXV + xRangeV / 32.0 - 2.8, sheetH - 8.6, 3.5, letV);
        cad.AddText(7, divXV + xRangeV / 32.0 - 2.8, 5.5, 3.5, letV);

        i = i + 1;
      }

      // Index 0 is the bottom row, so rows read F at the bottom up to A at the top.
      string[] numsV = { "F", "E", "D", "C", "B", "A" };

      int i2 = 0;

      while (i2 < 6)
      {
        // For sheetH 594 the frame height is 574, so each of the 6 rows is about 95.67 high.
        double divYV = yStart + yRangeV * i2 / 6.0;

        if (i2 > 0)
        {
          cad.AddLine(8, 14.0, divYV, xStart, divYV);
          cad.AddLine(8, sheetW - 10.0, divYV, sheetW - 4.0, divYV);
        }

        // Row letters are drawn in both side margins, about half a row above each divider, less
        // 1.8 to centre them.
        cad.AddText(7, 15.6, divYV + yRangeV / 12.0 - 1.8, 3.6, numsV[i2]);
        cad.AddText(7, sheetW - 8.2, divYV + yRangeV / 12.0 - 1.8, 3.6, numsV[i2]);

        i2 = i2 + 1;
      }
      double tbWidActual = 244.0;
      double tbHgtActual = 64.0;
      // The block sits 12 in from the right edge on the bottom frame line. For sheetW 841, tbX =
      // 585. The Max keeps tbX at least 15 on narrow sheets, where the 244 width can then run past
      // the right edge.
      double tbX = Math.Max(15.0, sheetW - tbWidActual - 12.0);
      double tbY = yStart;

      // A second outline 0.5 inside gives the title block a double border.
      cad.AddRect(7, tbX, tbY, tbWidActual, tbHgtActual);
      cad.AddRect(7, tbX + 0.5, tbY + 0.5, tbWidActual - 1.0, tbHgtActual - 1.0);

      // Horizontal dividers at these heights above tbY split the block into bands: 0–10, 10–21,
      // 21–33, 33–45, 45–55 and 55–64.
      FSharpList<double> rowsDiv = FSharpList<double>.Cons(10.0, FSharpList<double>.Cons(21.0, FSharpList<double>.Cons(33.0, FSharpList<double>.Cons(45.0, FSharpList<double>.Cons(55.0, FSharpList<double>.Empty)))));
      FSharpList<double> rowsDivV = rowsDiv;
      FSharpList<double> rowV = rowsDivV.TailOrNull;

      while (rowV is not null)
      {
        double ry = rowsDivV.HeadOrDefault;

        cad.AddLine(7, tbX, tbY + ry, tbX + tbWidActual, tbY + ry);

        rowsDivV = rowV;

        rowV = rowsDivV.TailOrNull;
      }

      // The issue line fills the top band, 55 to 64.
      cad.AddText(2, tbX + 3.0, tbY + 57.6, 3.2, "ISSUE: [V] APPROVAL (SEUNG-IN)  [V] PRODUCTION (JE-JAK)  [ ] AS-BUILT (JUN-GONG)");

      // Column ticks only within the 45–55 signature band.
      FSharpList<double> cols = FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(20.0, FSharpList<double>.Cons(58.0, FSharpList<double>.Cons(96.0, FSharpList<double>.Cons(134.0, FSharpList<double>.Cons(174.0, FSharpList<double>.Empty))))));
      FSharpList<double> colsV = cols;
      FSharpList<double> vlV = colsV.TailOrNull;

      while (vlV is not null)
      {
        double cx = colsV.HeadOrDefault;

        cad.AddLine(7, tbX + cx, tbY + 45.0, tbX + cx, tbY + 55.0);

        colsV = vlV;

        vlV = colsV.TailOrNull;
      }

      // Each signature column gets a label line at +50.4 and a smaller second line at +46.2 in the
      // same band.
      cad.AddText(8, tbX + 2.5, tbY + 48.2, 2.9, "SIGN");
      cad.AddText(7, tbX + 22.0, tbY + 50.4, 2.7, "DRAWN: MELRONOR");
      cad.AddText(8, tbX + 22.0, tbY + 46.2, 2.5, "2026.11.08");
      cad.AddText(7, tbX + 60.0, tbY + 50.4, 2.7, "DESIGN: A.B.C");
      cad.AddText(8, tbX + 60.0, tbY + 46.2, 2.5, "2026.11.08");
      cad.AddText(7, tbX + 98.0, tbY + 50.4, 2.7, "CHECK: D.E.F");
      cad.AddText(8, tbX + 98.0, tbY + 46.2, 2.5, "2026.11.08");
      cad.AddText(3, tbX + 136.0, tbY + 50.4, 2.7, "APPR: G.H.I");
      cad.AddText(3, tbX + 136.0, tbY + 46.2, 2.5, "VERIFIED [OK]");

      // Centre of the projection symbol in the signature band, to the right of the last column
      // tick at 174.
      double e1x = tbX + 183.0;
      double e1y = tbY + 50.0;

      // Two concentric circles, radii 1.8 and 3.4, with a centre line through them and a trapezoid
      // to their right. The trapezoid's narrow side is 3.6 tall at +6.5 and its wide side 6.8 tall
      // at +13.
      cad.AddCircle(4, e1x, e1y, 1.8);
      cad.AddCircle(4, e1x, e1y, 3.4);
      // This centre line is 20 long, so AddCenterLine yields three strokes: 0–7.5, 9.2–11.0 and
      // 12.6–20.
      cad.AddCenterLine(8, e1x - 4.5, e1y, e1x + 15.5, e1y);
      cad.AddLine(8, e1x, e1y - 4.2, e1x, e1y + 4.2);
      cad.AddLine(4, e1x + 6.5, e1y - 1.8, e1x + 13.0, e1y - 3.4);
      cad.AddLine(4, e1x + 13.0, e1y - 3.4, e1x + 13.0, e1y + 3.4);
      cad.AddLine(4, e1x + 13.0, e1y + 3.4, e1x + 6.5, e1y + 1.8);
      cad.AddLine(4, e1x + 6.5, e1y + 1.8, e1x + 6.5, e1y - 1.8);
      cad.AddText(7, e1x + 15.0, e1y - 1.4, 2.9, "3RD ANGLE (KS)");
      // Divider splitting the 33–45 band into the project field on the left and the standard field
      // on the right.
      cad.AddLine(7, tbX + 150.0, tbY + 33.0, tbX + 150.0, tbY + 45.0);
      cad.AddText(8, tbX + 3.0, tbY + 41.2, 2.4, "CLIENT / PROJECT NAME (BAL-JU-CHEO / PROJECT):");

      // A null or blank name becomes "" here. The name is cut to 24 characters before the fixed
      // prefix is added, which keeps the combined text within the left field.
      string prjRaw = Ac1009DwgWriter.sanitizeCadText(projectName);
      string prjRaw2 = prjRaw.Length > 24 ?
        prjRaw.Substring(0, 24)
      : prjRaw;
      string prjText = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat("VALLEZO FA / %s")).Invoke(prjRaw2);

      cad.AddText(4, tbX + 3.0, tbY + 34.8, 4.4, prjText);
      cad.AddText(8, tbX + 153.0, tbY + 41.2, 2.4, "APPLIED STANDARD:");
      // standardRef and docCategory go in raw; AddText skips them if null or blank and
      // encodeDwgText sanitizes their bytes.
      cad.AddText(2, tbX + 153.0, tbY + 35.0, 3.2, standardRef);
      cad.AddLine(7, tbX + 184.0, tbY + 21.0, tbX + 184.0, tbY + 33.0);
      cad.AddText(8, tbX + 3.0, tbY + 29.2, 2.4, "DRAWING TITLE (DO-MYEON-MYEONG):");

      // The title is cut to 42 UTF-16 units before any sanitizing. Expansion during sanitizing can
      // still lengthen it, up to the 120-character cap.
      string ttlRaw = drawingTitle.Length > 42 ?
        drawingTitle.Substring(0, 42)
      : drawingTitle;

      cad.AddText(7, tbX + 3.0, tbY + 22.8, 3.8, ttlRaw);

      cad.AddText(8, tbX + 187.0, tbY + 29.2, 2.4, "DISCIPLINE:");
      cad.AddText(3, tbX + 187.0, tbY + 23.0, 3.5, docCategory);

      // Dividers for the tolerance, scale and unit fields in the 10–21 band.
      cad.AddLine(7, tbX + 136.0, tbY + 10.0, tbX + 136.0, tbY + 21.0);
      cad.AddLine(7, tbX + 190.0, tbY + 10.0, tbX + 190.0, tbY + 21.0);

      cad.AddText(8, tbX + 3.0, tbY + 17.0, 2.3, "GENERAL TOLERANCE (KS B 0412-m, mm):");
      cad.AddText(7, tbX + 3.0, tbY + 11.8, 3.1, "<30:+-0.2 | <120:+-0.3 | <400:+-0.5 | <1000:+-0.8");
      cad.AddText(8, tbX + 139.0, tbY + 17.0, 2.3, "SCALE (CHUK-CHEOK):");
      cad.AddText(7, tbX + 139.0, tbY + 11.8, 3.3, "1 : 25 (A1)");
      cad.AddText(8, tbX + 193.0, tbY + 17.0, 2.3, "UNIT (DAN-WI):");
      cad.AddText(7, tbX + 193.0, tbY + 11.8, 3.3, "mm (SI)");

      // Dividers for the bottom band, 0–10: name, drawing number, revision and sheet.
      cad.AddLine(7, tbX + 94.0, tbY, tbX + 94.0, tbY + 10.0);
      cad.AddLine(7, tbX + 172.0, tbY, tbX + 172.0, tbY + 10.0);
      cad.AddLine(7, tbX + 206.0, tbY, tbX + 206.0, tbY + 10.0);

      cad.AddText(4, tbX + 3.0, tbY + 3.0, 3.4, "VALLEZO MELRONOR ENG.");
      // A null dwgNo is formatted by the F# %s specifier as an empty string.
      cad.AddText(7, tbX + 97.0, tbY + 3.0, 3.4, ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat("DWG: %s")).Invoke(dwgNo));
      cad.AddText(2, tbX + 175.0, tbY + 3.0, 3.3, "REV: v2.0");
      cad.AddText(3, tbX + 208.5, tbY + 3.0, 3.3, "SHEET 1/1");

      // The revision table sits directly on top of the title block; with tbY = 10 it starts at y =
      // 74.
      double revY = tbY + tbHgtActual;

      cad.AddRect(7, tbX, revY, tbWidActual, 24.0);
      cad.AddLine(7, tbX, revY + 8.0, tbX + tbWidActual, revY + 8.0);
      cad.AddLine(7, tbX, revY + 16.0, tbX + tbWidActual, revY + 16.0);

      // Column dividers for the revision table's six columns, spanning all three 8-high rows.
      FSharpList<double> revVert = FSharpList<double>.Cons(16.0, FSharpList<double>.Cons(48.0, FSharpList<double>.Cons(186.0, FSharpList<double>.Cons(205.0, FSharpList<double>.Cons(224.0, FSharpList<double>.Empty)))));
      FSharpList<double> revVertV = revVert;
      FSharpList<double> revV = revVertV.TailOrNull;

      while (revV is not null)
      {
        double xv = revVertV.HeadOrDefault;

        cad.AddLine(8, tbX + xv, revY, tbX + xv, revY + 24.0);

        revVertV = revV;

        revV = revVertV.TailOrNull;
      }

      // Header row at +18.2; the two entry rows below are at +10.2 and +2.2.
      cad.AddText(2, tbX + 2.5, revY + 18.2, 2.9, "REV");
      cad.AddText(2, tbX + 18.5, revY + 18.2, 2.9, "DATE");
      cad.AddText(2, tbX + 51.0, revY + 18.2, 2.9, "REVISION DESCRIPTION (GAE-JEONG-NAE-YONG)");
      cad.AddText(2, tbX + 188.0, revY + 18.2, 2.9, "DWN");
      cad.AddText(2, tbX + 207.0, revY + 18.2, 2.9, "CHK");
      cad.AddText(2, tbX + 226.0, revY + 18.2, 2.9, "APP");

      cad.AddText(7, tbX + 5.0, revY + 10.2, 2.9, "0");
      cad.AddText(7, tbX + 18.5, revY + 10.2, 2.9, "2026.11.07");
      cad.AddText(7, tbX + 51.0, revY + 10.2, 2.9, "INITIAL ISSUE FOR PRODUCTION (CHO-PAN CHUL-DO)");
      cad.AddText(7, tbX + 188.0, revY + 10.2, 2.9, "MELRONOR");
      cad.AddText(7, tbX + 207.5, revY + 10.2, 2.9, "DEF");
      cad.AddText(7, tbX + 226.5, revY + 10.2, 2.9, "GHI");

      cad.AddText(3, tbX + 5.0, revY + 2.2, 2.9, "1");
      cad.AddText(3, tbX + 18.5, revY + 2.2, 2.9, "2026.11.08");
      cad.AddText(3, tbX + 51.0, revY + 2.2, 2.9, "3D KINEMATICS & PLC I/O SYNC VERIFIED (DS2-3D-SYNC-1)");
      cad.AddText(3, tbX + 188.0, revY + 2.2, 2.9, "MELRONOR");
      cad.AddText(3, tbX + 207.5, revY + 2.2, 2.9, "DEF");

      cad.AddText(3, tbX + 226.5, revY + 2.2, 2.9, "GHI");
    }

    /// <summary>
    /// Closed three-case union of drawable records: line (tag 0), circle (tag 1) and text (tag 2).
    /// Values are immutable after construction. Ordering puts all lines before all circles before
    /// all texts and then compares fields, color first. Equality needs the same case and equal
    /// fields.
    /// </summary>
    [System.Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class CadPrimitive : IEquatable<Ac1009DwgWriter.CadPrimitive>, IStructuralEquatable, IComparable<Ac1009DwgWriter.CadPrimitive>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Internal, so only the nested case classes can derive from it.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
      [DebuggerNonUserCode]
      internal CadPrimitive()
      {
      }

      /// <summary>
      /// No validation is done here. CadCanvasBuilder filters non-finite coordinates before
      /// calling, but direct callers can still create values that hold NaN or infinities.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      public static Ac1009DwgWriter.CadPrimitive NewCadPrimLine(int _color, double _x1, double _y1, double _x2, double _y2)
      {
        return new Ac1009DwgWriter.CadPrimitive.CadPrimLine(_color, _x1, _y1, _x2, _y2);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsCadPrimLine
      {
        [DebuggerNonUserCode]
        get
        {
          return this is Ac1009DwgWriter.CadPrimitive.CadPrimLine;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      public static Ac1009DwgWriter.CadPrimitive NewCadPrimCircle(int _color, double _cx, double _cy, double _r)
      {
        return new Ac1009DwgWriter.CadPrimitive.CadPrimCircle(_color, _cx, _cy, _r);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsCadPrimCircle
      {
        [DebuggerNonUserCode]
        get
        {
          return this is Ac1009DwgWriter.CadPrimitive.CadPrimCircle;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      public static Ac1009DwgWriter.CadPrimitive NewCadPrimText(int _color, double _x, double _y, double _height, string _text)
      {
        return new Ac1009DwgWriter.CadPrimitive.CadPrimText(_color, _x, _y, _height, _text);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsCadPrimText
      {
        [DebuggerNonUserCode]
        get
        {
          return this is Ac1009DwgWriter.CadPrimitive.CadPrimText;
        }
      }

      /// <summary>
      /// Derived from the runtime type: text gives 2, circle 1, and anything else 0.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode]
        get
        {
          int tag;

          if (this is Ac1009DwgWriter.CadPrimitive.CadPrimText)
          {
            tag = 2;
          }
          else if (this is Ac1009DwgWriter.CadPrimitive.CadPrimCircle)
          {
            tag = 1;
          }
          else
          {
            tag = 0;
          }

          return tag;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat3("%+0.8A")).Invoke(this);
      }

      /// <summary>
      /// Uses F# structured %A formatting, so the result shows the case name and its field values.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat2("%+A")).Invoke(this);
      }

      /// <summary>
      /// Nulls sort first, and two nulls are equal. For different cases the result is the tag
      /// difference, not a clamped sign: a line against a text returns 0 - 2 = -2. Same-case values
      /// go to CompareCadPrimitives.
      /// </summary>
      public int CompareTo(Ac1009DwgWriter.CadPrimitive obj)
      {
        if (this is not null)
        {
          if (obj is not null)
          {
            int i = this is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : this is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;
            int j = obj is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : obj is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;

            if (i == j)
            {
              return Ac1009DwgWriter.CompareCadPrimitives(this, obj, null);
            }
            else
            {
              return i - j;
            }
          }
          else
          {
            return 1;
          }
        }
        else if (obj is not null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }

      /// <summary>
      /// The cast throws InvalidCastException when obj is not a CadPrimitive; null is passed on and
      /// sorts before any value.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((Ac1009DwgWriter.CadPrimitive)obj);
      }

      /// <summary>
      /// Same ordering as CompareTo(CadPrimitive), but comp decides the double comparisons that
      /// involve NaN.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        Ac1009DwgWriter.CadPrimitive objTemp = ((Ac1009DwgWriter.CadPrimitive)obj);

        if (this is not null)
        {
          if (objTemp is not null)
          {
            int i = this is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : this is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;
            int j = objTemp is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : objTemp is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;

            if (i == j)
            {
              return Ac1009DwgWriter.CompareCadPrimitivesWith(comp, this, objTemp, null);
            }
            else
            {
              return i - j;
            }
          }
          else
          {
            return 1;
          }
        }
        else if (objTemp is not null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }

      /// <summary>
      /// Hashes through comp, so a structural comparer reaches each double field.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this is not null)
        {
          return Ac1009DwgWriter.HashCadPrimitive(comp, this, null);
        }
        else
        {
          return 0;
        }
      }

      /// <summary>
      /// Uses F#'s generic equality comparer, so the hash matches the structural rules used
      /// elsewhere in the union.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Uses CadPrimitiveFieldsEqual, where NaN never equals NaN; comp itself is not passed down.
      /// </summary>
      public bool Equals(Ac1009DwgWriter.CadPrimitive obj, System.Collections.IEqualityComparer comp)
      {
        if (this is not null)
        {
          if (obj is not null)
          {
            int i = this is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : this is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;
            int j = obj is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : obj is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;

            if (i == j)
            {
              return Ac1009DwgWriter.CadPrimitiveFieldsEqual(this, obj, null);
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
          return obj is null;
        }
      }

      /// <summary>
      /// Returns false for null or for any object that is not a CadPrimitive.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        Ac1009DwgWriter.CadPrimitive vy = this;
        Ac1009DwgWriter.CadPrimitive vz = obj as Ac1009DwgWriter.CadPrimitive;
        return vz is not null && vy.Equals(vz, comp);
      }

      /// <summary>
      /// Uses CadPrimitiveValuesEqual, where two NaN fields count as equal, so this overload can
      /// return true where the comparer overload returns false.
      /// </summary>
      public bool Equals(Ac1009DwgWriter.CadPrimitive obj)
      {
        if (this is not null)
        {
          if (obj is not null)
          {
            int i = this is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : this is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;
            int j = obj is Ac1009DwgWriter.CadPrimitive.CadPrimText ? 2 : obj is Ac1009DwgWriter.CadPrimitive.CadPrimCircle ? 1 : 0;

            if (i == j)
            {
              return Ac1009DwgWriter.CadPrimitiveValuesEqual(this, obj, null);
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
          return obj is null;
        }
      }

      public sealed override bool Equals(object obj)
      {
        Ac1009DwgWriter.CadPrimitive objTemp = obj as Ac1009DwgWriter.CadPrimitive;

        return objTemp is not null
          ? this.Equals(objTemp)
          : false;
      }

      /// <summary>
      /// Line case: color and the two end points. The public properties return the readonly fields,
      /// with no further processing.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(Ac1009DwgWriter.CadPrimitive.CadPrimLineDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class CadPrimLine : Ac1009DwgWriter.CadPrimitive
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _color;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y2;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
        [DebuggerNonUserCode]
        internal CadPrimLine(int _color, double _x1, double _y1, double _x2, double _y2)
        {
          this._color = _color;
          this._x1 = _x1;
          this._y1 = _y1;
          this._x2 = _x2;
          this._y2 = _y2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public int color
        {
          [DebuggerNonUserCode]
          get
          {
            return this._color;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public double x1
        {
          [DebuggerNonUserCode]
          get
          {
            return this._x1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
        [DebuggerNonUserCode]
        public double y1
        {
          [DebuggerNonUserCode]
          get
          {
            return this._y1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
        [DebuggerNonUserCode]
        public double x2
        {
          [DebuggerNonUserCode]
          get
          {
            return this._x2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
        [DebuggerNonUserCode]
        public double y2
        {
          [DebuggerNonUserCode]
          get
          {
            return this._y2;
          }
        }
      }

      /// <summary>
      /// Circle case: color, centre and radius, stored exactly as given.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(Ac1009DwgWriter.CadPrimitive.CadPrimCircleDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class CadPrimCircle : Ac1009DwgWriter.CadPrimitive
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _color;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _cx;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _cy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _r;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
        [DebuggerNonUserCode]
        internal CadPrimCircle(int _color, double _cx, double _cy, double _r)
        {
          this._color = _color;
          this._cx = _cx;
          this._cy = _cy;
          this._r = _r;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public int color
        {
          [DebuggerNonUserCode]
          get
          {
            return this._color;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public double cx
        {
          [DebuggerNonUserCode]
          get
          {
            return this._cx;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public double cy
        {
          [DebuggerNonUserCode]
          get
          {
            return this._cy;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 3)]
        [DebuggerNonUserCode]
        public double r
        {
          [DebuggerNonUserCode]
          get
          {
            return this._r;
          }
        }
      }

      /// <summary>
      /// Text case: color, insertion point, height and the text exactly as the caller passed it,
      /// without sanitizing.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(Ac1009DwgWriter.CadPrimitive.CadPrimTextDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class CadPrimText : Ac1009DwgWriter.CadPrimitive
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _color;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _text;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
        [DebuggerNonUserCode]
        internal CadPrimText(int _color, double _x, double _y, double _height, string _text)
        {
          this._color = _color;
          this._x = _x;
          this._y = _y;
          this._height = _height;
          this._text = _text;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public int color
        {
          [DebuggerNonUserCode]
          get
          {
            return this._color;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode]
        public double x
        {
          [DebuggerNonUserCode]
          get
          {
            return this._x;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
        [DebuggerNonUserCode]
        public double y
        {
          [DebuggerNonUserCode]
          get
          {
            return this._y;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
        [DebuggerNonUserCode]
        public double height
        {
          [DebuggerNonUserCode]
          get
          {
            return this._height;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
        [DebuggerNonUserCode]
        public string text
        {
          [DebuggerNonUserCode]
          get
          {
            return this._text;
          }
        }
      }

      /// <summary>
      /// Debugger proxy that exposes the wrapped line's fields as properties.
      /// </summary>
      [SpecialName]
      internal class CadPrimLineDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Ac1009DwgWriter.CadPrimitive.CadPrimLine _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
        [DebuggerNonUserCode]
        public CadPrimLineDebugView(Ac1009DwgWriter.CadPrimitive.CadPrimLine obj)
        {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public int color
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._color;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public double x1
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._x1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
        [DebuggerNonUserCode]
        public double y1
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._y1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
        [DebuggerNonUserCode]
        public double x2
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._x2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
        [DebuggerNonUserCode]
        public double y2
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._y2;
          }
        }
      }

      /// <summary>
      /// Debugger proxy that exposes the wrapped circle's fields as properties.
      /// </summary>
      [SpecialName]
      internal class CadPrimCircleDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Ac1009DwgWriter.CadPrimitive.CadPrimCircle _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
        [DebuggerNonUserCode]
        public CadPrimCircleDebugView(Ac1009DwgWriter.CadPrimitive.CadPrimCircle obj)
        {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public int color
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._color;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public double cx
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._cx;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public double cy
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._cy;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 3)]
        [DebuggerNonUserCode]
        public double r
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._r;
          }
        }
      }

      /// <summary>
      /// Debugger proxy that exposes the wrapped text's fields, including the raw text.
      /// </summary>
      [SpecialName]
      internal class CadPrimTextDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Ac1009DwgWriter.CadPrimitive.CadPrimText _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ac1009DwgWriter.CadPrimitive))]
        [DebuggerNonUserCode]
        public CadPrimTextDebugView(Ac1009DwgWriter.CadPrimitive.CadPrimText obj)
        {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public int color
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._color;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode]
        public double x
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._x;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
        [DebuggerNonUserCode]
        public double y
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._y;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
        [DebuggerNonUserCode]
        public double height
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._height;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
        [DebuggerNonUserCode]
        public string text
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj._text;
          }
        }
      }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class CadCanvasBuilder
    {
      /// <summary>
      /// Encoded records in the order they were added. Each simple shape method adds to this list
      /// and to primitives in the same call, so index i in one always matches index i in the other.
      /// Both lists must be non-null before any Add method runs.
      /// </summary>
      internal List<byte[]> entities;

      /// <summary>
      /// Structural copies of the same shapes, usable for sorting, comparing or deduplicating
      /// without decoding bytes. Text entries keep the caller's raw text, while the matching record
      /// holds the sanitized bytes.
      /// </summary>
      internal List<Ac1009DwgWriter.CadPrimitive> primitives;

      /// <summary>
      /// A line with any non-finite coordinate is dropped, like the other shapes.
      /// </summary>
      public void AddLine(int color, double x1, double y1, double x2, double y2)
      {
        // Any NaN or infinite coordinate drops the line silently; neither list changes.
        if (!(double.IsFinite(x1) && double.IsFinite(y1) && double.IsFinite(x2) && double.IsFinite(y2)))
        {
          return;
        }

        // The two adds run back to back with no check in between, which keeps the lists aligned.
        entities.Add(Ac1009DwgWriter.encodeDwgLine(color, x1, y1, x2, y2));
        primitives.Add(Ac1009DwgWriter.CadPrimitive.NewCadPrimLine(color, x1, y1, x2, y2));
      }

      /// <summary>
      /// Four lines from the lower-left corner (x, y): bottom, right, top, left.
      /// </summary>
      public void AddRect(int color, double x, double y, double w, double h)
      {
        // A negative width or height is accepted and draws the rectangle to the left of or below
        // (x, y). The result is four separate line entries.
        AddLine(color, x, y, x + w, y);
        AddLine(color, x + w, y, x + w, y + h);
        AddLine(color, x + w, y + h, x, y + h);
        AddLine(color, x, y + h, x, y);
      }

      /// <summary>
      /// A shaft from (x1, y1) to the tip (x2, y2) and two head strokes of length headLen, 20
      /// degrees either side of the shaft. A shaft of 0.001 or less draws nothing.
      /// </summary>
      public void AddArrow(int color, double x1, double y1, double x2, double y2, double headLen)
      {
        double vx = x2 - x1;
        double vy = y2 - y1;
        // Shaft length; the 0.001 threshold below avoids a head on a zero-length shaft, whose
        // direction would be undefined.
        double d = Math.Sqrt(vx * vx + vy * vy);
        if (!double.IsFinite(d) || d <= 0.001)
        {
          return;
        }

        AddLine(color, x1, y1, x2, y2);
        // Angle pointing from the tip back toward the start; the two head strokes are turned 20
        // degrees either side of it.
        double back = Math.Atan2(-vy, -vx);
        double spread = 20.0 * Math.PI / 180.0;
        // Example: a shaft from (0, 0) to (10, 0) with headLen 2.8 gives back = π and head ends at
        // about (7.37, -0.96) and (7.37, 0.96). A non-finite headLen makes AddLine drop the head
        // strokes and keep the shaft.
        AddLine(color, x2, y2, x2 + headLen * Math.Cos(back + spread), y2 + headLen * Math.Sin(back + spread));
        AddLine(color, x2, y2, x2 + headLen * Math.Cos(back - spread), y2 + headLen * Math.Sin(back - spread));
      }

      public void AddCircle(int color, double cx, double cy, double r)
      {
        // Only finiteness is checked; a zero or negative radius is stored and encoded as given.
        if (!(double.IsFinite(cx) && double.IsFinite(cy) && double.IsFinite(r)))
        {
          return;
        }

        entities.Add(Ac1009DwgWriter.encodeDwgCircle(color, cx, cy, r));
        primitives.Add(Ac1009DwgWriter.CadPrimitive.NewCadPrimCircle(color, cx, cy, r));
      }

      public void AddText(int color, double x, double y, double height, string text)
      {
        // Null or blank text and non-finite numbers add nothing.
        if (!string.IsNullOrWhiteSpace(text) && double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(height))
        {
          double hCap = 6.6;
          double hFloor = 3.8;
          // The height is scaled by 1.36 and clamped to [3.8, 6.6]. Examples: 2.4 → 3.264 → 3.8;
          // 3.5 → 4.76; 4.4 → 5.984; 5.0 → 6.8 → 6.6. The adjusted height is what both lists
          // store.
          double adjH = Math.Min(hCap, Math.Max(hFloor, height * 1.36));

          entities.Add(Ac1009DwgWriter.encodeDwgText(color, x, y, adjH, text));
          primitives.Add(Ac1009DwgWriter.CadPrimitive.NewCadPrimText(color, x, y, adjH, text));
        }
      }

      /// <summary>
      /// Same guard as AddText, but the height is stored unscaled and unclamped.
      /// </summary>
      public void AddTextExact(int color, double x, double y, double height, string text)
      {
        if (!string.IsNullOrWhiteSpace(text) && double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(height))
        {
          entities.Add(Ac1009DwgWriter.encodeDwgText(color, x, y, height, text));
          primitives.Add(Ac1009DwgWriter.CadPrimitive.NewCadPrimText(color, x, y, height, text));
        }
      }

      public void AddDashedLine(int color, double x1, double y1, double x2, double y2, double dashLen, double gapLen)
      {
        Ac1009DwgWriter.CadCanvasBuilder cad = this;
        // One period is a dash plus a gap. The seg > 0.000001 test below keeps step growing, so
        // the loop ends.
        double seg = dashLen + gapLen;
        double vx = x2 - x1;
        double vy = y2 - y1;
        double d = Math.Sqrt(vx * vx + vy * vy);

        if (double.IsFinite(d) && d > 0.001 && double.IsFinite(seg) && seg > 0.000001 && dashLen > 0.0)
        {
          double ux = vx / d;
          double uy = vy / d;
          double step = 0.0;

          // Example: length 10, dash 3, gap 2 gives dashes 0–3 and 5–8; the next step is 10, which
          // ends the loop. A dash running past the end is cut at d.
          while (step < d)
          {
            double end = Math.Min(d, step + dashLen);

            cad.AddLine(color, x1 + ux * step, y1 + uy * step, x1 + ux * end, y1 + uy * end);

            step = step + seg;
          }
        }
      }

      /// <summary>
      /// Draws a long-short pattern along the segment with a period of 12.6: a 7.5 dash, a 1.7 gap,
      /// a 1.8 dash at 9.2–11.0, then a 1.6 gap.
      /// </summary>
      public void AddCenterLine(int color, double x1, double y1, double x2, double y2)
      {
        Ac1009DwgWriter.CadCanvasBuilder cad = this;
        double vx = x2 - x1;
        double vy = y2 - y1;
        double d = Math.Sqrt(vx * vx + vy * vy);

        if (!double.IsFinite(d) || d <= 0.001)
        {
          return;
        }

        double ux = vx / d;
        double uy = vy / d;
        double step = 0.0;

        while (step < d)
        {
          double s1 = Math.Min(d, step + 7.5);

          cad.AddLine(color, x1 + ux * step, y1 + uy * step, x1 + ux * s1, y1 + uy * s1);

          double gapV = step + 9.2;

          // The short dash is skipped when it would start at or beyond the end of the segment.
          if (gapV < d)
          {
            double s2 = Math.Min(d, gapV + 1.8);

            cad.AddLine(color, x1 + ux * gapV, y1 + uy * gapV, x1 + ux * s2, y1 + uy * s2);
          }

          step = step + 12.6;
        }
      }

      /// <summary>
      /// Approximates the arc with n straight chords, n being at least 4, so segs of 0 to 3 all
      /// give 4 chords. Angles are in degrees and interpolated linearly, so an end below the start
      /// sweeps clockwise. Example: 0 to 90 with segs 2 gives four 22.5-degree chords. A start of 0
      /// and an end of 360 closes the circle.
      /// </summary>
      public void AddArc(int color, double cx, double cy, double r, double startDeg, double endDeg, int segs)
      {
        Ac1009DwgWriter.CadCanvasBuilder cad = this;
        int n = Math.Max(4, segs);
        int i = 0;
        int endV = n - 1;

        if (endV >= i)
        {
          do
          {
            // Multiplying by i before dividing by n keeps each chord's end equal to the next
            // chord's start.
            double a1 = (startDeg + (endDeg - startDeg) * i / n) * Math.PI / 180.0;
            double a2 = (startDeg + (endDeg - startDeg) * (i + 1) / n) * Math.PI / 180.0;

            cad.AddLine(color, cx + r * Math.Cos(a1), cy + r * Math.Sin(a1), cx + r * Math.Cos(a2), cy + r * Math.Sin(a2));

            i = i + 1;
          } while (i != endV + 1);
        }
      }

      public void AddHatchRect(int color, double x, double y, double w, double h, double step)
      {
        Ac1009DwgWriter.CadCanvasBuilder cad = this;

        // Nothing is drawn for a non-finite or tiny step, or for a non-finite or non-positive
        // width or height.
        if (!double.IsFinite(step) || (step <= 0.000001 || (!double.IsFinite(w) || (!double.IsFinite(h) || (w <= 0.0 || h <= 0.0))))) {
          return;
        }

        double off = step;

        // Each stroke joins a point on the left or top edge to a point on the bottom or right
        // edge, at offsets step, 2·step and so on below w + h; the corner offsets 0 and w + h are
        // excluded. Example: w 10, h 5, step 4 gives three strokes, at offsets 4, 8 and 12.
        while (off < w + h)
        {
          // Up to offset h the stroke starts on the left edge; past h it starts along the top
          // edge, shifted right by off - h.
          double x1 = off <= h ? x : x + (off - h);
          double y1 = off <= h ? y + off : y + h;
          double x2 = off <= w ? x + off : x + w;
          double y2 = off <= w ? y : y + (off - w);

          if (x1 <= x + w && (x2 <= x + w && (y1 <= y + h && y2 >= y)))
          {
            cad.AddLine(color, x1, y1, x2, y2);
          }

          off = off + step;
        }
      }

      /// <summary>
      /// Draws a regular hexagon, its first vertex on the positive x axis and a radius of at least
      /// 6.8, with code roughly centred inside. code must be non-null, because its Length is read
      /// before AddText can skip it.
      /// </summary>
      public void AddHexTag(int color, double cx, double cy, double r, string code)
      {
        Ac1009DwgWriter.CadCanvasBuilder cad = this;
        double rr = Math.Max(6.8, r);
        int i = 0;

        while (i < 6)
        {
          double a1 = i * Math.PI / 3.0;
          double a2 = (i + 1) * Math.PI / 3.0;

          cad.AddLine(color, cx + rr * Math.Cos(a1), cy + rr * Math.Sin(a1), cx + rr * Math.Cos(a2), cy + rr * Math.Sin(a2));

          i = i + 1;
        }

        // The shift of 1.45 per character approximates half the text width. The height 4.2 becomes
        // 5.712 after AddText's scaling.
        cad.AddText(color, cx - code.Length * 1.45, cy - 1.8, 4.2, code);
      }
    }

    /// <summary>
    /// F# function value that forwards each call to InnerFunction unchanged.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringClosure : FSharpFunc<double, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, string> InnerFunction;

      [DebuggerNonUserCode]
      internal DoubleToStringClosure(FSharpFunc<double, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(double arg20)
      {
        return this.InnerFunction.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried two-argument function value: Invoke applies the first double and wraps the partly
    /// applied function in a DoubleToStringClosure.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringFactoryClosure : FSharpFunc<double, FSharpFunc<double, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, string>> CurriedFunction;

      [DebuggerNonUserCode]
      internal DoubleToStringFactoryClosure(FSharpFunc<double, FSharpFunc<double, string>> curriedFunction)
      {
        this.CurriedFunction = curriedFunction;
      }

      public override FSharpFunc<double, string> Invoke(double arg10)
      {
        FSharpFunc<double, string> innerFunction = this.CurriedFunction.Invoke(arg10);

        return new DoubleToStringClosure(innerFunction);
      }
    }
  }
}
