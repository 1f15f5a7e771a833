using System;
using Microsoft.FSharp.Collections;

namespace AddressParsing
{
    internal static partial class PdfHelpers
    {
        /// <summary>
        /// Lays out one table row: when every cell fits on one line at minSingleSize, each cell is
        /// fitted on a single line and the row keeps baseRowH; otherwise every cell is wrapped at
        /// wrapFontSize and the row grows to its tallest cell, but never past availBodyH (lines
        /// that do not fit are dropped and the last kept line ends in "…"). Returns the row height
        /// and per column the font size and lines.
        /// </summary>
        internal static Tuple<double, Tuple<double, FSharpList<string>>[]> LayoutTableRow(Melronor.Export.Abstractions.PdfDocument @this, Melronor.Export.Abstractions.PdfTable table, int columns, double[] widths, double baseRowH, double availBodyH, double minSingleSize, double wrapFontSize, double linePitch, FSharpList<string> r)
        {
            string[] arr = ListModule.ToArray(r);
            var cells = new Tuple<double, FSharpList<string>>[columns];
            var fits = new FitsInCellFunction { widths = widths, minSingleSize = minSingleSize, @this = @this, arr = arr };
            bool singleLine = true;
            for (int c = 0; c < columns; c++) singleLine = singleLine && fits.Invoke(c);
            if (singleLine)
            {
                for (int c = 0; c < columns; c++)
                {
                    string text = c < arr.Length ? arr[c] : "";
                    Tuple<double, string> fitted = @this.fitText(table.fontSize, minSingleSize, Math.Max(4d, widths[c] - 6d), text);
                    cells[c] = new Tuple<double, FSharpList<string>>(fitted.Item1, fitted.Item2.Length == 0 ? FSharpList<string>.Empty : FSharpList<string>.Cons(fitted.Item2, FSharpList<string>.Empty));
                }
                return new Tuple<double, Tuple<double, FSharpList<string>>[]>(baseRowH, cells);
            }
            int maxLines = Math.Max(1, (int)Math.Floor((availBodyH - 6d) / linePitch));
            int tallest = 1;
            for (int c = 0; c < columns; c++)
            {
                string text = c < arr.Length ? arr[c] : "";
                FSharpList<string> lines = @this.wrapText(wrapFontSize, Math.Max(4d, widths[c] - 6d), text);
                if (lines.Length > maxLines)
                {
                    string[] kept = ListModule.ToArray(ListModule.Take(maxLines, lines));
                    kept[maxLines - 1] = @this.fitText(wrapFontSize, wrapFontSize, Math.Max(4d, widths[c] - 6d), kept[maxLines - 1] + "…").Item2;
                    lines = ListModule.OfArray(kept);
                }
                tallest = Math.Max(tallest, lines.Length);
                cells[c] = new Tuple<double, FSharpList<string>>(wrapFontSize, lines);
            }
            double height = Math.Min(availBodyH, Math.Max(baseRowH, tallest * linePitch + 6d));
            return new Tuple<double, Tuple<double, FSharpList<string>>[]>(height, cells);
        }
    }
}
