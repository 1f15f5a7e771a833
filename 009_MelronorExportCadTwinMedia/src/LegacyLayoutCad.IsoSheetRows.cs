using System;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Export.CadTwinMedia;

public static partial class LegacyLayoutCad
{
  /// <summary>Sheet 1 lists up to 15 works (14 when more follow); each continuation sheet 35.</summary>
  internal static int sheetCountFor(int workCount) =>
    workCount <= 15 ? 1 : 1 + (workCount - 14 + 34) / 35;

  /// <summary>Isometric projection about (ox, oy): x to the right and up, y to the left and up, z straight up.</summary>
  internal static Tuple<double, double> iso(double ox, double oy, double x, double y, double z)
  {
    double c = Math.Cos(Math.PI / 6.0), s = Math.Sin(Math.PI / 6.0);
    return Tuple.Create(ox + (x - y) * c, oy + (x + y) * s + z);
  }

  /// <summary>The twelve edges of the box from (x, y, z) with extents (dx, dy, dz), projected by iso.</summary>
  internal static void isoBox(LayoutSheetCanvas cad, double ox, double oy, int color, double x, double y, double z, double dx, double dy, double dz)
  {
    var p = new Tuple<double, double>[8];
    for (int i = 0; i < 8; i++)
      p[i] = iso(ox, oy, x + ((i & 1) != 0 ? dx : 0.0), y + ((i & 2) != 0 ? dy : 0.0), z + ((i & 4) != 0 ? dz : 0.0));
    int[,] edges = { { 0, 1 }, { 1, 3 }, { 3, 2 }, { 2, 0 }, { 4, 5 }, { 5, 7 }, { 7, 6 }, { 6, 4 }, { 0, 4 }, { 1, 5 }, { 2, 6 }, { 3, 7 } };
    for (int e = 0; e < 12; e++)
      cad.AddLine(color, p[edges[e, 0]].Item1, p[edges[e, 0]].Item2, p[edges[e, 1]].Item1, p[edges[e, 1]].Item2);
  }

  /// <summary>
  /// Schedule row data of work row: its id, its 1-based cell (the same even split buildSheets
  /// uses), the cell position along the line at the 2800 mm cell pitch, its time and I/O binding.
  /// </summary>
  internal static Tuple<string, int, string, string, IoBindingEntry> rowDataFor(ControlProjectIr ir, FSharpList<Tuple<int, string, int>> works, int workCount, int cellCount, int row)
  {
    var work = works[row];
    int cell = 0;
    for (int c = 0; c < cellCount; c++)
    {
      int start = (c * workCount) / cellCount;
      int end = Math.Max(start + 1, ((c + 1) * workCount) / cellCount);
      if (row >= start && row < end) { cell = c; break; }
    }
    string position = (cell * 2.8).ToString("F1", CultureInfo.InvariantCulture);
    string duration = work.Item3.ToString(CultureInfo.InvariantCulture) + " ms";
    return Tuple.Create(work.Item2, cell + 1, position, duration, CodegenEngine.resolveWorkIoBinding(ir, work.Item1, work.Item2));
  }
}
