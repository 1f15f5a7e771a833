/*
 * Provides the PDF export helpers behind a document's tables and title blocks: a list of candidate
 * TrueType font paths with a font resolved once on demand, closure classes that carry table layout
 * state into per-row and per-page callbacks, curried wrappers around formatting functions, ordinal
 * comparison, equality and hashing for title blocks, colors, tables and content ops, and
 * byte-level writers for PDF objects. RowLayoutFunction numbers each row and lays it out, and its
 * (number, layout) pairs have exactly the shape that PageDrawFunction takes in chunks, one chunk
 * per sheet. PageDrawFunction opens a new op list on the document, then draws the title block,
 * header band, cell text, rules and border, and appends a structured footer op. The object writers
 * share one MemoryStream and one offsets dictionary, and each object's byte offset is recorded
 * before its header is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

namespace AddressParsing
{
    internal static partial class PdfHelpers
    {
        /// <summary>
        /// Ten font file paths, covering Windows font folders, several Linux font directories, a
        /// Windows drive mounted under /mnt, and two macOS locations. The list is built once in the
        /// static constructor and cannot change afterwards, because the field is readonly and F#
        /// lists are immutable.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> FontCandidatePaths;

        /// <summary>
        /// The font chosen for embedding. It is computed on the first read of Value and reused by
        /// every later read, so the resolver runs once per process however many documents are
        /// drawn. The result is an option, so readers must handle the case where it holds no font.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Lazy<FSharpOption<Melronor.Export.Abstractions.Iso7200TrueTypeSubset.TrueTypeFont>> CachedFont;

        /// <summary>
        /// A static field, so one value is shared by every document and thread in the process. It
        /// starts at zero, because the static constructor does not set it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int SequenceNumber;

        /// <summary>
        /// Runs once, before the first use of any static member, and sets both readonly fields.
        /// Font resolution itself is deferred by the Lazy, so no font file is opened here.
        /// </summary>
        static PdfHelpers()
        {
            // The list is built from the last element backwards with Cons, so its head is the
            // first Windows path. Walking the list from the head visits the paths in the order
            // they are written here.
            PdfHelpers.FontCandidatePaths = FSharpList<string>.Cons("C:\\Windows\\Fonts\\malgun.ttf", FSharpList<string>.Cons("C:\\Windows\\Fonts\\NanumGothic.ttf", FSharpList<string>.Cons("/usr/share/fonts/truetype/nanum/NanumGothic.ttf", FSharpList<string>.Cons("/usr/share/fonts/truetype/nanum/NanumBarunGothic.ttf", FSharpList<string>.Cons("/usr/share/fonts/nanum/NanumGothic.ttf", FSharpList<string>.Cons("/usr/share/fonts/truetype/unfonts-core/UnDotum.ttf", FSharpList<string>.Cons("/usr/share/fonts/truetype/baekmuk/dotum.ttf", FSharpList<string>.Cons("/mnt/c/Windows/Fonts/malgun.ttf", FSharpList<string>.Cons("/System/Library/Fonts/Supplemental/AppleGothic.ttf", FSharpList<string>.Cons("/Library/Fonts/AppleGothic.ttf", FSharpList<string>.Empty))))))))));
            // Wraps the shared resolver function instance in an F# Lazy. ResolveDefaultFontFunc is
            // therefore invoked only when CachedFont.Value is first read, and its result, whether
            // a font or none, is kept for all later reads.
            PdfHelpers.CachedFont = LazyExtensions.Create<FSharpOption<Melronor.Export.Abstractions.Iso7200TrueTypeSubset.TrueTypeFont>>((FSharpFunc<Unit, FSharpOption<Melronor.Export.Abstractions.Iso7200TrueTypeSubset.TrueTypeFont>>)Melronor.Export.Abstractions.Iso7200TrueTypeSubset.ResolveDefaultFontFunc.Instance);
        }

        /// <summary>
        /// Adapts the number formatter from Iso7200PdfInternals into an F# function value with one
        /// shared Instance, so it can be stored or passed wherever an FSharpFunc&lt;double,
        /// string&gt; is expected.
        /// </summary>
        [Serializable]internal sealed class FormatNumberFunction : FSharpFunc<double, string>
        {
            [DebuggerNonUserCode]internal FormatNumberFunction()
            {
            }

            public override string Invoke(double value)
            {
                // Delegates straight to number; the text it produces is returned unchanged, with
                // no extra rounding or culture handling here.
                return Melronor.Export.Abstractions.Iso7200PdfInternals.number(value);
            }

            /// <summary>
            /// One shared instance is enough, because the class holds no fields and every call
            /// behaves the same.
            /// </summary>
            internal static readonly FormatNumberFunction Instance = new FormatNumberFunction();
        }

        /// <summary>
        /// Forwards a single int to the wrapped function. It is the last link of the two-argument
        /// chain built by IntToIntToStringCurry and adds no behavior of its own.
        /// </summary>
        [Serializable]internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringAdapter(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            /// <summary>
            /// Returns exactly what the inner function returns for the same argument.
            /// </summary>
            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Wraps a curried int -&gt; int -&gt; string function so that each applied argument passes
        /// through a wrapper. Applying 3 and then 7 calls the inner function with 3, wraps the
        /// returned int -&gt; string in IntToStringAdapter, and that adapter then calls it with 7,
        /// giving the same string the inner function would give on its own. DrawTitleCell uses this
        /// to apply its "%d / %d" formatter.
        /// </summary>
        [Serializable]internal sealed class IntToIntToStringCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringCurry(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                // Partial application: the inner function receives only the first int here and
                // returns a function that still waits for the second.
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                // A fresh adapter is made on every call, so each partial application gets its own
                // forwarding object.
                return new IntToStringAdapter(inner);
            }
        }

        /// <summary>
        /// Predicate that is true for zero, negative and NaN widths.
        /// </summary>
        [Serializable]internal sealed class IsNotPositiveFunction : FSharpFunc<double, bool>
        {
            [DebuggerNonUserCode]internal IsNotPositiveFunction()
            {
            }

            public override bool Invoke(double w)
            {
                // !(w > 0) holds whenever the comparison fails, which includes NaN; so -2 and NaN
                // both give true, while 0.5 gives false.
                return !(w > 0d);
            }

            internal static readonly IsNotPositiveFunction Instance = new IsNotPositiveFunction();
        }

        /// <summary>
        /// Multiplies each value by a fixed factor captured at construction; with scale 0.75, a
        /// width of 120 becomes 90.
        /// </summary>
        [Serializable]internal sealed class ScaleFunction : FSharpFunc<double, double>
        {
            /// <summary>
            /// Public and mutable, so changing it after construction changes what every later
            /// Invoke returns.
            /// </summary>
            public double scale;

            [DebuggerNonUserCode]internal ScaleFunction(double scale)
            {
                this.scale = scale;
            }

            public override double Invoke(double w)
            {
                // Multiplying by a NaN or infinite scale spreads to every result; a scale of 0
                // turns every width into 0.
                return w * this.scale;
            }
        }

        /// <summary>
        /// Column predicate telling whether a cell's text fits on one line at minSingleSize. It has
        /// no constructor that takes its fields, so all four are assigned directly after
        /// construction and must be set before Invoke runs.
        /// </summary>
        [Serializable]internal sealed class FitsInCellFunction : FSharpFunc<int, bool>
        {
            /// <summary>
            /// Column widths in points, indexed by the column number that Invoke receives; the
            /// array must have an entry for every column that is tested.
            /// </summary>
            public double[] widths;

            /// <summary>
            /// Font size at which the single-line test measures the text.
            /// </summary>
            public double minSingleSize;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public Melronor.Export.Abstractions.PdfDocument @this;

            /// <summary>
            /// Cell texts of one row. It may be shorter than the column count; columns past its end
            /// are treated as empty text.
            /// </summary>
            public string[] arr;

            /// <summary>
            /// The answer comes from two tests. A text holding a line feed never fits on one line;
            /// otherwise, the width that measure reports at minSingleSize must not exceed the
            /// cell's usable width.
            /// </summary>
            public override bool Invoke(int c)
            {
                // Columns beyond the row's texts count as empty, so a short row does not throw
                // here, and an empty cell is measured like any other.
                string text = (c < this.arr.Length) ? this.arr[c] : "";
                // The usable width is the column width less 6 points, 3 on each side, matching the
                // 3-point inset used when cells are drawn, with a floor of 4. A 50-point column
                // allows 44 points, while an 8-point column gives 2, which is raised to 4.
                return (!text.Contains('\n')) && (this.@this.measure(this.minSingleSize, text) <= Math.Max(4d, widths[c] - 6d));
            }
        }

        /// <summary>
        /// Two-argument callback taking a row index and that row's cell list. It carries the
        /// document, the table and every layout parameter, lays out one row through LayoutTableRow,
        /// and pairs the result with the row's number, which is the incoming index plus one.
        /// </summary>
        [Serializable]internal sealed class RowLayoutFunction : OptimizedClosures.FSharpFunc<int, FSharpList<string>, Tuple<int, Tuple<double, Tuple<double, FSharpList<string>>[]>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public Melronor.Export.Abstractions.PdfDocument @this;

            /// <summary>
            /// The table whose row is being laid out; it goes to LayoutTableRow together with every
            /// other field.
            /// </summary>
            public Melronor.Export.Abstractions.PdfTable table;

            public int columns;

            public double[] widths;

            public double baseRowH;

            /// <summary>
            /// Height available for the table body on a sheet; it is passed on to LayoutTableRow
            /// unchanged.
            /// </summary>
            public double availBodyH;

            public double minSingleSize;

            public double wrapFontSize;

            /// <summary>
            /// Line spacing handed to LayoutTableRow. PageDrawFunction does not read it; it spaces
            /// wrapped lines at 1.22 times each cell's own font size.
            /// </summary>
            public double linePitch;

            /// <summary>
            /// Copies all nine values once, so every row laid out through this instance uses the
            /// same widths, heights and font sizes.
            /// </summary>
            [DebuggerNonUserCode]internal RowLayoutFunction(Melronor.Export.Abstractions.PdfDocument @this, Melronor.Export.Abstractions.PdfTable table, int columns, double[] widths, double baseRowH, double availBodyH, double minSingleSize, double wrapFontSize, double linePitch)
            {
                this.@this = @this; this.table = table; this.columns = columns; this.widths = widths; this.baseRowH = baseRowH;
                this.availBodyH = availBodyH; this.minSingleSize = minSingleSize; this.wrapFontSize = wrapFontSize; this.linePitch = linePitch;
            }

            public override Tuple<int, Tuple<double, Tuple<double, FSharpList<string>>[]>> Invoke(int idx, FSharpList<string> r)
            {
                // Returns (idx + 1, (rowHeight, cells)), which makes row numbers 1-based: the row
                // at index 0 comes back as 1. PageDrawFunction reads these numbers as the first
                // and last row of a sheet for the footer, and reads the height and each cell's
                // (font size, lines) from the layout.
                return new Tuple<int, Tuple<double, Tuple<double, FSharpList<string>>[]>>(idx + 1, PdfHelpers.LayoutTableRow(this.@this, this.table, this.columns, this.widths, this.baseRowH, this.availBodyH, this.minSingleSize, this.wrapFontSize, this.linePitch, r));
            }
        }

        /// <summary>
        /// Draws one sheet of a table that is split across sheets. It is called with a zero-based
        /// page index and that page's chunk of numbered row layouts. It opens a new page, draws the
        /// title block, header band and cell text, rules the grid, and adds a row-range footer when
        /// there is room below or beside the title block.
        /// </summary>
        [Serializable]internal sealed class PageDrawFunction : OptimizedClosures.FSharpFunc<int, Tuple<int, Tuple<double, Tuple<double, FSharpList<string>>[]>>[], Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public Melronor.Export.Abstractions.PdfDocument @this;

            public Melronor.Export.Abstractions.PdfTitleBlock block;

            public Melronor.Export.Abstractions.PdfTable table;

            public int columns;

            /// <summary>
            /// Height of the title block. The footer placement test treats the band from the
            /// 20-point bottom margin up to tbH plus 4 points above it as taken by the title block.
            /// </summary>
            public double tbH;

            /// <summary>
            /// Scale factor for the title block; the block's width is 510.24 points times this
            /// value, capped by the page width.
            /// </summary>
            public double tbScale;

            /// <summary>
            /// Left edge of the table. Header text, cell text, column dividers and the footer are
            /// all placed from it.
            /// </summary>
            public double tableX;

            /// <summary>
            /// Column widths, indexed by column number. Header text, cell text and column dividers
            /// all take their x positions from running sums of these widths.
            /// </summary>
            public double[] widths;

            /// <summary>
            /// Full table width, used for the horizontal rules, the border, and the footer when it
            /// can span the whole table.
            /// </summary>
            public double tableW;

            public double headerH;

            /// <summary>
            /// Y coordinate of the table's top edge; the header band occupies the headerH points
            /// directly below it.
            /// </summary>
            public double topY;

            /// <summary>
            /// Number of sheets that come before this table, so a chunk at pageIndex 0 becomes
            /// sheet before + 1 in the title block and the footer.
            /// </summary>
            public int before;

            /// <summary>
            /// Total sheet count shown with each sheet number; it is passed through unchanged to
            /// the title block and the footer.
            /// </summary>
            public int totalSheets;

            /// <summary>
            /// Lower size bound handed to fitText when header texts must shrink to fit their
            /// columns.
            /// </summary>
            public double minHeaderSize;

            [DebuggerNonUserCode]internal PageDrawFunction(Melronor.Export.Abstractions.PdfDocument @this, Melronor.Export.Abstractions.PdfTitleBlock block, Melronor.Export.Abstractions.PdfTable table, int columns, double tbH, double tbScale, double tableX, double[] widths, double tableW, double headerH, double topY, int before, int totalSheets, double minHeaderSize)
            {
                this.@this = @this; this.block = block; this.table = table; this.columns = columns; this.tbH = tbH; this.tbScale = tbScale; this.tableX = tableX;
                this.widths = widths; this.tableW = tableW; this.headerH = headerH; this.topY = topY; this.before = before; this.totalSheets = totalSheets; this.minHeaderSize = minHeaderSize;
            }

            /// <summary>
            /// The steps run in painting order: new page, title block, header fill, header texts,
            /// cell texts, rules and border, then the footer. The fill comes before the texts and
            /// rules, so in PDF's painting model it lies underneath them.
            /// </summary>
            public override Unit Invoke(int pageIndex, Tuple<int, Tuple<double, Tuple<double, FSharpList<string>>[]>>[] chunk)
            {
                // Appended before any drawing, because each sheet's ops belong in their own list.
                this.@this.pages.Add(new List<Melronor.Export.Abstractions.PdfContentOp>());
                // Sheet numbers are 1-based and continue from earlier tables: with before = 2 and
                // pageIndex 0, the title block shows sheet 3 of totalSheets.
                this.@this.drawTitleBlock(this.block, this.before + pageIndex + 1, this.totalSheets);
                // The header band sits directly below topY. With topY 760 and headerH 18, its
                // bottom edge is at 742, and that edge is also the top of the first body row.
                double headerY = this.topY - this.headerH;
                // Light blue-grey fill for the header band, given as RGB fractions between 0 and
                // 1.
                Melronor.Export.Abstractions.PdfColor headerFill = new Melronor.Export.Abstractions.PdfColor(0.9, 0.93, 0.95);
                this.@this.drawRect(this.tableX, headerY, this.tableW, this.headerH, 0d, FSharpOption<Melronor.Export.Abstractions.PdfColor>.Some(headerFill));
                double cellX = this.tableX;
                int column = 0;
                // Walks the header list by hand: the loop runs while the current node has a tail,
                // which means while the list is not empty. column advances in step with widths, so
                // widths must have an entry for every header.
                FSharpList<string> headerList = this.table.headers;
                FSharpList<string> headerTail = headerList.TailOrNull;
                while (headerTail != null)
                {
                    string header = headerList.HeadOrDefault;
                    // Fits each header into its column less 6 points of padding, passing the table
                    // font size and minHeaderSize as the size bounds. fitText returns the size to
                    // use and the text to draw.
                    Tuple<double, string> fitted = this.@this.fitText(this.table.fontSize, this.minHeaderSize, this.widths[column] - 6d, header);
                    double size = fitted.Item1;
                    string text = fitted.Item2;
                    // Centers the text's em box vertically and lifts it by 0.2 of the size to
                    // place the baseline. With headerH 18 and size 9, the baseline is (18 - 9) / 2
                    // + 1.8 = 6.3 points above the band's bottom; x is inset 3 points from the
                    // cell's left edge.
                    this.@this.drawText(cellX + 3d, headerY + (this.headerH - size) / 2d + size * 0.2, size, text, null);
                    // The next header starts where this column ends, so header text and body cells
                    // share the same column edges.
                    cellX += this.widths[column];
                    column++;
                    headerList = headerTail;
                    headerTail = headerList.TailOrNull;
                }
                // rowTop walks down the page: each row's bottom becomes the next row's top,
                // starting at the header's bottom edge.
                double rowTop = headerY;
                List<double> rowBottoms = new List<double>();
                // The chunk is drawn whole, from top to bottom in chunk order; how many rows fit
                // on the sheet is decided before this method is called.
                for (int i = 0; i < chunk.Length; i++)
                {
                    Tuple<int, Tuple<double, Tuple<double, FSharpList<string>>[]>> entry = chunk[i];
                    // The row height was settled during layout; here it only places the row bottom
                    // and centers the text.
                    double rowHeight = entry.Item2.Item1;
                    // Each cell is a (font size, lines) pair from the row layout; the array must
                    // hold at least columns entries.
                    Tuple<double, FSharpList<string>>[] cells = entry.Item2.Item2;
                    double rowBottom = rowTop - rowHeight;
                    // Every row bottom is saved so the separators can be drawn after all the text.
                    rowBottoms.Add(rowBottom);
                    double x = this.tableX;
                    // Inclusive bound: with 4 columns, the loop visits 0 to 3.
                    int lastColumn = this.columns - 1;
                    for (int c = 0; c <= lastColumn; c++)
                    {
                        Tuple<double, FSharpList<string>> cell = cells[c];
                        double size = cell.Item1;
                        FSharpList<string> lines = cell.Item2;
                        // An empty lines list draws nothing, but x still advances below, so later
                        // cells stay in their own columns.
                        if (lines.TailOrNull != null)
                        {
                            // Exactly one line: it is centered the same way as header text, with
                            // its baseline (rowHeight - size) / 2 + 0.2 × size above the row
                            // bottom.
                            if (lines.TailOrNull.TailOrNull == null)
                            {
                                string line = lines.HeadOrDefault;
                                this.@this.drawText(x + 3d, rowBottom + (rowHeight - size) / 2d + size * 0.2, size, line, null);
                            }
                            else
                            {
                                // Multi-line cells use a line pitch of 1.22 times the font size
                                // and center the whole block. For size 8, three lines and
                                // rowHeight 40, the pitch is 9.76 and the block is 29.28 tall.
                                double pitch = size * 1.22;
                                double blockHeight = (double)lines.Length * pitch;
                                // 0.88 × size drops from the top of the centered block to the
                                // first baseline. In the example above, (40 + 29.28) / 2 - 7.04 =
                                // 27.6 above the row bottom, and the following lines fall at 17.84
                                // and 8.08.
                                double firstBaseline = rowBottom + (rowHeight + blockHeight) / 2d - size * 0.88;
                                int lineIndex = 0;
                                FSharpList<string> rest = lines;
                                FSharpList<string> restTail = rest.TailOrNull;
                                while (restTail != null)
                                {
                                    string line = rest.HeadOrDefault;
                                    // Every line shares the cell's 3-point left inset and font
                                    // size; only the baseline moves, by one pitch per line.
                                    this.@this.drawText(x + 3d, firstBaseline - (double)lineIndex * pitch, size, line, null);
                                    lineIndex++;
                                    rest = restTail;
                                    restTail = rest.TailOrNull;
                                }
                            }
                        }
                        // Advances by the column width whether or not anything was drawn.
                        x += this.widths[c];
                    }
                    // The next row starts where this one ended, so after the loop rowTop is the
                    // table's bottom edge.
                    rowTop = rowBottom;
                }
                double tableBottom = rowTop;
                // Rule under the header, passing 0.99 where the inner rules pass 0.45. It is drawn
                // after the text, so it lies on top of any glyph that reaches it.
                this.@this.drawLine(this.tableX, headerY, this.tableX + this.tableW, headerY, 0.99, this.@this.black);
                // Separators go under every row but the last, whose bottom edge is the border
                // drawn below. With 3 rows, lastSeparator is 1 and two lines are drawn; an empty
                // chunk gives -2 and draws none.
                int lastSeparator = rowBottoms.Count - 2;
                for (int i = 0; i <= lastSeparator; i++)
                {
                    double y = rowBottoms[i];
                    this.@this.drawLine(this.tableX, y, this.tableX + this.tableW, y, 0.45, this.@this.black);
                }
                // Column dividers fall at cumulative widths: with widths 60, 100 and 80 they sit
                // at tableX + 60 and tableX + 160. Each runs from topY, through the header, down
                // to the table bottom.
                double lineX = this.tableX;
                int lastDivider = this.columns - 1;
                for (int c = 1; c <= lastDivider; c++)
                {
                    lineX += this.widths[c - 1];
                    this.@this.drawLine(lineX, this.topY, lineX, tableBottom, 0.45, this.@this.black);
                }
                // Closes the grid with a border from the table bottom up to topY. It passes no
                // fill, so the cell content stays visible.
                this.@this.drawRect(this.tableX, tableBottom, this.tableW, this.topY - tableBottom, 0.99, null);
                // Row numbers are the 1-based numbers set by RowLayoutFunction; an empty chunk
                // reports 0 for both.
                int firstRow;
                if (chunk.Length == 0)
                {
                    firstRow = 0;
                }
                else
                {
                    firstRow = chunk[0].Item1;
                }
                int lastRow;
                if (chunk.Length == 0)
                {
                    lastRow = 0;
                }
                else
                {
                    lastRow = chunk[chunk.Length - 1].Item1;
                }
                // The title block's width is 510.24 points times tbScale, capped at the page width
                // less two 20-point margins. On an 842-point-wide page at tbScale 1, it stays
                // 510.24.
                double titleBlockW = Math.Min(510.24 * this.tbScale, this.@this.pageWidth - 2d * 20d);
                // Right-aligned to the 20-point margin: 842 - 20 - 510.24 gives 311.76.
                double titleBlockX = this.@this.pageWidth - 20d - titleBlockW;
                // The footer baseline sits 9 points below the table's bottom border.
                double footerY = tableBottom - 9d;
                // If the footer would land within the title block's height band, at or below 20 +
                // tbH + 4, it is squeezed into the space left of the block less an 8-point gap.
                // With tableX 20 and the block at 311.76, that is 283.76; otherwise the footer may
                // use the full table width. Max(0, …) keeps the width from going negative when the
                // table starts to the right of the block.
                double footerW = (footerY <= 20d + this.tbH + 4d) ? Math.Max(0d, titleBlockX - this.tableX - 8d) : this.tableW;
                // Widths under 24 points leave no room, so the footer is skipped entirely.
                if (footerW >= 24d)
                {
                    // The three footer ops are appended together, so the text object they open is
                    // also closed on the same page.
                    List<Melronor.Export.Abstractions.PdfContentOp> page = this.@this.currentPage();
                    // Opens a text object with a slate-grey fill color and moves to (tableX,
                    // footerY); the text itself comes from the next op.
                    page.Add(Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw(Melronor.Export.Abstractions.Iso7200PdfInternals.color(new Melronor.Export.Abstractions.PdfColor(0.35, 0.42, 0.48)) + " rg BT " + this.@this.num.Invoke(this.tableX) + " " + this.@this.num.Invoke(footerY) + " Td "));
                    // The footer is stored as a structured op that holds numbers, not finished
                    // text: the chunk's first and last row numbers, the table's total row count,
                    // this sheet's number, totalSheets, the width limit, and 6 and 4.5 as sizes.
                    page.Add(Melronor.Export.Abstractions.PdfContentOp.NewPdfTableFooter(firstRow, lastRow, this.table.rows.Length, this.before + pageIndex + 1, this.totalSheets, footerW, 6d, 4.5));
                    // Ends the text object and restores the fill color to black, so later drawing
                    // on this page is not grey.
                    page.Add(Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw(" ET 0 0 0 rg\n"));
                    // F# represents Unit as null, so null is the only value to return.
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Per-character callback for an indexed iteration. It gives the character at index i the
        /// number i + 1, so numbering starts at 1: characters A and B at indices 0 and 1 get 1 and
        /// 2.
        /// </summary>
        [Serializable]internal sealed class CidAssignFunction : OptimizedClosures.FSharpFunc<int, char, Unit>
        {
            /// <summary>
            /// Shared map from character to number, filled in place; EncodeHexGlyphIds later reads
            /// numbers from a map of the same type.
            /// </summary>
            public Dictionary<char, int> cid;

            [DebuggerNonUserCode]internal CidAssignFunction(Dictionary<char, int> cid)
            {
                this.cid = cid;
            }

            public override Unit Invoke(int i, char c)
            {
                // The indexer overwrites instead of throwing, so a character seen twice keeps the
                // number of its last position.
                this.cid[c] = i + 1;
                return null;
            }
        }

        /// <summary>
        /// Forwards an int to the wrapped function; it is the last link of the curried chains built
        /// below.
        /// </summary>
        [Serializable]internal sealed class IntToStringWrapper : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringWrapper(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Same wrapping pattern as IntToIntToStringCurry: it applies one int, then wraps the
        /// partial result so the next argument also passes through a forwarding wrapper.
        /// </summary>
        [Serializable]internal sealed class IntToIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringWrapper(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringWrapper(inner);
            }
        }

        /// <summary>
        /// Applies the first of three ints and hands the rest of the chain to
        /// IntToIntToStringWrapper.
        /// </summary>
        [Serializable]internal sealed class IntToIntToIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToStringWrapper(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToStringWrapper(inner);
            }
        }

        /// <summary>
        /// Chain link whose argument is a string; the remaining int, int, int are handled by
        /// IntToIntToIntToStringWrapper.
        /// </summary>
        [Serializable]internal sealed class StringToIntChainCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunction;

            [DebuggerNonUserCode]internal StringToIntChainCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToStringWrapper(inner);
            }
        }

        /// <summary>
        /// Takes an int, then leaves string, int, int, int for StringToIntChainCurry.
        /// </summary>
        [Serializable]internal sealed class IntToStringToIntChainCurry : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringToIntChainCurry(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg)
            {
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner = this.InnerFunction.Invoke(arg);
                return new StringToIntChainCurry(inner);
            }
        }

        /// <summary>
        /// Two ints come before the string in this chain; this link applies the first.
        /// </summary>
        [Serializable]internal sealed class IntToIntToStringToIntChainCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringToIntChainCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringToIntChainCurry(inner);
            }
        }

        /// <summary>
        /// Three ints come before the string in this chain; this link applies the first and
        /// delegates the rest.
        /// </summary>
        [Serializable]internal sealed class IntToIntToIntToStringToIntChainCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToStringToIntChainCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToStringToIntChainCurry(inner);
            }
        }

        /// <summary>
        /// Outermost link of an eight-argument chain taking int, int, int, int, string, int, int,
        /// int to a string. Each application unwraps one level, so the final string equals what the
        /// inner function returns for the same eight arguments.
        /// </summary>
        [Serializable]internal sealed class IntToIntToIntToIntToStringChainCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToIntToStringChainCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToStringToIntChainCurry(inner);
            }
        }

        /// <summary>
        /// Forwarding int -&gt; string wrapper used by IntToIntToStringCurryB; it behaves like
        /// IntToStringAdapter.
        /// </summary>
        [Serializable]internal sealed class IntToStringAdapterB : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringAdapterB(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-int chain link that wraps its partial result in IntToStringAdapterB.
        /// </summary>
        [Serializable]internal sealed class IntToIntToStringCurryB : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringCurryB(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringAdapterB(inner);
            }
        }

        /// <summary>
        /// Last link of the C chain; it returns whatever the inner function returns.
        /// </summary>
        [Serializable]internal sealed class IntToStringWrapperC : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringWrapperC(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        [Serializable]internal sealed class IntToIntToStringWrapperC : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringWrapperC(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringWrapperC(inner);
            }
        }

        /// <summary>
        /// Applies the first of three ints for the C chain and wraps the remainder in
        /// IntToIntToStringWrapperC.
        /// </summary>
        [Serializable]internal sealed class IntToIntToIntToStringCurryC : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToStringCurryC(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToStringWrapperC(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToIntToStringCurryC : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToIntToStringCurryC(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToStringCurryC(inner);
            }
        }

        /// <summary>
        /// Outermost link of a five-int chain: five successive int applications end in a string
        /// equal to the inner function's own result.
        /// </summary>
        [Serializable]internal sealed class IntChainCurryFive : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntChainCurryFive(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToIntToStringCurryC(inner);
            }
        }

        [Serializable]internal sealed class IntToStringWrapperD : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringWrapperD(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        [Serializable]internal sealed class IntToIntToStringWrapperD : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringWrapperD(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringWrapperD(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToStringWrapperD : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToStringWrapperD(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToStringWrapperD(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToIntToStringWrapperD : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToIntToStringWrapperD(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToStringWrapperD(inner);
            }
        }

        /// <summary>
        /// Outermost link of a five-int chain built from the D wrappers; applying five ints gives
        /// the inner function's own result.
        /// </summary>
        [Serializable]internal sealed class IntChainCurrySixD : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntChainCurrySixD(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToIntToStringWrapperD(inner);
            }
        }

        [Serializable]internal sealed class IntToStringWrapperE : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringWrapperE(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        [Serializable]internal sealed class IntToIntToStringWrapperE : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringWrapperE(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringWrapperE(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToStringWrapperE : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToStringWrapperE(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToStringWrapperE(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToIntToStringWrapperE : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToIntToStringWrapperE(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToStringWrapperE(inner);
            }
        }

        /// <summary>
        /// Outermost link of a five-int chain built from the E wrappers, with the same forwarding
        /// behavior as the D chain.
        /// </summary>
        [Serializable]internal sealed class IntChainCurrySixE : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntChainCurrySixE(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToIntToStringWrapperE(inner);
            }
        }

        [Serializable]internal sealed class IntToStringWrapperF : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringWrapperF(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        [Serializable]internal sealed class IntToIntToStringWrapperF : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToStringWrapperF(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringWrapperF(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToStringWrapperF : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToStringWrapperF(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToStringWrapperF(inner);
            }
        }

        [Serializable]internal sealed class IntToIntToIntToIntToStringWrapperF : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntToIntToIntToIntToStringWrapperF(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToStringWrapperF(inner);
            }
        }

        /// <summary>
        /// Outermost link of a five-int chain built from the F wrappers, with the same forwarding
        /// behavior as the D and E chains.
        /// </summary>
        [Serializable]internal sealed class IntChainCurrySixF : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> InnerFunction;

            [DebuggerNonUserCode]internal IntChainCurrySixF(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner = this.InnerFunction.Invoke(arg);
                return new IntToIntToIntToIntToStringWrapperF(inner);
            }
        }

        /// <summary>
        /// Forwarding string -&gt; string wrapper; it is the last link of IntToStringStringCurry.
        /// </summary>
        [Serializable]internal sealed class StringToStringWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, string> InnerFunction;

            [DebuggerNonUserCode]internal StringToStringWrapper(FSharpFunc<string, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(string arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-argument chain taking an int and then a string. WriteStreamObject uses it to feed
        /// the byte count and the extra dictionary text into its "&lt;&lt; /Length %d%s &gt;&gt;"
        /// format.
        /// </summary>
        [Serializable]internal sealed class IntToStringStringCurry : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringStringCurry(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(int arg)
            {
                FSharpFunc<string, string> inner = this.InnerFunction.Invoke(arg);
                return new StringToStringWrapper(inner);
            }
        }

        [Serializable]internal sealed class IntToStringWrapperG : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]internal IntToStringWrapperG(FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Chain taking a string and then an int, ending in IntToStringWrapperG.
        /// </summary>
        [Serializable]internal sealed class StringToIntStringCurry : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]internal StringToIntStringCurry(FSharpFunc<string, FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> inner = this.InnerFunction.Invoke(arg);
                return new IntToStringWrapperG(inner);
            }
        }

        [Serializable]internal sealed partial class IntToStringFormatter : FSharpFunc<int, string>
        {
            [DebuggerNonUserCode]internal IntToStringFormatter()
            {
            }

            /// <summary>
            /// An indirect reference to object n, e.g. 5 gives "5 0 R".
            /// </summary>
            public override string Invoke(int n)
            {
                // The invariant culture keeps the digits and any sign independent of the thread's
                // culture. The generation number is always written as 0.
                return n.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0 R";
            }

            /// <summary>
            /// A singleton, because the class keeps no state.
            /// </summary>
            internal static readonly IntToStringFormatter Instance = new IntToStringFormatter();
        }

        [Serializable]internal sealed class StringToStringWrapperB : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, string> InnerFunction;

            [DebuggerNonUserCode]internal StringToStringWrapperB(FSharpFunc<string, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(string arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Curried two-string chain; each step wraps its partial result in StringToStringWrapperB.
        /// </summary>
        [Serializable]internal sealed class StringToStringCurry : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            [DebuggerNonUserCode]internal StringToStringCurry(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = this.InnerFunction.Invoke(arg);
                return new StringToStringWrapperB(inner);
            }
        }

        [Serializable]internal sealed class StringToStringWrapperC : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, string> InnerFunction;

            [DebuggerNonUserCode]internal StringToStringWrapperC(FSharpFunc<string, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(string arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Same pattern as StringToStringCurry, but ending in StringToStringWrapperC.
        /// </summary>
        [Serializable]internal sealed class StringToStringCurryB : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            [DebuggerNonUserCode]internal StringToStringCurryB(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = this.InnerFunction.Invoke(arg);
                return new StringToStringWrapperC(inner);
            }
        }

        [Serializable]internal sealed class LongToStringWrapper : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<long, string> InnerFunction;

            [DebuggerNonUserCode]internal LongToStringWrapper(FSharpFunc<long, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(long arg)
            {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Chain taking an int and then a long, ending in LongToStringWrapper.
        /// </summary>
        [Serializable]internal sealed class IntToLongToStringCurry : FSharpFunc<int, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]public FSharpFunc<int, FSharpFunc<long, string>> InnerFunction;

            [DebuggerNonUserCode]internal IntToLongToStringCurry(FSharpFunc<int, FSharpFunc<long, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpFunc<long, string> Invoke(int arg)
            {
                FSharpFunc<long, string> inner = this.InnerFunction.Invoke(arg);
                return new LongToStringWrapper(inner);
            }
        }

        /// <summary>
        /// Ordinal comparison of the last five title-block fields, checkedBy, approvedBy,
        /// issueDate, sourceHash and sealDigest, in that order; the first field that differs
        /// decides. The trailing Unit parameter carries no data.
        /// </summary>
        internal static int CompareTitleBlockLower(Melronor.Export.Abstractions.PdfTitleBlock @this, Melronor.Export.Abstractions.PdfTitleBlock obj, Unit unitVar)
        {
            // Ordinal comparison looks at UTF-16 code units, so "a" sorts after "B" (97 against
            // 66) whatever the culture, and a null string sorts before any non-null one.
            int checkedByOrder = string.CompareOrdinal(@this.checkedBy, obj.checkedBy);
            int result;
            if (checkedByOrder < 0)
            {
                result = checkedByOrder;
            }
            else
            {
                if (checkedByOrder > 0)
                {
                    result = checkedByOrder;
                }
                else
                {
                    // Reached only when checkedBy is equal on both sides; each later field is
                    // consulted only when every earlier one ties.
                    int approvedByOrder = string.CompareOrdinal(@this.approvedBy, obj.approvedBy);
                    if (approvedByOrder < 0)
                    {
                        result = approvedByOrder;
                    }
                    else
                    {
                        if (approvedByOrder > 0)
                        {
                            result = approvedByOrder;
                        }
                        else
                        {
                            int issueDateOrder = string.CompareOrdinal(@this.issueDate, obj.issueDate);
                            if (issueDateOrder < 0)
                            {
                                result = issueDateOrder;
                            }
                            else
                            {
                                if (issueDateOrder > 0)
                                {
                                    result = issueDateOrder;
                                }
                                else
                                {
                                    int sourceHashOrder = string.CompareOrdinal(@this.sourceHash, obj.sourceHash);
                                    if (sourceHashOrder < 0)
                                    {
                                        result = sourceHashOrder;
                                    }
                                    else
                                    {
                                        if (sourceHashOrder > 0)
                                        {
                                            result = sourceHashOrder;
                                        }
                                        else
                                        {
                                            // Reached only when the first four fields are equal;
                                            // its result, including zero, is final.
                                            result = string.CompareOrdinal(@this.sealDigest, obj.sealDigest);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Continues a title-block comparison from an earlier result n. A positive n is returned as
        /// it is; otherwise scale, unit, owner and drawnBy are compared ordinally, and when all of
        /// them match, CompareTitleBlockLower finishes with the remaining five fields.
        /// </summary>
        internal static int CompareTitleBlockUpper(Melronor.Export.Abstractions.PdfTitleBlock @this, Melronor.Export.Abstractions.PdfTitleBlock obj, int n, Unit unitVar)
        {
            int result;
            if (n > 0)
            {
                result = n;
            }
            else
            {
                // Field order from here on: scale, unit, owner and drawnBy, then the five in
                // CompareTitleBlockLower.
                int scaleOrder = string.CompareOrdinal(@this.scale, obj.scale);
                if (scaleOrder < 0)
                {
                    result = scaleOrder;
                }
                else
                {
                    if (scaleOrder > 0)
                    {
                        result = scaleOrder;
                    }
                    else
                    {
                        int unitOrder = string.CompareOrdinal(@this.unit, obj.unit);
                        if (unitOrder < 0)
                        {
                            result = unitOrder;
                        }
                        else
                        {
                            if (unitOrder > 0)
                            {
                                result = unitOrder;
                            }
                            else
                            {
                                int ownerOrder = string.CompareOrdinal(@this.owner, obj.owner);
                                if (ownerOrder < 0)
                                {
                                    result = ownerOrder;
                                }
                                else
                                {
                                    if (ownerOrder > 0)
                                    {
                                        result = ownerOrder;
                                    }
                                    else
                                    {
                                        int drawnByOrder = string.CompareOrdinal(@this.drawnBy, obj.drawnBy);
                                        if (drawnByOrder < 0)
                                        {
                                            result = drawnByOrder;
                                        }
                                        else
                                        {
                                            if (drawnByOrder > 0)
                                            {
                                                result = drawnByOrder;
                                            }
                                            else
                                            {
                                                // The hand-off keeps the full field order: scale,
                                                // unit, owner, drawnBy, checkedBy, approvedBy,
                                                // issueDate, sourceHash, sealDigest.
                                                result = PdfHelpers.CompareTitleBlockLower(@this, obj, null);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the same ordering as CompareTitleBlockLower over the same five fields; the second
        /// block is named objTemp here.
        /// </summary>
        internal static int CompareTitleBlockFields(Melronor.Export.Abstractions.PdfTitleBlock @this, Melronor.Export.Abstractions.PdfTitleBlock objTemp, Unit unitVar)
        {
            int checkedByOrder = string.CompareOrdinal(@this.checkedBy, objTemp.checkedBy);
            int result;
            if (checkedByOrder < 0)
            {
                result = checkedByOrder;
            }
            else
            {
                if (checkedByOrder > 0)
                {
                    result = checkedByOrder;
                }
                else
                {
                    int approvedByOrder = string.CompareOrdinal(@this.approvedBy, objTemp.approvedBy);
                    if (approvedByOrder < 0)
                    {
                        result = approvedByOrder;
                    }
                    else
                    {
                        if (approvedByOrder > 0)
                        {
                            result = approvedByOrder;
                        }
                        else
                        {
                            int issueDateOrder = string.CompareOrdinal(@this.issueDate, objTemp.issueDate);
                            if (issueDateOrder < 0)
                            {
                                result = issueDateOrder;
                            }
                            else
                            {
                                if (issueDateOrder > 0)
                                {
                                    result = issueDateOrder;
                                }
                                else
                                {
                                    int sourceHashOrder = string.CompareOrdinal(@this.sourceHash, objTemp.sourceHash);
                                    if (sourceHashOrder < 0)
                                    {
                                        result = sourceHashOrder;
                                    }
                                    else
                                    {
                                        if (sourceHashOrder > 0)
                                        {
                                            result = sourceHashOrder;
                                        }
                                        else
                                        {
                                            result = string.CompareOrdinal(@this.sealDigest, objTemp.sealDigest);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same steps as CompareTitleBlockUpper, but finishing with CompareTitleBlockFields, so
        /// both give identical results for the same inputs.
        /// </summary>
        internal static int CompareTitleBlockFieldsWithCount(Melronor.Export.Abstractions.PdfTitleBlock @this, Melronor.Export.Abstractions.PdfTitleBlock objTemp, int n, Unit unitVar)
        {
            int result;
            if (n > 0)
            {
                result = n;
            }
            else
            {
                int scaleOrder = string.CompareOrdinal(@this.scale, objTemp.scale);
                if (scaleOrder < 0)
                {
                    result = scaleOrder;
                }
                else
                {
                    if (scaleOrder > 0)
                    {
                        result = scaleOrder;
                    }
                    else
                    {
                        int unitOrder = string.CompareOrdinal(@this.unit, objTemp.unit);
                        if (unitOrder < 0)
                        {
                            result = unitOrder;
                        }
                        else
                        {
                            if (unitOrder > 0)
                            {
                                result = unitOrder;
                            }
                            else
                            {
                                int ownerOrder = string.CompareOrdinal(@this.owner, objTemp.owner);
                                if (ownerOrder < 0)
                                {
                                    result = ownerOrder;
                                }
                                else
                                {
                                    if (ownerOrder > 0)
                                    {
                                        result = ownerOrder;
                                    }
                                    else
                                    {
                                        int drawnByOrder = string.CompareOrdinal(@this.drawnBy, objTemp.drawnBy);
                                        if (drawnByOrder < 0)
                                        {
                                            result = drawnByOrder;
                                        }
                                        else
                                        {
                                            if (drawnByOrder > 0)
                                            {
                                                result = drawnByOrder;
                                            }
                                            else
                                            {
                                                result = PdfHelpers.CompareTitleBlockFields(@this, objTemp, null);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hashes all thirteen title-block strings, from sealDigest to project, folding each into a
        /// running value; a null field contributes 0.
        /// </summary>
        internal static int GetTitleBlockHashCode(Melronor.Export.Abstractions.PdfTitleBlock @this, Unit unitVar)
        {
            int hash = 0;
            string text = @this.sealDigest;
            // string.GetHashCode is randomized per process on .NET Core and later, so this value
            // can differ between runs and should not be persisted.
            int fieldHash = (text != null) ? text.GetHashCode() : 0;
            // Mixing step: the running hash shifted left by 6 and right by 2 is added to the field
            // hash, then the constant is added. Starting from 0, the first step gives -1640531527
            // plus sealDigest's hash. Overflow wraps under C#'s default unchecked arithmetic.
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.sourceHash;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.issueDate;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.approvedBy;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.checkedBy;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.drawnBy;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.owner;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.unit;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.scale;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.revision;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.drawingNo;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.drawingTitle;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            text = @this.project;
            fieldHash = (text != null) ? text.GetHashCode() : 0;
            hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            // The fold is order-sensitive, so swapping the values of two fields changes the
            // result.
            return hash;
        }

        /// <summary>
        /// Ordinal, null-aware equality of nine title-block fields, from scale to sealDigest,
        /// stopping at the first mismatch. Two nulls count as equal; a null and an empty string do
        /// not.
        /// </summary>
        internal static bool TitleBlockUpperEquals(Melronor.Export.Abstractions.PdfTitleBlock @this, Melronor.Export.Abstractions.PdfTitleBlock obj, Unit unitVar)
        {
            bool result = false;
            // The static string.Equals compares ordinally and accepts null on either side without
            // throwing.
            if (string.Equals(@this.scale, obj.scale))
            {
                if (string.Equals(@this.unit, obj.unit))
                {
                    if (string.Equals(@this.owner, obj.owner))
                    {
                        if (string.Equals(@this.drawnBy, obj.drawnBy))
                        {
                            if (string.Equals(@this.checkedBy, obj.checkedBy))
                            {
                                if (string.Equals(@this.approvedBy, obj.approvedBy))
                                {
                                    if (string.Equals(@this.issueDate, obj.issueDate))
                                    {
                                        if (string.Equals(@this.sourceHash, obj.sourceHash))
                                        {
                                            result = string.Equals(@this.sealDigest, obj.sealDigest);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same as TitleBlockUpperEquals, with revision checked first, so ten fields must match.
        /// </summary>
        internal static bool TitleBlockFullEquals(Melronor.Export.Abstractions.PdfTitleBlock @this, Melronor.Export.Abstractions.PdfTitleBlock obj, Unit unitVar)
        {
            bool result = false;
            if (string.Equals(@this.revision, obj.revision))
            {
                if (string.Equals(@this.scale, obj.scale))
                {
                    if (string.Equals(@this.unit, obj.unit))
                    {
                        if (string.Equals(@this.owner, obj.owner))
                        {
                            if (string.Equals(@this.drawnBy, obj.drawnBy))
                            {
                                if (string.Equals(@this.checkedBy, obj.checkedBy))
                                {
                                    if (string.Equals(@this.approvedBy, obj.approvedBy))
                                    {
                                        if (string.Equals(@this.issueDate, obj.issueDate))
                                        {
                                            if (string.Equals(@this.sourceHash, obj.sourceHash))
                                            {
                                                result = string.Equals(@this.sealDigest, obj.sealDigest);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Orders colors by red, then green, then blue; each later component matters only when all
        /// earlier ones tie.
        /// </summary>
        internal static int ComparePdfColor(Melronor.Export.Abstractions.PdfColor @this, Melronor.Export.Abstractions.PdfColor obj, Unit unitVar)
        {
            // Used only for pairs that the plain double comparisons cannot order.
            IComparer comparer = LanguagePrimitives.GenericComparer;
            double left = @this.red;
            double right = obj.red;
            // Plain comparisons settle every ordinary pair; only when all three fail, which means
            // at least one side is NaN, does the generic comparer decide. For example, (0.9, 0.93,
            // 0.95) against (0.9, 0.93, 0.96) ties on red and green and returns -1 on blue.
            int redOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right)));
            int result;
            if (redOrder < 0)
            {
                result = redOrder;
            }
            else
            {
                if (redOrder > 0)
                {
                    result = redOrder;
                }
                else
                {
                    left = @this.green;
                    right = obj.green;
                    int greenOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right)));
                    if (greenOrder < 0)
                    {
                        result = greenOrder;
                    }
                    else
                    {
                        if (greenOrder > 0)
                        {
                            result = greenOrder;
                        }
                        else
                        {
                            left = @this.blue;
                            right = obj.blue;
                            result = ((left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right))));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same as ComparePdfColor, except that NaN cases go to the supplied comparer instead of
        /// LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int ComparePdfColorWithComparer(IComparer comp, Melronor.Export.Abstractions.PdfColor @this, Melronor.Export.Abstractions.PdfColor objTemp, Unit unitVar)
        {
            double left = @this.red;
            double right = objTemp.red;
            int redOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right)));
            int result;
            if (redOrder < 0)
            {
                result = redOrder;
            }
            else
            {
                if (redOrder > 0)
                {
                    result = redOrder;
                }
                else
                {
                    left = @this.green;
                    right = objTemp.green;
                    int greenOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right)));
                    if (greenOrder < 0)
                    {
                        result = greenOrder;
                    }
                    else
                    {
                        if (greenOrder > 0)
                        {
                            result = greenOrder;
                        }
                        else
                        {
                            left = @this.blue;
                            right = objTemp.blue;
                            result = ((left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right))));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Orders tables by their rows, then fontSize, then rowHeight.
        /// </summary>
        internal static int ComparePdfTable(Melronor.Export.Abstractions.PdfTable @this, Melronor.Export.Abstractions.PdfTable obj, Unit unitVar)
        {
            IComparer comparer = LanguagePrimitives.GenericComparer;
            FSharpList<FSharpList<string>> leftRows = @this.rows;
            FSharpList<FSharpList<string>> rightRows = obj.rows;
            // F# list comparison is lexicographic, both over the rows and over the strings within
            // each row, and a list that is a prefix of the other sorts first.
            int rowsOrder = leftRows.CompareTo(rightRows, comparer);
            int result;
            if (rowsOrder < 0)
            {
                result = rowsOrder;
            }
            else
            {
                if (rowsOrder > 0)
                {
                    result = rowsOrder;
                }
                else
                {
                    double left = @this.fontSize;
                    double right = obj.fontSize;
                    // Font size is compared only when the rows are equal; as with colors, NaN goes
                    // to the generic comparer.
                    int fontSizeOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right)));
                    if (fontSizeOrder < 0)
                    {
                        result = fontSizeOrder;
                    }
                    else
                    {
                        if (fontSizeOrder > 0)
                        {
                            result = fontSizeOrder;
                        }
                        else
                        {
                            left = @this.rowHeight;
                            right = obj.rowHeight;
                            result = ((left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right))));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same as ComparePdfTable, with the supplied comparer used both for the rows and for NaN
        /// sizes.
        /// </summary>
        internal static int ComparePdfTableWithComparer(IComparer comp, Melronor.Export.Abstractions.PdfTable @this, Melronor.Export.Abstractions.PdfTable objTemp, Unit unitVar)
        {
            FSharpList<FSharpList<string>> leftRows = @this.rows;
            FSharpList<FSharpList<string>> rightRows = objTemp.rows;
            int rowsOrder = leftRows.CompareTo(rightRows, comp);
            int result;
            if (rowsOrder < 0)
            {
                result = rowsOrder;
            }
            else
            {
                if (rowsOrder > 0)
                {
                    result = rowsOrder;
                }
                else
                {
                    double left = @this.fontSize;
                    double right = objTemp.fontSize;
                    int fontSizeOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right)));
                    if (fontSizeOrder < 0)
                    {
                        result = fontSizeOrder;
                    }
                    else
                    {
                        if (fontSizeOrder > 0)
                        {
                            result = fontSizeOrder;
                        }
                        else
                        {
                            left = @this.rowHeight;
                            right = objTemp.rowHeight;
                            result = ((left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right))));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Final stage of a footer comparison: maxWidthPt, then fontSizePt, then minFontSizePt.
        /// </summary>
        internal static int ComparePdfTableFooterFloats(Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisCast, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter objCast, Unit unitVar)
        {
            IComparer comparer = LanguagePrimitives.GenericComparer;
            double left = thisCast._maxWidthPt;
            double right = objCast._maxWidthPt;
            int maxWidthOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right)));
            int result;
            if (maxWidthOrder < 0)
            {
                result = maxWidthOrder;
            }
            else
            {
                if (maxWidthOrder > 0)
                {
                    result = maxWidthOrder;
                }
                else
                {
                    left = thisCast._fontSizePt;
                    right = objCast._fontSizePt;
                    int fontSizeOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right)));
                    if (fontSizeOrder < 0)
                    {
                        result = fontSizeOrder;
                    }
                    else
                    {
                        if (fontSizeOrder > 0)
                        {
                            result = fontSizeOrder;
                        }
                        else
                        {
                            left = thisCast._minFontSizePt;
                            right = objCast._minFontSizePt;
                            result = ((left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right))));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Middle stage of a footer comparison: lastRow, totalRows, sheetIdx, minTotal, then the
        /// float fields.
        /// </summary>
        internal static int ComparePdfTableFooterInts(Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisCast, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter objCast, Unit unitVar)
        {
            int left = thisCast._lastRow;
            int right = objCast._lastRow;
            // Yields -1, 0 or 1 from two comparisons. Unlike left - right, it cannot overflow, for
            // example when int.MinValue is compared with 1.
            int lastRowOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            int result;
            if (lastRowOrder < 0)
            {
                result = lastRowOrder;
            }
            else
            {
                if (lastRowOrder > 0)
                {
                    result = lastRowOrder;
                }
                else
                {
                    left = thisCast._totalRows;
                    right = objCast._totalRows;
                    int totalRowsOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                    if (totalRowsOrder < 0)
                    {
                        result = totalRowsOrder;
                    }
                    else
                    {
                        if (totalRowsOrder > 0)
                        {
                            result = totalRowsOrder;
                        }
                        else
                        {
                            left = thisCast._sheetIdx;
                            right = objCast._sheetIdx;
                            int sheetOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                            if (sheetOrder < 0)
                            {
                                result = sheetOrder;
                            }
                            else
                            {
                                if (sheetOrder > 0)
                                {
                                    result = sheetOrder;
                                }
                                else
                                {
                                    left = thisCast._minTotal;
                                    right = objCast._minTotal;
                                    int minTotalOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                                    if (minTotalOrder < 0)
                                    {
                                        result = minTotalOrder;
                                    }
                                    else
                                    {
                                        if (minTotalOrder > 0)
                                        {
                                            result = minTotalOrder;
                                        }
                                        else
                                        {
                                            // Reached only when all four int fields tie, so the
                                            // size fields break the remaining ties.
                                            result = PdfHelpers.ComparePdfTableFooterFloats(thisCast, objCast, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Orders two content ops of the same case. It reads only this op's Tag and casts obj to
        /// the same case, so the tags must already match, or the cast throws InvalidCastException.
        /// </summary>
        internal static int ComparePdfContentOp(Melronor.Export.Abstractions.PdfContentOp @this, Melronor.Export.Abstractions.PdfContentOp obj, Unit unitVar)
        {
            int result;
            // Tag 0 is PdfRaw, 1 is PdfGlyphs, 2 is PdfSheetFraction and 3 is PdfTableFooter.
            if (@this.Tag != 0)
            {
                if (@this.Tag != 1)
                {
                    if (@this.Tag != 2)
                    {
                        if (@this.Tag != 3)
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)obj;
                            result = string.CompareOrdinal(thisRaw.item, objRaw.item);
                        }
                        else
                        {
                            // Footer order: firstRow first, then the fields handled by
                            // ComparePdfTableFooterInts and ComparePdfTableFooterFloats.
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisFooter = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter objFooter = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)obj;
                            int left = thisFooter._firstRow;
                            int right = objFooter._firstRow;
                            int firstRowOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                            if (firstRowOrder < 0)
                            {
                                result = firstRowOrder;
                            }
                            else
                            {
                                if (firstRowOrder > 0)
                                {
                                    result = firstRowOrder;
                                }
                                else
                                {
                                    result = PdfHelpers.ComparePdfTableFooterInts(thisFooter, objFooter, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Sheet fractions are ordered by sheet index, then by minTotal.
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction thisFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)@this;
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction objFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)obj;
                        int left = thisFraction._sheetIdx;
                        int right = objFraction._sheetIdx;
                        int sheetOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                        if (sheetOrder < 0)
                        {
                            result = sheetOrder;
                        }
                        else
                        {
                            if (sheetOrder > 0)
                            {
                                result = sheetOrder;
                            }
                            else
                            {
                                left = thisFraction._minTotal;
                                right = objFraction._minTotal;
                                result = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                            }
                        }
                    }
                }
                else
                {
                    // Glyph ops compare their item strings ordinally, so the result depends on
                    // code units, not culture.
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs thisGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)@this;
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs objGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)obj;
                    result = string.CompareOrdinal(thisGlyphs.item, objGlyphs.item);
                }
            }
            else
            {
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)obj;
                // Raw ops compare their text ordinally.
                result = string.CompareOrdinal(thisRaw.item, objRaw.item);
            }
            return result;
        }

        /// <summary>
        /// Comparer-taking counterpart of ComparePdfTableFooterFloats; comp decides only pairs that
        /// involve NaN.
        /// </summary>
        internal static int ComparePdfTableFooterFloatsWithComparer(IComparer comp, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisCastu, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thatCastu, Unit unitVar)
        {
            double left = thisCastu._maxWidthPt;
            double right = thatCastu._maxWidthPt;
            int maxWidthOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right)));
            int result;
            if (maxWidthOrder < 0)
            {
                result = maxWidthOrder;
            }
            else
            {
                if (maxWidthOrder > 0)
                {
                    result = maxWidthOrder;
                }
                else
                {
                    left = thisCastu._fontSizePt;
                    right = thatCastu._fontSizePt;
                    int fontSizeOrder = (left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right)));
                    if (fontSizeOrder < 0)
                    {
                        result = fontSizeOrder;
                    }
                    else
                    {
                        if (fontSizeOrder > 0)
                        {
                            result = fontSizeOrder;
                        }
                        else
                        {
                            left = thisCastu._minFontSizePt;
                            right = thatCastu._minFontSizePt;
                            result = ((left < right) ? -1 : ((left > right) ? 1 : ((left == right) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right))));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Comparer-taking counterpart of ComparePdfTableFooterInts; the comparer matters only for
        /// the float fields at the end.
        /// </summary>
        internal static int ComparePdfTableFooterIntsWithComparer(IComparer comp, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisCastu, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thatCastu, Unit unitVar)
        {
            int left = thisCastu._lastRow;
            int right = thatCastu._lastRow;
            int lastRowOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            int result;
            if (lastRowOrder < 0)
            {
                result = lastRowOrder;
            }
            else
            {
                if (lastRowOrder > 0)
                {
                    result = lastRowOrder;
                }
                else
                {
                    left = thisCastu._totalRows;
                    right = thatCastu._totalRows;
                    int totalRowsOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                    if (totalRowsOrder < 0)
                    {
                        result = totalRowsOrder;
                    }
                    else
                    {
                        if (totalRowsOrder > 0)
                        {
                            result = totalRowsOrder;
                        }
                        else
                        {
                            left = thisCastu._sheetIdx;
                            right = thatCastu._sheetIdx;
                            int sheetOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                            if (sheetOrder < 0)
                            {
                                result = sheetOrder;
                            }
                            else
                            {
                                if (sheetOrder > 0)
                                {
                                    result = sheetOrder;
                                }
                                else
                                {
                                    left = thisCastu._minTotal;
                                    right = thatCastu._minTotal;
                                    int minTotalOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                                    if (minTotalOrder < 0)
                                    {
                                        result = minTotalOrder;
                                    }
                                    else
                                    {
                                        if (minTotalOrder > 0)
                                        {
                                            result = minTotalOrder;
                                        }
                                        else
                                        {
                                            result = PdfHelpers.ComparePdfTableFooterFloatsWithComparer(comp, thisCastu, thatCastu, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same ordering as ComparePdfContentOp, with comp passed down to the footer's float
        /// comparisons; the same matching-tag precondition applies.
        /// </summary>
        internal static int ComparePdfContentOpWithComparer(IComparer comp, Melronor.Export.Abstractions.PdfContentOp @this, Melronor.Export.Abstractions.PdfContentOp objTemp, Unit unitVar)
        {
            int result;
            if (@this.Tag != 0)
            {
                if (@this.Tag != 1)
                {
                    if (@this.Tag != 2)
                    {
                        if (@this.Tag != 3)
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)objTemp;
                            result = string.CompareOrdinal(thisRaw.item, objRaw.item);
                        }
                        else
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisCastu = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thatCastu = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)objTemp;
                            int left = thisCastu._firstRow;
                            int right = thatCastu._firstRow;
                            int firstRowOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                            if (firstRowOrder < 0)
                            {
                                result = firstRowOrder;
                            }
                            else
                            {
                                if (firstRowOrder > 0)
                                {
                                    result = firstRowOrder;
                                }
                                else
                                {
                                    result = PdfHelpers.ComparePdfTableFooterIntsWithComparer(comp, thisCastu, thatCastu, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction thisFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)@this;
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction objFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)objTemp;
                        int left = thisFraction._sheetIdx;
                        int right = objFraction._sheetIdx;
                        int sheetOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                        if (sheetOrder < 0)
                        {
                            result = sheetOrder;
                        }
                        else
                        {
                            if (sheetOrder > 0)
                            {
                                result = sheetOrder;
                            }
                            else
                            {
                                left = thisFraction._minTotal;
                                right = objFraction._minTotal;
                                result = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                            }
                        }
                    }
                }
                else
                {
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs thisGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)@this;
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs objGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)objTemp;
                    result = string.CompareOrdinal(thisGlyphs.item, objGlyphs.item);
                }
            }
            else
            {
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)objTemp;
                result = string.CompareOrdinal(thisRaw.item, objRaw.item);
            }
            return result;
        }

        /// <summary>
        /// Hash for a content op. Each case starts from its own seed, 0 for PdfRaw, 1 for
        /// PdfGlyphs, 2 for PdfSheetFraction and 3 for PdfTableFooter, and folds in its fields with
        /// the same mixing step as the title-block hash.
        /// </summary>
        internal static int GetPdfContentOpHashCode(IEqualityComparer comp, Melronor.Export.Abstractions.PdfContentOp @this, Unit unitVar)
        {
            int hash = 0;
            if (@this.Tag != 0)
            {
                if (@this.Tag != 1)
                {
                    if (@this.Tag != 2)
                    {
                        if (@this.Tag != 3)
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw raw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                            // Text is hashed with string.GetHashCode, not with comp, so the result
                            // varies between processes as with the title block.
                            hash = 0;
                            string text = raw.item;
                            int textHash = (text != null) ? text.GetHashCode() : 0;
                            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                        }
                        else
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter footer = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)@this;
                            hash = 3;
                            // Float fields are hashed through comp, while int fields are added
                            // directly; the fields are folded from minFontSizePt back to firstRow.
                            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, footer._minFontSizePt) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, footer._fontSizePt) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, footer._maxWidthPt) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (footer._minTotal + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (footer._sheetIdx + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (footer._totalRows + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (footer._lastRow + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (footer._firstRow + ((hash << 6) + (hash >> 2)));
                        }
                    }
                    else
                    {
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction fraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)@this;
                        // Example: sheetIdx 2 and minTotal 5 start from 2, then -1640531527 + (5 +
                        // 128 + 0) gives -1640531394 before sheetIdx is folded in.
                        hash = 2;
                        hash = -1640531527 + (fraction._minTotal + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (fraction._sheetIdx + ((hash << 6) + (hash >> 2)));
                    }
                }
                else
                {
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs glyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)@this;
                    hash = 1;
                    string text = glyphs.item;
                    int textHash = (text != null) ? text.GetHashCode() : 0;
                    hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                }
            }
            else
            {
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw raw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                hash = 0;
                string text = raw.item;
                int textHash = (text != null) ? text.GetHashCode() : 0;
                hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            }
            return hash;
        }

        /// <summary>
        /// Equality for two ops of the same case, with the same matching-tag precondition as
        /// ComparePdfContentOp. Footer floats are compared with ==, so a NaN field makes two
        /// otherwise identical footers unequal.
        /// </summary>
        internal static bool PdfContentOpEquals(Melronor.Export.Abstractions.PdfContentOp @this, Melronor.Export.Abstractions.PdfContentOp obj, Unit unitVar)
        {
            bool result = false;
            if (@this.Tag != 0)
            {
                if (@this.Tag != 1)
                {
                    if (@this.Tag != 2)
                    {
                        if (@this.Tag != 3)
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)obj;
                            result = string.Equals(thisRaw.item, objRaw.item);
                        }
                        else
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisFooter = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter objFooter = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)obj;
                            if (thisFooter._firstRow == objFooter._firstRow)
                            {
                                if (thisFooter._lastRow == objFooter._lastRow)
                                {
                                    if (thisFooter._totalRows == objFooter._totalRows)
                                    {
                                        if (thisFooter._sheetIdx == objFooter._sheetIdx)
                                        {
                                            if (thisFooter._minTotal == objFooter._minTotal)
                                            {
                                                // == on doubles: 6 == 6 is true, while NaN == NaN is
                                                // false.
                                                if (thisFooter._maxWidthPt == objFooter._maxWidthPt)
                                                {
                                                    if (thisFooter._fontSizePt == objFooter._fontSizePt)
                                                    {
                                                        result = (thisFooter._minFontSizePt == objFooter._minFontSizePt);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction thisFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)@this;
                        Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction objFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)obj;
                        // Sheet fractions are equal when both the sheet index and minTotal match.
                        if (thisFraction._sheetIdx == objFraction._sheetIdx)
                        {
                            result = (thisFraction._minTotal == objFraction._minTotal);
                        }
                    }
                }
                else
                {
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs thisGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)@this;
                    Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs objGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)obj;
                    result = string.Equals(thisGlyphs.item, objGlyphs.item);
                }
            }
            else
            {
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)obj;
                result = string.Equals(thisRaw.item, objRaw.item);
            }
            return result;
        }

        /// <summary>
        /// Compares the footer fields after totalRows: sheetIdx, minTotal and the three sizes.
        /// Unlike in PdfContentOpEquals, a NaN size here equals another NaN.
        /// </summary>
        internal static bool PdfTableFooterEquals(Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisCast, Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter objCast, Unit unitVar)
        {
            bool result = false;
            if (thisCast._sheetIdx == objCast._sheetIdx)
            {
                if (thisCast._minTotal == objCast._minTotal)
                {
                    double x = thisCast._maxWidthPt;
                    double y = objCast._maxWidthPt;
                    bool maxWidthEqual;
                    // Equal values match at once; x != x is true only for NaN, so that pair
                    // matches only when y is also NaN.
                    if (x == y)
                    {
                        maxWidthEqual = true;
                    }
                    else if (x != x)
                    {
                        maxWidthEqual = (y != y);
                    }
                    else
                    {
                        maxWidthEqual = false;
                    }
                    if (maxWidthEqual)
                    {
                        x = thisCast._fontSizePt;
                        y = objCast._fontSizePt;
                        bool fontSizeEqual;
                        if (x == y)
                        {
                            fontSizeEqual = true;
                        }
                        else if (x != x)
                        {
                            fontSizeEqual = (y != y);
                        }
                        else
                        {
                            fontSizeEqual = false;
                        }
                        if (fontSizeEqual)
                        {
                            x = thisCast._minFontSizePt;
                            y = objCast._minFontSizePt;
                            if (x == y)
                            {
                                result = true;
                            }
                            else if (x != x)
                            {
                                result = (y != y);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Equality that checks the two tags first, so ops of different cases return false without
        /// any cast. Footers compare firstRow, lastRow and totalRows here, and the rest through
        /// PdfTableFooterEquals.
        /// </summary>
        internal static bool PdfContentOpTaggedEquals(Melronor.Export.Abstractions.PdfContentOp @this, Melronor.Export.Abstractions.PdfContentOp obj, Unit unitVar)
        {
            bool result = false;
            if (@this._tag == obj._tag)
            {
                if (@this.Tag != 0)
                {
                    if (@this.Tag != 1)
                    {
                        if (@this.Tag != 2)
                        {
                            if (@this.Tag != 3)
                            {
                                Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                                Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)obj;
                                result = string.Equals(thisRaw.item, objRaw.item);
                            }
                            else
                            {
                                Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter thisFooter = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)@this;
                                Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter objFooter = (Melronor.Export.Abstractions.PdfContentOp.PdfTableFooter)obj;
                                if (thisFooter._firstRow == objFooter._firstRow)
                                {
                                    if (thisFooter._lastRow == objFooter._lastRow)
                                    {
                                        if (thisFooter._totalRows == objFooter._totalRows)
                                        {
                                            // Delegates the remaining five footer fields,
                                            // including the NaN-aware size checks.
                                            result = PdfHelpers.PdfTableFooterEquals(thisFooter, objFooter, null);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction thisFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)@this;
                            Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction objFraction = (Melronor.Export.Abstractions.PdfContentOp.PdfSheetFraction)obj;
                            if (thisFraction._sheetIdx == objFraction._sheetIdx)
                            {
                                result = (thisFraction._minTotal == objFraction._minTotal);
                            }
                        }
                    }
                    else
                    {
                        Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs thisGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)@this;
                        Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs objGlyphs = (Melronor.Export.Abstractions.PdfContentOp.PdfGlyphs)obj;
                        result = string.Equals(thisGlyphs.item, objGlyphs.item);
                    }
                }
                else
                {
                    Melronor.Export.Abstractions.PdfContentOp.PdfRaw thisRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)@this;
                    Melronor.Export.Abstractions.PdfContentOp.PdfRaw objRaw = (Melronor.Export.Abstractions.PdfContentOp.PdfRaw)obj;
                    result = string.Equals(thisRaw.item, objRaw.item);
                }
            }
            return result;
        }

        /// <summary>
        /// Draws one title-block cell: an outlined box of height rowH below yTop, a small label
        /// near the top in labelColor, and then either a value line or, for the sheet cell, a
        /// sheet-fraction op whose size is chosen here.
        /// </summary>
        internal static void DrawTitleCell(Melronor.Export.Abstractions.PdfDocument @this, int sheetIndex, int totalSheets, double tbScale, double rowH, Melronor.Export.Abstractions.PdfColor labelColor, double capPt, double minValPt, double x, double yTop, double w, string label, string value, double valueSize, bool isSheetCell)
        {
            Melronor.Export.Abstractions.PdfDocument pdfDocument = @this;
            // The box runs from yTop - rowH up to yTop; with yTop 500 and rowH 20, it spans 480 to
            // 500.
            pdfDocument.drawRect(x, yTop - rowH, w, rowH, 0.7, null);
            // The label is fitted to the cell width less 6 points, with 4.2 × tbScale as the lower
            // size bound; only the returned text is used below.
            Tuple<double, string> labelFit = pdfDocument.fitText(capPt, 4.2 * tbScale, w - 6d, label);
            string labelText = labelFit.Item2;
            // The label baseline is 6.2 × tbScale below the cell top: 493.8 for yTop 500 at scale
            // 1.
            pdfDocument.drawText(x + 3d, yTop - 6.2 * tbScale, capPt, labelText, FSharpOption<Melronor.Export.Abstractions.PdfColor>.Some(labelColor));
            if (isSheetCell)
            {
                // "%d / %d" formatter, curried over two ints and applied through
                // IntToIntToStringCurry.
                FSharpFunc<int, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%d / %d"));
                int widestTotal;
                // Measures against at least 999 sheets, so the chosen size leaves room for totals
                // of up to three digits: sheet 2 of 7 is sized as "2 / 999". Totals of 999 or more
                // are used as they are.
                if (totalSheets < 999)
                {
                    widestTotal = 999;
                }
                else
                {
                    widestTotal = totalSheets;
                }
                string sample = FSharpFunc<int, int>.InvokeFast<string>(new IntToIntToStringCurry(format), sheetIndex, widestTotal);
                // Only the fitted size is kept. The sample text is discarded, because the actual
                // fraction is emitted as a PdfSheetFraction op.
                Tuple<double, string> sampleFit = pdfDocument.fitText(valueSize * tbScale, minValPt, w - 6d, sample);
                double fractionSize = sampleFit.Item1;
                List<Melronor.Export.Abstractions.PdfContentOp> page = pdfDocument.currentPage();
                // Starts a text object in font /F1 at the fitted size, at the same position a
                // value would use.
                page.Add(Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw(string.Concat(new string[]
                {
                    "BT /F1 ",
                    pdfDocument.num.Invoke(fractionSize),
                    " Tf ",
                    pdfDocument.num.Invoke(x + 3d),
                    " ",
                    pdfDocument.num.Invoke(yTop - rowH + 4.5 * tbScale),
                    " Td "
                })));
                // Stores the sheet index and total as numbers instead of text. The " Tj ET" that
                // follows shows and closes the text, so whatever this op is written as must be the
                // string operand of that Tj.
                page.Add(Melronor.Export.Abstractions.PdfContentOp.NewPdfSheetFraction(sheetIndex, totalSheets));
                page.Add(Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw(" Tj ET\n"));
                // The value argument is not used for the sheet cell.
                return;
            }
            // The value text is fitted between valueSize × tbScale and minValPt, within w - 6
            // points.
            Tuple<double, string> valueFit = pdfDocument.fitText(valueSize * tbScale, minValPt, w - 6d, value);
            double valueFontSize = valueFit.Item1;
            string valueText = valueFit.Item2;
            // The value baseline is 4.5 × tbScale above the cell bottom: 484.5 for a cell spanning
            // 480 to 500.
            pdfDocument.drawText(x + 3d, yTop - rowH + 4.5 * tbScale, valueFontSize, valueText, null);
        }

        /// <summary>
        /// Draws a row of title-block cells from left to right; each tuple is (width fraction,
        /// label, value, value size, sheet-cell flag).
        /// </summary>
        internal static void DrawTitleCellRow(Melronor.Export.Abstractions.PdfDocument @this, int sheetIndex, int totalSheets, double tbScale, double blockW, double x0, double rowH, Melronor.Export.Abstractions.PdfColor labelColor, double capPt, double minValPt, double yTop, FSharpList<Tuple<double, string, string, double, bool>> cells)
        {
            double x = x0;
            FSharpList<Tuple<double, string, string, double, bool>> remaining = cells;
            FSharpList<Tuple<double, string, string, double, bool>> tail = remaining.TailOrNull;
            while (tail != null)
            {
                Tuple<double, string, string, double, bool> cell = remaining.HeadOrDefault;
                string value = cell.Item3;
                double valueSize = cell.Item4;
                string label = cell.Item2;
                bool isSheetCell = cell.Item5;
                double fraction = cell.Item1;
                // Widths are fractions of blockW. At 510.24 with fractions 0.25, 0.5 and 0.25,
                // they are 127.56, 255.12 and 127.56, starting at x0, x0 + 127.56 and x0 + 382.68.
                double width = blockW * fraction;
                PdfHelpers.DrawTitleCell(@this, sheetIndex, totalSheets, tbScale, rowH, labelColor, capPt, minValPt, x, yTop, width, label, value, valueSize, isSheetCell);
                x += width;
                remaining = tail;
                tail = remaining.TailOrNull;
            }
        }

        /// <summary>
        /// Converts a value in font design units to 1000 units per em, the scale that PDF glyph
        /// widths use: 1024 in a 2048-unit font gives 500.
        /// </summary>
        internal static int ToGlyphUnits(Melronor.Export.Abstractions.Iso7200TrueTypeSubset.TrueTypeFont font, int v)
        {
            // Math.Round rounds halves to even by default, so 0.5 becomes 0 and 1.5 becomes 2.
            return (int)Math.Round((double)v * 1000d / font.unitsPerEm);
        }

        /// <summary>
        /// Builds a hex string operand with four uppercase hex digits per character: characters
        /// numbered 1 and 26 give "&lt;0001001A&gt;".
        /// </summary>
        internal static string EncodeHexGlyphIds(Dictionary<char, int> cid, string value)
        {
            // The capacity is exact for four digits per character plus the two brackets.
            StringBuilder stringBuilder = new StringBuilder(value.Length * 4 + 2);
            stringBuilder.Append('<');
            for (int i = 0; i < value.Length; i++)
            {
                char character = value[i];
                // Every character must be in cid, or the indexer throws KeyNotFoundException;
                // characters are looked up one UTF-16 unit at a time.
                int glyphId = cid[character];
                // X4 sets a minimum of four digits, so numbers above 65535 produce longer groups.
                stringBuilder.Append(glyphId.ToString("X4"));
            }
            return stringBuilder.Append('>').ToString();
        }

        /// <summary>
        /// Encoding.ASCII replaces any non-ASCII character with '?', so only ASCII text should pass
        /// through here. The bytes are written at the stream's current position.
        /// </summary>
        internal static void WriteAscii(MemoryStream memory, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value);
            memory.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Records where object n starts and then writes its "n 0 obj" line. The offset is taken
        /// before the header, because a PDF cross-reference table points at the first byte of the
        /// object line: writing object 5 at position 1234 stores offsets[5] = 1234. A repeated n
        /// overwrites its earlier offset.
        /// </summary>
        internal static void WriteObjectHeader(MemoryStream memory, Dictionary<int, long> offsets, int n)
        {
            offsets[n] = memory.Position;
            FSharpFunc<int, string> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d 0 obj\n"));
            PdfHelpers.WriteAscii(memory, format.Invoke(n));
        }

        /// <summary>
        /// Writes a complete dictionary object. body is the dictionary's content without the
        /// &lt;&lt; &gt;&gt; delimiters, for example "/Type /Catalog /Pages 2 0 R".
        /// </summary>
        internal static void WriteObjectWithBody(MemoryStream memory, Dictionary<int, long> offsets, int n, string body)
        {
            PdfHelpers.WriteObjectHeader(memory, offsets, n);
            PdfHelpers.WriteAscii(memory, string.Concat(new string[]
            {
                "<< ",
                body,
                " >>\n",
                "endobj\n"
            }));
        }

        /// <summary>
        /// Writes a stream object: the header, a dictionary with the exact byte count as /Length,
        /// then the raw bytes and the closing keywords.
        /// </summary>
        internal static void WriteStreamObject(MemoryStream memory, Dictionary<int, long> offsets, int n, string extra, byte[] bytes)
        {
            PdfHelpers.WriteObjectHeader(memory, offsets, n);
            FSharpFunc<int, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("<< /Length %d%s >>\nstream\n"));
            // extra is appended right after the length with no separator, so a non-empty extra
            // must start with a space or a slash: " /Filter /FlateDecode" gives "<< /Length 120
            // /Filter /FlateDecode >>".
            PdfHelpers.WriteAscii(memory, FSharpFunc<int, string>.InvokeFast<string>(new IntToStringStringCurry(format), bytes.Length, extra));
            // The bytes go in unchanged, so /Length equals bytes.Length; the line feed written
            // before endstream is not counted in it.
            memory.Write(bytes, 0, bytes.Length);
            PdfHelpers.WriteAscii(memory, "\nendstream\nendobj\n");
        }
    }
}
