using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;

namespace Melronor.Export.CadTwinMedia
{
  public static partial class EquipmentLayoutCadEmitter
  {
    internal static FSharpOption<Tuple<double, double>> dashPatternOf(string layer)
    {
      if (string.Equals(layer, "PREVIEW_UNVERIFIED"))
      {
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(4.0, 2.4));
      }
      if (string.Equals(layer, "SAFETY_FENCE"))
      {
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(6.5, 2.5));
      }
      if (string.Equals(layer, "WALKWAY_AISLE"))
      {
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(3.6, 2.2));
      }
      if (string.Equals(layer, "INTERLOCK_ZONE"))
      {
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(5.2, 2.2));
      }
      if (string.Equals(layer, "LOGICAL_BLOCK"))
      {
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(4.2, 2.0));
      }
      if (string.Equals(layer, "CENTER_LINE"))
      {
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(7.5, 2.2));
      }
      return null;

    }

    internal static double strokeWidthOf(string layer, bool isA3)
    {
      double scale = isA3 ? 0.68 : 1.0;
      if (string.Equals(layer, "EQUIP_OUTLINE"))
      {
        return 1.15 * scale;
      }
      if (string.Equals(layer, "SAFETY_FENCE") || string.Equals(layer, "INTERLOCK_ZONE") || string.Equals(layer, "FRAME_ISO7200"))
      {
        return 0.9 * scale;
      }
      if (string.Equals(layer, "PROCESS_FLOW") || string.Equals(layer, "OP_PANEL") || string.Equals(layer, "PREVIEW_UNVERIFIED"))
      {
        return 0.75 * scale;
      }
      if (string.Equals(layer, "CENTER_LINE") || string.Equals(layer, "DIMENSION") || string.Equals(layer, "WALKWAY_AISLE"))
      {
        return 0.5 * scale;
      }
      return 0.7 * scale;

    }

    internal static void DrawLayerPolyline(bool isA3, PdfDocument doc, FSharpRef<FSharpFunc<double, double>> px, FSharpRef<FSharpFunc<double, double>> py, string layer, FSharpList<Tuple<double, double>> pts, bool closed)
    {
      var color = colorOf(layer);
      var sw = strokeWidthOf(layer, isA3);
      FSharpList<Tuple<double, double>> outline;
      if (closed && pts.TailOrNull != null)
      {
        if (pts.Length >= 2)
        {
          var first = pts.HeadOrDefault;
          outline = Microsoft.FSharp.Core.Operators.op_Append(pts, FSharpList<Tuple<double, double>>.Cons(first, FSharpList<Tuple<double, double>>.Empty));
        }
        else
        {
          outline = pts;
        }
      }
      else
      {
        outline = pts;
      }
      var drawMm = outline;
      if (dashPatternOf(layer) != null)
      {
        foreach (var segment in ListModule.Pairwise(drawMm))
        {
          var p1 = segment.Item1;
          var y1 = p1.Item2;
          var x1 = p1.Item1;
          var p2 = segment.Item2;
          var y2 = p2.Item2;
          var x2 = p2.Item1;
          amc(isA3, doc, layer, px.contents.Invoke(x1), py.contents.Invoke(y1), px.contents.Invoke(x2), py.contents.Invoke(y2), sw, color);
        }
      }
      else
      {
        doc.DrawPolyline(ListModule.Map(new PointMapper(px, py), drawMm), sw, color);
      }

    }

    public static byte[] renderPdf(LayoutModel model)
    {
      var isA3 = string.Equals(model.PaperCodeStore, "A3");
      PdfPaper paper = isA3 ? PdfPaper.A3Landscape : PdfPaper.A1Landscape;
      var doc = new PdfDocument(paper, PdfFontPolicy.EmbeddedOnly);
      doc.Language = model.LanguageStore;
      var projectName = model.ProjectNameStore;
      var drawingTitle = drawingTitleFor(model.LanguageStore);
      var drawingNumber = model.TitleStore.DrawingNo;
      var revision = model.TitleStore.Revision;
      string scaleLabel;
      if (isA3 && model.ScaleStore.Denominator > 1)
      {
        var fitFormat = new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s (A3 FIT)");
        scaleLabel = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(fitFormat).Invoke(model.ScaleStore.Label);
      }
      else
      {
        scaleLabel = model.ScaleStore.Label;
      }
      var tb = new PdfTitleBlock(projectName, drawingTitle, drawingNumber, revision, scaleLabel, "mm", model.TitleStore.Owner, model.TitleStore.DrawnBy, model.TitleStore.CheckedBy, model.TitleStore.ApprovedBy, model.TitleStore.IssueDate, model.SourceHashStore, model.SealDigestStore);
      var px = new FSharpRef<FSharpFunc<double, double>>(null);
      var py = new FSharpRef<FSharpFunc<double, double>>(null);
      FSharpFunc<double, double> scaleLength;
      if (isA3)
      {
        var usableW = doc.PageWidth - 52.0;
        var usableH = doc.PageHeight - 162.0;
        var scale = Math.Min(usableW / 809.0, usableH / 511.0);
        var offX = 26.0 + (usableW - 809.0 * scale) * 0.5;
        var offY = 136.0 + (usableH - 511.0 * scale) * 0.5;
        px.contents = new XCoordinateMapper(scale, offX);
        py.contents = new YCoordinateMapper(scale, offY);
        scaleLength = new RatioScaler(scale);
      }
      else
      {
        px.contents = MmToPointsConverter.MmToPointsConverterInstance;
        py.contents = MmToPointsScaler.MmToPointsScalerInstance;
        scaleLength = MmToPointsMeasure.MmToPointsMeasureInstance;
      }
      var sz = isA3 ? 22.0 : 42.0;
      var ts = isA3 ? 7.2 : 8.5;
      var topBanner = doc.PageHeight - (isA3 ? 32.0 : 60.0);
      var schedHeaderH = Math.Max(sz, ts + 6.0);
      var rowH = isA3 ? 110.0 : 137.5;
      var bottomInset = 20.0 + rowH + 8.0;
      var rowsPerPage = Math.Max(1, (int)Math.Floor((topBanner - schedHeaderH - bottomInset) / sz));
      var rows = model.RowsStore;
      int pageCount;
      if (rows.TailOrNull == null)
      {
        pageCount = 1;
      }
      else
      {
        pageCount = (rows.Length + rowsPerPage - 1) / rowsPerPage;
      }
      var schedPageCount = pageCount;
      var totalPages = 1 + schedPageCount;
      doc.BeginPage();
      doc.DrawTitleBlock(tb, 1, totalPages);
      var remaining = model.SheetOneStore;
      var rest = remaining.TailOrNull;
      while (rest != null)
      {
        var primitive = remaining.HeadOrDefault;
        switch (primitive.Tag) {
         case 0:
           {
             var line = (SheetPrimitive.SLine)primitive;
             var x1 = line._x1;
             var y1 = line._y1;
             var x2 = line._x2;
             var y2 = line._y2;
             var layer = line._layer;
             amc(isA3, doc, layer, px.contents.Invoke(x1), py.contents.Invoke(y1), px.contents.Invoke(x2), py.contents.Invoke(y2), strokeWidthOf(layer, isA3), colorOf(layer));
             break;
           }

         case 1:
           {
             var rect = (SheetPrimitive.SRect)primitive;
             var x1 = rect._x;
             var y1 = rect._y;
             var w = rect._w;
             var h = rect._h;
             var layer = rect._layer;
             DrawLayerPolyline(isA3, doc, px, py, layer, FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(x1, y1), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(x1 + w, y1), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(x1 + w, y1 + h), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(x1, y1 + h), FSharpList<Tuple<double, double>>.Empty)))), true);
             break;
           }

         case 2:
           {
             var poly = (SheetPrimitive.SPoly)primitive;
             var points = poly._points;
             var isClosed = poly._closed;
             var layer = poly._layer;
             DrawLayerPolyline(isA3, doc, px, py, layer, points, isClosed);
             break;
           }

         case 3:
           {
             var circle = (SheetPrimitive.SCircle)primitive;
             var cx = circle._cx;
             var cy = circle._cy;
             var r = circle._r;
             var layer = circle._layer;
             doc.DrawCircleStroked(px.contents.Invoke(cx), py.contents.Invoke(cy), scaleLength.Invoke(r), strokeWidthOf(layer, isA3), colorOf(layer), null);
             break;
           }

         case 4:
           {
             var textItem = (SheetPrimitive.SText)primitive;
             var x = textItem._x;
             var y = textItem._y;
             var height = textItem._height;
             var text = textItem._text;
             var layer = textItem._layer;
             doc.DrawTextColored(px.contents.Invoke(x), py.contents.Invoke(y), scaleLength.Invoke(height) * 1.1, text, colorOf(layer));
             break;
           }

         case 5:
           {
             var dim = (SheetPrimitive.SDimension)primitive;
             var x1 = dim._x1;
             var y1 = dim._y1;
             var x2 = dim._x2;
             var y2 = dim._y2;
             var offset = dim._offset;
             var layer = dim._layer;
             var label = dim._label;
             var color = colorOf(layer);
             var dx0 = x2 - x1;
             var dy0 = y2 - y1;
             var len = Math.Sqrt(dx0 * dx0 + dy0 * dy0);
             if (len > 1e-06)
             {
               var nx = -dy0 / len;
               var ny = dx0 / len;
               var ex = x1 + nx * offset;
               var ey = y1 + ny * offset;
               var ex2 = x2 + nx * offset;
               var ey2 = y2 + ny * offset;
               var extLw = isA3 ? 0.30 : 0.4;
               var dimLw = isA3 ? 0.45 : 0.6;
               var fz = isA3 ? 4.2 : 6.5;
               doc.DrawLine(px.contents.Invoke(x1), py.contents.Invoke(y1), px.contents.Invoke(ex), py.contents.Invoke(ey), extLw, color);
               doc.DrawLine(px.contents.Invoke(x2), py.contents.Invoke(y2), px.contents.Invoke(ex2), py.contents.Invoke(ey2), extLw, color);
               doc.DrawLine(px.contents.Invoke(ex), py.contents.Invoke(ey), px.contents.Invoke(ex2), py.contents.Invoke(ey2), dimLw, color);
               ame(isA3, doc, px.contents.Invoke(ex), py.contents.Invoke(ey), -dx0, -dy0, color);
               ame(isA3, doc, px.contents.Invoke(ex2), py.contents.Invoke(ey2), dx0, dy0, color);
               var sign = offset < 0 ? -1.0 : 1.0;
               if (Math.Abs(dx0) >= Math.Abs(dy0))
               {
                 var lx = (ex + ex2) / 2.0;
                 var ly = !((ny * sign) < 0) ? (ey + ey2) / 2.0 + 1.8 : (ey + ey2) / 2.0 - 3.6;
                 doc.DrawTextCentered(px.contents.Invoke(lx), py.contents.Invoke(ly), fz, label);
               }
               else
               {
                 var approxW = Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(2.3, label);
                 var lx = Math.Min((ex + ex2) / 2.0 + 1.8, planX + planW - approxW - 2.5);
                 var ly = (ey + ey2) / 2.0 - 1.0;
                 doc.DrawTextColored(px.contents.Invoke(lx), py.contents.Invoke(ly), fz, label, color);
               }
             }

             break;
           }

         case 6:
           {
             var balloon = (SheetPrimitive.SBalloon)primitive;
             var x = balloon._x;
             var y = balloon._y;
             var tag = balloon._tag;
             var layer = balloon._layer;
             var bc = colorOf(layer);
             var br = isA3 ? 0.50 : 0.7;
             doc.DrawCircleStroked(px.contents.Invoke(x), py.contents.Invoke(y), scaleLength.Invoke(4.0), br, bc, FSharpOption<PdfColor>.Some(new PdfColor(1.0, 1.0, 1.0)));
             var leaderX1 = px.contents.Invoke(x - 2.83);
             var leaderY1 = py.contents.Invoke(y - 2.83);
             var leaderX2 = px.contents.Invoke(x - 9.0);
             var leaderY2 = py.contents.Invoke(y - 9.0);
             doc.DrawLine(leaderX1, leaderY1, leaderX2, leaderY2, isA3 ? 0.38 : 0.5, bc);
             var tagX = px.contents.Invoke(x);
             var tagY = py.contents.Invoke(y) - (isA3 ? 1.4 : 2.6);
             doc.DrawTextCentered(tagX, tagY, isA3 ? 4.4 : 7.0, tag);
             break;
           }
        }
        remaining = rest;
        rest = remaining.TailOrNull;
      }
      var schedLw = isA3 ? 0.50 : 1.0;
      var headers = scheduleHeadersFor(model.LanguageStore);
      var schedWidths = ListModule.Map(new ColumnWidthScaler(schedLw), FSharpList<double>.Cons(60.0, FSharpList<double>.Cons(300.0, FSharpList<double>.Cons(520.0, FSharpList<double>.Cons(420.0, FSharpList<double>.Cons(130.0, FSharpList<double>.Cons(120.0, FSharpList<double>.Cons(120.0, FSharpList<double>.Cons(120.0, FSharpList<double>.Cons(120.0, FSharpList<double>.Cons(200.0, FSharpList<double>.Cons(200.0, FSharpList<double>.Empty))))))))))));
      var schedRows = ListModule.Map(RowCellsSelector.Instance, model.RowsStore);
      var pt = new PdfTable(headers, schedWidths, schedRows, ts, sz);
      doc.RenderPaginatedTable(tb, pt, topBanner, bottomInset);
      return Iso7200PdfWriter.generatedFile("layout.pdf", doc).Bytes;
    }
  }
}
