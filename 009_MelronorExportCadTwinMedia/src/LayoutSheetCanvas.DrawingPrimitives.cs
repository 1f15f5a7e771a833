using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Lookup;
using Melronor.Export.Abstractions;

namespace Melronor.Export.CadTwinMedia;

/// <summary>
/// The multi-sheet form of Ac1009DwgWriter.CadCanvasBuilder: sheets lie side by side in model
/// space, BeginSheet opens the next one at its x origin, and BuildPdfBytes writes one page per
/// sheet.
/// </summary>
public partial class LayoutSheetCanvas
{
    public LayoutSheetCanvas()
    {
        entities = new List<byte[]>();
        sheets = new List<List<Ac1009DwgWriter.CadPrimitive>> { new List<Ac1009DwgWriter.CadPrimitive>() };
        origins = new List<double> { 0.0 };
    }

    internal List<Ac1009DwgWriter.CadPrimitive> current() => sheets[sheets.Count - 1];

    public void BeginSheet(double originX)
    {
        sheets.Add(new List<Ac1009DwgWriter.CadPrimitive>());
        origins.Add(originX);
    }

    public void AddLine(int color, double x1, double y1, double x2, double y2)
    {
        if (!(double.IsFinite(x1) && double.IsFinite(y1) && double.IsFinite(x2) && double.IsFinite(y2)))
            return;
        entities.Add(Ac1009DwgWriter.encodeDwgLine(color, x1, y1, x2, y2));
        current().Add(Ac1009DwgWriter.CadPrimitive.NewCadPrimLine(color, x1, y1, x2, y2));
    }

    public void AddRect(int color, double x, double y, double w, double h)
    {
        AddLine(color, x, y, x + w, y);
        AddLine(color, x + w, y, x + w, y + h);
        AddLine(color, x + w, y + h, x, y + h);
        AddLine(color, x, y + h, x, y);
    }

    public void AddArrow(int color, double x1, double y1, double x2, double y2, double headLen)
    {
        double vx = x2 - x1, vy = y2 - y1;
        double d = Math.Sqrt(vx * vx + vy * vy);
        if (!double.IsFinite(d) || d <= 0.001)
            return;
        AddLine(color, x1, y1, x2, y2);
        double back = Math.Atan2(-vy, -vx);
        double spread = 20.0 * Math.PI / 180.0;
        AddLine(color, x2, y2, x2 + headLen * Math.Cos(back + spread), y2 + headLen * Math.Sin(back + spread));
        AddLine(color, x2, y2, x2 + headLen * Math.Cos(back - spread), y2 + headLen * Math.Sin(back - spread));
    }

    public void AddCircle(int color, double cx, double cy, double r)
    {
        if (!(double.IsFinite(cx) && double.IsFinite(cy) && double.IsFinite(r)))
            return;
        entities.Add(Ac1009DwgWriter.encodeDwgCircle(color, cx, cy, r));
        current().Add(Ac1009DwgWriter.CadPrimitive.NewCadPrimCircle(color, cx, cy, r));
    }

    /// <summary>
    /// Horizontal dimension from x1 to x2: extension lines from the measured edge yFrom to the
    /// dimension line at yDim, arrows both ways, the label centred above it.
    /// </summary>
    public void AddDimH(int color, double x1, double x2, double yFrom, double yDim, string label)
    {
        double ext = yDim >= yFrom ? 1.5 : -1.5;
        AddLine(color, x1, yFrom, x1, yDim + ext);
        AddLine(color, x2, yFrom, x2, yDim + ext);
        double mid = (x1 + x2) * 0.5;
        AddArrow(color, mid, yDim, x1, yDim, 2.5);
        AddArrow(color, mid, yDim, x2, yDim, 2.5);
        AddText(color, mid - label.Length * 1.0, yDim + 1.2, 2.8, label);
    }

    /// <summary>Vertical dimension from y1 to y2, measured from the edge xFrom to the line at xDim.</summary>
    public void AddDimV(int color, double y1, double y2, double xFrom, double xDim, string label)
    {
        double ext = xDim >= xFrom ? 1.5 : -1.5;
        AddLine(color, xFrom, y1, xDim + ext, y1);
        AddLine(color, xFrom, y2, xDim + ext, y2);
        double mid = (y1 + y2) * 0.5;
        AddArrow(color, xDim, mid, xDim, y1, 2.5);
        AddArrow(color, xDim, mid, xDim, y2, 2.5);
        AddText(color, xDim + 1.5, mid - 1.4, 2.8, label);
    }

    /// <summary>Elevation datum: a short level line with a downward triangle and its label.</summary>
    public void AddElevDatum(int color, double x, double y, string label)
    {
        AddLine(color, x - 6.0, y, x + 10.0, y);
        AddLine(color, x, y, x - 2.0, y + 3.0);
        AddLine(color, x - 2.0, y + 3.0, x + 2.0, y + 3.0);
        AddLine(color, x + 2.0, y + 3.0, x, y);
        AddText(color, x + 3.0, y + 1.0, 2.8, label);
    }

    /// <summary>One PDF page per sheet, each sheet shifted back to the page origin.</summary>
    public byte[] BuildPdfBytes(double sheetW, double sheetH, string title)
    {
        double ptPerMm = 72.0 / 25.4;
        double pageW = sheetW * ptPerMm, pageH = sheetH * ptPerMm;
        int n = sheets.Count;
        var streams = new byte[n][];
        for (int k = 0; k < n; k++)
            streams[k] = CadDrawingUtil.BuildPageContent(ptPerMm, pageW, pageH, sheets[k], origins[k]);
        int objectCount = 7 + 2 * (n - 1);
        var offsets = new int[objectCount + 1];
        using var ms = new MemoryStream();
        CadDrawingUtil.WriteAscii(ms, "%PDF-1.4\n");
        offsets[1] = (int)ms.Position;
        CadDrawingUtil.WriteAscii(ms, "1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
        offsets[2] = (int)ms.Position;
        string kids = string.Join(" ", Enumerable.Range(0, n).Select(k => CadDrawingUtil.GetPageObjectId(k) + " 0 R"));
        CadDrawingUtil.WriteAscii(ms, "2 0 obj\n<< /Type /Pages /Kids [" + kids + "] /Count " + n + " >>\nendobj\n");
        CadDrawingUtil.WritePageObject(pageW, pageH, ms, offsets, 0);
        offsets[4] = (int)ms.Position;
        CadDrawingUtil.WriteAscii(ms, "4 0 obj\n<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>\nendobj\n");
        offsets[5] = (int)ms.Position;
        CadDrawingUtil.WriteAscii(ms, "5 0 obj\n<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>\nendobj\n");
        CadDrawingUtil.WriteContentStream(streams, ms, offsets, 0);
        offsets[7] = (int)ms.Position;
        CadDrawingUtil.WriteAscii(ms, "7 0 obj\n<< /Title (" + CadDrawingUtil.EscapePdfText(title) + ") /Producer (Melronor) >>\nendobj\n");
        for (int k = 1; k < n; k++)
        {
            CadDrawingUtil.WritePageObject(pageW, pageH, ms, offsets, k);
            CadDrawingUtil.WriteContentStream(streams, ms, offsets, k);
        }
        long xref = ms.Position;
        CadDrawingUtil.WriteAscii(ms, "xref\n0 " + (objectCount + 1) + "\n0000000000 65535 f \n");
        for (int i = 1; i <= objectCount; i++)
            CadDrawingUtil.WriteAscii(ms, offsets[i].ToString("D10") + " 00000 n \n");
        CadDrawingUtil.WriteAscii(ms, "trailer\n<< /Size " + (objectCount + 1) + " /Root 1 0 R /Info 7 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
        return ms.ToArray();
    }
}
