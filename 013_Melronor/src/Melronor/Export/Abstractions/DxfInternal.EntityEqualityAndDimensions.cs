/*
 * Gives structural hashing and equality for the entity cases of DxfInternal.Entity, and an
 * ordering for DimensionData. The entity methods switch on Tag, cast both values to the matching
 * case, and compare or hash that case's fields; the dimension and insert cases hand off to their
 * payload's own Equals or GetHashCode. The dimension comparers form a chain: each compares one or
 * two fields, returns the first nonzero result, and otherwise calls the next link. The plain chain
 * always uses LanguagePrimitives.GenericComparer; the WithComparer chain threads a caller-supplied
 * IComparer through every link.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
  internal static partial class DxfInternal
  {
    /// <summary>
    /// Builds a hash by seeding num with the case's tag value and folding in each field with the
    /// same step: the constant, plus the field hash, plus num shifted left 6 and right 2. Seeding
    /// with the tag keeps cases with equal field values apart. Doubles, point lists and nested data
    /// are hashed through comp; strings use String.GetHashCode, with null giving 0. The arithmetic
    /// relies on int overflow wrapping, which is the default unchecked behaviour.
    /// </summary>
    internal static int GetEntityHash(IEqualityComparer comp, DxfInternal.Entity @this, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num = 0;
      string text;
      // Tag 0 has no case here. It falls through to the ELine code after the switch.
      switch (@this.Tag)
      {
        case 1:
        {
          DxfInternal.Entity.EPolyline ePolyline = (DxfInternal.Entity.EPolyline)@this;
          num = 1;
          // Worked step for a closed polyline: num starts at 1, so (1 << 6) + (1 >> 2) = 64, plus
          // 1 for closed gives 65 before the constant is added.
          num = -1640531527 + ((ePolyline._closed ? 1 : 0) + ((num << 6) + (num >> 2)));
          // The point list is hashed with comp, so its double coordinates follow the same comparer
          // as the scalar fields.
          num = -1640531527 + (ePolyline._points.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          text = ePolyline._layer;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 2:
        {
          DxfInternal.Entity.ECircle eCircle = (DxfInternal.Entity.ECircle)@this;
          num = 2;
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eCircle._radius) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eCircle._cy) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eCircle._cx) + ((num << 6) + (num >> 2)));
          text = eCircle._layer;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 3:
        {
          DxfInternal.Entity.ArcEntity eArc = (DxfInternal.Entity.ArcEntity)@this;
          num = 3;
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eArc._endDeg) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eArc._startDeg) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eArc._radius) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eArc._cy) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eArc._cx) + ((num << 6) + (num >> 2)));
          text = eArc._layer;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 4:
        {
          DxfInternal.Entity.EText eText = (DxfInternal.Entity.EText)@this;
          num = 4;
          // The justification fields are added as raw ints, without going through comp.
          num = -1640531527 + (eText._vJust + ((num << 6) + (num >> 2)));
          num = -1640531527 + (eText._hJust + ((num << 6) + (num >> 2)));
          text = eText._text;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eText._rotationDeg) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eText._height) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eText._y) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eText._x) + ((num << 6) + (num >> 2)));
          text = eText._layer;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 5:
        {
          DxfInternal.Entity.EMText eMText = (DxfInternal.Entity.EMText)@this;
          num = 5;
          text = eMText._text;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eMText._height) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eMText._width) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eMText._y) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eMText._x) + ((num << 6) + (num >> 2)));
          text = eMText._layer;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 6:
        {
          DxfInternal.Entity.ESolid eSolid = (DxfInternal.Entity.ESolid)@this;
          num = 6;
          // Each corner is reduced to one value, first hash times 33 (shift 5 plus itself) XOR
          // second hash, before it is mixed in. The corners go in the order p3, p2, p1.
          Tuple<double, double> point = eSolid._p3;
          int firstHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, point.Item1);
          num = -1640531527 + ((((firstHash << 5) + firstHash) ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, point.Item2)) + ((num << 6) + (num >> 2)));
          point = eSolid._p2;
          firstHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, point.Item1);
          num = -1640531527 + ((((firstHash << 5) + firstHash) ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, point.Item2)) + ((num << 6) + (num >> 2)));
          point = eSolid._p1;
          firstHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, point.Item1);
          num = -1640531527 + ((((firstHash << 5) + firstHash) ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, point.Item2)) + ((num << 6) + (num >> 2)));
          text = eSolid._layer;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 7:
        {
          DxfInternal.Entity.AttDefEntity eAttDef = (DxfInternal.Entity.AttDefEntity)@this;
          num = 7;
          num = -1640531527 + (eAttDef._vJust + ((num << 6) + (num >> 2)));
          num = -1640531527 + (eAttDef._hJust + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eAttDef._height) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eAttDef._y) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eAttDef._x) + ((num << 6) + (num >> 2)));
          text = eAttDef._value;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          text = eAttDef._prompt;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          text = eAttDef._tag;
          num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 8:
        {
          DxfInternal.Entity.EDimension eDimension = (DxfInternal.Entity.EDimension)@this;
          num = 8;
          // The dimension and insert cases add only their payload's own comp-based hash to the
          // seed.
          num = -1640531527 + (eDimension.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          return num;
        }
        case 9:
        {
          DxfInternal.Entity.EInsert eInsert = (DxfInternal.Entity.EInsert)@this;
          num = 9;
          num = -1640531527 + (eInsert.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          return num;
        }
      }
      // The ELine fallback seeds with 0, its tag, and folds in y2, x2, y1, x1, then the layer.
      DxfInternal.Entity.ELine eLine = (DxfInternal.Entity.ELine)@this;
      num = 0;
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eLine._y2) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eLine._x2) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eLine._y1) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, eLine._x1) + ((num << 6) + (num >> 2)));
      text = eLine._layer;
      num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Compares the three corners in order p1, p2, p3, each by Item1 and then Item2 with ==. It
    /// returns false at the first corner that differs. The layer is not checked here;
    /// AreEntitiesEqual compares it before calling.
    /// </summary>
    internal static bool AreSolidsEqual(DxfInternal.Entity.ESolid solid, DxfInternal.Entity.ESolid other, Microsoft.FSharp.Core.Unit unitVar)
    {
      Tuple<double, double> item = solid._p1;
      Tuple<double, double> item2 = other._p1;
      if (!(item.Item1 == item2.Item1 && item.Item2 == item2.Item2))
      {
        return false;
      }
      item = solid._p2;
      item2 = other._p2;
      if (!(item.Item1 == item2.Item1 && item.Item2 == item2.Item2))
      {
        return false;
      }
      item = solid._p3;
      item2 = other._p3;
      return item.Item1 == item2.Item1 && item.Item2 == item2.Item2;
    }

    internal static bool AreEntitiesEqual(DxfInternal.Entity @this, DxfInternal.Entity obj, IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
      switch (@this.Tag)
      {
        case 1:
        {
          DxfInternal.Entity.EPolyline ePolyline = (DxfInternal.Entity.EPolyline)@this;
          DxfInternal.Entity.EPolyline ePolyline2 = (DxfInternal.Entity.EPolyline)obj;
          // The layer is checked first, so the more costly list comparison runs only when the
          // layers match.
          if (string.Equals(ePolyline._layer, ePolyline2._layer))
          {
            Microsoft.FSharp.Collections.FSharpList<Tuple<double, double>> fsharpList = ePolyline._points;
            Microsoft.FSharp.Collections.FSharpList<Tuple<double, double>> fsharpList2 = ePolyline2._points;
            // The point lists are compared element by element through comp. Only when they match
            // does the closed flag decide the result.
            if (fsharpList.Equals(fsharpList2, comp))
            {
              return ePolyline._closed == ePolyline2._closed;
            }
          }
          return false;
        }
        case 2:
        {
          DxfInternal.Entity.ECircle eCircle = (DxfInternal.Entity.ECircle)@this;
          DxfInternal.Entity.ECircle eCircle2 = (DxfInternal.Entity.ECircle)obj;
          return string.Equals(eCircle._layer, eCircle2._layer)
            && eCircle._cx == eCircle2._cx
            && eCircle._cy == eCircle2._cy
            && eCircle._radius == eCircle2._radius;
        }
        case 3:
        {
          DxfInternal.Entity.ArcEntity eArc = (DxfInternal.Entity.ArcEntity)@this;
          DxfInternal.Entity.ArcEntity eArc2 = (DxfInternal.Entity.ArcEntity)obj;
          return string.Equals(eArc._layer, eArc2._layer)
            && eArc._cx == eArc2._cx
            && eArc._cy == eArc2._cy
            && eArc._radius == eArc2._radius
            && eArc._startDeg == eArc2._startDeg
            && eArc._endDeg == eArc2._endDeg;
        }
        case 4:
        {
          DxfInternal.Entity.EText eText = (DxfInternal.Entity.EText)@this;
          DxfInternal.Entity.EText eText2 = (DxfInternal.Entity.EText)obj;
          return string.Equals(eText._layer, eText2._layer)
            && eText._x == eText2._x
            && eText._y == eText2._y
            && eText._height == eText2._height
            && eText._rotationDeg == eText2._rotationDeg
            && string.Equals(eText._text, eText2._text)
            && eText._hJust == eText2._hJust
            && eText._vJust == eText2._vJust;
        }
        case 5:
        {
          DxfInternal.Entity.EMText eMText = (DxfInternal.Entity.EMText)@this;
          DxfInternal.Entity.EMText eMText2 = (DxfInternal.Entity.EMText)obj;
          return string.Equals(eMText._layer, eMText2._layer)
            && eMText._x == eMText2._x
            && eMText._y == eMText2._y
            && eMText._width == eMText2._width
            && eMText._height == eMText2._height
            && string.Equals(eMText._text, eMText2._text);
        }
        case 6:
        {
          DxfInternal.Entity.ESolid solid = (DxfInternal.Entity.ESolid)@this;
          DxfInternal.Entity.ESolid other = (DxfInternal.Entity.ESolid)obj;
          // unitVar is passed as null; AreSolidsEqual does not read it.
          if (string.Equals(solid._layer, other._layer))
          {
            return AreSolidsEqual(solid, other, null);
          }
          return false;
        }
        case 7:
        {
          DxfInternal.Entity.AttDefEntity eAttDef = (DxfInternal.Entity.AttDefEntity)@this;
          DxfInternal.Entity.AttDefEntity eAttDef2 = (DxfInternal.Entity.AttDefEntity)obj;
          // Equality here reads tag, prompt, value, position, height and justification, and no
          // layer. That matches the fields hashed for case 7.
          return string.Equals(eAttDef._tag, eAttDef2._tag)
            && string.Equals(eAttDef._prompt, eAttDef2._prompt)
            && string.Equals(eAttDef._value, eAttDef2._value)
            && eAttDef._x == eAttDef2._x
            && eAttDef._y == eAttDef2._y
            && eAttDef._height == eAttDef2._height
            && eAttDef._hJust == eAttDef2._hJust
            && eAttDef._vJust == eAttDef2._vJust;
        }
        case 8:
        {
          DxfInternal.Entity.EDimension eDimension = (DxfInternal.Entity.EDimension)@this;
          DxfInternal.Entity.EDimension eDimension2 = (DxfInternal.Entity.EDimension)obj;
          // Dimension equality is left entirely to DimensionData.Equals with the same comp.
          DimensionData item = eDimension.item;
          DimensionData dimensionData = eDimension2.item;
          return item.Equals(dimensionData, comp);
        }
        case 9:
        {
          DxfInternal.Entity.EInsert eInsert = (DxfInternal.Entity.EInsert)@this;
          DxfInternal.Entity.EInsert eInsert2 = (DxfInternal.Entity.EInsert)obj;
          InsertData item2 = eInsert.item;
          InsertData insertData = eInsert2.item;
          return item2.Equals(insertData, comp);
        }
      }
      // Tag 0 and any tag not matched above are treated as ELine.
      DxfInternal.Entity.ELine eLine = (DxfInternal.Entity.ELine)@this;
      DxfInternal.Entity.ELine eLine2 = (DxfInternal.Entity.ELine)obj;
      return string.Equals(eLine._layer, eLine2._layer)
        && eLine._x1 == eLine2._x1
        && eLine._y1 == eLine2._y1
        && eLine._x2 == eLine2._x2
        && eLine._y2 == eLine2._y2;
    }

    /// <summary>
    /// Ordinary values are ordered with &lt;, &gt; and ==. For example, 1.0 against 2.0 gives -1.
    /// Only when all three tests fail, which happens when a NaN is involved, does the call go to F#
    /// generic comparison with comp, which decides the order.
    /// </summary>
    private static int CompareDimensionDoubles(IComparer comp, double left, double right)
    {
      if (left < right)
      {
        return -1;
      }
      if (left > right)
      {
        return 1;
      }
      if (left == right)
      {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
    }

    /// <summary>
    /// Orders points by Item1 and then by Item2. For example, (1,5) against (1,3) ties on Item1,
    /// then 5 &gt; 3 gives 1.
    /// </summary>
    private static int CompareDimensionPoints(IComparer comp, Tuple<double, double> left, Tuple<double, double> right)
    {
      int result = CompareDimensionDoubles(comp, left.Item1, right.Item1);
      if (result != 0)
      {
        return result;
      }
      return CompareDimensionDoubles(comp, left.Item2, right.Item2);
    }

    /// <summary>
    /// Last link of the plain chain: angleDeg, then measurement, then overrideText.
    /// </summary>
    internal static int CompareDimensionByPrimaryValue(DxfInternal.DimensionData @this, DxfInternal.DimensionData obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num = CompareDimensionDoubles(LanguagePrimitives.GenericComparer, @this.angleDeg, obj.angleDeg);
      if (num != 0)
      {
        return num;
      }
      num = CompareDimensionDoubles(LanguagePrimitives.GenericComparer, @this.measurement, obj.measurement);
      if (num != 0)
      {
        return num;
      }
      // F# generic comparison orders None before any Some. Two Some values are ordered by their
      // strings.
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.overrideText, obj.overrideText);
    }

    /// <summary>
    /// n is the startPoint result from CompareDimensionByTextMidPoint. A positive n is returned at
    /// once. Zero, and any negative value, goes on to compare endPoint and then the primary values.
    /// </summary>
    internal static int CompareDimensionByDefinitionPoint(DxfInternal.DimensionData @this, DxfInternal.DimensionData obj, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num = CompareDimensionPoints(LanguagePrimitives.GenericComparer, @this.endPoint, obj.endPoint);
      if (num != 0)
      {
        return num;
      }
      return CompareDimensionByPrimaryValue(@this, obj, null);
    }

    /// <summary>
    /// Compares textMid and then startPoint. A negative startPoint result is returned here. Zero or
    /// positive is passed on as n, so a positive result still ends the chain one call later.
    /// </summary>
    internal static int CompareDimensionByTextMidPoint(DxfInternal.DimensionData @this, DxfInternal.DimensionData obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num = CompareDimensionPoints(LanguagePrimitives.GenericComparer, @this.textMid, obj.textMid);
      if (num != 0)
      {
        return num;
      }
      num = CompareDimensionPoints(LanguagePrimitives.GenericComparer, @this.startPoint, obj.startPoint);
      if (num < 0)
      {
        return num;
      }
      // At this point num is never negative, so the next link either returns it or, when it is 0,
      // keeps comparing.
      return CompareDimensionByDefinitionPoint(@this, obj, num, null);
    }

    /// <summary>
    /// The full plain chain when n is not positive: defPoint, textMid, startPoint, endPoint,
    /// angleDeg, measurement, overrideText. The first nonzero result wins.
    /// </summary>
    internal static int CompareDimensionByExtPoint1(DxfInternal.DimensionData @this, DxfInternal.DimensionData obj, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      // Only a positive n skips the comparison. Zero and negative values both fall through to
      // compare defPoint.
      int num = CompareDimensionPoints(LanguagePrimitives.GenericComparer, @this.defPoint, obj.defPoint);
      if (num != 0)
      {
        return num;
      }
      return CompareDimensionByTextMidPoint(@this, obj, null);
    }

    /// <summary>
    /// Same as CompareDimensionByPrimaryValue, but comp is used for the doubles and for the option
    /// comparison.
    /// </summary>
    internal static int CompareDimensionByPrimaryValueWithComparer(IComparer comp, DxfInternal.DimensionData @this, DxfInternal.DimensionData objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num = CompareDimensionDoubles(comp, @this.angleDeg, objTemp.angleDeg);
      if (num != 0)
      {
        return num;
      }
      num = CompareDimensionDoubles(comp, @this.measurement, objTemp.measurement);
      if (num != 0)
      {
        return num;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.overrideText, objTemp.overrideText);
    }

    /// <summary>
    /// Mirrors CompareDimensionByDefinitionPoint, with comp passed to the endPoint comparison and
    /// the next link.
    /// </summary>
    internal static int CompareDimensionByDefinitionPointWithComparer(IComparer comp, DxfInternal.DimensionData @this, DxfInternal.DimensionData objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num = CompareDimensionPoints(comp, @this.endPoint, objTemp.endPoint);
      if (num != 0)
      {
        return num;
      }
      return CompareDimensionByPrimaryValueWithComparer(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Mirrors CompareDimensionByTextMidPoint, including the early return for a negative startPoint
    /// result and the non-negative num passed on.
    /// </summary>
    internal static int CompareDimensionByTextMidPointWithComparer(IComparer comp, DxfInternal.DimensionData @this, DxfInternal.DimensionData objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num = CompareDimensionPoints(comp, @this.textMid, objTemp.textMid);
      if (num != 0)
      {
        return num;
      }
      num = CompareDimensionPoints(comp, @this.startPoint, objTemp.startPoint);
      if (num < 0)
      {
        return num;
      }
      return CompareDimensionByDefinitionPointWithComparer(comp, @this, objTemp, num, null);
    }

    /// <summary>
    /// Entry of the comparer-based chain. It uses the same field order as
    /// CompareDimensionByExtPoint1, and the same rule that only a positive n is returned directly.
    /// </summary>
    internal static int CompareDimensionByExtPoint1WithComparer(IComparer comp, DxfInternal.DimensionData @this, DxfInternal.DimensionData objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num = CompareDimensionPoints(comp, @this.defPoint, objTemp.defPoint);
      if (num != 0)
      {
        return num;
      }
      return CompareDimensionByTextMidPointWithComparer(comp, @this, objTemp, null);
    }
  }
}
