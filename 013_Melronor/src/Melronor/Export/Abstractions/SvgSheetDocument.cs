/*
 * Accumulates an SVG drawing of several same-size paper sheets stacked top to bottom on one
 * canvas, with every size in millimetres. Each Add method shifts its sheet-local y values down by
 * sheetOffsetY, writes one element into the shared body builder and increments elementCount.
 * OpenGroup and CloseGroup wrap elements in <g> tags that openGroups keeps track of. ToText closes
 * any groups still open, puts the XML declaration, a millimetre-sized svg root and a style block
 * in front of the body, and appends the closing tag. ToBytes encodes that text as UTF-8.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Text;
using Melronor.Export.Abstractions;
using AddressParsing;

namespace Melronor.Export.Abstractions
{
  /// <summary>
  /// Every call appends to one StringBuilder with no locking, so calls must come from a single
  /// thread in drawing order.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  [Serializable]
  public class SvgSheetDocument
  {
    /// <summary>
    /// widthMm and heightMm give one sheet's size, gap is the vertical space after each sheet, and
    /// totalHeightMm is written into the root as it stands; nothing here derives it from the other
    /// three.
    /// </summary>
    internal double widthMm;
    internal string paperCode;
    internal double heightMm;
    internal CultureInfo inv;
    internal UTF8Encoding utf8;
    /// <summary>
    /// Holds only the body elements; ToText builds the header separately and joins the two.
    /// </summary>
    internal StringBuilder builder;
    /// <summary>
    /// Bounds the sheet index in sheetOffsetY and is the value SheetCount reports.
    /// </summary>
    internal int safeSheets;
    internal double gap;
    internal double totalHeightMm;
    /// <summary>
    /// Only drawn elements raise this count; groups and skipped calls leave it unchanged.
    /// </summary>
    internal int elementCount;
    internal int openGroups;
    public int SheetCount
    {
      get
      {
        return safeSheets;
      }
    }

    public int ElementCount
    {
      get
      {
        return elementCount;
      }
    }

    /// <summary>
    /// Returns the same clamped offset that the Add methods apply, so callers can place content
    /// consistently.
    /// </summary>
    public double SheetTopY(int sheetIndex)
    {
      SvgSheetDocument @this = this;
      return sheetOffsetY(sheetIndex);
    }

    public void OpenGroup(string cssClass, FSharpList<Tuple<string, string>> attrs)
    {
      SvgSheetDocument @this = this;
      // A blank cssClass leaves out the class attribute.
      StringBuilder stringBuilder = builder.Append("  <g");
      if (!string.IsNullOrWhiteSpace(cssClass))
      {
        stringBuilder = builder.Append(" class=\"").Append(@this.EscapeXml(cssClass)).Append('"');
      }
      FSharpList<Tuple<string, string>> fSharpList = attrs;
      // Walks the F# list by its tail, and the empty list's TailOrNull is null, so an empty attrs
      // writes nothing. Item1 is the name and Item2 the value. Pairs with a blank name are
      // skipped, and only values are escaped, so names must already be valid XML names.
      FSharpList<Tuple<string, string>> tailOrNull = fSharpList.TailOrNull;
      while (tailOrNull != null)
      {
        Tuple<string, string> headOrDefault = fSharpList.HeadOrDefault;
        string item = headOrDefault.Item2;
        string item2 = headOrDefault.Item1;
        if (!string.IsNullOrWhiteSpace(item2))
        {
          stringBuilder = builder.Append(' ').Append(item2).Append("=\"")
              .Append(@this
                .EscapeXml(item))
              .Append('"');
        }
        fSharpList = tailOrNull;
        tailOrNull = fSharpList.TailOrNull;
      }
      stringBuilder = builder.Append(">\n");
      // Counted so that ToText can close any group the caller leaves open.
      openGroups++;
    }

    public void CloseGroup()
    {
      int num = openGroups;
      // Nothing is written when no group is open, so extra CloseGroup calls cannot unbalance the
      // tags.
      if (num <= 0)
      {
        return;
      }
      StringBuilder stringBuilder = builder.Append("  </g>\n");
      openGroups--;
    }

    public void AddLine(int sheetIndex, double x1, double y1, double x2, double y2, string strokeHex, double widthMmVal, FSharpOption<string> dashOpt)
    {
      SvgSheetDocument @this = this;
      // Only y values get the sheet offset, because sheets stack vertically. For example, sheet 1
      // with heightMm 297 and gap 10 moves y1 = 20 to 327.
      double num = sheetOffsetY(sheetIndex);
      StringBuilder stringBuilder = builder.Append("    <line x1=\"").Append(@this
        .FormatNumber(x1)).Append("\" y1=\"")
        .Append(@this
        .FormatNumber(num + y1)).Append("\" x2=\"")
        .Append(@this
        .FormatNumber(x2)).Append("\" y2=\"")
        .Append(@this
        .FormatNumber(num + y2)).Append("\" stroke=\"")
        .Append(@this
        .EscapeXml(strokeHex)).Append("\" stroke-width=\"")
        .Append(@this
        .FormatNumber(widthMmVal))
        .Append('"');
      // A null option means None; a present but blank pattern is dropped too, which leaves a solid
      // line.
      if (dashOpt != null)
      {
        FSharpOption<string> fSharpOption = dashOpt;
        string value = fSharpOption.Value;
        if (!string.IsNullOrWhiteSpace(value))
        {
          value = fSharpOption.Value;
          stringBuilder = builder.Append(" stroke-dasharray=\"")
              .Append(@this
              .EscapeXml(value))
              .Append('"');
        }
      }
      stringBuilder = builder.Append("/>\n");
      elementCount++;
    }

    public void AddRect(int sheetIndex, double x, double y, double w, double h, string strokeHex, double strokeWidthMm, FSharpOption<string> fillHexOpt)
    {
      SvgSheetDocument @this = this;
      double num = sheetOffsetY(sheetIndex);
      string text;
      // The fill falls back to none when the option is absent or blank.
      if (fillHexOpt != null && !string.IsNullOrWhiteSpace(fillHexOpt.Value))
      {
        text = @this.EscapeXml(fillHexOpt.Value);
      }
      else
      {
        text = "none";
      }
      string text2 = text;
      StringBuilder stringBuilder = builder.Append("    <rect x=\"").Append(@this
        .FormatNumber(x)).Append("\" y=\"")
        .Append(@this
        .FormatNumber(num + y)).Append("\" width=\"")
        .Append(@this
        .FormatNumber(w)).Append("\" height=\"")
        .Append(@this
        .FormatNumber(h)).Append("\" fill=\"")
        .Append(text2)
        .Append('"');
      // Stroke attributes are written only for a positive width, so a width of 0 or less leaves
      // the stroke unset.
      if (strokeWidthMm > 0.0)
      {
        stringBuilder = builder.Append(" stroke=\"").Append(@this
          .EscapeXml(strokeHex)).Append("\" stroke-width=\"")
          .Append(@this
          .FormatNumber(strokeWidthMm))
          .Append('"');
      }
      stringBuilder = builder.Append("/>\n");
      elementCount++;
    }

    public void AddPolyline(int sheetIndex, FSharpList<Tuple<double, double>> points, bool closed, string strokeHex, double strokeWidthMm, FSharpOption<string> fillHexOpt)
    {
      SvgSheetDocument @this = this;
      // Fewer than two points draw nothing and leave elementCount unchanged.
      if (points.Length < 2)
      {
        return;
      }
      double num = sheetOffsetY(sheetIndex);
      // Each point goes through SheetUtilities.PointFormatter with the sheet offset, and the
      // results are joined by single spaces.
      FSharpList<string> source = ListModule.Map<Tuple<double, double>, string>(new SheetUtilities.PointFormatter(this, num), points);
      string text = StringModule.Concat(" ", (System.Collections.Generic.IEnumerable<string>)source);
      // polygon joins the last point back to the first, while polyline stays open.
      string text2 = (!closed) ? "polyline" : "polygon";
      string text3;
      if (fillHexOpt != null && !string.IsNullOrWhiteSpace(fillHexOpt.Value))
      {
        text3 = @this.EscapeXml(fillHexOpt.Value);
      }
      else
      {
        text3 = "none";
      }
      string text4 = text3;
      StringBuilder stringBuilder = builder.Append("    <").Append(text2)
        .Append(" points=\"")
        .Append(text)
        .Append("\" fill=\"")
        .Append(text4)
        .Append('"');
      if (strokeWidthMm > 0.0)
      {
        stringBuilder = builder.Append(" stroke=\"").Append(@this
          .EscapeXml(strokeHex)).Append("\" stroke-width=\"")
          .Append(@this
          .FormatNumber(strokeWidthMm))
          .Append('"');
      }
      stringBuilder = builder.Append("/>\n");
      elementCount++;
    }

    public void AddCircle(int sheetIndex, double cx, double cy, double r, string strokeHex, double strokeWidthMm, FSharpOption<string> fillHexOpt)
    {
      SvgSheetDocument @this = this;
      double num = sheetOffsetY(sheetIndex);
      string text;
      if (fillHexOpt != null && !string.IsNullOrWhiteSpace(fillHexOpt.Value))
      {
        text = @this.EscapeXml(fillHexOpt.Value);
      }
      else
      {
        text = "none";
      }
      string text2 = text;
      StringBuilder stringBuilder = builder.Append("    <circle cx=\"").Append(@this
        .FormatNumber(cx)).Append("\" cy=\"")
        .Append(@this
        .FormatNumber(num + cy)).Append("\" r=\"")
        .Append(@this
        .FormatNumber(r)).Append("\" fill=\"")
        .Append(text2)
        .Append('"');
      if (strokeWidthMm > 0.0)
      {
        stringBuilder = builder.Append(" stroke=\"").Append(@this
          .EscapeXml(strokeHex)).Append("\" stroke-width=\"")
          .Append(@this
          .FormatNumber(strokeWidthMm))
          .Append('"');
      }
      stringBuilder = builder.Append("/>\n");
      elementCount++;
    }

    public void AddText(int sheetIndex, double x, double yBaseline, double fontSizeMm, string text, string fillHex, string anchor, string weight)
    {
      SvgSheetDocument @this = this;
      // Null or empty text writes nothing, but text made only of whitespace is still emitted.
      if (string.IsNullOrEmpty(text))
      {
        return;
      }
      double num = sheetOffsetY(sheetIndex);
      string text2;
      if (string.IsNullOrWhiteSpace(anchor))
      {
        text2 = "start";
      }
      else
      {
        text2 = anchor;
      }
      string text3 = text2;
      StringBuilder stringBuilder = builder.Append("    <text x=\"").Append(@this
        .FormatNumber(x)).Append("\" y=\"")
        .Append(@this
        .FormatNumber(num + yBaseline)).Append("\" font-size=\"")
        .Append(@this
        .FormatNumber(fontSizeMm)).Append("\" fill=\"")
        .Append(@this
        .EscapeXml(fillHex)).Append("\" text-anchor=\"")
        .Append(@this
        .EscapeXml(text3))
        .Append('"');
      // string.Equals is ordinal, so only the exact lowercase "normal" is left out and "Normal" is
      // still written.
      if (!string.IsNullOrWhiteSpace(weight) && !string.Equals(weight, "normal"))
      {
        stringBuilder = builder.Append(" font-weight=\"").Append(@this
          .EscapeXml(weight))
          .Append('"');
      }
      stringBuilder = builder.Append('>').Append(@this.EscapeXml(text)).Append("</text>\n");
      elementCount++;
    }

    public string ToText()
    {
      SvgSheetDocument @this = this;
      // Closing leftover groups changes builder and openGroups for good. A second ToText with
      // nothing new drawn returns the same text, but elements added afterwards land after these
      // closing tags.
      while (openGroups > 0)
      {
        StringBuilder stringBuilder2 = builder.Append("  </g>\n");
        openGroups--;
      }
      StringBuilder stringBuilder = new StringBuilder(640);
      StringBuilder stringBuilder3 = stringBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
      // width and height carry mm units while viewBox repeats the same numbers without units, so
      // one user unit equals one millimetre. For example, widthMm 210 and totalHeightMm 604 give
      // width="210mm" and viewBox="0 0 210 604".
      stringBuilder3 = stringBuilder.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" width=\"").Append(@this
        .FormatNumber(widthMm)).Append("mm\" height=\"")
        .Append(@this
        .FormatNumber(totalHeightMm))
        .Append("mm\" viewBox=\"0 0 ")
        .Append(@this
        .FormatNumber(widthMm))
        .Append(' ')
        .Append(@this
        .FormatNumber(totalHeightMm))
        .Append("\">\n");
      // Sets a font fallback list for text and an @page size of one sheet rather than the whole
      // canvas, and a print rule starts a new page before each element with class
      // iso5457-sheet-frame.
      stringBuilder3 = stringBuilder.Append("  <style>text { font-family: 'Malgun Gothic', 'Meiryo', 'Segoe UI', Arial, sans-serif; } @page { size: ").Append(@this
        .FormatNumber(widthMm))
        .Append("mm ")
        .Append(@this
        .FormatNumber(heightMm))
        .Append("mm; margin: 0; } @media print { .iso5457-sheet-frame { break-before: page; page-break-before: always; } }</style>\n");
      return ((object)stringBuilder).ToString() + ((object)builder).ToString() + "</svg>\n";
    }

    public byte[] ToBytes()
    {
      SvgSheetDocument @this = this;
      // GetBytes adds no byte-order mark, so the bytes start directly with the XML declaration.
      return utf8.GetBytes(@this.ToText());
    }

    internal string FormatNumber(double v)
    {
      // Uses Math.Round's default round-half-to-even to three decimals, and "0.###" drops trailing
      // zeros. For example, 12.34567 gives "12.346" and 5.0 gives "5".
      double num = Math.Round(v, 3);
      double num2;
      // A small negative value such as -0.0004 rounds to negative zero, which equals 0.0;
      // replacing it with positive zero keeps "-0" out of the output.
      if (num == 0.0)
      {
        num2 = 0.0;
      }
      else
      {
        num2 = num;
      }
      double num3 = num2;
      return num3.ToString("0.###", (IFormatProvider)inv);
    }

    internal string EscapeXml(string raw)
    {
      // Null and empty input both give "", so callers may pass absent values.
      if (string.IsNullOrEmpty(raw))
      {
        return "";
      }
      return SheetUtilities.EscapeXml(raw, null);
    }

    internal double sheetOffsetY(int sheetIdx)
    {
      // Clamps the index into 0..safeSheets-1 before scaling, so out-of-range indexes draw on the
      // first or last sheet. With safeSheets 3, heightMm 297 and gap 10, index 5 becomes 2 and
      // gives 614, and index -1 gives 0. With safeSheets 0, every index gives 0.
      int num = safeSheets - 1;
      int num2;
      if (num < sheetIdx)
      {
        num2 = num;
      }
      else
      {
        num2 = sheetIdx;
      }
      int num3 = num2;
      int num4;
      if (0 < num3)
      {
        num4 = num3;
      }
      else
      {
        num4 = 0;
      }
      return (double)num4 * (heightMm + gap);
    }
  }
}
