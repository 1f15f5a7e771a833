/*
 * Builds SVG markup for ladder-diagram rungs by appending element strings to the StringBuilder
 * passed in at construction. Positions come from the metrics: column c starts at gridStartPosX + c
 * * cellWidth, and rows are placed through RowYCenter. Colors come from the theme. DrawCoilRung
 * and DrawLayout walk layout elements and dispatch each one through DrawElement to the wire,
 * contact and coil drawers, which emit lines, paths and text. Contact and coil names pass through
 * transformLabel before AddVariableLabel places them. Numbers are written with at most two
 * decimals in invariant culture, so the output does not depend on the current locale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.PlcReverse.Svg;

/// Mutable builder for SVG documents.
public partial class SvgElementRenderer(
    FSharpFunc<string, string> transformLabel,
    SvgTheme theme,
    StringBuilder sb,
    SvgMetrics metrics)
{
    // ── Accessors ──────────────────────────────────────────────────

    public SvgMetrics Metrics => metrics;
    public SvgTheme Theme => theme;

    // ── Helpers ────────────────────────────────────────────────────

    internal static string FormatNumber(double v) => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// The five XML-special characters; Escape scans for them once to decide whether any rewriting
    /// is needed.
    /// </summary>
    static char[] s_escFull = ['<', '>', '&', '"', '\''];

    /// <summary>
    /// Replaces each special character with its entity, for example "a&lt;b" becomes "a&amp;lt;b".
    /// A string with none of them is returned as the same instance.
    /// </summary>
    internal static string Escape(string s)
    {
        // Fast path: nothing to escape?
        if (s.IndexOfAny(s_escFull) < 0)
            return s;

        var len = s.Length;
        // The 20 extra characters are headroom for entity expansion, so a few replacements need no
        // buffer growth.
        var sb = new System.Text.StringBuilder(len + 20);
        for (int i = 0; i < len; i++)
        {
            switch (s[i])
            {
                case '<': sb.Append("&lt;"); break;
                case '>': sb.Append("&gt;"); break;
                case '&': sb.Append("&amp;"); break;
                case '"': sb.Append("&quot;"); break;
                case '\'': sb.Append("&apos;"); break;
                default: sb.Append(s[i]); break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Writes the string unescaped, so the caller must supply well-formed markup.
    /// </summary>
    internal void Append(string s) => sb.Append(s);

    // ── Raw shape emitters ─────────────────────────────────────────
    public void Line(double x1, double y1, double x2, double y2, string stroke, double th) =>
        sb.Append($"<line x1=\"" + x1.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" y1=\"" + y1.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" x2=\"" + x2.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" y2=\"" + y2.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" stroke=\"" + stroke + "\" stroke-width=\"" + th.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" stroke-linecap=\"round\"/>");

    /// <summary>
    /// A None option is null at runtime. A missing fill writes fill="none", and a missing stroke
    /// leaves out both stroke and stroke-width.
    /// </summary>
    public void Rect(double x, double y, double w, double h, FSharpOption<string> fill, FSharpOption<string> stroke, double th)
    {
        sb.Append("<rect x=\"" + x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" y=\"" + y.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" width=\"" + w.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" height=\"" + h.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" fill=\"" + (fill is null ? "none" : fill.Value) + "\"");
        if (!(stroke is null))
        {
            var s = stroke.Value;
            sb.Append(" stroke=\"" + s + "\" stroke-width=\"" + th.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\"");
        }
        sb.Append("/>");
    }

    /// <summary>
    /// Null or empty text writes nothing. The emitted y is y + size, so the given y acts roughly as
    /// the top of the text: y=10 with size 8 gives y="18". "start" is the SVG default anchor, so
    /// that anchor writes no text-anchor attribute.
    /// </summary>
    public void Text(string text, double x, double y, double size, string fill, [OptionalArgument] FSharpOption<bool> bold = null, [OptionalArgument] FSharpOption<string> anchor = null)
    {
        if (string.IsNullOrEmpty(text)) return;
        var b = bold is null ? false : bold.Value;
        var a = anchor is null ? "start" : anchor.Value;
        sb.Append("<text x=\"" + x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" y=\"" + (y + size).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" font-size=\"" + size.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" font-family=\"system-ui, -apple-system, 'Segoe UI', sans-serif\" fill=\"" + fill + "\"");
        if (b) sb.Append(" font-weight=\"bold\"");
        if (!string.Equals(a, "start")) sb.Append(" text-anchor=\"" + a + "\"");
        sb.Append(">" + Escape(text) + "</text>");
    }

    /// <summary>
    /// Both rails run from topMarginSize down by totalRows cell heights; with a top margin of 20,
    /// cellHeight 40 and 3 rows, they span y 20 to 140. The right rail sits on the right edge of
    /// column gridCols - 1.
    /// </summary>
    public void DrawRails(int gridCols, int totalRows)
    {
        var m = metrics;
        var t = theme;
        double topY = m.topMarginSize;
        double botY = topY + totalRows * m.cellHeight;
        Line(m.leftRailPosX, topY, m.leftRailPosX, botY, t.railColor, m.railThicknessSize);
        double rightX = m.gridStartPosX + gridCols * m.cellWidth;
        Line(rightX, topY, rightX, botY, t.railColor, m.railThicknessSize);
    }

    /// <summary>
    /// The wire starts at the left edge of fromCol and covers span whole cells, so span 1 fills
    /// exactly one cell.
    /// </summary>
    internal void DrawHorzWire(int fromCol, int row, int span)
    {
        var m = metrics; var t = theme;
        double y = m.RowYCenter(row);
        Line(m.gridStartPosX + fromCol * m.cellWidth, y, m.gridStartPosX + (fromCol + span) * m.cellWidth, y, t.wireColor, m.wireThicknessSize);
    }

    /// <summary>
    /// The link sits on the right edge of col, which is the boundary with col + 1. It joins the
    /// center of row to the center of the row below.
    /// </summary>
    internal void DrawVertWire(int col, int row)
    {
        var m = metrics; var t = theme;
        double x = m.gridStartPosX + (col + 1) * m.cellWidth;
        Line(x, m.RowYCenter(row), x, m.RowYCenter(row + 1), t.wireColor, m.wireThicknessSize);
    }

    // ── Public entrypoints so tests can record (semantic coverage) ─

    public void DrawHorzWireAt(int fromCol, int row, int span) => DrawHorzWire(fromCol, row, span);
    public void DrawVertWireAt(int col, int row) => DrawVertWire(col, row);

    public static string EscapeTest(string s) => Escape(s);

    // ── Symbol name wrapping ─────────────────────────────────────────

    /// Estimated text width: ASCII characters count 0.6 of the font size, others a full font size.
    internal static double TextWidth(string text, double size)
    {
        // Example: "AB€" at size 10 gives 6 + 6 + 10 = 22.
        double width = 0;
        foreach (char ch in text)
            width += ch < 128 ? size * 0.6 : size * 1.0;
        return width;
    }

    /// Split text at underscore boundaries into lines that fit within maxWidth.
    internal static string[] WrapSymbol(string text, double size, double maxWidth)
    {
        // Text that already fits is returned whole, even when it contains underscores.
        if (TextWidth(text, size) <= maxWidth)
            return new[] { text };

        // Every chunk after the first keeps its leading underscore, so "A_B_C" becomes ["A", "_B",
        // "_C"].
        var chunks = text.Split('_').Select((c, i) => i == 0 ? c : "_" + c).ToArray();
        // There cannot be more lines than chunks, so this array never overflows; sp counts how
        // many slots are filled.
        var lines = new string[chunks.Length];
        int sp = 0;
        var cur = "";
        foreach (var chunk in chunks)
        {
            // An empty current line always takes the next chunk, whatever its width. Lines that
            // are too wide are split in the second pass.
            if (cur == "") { cur = chunk; continue; }
            var combined = cur + chunk;
            if (TextWidth(combined, size) <= maxWidth)
                cur = combined;
            else
            {
                lines[sp] = cur;
                sp++;
                // The underscore at a break point is dropped. For example, "AB_CD" at size 10 with
                // maxWidth 20 (width 30) breaks into "AB" and "CD".
                cur = chunk.StartsWith("_") ? chunk.AsSpan(1).ToString() : chunk;
            }
        }
        if (cur != "") { lines[sp] = cur; sp++; }

        var result = new List<string>(4);
        // Second pass: a single chunk still wider than maxWidth is cut character by character. An
        // empty buffer always accepts the next character, so each piece holds at least one
        // character, even if that character alone is too wide.
        foreach (var line in lines[..sp])
        {
            if (TextWidth(line, size) <= maxWidth)
                result.Add(line);
            else
            {
                var buf = new System.Text.StringBuilder(line.Length);
                double bufW = 0;
                foreach (char ch in line)
                {
                    var cw = TextWidth(ch.ToString(), size);
                    if (buf.Length > 0 && bufW + cw > maxWidth)
                    {
                        result.Add(buf.ToString());
                        buf.Clear();
                        bufW = 0;
                    }
                    buf.Append(ch);
                    bufW += cw;
                }
                if (buf.Length > 0) result.Add(buf.ToString());
            }
        }
        return result.ToArray();
    }

    // ── Contact / coil symbol drawing methods ─────────

    internal void DrawParenArc(double left, double top, double w, double h, bool leftParen, string stroke)
    {
        // Draws one cubic Bézier from the top center to the bottom center of the box. Both control
        // points lie 1.2 * w to the left or right, at half the radius above and below the center,
        // which gives a parenthesis-shaped bulge.
        double cx = left + w / 2.0;
        double cy = top + h / 2.0;
        double r = h / 2.0;
        double outerX = leftParen ? cx - w * 1.2 : cx + w * 1.2;
        double ry = r * 0.5;
        sb.Append("<path d=\"M " + cx.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + (cy - r).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " C " + outerX.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + (cy - ry).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ", " + outerX.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + (cy + ry).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ", " + cx.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + (cy + r).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\" stroke=\"" + stroke + "\" stroke-width=\"2\" fill=\"none\"/>");
    }

    internal void DrawContact(int col, int row,
                              Melronor.PlcReverse.Ir.LdContactKind kind, string name)
    {
        // The cell spans one cellWidth from the left edge of col, and every part is centered
        // vertically on the row center.
        var m = metrics; var t = theme;
        string wire = t.wireColor;
        double left = m.gridStartPosX + col * m.cellWidth;
        double midY = m.RowYCenter(row);
        double pitch = m.cellWidth;
        double right = left + pitch;

        // An inverter has no block and no label and returns early, so a name passed with it
        // is never drawn.
        if (kind.IsInverter)
        {
            // Horizontal wire only
            Line(left, midY, right, midY, wire, m.wireThicknessSize);
            // Star
            double cx = left + pitch / 2;
            // The star's arms reach 2 units short of half the contact height. The two diagonals
            // are scaled by 0.7 so they end about as far from the center as the straight arms do.
            double outer = m.contactHeight / 2 - 2;
            Line(cx, midY - outer, cx, midY + outer, wire, 1.6);
            Line(cx - outer, midY, cx + outer, midY, wire, 1.6);
            double diag = outer * 0.7;
            Line(cx - diag, midY - diag, cx + diag, midY + diag, wire, 1.6);
            Line(cx - diag, midY + diag, cx + diag, midY - diag, wire, 1.6);
            return;
        }

        // Regular contact block
        double blockLeft = left + (pitch - m.contactWidth) / 2;
        double blockRight = blockLeft + m.contactWidth;
        double top = midY - m.contactHeight / 2;
        double bot = midY + m.contactHeight / 2;

        // Horizontal wire from left
        Line(left, midY, blockLeft, midY, wire, m.wireThicknessSize);
        // Horizontal wire to right
        Line(blockRight, midY, right, midY, wire, m.wireThicknessSize);

        // Parallel bars (the vertical lines inside the contact block)
        string barColor = kind.Tag switch
        {
            LdContactKind.Tags.NcContact => t.contactNcColor,
            LdContactKind.Tags.FallingPulse => t.contactNcColor,
            _ => t.contactColor
        };
        Line(blockLeft, top, blockLeft, bot, barColor, m.barThicknessSize);
        Line(blockRight, top, blockRight, bot, barColor, m.barThicknessSize);

        // Special symbols
        switch (kind.Tag)
        {
            case LdContactKind.Tags.NcContact:
                // The NC slash runs from bottom-left to top-right, inset 2 units from the bars.
                Line(blockLeft + 2, bot - 2, blockRight - 2, top + 2, barColor, 1.5);
                break;
            // RisingPulse draws a "P" while FallingPulse draws an "N". RisingPulse keeps the
            // normal bar color, but FallingPulse uses the NC color.
            case LdContactKind.Tags.RisingPulse:
                // Text adds the font size to y, so passing top - 10 at size 8 puts the letter's
                // baseline at top - 2. The middle anchor centers it over the block.
                Text("P", (blockLeft + blockRight) / 2, top - 10, 8, barColor, FSharpOption<bool>.Some(true), FSharpOption<string>.Some("middle"));
                break;
            case LdContactKind.Tags.FallingPulse:
                Text("N", (blockLeft + blockRight) / 2, top - 10, 8, barColor, FSharpOption<bool>.Some(true), FSharpOption<string>.Some("middle"));
                break;
        }

        // Name above (wrapped across lines if too wide)
        if (!string.IsNullOrEmpty(name))
            AddVariableLabel(transformLabel.Invoke(name), left + pitch / 2, top - 2, 9.5, t.varLabelColor, pitch);
    }

    /// <summary>
    /// Same cell geometry as a contact, but the block uses coilWidth and coilHeight and is drawn as
    /// two facing arcs.
    /// </summary>
    internal void DrawCoil(int col, int row, string name)
    {
        var m = metrics; var t = theme;

        double left = m.gridStartPosX + col * m.cellWidth;
        double midY = m.RowYCenter(row);
        double pitch = m.cellWidth;
        double right = left + pitch;
        double w = m.coilWidth;
        double h = m.coilHeight;
        double blockLeft = left + (pitch - w) / 2;
        double blockRight = blockLeft + w;
        double top = midY - h / 2;

        // Wires
        Line(left, midY, blockLeft, midY, t.wireColor, m.wireThicknessSize);
        Line(blockRight, midY, right, midY, t.wireColor, m.wireThicknessSize);

        // Parenthesis curves
        DrawParenArc(blockLeft, top, w / 2, h, true, t.coilColor);
        // The right arc starts at the block's center, so the two half-width arcs together fill the
        // coil width.
        DrawParenArc(blockLeft + w / 2, top, w / 2, h, false, t.coilColor);

        // Name above (wrapped across lines if too wide)
        if (!string.IsNullOrEmpty(name))
            AddVariableLabel(transformLabel.Invoke(name), left + pitch / 2, top - 2, 9.5, t.varLabelColor, pitch);
    }

    // ── Compound drawing from a layout element ───────────────────

    internal void DrawElement(LdLayoutElement e, int rowOffset)
    {
        // rowOffset moves every element down by whole rows. Element types not matched here draw
        // nothing.
        switch (e)
        {
            case LdLayoutElement.HorzFill hf:
                // toCol is inclusive, so from 2 to 4 gives a span of 3 cells.
                DrawHorzWire(hf._fromCol, hf._row + rowOffset, hf._toCol - hf._fromCol + 1);
                break;
            case LdLayoutElement.VertLink vl:
                DrawVertWire(vl._col, vl._row + rowOffset);
                break;
            case LdLayoutElement.Contact c:
                DrawContact(c._col, c._row + rowOffset, c._kind, c._name);
                break;
        }
    }

    // ── Public API ─────────────────────────────────────────────────

    /// Draw a layout result at a row offset.
    public void DrawLayout(LdLayoutResult layout, int rowOffset)
    {
        // Draws only the elements: no rail stub and no coil, unlike DrawCoilRung.
        foreach (var e in layout.elements)
            DrawElement(e, rowOffset);
    }

    /// Draw a complete coil rung starting at rowOffset, using a predetermined grid width.
    public void DrawCoilRung(LdLayoutResult layout, int rowOffset, int gridCols, string coilBit)
    {
        var m = metrics; var t = theme;
        // The rung lies on the row at rowOffset. The first Line joins the left rail to the start
        // of the grid at column 0.
        double midY = m.RowYCenter(rowOffset);

        // Left wire from rail
        Line(m.leftRailPosX, midY, m.gridStartPosX + 0 * m.cellWidth, midY, t.wireColor, m.wireThicknessSize);

        // Layout elements
        foreach (var e in layout.elements)
            DrawElement(e, rowOffset);

        // Horizontal wire before coil if needed
        int coilStartCol = layout.endCol;
        // The coil always takes the last grid column, and a filler wire bridges from layout.endCol
        // up to it. For example, endCol 3 with gridCols 6 puts the coil at column 5 with a 2-cell
        // wire. If endCol is already at or past the coil column, no filler is drawn.
        int coilCol = gridCols - 1;
        if (coilStartCol < coilCol)
            DrawHorzWire(coilStartCol, rowOffset, coilCol - coilStartCol);

        // Coil
        DrawCoil(coilCol, rowOffset, coilBit);
    }

    /// <summary>
    /// Exposes WrapSymbol publicly with the same arguments and result.
    /// </summary>
    public static string[] WrapSymbolTest(string text, double size, double maxWidth) =>
        WrapSymbol(text, size, maxWidth);
}
