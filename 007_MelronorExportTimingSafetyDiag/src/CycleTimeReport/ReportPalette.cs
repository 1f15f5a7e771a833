using System.Globalization;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;

namespace CycleTimeReport
{
/// <summary>
/// Culture, PDF presentation option keys and the colour palette of the engineering reports.
/// </summary>
internal static class ReportPalette
{
    internal static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

    /// <summary>The title-block / presentation keys that only the PDF and HTML renderers read.</summary>
    internal static readonly FSharpList<string> MetadataFieldNames = ListModule.OfArray(new[] {
        "paper_size", "drawing_no", "revision", "owner", "title", "drawn_by", "checked_by", "approved_by", "issue_date", "language" });

    internal static readonly PdfColor ColorNavy = new PdfColor(0.08, 0.18, 0.3);
    internal static readonly PdfColor ColorSlate = new PdfColor(0.35, 0.42, 0.48);
    internal static readonly PdfColor ColorSteel = new PdfColor(0.22, 0.33, 0.47);
    internal static readonly PdfColor ColorTeal = new PdfColor(0.02, 0.45, 0.52);
    internal static readonly PdfColor ColorBlue = new PdfColor(0.11, 0.39, 0.78);
    internal static readonly PdfColor ColorPurple = new PdfColor(0.49, 0.23, 0.93);
    internal static readonly PdfColor ColorOrange = new PdfColor(0.85, 0.47, 0.02);
    internal static readonly PdfColor ColorRed = new PdfColor(0.76, 0.18, 0.26);
    internal static readonly PdfColor ColorGreen = new PdfColor(0.06, 0.52, 0.36);
    internal static readonly PdfColor ColorMist = new PdfColor(0.8, 0.85, 0.9);
    internal static readonly PdfColor ColorCloud = new PdfColor(0.88, 0.92, 0.96);
    internal static readonly PdfColor ColorFrost = new PdfColor(0.95, 0.97, 0.99);
    internal static readonly PdfColor ColorIvory = new PdfColor(0.99, 0.98, 0.94);
}
}
