using System.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Svg;

namespace Patterns
{
    /// <summary>
    /// Field-by-field ordering, hashing and equality of the SVG metrics and theme records (the
    /// parts their own members hand on), and the characters the ladder escapes in text.
    /// </summary>
    internal static class SvgMetricsThemeComparers
    {
        internal static readonly char[] XmlEscapeChars = new char[] { '&', '<', '>' };

        internal static int CompareDouble(IComparer comp, double x, double y)
        {
            return x < y ? -1 : (x > y ? 1 : (x == y ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y)));
        }

        /// <summary>CellW and CellH are compared by the caller; prev is the CellH result.</summary>
        internal static int CompareMetricsHead2(SvgMetrics a, SvgMetrics b, int prev, Unit unitVar)
        {
            return CompareMetricsHead2With(LanguagePrimitives.GenericComparer, a, b, prev, null);
        }

        internal static int CompareMetricsHead2With(IComparer comp, SvgMetrics a, SvgMetrics b, int prev, Unit unitVar)
        {
            if (prev != 0) return prev;
            int c;
            if ((c = CompareDouble(comp, a.leftRailPosX, b.leftRailPosX)) != 0) return c;
            if ((c = CompareDouble(comp, a.gridStartPosX, b.gridStartPosX)) != 0) return c;
            if ((c = CompareDouble(comp, a.topMarginSize, b.topMarginSize)) != 0) return c;
            if ((c = CompareDouble(comp, a.contactWidth, b.contactWidth)) != 0) return c;
            if ((c = CompareDouble(comp, a.contactHeight, b.contactHeight)) != 0) return c;
            if ((c = CompareDouble(comp, a.coilWidth, b.coilWidth)) != 0) return c;
            if ((c = CompareDouble(comp, a.coilHeight, b.coilHeight)) != 0) return c;
            if ((c = CompareDouble(comp, a.wireThicknessSize, b.wireThicknessSize)) != 0) return c;
            if ((c = CompareDouble(comp, a.barThicknessSize, b.barThicknessSize)) != 0) return c;
            if ((c = CompareDouble(comp, a.railThicknessSize, b.railThicknessSize)) != 0) return c;
            return 0;
        }

        internal static int HashMetrics(IEqualityComparer comp, SvgMetrics m, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + (m.railThicknessSize.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.barThicknessSize.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.wireThicknessSize.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.coilHeight.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.coilWidth.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.contactHeight.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.contactWidth.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.topMarginSize.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.gridStartPosX.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.leftRailPosX.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.cellHeight.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (m.cellWidth.GetHashCode() + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>Every field, with double == (NaN never equal).</summary>
        internal static bool MetricsEqualsAll(SvgMetrics a, SvgMetrics b, Unit unitVar)
        {
            return a.cellWidth == b.cellWidth && a.cellHeight == b.cellHeight && a.leftRailPosX == b.leftRailPosX && a.gridStartPosX == b.gridStartPosX && a.topMarginSize == b.topMarginSize && a.contactWidth == b.contactWidth && a.contactHeight == b.contactHeight && a.coilWidth == b.coilWidth && a.coilHeight == b.coilHeight && a.wireThicknessSize == b.wireThicknessSize && a.barThicknessSize == b.barThicknessSize && a.railThicknessSize == b.railThicknessSize;
        }

        internal static bool MetricsEqualsHead4(SvgMetrics a, SvgMetrics b, Unit unitVar)
        {
            return MetricsEqualsAll(a, b, null);
        }

        internal static int CompareThemeHead5(SvgTheme a, SvgTheme b, Unit unitVar)
        {
            int c;
            if ((c = string.CompareOrdinal(a.backgroundColor, b.backgroundColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.wireColor, b.wireColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.railColor, b.railColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.contactColor, b.contactColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.contactNcColor, b.contactNcColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.coilColor, b.coilColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.labelTextColor, b.labelTextColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.varLabelColor, b.varLabelColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.fbBorderColor, b.fbBorderColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.fbFillColor, b.fbFillColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.fbTextColor, b.fbTextColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.commentBackColor, b.commentBackColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.commentForeColor, b.commentForeColor)) != 0) return c;
            if ((c = string.CompareOrdinal(a.commentLabelBackColor, b.commentLabelBackColor)) != 0) return c;
            return 0;
        }

        internal static int CompareThemeHead5Plain(SvgTheme a, SvgTheme b, Unit unitVar)
        {
            return CompareThemeHead5(a, b, null);
        }

        internal static int HashTheme(SvgTheme t, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + ((t.commentLabelBackColor == null ? 0 : t.commentLabelBackColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.commentForeColor == null ? 0 : t.commentForeColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.commentBackColor == null ? 0 : t.commentBackColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.fbTextColor == null ? 0 : t.fbTextColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.fbFillColor == null ? 0 : t.fbFillColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.fbBorderColor == null ? 0 : t.fbBorderColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.varLabelColor == null ? 0 : t.varLabelColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.labelTextColor == null ? 0 : t.labelTextColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.coilColor == null ? 0 : t.coilColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.contactNcColor == null ? 0 : t.contactNcColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.contactColor == null ? 0 : t.contactColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.railColor == null ? 0 : t.railColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.wireColor == null ? 0 : t.wireColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((t.backgroundColor == null ? 0 : t.backgroundColor.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>Every colour, ordinal.</summary>
        internal static bool ThemeEqualsAll(SvgTheme a, SvgTheme b, Unit unitVar)
        {
            return string.Equals(a.backgroundColor, b.backgroundColor) && string.Equals(a.wireColor, b.wireColor) && string.Equals(a.railColor, b.railColor) && string.Equals(a.contactColor, b.contactColor) && string.Equals(a.contactNcColor, b.contactNcColor) && string.Equals(a.coilColor, b.coilColor) && string.Equals(a.labelTextColor, b.labelTextColor) && string.Equals(a.varLabelColor, b.varLabelColor) && string.Equals(a.fbBorderColor, b.fbBorderColor) && string.Equals(a.fbFillColor, b.fbFillColor) && string.Equals(a.fbTextColor, b.fbTextColor) && string.Equals(a.commentBackColor, b.commentBackColor) && string.Equals(a.commentForeColor, b.commentForeColor) && string.Equals(a.commentLabelBackColor, b.commentLabelBackColor);
        }

        internal static bool ThemeEqualsTail4(SvgTheme a, SvgTheme b, Unit unitVar)
        {
            return ThemeEqualsAll(a, b, null);
        }
    }
}
