/*
 * Imposes a total ordering on DXF export entities: first by union case, then field by field within
 * each case, stopping at the first difference. CompareEntitiesWithComparer switches on the
 * entity's Tag and orders most cases by layer name first. It then either compares the remaining
 * fields inline or hands off to a per-type helper. The helpers named "Seeded" take the sign of an
 * earlier key comparison and stop at once when it is positive. CompareDoubles and CompareInts
 * supply the scalar steps, so every chain ends with the same key order whichever entry point runs
 * it.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

internal static partial class DxfInternal
{
    /// <summary>
    /// Orders two doubles with plain operators, which settle every ordinary value. The final call
    /// is reached only when none of &lt;, &gt; or == holds, which for doubles means at least one
    /// operand is NaN. The result for NaN is then left to the comparer passed in.
    /// </summary>
    private static int CompareDoubles(IComparer comp, double x, double y)
    {
        if (x < y)
        {
            return -1;
        }
        if (x > y)
        {
            return 1;
        }
        if (x == y)
        {
            return 0;
        }
        // Reached for NaN inputs only, for example x = NaN, y = 1.0, where all three tests above
        // are false.
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
    }

    /// <summary>
    /// Returns exactly -1, 0 or 1 without subtracting y from x. A subtraction could overflow, for
    /// example int.MinValue - 1.
    /// </summary>
    private static int CompareInts(int x, int y)
    {
        // For x = 5, y = 3 this gives 1 - 0 = 1; for x = 3, y = 5 it gives 0 - 1 = -1; for equal
        // values it gives 0.
        return (x > y ? 1 : 0) - (x < y ? 1 : 0);
    }

    /// <summary>
    /// Orders two (x, y) tuples lexicographically: Item1 decides, and Item2 is looked at only when
    /// the Item1 values tie. Both tuples must be non-null, because their items are read directly.
    /// </summary>
    private static int ComparePoints(IComparer comp, Tuple<double, double> p, Tuple<double, double> q)
    {
        int first = CompareDoubles(comp, p.Item1, q.Item1);
        if (first != 0)
        {
            return first;
        }
        return CompareDoubles(comp, p.Item2, q.Item2);
    }

    internal static int CompareEntities(Entity @this, Entity obj, Unit unitVar)
    {
        IComparer comparer = LanguagePrimitives.GenericComparer;
        int c;
        // Tag selects the union case. Tags 1 to 9 are listed, and every other tag falls to the
        // default branch, which treats the entity as an ELine.
        switch (@this.Tag)
        {
            case 1:
            {
                Entity.EPolyline a = (Entity.EPolyline)@this;
                Entity.EPolyline b = (Entity.EPolyline)obj;
                // String.CompareOrdinal compares UTF-16 code units and may return any negative or
                // positive int, not only -1 or 1. A null layer sorts before any non-null one.
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                FSharpList<Tuple<double, double>> points = a._points;
                // The point lists are compared with F# structural list ordering. This is
                // lexicographic by element, and when one list is a prefix of the other, the
                // shorter list sorts first.
                c = points.CompareTo((object)b._points, comparer);
                if (c != 0)
                {
                    return c;
                }
                // Open sorts before closed: false/true gives 0 - 1 = -1, true/false gives 1, and
                // equal flags give 0.
                return (a._closed ? 1 : 0) - (b._closed ? 1 : 0);
            }
            case 2:
            {
                Entity.ECircle a = (Entity.ECircle)@this;
                Entity.ECircle b = (Entity.ECircle)obj;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                return CompareCircles(a, b, null);
            }
            case 3:
            {
                Entity.ArcEntity a = (Entity.ArcEntity)@this;
                Entity.ArcEntity b = (Entity.ArcEntity)obj;
                c = string.CompareOrdinal(a._layer, b._layer);
                // Only a negative layer result returns here. A positive or zero result is passed
                // on as the seed, so the callee must honour a positive c.
                if (c < 0)
                {
                    return c;
                }
                return ThenCompareArcs(a, b, c, null);
            }
            case 4:
            {
                Entity.EText a = (Entity.EText)@this;
                Entity.EText b = (Entity.EText)obj;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                // The text position's x is compared before handing on, so the seed carries either
                // a positive x difference or a tie.
                c = CompareDoubles(comparer, a._x, b._x);
                if (c < 0)
                {
                    return c;
                }
                return ThenCompareTexts(a, b, c, null);
            }
            case 5:
            {
                Entity.EMText a = (Entity.EMText)@this;
                Entity.EMText b = (Entity.EMText)obj;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c < 0)
                {
                    return c;
                }
                return ThenCompareMTexts(a, b, c, null);
            }
            case 6:
            {
                Entity.ESolid a = (Entity.ESolid)@this;
                Entity.ESolid b = (Entity.ESolid)obj;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c < 0)
                {
                    return c;
                }
                return ThenCompareSolids(a, b, c, null);
            }
            case 7:
            {
                Entity.AttDefEntity a = (Entity.AttDefEntity)@this;
                Entity.AttDefEntity b = (Entity.AttDefEntity)obj;
                // Attribute definitions carry no layer comparison here; the tag is their first
                // key, then the prompt.
                c = string.CompareOrdinal(a._tag, b._tag);
                if (c != 0)
                {
                    return c;
                }
                c = string.CompareOrdinal(a._prompt, b._prompt);
                if (c != 0)
                {
                    return c;
                }
                return CompareAttDefs(a, b, null);
            }
            case 8:
            {
                // Dimension and insert entities defer entirely to the CompareTo of their payload
                // records, passing the same comparer along.
                DimensionData a = ((Entity.EDimension)@this).item;
                DimensionData b = ((Entity.EDimension)obj).item;
                return a.CompareTo((object)b, comparer);
            }
            case 9:
            {
                InsertData a = ((Entity.EInsert)@this).item;
                InsertData b = ((Entity.EInsert)obj).item;
                return a.CompareTo((object)b, comparer);
            }
            // The line branch uses no seeded helper. The layer and x1 are checked here, and y1, x2
            // and y2 are left to CompareLines.
            default:
            {
                Entity.ELine a = (Entity.ELine)@this;
                Entity.ELine b = (Entity.ELine)obj;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                c = CompareDoubles(comparer, a._x1, b._x1);
                if (c != 0)
                {
                    return c;
                }
                return CompareLines(a, b, null);
            }
        }
    }

    /// <summary>
    /// Continues a line ordering after the layer and x1 have tied: it compares y1, then x2, then
    /// y2.
    /// </summary>
    internal static int CompareLines(IComparer comp, Entity.ELine thisCastu, Entity.ELine thatCastu, Unit unitVar)
    {
        int c = CompareDoubles(comp, thisCastu._y1, thatCastu._y1);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._x2, thatCastu._x2);
        if (c != 0)
        {
            return c;
        }
        return CompareDoubles(comp, thisCastu._y2, thatCastu._y2);
    }

    /// <summary>
    /// Orders circles by centre x, then centre y, then radius. It is called only after the layers
    /// have tied.
    /// </summary>
    internal static int CompareCircles(IComparer comp, Entity.ECircle thisCastu, Entity.ECircle thatCastu, Unit unitVar)
    {
        int c = CompareDoubles(comp, thisCastu._cx, thatCastu._cx);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._cy, thatCastu._cy);
        if (c != 0)
        {
            return c;
        }
        return CompareDoubles(comp, thisCastu._radius, thatCastu._radius);
    }

    /// <summary>
    /// Final arc keys: radius, then start angle, then end angle. It is reached from
    /// CompareArcsSeeded only once the centres tie.
    /// </summary>
    internal static int CompareArcs(IComparer comp, Entity.ArcEntity thisCastu, Entity.ArcEntity thatCastu, Unit unitVar)
    {
        int c = CompareDoubles(comp, thisCastu._radius, thatCastu._radius);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._startDeg, thatCastu._startDeg);
        if (c != 0)
        {
            return c;
        }
        return CompareDoubles(comp, thisCastu._endDeg, thatCastu._endDeg);
    }

    /// <summary>
    /// n is the sign of the layer comparison. Callers return early on a negative n, so n is either
    /// positive or zero here. A positive n returns unchanged, and a zero n continues to centre x,
    /// centre y, and then the CompareArcs keys.
    /// </summary>
    internal static int CompareArcsSeeded(IComparer comp, Entity.ArcEntity thisCastu, Entity.ArcEntity thatCastu, int n, Unit unitVar)
    {
        // The test is n > 0 rather than n == 1, because CompareOrdinal can yield any positive
        // value.
        if (n > 0)
        {
            return n;
        }
        int c = CompareDoubles(comp, thisCastu._cx, thatCastu._cx);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._cy, thatCastu._cy);
        if (c != 0)
        {
            return c;
        }
        return CompareArcs(comp, thisCastu, thatCastu, null);
    }

    /// <summary>
    /// Last text keys, in order: rotation, text content by ordinal comparison, horizontal
    /// justification, then vertical justification.
    /// </summary>
    internal static int CompareTexts(IComparer comp, Entity.EText thisCastu, Entity.EText thatCastu, Unit unitVar)
    {
        int c = CompareDoubles(comp, thisCastu._rotationDeg, thatCastu._rotationDeg);
        if (c != 0)
        {
            return c;
        }
        c = string.CompareOrdinal(thisCastu._text, thatCastu._text);
        if (c != 0)
        {
            return c;
        }
        c = CompareInts(thisCastu._hJust, thatCastu._hJust);
        if (c != 0)
        {
            return c;
        }
        return CompareInts(thisCastu._vJust, thatCastu._vJust);
    }

    /// <summary>
    /// The seed is the sign of the x comparison, made after the layers have already tied. Zero
    /// means both earlier keys tied, so y and height decide next, then CompareTexts.
    /// </summary>
    internal static int CompareTextsSeeded(IComparer comp, Entity.EText thisCastu, Entity.EText thatCastu, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int c = CompareDoubles(comp, thisCastu._y, thatCastu._y);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._height, thatCastu._height);
        if (c != 0)
        {
            return c;
        }
        return CompareTexts(comp, thisCastu, thatCastu, null);
    }

    /// <summary>
    /// Orders multiline text by box width, then height, then the text string by ordinal comparison.
    /// </summary>
    internal static int CompareMTexts(IComparer comp, Entity.EMText thisCastu, Entity.EMText thatCastu, Unit unitVar)
    {
        int c = CompareDoubles(comp, thisCastu._width, thatCastu._width);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._height, thatCastu._height);
        if (c != 0)
        {
            return c;
        }
        return string.CompareOrdinal(thisCastu._text, thatCastu._text);
    }

    /// <summary>
    /// The seed comes from the layer comparison. On a tie, x and y are compared before the size and
    /// text keys in CompareMTexts.
    /// </summary>
    internal static int CompareMTextsSeeded(IComparer comp, Entity.EMText thisCastu, Entity.EMText thatCastu, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int c = CompareDoubles(comp, thisCastu._x, thatCastu._x);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._y, thatCastu._y);
        if (c != 0)
        {
            return c;
        }
        return CompareMTexts(comp, thisCastu, thatCastu, null);
    }

    /// <summary>
    /// Compares the second and third corners, each by x and then y. The first corner has already
    /// tied in CompareSolidsSeeded.
    /// </summary>
    internal static int CompareSolids(IComparer comp, Entity.ESolid thisCastu, Entity.ESolid thatCastu, Unit unitVar)
    {
        int c = ComparePoints(comp, thisCastu._p2, thatCastu._p2);
        if (c != 0)
        {
            return c;
        }
        return ComparePoints(comp, thisCastu._p3, thatCastu._p3);
    }

    /// <summary>
    /// When the layer seed is zero, the first corner decides; ties go on to the second and third
    /// corners in CompareSolids.
    /// </summary>
    internal static int CompareSolidsSeeded(IComparer comp, Entity.ESolid thisCastu, Entity.ESolid thatCastu, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int c = ComparePoints(comp, thisCastu._p1, thatCastu._p1);
        if (c != 0)
        {
            return c;
        }
        return CompareSolids(comp, thisCastu, thatCastu, null);
    }

    /// <summary>
    /// Final attribute-definition keys: y, height, horizontal justification, then vertical
    /// justification.
    /// </summary>
    internal static int CompareAttDefs(IComparer comp, Entity.AttDefEntity thisCastu, Entity.AttDefEntity thatCastu, Unit unitVar)
    {
        int c = CompareDoubles(comp, thisCastu._y, thatCastu._y);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._height, thatCastu._height);
        if (c != 0)
        {
            return c;
        }
        c = CompareInts(thisCastu._hJust, thatCastu._hJust);
        if (c != 0)
        {
            return c;
        }
        return CompareInts(thisCastu._vJust, thatCastu._vJust);
    }

    /// <summary>
    /// The seed is the tag comparison. On a tie the order is prompt, default value and x, with
    /// CompareAttDefs covering the rest.
    /// </summary>
    internal static int CompareAttDefsSeeded(IComparer comp, Entity.AttDefEntity thisCastu, Entity.AttDefEntity thatCastu, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int c = string.CompareOrdinal(thisCastu._prompt, thatCastu._prompt);
        if (c != 0)
        {
            return c;
        }
        c = string.CompareOrdinal(thisCastu._value, thatCastu._value);
        if (c != 0)
        {
            return c;
        }
        c = CompareDoubles(comp, thisCastu._x, thatCastu._x);
        if (c != 0)
        {
            return c;
        }
        return CompareAttDefs(comp, thisCastu, thatCastu, null);
    }

    internal static int CompareEntitiesWithComparer(IComparer comp, Entity @this, Entity objTemp, Unit unitVar)
    {
        int c;
        switch (@this.Tag)
        {
            case 1:
            {
                Entity.EPolyline a = (Entity.EPolyline)@this;
                Entity.EPolyline b = (Entity.EPolyline)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                FSharpList<Tuple<double, double>> points = a._points;
                // The caller's comparer is passed in here, so it decides how the tuple elements
                // inside each point list are ordered.
                c = points.CompareTo((object)b._points, comp);
                if (c != 0)
                {
                    return c;
                }
                // Ties on the layer and the points fall through to the closed flag, which is the
                // last polyline key.
                return (a._closed ? 1 : 0) - (b._closed ? 1 : 0);
            }
            case 2:
            {
                Entity.ECircle a = (Entity.ECircle)@this;
                Entity.ECircle b = (Entity.ECircle)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                return CompareCircles(comp, a, b, null);
            }
            case 3:
            {
                Entity.ArcEntity a = (Entity.ArcEntity)@this;
                Entity.ArcEntity b = (Entity.ArcEntity)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                // A negative result returns at once, and a positive one comes back unchanged from
                // CompareArcsSeeded. In effect, any layer difference decides the order.
                if (c < 0)
                {
                    return c;
                }
                // Passing c instead of returning it on a positive value keeps a single exit path
                // into the arc-key chain.
                return CompareArcsSeeded(comp, a, b, c, null);
            }
            case 4:
            {
                Entity.EText a = (Entity.EText)@this;
                Entity.EText b = (Entity.EText)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                c = CompareDoubles(comp, a._x, b._x);
                // A tied layer followed by a greater x is returned through CompareTextsSeeded as
                // the positive seed. For example, x values 4.0 and 2.0 give 1.
                if (c < 0)
                {
                    return c;
                }
                return CompareTextsSeeded(comp, a, b, c, null);
            }
            case 5:
            {
                Entity.EMText a = (Entity.EMText)@this;
                Entity.EMText b = (Entity.EMText)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c < 0)
                {
                    return c;
                }
                return CompareMTextsSeeded(comp, a, b, c, null);
            }
            case 6:
            {
                Entity.ESolid a = (Entity.ESolid)@this;
                Entity.ESolid b = (Entity.ESolid)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c < 0)
                {
                    return c;
                }
                return CompareSolidsSeeded(comp, a, b, c, null);
            }
            case 7:
            {
                Entity.AttDefEntity a = (Entity.AttDefEntity)@this;
                Entity.AttDefEntity b = (Entity.AttDefEntity)objTemp;
                c = string.CompareOrdinal(a._tag, b._tag);
                // Only the tag is tested before the seeded helper, which compares the prompt next
                // on a tie.
                if (c < 0)
                {
                    return c;
                }
                return CompareAttDefsSeeded(comp, a, b, c, null);
            }
            case 8:
            {
                DimensionData a = ((Entity.EDimension)@this).item;
                DimensionData b = ((Entity.EDimension)objTemp).item;
                // The result depends only on the payload's own CompareTo, so its field order
                // decides how dimensions sort.
                return a.CompareTo((object)b, comp);
            }
            case 9:
            {
                InsertData a = ((Entity.EInsert)@this).item;
                InsertData b = ((Entity.EInsert)objTemp).item;
                return a.CompareTo((object)b, comp);
            }
            default:
            {
                Entity.ELine a = (Entity.ELine)@this;
                Entity.ELine b = (Entity.ELine)objTemp;
                c = string.CompareOrdinal(a._layer, b._layer);
                if (c != 0)
                {
                    return c;
                }
                c = CompareDoubles(comp, a._x1, b._x1);
                if (c != 0)
                {
                    return c;
                }
                // Reached after the layer and x1 tie. For lines (0,0)-(1,1) and (0,2)-(1,1) on one
                // layer, y1 gives 0 < 2, so the result is -1.
                return CompareLines(comp, a, b, null);
            }
        }
    }
}
