/*
 * Draws a multi-sheet equipment layout drawing onto a LayoutSheetCanvas and renders it to PDF
 * bytes. buildSheets splits the project's works into at most six cells and draws the first sheet.
 * That sheet holds a plan view, a front elevation, a side section, an isometric sketch, a station
 * schedule, a utility schedule and notes. Each view reuses the same cell list, so cell count,
 * pitch and even/odd alternation stay consistent between views. drawIso7200SheetFrameAt supplies
 * the border, zone grid, title block and revision block for every sheet. When the schedule has
 * more than 15 rows, the extra rows go onto continuation sheets placed to the right, and
 * generateCad3dLayoutPdf passes the whole canvas to BuildPdfBytes.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using System.IO;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace Melronor.Export.CadTwinMedia;

public static partial class LegacyLayoutCad
{
  /// <summary>
  /// Draws one sheet's frame at origin (ox, oy): trim edge, corner ticks, border, zone grid,
  /// centring arrows, title block and revision block. Frame geometry scales with sheetW and sheetH,
  /// but the title block is placed at a fixed offset of 585 from ox. With the 841 x 594 sheet used
  /// here, its 244-wide block ends at 829, inside the inner border at 831. Callers pass project
  /// name, title, standard, discipline, drawing number and sheet numbering, and these go straight
  /// into title-block text.
  /// </summary>
  internal static void drawIso7200SheetFrameAt(LayoutSheetCanvas cad, double ox, double oy, double sheetW, double sheetH, string docCategory, string drawingTitle, string projectName, string standardRef, string dwgNo, int sheetNo, int sheetTotal)
  {
    // The full sheet outline from (ox, oy) to (ox+sheetW, oy+sheetH); every other frame element
    // lies inside it.
    cad.AddRect(8, ox, oy, sheetW, sheetH);
    // Each tuple is (cornerX, cornerY, tickX, tickY) relative to the origin. The tick signs point
    // inward from each corner, so the top-right corner gets -10 in both directions.
    FSharpList<Tuple<double, double, double, double>> corners = FSharpList<Tuple<double, double, double, double>>.Cons(Tuple.Create(0.0, 0.0, 10.0, 10.0), FSharpList<Tuple<double, double, double, double>>.Cons(Tuple.Create(sheetW, 0.0, -10.0, 10.0), FSharpList<Tuple<double, double, double, double>>.Cons(Tuple.Create(0.0, sheetH, 10.0, -10.0), FSharpList<Tuple<double, double, double, double>>.Cons(Tuple.Create(sheetW, sheetH, -10.0, -10.0), FSharpList<Tuple<double, double, double, double>>.Empty))));
    // For each corner, draws a 10-unit horizontal tick and a 10-unit vertical tick that form an L,
    // then advances to the list tail until the list is empty.
    while (!ListModule.IsEmpty(corners)) {
      var corner = corners.Head;
      double tickY = corner.Item4; double tickX = corner.Item3; double cornerY = corner.Item2; double cornerX = corner.Item1;
      cad.AddLine(7, ox + cornerX, oy + cornerY, ox + cornerX + tickX, oy + cornerY);
      cad.AddLine(7, ox + cornerX, oy + cornerY, ox + cornerX, oy + cornerY + tickY);
      corners = corners.Tail;
    }
    // Two small circles sit on the left margin, 40 units above and below mid-height, and each is
    // crossed by a horizontal stroke from x+6.5 to x+13.5. For sheetH 594 they are centred at y
    // 257 and y 337.
    cad.AddCircle(8, ox + 10.0, oy + (sheetH * 0.5) - 40.0, 2.8);
    cad.AddCircle(8, ox + 10.0, oy + (sheetH * 0.5) + 40.0, 2.8);
    cad.AddLine(8, ox + 6.5, oy + (sheetH * 0.5) - 40.0, ox + 13.5, oy + (sheetH * 0.5) - 40.0);
    cad.AddLine(8, ox + 6.5, oy + (sheetH * 0.5) + 40.0, ox + 13.5, oy + (sheetH * 0.5) + 40.0);
    // Outer border runs from (14, 4) to (sheetW-4, sheetH-4). The inner frame runs from (20, 10)
    // to (sheetW-10, sheetH-10), with a second rectangle 0.6 inside it to give a double line. The
    // left margin is therefore 20 units, and the other sides are 10.
    cad.AddRect(8, ox + 14.0, oy + 4.0, sheetW - 18.0, sheetH - 8.0);
    cad.AddRect(7, ox + 20.0, oy + 10.0, sheetW - 30.0, sheetH - 20.0);
    cad.AddRect(7, ox + 20.6, oy + 10.6, sheetW - 31.2, sheetH - 21.2);
    // Centre of the inner frame, not of the sheet. For sheetW 841 this gives centerX = 20 + 811/2
    // = 425.5.
    double centerX = ox + 20.0 + ((sheetW - 30.0) * 0.5);
    double centerY = oy + 10.0 + ((sheetH - 20.0) * 0.5);
    // Each centring arrow is 9 units long and starts in the outer margin, pointing inward across
    // the border at the middle of its side.
    cad.AddArrow(7, centerX, oy + 3.0, centerX, oy + 12.0, 2.8);
    cad.AddArrow(7, centerX, oy + sheetH - 3.0, centerX, oy + sheetH - 12.0, 2.8);
    cad.AddArrow(7, ox + 13.0, centerY, ox + 22.0, centerY, 2.8);
    cad.AddArrow(7, ox + sheetW - 3.0, centerY, ox + sheetW - 12.0, centerY, 2.8);
    // Column zones: 16 equal columns across innerW. For sheetW 841, innerW is 811, so each column
    // is about 50.69 wide.
    double innerW = sheetW - 30.0; double innerH = sheetH - 20.0;
    for (var i = 1; i <= 16; i += 1) {
      double gridX = ox + 20.0 + (innerW * (i - 1) / 16.0);
      // Column 1 starts on the inner frame edge, so its boundary tick is skipped. The other ticks
      // are drawn only in the 6-unit bands between the border and the inner frame, at the top and
      // at the bottom.
      if (i > 1) { cad.AddLine(8, gridX, oy + 4.0, gridX, oy + 10.0); cad.AddLine(8, gridX, oy + sheetH - 10.0, gridX, oy + sheetH - 4.0); }
      // %02d pads the column number to two digits (1 gives "01"). The same label is placed near
      // the column centre (innerW/32 is half a column) at both the top and the bottom.
      string label = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%02d")).Invoke(i);
      cad.AddText(7, gridX + (innerW / 32.0) - 2.8, oy + sheetH - 8.6, 3.5, label);
      cad.AddText(7, gridX + (innerW / 32.0) - 2.8, oy + 5.5, 3.5, label);
    }
    // Row letters are indexed from the bottom up, so the lowest zone (i = 0) is F and the top zone
    // is A.
    string[] rowLetters = new string[] { "F", "E", "D", "C", "B", "A" };
    for (var i = 0; i <= 5; i += 1) {
      // Six rows over innerH; for sheetH 594 each row is 574/6 ≈ 95.67 high. Row ticks sit in the
      // left margin (14 to 20) and the right margin (sheetW-10 to sheetW-4), and letters are
      // centred vertically in each row.
      double gridY = oy + 10.0 + (innerH * i / 6.0);
      if (i > 0) { cad.AddLine(8, ox + 14.0, gridY, ox + 20.0, gridY); cad.AddLine(8, ox + sheetW - 10.0, gridY, ox + sheetW - 4.0, gridY); }
      cad.AddText(7, ox + 15.6, gridY + (innerH / 12.0) - 1.8, 3.6, rowLetters[i]);
      cad.AddText(7, ox + sheetW - 8.2, gridY + (innerH / 12.0) - 1.8, 3.6, rowLetters[i]);
    }
    // Title block: 244 x 64, resting on the inner frame's bottom edge (oy+10). Its local
    // coordinates below are offsets from blockX and blockY.
    double blockX = ox + 585.0;
    double blockY = oy + 10.0;
    cad.AddRect(7, blockX, blockY, 244.0, 64.0);
    cad.AddRect(7, blockX + 0.5, blockY + 0.5, 244.0 - 1.0, 64.0 - 1.0);
    // Horizontal dividers at heights 10, 21, 33, 45 and 55 split the block into bands. The top
    // band, 55 to 64, holds the issue-status line.
    FSharpList<double> offsets = FSharpList<double>.Cons(10.0, FSharpList<double>.Cons(21.0, FSharpList<double>.Cons(33.0, FSharpList<double>.Cons(45.0, FSharpList<double>.Cons(55.0, FSharpList<double>.Empty)))));
    while (!ListModule.IsEmpty(offsets)) {
      double lineY = offsets.Head;
      cad.AddLine(7, blockX, blockY + lineY, blockX + 244.0, blockY + lineY);
      offsets = offsets.Tail;
    }
    cad.AddText(2, blockX + 3.0, blockY + 57.6, 3.2, "ISSUE: [ ] APPROVAL (TBD)  [ ] PRODUCTION (TBD)  [ ] AS-BUILT (TBD)  [PREVIEW LAYOUT]");
    // Vertical dividers in the 45–55 signature band only. Each cell holds a role label on the
    // upper line (y+50.4) and a value on the lower line (y+46.2).
    offsets = FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(20.0, FSharpList<double>.Cons(58.0, FSharpList<double>.Cons(96.0, FSharpList<double>.Cons(134.0, FSharpList<double>.Cons(174.0, FSharpList<double>.Empty))))));
    for (FSharpList<double> cols = offsets; !ListModule.IsEmpty(cols); cols = cols.Tail) {
      double colX = cols.Head;
      cad.AddLine(7, blockX + colX, blockY + 45.0, blockX + colX, blockY + 55.0);
    }
    cad.AddText(8, blockX + 2.5, blockY + 48.2, 2.9, "SIGN");
    cad.AddText(7, blockX + 22.0, blockY + 50.4, 2.7, "DRAWN: MELRONOR");
    cad.AddText(8, blockX + 22.0, blockY + 46.2, 2.5, "2026.11.08");
    cad.AddText(7, blockX + 60.0, blockY + 50.4, 2.7, "DESIGN: TBD");
    cad.AddText(8, blockX + 60.0, blockY + 46.2, 2.5, "TBD");
    cad.AddText(7, blockX + 98.0, blockY + 50.4, 2.7, "CHECK: TBD");
    cad.AddText(8, blockX + 98.0, blockY + 46.2, 2.5, "TBD");
    cad.AddText(3, blockX + 136.0, blockY + 50.4, 2.7, "APPR: TBD");
    cad.AddText(3, blockX + 136.0, blockY + 46.2, 2.5, "NOT_RUN");
    // Projection symbol: two concentric circles with a centre line and a vertical stroke, then a
    // four-segment outline to their right from x+6.5 to x+13 that narrows toward the circles.
    double symX = blockX + 183.0;
    double symY = blockY + 50.0;
    cad.AddCircle(4, symX, symY, 1.8);
    cad.AddCircle(4, symX, symY, 3.4);
    cad.AddCenterLine(8, symX - 4.5, symY, symX + 15.5, symY);
    cad.AddLine(8, symX, symY - 4.2, symX, symY + 4.2);
    cad.AddLine(4, symX + 6.5, symY - 1.8, symX + 13.0, symY - 3.4);
    cad.AddLine(4, symX + 13.0, symY - 3.4, symX + 13.0, symY + 3.4);
    cad.AddLine(4, symX + 13.0, symY + 3.4, symX + 6.5, symY + 1.8);
    cad.AddLine(4, symX + 6.5, symY + 1.8, symX + 6.5, symY - 1.8);
    cad.AddText(7, symX + 15.0, symY - 1.4, 2.9, "3RD ANGLE (KS)");
    // Splits the 33–45 band into project name (left) and applied standard (right, from x+153).
    cad.AddLine(7, blockX + 150.0, blockY + 33.0, blockX + 150.0, blockY + 45.0);
    cad.AddText(8, blockX + 3.0, blockY + 41.2, 2.4, "CLIENT / PROJECT NAME (BAL-JU-CHEO / PROJECT):");
    // The project name passes through sanitizeCadText and is then cut to its first 24 characters.
    // standardRef, docCategory and dwgNo are printed as passed in.
    string projectText = Ac1009DwgWriter.sanitizeCadText(projectName);
    string projectShort = projectText.Length > 24 ? projectText.Substring(0, 24) : projectText;
    cad.AddText(4, blockX + 3.0, blockY + 34.8, 4.4, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("VALLEZO FA / %s")).Invoke(projectShort));
    cad.AddText(8, blockX + 153.0, blockY + 41.2, 2.4, "APPLIED STANDARD:");
    cad.AddText(2, blockX + 153.0, blockY + 35.0, 3.2, standardRef);
    // Splits the 21–33 band into drawing title (left) and discipline (right, from x+187).
    cad.AddLine(7, blockX + 184.0, blockY + 21.0, blockX + 184.0, blockY + 33.0);
    cad.AddText(8, blockX + 3.0, blockY + 29.2, 2.4, "DRAWING TITLE (DO-MYEON-MYEONG):");
    // The title is not sanitized here, only cut to its first 42 characters; a longer caller title
    // such as the one buildSheets passes is truncated.
    string titleShort = drawingTitle.Length > 42 ? drawingTitle.Substring(0, 42) : drawingTitle;
    cad.AddText(7, blockX + 3.0, blockY + 22.8, 3.8, titleShort);
    cad.AddText(8, blockX + 187.0, blockY + 29.2, 2.4, "DISCIPLINE:");
    cad.AddText(3, blockX + 187.0, blockY + 23.0, 3.5, docCategory);
    // Two dividers at 136 and 190 make three cells in the 10–21 band: tolerance, scale and unit,
    // all with fixed text.
    cad.AddLine(7, blockX + 136.0, blockY + 10.0, blockX + 136.0, blockY + 21.0);
    cad.AddLine(7, blockX + 190.0, blockY + 10.0, blockX + 190.0, blockY + 21.0);
    cad.AddText(8, blockX + 3.0, blockY + 17.0, 2.3, "GENERAL TOLERANCE (KS B 0412-m, mm):");
    cad.AddText(7, blockX + 3.0, blockY + 11.8, 3.1, "<30:+-0.2 | <120:+-0.3 | <400:+-0.5 | <1000:+-0.8");
    cad.AddText(8, blockX + 139.0, blockY + 17.0, 2.3, "SCALE (CHUK-CHEOK):");
    cad.AddText(7, blockX + 139.0, blockY + 11.8, 3.3, "1 : 25 (A1)");
    cad.AddText(8, blockX + 193.0, blockY + 17.0, 2.3, "UNIT (DAN-WI):");
    cad.AddText(7, blockX + 193.0, blockY + 11.8, 3.3, "mm (SI)");
    // The bottom band, 0–10, is split at 94, 172 and 206 into organisation, drawing number,
    // revision and sheet-number cells.
    cad.AddLine(7, blockX + 94.0, blockY + 0.0, blockX + 94.0, blockY + 10.0);
    cad.AddLine(7, blockX + 172.0, blockY + 0.0, blockX + 172.0, blockY + 10.0);
    cad.AddLine(7, blockX + 206.0, blockY + 0.0, blockX + 206.0, blockY + 10.0);
    cad.AddText(4, blockX + 3.0, blockY + 3.0, 3.4, "VALLEZO MELRONOR ENG.");
    cad.AddText(7, blockX + 97.0, blockY + 3.0, 3.4, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("DWG: %s")).Invoke(dwgNo));
    cad.AddText(2, blockX + 175.0, blockY + 3.0, 3.3, "REV: v2.0");
    // The format is curried over two ints, and InvokeFast applies both at once; sheetNo 2 and
    // sheetTotal 3 give "SHEET 2/3".
    FSharpFunc<int, FSharpFunc<int, string>> sheetFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("SHEET %d/%d"));
    cad.AddText(3, blockX + 208.5, blockY + 3.0, 3.3, FSharpFunc<int, int>.InvokeFast<string>(sheetFormat, sheetNo, sheetTotal));
    // The revision table sits directly on top of the title block (blockY+64), 244 x 24, with three
    // 8-high rows separated at 8 and 16.
    double revY = blockY + 64.0;
    cad.AddRect(7, blockX, revY, 244.0, 24.0);
    cad.AddLine(7, blockX, revY + 8.0, blockX + 244.0, revY + 8.0);
    cad.AddLine(7, blockX, revY + 16.0, blockX + 244.0, revY + 16.0);
    // Column dividers at 16, 48, 186, 205 and 224 give the REV, DATE, description, DWN, CHK and
    // APP columns, which the text x positions below follow.
    for (FSharpList<double> revCols = FSharpList<double>.Cons(16.0, FSharpList<double>.Cons(48.0, FSharpList<double>.Cons(186.0, FSharpList<double>.Cons(205.0, FSharpList<double>.Cons(224.0, FSharpList<double>.Empty))))); !ListModule.IsEmpty(revCols); revCols = revCols.Tail) {
      double revColX = revCols.Head;
      cad.AddLine(8, blockX + revColX, revY, blockX + revColX, revY + 24.0);
    }
    // The header row is the top row (revY+18.2); below it are two fixed revision entries, revision
    // 0 in the middle row and revision 1 in the bottom row.
    cad.AddText(2, blockX + 2.5, revY + 18.2, 2.9, "REV");
    cad.AddText(2, blockX + 18.5, revY + 18.2, 2.9, "DATE");
    cad.AddText(2, blockX + 51.0, revY + 18.2, 2.9, "REVISION DESCRIPTION (GAE-JEONG-NAE-YONG)");
    cad.AddText(2, blockX + 188.0, revY + 18.2, 2.9, "DWN");
    cad.AddText(2, blockX + 207.0, revY + 18.2, 2.9, "CHK");
    cad.AddText(2, blockX + 226.0, revY + 18.2, 2.9, "APP");
    cad.AddText(7, blockX + 5.0, revY + 10.2, 2.9, "0");
    cad.AddText(7, blockX + 18.5, revY + 10.2, 2.9, "2026.11.07");
    cad.AddText(7, blockX + 51.0, revY + 10.2, 2.9, "INITIAL ISSUE FOR PRODUCTION (CHO-PAN CHUL-DO)");
    cad.AddText(7, blockX + 188.0, revY + 10.2, 2.9, "MELRONOR");
    cad.AddText(7, blockX + 207.5, revY + 10.2, 2.9, "TRW");
    cad.AddText(7, blockX + 226.5, revY + 10.2, 2.9, "BDN");
    cad.AddText(3, blockX + 5.0, revY + 2.2, 2.9, "1");
    cad.AddText(3, blockX + 18.5, revY + 2.2, 2.9, "2026.11.08");
    cad.AddText(3, blockX + 51.0, revY + 2.2, 2.9, "MODEL LAYOUT PROJECTION (PHYSICAL ACCEPTANCE: NOT_RUN)");
    cad.AddText(3, blockX + 188.0, revY + 2.2, 2.9, "MELRONOR");
    cad.AddText(3, blockX + 207.5, revY + 2.2, 2.9, "TRW");
    cad.AddText(3, blockX + 226.5, revY + 2.2, 2.9, "BDN");
  }

  /// <summary>
  /// Builds every sheet of the layout drawing on one canvas and returns (sheet width, sheet height,
  /// canvas). The first sheet is drawn in full. Schedule rows beyond what sheet 1 holds go to
  /// continuation sheets at increasing x offsets. Throws OverflowException if a cell's summed
  /// durations exceed int range.
  /// </summary>
  internal static Tuple<double, double, LayoutSheetCanvas> buildSheets(ControlProjectIr ir)
  {
    // F# list builder (a struct, so default is a usable empty collector); Add appends in order and
    // Close returns the finished FSharpList.
    ListCollector<Tuple<int, int, string, int, int, FSharpList<Tuple<int, string, int>>>> cellCollector = default;
    LayoutSheetCanvas cad = new LayoutSheetCanvas();
    // A null or whitespace project name falls back to a fixed name; generateCad3dLayoutPdf repeats
    // the same fallback for the PDF title.
    string projectName = string.IsNullOrWhiteSpace(ir.ProjectName) ? "MELRONOR_CONTROL_PROJECT" : ir.ProjectName;
    FSharpList<Tuple<int, string, int>> works;
    // On an F# list, TailOrNull is null only for the empty list. With no works, a single
    // placeholder work (index 0, id "MainStation", 1000 ms) is used, so the rest of the method
    // always has at least one work.
    if (ir.Works.TailOrNull == null) { works = FSharpList<Tuple<int, string, int>>.Cons(new Tuple<int, string, int>(0, "MainStation", 1000), FSharpList<Tuple<int, string, int>>.Empty); } else {
      // Otherwise each work becomes (zero-based index, Id, DurationMs), in the IR's order.
      works = ListModule.MapIndexed<IrWork, Tuple<int, string, int>>(FuncConvert.FromFunc<int, IrWork, Tuple<int, string, int>>((idx, work) => new Tuple<int, string, int>(idx, work.Id, work.DurationMs)), ir.Works);
    }
    int workCount = works.Length;
    int sheetCount = LegacyLayoutCad.sheetCountFor(workCount);
    // Sheet 1 at origin (0, 0), sized 841 x 594 (A1 in millimetres). sheetCount comes from
    // sheetCountFor and is printed in every sheet's "SHEET n/m" field.
    LegacyLayoutCad.drawIso7200SheetFrameAt(cad, 0.0, 0.0, 841.0, 594.0, "MECH-GA (3D)", "EQUIPMENT GENERAL ARRANGEMENT & 3D KINEMATICS ISSUE DRAWING (SEOL-BI JEON-CHE BAE-CHI CHUL-DO)", projectName, "KS B ISO 128 / PELTEMEX-3D-SYNC-1", "MELRONOR-GA-2026-001", 1, sheetCount);
    // Between 1 and 6 cells; never more cells than works, because workCount is at least 1.
    int cellCount = Math.Min(6, Math.Max(1, workCount));
    for (int cellIndex = 0; cellIndex < cellCount; cellIndex++) {
      // Splits works into contiguous, nearly equal runs using integer division. With 10 works and
      // 6 cells, start values are 0, 1, 3, 5, 6, 8 and end values are 1, 3, 5, 6, 8, 10, giving
      // cell sizes 1, 2, 2, 1, 2, 2. Because cellCount never exceeds workCount, every run has at
      // least one work, and the Max(start+1, …) guard keeps it so.
      int start = (cellIndex * workCount) / cellCount;
      int end = Math.Max(start + 1, ((cellIndex + 1) * workCount) / cellCount);
      FSharpList<Tuple<int, string, int>> cellWorks = ListModule.Truncate<Tuple<int, string, int>>(end - start, ListModule.Skip<Tuple<int, string, int>>(start, works));
      // The cell's first work supplies its label id and I/O binding in the plan view.
      Tuple<int, string, int> firstWork = cellWorks.Head;
      int cellDurationMs;
      if (cellWorks.TailOrNull == null) { cellDurationMs = 0; } else {
        int sum = 0;
        for (FSharpList<Tuple<int, string, int>> rest = cellWorks; !ListModule.IsEmpty(rest); rest = rest.Tail) {
          // The sum is checked, so a cell whose total DurationMs exceeds int.MaxValue throws
          // OverflowException instead of wrapping.
          sum = checked(sum + rest.Head.Item3);
        }
        cellDurationMs = sum;
      }
      // Cell tuple layout: (cellIndex, first work index, first work id, first work duration, cell
      // total duration ms, the cell's works). All three views below read cells in this order.
      cellCollector.Add(new Tuple<int, int, string, int, int, FSharpList<Tuple<int, string, int>>>(cellIndex, firstWork.Item1, firstWork.Item2, firstWork.Item3, cellDurationMs, cellWorks));
    }
    FSharpList<Tuple<int, int, string, int, int, FSharpList<Tuple<int, string, int>>>> cells = cellCollector.Close();
    // Nominal line length used for dimension labels: 2800 mm per cell, so 6 cells give 16800.
    int lineLengthMm = cellCount * 2800;
    // View 1 (plan) occupies the panel from (23, 304), 558 x 277. Its title strip is the top 12.5
    // units.
    cad.AddRect(8, 23.0, 304.0, 558.0, 277.0);
    cad.AddLine(8, 23.0, 304.0 + 277.0 - 12.5, 23.0 + 558.0, 304.0 + 277.0 - 12.5);
    cad.AddText(4, 23.0 + 5.0, 304.0 + 277.0 - 9.2, 4.1, "1. EQUIPMENT GENERAL ARRANGEMENT - PLAN VIEW (SEOL-BI PYEONG-MYEON-DO) [1:25]");
    FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> cellsFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("CELLS: %d ZONE (%d WORKS) | L=%dmm"));
    cad.AddText(3, 23.0 + 558.0 - 156.0, 304.0 + 277.0 - 9.0, 3.3, FSharpFunc<int, int>.InvokeFast<int, string>(cellsFormat, cellCount, workCount, lineLengthMm));
    // The plan area runs from (61, 346) and is 482 x 178, inset 38 from each side of the panel; a
    // second rectangle 1.8 inside forms a double outline.
    double planX = 23.0 + 38.0;
    double planY = 304.0 + 42.0;
    double planW = 558.0 - 76.0;
    cad.AddRect(2, planX, planY, planW, 178.0);
    cad.AddRect(2, planX + 1.8, planY + 1.8, planW - 3.6, 178.0 - 3.6);
    // A hatched 13-high walkway strip sits 3 units below the plan area (y 330 to 343).
    double walkwayY = planY - 16.0;
    cad.AddRect(8, planX, walkwayY, planW, 13.0);
    cad.AddHatchRect(8, planX, walkwayY, planW, 13.0, 14.0);
    cad.AddText(3, planX + 145.0, walkwayY + 4.0, 3.1, "OPERATOR WALKWAY & MAINTENANCE AISLE (W=800mm, NON-SLIP)");
    // Two access-point marks on the plan's bottom edge, one 85 in from the left and one 128 in
    // from the right. Each gets a swing line, a quarter arc (270 to 360 degrees, radius 16), a
    // small square and a label.
    FSharpList<Tuple<double, string>> marks = FSharpList<Tuple<double, string>>.Cons(Tuple.Create(planX + 85.0, "ACCESS POINT 01 (INTERLOCK: TBD)"), FSharpList<Tuple<double, string>>.Cons(Tuple.Create(planX + planW - 128.0, "ACCESS POINT 02 (INTERLOCK: TBD)"), FSharpList<Tuple<double, string>>.Empty));
    while (!ListModule.IsEmpty(marks)) {
      var mark = marks.Head;
      double doorX = mark.Item1; string doorLabel = mark.Item2;
      cad.AddLine(1, doorX, planY, doorX, planY - 16.0);
      cad.AddArc(1, doorX, planY, 16.0, 270.0, 360.0, 10);
      cad.AddRect(1, doorX + 16.5, planY - 2.5, 4.0, 4.0);
      cad.AddText(1, doorX - 4.0, planY + 4.0, 3.0, doorLabel);
      marks = marks.Tail;
    }
    double trayY = planY + 178.0 - 12.0;
    cad.AddDashedLine(6, planX + 10.0, trayY, planX + planW - 10.0, trayY, 5.0, 2.5);
    cad.AddDashedLine(6, planX + 10.0, trayY + 5.5, planX + planW - 10.0, trayY + 5.5, 5.0, 2.5);
    cad.AddText(6, planX + 14.0, trayY + 1.0, 2.9, "OVERHEAD CABLE TRAY & PNEUMATIC HEADER (MODEL ROUTING REF - SPEC TBD)");
    // The control panel block is drawn just above the plan area, with quarter arcs at both of its
    // lower corners.
    double panelX = planX + 14.0;
    double panelY = planY + 178.0 + 3.5;
    cad.AddRect(4, panelX, panelY, 46.0, 14.0);
    cad.AddHatchRect(8, panelX, panelY, 46.0, 14.0, 6.0);
    cad.AddArc(4, panelX, panelY, 16.0, 180.0, 270.0, 8);
    cad.AddArc(4, panelX + 46.0, panelY, 16.0, 270.0, 360.0, 8);
    cad.AddText(7, panelX + 2.0, panelY + 15.5, 2.9, "MCP-01 (W800xD300)");
    // Hex tags E1, N1 and A1 carry the same codes that the utility schedule lists further down.
    cad.AddHexTag(1, panelX - 10.0, panelY + 7.0, 5.8, "E1");
    cad.AddHexTag(3, panelX + 58.0, panelY + 7.0, 5.8, "N1");
    double frlX = panelX + 86.0;
    cad.AddRect(5, frlX, panelY + 1.5, 34.0, 12.0);
    cad.AddText(5, frlX + 2.5, panelY + 5.2, 2.9, "F.R.L UNIT");
    cad.AddHexTag(5, frlX + 44.0, panelY + 7.0, 5.8, "A1");
    // The HMI box sits below the walkway strip (walkwayY - 14.5).
    double hmiX = planX + 16.0;
    double hmiY = walkwayY - 14.5;
    cad.AddRect(4, hmiX, hmiY, 20.0, 10.0);
    cad.AddText(4, hmiX + 22.0, hmiY + 2.5, 2.9, "OP-01 (HMI)");
    // The datum cross sits at the plan area's lower-left corner, (planX, planY).
    cad.AddCircle(1, planX, planY, 3.8);
    cad.AddLine(1, planX - 5.5, planY, planX + 5.5, planY);
    cad.AddLine(1, planX, planY - 5.5, planX, planY + 5.5);
    cad.AddText(1, planX - 34.0, planY - 5.0, 2.9, "DATUM(0,0)");
    double midY = planY + (178.0 * 0.5);
    // Reuses marks for three horizontal grid axes at 26 from the bottom, at mid-height and at 26
    // from the top. Each axis has a bubble in the left margin at x 35.5.
    marks = FSharpList<Tuple<double, string>>.Cons(Tuple.Create(planY + 26.0, "Y1"), FSharpList<Tuple<double, string>>.Cons(Tuple.Create(midY, "Y2"), FSharpList<Tuple<double, string>>.Cons(Tuple.Create(planY + 178.0 - 26.0, "Y3"), FSharpList<Tuple<double, string>>.Empty)));
    while (!ListModule.IsEmpty(marks)) {
      var mark = marks.Head;
      double axisY = mark.Item1; string axisLabel = mark.Item2;
      cad.AddCenterLine(8, planX - 8.0, axisY, planX + planW + 8.0, axisY);
      cad.AddCircle(2, 23.0 + 12.5, axisY, 5.6);
      cad.AddText(2, 23.0 + 9.0, axisY - 1.6, 3.4, axisLabel);
      marks = marks.Tail;
    }
    // The conveyor is 30 high, centred on midY (435), and inset 18 from each side, so it spans x
    // 79 to 525.
    double convX = planX + 18.0;
    double convW = planW - 36.0;
    cad.AddRect(3, convX, midY - (30.0 * 0.5), convW, 30.0);
    cad.AddRect(3, convX, midY - (30.0 * 0.5) + 2.0, convW, 30.0 - 4.0);
    double rollerX = convX + 8.0;
    // Roller lines every 8.5 units, from convX+8 up to, but not reaching, convX+convW-8; with
    // convW 446 this draws 51 lines.
    for (; rollerX < convX + convW - 8.0; rollerX += 8.5) {
      cad.AddLine(8, rollerX, midY - (30.0 * 0.5) + 2.2, rollerX, midY + (30.0 * 0.5) - 2.2);
    }
    // 4 x 38 rectangles straddle each conveyor end, reaching 4 units beyond the belt above and
    // below.
    cad.AddRect(1, convX - 2.0, midY - 19.0, 4.0, 38.0);
    cad.AddText(1, convX - 18.0, midY + 21.0, 3.0, "LC-IN");
    cad.AddRect(1, convX + convW - 2.0, midY - 19.0, 4.0, 38.0);
    cad.AddText(1, convX + convW - 12.0, midY + 21.0, 3.0, "LC-OUT");
    double driveX = convX + convW - 24.0;
    double driveY = midY - (30.0 * 0.5) - 16.0;
    cad.AddRect(4, driveX, driveY, 20.0, 14.0);
    cad.AddCircle(4, driveX + 10.0, driveY + 7.0, 4.5);
    cad.AddText(4, driveX - 28.0, driveY - 5.0, 2.9, "ACTUATOR DRIVE (RATING: TBD)");
    cad.AddArrow(2, convX + 10.0, midY, convX + 36.0, midY, 4.0);
    cad.AddText(2, convX + 8.0, midY + 3.5, 3.2, "INFEED (+X)");
    cad.AddArrow(2, convX + convW - 36.0, midY, convX + convW - 10.0, midY, 4.0);
    cad.AddText(2, convX + convW - 38.0, midY + 3.5, 3.2, "OUTFEED");
    // Cells are spread over the conveyor minus 42 at each end, 362 wide. With 6 cells the pitch is
    // 362/5 = 72.4 and fitCellW is 72.4 × 0.78 ≈ 56.5, which falls inside [42, 64]. With 2 cells
    // fitCellW is 282, clamped to 64. A single cell gets pitch 0 and width 64.
    double firstCellX = convX + 42.0;
    double cellSpan = convW - 84.0;
    double cellPitch = (cellCount <= 1) ? 0.0 : (cellSpan / (cellCount - 1));
    double maxCellW = 64.0;
    double minCellW = 42.0;
    double fitCellW = (cellCount <= 1) ? 64.0 : (cellPitch * 0.78);
    double cellW = Math.Min(maxCellW, Math.Max(minCellW, fitCellW));
    FSharpList<Tuple<int, int, string, int, int, FSharpList<Tuple<int, string, int>>>> remaining = cells;
    while (!ListModule.IsEmpty(remaining)) {
      Tuple<int, int, string, int, int, FSharpList<Tuple<int, string, int>>> cell = remaining.Head;
      int cellIndex = cell.Item1; int firstWorkIndex = cell.Item2; string firstWorkId = cell.Item3; int cellDurationMs = cell.Item5; FSharpList<Tuple<int, string, int>> cellWorks = cell.Item6;
      // A single cell is centred on the conveyor (x 302); otherwise cells start at firstCellX and
      // step by cellPitch.
      double cellX = (cellCount == 1) ? (convX + (convW * 0.5)) : (firstCellX + (cellIndex * cellPitch));
      // Column axis bubble "X1", "X2"… near the panel's top edge. The centre line runs from y 42,
      // inside the front-elevation panel, up to just under the bubble.
      string axisLabel = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("X%d")).Invoke(cellIndex + 1);
      cad.AddCircle(2, cellX, 304.0 + 277.0 - 19.5, 5.6);
      cad.AddText(2, cellX - 3.4, 304.0 + 277.0 - 21.2, 3.4, axisLabel);
      cad.AddCenterLine(8, cellX, 42.0, cellX, 304.0 + 277.0 - 25.5);
      // Two 4 x 4 marks on the plan's bottom and top edges at the cell's x.
      cad.AddRect(2, cellX - 2.0, planY - 1.0, 4.0, 4.0);
      cad.AddRect(2, cellX - 2.0, planY + 178.0 - 3.0, 4.0, 4.0);
      // Four dashed segments draw a 24 x 18 rectangle centred on the conveyor at the cell's x.
      cad.AddDashedLine(6, cellX - 12.0, midY - 9.0, cellX + 12.0, midY - 9.0, 3.0, 1.5);
      cad.AddDashedLine(6, cellX + 12.0, midY - 9.0, cellX + 12.0, midY + 9.0, 3.0, 1.5);
      cad.AddDashedLine(6, cellX + 12.0, midY + 9.0, cellX - 12.0, midY + 9.0, 3.0, 1.5);
      cad.AddDashedLine(6, cellX - 12.0, midY + 9.0, cellX - 12.0, midY - 9.0, 3.0, 1.5);
      // Even-indexed cells put their 48-high equipment box 47 above the conveyor centre, and odd
      // ones 47 below, so neighbouring boxes alternate sides.
      bool even = cellIndex % 2 == 0;
      double boxCenterY = even ? (midY + 47.0) : (midY - 47.0);
      double boxX = cellX - (cellW * 0.5);
      double boxY = boxCenterY - (48.0 * 0.5);
      cad.AddRect(4, boxX, boxY, cellW, 48.0);
      cad.AddRect(4, boxX + 1.5, boxY + 1.5, cellW - 3.0, 48.0 - 3.0);
      FSharpList<Tuple<double, double>> feet = FSharpList<Tuple<double, double>>.Cons(Tuple.Create(boxX, boxY), FSharpList<Tuple<double, double>>.Cons(Tuple.Create(boxX + cellW - 3.5, boxY), FSharpList<Tuple<double, double>>.Cons(Tuple.Create(boxX, boxY + 48.0 - 3.5), FSharpList<Tuple<double, double>>.Cons(Tuple.Create(boxX + cellW - 3.5, boxY + 48.0 - 3.5), FSharpList<Tuple<double, double>>.Empty))));
      while (!ListModule.IsEmpty(feet)) {
        var foot = feet.Head;
        double footY = foot.Item2; double footX = foot.Item1;
        cad.AddRect(7, footX, footY, 3.5, 3.5);
        feet = feet.Tail;
      }
      // The 9 x 14 cylinder sits at the box edge nearest the conveyor. The arrow starts at the
      // cylinder face toward the conveyor and ends 6 units from midY, so on both sides it points
      // at the belt.
      double cylinderY = even ? (boxY + 3.0) : (boxY + 48.0 - 17.0);
      cad.AddRect(6, cellX - (9.0 * 0.5), cylinderY, 9.0, 14.0);
      double toolY = even ? (midY + 6.0) : (midY - 6.0);
      cad.AddArrow(1, cellX, even ? cylinderY : (cylinderY + 14.0), cellX, toolY, 2.8);
      cad.AddCircle(3, cellX + 8.0, toolY, 2.2);
      cad.AddLine(3, cellX + 8.0, toolY - 3.0, cellX + 8.0, toolY + 3.0);
      // The I/O binding comes only from the cell's first work, so a multi-work cell shows one
      // DI/DO pair.
      IoBindingEntry binding = CodegenEngine.resolveWorkIoBinding(ir, firstWorkIndex, firstWorkId);
      string workText = Ac1009DwgWriter.sanitizeCadText(firstWorkId);
      // Keeps the last 13 characters of the sanitized id, so a common prefix is what gets dropped.
      string workShort = workText.Length > 13 ? workText.Substring(workText.Length - 13) : workText;
      double textY = even ? ((boxY + 48.0) - 8.5) : (boxY + 25.0);
      // Example: first cell, two works of 1200 and 1800 ms, gives "ST-01 [2W/3s]"; %.0f prints the
      // seconds with no decimals.
      FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> stationFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>, Unit, string, string, Tuple<int, int, double>>("ST-%02d [%dW/%.0fs]"));
      cad.AddText(2, boxX + 3.0, textY, 3.3, FSharpFunc<int, int>.InvokeFast<double, string>(stationFormat, cellIndex + 1, cellWorks.Length, cellDurationMs / 1000.0));
      cad.AddText(7, boxX + 3.0, textY - 6.8, 3.0, workShort);
      cad.AddText(3, boxX + 3.0, textY - 13.2, 2.8, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("DI:%s")).Invoke(binding.SensorInputAddress));
      cad.AddText(1, boxX + 3.0, textY - 19.4, 2.8, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("DO:%s")).Invoke(binding.ActuatorOutputAddress));
      // A dimension to the next cell is drawn for every cell but the last. The drawn spacing is
      // cellPitch, but the label is always "2800", matching lineLengthMm.
      if (cellIndex < cellCount - 1) {
        double nextX = firstCellX + ((cellIndex + 1) * cellPitch);
        cad.AddDimH(3, cellX, nextX, planY + 4.0, planY + 11.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d")).Invoke(2800));
      }
      remaining = remaining.Tail;
    }
    // The conveyor dimension prints lineLengthMm, and the fence dimension adds 1600. For 6 cells
    // these are 16800 and 18400.
    cad.AddDimH(2, convX, convX + convW, planY + 178.0, planY + 178.0 + 25.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CONVEYOR OVERALL L = %d mm")).Invoke(lineLengthMm));
    cad.AddDimH(7, planX, planX + planW, planY, planY - 24.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("SAFETY FENCE TOTAL L = %d mm")).Invoke(lineLengthMm + 1600));
    // Fixed-label vertical dimensions: 800 below the conveyor, 1600 across it, 800 above, and 3200
    // overall on an outer line.
    cad.AddDimV(3, planY, midY - (30.0 * 0.5), planX + planW, planX + planW + 14.0, "800");
    cad.AddDimV(3, midY - (30.0 * 0.5), midY + (30.0 * 0.5), planX + planW, planX + planW + 14.0, "1600");
    cad.AddDimV(3, midY + (30.0 * 0.5), planY + 178.0, planX + planW, planX + planW + 14.0, "800");
    cad.AddDimV(2, planY, planY + 178.0, planX + planW + 14.0, planX + planW + 26.0, "3200");
    // Section-A markers at both plan ends: 12-unit arrows pointing down to the conveyor centre
    // line, each labelled "A".
    cad.AddArrow(1, planX - 12.0, midY + 12.0, planX - 12.0, midY, 3.2);
    cad.AddText(1, planX - 18.0, midY + 14.0, 3.6, "A");
    cad.AddArrow(1, planX + planW + 6.0, midY + 12.0, planX + planW + 6.0, midY, 3.2);
    cad.AddText(1, planX + planW + 4.0, midY + 14.0, 3.6, "A");
    // View 2 (front elevation) occupies the panel from (23, 14), 415 x 284.
    cad.AddRect(8, 23.0, 14.0, 415.0, 284.0);
    cad.AddLine(8, 23.0, 14.0 + 284.0 - 12.5, 23.0 + 415.0, 14.0 + 284.0 - 12.5);
    cad.AddText(4, 23.0 + 5.0, 14.0 + 284.0 - 9.2, 4.0, "2. FRONT ELEVATION VIEW - SECTION A-A (JEONG-MYEON-DO) [SCALE 1:25]");
    // Levels: floor y 68, pass line y 106, top y 202, header y 216. The datum labels and the
    // 850/1500/2550 dimensions below are fixed text, not derived from these spacings.
    double floorY = 14.0 + 54.0;
    double passY = floorY + 38.0;
    double topY = passY + 96.0;
    double headerY = topY + 14.0;
    cad.AddLine(7, 23.0 + 10.0, floorY, 23.0 + 415.0 - 10.0, floorY);
    cad.AddHatchRect(8, 23.0 + 14.0, floorY - 10.0, 415.0 - 28.0, 10.0, 8.0);
    cad.AddElevDatum(2, 23.0 + 12.0, floorY, "FL +-0.000");
    cad.AddElevDatum(3, 23.0 + 12.0, passY, "EL +850");
    cad.AddElevDatum(4, 23.0 + 12.0, topY, "EL +2,350");
    cad.AddElevDatum(6, 23.0 + 12.0, headerY, "EL +2,550");
    // The frame runs from x 77 and is 335 wide; its pass-line rail is the 8-high strip under
    // passY.
    double frameX = 23.0 + 54.0;
    double frameW = 415.0 - 80.0;
    cad.AddRect(3, frameX, passY - 8.0, frameW, 8.0);
    cad.AddRect(6, frameX, headerY, frameW, 6.0);
    cad.AddHatchRect(8, frameX, headerY, frameW, 6.0, 7.0);
    // Same spreading as the plan view, with a different margin and factor. For 6 cells the pitch
    // is 279/5 = 55.8 and fitStandW is 55.8 × 0.66 ≈ 36.8 within [26, 42]. A single stand is 42
    // wide and centred.
    double firstStandX = frameX + 28.0;
    double standSpan = frameW - 56.0;
    double standPitch = (cellCount <= 1) ? 0.0 : (standSpan / (cellCount - 1));
    double maxStandW = 42.0;
    double minStandW = 26.0;
    double fitStandW = (cellCount <= 1) ? 42.0 : (standPitch * 0.66);
    double standW = Math.Min(maxStandW, Math.Max(minStandW, fitStandW));
    remaining = cells;
    while (!ListModule.IsEmpty(remaining)) {
      Tuple<int, int, string, int, int, FSharpList<Tuple<int, string, int>>> cell = remaining.Head;
      int cellIndex = cell.Item1; string firstWorkId = cell.Item3; int cellDurationMs = cell.Item5; FSharpList<Tuple<int, string, int>> cellWorks = cell.Item6;
      double standX = (cellCount == 1) ? (frameX + (frameW * 0.5)) : (firstStandX + (cellIndex * standPitch));
      // Legs are at ±0.42 of standW from the stand centre and run from the floor to the underside
      // of the rail, each with a 6 x 2.5 foot plate.
      double legLeftX = standX - (standW * 0.42);
      double legRightX = standX + (standW * 0.42);
      cad.AddLine(7, legLeftX, floorY, legLeftX, passY - 8.0);
      cad.AddLine(7, legRightX, floorY, legRightX, passY - 8.0);
      cad.AddRect(2, legLeftX - 3.0, floorY, 6.0, 2.5);
      cad.AddRect(2, legRightX - 3.0, floorY, 6.0, 2.5);
      cad.AddRect(4, standX - (standW * 0.5), passY, standW, topY - passY);
      cad.AddRect(4, standX - (standW * 0.5) + 2.5, passY, standW - 5.0, topY - passY - 8.0);
      // Three dashed segments form an open-bottomed 18 x 18 outline standing on the pass line.
      cad.AddDashedLine(6, standX - 9.0, passY, standX - 9.0, passY + 18.0, 3.0, 1.5);
      cad.AddDashedLine(6, standX - 9.0, passY + 18.0, standX + 9.0, passY + 18.0, 3.0, 1.5);
      cad.AddDashedLine(6, standX + 9.0, passY + 18.0, standX + 9.0, passY, 3.0, 1.5);
      // The cylinder hangs below topY, and its arrow points down to a 14 x 4.5 block just above
      // the dashed outline.
      cad.AddRect(6, standX - 4.0, topY - 26.0, 8.0, 22.0);
      cad.AddArrow(1, standX, topY - 26.0, standX, passY + 20.0, 3.0);
      cad.AddRect(1, standX - 7.0, passY + 20.0, 14.0, 4.5);
      // A stack of three circles on a 16-unit post above the header rail.
      double lampY = headerY + 6.0;
      cad.AddLine(7, standX, lampY, standX, lampY + 16.0);
      cad.AddCircle(1, standX, lampY + 14.5, 2.0);
      cad.AddCircle(2, standX, lampY + 10.0, 2.0);
      cad.AddCircle(3, standX, lampY + 5.5, 2.0);
      string workText = Ac1009DwgWriter.sanitizeCadText(firstWorkId);
      // Only the last 10 characters fit in the narrower elevation labels.
      string workShort = workText.Length > 10 ? workText.Substring(workText.Length - 10) : workText;
      FSharpFunc<int, FSharpFunc<int, string>> standFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("ST-%02d(%dW)"));
      cad.AddText(2, standX - (standW * 0.48), lampY + 18.5, 3.2, FSharpFunc<int, int>.InvokeFast<string>(standFormat, cellIndex + 1, cellWorks.Length));
      cad.AddText(7, standX - (standW * 0.48), topY - 6.8, 2.8, workShort);
      // One decimal of seconds; a 3000 ms cell prints "3.0s".
      cad.AddText(3, standX - (standW * 0.42), passY - 15.5, 2.9, PrintfModule.PrintFormatToStringThen<FSharpFunc<double, string>>(new PrintfFormat<FSharpFunc<double, string>, Unit, string, string, double>("%.1fs")).Invoke(cellDurationMs / 1000.0));
      remaining = remaining.Tail;
    }
    cad.AddDimV(3, floorY, passY, frameX + frameW, frameX + frameW + 10.0, "850");
    cad.AddDimV(3, passY, topY, frameX + frameW, frameX + frameW + 10.0, "1500");
    cad.AddDimV(2, floorY, headerY + 6.0, frameX + frameW + 10.0, frameX + frameW + 20.0, "2550");
    // The notes under the elevation print cellCount and the IR's ScanPeriodMs.
    cad.AddText(3, 23.0 + 10.0, 14.0 + 26.0, 3.2, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FOUNDATION & ANCHOR SPEC: SITE SURVEY TBD (%d CELLS)")).Invoke(cellCount));
    cad.AddText(7, 23.0 + 10.0, 14.0 + 15.5, 3.1, "PASS-LINE: NOMINAL +850mm | PERIMETER ENVELOPE (SPEC TBD)");
    cad.AddText(2, 23.0 + 10.0, 14.0 + 5.0, 3.1, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CONTROL IR SCAN PERIOD = %dms (PHYSICAL INTERLOCK TEST: NOT_RUN)")).Invoke(ir.ScanPeriodMs));
    // View 3 (side section) at (442, 14), 139 x 284. Its geometry is fixed and does not depend on
    // the number of cells.
    cad.AddRect(8, 442.0, 14.0, 139.0, 284.0);
    cad.AddLine(8, 442.0, 14.0 + 284.0 - 12.5, 442.0 + 139.0, 14.0 + 284.0 - 12.5);
    cad.AddText(4, 442.0 + 4.0, 14.0 + 284.0 - 9.2, 3.8, "3. SIDE SECTION B-B [1:25]");
    // Everything in this view is placed relative to the panel's centre line, x 511.5.
    double sideX = 442.0 + 139.0 * 0.5;
    cad.AddCenterLine(8, sideX, floorY - 8.0, sideX, headerY + 22.0);
    cad.AddLine(7, 442.0 + 8.0, floorY, 442.0 + 139.0 - 8.0, floorY);
    cad.AddHatchRect(8, 442.0 + 10.0, floorY - 10.0, 139.0 - 20.0, 10.0, 8.0);
    // Two guard posts 48 units left and right of centre, each 82 high from the floor.
    cad.AddRect(2, sideX - 48.0, floorY, 3.0, 82.0);
    cad.AddRect(2, sideX + 45.0, floorY, 3.0, 82.0);
    cad.AddText(2, sideX - 56.0, floorY + 82.0 + 3.5, 2.9, "GUARD ENVELOPE (H: TBD)");
    cad.AddRect(4, sideX - 28.0, floorY, 6.0, topY - floorY);
    cad.AddRect(4, sideX + 22.0, floorY, 6.0, topY - floorY);
    cad.AddRect(4, sideX - 28.0, topY - 8.0, 56.0, 8.0);
    cad.AddRect(3, sideX - 14.0, passY - 8.0, 28.0, 8.0);
    cad.AddLine(7, sideX - 12.0, floorY, sideX - 12.0, passY - 8.0);
    cad.AddLine(7, sideX + 12.0, floorY, sideX + 12.0, passY - 8.0);
    cad.AddDashedLine(6, sideX - 10.0, passY, sideX + 10.0, passY, 3.0, 1.5);
    cad.AddDashedLine(6, sideX - 10.0, passY + 20.0, sideX + 10.0, passY + 20.0, 3.0, 1.5);
    cad.AddDashedLine(6, sideX - 10.0, passY, sideX - 10.0, passY + 20.0, 3.0, 1.5);
    cad.AddDashedLine(6, sideX + 10.0, passY, sideX + 10.0, passY + 20.0, 3.0, 1.5);
    cad.AddRect(6, sideX - 4.5, topY - 28.0, 9.0, 20.0);
    cad.AddArrow(1, sideX, topY - 28.0, sideX, passY + 22.0, 2.8);
    cad.AddRect(6, sideX + 14.0, headerY, 14.0, 6.0);
    // Width dimensions: 800 + 1600 + 800, then a 3,200 total one line lower. They match the drawn
    // spans of 20, 56 and 20 units only by label.
    cad.AddDimH(3, sideX - 48.0, sideX - 28.0, floorY, floorY - 16.0, "800");
    cad.AddDimH(3, sideX - 28.0, sideX + 28.0, floorY, floorY - 16.0, "1600");
    cad.AddDimH(3, sideX + 28.0, sideX + 48.0, floorY, floorY - 16.0, "800");
    cad.AddDimH(2, sideX - 48.0, sideX + 48.0, floorY - 16.0, floorY - 28.0, "TOTAL W = 3,200 mm");
    // View 4 (isometric) at (585, 426), 244 x 155.
    cad.AddRect(7, 585.0, 426.0, 244.0, 155.0);
    cad.AddLine(7, 585.0, 426.0 + 155.0 - 11.5, 585.0 + 244.0, 426.0 + 155.0 - 11.5);
    cad.AddText(4, 585.0 + 4.0, 426.0 + 155.0 - 8.6, 3.8, "4. 3D ISOMETRIC PROJECTION (PELTEMEX-3D-SYNC-1) [N.T.S]");
    // Screen point used as model origin for every iso and isoBox call in this panel.
    double isoX = 585.0 + 52.0;
    double isoY = 426.0 + 30.0;
    // Each axis tip is 22 model units along one axis; arrows from the origin to the tips form the
    // axis triad.
    var origin = LegacyLayoutCad.iso(isoX, isoY, 0.0, 0.0, 0.0);
    double originY = origin.Item2; double originX = origin.Item1;
    var xTip = LegacyLayoutCad.iso(isoX, isoY, 22.0, 0.0, 0.0);
    double xTipY = xTip.Item2; double xTipX = xTip.Item1;
    var yTip = LegacyLayoutCad.iso(isoX, isoY, 0.0, 22.0, 0.0);
    double yTipY = yTip.Item2; double yTipX = yTip.Item1;
    var zTip = LegacyLayoutCad.iso(isoX, isoY, 0.0, 0.0, 22.0);
    double zTipY = zTip.Item2; double zTipX = zTip.Item1;
    cad.AddArrow(1, originX, originY, xTipX, xTipY, 2.8);
    cad.AddText(1, xTipX + 1.5, xTipY, 3.1, "+X");
    cad.AddArrow(3, originX, originY, yTipX, yTipY, 2.8);
    cad.AddText(3, yTipX - 7.0, yTipY + 1.0, 3.1, "+Y");
    cad.AddArrow(5, originX, originY, zTipX, zTipY, 2.8);
    cad.AddText(5, zTipX + 1.5, zTipY, 3.1, "+Z");
    // Two fixed boxes: a base block and, on top of it, a longer conveyor block 135 long.
    LegacyLayoutCad.isoBox(cad, isoX, isoY, 2, 4.0, -26.0, 0.0, 135.0 + 12.0, 52.0, 18.0);
    LegacyLayoutCad.isoBox(cad, isoX, isoY, 3, 10.0, -7.0, 0.0, 135.0, 14.0, 9.0);
    // Stations are spaced over 113 model units. With 6 cells the pitch is 22.6, so station x runs
    // from 15 to 128, and a single cell uses pitch 0.
    double stationPitch = (cellCount <= 1) ? 0.0 : ((135.0 - 22.0) / System.Math.Max(1, cellCount - 1));
    remaining = cells;
    while (!ListModule.IsEmpty(remaining)) {
      int cellIndex = remaining.Head.Item1;
      double stationX = 15.0 + (cellIndex * stationPitch);
      // Even cells go to y -22 and odd cells to y 9, mirroring the plan view's two sides.
      double stationY = (cellIndex % 2 == 0) ? -22.0 : 9.0;
      LegacyLayoutCad.isoBox(cad, isoX, isoY, 4, stationX, stationY, 0.0, 11.0, 12.0, 30.0);
      // The label anchor is at model z 32, just above the 30-high station box.
      var labelPoint = LegacyLayoutCad.iso(isoX, isoY, stationX + 5.0, stationY + 6.0, 32.0);
      cad.AddText(7, labelPoint.Item1 - 5.5, labelPoint.Item2 + 2.0, 3.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ST%02d")).Invoke(cellIndex + 1));
      remaining = remaining.Tail;
    }
    // View 5 (station schedule) at (585, 232), 244 x 194; the header row sits between y 405 and
    // 414.5.
    cad.AddRect(7, 585.0, 232.0, 244.0, 194.0);
    cad.AddLine(7, 585.0, 232.0 + 194.0 - 11.5, 585.0 + 244.0, 232.0 + 194.0 - 11.5);
    cad.AddText(4, 585.0 + 4.0, 232.0 + 194.0 - 8.6, 3.8, "5. STATION & KINEMATICS SCHEDULE (SEOL-BI IL-RAM-PYO)");
    double headerLineY = 232.0 + 194.0 - 21.0;
    cad.AddLine(7, 585.0, headerLineY, 585.0 + 244.0, headerLineY);
    // Up to 15 rows fit in this table at 11.4 each (15 × 11.4 = 171, ending at 234). With more
    // works, only 14 are listed and the 15th row holds the continuation note.
    bool overflow = works.Length > 15;
    int rowsHere = overflow ? 14 : works.Length;
    // When overflowing, column lines stop at the last data row (405 - 14 × 11.4 = 245.4), so the
    // note row spans the full width; otherwise they run to the table bottom.
    double columnBottomY = overflow ? (headerLineY - rowsHere * 11.4) : 232.0;
    FSharpList<double> columns = FSharpList<double>.Cons(15.0, FSharpList<double>.Cons(98.0, FSharpList<double>.Cons(122.0, FSharpList<double>.Cons(148.0, FSharpList<double>.Cons(172.0, FSharpList<double>.Cons(208.0, FSharpList<double>.Empty))))));
    while (!ListModule.IsEmpty(columns)) {
      double columnX = columns.Head;
      cad.AddLine(8, 585.0 + columnX, columnBottomY, 585.0 + columnX, 232.0 + 194.0 - 11.5);
      columns = columns.Tail;
    }
    cad.AddText(2, 585.0 + 2.0, headerLineY + 2.6, 3.0, "NO");
    cad.AddText(2, 585.0 + 17.5, headerLineY + 2.6, 3.0, "WORK / STATION ID");
    cad.AddText(2, 585.0 + 100.0, headerLineY + 2.6, 3.0, "CELL");
    cad.AddText(2, 585.0 + 124.0, headerLineY + 2.6, 3.0, "POS(m)");
    cad.AddText(2, 585.0 + 150.0, headerLineY + 2.6, 3.0, "TIME");
    cad.AddText(2, 585.0 + 174.5, headerLineY + 2.6, 3.0, "DI(%IX)");
    cad.AddText(2, 585.0 + 210.5, headerLineY + 2.6, 3.0, "DO(%QX)");
    // rowDataFor supplies (work id, cell number, position text, duration text, I/O binding) for
    // row index row, using the same works, workCount and cellCount as the cells above.
    for (int row = 0; row < rowsHere; row++) {
      var rowData = LegacyLayoutCad.rowDataFor(ir, works, workCount, cellCount, row);
      string workId = rowData.Item1;
      string position = rowData.Item3;
      string duration = rowData.Item4;
      int cellNo = rowData.Item2;
      IoBindingEntry rowBinding = rowData.Item5;
      // Rows grow downward from the header line, and each row's text sits 3 units above its bottom
      // rule.
      double rowY = headerLineY - (row + 1) * 11.4;
      cad.AddLine(8, 585.0, rowY, 585.0 + 244.0, rowY);
      // Keeps the last 21 characters of long ids.
      string workShort = workId.Length > 21 ? workId.Substring(workId.Length - 21) : workId;
      cad.AddText(7, 585.0 + 2.5, rowY + 3.0, 3.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%02d")).Invoke(row + 1));
      cad.AddText(7, 585.0 + 17.5, rowY + 3.0, 3.0, workShort);
      cad.AddText(4, 585.0 + 100.5, rowY + 3.0, 3.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ST%02d")).Invoke(cellNo));
      cad.AddText(7, 585.0 + 124.5, rowY + 3.0, 3.0, position);
      cad.AddText(3, 585.0 + 150.5, rowY + 3.0, 3.0, duration);
      cad.AddText(3, 585.0 + 174.0, rowY + 3.0, 2.9, rowBinding.SensorInputAddress);
      cad.AddText(1, 585.0 + 210.0, rowY + 3.0, 2.9, rowBinding.ActuatorOutputAddress);
    }
    // The note's row sits directly after the 14th data row.
    if (overflow) {
      double rowY = headerLineY - (rowsHere + 1) * 11.4;
      cad.AddLine(8, 585.0, rowY, 585.0 + 244.0, rowY);
      FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> overflowFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("ROWS %02d..%02d CONTINUED ON SHEET 2..%d (NO ROW OMITTED)"));
      // With 40 works this prints "ROWS 15..40 CONTINUED ON SHEET 2..n", where n is sheetCount.
      cad.AddText(2, 585.0 + 2.5, rowY + 3.0, 2.9, FSharpFunc<int, int>.InvokeFast<int, string>(overflowFormat, rowsHere + 1, works.Length, sheetCount));
    }
    // View 6 (utility schedule) at (585, 166), 244 x 66, split at x+68 into name and spec columns.
    cad.AddRect(7, 585.0, 166.0, 244.0, 66.0);
    cad.AddLine(7, 585.0, 166.0 + 66.0 - 11.0, 585.0 + 244.0, 166.0 + 66.0 - 11.0);
    cad.AddLine(8, 585.0 + 68.0, 166.0, 585.0 + 68.0, 166.0 + 66.0 - 11.0);
    cad.AddText(4, 585.0 + 4.0, 166.0 + 66.0 - 8.2, 3.7, "6. UTILITY CONNECTION SCHEDULE (IN-IP SA-YANG)");
    FSharpList<Tuple<string, string>> utilities = FSharpList<Tuple<string, string>>.Cons(Tuple.Create("[E1] MAIN POWER", "TBD / NOT_PROVIDED (DECLARE utilitySpec.E1)"), FSharpList<Tuple<string, string>>.Cons(Tuple.Create("[A1] PNEUMATIC AIR", "TBD / NOT_PROVIDED (DECLARE utilitySpec.A1)"), FSharpList<Tuple<string, string>>.Cons(Tuple.Create("[N1] PLC NETWORK", "TBD / NOT_PROVIDED (DECLARE utilitySpec.N1)"), FSharpList<Tuple<string, string>>.Cons(Tuple.Create("[S1] SAFETY CIRCUIT", "TBD / NOT_PROVIDED (SAFETY PL/SIL NOT_ASSESSED)"), FSharpList<Tuple<string, string>>.Empty))));
    int utilityIndex = 0;
    while (!ListModule.IsEmpty(utilities)) {
      var utility = utilities.Head;
      string utilityName = utility.Item1; string utilitySpec = utility.Item2;
      // Rows step down by 13.5 from y 207.5; the four entries land at 207.5, 194, 180.5 and 167,
      // the last one unit above the panel bottom.
      double rowY = 166.0 + 66.0 - 24.5 - utilityIndex * 13.5;
      cad.AddLine(8, 585.0, rowY, 585.0 + 244.0, rowY);
      cad.AddText(2, 585.0 + 3.0, rowY + 3.5, 3.1, utilityName);
      cad.AddText(7, 585.0 + 71.0, rowY + 3.5, 3.0, utilitySpec);
      utilityIndex += 1;
      utilities = utilities.Tail;
    }
    // View 7 (general notes) at (585, 98), 244 x 68. Notes are spaced 10.6 apart from y 144.5 down
    // to 102.1.
    cad.AddRect(7, 585.0, 98.0, 244.0, 68.0);
    cad.AddLine(7, 585.0, 98.0 + 68.0 - 11.0, 585.0 + 244.0, 98.0 + 68.0 - 11.0);
    cad.AddText(4, 585.0 + 4.0, 98.0 + 68.0 - 8.2, 3.7, "7. GENERAL NOTES FOR PRODUCTION (CHUL-DO JU-GI)");
    FSharpList<string> notes = FSharpList<string>.Cons("1. ALL DIMENSIONS IN MILLIMETERS (mm). DO NOT SCALE.", FSharpList<string>.Cons("2. UNDECLARED UTILITIES ARE MARKED TBD / NOT_PROVIDED.", FSharpList<string>.Cons("3. SAFETY PERFORMANCE LEVEL (PL / SIL): NOT_ASSESSED.", FSharpList<string>.Cons("4. VERIFY DECLARED I/O SIGNALS AGAINST HARDWARE BOM.", FSharpList<string>.Cons("5. PHYSICAL ACCEPTANCE: NOT_RUN (GEOMETRY LAYOUT ONLY).", FSharpList<string>.Empty)))));
    int noteIndex = 0;
    while (!ListModule.IsEmpty(notes)) {
      string note = notes.Head;
      cad.AddText(7, 585.0 + 3.5, 98.0 + 68.0 - 21.5 - noteIndex * 10.6, 3.1, note);
      noteIndex += 1;
      notes = notes.Tail;
    }
    // Continuation rows start where sheet 1 stopped. Without overflow, rowsHere equals
    // works.Length and no extra sheet is drawn.
    int nextRow = rowsHere;
    int sheetNo = 2;
    while (nextRow < works.Length) {
      // Sheets are placed side by side: sheet n starts at x (n-1) × 941, the sheet width plus a
      // 100 gap, so sheet 2 is at 941.
      double sheetX = (sheetNo - 1) * (841.0 + 100.0);
      // The canvas is told about the new sheet before anything is drawn for it, and the frame is
      // then drawn at the same x offset.
      cad.BeginSheet(sheetX);
      LegacyLayoutCad.drawIso7200SheetFrameAt(cad, sheetX, 0.0, 841.0, 594.0, "MECH-GA (3D)", "EQUIPMENT GENERAL ARRANGEMENT & 3D KINEMATICS ISSUE DRAWING (SEOL-BI JEON-CHE BAE-CHI CHUL-DO)", projectName, "KS B ISO 128 / PELTEMEX-3D-SYNC-1", "MELRONOR-GA-2026-001", sheetNo, sheetCount);
      double tableX = sheetX + 23.0;
      // Up to 35 rows per continuation sheet. With 100 works, sheet 2 lists rows 15–49, sheet 3
      // rows 50–84 and sheet 4 rows 85–100.
      int lastRow = Math.Min(works.Length, nextRow + 35);
      cad.AddRect(7, tableX, 110.0, 806.0, 471.0);
      cad.AddLine(7, tableX, 110.0 + 471.0 - 11.5, tableX + 806.0, 110.0 + 471.0 - 11.5);
      FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> continuedFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("5. STATION & KINEMATICS SCHEDULE (CONTINUED) - ROWS %02d..%02d OF %d"));
      cad.AddText(4, tableX + 4.0, 110.0 + 471.0 - 8.6, 3.8, FSharpFunc<int, int>.InvokeFast<int, string>(continuedFormat, nextRow + 1, lastRow, works.Length));
      double tableHeaderY = 110.0 + 471.0 - 21.0;
      cad.AddLine(7, tableX, tableHeaderY, tableX + 806.0, tableHeaderY);
      // 35 rows reach 560 - 399 = 161, which stays above the table bottom at 110.
      double tableBottomY = tableHeaderY - (lastRow - nextRow) * 11.4;
      // Same columns as the sheet-1 schedule, spread over the 806-wide table.
      columns = FSharpList<double>.Cons(24.0, FSharpList<double>.Cons(360.0, FSharpList<double>.Cons(420.0, FSharpList<double>.Cons(490.0, FSharpList<double>.Cons(560.0, FSharpList<double>.Cons(683.0, FSharpList<double>.Empty))))));
      while (!ListModule.IsEmpty(columns)) {
        double columnX = columns.Head;
        cad.AddLine(8, tableX + columnX, tableBottomY, tableX + columnX, 110.0 + 471.0 - 11.5);
        columns = columns.Tail;
      }
      cad.AddText(2, tableX + 2.0, tableHeaderY + 2.6, 3.0, "NO");
      cad.AddText(2, tableX + 26.5, tableHeaderY + 2.6, 3.0, "WORK / STATION ID");
      cad.AddText(2, tableX + 362.0, tableHeaderY + 2.6, 3.0, "CELL");
      cad.AddText(2, tableX + 422.0, tableHeaderY + 2.6, 3.0, "POS(m)");
      cad.AddText(2, tableX + 492.0, tableHeaderY + 2.6, 3.0, "TIME");
      cad.AddText(2, tableX + 562.5, tableHeaderY + 2.6, 3.0, "DI(%IX)");
      cad.AddText(2, tableX + 685.5, tableHeaderY + 2.6, 3.0, "DO(%QX)");
      for (int row = nextRow; row < lastRow; row++) {
        var rowData = LegacyLayoutCad.rowDataFor(ir, works, workCount, cellCount, row);
        string workId = rowData.Item1;
        string position = rowData.Item3;
        string duration = rowData.Item4;
        int cellNo = rowData.Item2;
        IoBindingEntry rowBinding = rowData.Item5;
        double rowY = tableHeaderY - (row - nextRow + 1) * 11.4;
        cad.AddLine(8, tableX, rowY, tableX + 806.0, rowY);
        // The wider table shows up to the last 80 characters of each id.
        string workShort = workId.Length > 80 ? workId.Substring(workId.Length - 80) : workId;
        cad.AddText(7, tableX + 2.5, rowY + 3.0, 3.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%02d")).Invoke(row + 1));
        cad.AddText(7, tableX + 26.5, rowY + 3.0, 3.0, workShort);
        cad.AddText(4, tableX + 362.5, rowY + 3.0, 3.0, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ST%02d")).Invoke(cellNo));
        cad.AddText(7, tableX + 422.5, rowY + 3.0, 3.0, position);
        cad.AddText(3, tableX + 492.5, rowY + 3.0, 3.0, duration);
        cad.AddText(3, tableX + 562.0, rowY + 3.0, 2.9, rowBinding.SensorInputAddress);
        cad.AddText(1, tableX + 685.0, rowY + 3.0, 2.9, rowBinding.ActuatorOutputAddress);
      }
      // nextRow advances to lastRow, so every row is printed exactly once across the sheets and
      // the loop ends at works.Length.
      nextRow = lastRow;
      sheetNo += 1;
    }
    // Returns the per-sheet size, not the total width; every continuation sheet has the same 841 x
    // 594 size.
    return Tuple.Create(841.0, 594.0, cad);
  }

  /// <summary>
  /// Builds all sheets with buildSheets and returns the PDF bytes from the canvas's BuildPdfBytes,
  /// given the per-sheet size and a document title made from the drawing number and project name.
  /// </summary>
  public static byte[] generateCad3dLayoutPdf(ControlProjectIr ir)
  {
    Tuple<double, double, LayoutSheetCanvas> sheets = LegacyLayoutCad.buildSheets(ir);
    double sheetW = sheets.Item1; double sheetH = sheets.Item2; LayoutSheetCanvas cad = sheets.Item3;
    // Repeats buildSheets' fallback because only sheet size and canvas come back from it.
    string projectName = string.IsNullOrWhiteSpace(ir.ProjectName) ? "MELRONOR_CONTROL_PROJECT" : ir.ProjectName;
    return cad.BuildPdfBytes(sheetW, sheetH, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("MELRONOR-GA-2026-001 %s 3D Layout Issue Sheet")).Invoke(projectName));
  }
}
