/*
 * Turns page sizes, numbers, colours and text into strings for the PDF writer. Numbers and colour
 * components are kept finite, and colour components are limited to 0..1. Text is made safe to
 * draw.
 */
namespace Melronor.Export.Abstractions;

using System;
using System.Globalization;

internal static class Iso7200PdfInternals {
    /// <summary>
    /// Returns width then height. The landscape checks run in order, and any other paper falls back
    /// to the portrait 595.28 by 841.89 pair.
    /// </summary>
    internal static Tuple<double, double> paperDimensions(PdfPaper paper) {
        if (paper.IsA4Landscape) {
            return new Tuple<double, double>(841.89, 595.28);
        }

        if (paper.IsA3Landscape) {
            return new Tuple<double, double>(1190.55, 841.89);
        }

        if (paper.IsA1Landscape) {
            return new Tuple<double, double>(2383.94, 1683.78);
        }

        return new Tuple<double, double>(595.28, 841.89);
    }

    internal static string number(double value) {
        // NaN and infinities print as 0. The format keeps at most three decimals with a dot, so
        // 1.23456 becomes "1.235" and 2.0 becomes "2".
        double value2 = double.IsFinite(value) ? value : 0.0;
        return value2.ToString("0.###", CultureInfo.InvariantCulture);
    }

    internal static string ClampToUnitNumber(double v) {
        double clamped;
        if (double.IsNaN(v)) {
            clamped = 0.0;
        } else {
            // For example, 1.7 gives "1" and -0.2 gives "0".
            clamped = Math.Max(0.0, Math.Min(1.0, v));
        }

        return number(clamped);
    }

    internal static string color(PdfColor c) {
        return ClampToUnitNumber(c.red) + " " + ClampToUnitNumber(c.green) + " " + ClampToUnitNumber(c.blue);
    }

    /// <summary>
    /// Text as it may enter a content stream: null becomes empty, and control characters (tabs and
    /// line breaks included) become spaces, so one call draws one line.
    /// </summary>
    internal static string cleanText(string value) {
        if (string.IsNullOrEmpty(value)) {
            return "";
        }

        char[] chars = value.ToCharArray();
        for (int i = 0; i < chars.Length; i++) {
            if (char.IsControl(chars[i])) {
                chars[i] = ' ';
            }
        }

        return new string(chars);
    }

    internal static string orDash(string value) {
        // Null, empty or whitespace-only values become a dash. Any other value loses its
        // surrounding whitespace.
        if (string.IsNullOrWhiteSpace(value)) {
            return "-";
        }

        return value.Trim();
    }
}
