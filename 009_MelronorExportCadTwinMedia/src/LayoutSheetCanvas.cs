/*
 * Builds one sheet of a CAD drawing from text and simple shapes. Text is written twice: as an
 * encoded DWG blob in entities and as a primitive in the list returned by current(), so the two
 * stay in step. Dashed lines, centre lines, arcs, hatching and hex tags are all broken into
 * straight segments and passed to AddLine.
 */
using System;
using System.Collections.Generic;

namespace Melronor.Export.CadTwinMedia;

[Serializable]
public partial class LayoutSheetCanvas
{
    /// <summary>DWG entity section blobs.</summary>
    internal List<byte[]> entities;

    /// <summary>Sheet-local primitive lists, filled in parallel with `entities`.</summary>
    internal List<List<Melronor.Export.Abstractions.Ac1009DwgWriter.CadPrimitive>> sheets;
    internal List<double> origins;

    public void AddText(int color, double x, double y, double height, string text)
    {
        // Null, empty or whitespace-only text adds nothing to either list.
        if (string.IsNullOrWhiteSpace(text))
            return;
        // Text height is scaled by 1.36 and clamped to 3.8–6.6: height 2 gives 2.72, raised to
        // 3.8; height 4.2 gives 5.712; height 6 gives 8.16, capped at 6.6.
        double sz = Math.Min(6.6, Math.Max(3.8, height * 1.36));
        entities.Add(Melronor.Export.Abstractions.Ac1009DwgWriter.encodeDwgText(color, x, y, sz, text));
        // Uses the same clamped size as the encoded blob, so the entity and its primitive describe
        // identical text.
        current().Add(Melronor.Export.Abstractions.Ac1009DwgWriter.CadPrimitive.NewCadPrimText(color, x, y, sz, text));
    }

    /// <summary>Dashed line drawn as separate dash segments, each followed by a gap.</summary>
    public void AddDashedLine(int color, double x1, double y1, double x2, double y2, double dashLen, double gapLen)
    {
        double dx = x2 - x1, dy = y2 - y1;
        double len = Math.Sqrt(dx * dx + dy * dy);
        // Skips near-zero lengths, which would otherwise divide by zero when building the unit
        // direction below.
        if (len <= 1e-3) return;
        double ux = dx / len, uy = dy / len;
        // Each step covers one dash plus one gap. For len 10, dash 3 and gap 2, dashes run 0–3 and
        // 5–8, and t = 10 ends the loop.
        for (double t = 0; t < len; t += dashLen + gapLen)
        {
            // Clips the last dash to the end point, so it may be shorter than dashLen.
            double te = Math.Min(len, t + dashLen);
            AddLine(color, x1 + ux * t, y1 + uy * t, x1 + ux * te, y1 + uy * te);
        }
    }

    public void AddCenterLine(int color, double x1, double y1, double x2, double y2)
    {
        double dx = x2 - x1, dy = y2 - y1;
        double len = Math.Sqrt(dx * dx + dy * dy);
        if (len <= 1e-3) return;
        double ux = dx / len, uy = dy / len;
        // Repeats a 12.6-unit pattern: long dash 0–7.5, gap, short dash 9.2–11.0, gap.
        for (double t = 0; t < len; t += 12.6)
        {
            double te = Math.Min(len, t + 7.5);
            AddLine(color, x1 + ux * t, y1 + uy * t, x1 + ux * te, y1 + uy * te);
            double u = t + 9.2;
            // Drops the short dash when it would start past the end, and clips it otherwise.
            if (u < len) { double va = Math.Min(len, u + 1.8); AddLine(color, x1 + ux * u, y1 + uy * u, x1 + ux * va, y1 + uy * va); }
        }
    }

    /// <summary>Arc approximated by `segs` line segments (at least 4).</summary>
    public void AddArc(int color, double cx, double cy, double r, double startDeg, double endDeg, int segs)
    {
        // Segment counts below 4, including zero or negative ones, are raised to 4.
        int n = Math.Max(4, segs);
        for (int i = 0; i < n; i++)
        {
            // Angles are interpolated in degrees and then converted to radians. For 0→90 with 4
            // segments, the segment ends are 0, 22.5, 45, 67.5 and 90.
            double a0 = (startDeg + (endDeg - startDeg) * i / n) * Math.PI / 180.0;
            double a1 = (startDeg + (endDeg - startDeg) * (i + 1) / n) * Math.PI / 180.0;
            AddLine(color, cx + r * Math.Cos(a0), cy + r * Math.Sin(a0), cx + r * Math.Cos(a1), cy + r * Math.Sin(a1));
        }
    }

    /// <summary>Diagonal hatch lines inside a rectangle.</summary>
    public void AddHatchRect(int color, double x, double y, double w, double h, double step)
    {
        // s moves along the sum of the width and height. Each line starts on the left or top edge
        // and ends on the bottom or right edge. For w 10, h 4, step 3: s 3 gives (x, y+3)–(x+3,
        // y), and s 12 gives (x+8, y+4)–(x+10, y+2).
        for (double s = step; s < w + h; s += step)
        {
            double sx = s <= h ? x : x + (s - h), sy = s <= h ? y + s : y + h;
            double ex = s <= w ? x + s : x + w, ey = s <= w ? y : y + (s - w);
            if (sx <= x + w && ex <= x + w && sy <= y + h && ey >= y)
                AddLine(color, sx, sy, ex, ey);
        }
    }

    /// <summary>Hexagonal tag with a code written in its centre.</summary>
    public void AddHexTag(int color, double cx, double cy, double r, string code)
    {
        // The radius is never below 6.8, so the tag stays big enough for its text.
        double rr = Math.Max(6.8, r);
        var pts = new List<(double x, double y)>();
        for (int i = 0; i < 6; i++)
        {
            // Vertices start at angle 0, so corners point left and right, and the top and bottom
            // edges are flat.
            double a = i * Math.PI / 3.0;
            pts.Add((cx + rr * Math.Cos(a), cy + rr * Math.Sin(a)));
        }
        for (int i = 0; i < 6; i++)
            AddLine(color, pts[i].x, pts[i].y, pts[(i + 1) % 6].x, pts[(i + 1) % 6].y);
        // Shifts left by 1.45 per character to roughly centre the code. Height 4.2 becomes size
        // 5.712 inside AddText.
        AddText(color, cx - code.Length * 1.45, cy - 1.8, 4.2, code);
    }
}
