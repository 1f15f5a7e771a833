/*
 * Holds twelve layout sizes for drawing a cell grid. These are the cell size, rail and grid x
 * positions, top margin, contact and coil boxes, and three stroke thicknesses. The record is
 * immutable: ColX and RowYCenter turn column and row indices into drawing coordinates, Scale
 * builds a proportionally resized copy, and Default supplies baseline values. Ordering compares
 * the two cell sizes inline, and one equality overload also checks the left rail inline.
 * Everything else for ordering, equality and hashing is delegated to SvgMetricsThemeComparers.
 * ToString uses F# "%+A" formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Svg;

/// <summary>
/// Being sealed, no subclass can add layout values that the structural members would overlook.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SvgMetrics : IEquatable<SvgMetrics>, IStructuralEquatable, IComparable<SvgMetrics>, IComparable, IStructuralComparable
{
    /// <summary>
    /// No unit is fixed here. Scale multiplies all twelve fields by the same factor, so positions
    /// and thicknesses stay in proportion.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double cellWidth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double cellHeight;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double leftRailPosX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double gridStartPosX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double topMarginSize;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double contactWidth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double contactHeight;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double coilWidth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double coilHeight;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double wireThicknessSize;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double barThicknessSize;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double railThicknessSize;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public double CellW
    {
        [DebuggerNonUserCode]
        get
        {
            return cellWidth;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double CellH
    {
        [DebuggerNonUserCode]
        get
        {
            return cellHeight;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double LeftRailX
    {
        [DebuggerNonUserCode]
        get
        {
            return leftRailPosX;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double GridStartX
    {
        [DebuggerNonUserCode]
        get
        {
            return gridStartPosX;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double TopMargin
    {
        [DebuggerNonUserCode]
        get
        {
            return topMarginSize;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public double ContactW
    {
        [DebuggerNonUserCode]
        get
        {
            return contactWidth;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public double ContactH
    {
        [DebuggerNonUserCode]
        get
        {
            return contactHeight;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public double CoilW
    {
        [DebuggerNonUserCode]
        get
        {
            return coilWidth;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public double CoilH
    {
        [DebuggerNonUserCode]
        get
        {
            return coilHeight;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public double WireThickness
    {
        [DebuggerNonUserCode]
        get
        {
            return wireThicknessSize;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public double BarThickness
    {
        [DebuggerNonUserCode]
        get
        {
            return barThicknessSize;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public double RailThickness
    {
        [DebuggerNonUserCode]
        get
        {
            return railThicknessSize;
        }
    }

    /// <summary>
    /// Takes the values in property order with no validation. Negative, zero or NaN sizes are
    /// stored as given.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SvgMetrics))]
    public SvgMetrics(double cellW, double cellH, double leftRailX, double gridStartX, double topMargin, double contactW, double contactH, double coilW, double coilH, double wireThickness, double barThickness, double railThickness)
    {
        cellWidth = cellW;
        cellHeight = cellH;
        leftRailPosX = leftRailX;
        gridStartPosX = gridStartX;
        topMarginSize = topMargin;
        contactWidth = contactW;
        contactHeight = contactH;
        coilWidth = coilW;
        coilHeight = coilH;
        wireThicknessSize = wireThickness;
        barThicknessSize = barThickness;
        railThicknessSize = railThickness;
    }

    /// <summary>
    /// Prints every field with its name through F# "%+A" formatting.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SvgMetrics, string>>(new PrintfFormat<FSharpFunc<SvgMetrics, string>, Unit, string, string, SvgMetrics>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by CellW first and CellH second using numeric comparison, and a null argument sorts
    /// before any instance. A negative CellH result returns at once. Otherwise that result, whether
    /// zero or positive, and both records go to SvgMetricsThemeComparers.CompareMetricsHead2, whose
    /// value becomes the final answer.
    /// </summary>
    public int CompareTo(SvgMetrics obj)
    {
        if (this == null)
        {
            if (obj == null)
            {
                return 0;
            }

            return -1;
        }

        if (obj == null)
        {
            return 1;
        }

        int num = 0;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        double num2 = cellWidth;
        double y = obj.cellWidth;
        // Ordinary doubles are settled by the <, > or == test; for example, 62.0 against 70.0
        // gives -1. Only when a NaN is involved do all three tests fail, and then the generic
        // comparer decides.
        int num3 = ((!(num2 < y)) ? ((!(num2 > y)) ? ((num2 == y) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, num2, y)) : 1) : (-1));
        num = num3;
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        genericComparer = LanguagePrimitives.GenericComparer;
        num2 = cellHeight;
        y = obj.cellHeight;
        int num4 = ((!(num2 < y)) ? ((!(num2 > y)) ? ((num2 == y) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, num2, y)) : 1) : (-1));
        int num5 = num4;
        if (num5 < 0)
        {
            return num5;
        }

        return SvgMetricsThemeComparers.CompareMetricsHead2(this, obj, num5, null);
    }

    /// <summary>
    /// The cast throws InvalidCastException for a non-SvgMetrics argument. A null argument casts to
    /// null and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((SvgMetrics)obj);
    }

    /// <summary>
    /// Mirrors the typed CompareTo, but it hands comp to the NaN fallback and to
    /// CompareMetricsHead2With instead of fixing the generic comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        SvgMetrics svgMetrics = (SvgMetrics)obj;
        if (this == null)
        {
            if (svgMetrics == null)
            {
                return 0;
            }

            return -1;
        }

        if (svgMetrics == null)
        {
            return 1;
        }

        int num = 0;
        double num2 = cellWidth;
        double y = svgMetrics.cellWidth;
        int num3 = ((!(num2 < y)) ? ((!(num2 > y)) ? ((num2 == y) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num2, y)) : 1) : (-1));
        num = num3;
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        num2 = cellHeight;
        y = svgMetrics.cellHeight;
        int num4 = ((!(num2 < y)) ? ((!(num2 > y)) ? ((num2 == y) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num2, y)) : 1) : (-1));
        int num5 = num4;
        if (num5 < 0)
        {
            return num5;
        }

        return SvgMetricsThemeComparers.CompareMetricsHead2With(comp, this, svgMetrics, num5, null);
    }

    /// <summary>
    /// After the null guard, the whole hash is delegated to SvgMetricsThemeComparers.HashMetrics
    /// with the supplied comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }

        return SvgMetricsThemeComparers.HashMetrics(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Tests CellW, CellH and LeftRailX with == and returns false at the first difference. The
    /// remaining fields are left to MetricsEqualsAll, and comp is not passed on.
    /// </summary>
    public bool Equals(SvgMetrics obj, IEqualityComparer comp)
    {
        if (this == null)
        {
            return obj == null;
        }

        if (obj == null)
        {
            return false;
        }

        if (cellWidth == obj.cellWidth)
        {
            if (cellHeight == obj.cellHeight)
            {
                if (leftRailPosX == obj.leftRailPosX)
                {
                    return SvgMetricsThemeComparers.MetricsEqualsAll(this, obj, null);
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Any argument that is not an SvgMetrics, including null, gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        SvgMetrics svgMetrics = this;
        if (obj is SvgMetrics obj2)
        {
            return svgMetrics.Equals(obj2, comp);
        }

        return false;
    }

    /// <summary>
    /// Gives the left edge of a column: the grid start plus whole cell widths. With Default,
    /// ColX(2) = 58 + 2 × 62 = 182. Negative or out-of-range columns are not rejected.
    /// </summary>
    public double ColX(int col)
    {
        return gridStartPosX + col * cellWidth;
    }

    /// <summary>
    /// Gives the vertical centre of a row: the top margin plus row cells and a half. With Default,
    /// RowYCenter(1) = 12 + 1.5 × 70 = 117.
    /// </summary>
    public double RowYCenter(int row)
    {
        return topMarginSize + (row + 0.5) * cellHeight;
    }

    /// <summary>
    /// Multiplies every field, positions and thicknesses alike, by factor and leaves the original
    /// unchanged. Default.Scale(2) has CellW 124 and RailThickness 8. A factor of 0 collapses
    /// everything to 0, and a negative factor flips every sign.
    /// </summary>
    public SvgMetrics Scale(double factor)
    {
        return new SvgMetrics(cellWidth * factor, cellHeight * factor, leftRailPosX * factor, gridStartPosX * factor, topMarginSize * factor, contactWidth * factor, contactHeight * factor, coilWidth * factor, coilHeight * factor, wireThicknessSize * factor, barThicknessSize * factor, railThicknessSize * factor);
    }

    /// <summary>
    /// Builds a new instance on each read, in constructor order: cell 62 by 70, left rail at 46,
    /// grid from 58, top margin 12, contact 22 by 20, coil 24 by 20, wire 1.5, bar 2 and rail 4.
    /// </summary>
    public static SvgMetrics Default
    {
        get
        {
            return new SvgMetrics(62.0, 70.0, 46.0, 58.0, 12.0, 22.0, 20.0, 24.0, 20.0, 1.5, 2.0, 4.0);
        }
    }

    /// <summary>
    /// After the null checks, the whole comparison is delegated to
    /// SvgMetricsThemeComparers.MetricsEqualsHead4.
    /// </summary>
    public bool Equals(SvgMetrics obj)
    {
        if (this == null)
        {
            return obj == null;
        }

        if (obj == null)
        {
            return false;
        }

        return SvgMetricsThemeComparers.MetricsEqualsHead4(this, obj, null);
    }

    /// <summary>
    /// A null or foreign-typed argument returns false; otherwise it defers to the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        if (obj is SvgMetrics obj2)
        {
            return Equals(obj2);
        }

        return false;
    }
}
