/*
 * Builds outlines and metrics for an embedded stroke font in which every glyph is a list of thin
 * rectangles made by strokeToCwRect on a y-up 1000-unit grid and appended to a list the caller
 * owns. drawAsciiOrSymbol is the entry point for drawing. It handles printable ASCII and the
 * listed symbols itself, then sends precomposed Hangul to drawHangulSyllable, compatibility
 * consonants to DrawCompatibilityJamo and everything else to DrawGlyphStrokes, which also reads
 * the Japanese stroke data. glyphAdvanceWidth and measureStringUnits give the matching advances,
 * isSupportedGlyph and unsupportedGlyphs report coverage, and ComputeChecksum and
 * buildToUnicodeCMap produce a byte sum and a text map used when the font is embedded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

/// <summary>
/// Provides a programmatically-generated stroke font for embedded text rendering.
/// Glyph outlines are built from straight strokes on a 1000-unit em grid.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Iso7200StrokeFont
{
    /// <summary>
    /// Picks the advance for characters outside printable ASCII and the wide blocks. The listed
    /// symbols and Latin letters get 600, characters the Japanese stroke data supports get 920, and
    /// anything else falls back to 600. Listing a symbol here makes it take 600 even if the
    /// Japanese data also covers it, because this switch runs before the isSupported check.
    /// </summary>
    internal static ushort GetSymbolAdvanceWidth(char ch, Unit unitVar)
    {
        switch (ch)
        {
            // Latin-1 letters and signs, Greek letters, dashes, the ellipsis, arrows, mathematical
            // operators, geometric shapes and the check mark. Each one has its own case in
            // drawAsciiOrSymbol and appears again in IsStrokeDrawable.
            case '\u00A7':
            case '\u00B0':
            case '\u00B1':
            case '\u00B2':
            case '\u00B3':
            case '\u00B5':
            case '\u00B7':
            case '\u00C4':
            case '\u00C9':
            case '\u00D6':
            case '\u00D7':
            case '\u00D8':
            case '\u00DC':
            case '\u00DF':
            case '\u00E0':
            case '\u00E4':
            case '\u00E7':
            case '\u00E8':
            case '\u00E9':
            case '\u00EA':
            case '\u00F6':
            case '\u00F8':
            case '\u00FC':
            case '\u0394':
            case '\u03A9':
            case '\u03BC':
            case '\u2013':
            case '\u2014':
            case '\u2022':
            case '\u2026':
            case '\u2126':
            case '\u2190':
            case '\u2191':
            case '\u2192':
            case '\u2193':
            case '\u2194':
            case '\u2206':
            case '\u2212':
            case '\u2229':
            case '\u2248':
            case '\u2260':
            case '\u2264':
            case '\u2265':
            case '\u25A0':
            case '\u25A1':
            case '\u25B2':
            case '\u25B3':
            case '\u25B6':
            case '\u25BC':
            case '\u25BD':
            case '\u25C0':
            case '\u25C6':
            case '\u25C7':
            case '\u25CB':
            case '\u25CE':
            case '\u25CF':
            case '\u2713':
                return 600;
        }
        // The Japanese lookup runs only after the symbol list, so a character present in both gets
        // the narrow 600.
        var flag = Iso7200JapaneseStrokeData.isSupported(ch);
        if (flag)
        {
            // Japanese glyphs share the 920 advance that glyphAdvanceWidth gives Hangul and the
            // other wide blocks.
            return 920;
        }
        // Unknown characters still get a width. The box-and-diagonal fallback that
        // DrawGlyphStrokes draws for them spans x 55 to 485 once its 25-unit caps are added, so it
        // fits inside 600.
        return 600;
    }

    /// <summary>
    /// Returns the horizontal advance of one UTF-16 unit in grid units. It checks printable ASCII
    /// first, then the wide blocks, then the symbol and Japanese rules in GetSymbolAdvanceWidth.
    /// The order matters only where ranges could overlap; ASCII is tested first, so it is never
    /// treated as wide.
    /// </summary>
    public static ushort glyphAdvanceWidth(char ch)
    {
        // The char converts to its UTF-16 value, so each half of a surrogate pair is measured on
        // its own and falls through to GetSymbolAdvanceWidth.
        int code = ch;
        if (code >= 32 && code <= 126)
        {
            // Every printable ASCII character takes 540, space included. The ASCII shapes, caps
            // included, stay within about x 35 to 505.
            return 540;
        }
        // In hex the ranges are AC00–D7A3 precomposed Hangul syllables, 3130–318F Hangul
        // Compatibility Jamo, 1100–11FF Hangul Jamo, 3000–30FF CJK symbols and punctuation with
        // Hiragana and Katakana, 4E00–9FFF CJK Unified Ideographs, and FF01–FF60 fullwidth forms.
        // A character in any of them gets 920 whether or not a glyph exists for it.
        bool isWide =
            (code >= 44032 && code <= 55203)
            || (code >= 12592 && code <= 12687)
            || (code >= 4352 && code <= 4607)
            || (code >= 12288 && code <= 12543)
            || (code >= 19968 && code <= 40959)
            || (code >= 65281 && code <= 65376);
        if (isWide)
        {
            // Hangul syllables are drawn out to x 840 plus about 23 units of cap, which stays
            // inside this 920 advance.
            return 920;
        }
        // Everything else is settled by the symbol list and the Japanese check, including control
        // characters below 32, code 127 and Latin-1 letters.
        return GetSymbolAdvanceWidth(ch, null);
    }

    /// <summary>
    /// Adds up the advance of each UTF-16 unit and divides by 1000, giving the width in ems. For
    /// "Ab가" the sum is 540 + 540 + 920 = 2000, so the result is 2.0. Null and empty strings both
    /// give 0.0.
    /// </summary>
    public static double measureStringUnits(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return 0.0;
        }
        // The sum is an int. At 920 per unit it would take more than two million characters to
        // overflow.
        int total = 0;
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            total += glyphAdvanceWidth(ch);
        }
        // The division happens once at the end, so the integer total is exact until the final
        // conversion to double.
        return (double)total / 1000.0;
    }

    /// <summary>
    /// Turns one stroke from (x0,y0) to (x1,y1) into a closed four-point contour of half-width hw,
    /// with square caps reaching hw past both ends so joined strokes meet without notches. The
    /// points run clockwise in the y-up em grid, the direction outer contours take in the font.
    /// A zero-length stroke becomes an hw square around its point.
    /// </summary>
    internal static Tuple<short, short>[] strokeToCwRect(double x0, double y0, double x1, double y1, double hw)
    {
        // dx and dy give the stroke direction. length is zero when both ends coincide, which the
        // next two lines guard against.
        double dx = x1 - x0;
        double dy = y1 - y0;
        double length = Math.Sqrt(dx * dx + dy * dy);
        // A zero-length stroke takes the x axis as its direction. The rectangle then becomes an
        // axis-aligned square instead of NaN coordinates from dividing by zero.
        double ux = length > 0.0 ? dx / length : 1.0;
        double uy = length > 0.0 ? dy / length : 0.0;
        // (ux,uy) runs along the stroke and (-uy,ux) is its left-hand normal.
        double ax = ux * hw, ay = uy * hw, nx = -uy * hw, ny = ux * hw;
        // For (0,0) to (100,0) with hw 25: ax is 25, ay 0, nx 0 and ny 25. That gives (-25,25),
        // (125,25), (125,-25), (-25,-25): left to right along the top, then back along the bottom,
        // which is clockwise with y up. Math.Round uses banker's rounding, so 12.5 becomes 12, and
        // the short casts assume coordinates stay within ±32767.
        return new[]
        {
            Tuple.Create((short)Math.Round(x0 - ax + nx), (short)Math.Round(y0 - ay + ny)),
            Tuple.Create((short)Math.Round(x1 + ax + nx), (short)Math.Round(y1 + ay + ny)),
            Tuple.Create((short)Math.Round(x1 + ax - nx), (short)Math.Round(y1 + ay - ny)),
            Tuple.Create((short)Math.Round(x0 - ax - nx), (short)Math.Round(y0 - ay - ny))
        };
    }

    /// <summary>
    /// Draws the ring of ieung as sixteen straight strokes around the ellipse inscribed in the
    /// box; width and height are the box size the caller already computed.
    /// </summary>
    internal static void DrawIeungStrokes(List<Tuple<short, short>[]> outl, double hw, double bx0, double by0, double bx1, double by1, double width, double height, Unit unitVar)
    {
        // The ellipse is centred on the box. rx and ry come from the caller's width and height,
        // which must equal bx1 − bx0 and by1 − by0 for the ring to touch the box edges.
        double cx = (bx0 + bx1) * 0.5;
        double cy = (by0 + by1) * 0.5;
        double rx = width * 0.5;
        double ry = height * 0.5;
        // Sixteen chords, each spanning 22.5 degrees and going counterclockwise from the rightmost
        // point. For box 140..780 by 120..660 the centre is (460,390), rx 320 and ry 270. The
        // first chord runs from (780,390) to about (755.6,493.3).
        for (int i = 0; i < 16; i++)
        {
            double a0 = Math.PI * 2.0 * i / 16.0;
            // a1 of one chord equals a0 of the next, so neighbouring chords share an endpoint and
            // their square caps overlap there; the ring closes without gaps.
            double a1 = Math.PI * 2.0 * (i + 1) / 16.0;
            // The last chord ends at angle 2π, which lands on the first chord's start apart from
            // floating-point rounding.
            outl.Add(strokeToCwRect(cx + rx * Math.Cos(a0), cy + ry * Math.Sin(a0), cx + rx * Math.Cos(a1), cy + ry * Math.Sin(a1), hw));
        }
    }

    /// <summary>
    /// Draws a two-part final cluster: consonant shape left in the left half of the box and
    /// shape right in the right half, with the same middle gap the doubled shapes use.
    /// </summary>
    internal static void DrawCompoundConsonantStrokes(List<Tuple<short, short>[]> outl, double x0, double y0, double x1, double y1, double hw, int left, int right)
    {
        // Example with the final strip 130..790 that drawHangulSyllable passes: width 660, midX
        // 460, gap max(8, 52.8) = 52.8. The left shape gets 130..407.2 and the right one
        // 512.8..790, both at full height. The 8-unit floor only applies to boxes narrower than
        // 100 units.
        double midX = (x0 + x1) * 0.5;
        double gap = Math.Max(8.0, (x1 - x0) * 0.08);
        // The argument order differs from this method's own: DrawConsonantStrokes takes hw and the
        // index before the box.
        DrawConsonantStrokes(outl, hw, left, x0, y0, midX - gap, y1);
        // The right half keeps the same y range, so both shapes share the top and bottom edges.
        DrawConsonantStrokes(outl, hw, right, midX + gap, y0, x1, y1);
    }

    /// <summary>
    /// Draws consonant number idx into the box (bx0,by0)-(bx1,by1), where by1 is the top and by0
    /// the bottom. idx follows the Unicode initial-consonant order, since drawHangulSyllable passes
    /// syllableIndex / 588 straight in. 11 is the ieung ring, and any value outside 0–17, including
    /// 18 and negatives, takes the default shape. The while loop stands in for a recursive tail
    /// call: a case that needs a second shape updates idx and the box and continues.
    /// </summary>
    internal static void DrawConsonantStrokes(List<Tuple<short, short>[]> outl, double hw, int idx, double bx0, double by0, double bx1, double by1)
    {
        while (true)
        {
            // These four values are recomputed on every pass, so after a case narrows the box the
            // next pass measures the new box.
            double midX = (bx0 + bx1) * 0.5;
            double midY = (by0 + by1) * 0.5;
            double width = bx1 - bx0;
            double height = by1 - by0;
            switch (idx)
            {
                // Case 0 is a top bar plus a right-hand stem meeting at the top-right corner.
                case 0:
                    outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                    outl.Add(strokeToCwRect(bx1, by1, bx1, by0, hw));
                    return;
                // Doubled shapes draw the base shape idx − 1 twice, side by side. Cases 1, 4, 8,
                // 10 and 13 drop to 0, 3, 7, 9 and 12, none of which is doubled, so the loop ends
                // on the next pass.
                case 1:
                case 4:
                case 8:
                case 10:
                case 13:
                    {
                        // For box 140..780: width 640, midX 460, gap 51.2. The left copy gets
                        // 140..408.8 and the right copy 511.2..780.
                        double gap = Math.Max(8.0, width * 0.08);
                        // The left copy is drawn by a real recursive call that uses the current
                        // top, bottom and left edge.
                        DrawConsonantStrokes(outl, hw, idx - 1, bx0, by0, midX - gap, by1);
                        // idx and bx0 change together before continue. by0, by1 and bx1 stay as
                        // they are, so the right copy keeps the full height and the original right
                        // edge.
                        idx = idx - 1;
                        bx0 = midX + gap;
                        continue;
                    }
                // Case 2 is a left stem running down into a bottom bar.
                case 2:
                    outl.Add(strokeToCwRect(bx0, by1, bx0, by0, hw));
                    outl.Add(strokeToCwRect(bx0, by0, bx1, by0, hw));
                    return;
                // Case 3 is a top bar, a left stem and a bottom bar, open on the right.
                case 3:
                    outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                    outl.Add(strokeToCwRect(bx0, by1, bx0, by0, hw));
                    outl.Add(strokeToCwRect(bx0, by0, bx1, by0, hw));
                    return;
                // Case 5 is five strokes in a zigzag: top bar, right stem down to mid height,
                // middle bar, left stem from mid height down, bottom bar.
                case 5:
                    outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                    outl.Add(strokeToCwRect(bx1, by1, bx1, midY, hw));
                    outl.Add(strokeToCwRect(bx0, midY, bx1, midY, hw));
                    outl.Add(strokeToCwRect(bx0, midY, bx0, by0, hw));
                    outl.Add(strokeToCwRect(bx0, by0, bx1, by0, hw));
                    return;
                // Case 6 is the four sides of the box as a closed square. Each stroke starts where
                // the previous one ended, so the caps fill all four corners.
                case 6:
                    outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                    outl.Add(strokeToCwRect(bx1, by1, bx1, by0, hw));
                    outl.Add(strokeToCwRect(bx1, by0, bx0, by0, hw));
                    outl.Add(strokeToCwRect(bx0, by0, bx0, by1, hw));
                    return;
                // Case 7 is two full-height stems joined by a middle bar and a bottom bar.
                case 7:
                    outl.Add(strokeToCwRect(bx0, by1, bx0, by0, hw));
                    outl.Add(strokeToCwRect(bx1, by1, bx1, by0, hw));
                    outl.Add(strokeToCwRect(bx0, midY, bx1, midY, hw));
                    outl.Add(strokeToCwRect(bx0, by0, bx1, by0, hw));
                    return;
                case 9:
                    {
                        // Case 9 is a diagonal from the top centre to the bottom-left corner, plus
                        // a branch from the centre line to the bottom-right corner.
                        outl.Add(strokeToCwRect(midX, by1, bx0, by0, hw));
                        // The branch starts 65% of the way up. For a box from 120 with height 540,
                        // branchY is 120 + 351 = 471.
                        double branchY = by0 + height * 0.65;
                        outl.Add(strokeToCwRect(midX, branchY, bx1, by0, hw));
                        return;
                    }
                case 11:
                    // The ring reuses the width and height already computed at the top of the
                    // loop.
                    DrawIeungStrokes(outl, hw, bx0, by0, bx1, by1, width, height, null);
                    return;
                case 12:
                    {
                        // Case 12 is the case 9 shape under a full-width top bar.
                        outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                        outl.Add(strokeToCwRect(midX, by1, bx0, by0, hw));
                        // The branch starts lower here, at 58% of the height; for height 540 from
                        // 120 that is 433.2.
                        double branchY = by0 + height * 0.58;
                        outl.Add(strokeToCwRect(midX, branchY, bx1, by0, hw));
                        return;
                    }
                case 14:
                    {
                        // Case 14 is a short cap centred on the top edge and a full-width bar 22%
                        // down, with the two legs of case 9 hanging from that bar. For box
                        // 140..780 by 120..660, barY is 541.2 and the cap spans 319.2..600.8.
                        double barY = by1 - height * 0.22;
                        double capLeft = midX - width * 0.22;
                        double capRight = midX + width * 0.22;
                        outl.Add(strokeToCwRect(capLeft, by1, capRight, by1, hw));
                        outl.Add(strokeToCwRect(bx0, barY, bx1, barY, hw));
                        outl.Add(strokeToCwRect(midX, barY, bx0, by0, hw));
                        // Here the branch starts at half height.
                        double branchY = by0 + height * 0.5;
                        outl.Add(strokeToCwRect(midX, branchY, bx1, by0, hw));
                        return;
                    }
                case 15:
                    // Case 15 is a top bar, a middle bar and a right stem.
                    outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                    outl.Add(strokeToCwRect(bx0, midY, bx1, midY, hw));
                    outl.Add(strokeToCwRect(bx1, by1, bx1, by0, hw));
                    return;
                case 16:
                    // Case 16 is top, middle and bottom bars with a left stem.
                    outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                    outl.Add(strokeToCwRect(bx0, midY, bx1, midY, hw));
                    outl.Add(strokeToCwRect(bx0, by0, bx1, by0, hw));
                    outl.Add(strokeToCwRect(bx0, by1, bx0, by0, hw));
                    return;
                case 17:
                    {
                        outl.Add(strokeToCwRect(bx0, by1, bx1, by1, hw));
                        outl.Add(strokeToCwRect(bx0, by0, bx1, by0, hw));
                        // Case 17 is top and bottom bars with two stems set 26% of the width in
                        // from each side; for width 640 they sit at bx0 + 166.4 and bx1 − 166.4.
                        double leftX = bx0 + width * 0.26;
                        outl.Add(strokeToCwRect(leftX, by1, leftX, by0, hw));
                        double rightX = bx1 - width * 0.26;
                        outl.Add(strokeToCwRect(rightX, by1, rightX, by0, hw));
                        return;
                    }
                default:
                    {
                        // Default: a top cap and a bar 20% down from the top; the loop then draws
                        // the ring of case 11 below them. For box 140..780 by 120..660, barY is
                        // 552 and the cap spans 319.2..600.8.
                        double barY = by1 - height * 0.2;
                        double capLeft = midX - width * 0.22;
                        double capRight = midX + width * 0.22;
                        outl.Add(strokeToCwRect(capLeft, by1, capRight, by1, hw));
                        outl.Add(strokeToCwRect(bx0, barY, bx1, barY, hw));
                        // The ring box is inset 12% on each side and its top is lowered by 34% of
                        // the height; for the example box it becomes 216.8..703.2 by 120..476.4,
                        // under the bar. Case 11 returns, so this continue runs at most once per
                        // call.
                        idx = 11;
                        bx0 = bx0 + width * 0.12;
                        bx1 = bx1 - width * 0.12;
                        by1 = by1 - height * 0.34;
                        continue;
                    }
            }
        }
    }

    /// <summary>
    /// Draws the final consonant numbered jongIdx in the Unicode final-consonant order, where 0
    /// means none, by mapping it to one or two DrawConsonantStrokes indexes. Single finals map
    /// straight to one consonant. Cluster finals go through DrawCompoundConsonantStrokes as a left
    /// and a right consonant. 27 and any value above 26 or below 0 take shape 18. For 한 the final
    /// index is 4, which draws consonant 2.
    /// </summary>
    [CompilationArgumentCounts(new int[]
    {
        1,
        1,
        1,
        1,
        1,
        1,
        1
    })]
    public static void drawJongseongStrokes(List<Tuple<short, short>[]> outl, int jongIdx, double x0, double y0, double x1, double y1, double hw)
    {
        switch (jongIdx)
        {
            // Index 0 adds nothing. drawHangulSyllable does not call this method when there is no
            // final anyway.
            case 0:
                break;
            case 1:
                DrawConsonantStrokes(outl, hw, 0, x0, y0, x1, y1);
                break;
            // Finals can also be doubled shapes. Index 2 maps to consonant 1, which
            // DrawConsonantStrokes splits into two copies of consonant 0; index 20 maps to the
            // doubled 10.
            case 2:
                DrawConsonantStrokes(outl, hw, 1, x0, y0, x1, y1);
                break;
            case 3:
                // Cluster 3 puts consonant 0 on the left and 9 on the right.
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 0, 9);
                break;
            case 4:
                DrawConsonantStrokes(outl, hw, 2, x0, y0, x1, y1);
                break;
            case 5:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 2, 12);
                break;
            case 6:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 2, 18);
                break;
            case 7:
                DrawConsonantStrokes(outl, hw, 3, x0, y0, x1, y1);
                break;
            case 8:
                // Clusters 9 to 15 below all start with consonant 5 on the left and vary only the
                // right one.
                DrawConsonantStrokes(outl, hw, 5, x0, y0, x1, y1);
                break;
            case 9:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 0);
                break;
            case 10:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 6);
                break;
            case 11:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 7);
                break;
            case 12:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 9);
                break;
            case 13:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 16);
                break;
            case 14:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 17);
                break;
            case 15:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 5, 18);
                break;
            case 16:
                DrawConsonantStrokes(outl, hw, 6, x0, y0, x1, y1);
                break;
            case 17:
                DrawConsonantStrokes(outl, hw, 7, x0, y0, x1, y1);
                break;
            case 18:
                DrawCompoundConsonantStrokes(outl, x0, y0, x1, y1, hw, 7, 9);
                break;
            case 19:
                DrawConsonantStrokes(outl, hw, 9, x0, y0, x1, y1);
                break;
            case 20:
                DrawConsonantStrokes(outl, hw, 10, x0, y0, x1, y1);
                break;
            case 21:
                DrawConsonantStrokes(outl, hw, 11, x0, y0, x1, y1);
                break;
            case 22:
                DrawConsonantStrokes(outl, hw, 12, x0, y0, x1, y1);
                break;
            case 23:
                DrawConsonantStrokes(outl, hw, 14, x0, y0, x1, y1);
                break;
            case 24:
                DrawConsonantStrokes(outl, hw, 15, x0, y0, x1, y1);
                break;
            case 25:
                DrawConsonantStrokes(outl, hw, 16, x0, y0, x1, y1);
                break;
            case 26:
                DrawConsonantStrokes(outl, hw, 17, x0, y0, x1, y1);
                break;
            default:
                DrawConsonantStrokes(outl, hw, 18, x0, y0, x1, y1);
                break;
        }
    }

    /// <summary>
    /// Draws a vowel with a vertical stem into the box (vx0,vy0)-(vx1,vy1), vy1 at the top. The
    /// index follows the Unicode medial-vowel order. 0–3 put the stem at 38% of the width with bars
    /// pointing right. 4–7 have a right-edge stem with bars reaching in from the left edge. Every
    /// other index, 20 among them, is a single stem centred in the box. drawHangulSyllable and
    /// DrawGlyphStrokes pass only 0–7 and 20.
    /// </summary>
    [CompilationArgumentCounts(new int[]
    {
        1,
        1,
        1,
        1,
        1,
        1,
        1
    })]
    public static void drawVerticalVowel(List<Tuple<short, short>[]> outl, int vIdx, double vx0, double vy0, double vx1, double vy1, double hw)
    {
        // With the syllable box 530..830 by 300..740: midY 520, upperY 581.6, lowerY 458.4 and
        // stemX 644.
        double midY = (vy0 + vy1) * 0.5;
        double upperY = vy0 + (vy1 - vy0) * 0.64;
        double lowerY = vy0 + (vy1 - vy0) * 0.36;
        double stemX = vx0 + (vx1 - vx0) * 0.38;
        switch (vIdx)
        {
            // Case 0 is the stem plus one bar at mid height, out to the right edge.
            case 0:
                outl.Add(strokeToCwRect(stemX, vy1, stemX, vy0, hw));
                outl.Add(strokeToCwRect(stemX, midY, vx1, midY, hw));
                break;
            // Cases 1 and 3 add a second full-height stem at the right edge, which the bars run
            // into.
            case 1:
                outl.Add(strokeToCwRect(stemX, vy1, stemX, vy0, hw));
                outl.Add(strokeToCwRect(vx1, vy1, vx1, vy0, hw));
                outl.Add(strokeToCwRect(stemX, midY, vx1, midY, hw));
                break;
            // Case 2 has two bars, at 64% and 36% of the height, instead of one at the middle.
            case 2:
                outl.Add(strokeToCwRect(stemX, vy1, stemX, vy0, hw));
                outl.Add(strokeToCwRect(stemX, upperY, vx1, upperY, hw));
                outl.Add(strokeToCwRect(stemX, lowerY, vx1, lowerY, hw));
                break;
            case 3:
                outl.Add(strokeToCwRect(stemX, vy1, stemX, vy0, hw));
                outl.Add(strokeToCwRect(vx1, vy1, vx1, vy0, hw));
                outl.Add(strokeToCwRect(stemX, upperY, vx1, upperY, hw));
                outl.Add(strokeToCwRect(stemX, lowerY, vx1, lowerY, hw));
                break;
            // Case 4 has only the right-edge stem, and its bar crosses the whole width from the
            // left edge.
            case 4:
                outl.Add(strokeToCwRect(vx1, vy1, vx1, vy0, hw));
                outl.Add(strokeToCwRect(vx0, midY, vx1, midY, hw));
                break;
            // Case 5 has the inner and right stems, with a short bar from the left edge to the
            // inner stem.
            case 5:
                outl.Add(strokeToCwRect(stemX, vy1, stemX, vy0, hw));
                outl.Add(strokeToCwRect(vx1, vy1, vx1, vy0, hw));
                outl.Add(strokeToCwRect(vx0, midY, stemX, midY, hw));
                break;
            // Case 6 is the two-bar form of case 4.
            case 6:
                outl.Add(strokeToCwRect(vx1, vy1, vx1, vy0, hw));
                outl.Add(strokeToCwRect(vx0, upperY, vx1, upperY, hw));
                outl.Add(strokeToCwRect(vx0, lowerY, vx1, lowerY, hw));
                break;
            // Case 7 is the two-bar form of case 5.
            case 7:
                outl.Add(strokeToCwRect(stemX, vy1, stemX, vy0, hw));
                outl.Add(strokeToCwRect(vx1, vy1, vx1, vy0, hw));
                outl.Add(strokeToCwRect(vx0, upperY, stemX, upperY, hw));
                outl.Add(strokeToCwRect(vx0, lowerY, stemX, lowerY, hw));
                break;
            default:
                {
                    // Default: one stem at the horizontal centre.
                    double centerX = (vx0 + vx1) * 0.5;
                    outl.Add(strokeToCwRect(centerX, vy1, centerX, vy0, hw));
                    break;
                }
        }
    }

    /// <summary>
    /// Draws a vowel with a horizontal bar into (hx0,hy0)-(hx1,hy1), hy1 at the top. Indexes 8 and
    /// 12 lay the bar along the bottom edge with one or two stems rising to the top. 13 and 17 lay
    /// it along the top edge with stems dropping to the bottom. Every other index, 18 among them,
    /// is a single bar at mid height.
    /// </summary>
    [CompilationArgumentCounts(new int[]
    {
        1,
        1,
        1,
        1,
        1,
        1,
        1
    })]
    public static void drawHorizontalVowel(List<Tuple<short, short>[]> outl, int vIdx, double hx0, double hy0, double hx1, double hy1, double hw)
    {
        // For the syllable box 90..830: midX 460, leftX 341.6 and rightX 578.4.
        double midX = (hx0 + hx1) * 0.5;
        double leftX = hx0 + (hx1 - hx0) * 0.34;
        double rightX = hx0 + (hx1 - hx0) * 0.66;
        double midY = (hy0 + hy1) * 0.5;
        switch (vIdx)
        {
            // Case 8 is the bottom bar with a centred stem rising to hy1.
            case 8:
                outl.Add(strokeToCwRect(hx0, hy0, hx1, hy0, hw));
                outl.Add(strokeToCwRect(midX, hy0, midX, hy1, hw));
                break;
            // Case 12 has two stems, at 34% and 66% of the width, instead of one.
            case 12:
                outl.Add(strokeToCwRect(hx0, hy0, hx1, hy0, hw));
                outl.Add(strokeToCwRect(leftX, hy0, leftX, hy1, hw));
                outl.Add(strokeToCwRect(rightX, hy0, rightX, hy1, hw));
                break;
            // Case 13 flips case 8: a top bar with a centred stem hanging down.
            case 13:
                outl.Add(strokeToCwRect(hx0, hy1, hx1, hy1, hw));
                outl.Add(strokeToCwRect(midX, hy1, midX, hy0, hw));
                break;
            // Case 17 is the two-stem form of case 13.
            case 17:
                outl.Add(strokeToCwRect(hx0, hy1, hx1, hy1, hw));
                outl.Add(strokeToCwRect(leftX, hy1, leftX, hy0, hw));
                outl.Add(strokeToCwRect(rightX, hy1, rightX, hy0, hw));
                break;
            default:
                // Default: a full-width bar at mid height.
                outl.Add(strokeToCwRect(hx0, midY, hx1, midY, hw));
                break;
        }
    }

    /// <summary>
    /// Draws one precomposed Hangul syllable. It splits the code into initial, medial and final
    /// indexes with the Unicode composition arithmetic, then places the parts in fixed boxes chosen
    /// by the vowel's shape. Vertical vowels sit to the right of the consonant, horizontal vowels
    /// below it, and compound vowels use both. A final, when present, takes the strip y 40..235 and
    /// everything else moves up. code must lie in AC00–D7A3, which drawAsciiOrSymbol checks before
    /// calling.
    /// </summary>
    [CompilationArgumentCounts(new int[]
    {
        1,
        1
    })]
    public static void drawHangulSyllable(List<Tuple<short, short>[]> outl, int code)
    {
        // Example 한 (U+D55C, 54620): syllableIndex 10588, initialIdx 10588 / 588 = 18, vowelIdx
        // (10588 % 588) / 28 = 4 / 28 = 0, finalIdx 10588 % 28 = 4. 588 is 21 vowels times 28
        // final slots.
        int syllableIndex = code - 44032;
        int initialIdx = syllableIndex / 588;
        int vowelIdx = syllableIndex % 588 / 28;
        int finalIdx = syllableIndex % 28;
        bool hasFinal = finalIdx > 0;
        // With a final, the half-width drops from 25 to 23 and the vowel's lower end rises from 60
        // to 300. The final strip tops out at 235 plus about 21 units of cap, below that line.
        double hw = hasFinal ? 23.0 : 25.0;
        double vowelBottom = hasFinal ? 300.0 : 60.0;
        // Vertical vowels: medial indexes 0–7 and 20.
        switch (vowelIdx)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 20:
                // The consonant takes the left box 80..470, from 30 above the vowel's lower end up
                // to 730. With a final that is y 330..730; without one it is 90..730.
                DrawConsonantStrokes(outl, hw, initialIdx, 80.0, vowelBottom + 30.0, 470.0, 740.0 - 10.0);
                // The vowel box 530..830 runs from vowelBottom to 740, so the vowel's stem rises
                // 10 units above the consonant box.
                drawVerticalVowel(outl, vowelIdx, 530.0, vowelBottom, 830.0, 740.0, hw);
                break;
            // Horizontal vowels 8, 12, 13, 17 and 18: the consonant sits on top and a wide bar
            // runs below it.
            case 8:
            case 12:
            case 13:
            case 17:
            case 18:
                {
                    // Without a final the consonant box is 140..780 by 360..740 and the vowel box
                    // is 90..830 by 100..300. With a final the consonant shrinks to 465..740 and
                    // the vowel moves up to 285..410.
                    double consonantBottom = hasFinal ? 465.0 : 360.0;
                    double vowelTop = hasFinal ? 410.0 : 300.0;
                    double vowelBase = hasFinal ? 285.0 : 100.0;
                    DrawConsonantStrokes(outl, hw, initialIdx, 140.0, consonantBottom, 780.0, 740.0);
                    drawHorizontalVowel(outl, vowelIdx, 90.0, vowelBase, 830.0, vowelTop, hw);
                    break;
                }
            // Compound vowels 9, 10, 11, 14, 15, 16 and 19 land here. The consonant narrows to
            // 85..480 and all of this syllable's strokes thin by 8%.
            default:
                {
                    double consonantBottom = hasFinal ? 485.0 : 390.0;
                    double vowelTop = hasFinal ? 435.0 : 335.0;
                    double vowelBase = hasFinal ? 305.0 : 145.0;
                    DrawConsonantStrokes(outl, hw * 0.92, initialIdx, 85.0, consonantBottom, 480.0, 740.0);
                    int horizontalIdx;
                    int verticalIdx;
                    // Each compound splits into a horizontal part and a vertical part. 9–11 take
                    // horizontal 8, 14–16 take 13, and the default case, 19, takes 18. The
                    // vertical part is 0, 1, 4, 5 or the single stem 20.
                    switch (vowelIdx)
                    {
                        case 9:
                            horizontalIdx = 8;
                            verticalIdx = 0;
                            break;
                        case 10:
                            horizontalIdx = 8;
                            verticalIdx = 1;
                            break;
                        case 11:
                            horizontalIdx = 8;
                            verticalIdx = 20;
                            break;
                        case 14:
                            horizontalIdx = 13;
                            verticalIdx = 4;
                            break;
                        case 15:
                            horizontalIdx = 13;
                            verticalIdx = 5;
                            break;
                        case 16:
                            horizontalIdx = 13;
                            verticalIdx = 20;
                            break;
                        default:
                            horizontalIdx = 18;
                            verticalIdx = 20;
                            break;
                    }
                    // The horizontal part runs 75..520 under the consonant. The vertical part has
                    // its own box from 560 to 840, to the right of both.
                    drawHorizontalVowel(outl, horizontalIdx, 75.0, vowelBase, 520.0, vowelTop, hw * 0.92);
                    drawVerticalVowel(outl, verticalIdx, 560.0, vowelBottom, 840.0, 740.0, hw * 0.92);
                    break;
                }
        }
        // The final is drawn last, in the strip 130..790 by 40..235. It uses 0.92 of this
        // syllable's half-width: 21.16.
        if (hasFinal)
        {
            drawJongseongStrokes(outl, finalIdx, 130.0, 40.0, 790.0, 235.0, hw * 0.92);
        }
    }

    /// <summary>
    /// Draws a standalone compatibility consonant, U+3131–U+314E (12593–12622), in the box 140..780
    /// by 120..660 with half-width 26. Doubled letters use DrawConsonantStrokes' own split. Cluster
    /// letters are drawn as two consonants in the boxes 100..430 and 490..820 with half-width 22.
    /// The default case covers 12622 and any other code.
    /// </summary>
    internal static void DrawCompatibilityJamo(List<Tuple<short, short>[]> outl, int code, Unit unitVar)
    {
        switch (code)
        {
            // Codes map onto DrawConsonantStrokes indexes: 12593 is 0, 12594 the doubled 1, 12596
            // is 2, and so on up to 12621 at 17. The cluster codes in between use two indexes.
            case 12593:
                DrawConsonantStrokes(outl, 26.0, 0, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12594:
                DrawConsonantStrokes(outl, 26.0, 1, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12595:
                // Unlike DrawCompoundConsonantStrokes, the halves here have fixed boxes, 100..430
                // and 490..820, with a 60-unit gap between them.
                DrawConsonantStrokes(outl, 22.0, 0, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 9, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12596:
                DrawConsonantStrokes(outl, 26.0, 2, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12597:
                DrawConsonantStrokes(outl, 22.0, 2, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 12, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12598:
                DrawConsonantStrokes(outl, 22.0, 2, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 18, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12599:
                DrawConsonantStrokes(outl, 26.0, 3, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12600:
                DrawConsonantStrokes(outl, 26.0, 4, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12601:
                DrawConsonantStrokes(outl, 26.0, 5, 140.0, 120.0, 780.0, 660.0);
                break;
            // Clusters 12602 to 12608 all start with consonant 5 on the left and pair it with the
            // same right-hand consonants as finals 9 to 15 in drawJongseongStrokes.
            case 12602:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 0, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12603:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 6, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12604:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 7, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12605:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 9, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12606:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 16, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12607:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 17, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12608:
                DrawConsonantStrokes(outl, 22.0, 5, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 18, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12609:
                DrawConsonantStrokes(outl, 26.0, 6, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12610:
                DrawConsonantStrokes(outl, 26.0, 7, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12611:
                DrawConsonantStrokes(outl, 26.0, 8, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12612:
                // 12612 pairs 7 with 9, the same pair as final 18.
                DrawConsonantStrokes(outl, 22.0, 7, 100.0, 120.0, 430.0, 660.0);
                DrawConsonantStrokes(outl, 22.0, 9, 490.0, 120.0, 820.0, 660.0);
                break;
            case 12613:
                DrawConsonantStrokes(outl, 26.0, 9, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12614:
                DrawConsonantStrokes(outl, 26.0, 10, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12615:
                DrawConsonantStrokes(outl, 26.0, 11, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12616:
                DrawConsonantStrokes(outl, 26.0, 12, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12617:
                DrawConsonantStrokes(outl, 26.0, 13, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12618:
                DrawConsonantStrokes(outl, 26.0, 14, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12619:
                DrawConsonantStrokes(outl, 26.0, 15, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12620:
                DrawConsonantStrokes(outl, 26.0, 16, 140.0, 120.0, 780.0, 660.0);
                break;
            case 12621:
                DrawConsonantStrokes(outl, 26.0, 17, 140.0, 120.0, 780.0, 660.0);
                break;
            default:
                DrawConsonantStrokes(outl, 26.0, 18, 140.0, 120.0, 780.0, 660.0);
                break;
        }
    }

    /// <summary>
    /// Draws characters that drawAsciiOrSymbol does not handle itself and that are neither Hangul
    /// syllables nor compatibility consonants. Compatibility vowels 12623–12643 (U+314F–U+3163) are
    /// drawn by their medial index. Characters with Japanese stroke data are drawn from that data.
    /// Anything else gets a box with a diagonal. ch and code hold the same character; code is used
    /// for the range test.
    /// </summary>
    internal static void DrawGlyphStrokes(List<Tuple<short, short>[]> outl, char ch, int code, Unit unitVar)
    {
        if (code >= 12623 && code <= 12643)
        {
            // The compatibility vowels run in the same order as the medial vowels of syllables, so
            // code − 12623 feeds the vowel drawers directly. 12623 gives 0.
            int vowelIdx = code - 12623;
            switch (vowelIdx)
            {
                case 8:
                case 12:
                case 13:
                case 17:
                case 18:
                    // Standalone horizontal vowels get the box 120..800 by 220..560 with
                    // half-width 26.
                    drawHorizontalVowel(outl, vowelIdx, 120.0, 220.0, 800.0, 560.0, 26.0);
                    break;
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 20:
                    // Standalone vertical vowels get the box 240..680 by 100..680.
                    drawVerticalVowel(outl, vowelIdx, 240.0, 100.0, 680.0, 680.0, 26.0);
                    break;
                case 9:
                    // Compounds use half-width 22 and two side-by-side boxes. They meet at 540 for
                    // 9 and 14, and at 520 for 10 and 15, whose vertical part has two stems. For
                    // 11, 16 and the default case there is a 20-unit gap between 560 and 580.
                    drawHorizontalVowel(outl, 8, 100.0, 200.0, 540.0, 460.0, 22.0);
                    drawVerticalVowel(outl, 0, 540.0, 100.0, 820.0, 680.0, 22.0);
                    break;
                case 10:
                    drawHorizontalVowel(outl, 8, 100.0, 200.0, 520.0, 460.0, 22.0);
                    drawVerticalVowel(outl, 1, 520.0, 100.0, 820.0, 680.0, 22.0);
                    break;
                case 11:
                    drawHorizontalVowel(outl, 8, 100.0, 200.0, 560.0, 460.0, 22.0);
                    drawVerticalVowel(outl, 20, 580.0, 100.0, 820.0, 680.0, 22.0);
                    break;
                case 14:
                    // Compounds built on 13 lift the horizontal box to 340..600; those built on 8
                    // use 200..460.
                    drawHorizontalVowel(outl, 13, 100.0, 340.0, 540.0, 600.0, 22.0);
                    drawVerticalVowel(outl, 4, 540.0, 100.0, 820.0, 680.0, 22.0);
                    break;
                case 15:
                    drawHorizontalVowel(outl, 13, 100.0, 340.0, 520.0, 600.0, 22.0);
                    drawVerticalVowel(outl, 5, 520.0, 100.0, 820.0, 680.0, 22.0);
                    break;
                case 16:
                    drawHorizontalVowel(outl, 13, 100.0, 340.0, 560.0, 600.0, 22.0);
                    drawVerticalVowel(outl, 20, 580.0, 100.0, 820.0, 680.0, 22.0);
                    break;
                default:
                    // Given the range check, only 19 reaches this case. Its single bar sits in the
                    // band 280..460.
                    drawHorizontalVowel(outl, 18, 100.0, 280.0, 560.0, 460.0, 22.0);
                    drawVerticalVowel(outl, 20, 580.0, 100.0, 820.0, 680.0, 22.0);
                    break;
            }
        }
        else
        {
            // tryGetStrokes returns an F# option, and None is represented as null, which is what
            // this test checks.
            FSharpOption<Tuple<double, double, double, double>[]> strokes = Iso7200JapaneseStrokeData.tryGetStrokes(ch);
            if (strokes != null)
            {
                Tuple<double, double, double, double>[] value = strokes.Value;
                for (int i = 0; i < value.Length; i++)
                {
                    Tuple<double, double, double, double> tuple = value[i];
                    // Each tuple is one stroke (x0, y0, x1, y1) on the same grid, and all of them
                    // get half-width 22.
                    outl.Add(strokeToCwRect(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, 22.0));
                }
            }
            else
            {
                // Fallback for characters no table covers. The box 80..460 by 40..660 is traced
                // clockwise from its top-left corner, then a diagonal runs from (140,200) to
                // (400,500).
                outl.Add(strokeToCwRect(80.0, 660.0, 460.0, 660.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 660.0, 460.0, 40.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 40.0, 80.0, 40.0, 25.0));
                outl.Add(strokeToCwRect(80.0, 40.0, 80.0, 660.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 200.0, 400.0, 500.0, 25.0));
            }
        }
    }

    /// <summary>
    /// Appends the contours for one character to outl; nothing is cleared first. Printable ASCII
    /// and the listed symbols are drawn here from fixed strokes with half-width 25. Any other
    /// character goes on to the Hangul, compatibility-consonant or remaining handlers. Each
    /// printable ASCII character and each symbol in IsStrokeDrawable's list has a case here.
    /// </summary>
    [CompilationArgumentCounts(new int[]
    {
        1,
        1
    })]
    public static void drawAsciiOrSymbol(List<Tuple<short, short>[]> outl, char ch)
    {
        switch (ch)
        {
            // Space adds no contour, so its glyph is empty but still advances 540.
            case ' ':
                return;
            // Letters and digits mostly fit the box x 85..455, y 20..700, with x-height 500 and
            // descenders at −110. With 25-unit caps the strokes reach 60..480 and −5..725.
            case '!':
                outl.Add(strokeToCwRect(270.0, 700.0, 270.0, 200.0, 25.0));
                // The exclamation point's dot is a 60-unit vertical stroke; with caps it is 50
                // wide and 110 tall.
                outl.Add(strokeToCwRect(270.0, 80.0, 270.0, 20.0, 25.0));
                return;
            case '"':
                outl.Add(strokeToCwRect(200.0, 700.0, 200.0, 520.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 700.0, 340.0, 520.0, 25.0));
                return;
            case '#':
                outl.Add(strokeToCwRect(180.0, 700.0, 180.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 700.0, 360.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 460.0, 455.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 250.0, 455.0, 250.0, 25.0));
                return;
            // The dollar sign's S is built from five right-angle strokes, and its bar reaches 50
            // above the body and down to 0.
            case '$':
                outl.Add(strokeToCwRect(455.0, 700.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 360.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0 + 50.0, 270.0, 0.0, 25.0));
                return;
            case '%':
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 700.0, 25.0));
                // The two short strokes beside the slash stand in for the small circles of a
                // percent sign.
                outl.Add(strokeToCwRect(120.0, 700.0, 200.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 160.0, 420.0, 20.0, 25.0));
                return;
            case '&':
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 540.0, 270.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 380.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 540.0, 85.0, 200.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 200.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 20.0, 455.0, 260.0, 25.0));
                return;
            case '\'':
                outl.Add(strokeToCwRect(270.0, 700.0, 270.0, 520.0, 25.0));
                return;
            case '(':
                // Parentheses are two chords meeting at mid height, 360, the same height as the
                // hyphen.
                outl.Add(strokeToCwRect(360.0, 700.0, 200.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(200.0, 360.0, 360.0, 20.0, 25.0));
                return;
            case ')':
                outl.Add(strokeToCwRect(180.0, 700.0, 340.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 360.0, 180.0, 20.0, 25.0));
                return;
            case '*':
                outl.Add(strokeToCwRect(270.0, 560.0, 270.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(110.0, 480.0, 430.0, 240.0, 25.0));
                outl.Add(strokeToCwRect(110.0, 240.0, 430.0, 480.0, 25.0));
                return;
            case '+':
                outl.Add(strokeToCwRect(270.0, 560.0, 270.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                return;
            case ',':
                // The comma is one slanted stroke dipping below the baseline to −60.
                outl.Add(strokeToCwRect(270.0, 120.0, 210.0, -60.0, 25.0));
                return;
            // Hyphen, en dash and em dash share one bar, but the dashes take the 600 advance from
            // GetSymbolAdvanceWidth while the hyphen takes 540.
            case '-':
            case '\u2013':
            case '\u2014':
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                return;
            case '.':
                // A dot is a 50-unit horizontal stroke; with caps it becomes a 100 by 50 block
                // covering 220..320 by 25..75.
                outl.Add(strokeToCwRect(270.0 - 25.0, 50.0, 270.0 + 25.0, 50.0, 25.0));
                return;
            case '/':
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 700.0, 25.0));
                return;
            case '0':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                // The zero's slash from (85,160) to (455,560) tells it apart from O, which has
                // only the four sides.
                outl.Add(strokeToCwRect(85.0, 160.0, 455.0, 560.0, 25.0));
                return;
            case '1':
                // The 1 has an entry stroke, a stem and a foot bar that runs 140..400.
                outl.Add(strokeToCwRect(160.0, 560.0, 270.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 20.0, 400.0, 20.0, 25.0));
                return;
            case '2':
                outl.Add(strokeToCwRect(85.0, 560.0, 270.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 455.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 560.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case '3':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(160.0, 360.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case '4':
                // The diagonal and the stem of 4 both start at (360,700), and the crossbar sits at
                // 240.
                outl.Add(strokeToCwRect(360.0, 700.0, 85.0, 240.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 240.0, 455.0, 240.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 700.0, 360.0, 20.0, 25.0));
                return;
            case '5':
                outl.Add(strokeToCwRect(455.0, 700.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 400.0, 355.0, 400.0, 25.0));
                // The bowl of 5 is approximated by chamfered corners, 400→315 and 155→20, on the
                // right.
                outl.Add(strokeToCwRect(355.0, 400.0, 455.0, 315.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 315.0, 455.0, 155.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 155.0, 355.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(355.0, 20.0, 165.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(165.0, 20.0, 85.0, 150.0, 25.0));
                return;
            case '6':
                outl.Add(strokeToCwRect(455.0, 700.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                return;
            case '7':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                // The 7 is a top bar and one long diagonal ending at x 200.
                outl.Add(strokeToCwRect(455.0, 700.0, 200.0, 20.0, 25.0));
                return;
            case '8':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                return;
            case '9':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case ':':
                // Colon and semicolon reuse the dot stroke at heights 460 and 120. The semicolon
                // swaps the lower dot for a comma-like slant reaching −50.
                outl.Add(strokeToCwRect(270.0 - 25.0, 460.0, 270.0 + 25.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(270.0 - 25.0, 120.0, 270.0 + 25.0, 120.0, 25.0));
                return;
            case ';':
                outl.Add(strokeToCwRect(270.0 - 25.0, 460.0, 270.0 + 25.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 140.0, 210.0, -50.0, 25.0));
                return;
            case '<':
                outl.Add(strokeToCwRect(455.0, 560.0, 85.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 160.0, 25.0));
                return;
            case '=':
                // The equals bars sit 90 units above and below mid height, 360.
                outl.Add(strokeToCwRect(85.0, 450.0, 455.0, 450.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 270.0, 455.0, 270.0, 25.0));
                return;
            case '>':
                outl.Add(strokeToCwRect(85.0, 560.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 360.0, 85.0, 160.0, 25.0));
                return;
            case '?':
                outl.Add(strokeToCwRect(85.0, 560.0, 270.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 455.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 560.0, 270.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 360.0, 270.0, 180.0, 25.0));
                // The question mark's dot is a 50-unit stroke from 70 to 20.
                outl.Add(strokeToCwRect(270.0, 70.0, 270.0, 20.0, 25.0));
                return;
            case '@':
                // The at sign is a rectangular spiral: it starts at the bottom right, runs round
                // the outer box and ends at an inner rectangle from 220 to 455.
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 220.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 220.0, 220.0, 220.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 220.0, 220.0, 480.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 480.0, 455.0, 480.0, 25.0));
                return;
            case 'A':
                outl.Add(strokeToCwRect(270.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 455.0, 20.0, 25.0));
                // The crossbar of A sits at 240, inside the two legs from the apex (270,700).
                outl.Add(strokeToCwRect(140.0, 240.0, 400.0, 240.0, 25.0));
                return;
            case 'B':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 390.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(390.0, 700.0, 455.0, 530.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 530.0, 390.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 390.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(390.0, 360.0, 455.0, 190.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 190.0, 390.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 390.0, 20.0, 25.0));
                return;
            case 'C':
                // Round capitals such as C, D, G, O and S are built from straight chords or square
                // corners, with no curves.
                outl.Add(strokeToCwRect(455.0, 580.0, 360.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 700.0, 180.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 700.0, 85.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 540.0, 85.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 180.0, 180.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 20.0, 360.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 20.0, 455.0, 140.0, 25.0));
                return;
            case 'D':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 340.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 700.0, 455.0, 520.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 520.0, 455.0, 200.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 200.0, 340.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 20.0, 85.0, 20.0, 25.0));
                return;
            case 'E':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 390.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case 'F':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 390.0, 360.0, 25.0));
                return;
            case 'G':
                outl.Add(strokeToCwRect(455.0, 580.0, 360.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 700.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 360.0, 455.0, 360.0, 25.0));
                return;
            case 'H':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 360.0, 455.0, 360.0, 25.0));
                return;
            case 'I':
                outl.Add(strokeToCwRect(150.0, 700.0, 390.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(150.0, 20.0, 390.0, 20.0, 25.0));
                return;
            case 'J':
                outl.Add(strokeToCwRect(160.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 700.0, 380.0, 140.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 140.0, 240.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 20.0, 85.0, 160.0, 25.0));
                return;
            case 'K':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 85.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(200.0, 420.0, 455.0, 20.0, 25.0));
                return;
            case 'L':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case 'M':
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 270.0, 240.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 240.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                return;
            case 'N':
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 455.0, 700.0, 25.0));
                return;
            case 'O':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                return;
            case 'P':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 360.0, 85.0, 360.0, 25.0));
                return;
            case 'Q':
                // Q is O plus a tail that reaches past the box to (480,−40).
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 220.0, 480.0, -40.0, 25.0));
                return;
            case 'R':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 360.0, 85.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 360.0, 455.0, 20.0, 25.0));
                return;
            case 'S':
                outl.Add(strokeToCwRect(455.0, 570.0, 365.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(365.0, 700.0, 175.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(175.0, 700.0, 85.0, 570.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 570.0, 85.0, 455.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 455.0, 455.0, 265.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 265.0, 455.0, 150.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 150.0, 365.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(365.0, 20.0, 175.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(175.0, 20.0, 85.0, 150.0, 25.0));
                return;
            case 'T':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 270.0, 20.0, 25.0));
                return;
            case 'U':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 455.0, 700.0, 25.0));
                return;
            case 'V':
                outl.Add(strokeToCwRect(85.0, 700.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 20.0, 455.0, 700.0, 25.0));
                return;
            case 'W':
                // W is four strokes whose middle point rises to 420.
                outl.Add(strokeToCwRect(85.0, 700.0, 170.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(170.0, 20.0, 270.0, 420.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 420.0, 370.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(370.0, 20.0, 455.0, 700.0, 25.0));
                return;
            case 'X':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 85.0, 20.0, 25.0));
                return;
            case 'Y':
                outl.Add(strokeToCwRect(85.0, 700.0, 270.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 270.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 360.0, 270.0, 20.0, 25.0));
                return;
            case 'Z':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case '[':
                outl.Add(strokeToCwRect(360.0, 700.0, 180.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 700.0, 180.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 20.0, 360.0, 20.0, 25.0));
                return;
            case '\\':
                outl.Add(strokeToCwRect(85.0, 700.0, 455.0, 20.0, 25.0));
                return;
            case ']':
                outl.Add(strokeToCwRect(180.0, 700.0, 360.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 700.0, 360.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 20.0, 180.0, 20.0, 25.0));
                return;
            case '^':
                outl.Add(strokeToCwRect(120.0, 480.0, 270.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 420.0, 480.0, 25.0));
                return;
            case '_':
                // The underscore lies at y 0, below the 20 baseline, and runs 60..480, wider than
                // the letter box.
                outl.Add(strokeToCwRect(60.0, 0.0, 480.0, 0.0, 25.0));
                return;
            case '`':
                outl.Add(strokeToCwRect(200.0, 700.0, 320.0, 540.0, 25.0));
                return;
            case 'a':
                // Lowercase bodies use 500 as their top, and ascenders reach 700.
                outl.Add(strokeToCwRect(120.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 280.0, 85.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 280.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case 'b':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                return;
            case 'c':
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case 'd':
                outl.Add(strokeToCwRect(455.0, 700.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case 'e':
                outl.Add(strokeToCwRect(85.0, 270.0, 455.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 270.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case 'f':
                outl.Add(strokeToCwRect(420.0, 700.0, 220.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 700.0, 220.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(100.0, 440.0, 380.0, 440.0, 25.0));
                return;
            case 'g':
                // g, j, p, q and y drop to −110 for descenders.
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 160.0, 455.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, -110.0, 25.0));
                outl.Add(strokeToCwRect(455.0, -110.0, 85.0, -110.0, 25.0));
                return;
            case 'h':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 440.0, 455.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 440.0, 455.0, 20.0, 25.0));
                return;
            case 'i':
                // The dots of i and j are short vertical strokes from 660 to 600.
                outl.Add(strokeToCwRect(270.0, 660.0, 270.0, 600.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 500.0, 270.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 500.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(160.0, 20.0, 380.0, 20.0, 25.0));
                return;
            case 'j':
                outl.Add(strokeToCwRect(340.0, 660.0, 340.0, 600.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 500.0, 340.0, -110.0, 25.0));
                outl.Add(strokeToCwRect(340.0, -110.0, 160.0, -110.0, 25.0));
                return;
            case 'k':
                outl.Add(strokeToCwRect(85.0, 700.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(420.0, 500.0, 85.0, 240.0, 25.0));
                outl.Add(strokeToCwRect(200.0, 300.0, 440.0, 20.0, 25.0));
                return;
            case 'l':
                outl.Add(strokeToCwRect(180.0, 700.0, 270.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 700.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(160.0, 20.0, 380.0, 20.0, 25.0));
                return;
            case 'm':
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 500.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                return;
            case 'n':
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                return;
            case 'o':
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 500.0, 25.0));
                return;
            case 'p':
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, -110.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 140.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 140.0, 85.0, 140.0, 25.0));
                return;
            case 'q':
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, -110.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 140.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 140.0, 455.0, 140.0, 25.0));
                return;
            case 'r':
                // r is a stem at 140 with a short arm rising to (400,500).
                outl.Add(strokeToCwRect(140.0, 500.0, 140.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 420.0, 400.0, 500.0, 25.0));
                return;
            case 's':
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 260.0, 455.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 260.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                return;
            case 't':
                // The stem of t starts at 640, below the 700 ascender line, with a foot bar
                // running to the right.
                outl.Add(strokeToCwRect(270.0, 640.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 500.0, 420.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 20.0, 400.0, 20.0, 25.0));
                return;
            case 'u':
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                return;
            case 'v':
                outl.Add(strokeToCwRect(85.0, 500.0, 270.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 20.0, 455.0, 500.0, 25.0));
                return;
            case 'w':
                outl.Add(strokeToCwRect(85.0, 500.0, 170.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(170.0, 20.0, 270.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 320.0, 370.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(370.0, 20.0, 455.0, 500.0, 25.0));
                return;
            case 'x':
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 20.0, 25.0));
                return;
            case 'y':
                outl.Add(strokeToCwRect(85.0, 500.0, 270.0, 140.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 160.0, -110.0, 25.0));
                return;
            case 'z':
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                return;
            case '{':
                // Braces point out to 140 and 400 at mid height, 360.
                outl.Add(strokeToCwRect(360.0, 700.0, 240.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 700.0, 240.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 360.0, 240.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 360.0, 240.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 20.0, 360.0, 20.0, 25.0));
                return;
            case '|':
                // The vertical bar runs from 740 to −40, beyond the usual top and bottom.
                outl.Add(strokeToCwRect(270.0, 700.0 + 40.0, 270.0, -40.0, 25.0));
                return;
            case '}':
                outl.Add(strokeToCwRect(180.0, 700.0, 300.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 700.0, 300.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 360.0, 400.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 360.0, 300.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 20.0, 180.0, 20.0, 25.0));
                return;
            case '~':
                // The tilde is a three-segment zigzag around mid height.
                outl.Add(strokeToCwRect(85.0, 340.0, 210.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(210.0, 440.0, 330.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(330.0, 280.0, 455.0, 380.0, 25.0));
                return;
            case '\u2191':
                // The arrows and the symbols after them have the 600 advance and are centred near
                // x 300. The shafts of the left and right arrows span 60..540, and the heads
                // branch from the tip.
                outl.Add(strokeToCwRect(300.0, 60.0, 300.0, 680.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 680.0, 130.0, 470.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 680.0, 470.0, 470.0, 25.0));
                return;
            case '\u2193':
                outl.Add(strokeToCwRect(300.0, 60.0, 300.0, 680.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 60.0, 130.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 60.0, 470.0, 270.0, 25.0));
                return;
            case '\u2192':
                outl.Add(strokeToCwRect(60.0, 360.0, 540.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(540.0, 360.0, 350.0, 530.0, 25.0));
                outl.Add(strokeToCwRect(540.0, 360.0, 350.0, 190.0, 25.0));
                return;
            case '\u2190':
                outl.Add(strokeToCwRect(60.0, 360.0, 540.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(60.0, 360.0, 250.0, 530.0, 25.0));
                outl.Add(strokeToCwRect(60.0, 360.0, 250.0, 190.0, 25.0));
                return;
            case '\u2194':
                outl.Add(strokeToCwRect(60.0, 360.0, 540.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(60.0, 360.0, 220.0, 510.0, 25.0));
                outl.Add(strokeToCwRect(60.0, 360.0, 220.0, 210.0, 25.0));
                outl.Add(strokeToCwRect(540.0, 360.0, 380.0, 510.0, 25.0));
                outl.Add(strokeToCwRect(540.0, 360.0, 380.0, 210.0, 25.0));
                return;
            case '\u0394':
            case '\u2206':
                // Greek capital delta and the increment sign share one triangle.
                outl.Add(strokeToCwRect(300.0, 700.0, 80.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 700.0, 520.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(80.0, 20.0, 520.0, 20.0, 25.0));
                return;
            case '\u2264':
                // ≤ and ≥ are each an angle bracket with a bar at 80 underneath.
                outl.Add(strokeToCwRect(480.0, 620.0, 120.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 400.0, 480.0, 200.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 80.0, 480.0, 80.0, 25.0));
                return;
            case '\u2265':
                outl.Add(strokeToCwRect(120.0, 620.0, 480.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(480.0, 400.0, 120.0, 200.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 80.0, 480.0, 80.0, 25.0));
                return;
            case '\u00B7':
                // The middle dot is an 80-unit stroke at 360, the mid height that the hyphen and
                // minus also use.
                outl.Add(strokeToCwRect(260.0, 360.0, 340.0, 360.0, 25.0));
                return;
            case '\u00D7':
                // The multiplication sign is a 360-unit square X centred on (300,360).
                outl.Add(strokeToCwRect(120.0, 180.0, 480.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 540.0, 480.0, 180.0, 25.0));
                return;
            case '\u2229':
                // The intersection sign is three sides of a rectangle, open at the bottom.
                outl.Add(strokeToCwRect(120.0, 20.0, 120.0, 580.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 580.0, 480.0, 580.0, 25.0));
                outl.Add(strokeToCwRect(480.0, 580.0, 480.0, 20.0, 25.0));
                return;
            case '\u2026':
                // Three dot blocks, 50 units long before caps, start 175 apart.
                outl.Add(strokeToCwRect(100.0, 50.0, 150.0, 50.0, 25.0));
                outl.Add(strokeToCwRect(275.0, 50.0, 325.0, 50.0, 25.0));
                outl.Add(strokeToCwRect(450.0, 50.0, 500.0, 50.0, 25.0));
                return;
            case '\u2212':
                outl.Add(strokeToCwRect(80.0, 360.0, 520.0, 360.0, 25.0));
                return;
            case '\u00B1':
                // The plus-minus sign's vertical stroke crosses the upper bar only; the lower bar
                // at 160 stands alone.
                outl.Add(strokeToCwRect(120.0, 460.0, 480.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 620.0, 300.0, 300.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 160.0, 480.0, 160.0, 25.0));
                return;
            case '\u03A9':
            case '\u2126':
                // The ohm sign and capital omega share one outline, ending in two short feet.
                outl.Add(strokeToCwRect(80.0, 20.0, 210.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(210.0, 20.0, 150.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(150.0, 260.0, 150.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(150.0, 540.0, 300.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 700.0, 450.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(450.0, 540.0, 450.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(450.0, 260.0, 390.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(390.0, 20.0, 520.0, 20.0, 25.0));
                return;
            case '\u00A7':
                // The section sign is six connected or stacked chords in a double S.
                outl.Add(strokeToCwRect(420.0, 700.0, 200.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(200.0, 700.0, 160.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(160.0, 560.0, 440.0, 420.0, 25.0));
                outl.Add(strokeToCwRect(160.0, 460.0, 440.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(440.0, 320.0, 400.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(400.0, 160.0, 180.0, 20.0, 25.0));
                return;
            case '\u00B2':
                // Superscript two and three are set between 400 and 640, above the x-height.
                outl.Add(strokeToCwRect(180.0, 640.0, 420.0, 640.0, 25.0));
                outl.Add(strokeToCwRect(420.0, 640.0, 420.0, 520.0, 25.0));
                outl.Add(strokeToCwRect(420.0, 520.0, 180.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 400.0, 440.0, 400.0, 25.0));
                return;
            case '\u00B3':
                outl.Add(strokeToCwRect(180.0, 640.0, 420.0, 640.0, 25.0));
                outl.Add(strokeToCwRect(420.0, 640.0, 420.0, 520.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 520.0, 420.0, 520.0, 25.0));
                outl.Add(strokeToCwRect(420.0, 520.0, 420.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 400.0, 420.0, 400.0, 25.0));
                return;
            case '\u00B5':
            case '\u03BC':
                // The micro sign and Greek mu share a glyph whose left stem descends to −40.
                outl.Add(strokeToCwRect(140.0, -40.0, 140.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 140.0, 380.0, 140.0, 25.0));
                outl.Add(strokeToCwRect(420.0, 500.0, 420.0, 20.0, 25.0));
                return;
            case '\u00B0':
                // The degree sign is an octagon of eight chords around (270,575).
                outl.Add(strokeToCwRect(235.0, 650.0, 305.0, 650.0, 25.0));
                outl.Add(strokeToCwRect(305.0, 650.0, 350.0, 605.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 605.0, 350.0, 545.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 545.0, 305.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(305.0, 500.0, 235.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(235.0, 500.0, 190.0, 545.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 545.0, 190.0, 605.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 605.0, 235.0, 650.0, 25.0));
                return;
            case '\u00D8':
            case '\u00F8':
                // Ø and ø share one octagon with a slash from (100,100) to (500,620).
                outl.Add(strokeToCwRect(220.0, 560.0, 380.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 560.0, 460.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 460.0, 460.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 260.0, 380.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 160.0, 220.0, 160.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 160.0, 140.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 260.0, 140.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 460.0, 220.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(100.0, 100.0, 500.0, 620.0, 25.0));
                return;
            case '\u2260':
                // The slash of ≠ crosses both bars.
                outl.Add(strokeToCwRect(120.0, 440.0, 480.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 280.0, 480.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 140.0, 420.0, 580.0, 25.0));
                return;
            case '\u2248':
                // ≈ is two three-segment zigzags at 440–500 and 260–320.
                outl.Add(strokeToCwRect(120.0, 440.0, 240.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 500.0, 360.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 400.0, 480.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 260.0, 240.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 320.0, 360.0, 220.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 220.0, 480.0, 280.0, 25.0));
                return;
            case '\u2022':
                // The bullet is a small square outline, 120 by 100.
                outl.Add(strokeToCwRect(240.0, 320.0, 360.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 320.0, 360.0, 420.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 420.0, 240.0, 420.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 420.0, 240.0, 320.0, 25.0));
                return;
            case '\u25B6':
                // The pointing triangles have a vertical base and an apex at mid height, 360.
                outl.Add(strokeToCwRect(140.0, 160.0, 140.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 560.0, 460.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 360.0, 140.0, 160.0, 25.0));
                return;
            case '\u25C0':
                outl.Add(strokeToCwRect(460.0, 160.0, 460.0, 560.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 560.0, 140.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 360.0, 460.0, 160.0, 25.0));
                return;
            case '\u25A0':
                // The filled square repeats the hollow square's four sides and adds an X inside.
                // The filled circle, triangles and diamond below likewise add inner strokes to
                // their hollow outlines.
                outl.Add(strokeToCwRect(140.0, 180.0, 460.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 180.0, 460.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 540.0, 140.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 540.0, 140.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(200.0, 240.0, 400.0, 480.0, 25.0));
                outl.Add(strokeToCwRect(200.0, 480.0, 400.0, 240.0, 25.0));
                return;
            case '\u25A1':
                outl.Add(strokeToCwRect(140.0, 180.0, 460.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 180.0, 460.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(460.0, 540.0, 140.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 540.0, 140.0, 180.0, 25.0));
                return;
            case '\u25CB':
                // The circles are octagons centred on (300,360).
                outl.Add(strokeToCwRect(230.0, 540.0, 370.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(370.0, 540.0, 470.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 440.0, 470.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 280.0, 370.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(370.0, 180.0, 230.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(230.0, 180.0, 130.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(130.0, 280.0, 130.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(130.0, 440.0, 230.0, 540.0, 25.0));
                return;
            case '\u25CF':
                outl.Add(strokeToCwRect(230.0, 540.0, 370.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(370.0, 540.0, 470.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 440.0, 470.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 280.0, 370.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(370.0, 180.0, 230.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(230.0, 180.0, 130.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(130.0, 280.0, 130.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(130.0, 440.0, 230.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(210.0, 260.0, 390.0, 460.0, 25.0));
                outl.Add(strokeToCwRect(210.0, 460.0, 390.0, 260.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 220.0, 300.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(170.0, 360.0, 430.0, 360.0, 25.0));
                return;
            case '\u25CE':
                // The bullseye is two concentric octagons, both centred on (300,360).
                outl.Add(strokeToCwRect(220.0, 550.0, 380.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 550.0, 480.0, 450.0, 25.0));
                outl.Add(strokeToCwRect(480.0, 450.0, 480.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(480.0, 270.0, 380.0, 170.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 170.0, 220.0, 170.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 170.0, 120.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 270.0, 120.0, 450.0, 25.0));
                outl.Add(strokeToCwRect(120.0, 450.0, 220.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(260.0, 440.0, 340.0, 440.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 440.0, 380.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 400.0, 380.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 320.0, 340.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(340.0, 280.0, 260.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(260.0, 280.0, 220.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 320.0, 220.0, 400.0, 25.0));
                outl.Add(strokeToCwRect(220.0, 400.0, 260.0, 440.0, 25.0));
                return;
            case '\u25B3':
                // The up triangles share the base 130..470 at 180 and an apex at (300,550); the
                // down triangles flip that.
                outl.Add(strokeToCwRect(130.0, 180.0, 300.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 550.0, 470.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 180.0, 130.0, 180.0, 25.0));
                return;
            case '\u25B2':
                outl.Add(strokeToCwRect(130.0, 180.0, 300.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 550.0, 470.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 180.0, 130.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 210.0, 300.0, 490.0, 25.0));
                outl.Add(strokeToCwRect(215.0, 280.0, 385.0, 280.0, 25.0));
                return;
            case '\u25BD':
                outl.Add(strokeToCwRect(130.0, 550.0, 470.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 550.0, 300.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 180.0, 130.0, 550.0, 25.0));
                return;
            case '\u25BC':
                outl.Add(strokeToCwRect(130.0, 550.0, 470.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 550.0, 300.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 180.0, 130.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 240.0, 300.0, 520.0, 25.0));
                outl.Add(strokeToCwRect(215.0, 450.0, 385.0, 450.0, 25.0));
                return;
            case '\u25C7':
                // The diamonds' points are at 130 and 470 horizontally and 180 and 550 vertically.
                outl.Add(strokeToCwRect(300.0, 550.0, 470.0, 365.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 365.0, 300.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 180.0, 130.0, 365.0, 25.0));
                outl.Add(strokeToCwRect(130.0, 365.0, 300.0, 550.0, 25.0));
                return;
            case '\u25C6':
                outl.Add(strokeToCwRect(300.0, 550.0, 470.0, 365.0, 25.0));
                outl.Add(strokeToCwRect(470.0, 365.0, 300.0, 180.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 180.0, 130.0, 365.0, 25.0));
                outl.Add(strokeToCwRect(130.0, 365.0, 300.0, 550.0, 25.0));
                outl.Add(strokeToCwRect(300.0, 230.0, 300.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(180.0, 365.0, 420.0, 365.0, 25.0));
                return;
            case '\u2713':
                // The check mark is a short stroke down to (250,140) and a long one up to
                // (500,600).
                outl.Add(strokeToCwRect(120.0, 320.0, 250.0, 140.0, 25.0));
                outl.Add(strokeToCwRect(250.0, 140.0, 500.0, 600.0, 25.0));
                return;
            case '\u00C4':
                // Capitals with umlaut drop their top to 620 so the two dots fit at 680..740. The
                // lowercase ones keep the 500 x-height and put the dots at 580..640.
                outl.Add(strokeToCwRect(270.0, 620.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 620.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(140.0, 220.0, 400.0, 220.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 740.0, 190.0, 680.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 740.0, 350.0, 680.0, 25.0));
                return;
            case '\u00D6':
                outl.Add(strokeToCwRect(85.0, 620.0, 455.0, 620.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 620.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 620.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 740.0, 190.0, 680.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 740.0, 350.0, 680.0, 25.0));
                return;
            case '\u00DC':
                outl.Add(strokeToCwRect(85.0, 620.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 455.0, 620.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 740.0, 190.0, 680.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 740.0, 350.0, 680.0, 25.0));
                return;
            case '\u00E4':
                outl.Add(strokeToCwRect(120.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 280.0, 85.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 280.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 640.0, 190.0, 580.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 640.0, 350.0, 580.0, 25.0));
                return;
            case '\u00F6':
                outl.Add(strokeToCwRect(85.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 20.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 640.0, 190.0, 580.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 640.0, 350.0, 580.0, 25.0));
                return;
            case '\u00FC':
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(190.0, 640.0, 190.0, 580.0, 25.0));
                outl.Add(strokeToCwRect(350.0, 640.0, 350.0, 580.0, 25.0));
                return;
            case '\u00DF':
                // ß has a left stem and a stepped right side ending at (180,20).
                outl.Add(strokeToCwRect(85.0, 20.0, 85.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 700.0, 380.0, 700.0, 25.0));
                outl.Add(strokeToCwRect(380.0, 700.0, 455.0, 540.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 540.0, 260.0, 360.0, 25.0));
                outl.Add(strokeToCwRect(260.0, 360.0, 455.0, 200.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 200.0, 360.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 20.0, 180.0, 20.0, 25.0));
                return;
            case '\u00C9':
                // Accents are single slanted strokes above the letter; É drops its top to 620, as
                // the umlaut capitals do.
                outl.Add(strokeToCwRect(85.0, 620.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 620.0, 455.0, 620.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 320.0, 390.0, 320.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 680.0, 380.0, 760.0, 25.0));
                return;
            case '\u00E9':
                outl.Add(strokeToCwRect(85.0, 270.0, 455.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 270.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(240.0, 560.0, 380.0, 650.0, 25.0));
                return;
            case '\u00E8':
                outl.Add(strokeToCwRect(85.0, 270.0, 455.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 270.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 560.0, 220.0, 650.0, 25.0));
                return;
            case '\u00EA':
                outl.Add(strokeToCwRect(85.0, 270.0, 455.0, 270.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 270.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                // The circumflex is two strokes meeting at (270,650).
                outl.Add(strokeToCwRect(190.0, 560.0, 270.0, 650.0, 25.0));
                outl.Add(strokeToCwRect(270.0, 650.0, 350.0, 560.0, 25.0));
                return;
            case '\u00E0':
                outl.Add(strokeToCwRect(120.0, 500.0, 455.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 500.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(455.0, 280.0, 85.0, 280.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 280.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(360.0, 560.0, 220.0, 650.0, 25.0));
                return;
            case '\u00E7':
                outl.Add(strokeToCwRect(455.0, 500.0, 85.0, 500.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 500.0, 85.0, 20.0, 25.0));
                outl.Add(strokeToCwRect(85.0, 20.0, 455.0, 20.0, 25.0));
                // The cedilla is one stroke from the bottom bar of c down to −80.
                outl.Add(strokeToCwRect(270.0, 20.0, 220.0, -80.0, 25.0));
                return;
        }
        // Only non-ASCII characters without a symbol case get past the switch.
        int code = ch;
        // Precomposed syllables, AC00–D7A3.
        if (code >= 44032 && code <= 55203)
        {
            drawHangulSyllable(outl, code);
        }
        else if (code >= 12593 && code <= 12622)
        {
            // Compatibility consonants U+3131–U+314E. The compatibility vowels, from 12623 on, go
            // to DrawGlyphStrokes instead.
            DrawCompatibilityJamo(outl, code, null);
        }
        else
        {
            DrawGlyphStrokes(outl, ch, code, null);
        }
    }

    /// <summary>
    /// Reports whether a character outside ASCII and the Hangul ranges has a stroke glyph. The
    /// result is true for each symbol with a case in drawAsciiOrSymbol; otherwise it is whatever
    /// the Japanese stroke data reports. This list has to match drawAsciiOrSymbol's symbol cases: a
    /// symbol drawn there but missing here is reported as unsupported unless the Japanese data
    /// lists it.
    /// </summary>
    internal static bool IsStrokeDrawable(char ch, Unit unitVar)
    {
        switch (ch)
        {
            case '\u00A7':
            case '\u00B0':
            case '\u00B1':
            case '\u00B2':
            case '\u00B3':
            case '\u00B5':
            case '\u00B7':
            case '\u00C4':
            case '\u00C9':
            case '\u00D6':
            case '\u00D7':
            case '\u00D8':
            case '\u00DC':
            case '\u00DF':
            case '\u00E0':
            case '\u00E4':
            case '\u00E7':
            case '\u00E8':
            case '\u00E9':
            case '\u00EA':
            case '\u00F6':
            case '\u00F8':
            case '\u00FC':
            case '\u0394':
            case '\u03A9':
            case '\u03BC':
            case '\u2013':
            case '\u2014':
            case '\u2022':
            case '\u2026':
            case '\u2126':
            case '\u2190':
            case '\u2191':
            case '\u2192':
            case '\u2193':
            case '\u2194':
            case '\u2206':
            case '\u2212':
            case '\u2229':
            case '\u2248':
            case '\u2260':
            case '\u2264':
            case '\u2265':
            case '\u25A0':
            case '\u25A1':
            case '\u25B2':
            case '\u25B3':
            case '\u25B6':
            case '\u25BC':
            case '\u25BD':
            case '\u25C0':
            case '\u25C6':
            case '\u25C7':
            case '\u25CB':
            case '\u25CE':
            case '\u25CF':
            case '\u2713':
                return true;
        }
        return Iso7200JapaneseStrokeData.isSupported(ch);
    }

    /// <summary>
    /// Reports whether a character has a stroke glyph: printable ASCII, precomposed Hangul,
    /// compatibility jamo, or one of the drawable symbols and Japanese characters.
    /// </summary>
    public static bool isSupportedGlyph(char ch)
    {
        // The compatibility range here, 12593..12643 (U+3131–U+3163), covers the consonants and
        // vowels that have drawing code. It is narrower than the 3130–318F block that
        // glyphAdvanceWidth treats as wide. Code 127 and control characters below 32 are settled
        // by IsStrokeDrawable.
        int code = ch;
        return (code >= 32 && code <= 126)
            || (code >= 44032 && code <= 55203)
            || (code >= 12593 && code <= 12643)
            || IsStrokeDrawable(ch, null);
    }

    public static char[] unsupportedGlyphs(string text)
    {
        // Null and empty text both give an empty array, not null.
        if (string.IsNullOrEmpty(text))
        {
            return Array.Empty<char>();
        }
        // The string is enumerated as a sequence of char, so a surrogate pair is checked as two
        // separate units. Seq.distinct keeps the first occurrence of each character, in order.
        return SeqModule.ToArray(SeqModule.Distinct(SeqModule.Filter((FSharpFunc<char, bool>)UnsupportedGlyphPredicate.Instance, text)));
    }

    /// <summary>
    /// Sums data as big-endian 32-bit words, padding the last word with zero bytes; the sum wraps
    /// past 2^32 under C#'s default unchecked arithmetic. For bytes 01 02 03 04 05 the words are
    /// 0x01020304 and 0x05000000, which sum to 0x06020304. An empty array gives 0. The calculation
    /// matches the TrueType table checksum.
    /// </summary>
    internal static uint ComputeChecksum(byte[] data)
    {
        uint sum = 0u;
        for (int i = 0; i < data.Length; i += 4)
        {
            uint b0 = data[i];
            // Bytes past the end count as zero, which pads a length that is not a multiple of
            // four.
            uint b1 = (i + 1 < data.Length) ? data[i + 1] : 0u;
            uint b2 = (i + 2 < data.Length) ? data[i + 2] : 0u;
            uint b3 = (i + 3 < data.Length) ? data[i + 3] : 0u;
            // b0 goes into the top byte, so byte order matters: assembling the words little-endian
            // would change every sum.
            uint word = (b0 << 24) | (b1 << 16) | (b2 << 8) | b3;
            sum += word;
        }
        return sum;
    }

    /// <summary>
    /// Writes a PDF ToUnicode CMap that maps code i + 1 to sortedChars[i]. The array is used in the
    /// order given and is neither sorted nor deduplicated here, so the font that uses this map must
    /// assign codes in the same order.
    /// </summary>
    public static string buildToUnicodeCMap(char[] sortedChars)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Fixed header naming the Adobe-Identity-UCS map, with a two-byte code space 0000–FFFF
        // declared next.
        stringBuilder.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
        stringBuilder.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
        stringBuilder.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
        stringBuilder.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
        int count = sortedChars.Length;
        int start = 0;
        // Entries go out in bfchar blocks of at most 100, the limit one such block may hold: 250
        // characters give blocks of 100, 100 and 50. An empty array writes no block, only the
        // header and trailer.
        while (start < count)
        {
            int chunk = Math.Min(100, count - start);
            stringBuilder.AppendFormat("{0} beginbfchar\n", chunk);
            for (int j = 0; j < chunk; j++)
            {
                // Codes start at 1, not 0, so sortedChars[0] is code 0001.
                int cid = start + j + 1;
                // A char converts to its UTF-16 value, so a surrogate half is mapped on its own.
                int unicode = sortedChars[start + j];
                // X4 pads to at least four hex digits, so 'A' is written as <0041>.
                stringBuilder.AppendFormat("<{0:X4}> <{1:X4}>\n", cid, unicode);
            }
            stringBuilder.Append("endbfchar\n");
            start += chunk;
        }
        // Closing lines that register the CMap resource and end the two dictionaries the header
        // opened.
        stringBuilder.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// The filter for unsupportedGlyphs as an F# function object. It holds no state, so one shared
    /// instance serves every call.
    /// </summary>
    [Serializable]
    internal sealed class UnsupportedGlyphPredicate : FSharpFunc<char, bool>
    {
        internal static readonly UnsupportedGlyphPredicate Instance = new UnsupportedGlyphPredicate();

        public override bool Invoke(char ch)
        {
            // Control characters below space are ruled out before isSupportedGlyph is consulted.
            if (ch >= ' ')
            {
                // Any other character is reported when isSupportedGlyph rejects it.
                return !Iso7200StrokeFont.isSupportedGlyph(ch);
            }
            return false;
        }
    }
}
