using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Svg;

public partial class SvgElementRenderer
{
    /// Draws a variable name centred on cx, wrapped to maxWidth (WrapSymbol); the last line sits
    /// on bottomY and earlier lines stack above it.
    internal void AddVariableLabel(string text, double cx, double bottomY, double size, string fill, double maxWidth)
    {
        string[] lines = WrapSymbol(text, size, maxWidth);
        double lineH = size * 1.15;
        for (int i = 0; i < lines.Length; i++)
        {
            double y = bottomY - (lines.Length - 1 - i) * lineH;
            Text(lines[i], cx, y, size, fill, null, FSharpOption<string>.Some("middle"));
        }
    }
}
