/*
 * Gives dimension, insert and attribute records field-by-field hashing, equality and ordering, and
 * gives several entity cases field equality that treats NaN as equal to NaN. Every hash starts at
 * 0 and folds in one field at a time as num = -1640531527 + (fieldHash + (num << 6) + (num >> 2)).
 * Both the field values and the order they are folded in decide the result. Equality methods test
 * fields in a fixed order and return false at the first mismatch. Comparers walk a chain of fields
 * and return the first nonzero result; the ThenOrder variants compare positions first and then
 * hand off to their plain partner, which uses either the generic comparer or a comparer supplied
 * by the caller.
 */
namespace Melronor.Export.Abstractions;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

internal static partial class DxfInternal
{
    /// <summary>
    /// Folds nine fields in this order: overrideText, measurement and angleDeg through comp, then
    /// the four point tuples, then the dimBlock and dimLayer strings. The two strings use their own
    /// GetHashCode rather than comp. These are the same nine fields DimensionEquals checks, and
    /// reordering the steps changes every resulting hash value.
    /// </summary>
    internal static int DimensionHashCode(System.Collections.IEqualityComparer comp, DimensionData @this, Unit unitVar)
    {
        int num = 0;
        // One step from num = 0 with a field hash of 10: both shifts give 0, so num becomes
        // -1640531527 + 10 = -1640531517. In the default unchecked context, later shifts and sums
        // wrap on overflow instead of throwing.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.overrideText) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.measurement) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.angleDeg) + ((num << 6) + (num >> 2)));
        var num2 = -1640531527;
        // Each point is hashed as a pair. The first coordinate's hash h1 becomes (h1 << 5) + h1,
        // that is h1 * 33, and is XORed with the second coordinate's hash before the usual fold.
        // For h1 = 3 and h2 = 5 this gives 99 ^ 5 = 102.
        System.Tuple<double, double> tuple = @this.endPoint;
        double item = tuple.Item1;
        double item2 = tuple.Item2;
        int num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item);
        num = num2 + (((num3 << 5) + num3 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item2)) + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        // The tuple and item variables are reused for startPoint, textMid and defPoint; each block
        // overwrites all of them before hashing.
        tuple = @this.startPoint;
        item = tuple.Item1;
        item2 = tuple.Item2;
        num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item);
        num = num4 + (((num3 << 5) + num3 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item2)) + ((num << 6) + (num >> 2)));
        var num5 = -1640531527;
        tuple = @this.textMid;
        item = tuple.Item1;
        item2 = tuple.Item2;
        num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item);
        num = num5 + (((num3 << 5) + num3 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item2)) + ((num << 6) + (num >> 2)));
        var num6 = -1640531527;
        tuple = @this.defPoint;
        item = tuple.Item1;
        item2 = tuple.Item2;
        num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item);
        num = num6 + (((num3 << 5) + num3 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item2)) + ((num << 6) + (num >> 2)));
        var num7 = -1640531527;
        string? text = @this.dimBlock;
        // A null dimBlock contributes 0, so it mixes exactly like a string whose hash is 0.
        int num8 = ((text == null) ? 0 : text.GetHashCode());
        num = num7 + (num8 + ((num << 6) + (num >> 2)));
        var num9 = -1640531527;
        text = @this.dimLayer;
        int num10 = ((text == null) ? 0 : text.GetHashCode());
        num = num9 + (num10 + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Second half of DimensionEquals. It checks startPoint, endPoint, angleDeg and measurement
    /// with ==, and only when all of them match does it ask comp whether the overrideText values
    /// are equal. Because the coordinates use ==, a NaN coordinate never matches, even when a
    /// record is compared with itself.
    /// </summary>
    internal static bool DimensionGeometryEquals(DimensionData @this, DimensionData obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        // Both coordinates of a pair must match; a mismatch in either one skips every later check
        // and returns false.
        var (num, num2) = @this.startPoint;
        var (num3, num4) = obj.startPoint;
        if ((num == num3) && (num2 == num4))
        {
            (num, num2) = @this.endPoint;
            (num3, num4) = obj.endPoint;
            if ((num == num3) && (num2 == num4))
            {
                if (@this.angleDeg == obj.angleDeg)
                {
                    if (@this.measurement == obj.measurement)
                    {
                        // overrideText goes through comp, the same comparer DimensionHashCode uses
                        // when hashing this field.
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.overrideText, obj.overrideText);
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Returns false for a null obj. Otherwise it compares dimLayer, dimBlock, defPoint and textMid
    /// in turn, and leaves the remaining geometry and text to DimensionGeometryEquals.
    /// </summary>
    internal static bool DimensionEquals(DimensionData @this, DimensionData? obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        if (obj != null)
        {
            // The static string.Equals is an ordinal comparison, and two null values count as
            // equal.
            if (string.Equals(@this.dimLayer, obj.dimLayer))
            {
                if (string.Equals(@this.dimBlock, obj.dimBlock))
                {
                    var (num, num2) = @this.defPoint;
                    var (num3, num4) = obj.defPoint;
                    if ((num == num3) && (num2 == num4))
                    {
                        (num, num2) = @this.textMid;
                        (num3, num4) = obj.textMid;
                        if ((num == num3) && (num2 == num4))
                        {
                            return DimensionGeometryEquals(@this, obj, comp, unitVar);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Orders inserts by Scale, then RotationDeg, then their attribute lists, and returns the first
    /// nonzero result. Position is not examined here, because CompareInsertsThenOrder compares PosX
    /// and PosY before calling this. The attribute lists are compared through the F# generic
    /// comparer.
    /// </summary>
    internal static int CompareInserts(InsertData @this, InsertData obj, Unit unitVar)
    {
        var comparer = LanguagePrimitives.GenericComparer;
        var item = @this.Scale;
        var item2 = obj.Scale;
        // Scale 1.0 against 2.0 takes the first test and yields -1, 2.0 against 1.0 yields 1, and
        // equal values yield 0. Only when none of <, > or == holds does the generic comparer
        // decide; for floating values that happens only with NaN.
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        comparer = LanguagePrimitives.GenericComparer;
        item = @this.RotationDeg;
        item2 = obj.RotationDeg;
        num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        comparer = LanguagePrimitives.GenericComparer;
        FSharpList<AttribData> attribs = @this.AttribList;
        FSharpList<AttribData> objVal = obj.AttribList;
        // Reached only when Scale and RotationDeg both tie, so the list comparison settles the
        // final order.
        return attribs.CompareTo(objVal, comparer);
    }

    /// <summary>
    /// Only a positive n is returned directly. A zero or negative n lets the comparison go on to
    /// PosX, then PosY, then CompareInserts. With n = 0 the full key order is PosX, PosY, Scale,
    /// RotationDeg, AttribList.
    /// </summary>
    internal static int CompareInsertsThenOrder(InsertData @this, InsertData obj, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        var comparer = LanguagePrimitives.GenericComparer;
        var item = @this.PosX;
        var item2 = obj.PosX;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        comparer = LanguagePrimitives.GenericComparer;
        item = @this.PosY;
        item2 = obj.PosY;
        int num2 = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num2 != 0)
        {
            return num2;
        }

        return CompareInserts(@this, obj, null);
    }

    /// <summary>
    /// Uses the same key order as CompareInserts, but the caller's comp decides the NaN cases. The
    /// same comp is also passed to the attribute list comparison, so nested attribute ordering
    /// follows it too.
    /// </summary>
    internal static int CompareInsertsWithComparer(System.Collections.IComparer comp, InsertData @this, InsertData objTemp, Unit unitVar)
    {
        var item = @this.Scale;
        var item2 = objTemp.Scale;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        item = @this.RotationDeg;
        item2 = objTemp.RotationDeg;
        int num2 = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num2 != 0)
        {
            return num2;
        }

        FSharpList<AttribData> attribs = @this.AttribList;
        FSharpList<AttribData> objVal = objTemp.AttribList;
        return attribs.CompareTo(objVal, comp);
    }

    /// <summary>
    /// Works like CompareInsertsThenOrder but with the caller's comp. A positive n is returned as
    /// is; otherwise PosX, then PosY, then CompareInsertsWithComparer decide.
    /// </summary>
    internal static int CompareInsertsWithComparerThenOrder(System.Collections.IComparer comp, InsertData @this, InsertData objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        var item = @this.PosX;
        var item2 = objTemp.PosX;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        item = @this.PosY;
        item2 = objTemp.PosY;
        int num2 = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num2 != 0)
        {
            return num2;
        }

        return CompareInsertsWithComparer(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Folds AttribList (hashed through comp), RotationDeg, Scale, PosY and PosX, then BlockName
    /// and LayerName. The two names use string.GetHashCode, and a null name contributes 0.
    /// </summary>
    internal static int InsertHashCode(System.Collections.IEqualityComparer comp, InsertData @this, Unit unitVar)
    {
        int num = 0;
        num = -1640531527 + (@this.AttribList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RotationDeg) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Scale) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.PosY) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.PosX) + ((num << 6) + (num >> 2)));
        var num2 = -1640531527;
        string? name = @this.BlockName;
        int num3 = ((name == null) ? 0 : name.GetHashCode());
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        name = @this.LayerName;
        int num5 = ((name == null) ? 0 : name.GetHashCode());
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Tail of the attribute ordering: compares RotationDeg, then HorizJustify, then VertJustify.
    /// CompareAttribs calls this only after PosX, PosY and Height have tied, so n is 0 on that
    /// path.
    /// </summary>
    internal static int CompareAttribsThenOrder(AttribData @this, AttribData obj, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        var comparer = LanguagePrimitives.GenericComparer;
        var item = @this.RotationDeg;
        var item2 = obj.RotationDeg;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        comparer = LanguagePrimitives.GenericComparer;
        int num2;
        var num3 = @this.HorizJustify;
        var num4 = obj.HorizJustify;
        // The justification values are integers compared as (a > b) - (a < b), which gives 1, -1
        // or 0 and, unlike a - b, cannot overflow. HorizJustify 2 against 0 gives 1 - 0 = 1.
        num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
        if (num2 != 0)
        {
            return num2;
        }

        comparer = LanguagePrimitives.GenericComparer;
        num3 = @this.VertJustify;
        num4 = obj.VertJustify;
        return ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
    }

    /// <summary>
    /// Full attribute order: PosX, PosY, Height, then RotationDeg, HorizJustify and VertJustify
    /// through CompareAttribsThenOrder. TagName and ValueText are not part of this order, so two
    /// attributes that differ only in their text compare as 0.
    /// </summary>
    internal static int CompareAttribs(AttribData @this, AttribData obj, Unit unitVar)
    {
        var comparer = LanguagePrimitives.GenericComparer;
        var item = @this.PosX;
        var item2 = obj.PosX;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        comparer = LanguagePrimitives.GenericComparer;
        item = @this.PosY;
        item2 = obj.PosY;
        num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        comparer = LanguagePrimitives.GenericComparer;
        item = @this.Height;
        item2 = obj.Height;
        int num2 = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, item, item2))) : (-1));
        if (num2 != 0)
        {
            return num2;
        }

        // num2 is always 0 here, because any nonzero value has already been returned above. The
        // ThenOrder step therefore always goes on to RotationDeg.
        return CompareAttribsThenOrder(@this, obj, num2, null);
    }

    /// <summary>
    /// Compares Height, RotationDeg, HorizJustify and VertJustify, with the caller's comp deciding
    /// the NaN cases. CompareAttribsWithComparerThenOrder compares positions before this runs,
    /// which gives the same overall order as CompareAttribs.
    /// </summary>
    internal static int CompareAttribsWithComparer(System.Collections.IComparer comp, AttribData @this, AttribData objTemp, Unit unitVar)
    {
        var item = @this.Height;
        var item2 = objTemp.Height;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        item = @this.RotationDeg;
        item2 = objTemp.RotationDeg;
        int num2 = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num2 != 0)
        {
            return num2;
        }

        int num3;
        var num4 = @this.HorizJustify;
        var num5 = objTemp.HorizJustify;
        num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
        if (num3 != 0)
        {
            return num3;
        }

        num4 = @this.VertJustify;
        num5 = objTemp.VertJustify;
        return ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
    }

    /// <summary>
    /// A positive n is returned as is; otherwise PosX and then PosY are compared before
    /// CompareAttribsWithComparer is called.
    /// </summary>
    internal static int CompareAttribsWithComparerThenOrder(System.Collections.IComparer comp, AttribData @this, AttribData objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        var item = @this.PosX;
        var item2 = objTemp.PosX;
        int num = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num != 0)
        {
            return num;
        }

        item = @this.PosY;
        item2 = objTemp.PosY;
        int num2 = ((!(item < item2)) ? ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2))) : (-1));
        if (num2 != 0)
        {
            return num2;
        }

        return CompareAttribsWithComparer(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Folds VertJustify and HorizJustify directly as integers, then RotationDeg, Height, PosY and
    /// PosX through comp, and finally ValueText and TagName, where null contributes 0. Unlike
    /// CompareAttribs, the two text fields do change the hash.
    /// </summary>
    internal static int AttribHashCode(System.Collections.IEqualityComparer comp, AttribData @this, Unit unitVar)
    {
        int num = 0;
        num = -1640531527 + (@this.VertJustify + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.HorizJustify + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RotationDeg) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Height) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.PosY) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.PosX) + ((num << 6) + (num >> 2)));
        var num2 = -1640531527;
        string? text = @this.ValueText;
        int num3 = ((text == null) ? 0 : text.GetHashCode());
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        text = @this.TagName;
        int num5 = ((text == null) ? 0 : text.GetHashCode());
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Compares _x1, _y1, _x2 and _y2 in that order. A coordinate matches when the values are == or
    /// when both are NaN, since x != x holds only for NaN. A line with NaN coordinates therefore
    /// still equals a copy of itself, unlike the == checks in DimensionEquals.
    /// </summary>
    internal static bool LineEntityEquals(DxfInternal.Entity.ELine thisCast, DxfInternal.Entity.ELine objCast, Unit unitVar)
    {
        double num = thisCast._x1;
        double num2 = objCast._x1;
        // 1.0 against 1.0 matches by ==. NaN against NaN fails == but passes both
        // self-inequalities, so it matches. NaN against 1.0 fails both tests.
        bool num3 = ((num == num2) || ((num != num) && (num2 != num2)));
        if (num3)
        {
            num = thisCast._y1;
            num2 = objCast._y1;
            num3 = ((num == num2) || ((num != num) && (num2 != num2)));
            if (num3)
            {
                num = thisCast._x2;
                num2 = objCast._x2;
                num3 = ((num == num2) || ((num != num) && (num2 != num2)));
                if (num3)
                {
                    num = thisCast._y2;
                    num2 = objCast._y2;
                    // The last coordinate applies the same rule with explicit branches: equal
                    // values return true, and otherwise a NaN left value matches only a NaN right
                    // value.
                    if (num == num2)
                    {
                        return true;
                    }

                    if (num != num)
                    {
                        return num2 != num2;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Applies the NaN-tolerant rule to _cy, _radius, _startDeg and _endDeg, and stops at the first
    /// field that differs.
    /// </summary>
    internal static bool ArcEntityEquals(DxfInternal.Entity.ArcEntity thisCast, DxfInternal.Entity.ArcEntity objCast, Unit unitVar)
    {
        double num = thisCast._cy;
        double num2 = objCast._cy;
        bool num3 = ((num == num2) || ((num != num) && (num2 != num2)));
        if (num3)
        {
            num = thisCast._radius;
            num2 = objCast._radius;
            num3 = ((num == num2) || ((num != num) && (num2 != num2)));
            if (num3)
            {
                num = thisCast._startDeg;
                num2 = objCast._startDeg;
                num3 = ((num == num2) || ((num != num) && (num2 != num2)));
                if (num3)
                {
                    num = thisCast._endDeg;
                    num2 = objCast._endDeg;
                    if (num == num2)
                    {
                        return true;
                    }

                    if (num != num)
                    {
                        return num2 != num2;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Checks _y, _height and _rotationDeg with the NaN-tolerant rule, then _text with ordinal
    /// string.Equals (two nulls are equal), then both justification values with plain ==.
    /// </summary>
    internal static bool TextEntityEquals(DxfInternal.Entity.EText thisCast, DxfInternal.Entity.EText objCast, Unit unitVar)
    {
        double num = thisCast._y;
        double num2 = objCast._y;
        bool num3 = ((num == num2) || ((num != num) && (num2 != num2)));
        if (num3)
        {
            num = thisCast._height;
            num2 = objCast._height;
            num3 = ((num == num2) || ((num != num) && (num2 != num2)));
            if (num3)
            {
                num = thisCast._rotationDeg;
                num2 = objCast._rotationDeg;
                num3 = ((num == num2) || ((num != num) && (num2 != num2)));
                if (num3)
                {
                    if (string.Equals(thisCast._text, objCast._text))
                    {
                        if (thisCast._hJust == objCast._hJust)
                        {
                            return thisCast._vJust == objCast._vJust;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Checks _x, _y, _width and _height with the NaN-tolerant rule, then _text ordinally. The
    /// result is true only when all five match.
    /// </summary>
    internal static bool MTextEntityEquals(DxfInternal.Entity.EMText thisCast, DxfInternal.Entity.EMText objCast, Unit unitVar)
    {
        double num = thisCast._x;
        double num2 = objCast._x;
        bool num3 = ((num == num2) || ((num != num) && (num2 != num2)));
        if (num3)
        {
            num = thisCast._y;
            num2 = objCast._y;
            num3 = ((num == num2) || ((num != num) && (num2 != num2)));
            if (num3)
            {
                num = thisCast._width;
                num2 = objCast._width;
                num3 = ((num == num2) || ((num != num) && (num2 != num2)));
                if (num3)
                {
                    num = thisCast._height;
                    num2 = objCast._height;
                    num3 = ((num == num2) || ((num != num) && (num2 != num2)));
                    if (num3)
                    {
                        return string.Equals(thisCast._text, objCast._text);
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Checks _x, _y and _height with the NaN-tolerant rule, then _hJust and _vJust with ==.
    /// </summary>
    internal static bool AttDefEntityEquals(DxfInternal.Entity.AttDefEntity thisCast, DxfInternal.Entity.AttDefEntity objCast, Unit unitVar)
    {
        double num = thisCast._x;
        double num2 = objCast._x;
        bool num3 = ((num == num2) || ((num != num) && (num2 != num2)));
        if (num3)
        {
            num = thisCast._y;
            num2 = objCast._y;
            num3 = ((num == num2) || ((num != num) && (num2 != num2)));
            if (num3)
            {
                num = thisCast._height;
                num2 = objCast._height;
                num3 = ((num == num2) || ((num != num) && (num2 != num2)));
                if (num3)
                {
                    if (thisCast._hJust == objCast._hJust)
                    {
                        return thisCast._vJust == objCast._vJust;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }
}
