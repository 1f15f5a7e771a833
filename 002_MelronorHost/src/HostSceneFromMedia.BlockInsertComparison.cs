/*
 * Provides ordering, hashing and equality for block-insert, circle and text records, parsers for
 * culture-independent numbers, and nearest-match searches over coordinates. Float fields are
 * compared field by field, and NaN is treated as equal to NaN. TakeNearestText changes the
 * caller's usedTextIdx set, so a text it returns is never chosen again by later calls that share
 * that set. FindNearestCandidate does not change its inputs.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
    /// <summary>
    /// Orders by ScaleY2, then RotDegValue, then Handle by ordinal comparison, stopping at the
    /// first difference. For each double, plain less-than gives -1 and greater-than gives 1. Only
    /// when neither holds and the values are not equal, which means a NaN is involved, is the
    /// supplied comparer asked to decide.
    /// </summary>
    internal static int CompareBlockInserts(IComparer comp, DxfBlockInsert @this, DxfBlockInsert objTemp, Unit unitVar)
    {
        double num2 = @this.ScaleY2;
        double num3 = objTemp.ScaleY2;
        int num = ((!(num2 < num3)) ? ((num2 > num3) ? 1 : ((num2 == num3) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3))) : (-1));
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        num2 = @this.RotDegValue;
        num3 = objTemp.RotDegValue;
        int num5 = ((!(num2 < num3)) ? ((num2 > num3) ? 1 : ((num2 == num3) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3))) : (-1));
        if (num5 < 0)
        {
            return num5;
        }

        if (num5 > 0)
        {
            return num5;
        }

        // Ordinal comparison is culture-independent. A null Handle sorts before any non-null one.
        return string.CompareOrdinal(@this.Handle, objTemp.Handle);
    }

    /// <summary>
    /// Folds eight fields into one hash, starting from zero. Each step adds the field's hash and
    /// the shifted running value to a fixed constant. Arithmetic is unchecked, so overflow wraps
    /// instead of throwing. A null string contributes 0, so a null Handle and a Handle whose hash
    /// is 0 mix the same way.
    /// </summary>
    internal static int HashBlockInsert(IEqualityComparer comp, DxfBlockInsert @this, Unit unitVar)
    {
        int num = 0;
        // On this first step num is 0, so the shift terms vanish and the result is the constant
        // plus the Handle hash.
        num = -1640531527 + (((@this.Handle != null) ? ((object)@this.Handle).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.RotDegValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.ScaleY2) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.ScaleX2) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.InsertY) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.InsertX) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (((@this.BlockName2 != null) ? ((object)@this.BlockName2).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (((@this.BlockNameValue != null) ? ((object)@this.BlockNameValue).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Returns true only if InsertY, ScaleX2, ScaleY2 and RotDegValue all match and the Handles are
    /// string-equal. The fields are checked in that order and the method returns at the first
    /// mismatch.
    /// </summary>
    internal static bool EqualsBlockInsert(DxfBlockInsert @this, DxfBlockInsert obj, Unit unitVar)
    {
        double num = @this.InsertY;
        double num2 = obj.InsertY;
        // The num != num tests are true only for NaN, so two NaNs count as equal here even though
        // == alone would say they differ.
        bool flag = num == num2 || (num != num && num2 != num2);
        if (flag)
        {
            num = @this.ScaleX2;
            num2 = obj.ScaleX2;
            flag = num == num2 || (num != num && num2 != num2);
            if (flag)
            {
                num = @this.ScaleY2;
                num2 = obj.ScaleY2;
                flag = num == num2 || (num != num && num2 != num2);
                if (flag)
                {
                    num = @this.RotDegValue;
                    num2 = obj.RotDegValue;
                    flag = num == num2 || (num != num && num2 != num2);
                    if (flag)
                    {
                        return string.Equals(@this.Handle, obj.Handle);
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
    /// A null obj gives false before any field is read. The LayerName strings are compared before
    /// any coordinates.
    /// </summary>
    internal static bool CircleEntEquals(DxfCircleEnt @this, DxfCircleEnt obj, Unit unitVar)
    {
        if (obj == null)
        {
            return false;
        }

        if (!string.Equals(@this.LayerName, obj.LayerName))
        {
            return false;
        }

        double num = @this.CenterX;
        double num2 = obj.CenterX;
        bool flag = num == num2 || (num != num && num2 != num2);
        if (flag)
        {
            num = @this.CenterY;
            num2 = obj.CenterY;
            flag = num == num2 || (num != num && num2 != num2);
            if (flag)
            {
                num = @this.RadiusValue;
                num2 = obj.RadiusValue;
                // Applies the same NaN-equals-NaN rule as the other fields, written as an early
                // return. If only num is NaN, the method returns whether num2 is NaN as well.
                if (num != num2)
                {
                    if (num != num)
                    {
                        return num2 != num2;
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Orders by PositionX, then PositionY, then TextValue by ordinal comparison, using F#'s
    /// generic comparer for the NaN cases. CompareTextEntsWithComparer gives the same order but
    /// with a caller-chosen comparer.
    /// </summary>
    internal static int CompareTextEnts(DxfTextEnt @this, DxfTextEnt obj, Unit unitVar)
    {
        IComparer comp = LanguagePrimitives.GenericComparer;
        double num2 = @this.PositionX;
        double num3 = obj.PositionX;
        int num = ((!(num2 < num3)) ? ((num2 > num3) ? 1 : ((num2 == num3) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3))) : (-1));
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        comp = LanguagePrimitives.GenericComparer;
        num2 = @this.PositionY;
        num3 = obj.PositionY;
        int num5 = ((!(num2 < num3)) ? ((num2 > num3) ? 1 : ((num2 == num3) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3))) : (-1));
        if (num5 < 0)
        {
            return num5;
        }

        if (num5 > 0)
        {
            return num5;
        }

        return string.CompareOrdinal(@this.TextValue, obj.TextValue);
    }

    internal static int CompareTextEntsWithComparer(IComparer comp, DxfTextEnt @this, DxfTextEnt objTemp, Unit unitVar)
    {
        double num2 = @this.PositionX;
        double num3 = objTemp.PositionX;
        int num = ((!(num2 < num3)) ? ((num2 > num3) ? 1 : ((num2 == num3) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3))) : (-1));
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        num2 = @this.PositionY;
        num3 = objTemp.PositionY;
        int num5 = ((!(num2 < num3)) ? ((num2 > num3) ? 1 : ((num2 == num3) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3))) : (-1));
        if (num5 < 0)
        {
            return num5;
        }

        if (num5 > 0)
        {
            return num5;
        }

        return string.CompareOrdinal(@this.TextValue, objTemp.TextValue);
    }

    /// <summary>
    /// Trims the input, then parses it with invariant-culture float rules. Some comes back only for
    /// finite numbers, and None is represented as null. For example, "1.5" gives Some 1.5. "1,5"
    /// gives None because thousands separators are not allowed. "NaN" parses but is rejected by the
    /// IsFinite check. A null s throws on Trim.
    /// </summary>
    internal static FSharpOption<double> parseFloatInv(string s)
    {
        double value = 0.0;
        if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && double.IsFinite(value))
        {
            return FSharpOption<double>.Some(value);
        }

        return null;
    }

    /// <summary>
    /// Integer style accepts an optional sign but no decimal point or exponent, so "12.0" gives
    /// None. Values outside the int range fail TryParse and also give None.
    /// </summary>
    internal static FSharpOption<int> parseIntInv(string s)
    {
        int value = 0;
        if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return FSharpOption<int>.Some(value);
        }

        return null;
    }

    /// <summary>
    /// Scans props in list order and returns the first value that IndexedValueSelector(k) picks, or
    /// None if it picks nothing.
    /// </summary>
    internal static FSharpOption<string> FindProperty(List<Tuple<int, string>> props, int k)
    {
        return SeqModule.TryPick<Tuple<int, string>, string>(new IndexedValueSelector(k), props);
    }

    /// <summary>
    /// Keeps the closest unused text that is not on a skipped layer. Positions are multiplied by
    /// unitScale before they are measured against the given point. Because the running best starts
    /// at maxRadiusM, only texts within that radius can win. Returns "" when none qualifies.
    /// </summary>
    internal static string TakeNearestText(List<DxfTextEnt> texts, HashSet<int> usedTextIdx, FSharpRef<double> unitScale, double cadX_m, double cadY_m, double maxRadiusM)
    {
        int num = -1;
        double num2 = maxRadiusM;
        int num3 = 0;
        int num4 = texts.Count - 1;
        // Skips the do-while entirely for an empty list, where num4 would be -1.
        if (num4 >= num3)
        {
            do
            {
                DxfTextEnt dxfTextEnt = texts[num3];
                if (!usedTextIdx.Contains(num3) && !IsSkippedLayer(dxfTextEnt.LayerName))
                {
                    double d = hypot2(dxfTextEnt.PositionX * unitScale.contents - cadX_m, dxfTextEnt.PositionY * unitScale.contents - cadY_m);
                    // With <=, a later index that ties an earlier distance replaces it.
                    if (d <= num2)
                    {
                        num2 = d;
                        num = num3;
                    }
                }

                num3++;
            }
            while (num3 != num4 + 1);
        }

        if (num >= 0)
        {
            // Marks the chosen index as used so that later calls sharing this set skip it.
            bool flag = usedTextIdx.Add(num);
            return texts[num].TextValue;
        }

        return "";
    }

    internal static bool IsCenterSeen(List<Tuple<double, double>> seenCenters, double wx, double wz)
    {
        return SeqModule.Exists<Tuple<double, double>>(new SeenCenterMatch(wx, wz), seenCenters);
    }

    /// <summary>
    /// Converts the center with ToSceneCoords, then returns the index of the candidate whose Item4
    /// and Item5 lie closest to the converted point. Only distances strictly below 1.4 count.
    /// Returns -1 for an empty list or when no candidate is close enough.
    /// </summary>
    internal static int FindNearestCandidate(double centerX, double centerY, List<Tuple<string, string, string, double, double, double, string>> candidates, double px_m, double py_m)
    {
        Tuple<double, double> tuple = ToSceneCoords(centerX, centerY, px_m, py_m);
        // Item2 of the converted pair is compared with each candidate's Item5, and Item1 is
        // compared with Item4.
        double item = tuple.Item2;
        double item2 = tuple.Item1;
        int result = -1;
        double num = 1.4;
        int num3 = 0;
        int num4 = candidates.Count - 1;
        if (num4 >= num3)
        {
            do
            {
                Tuple<string, string, string, double, double, double, string> tuple2 = candidates[num3];
                double item3 = tuple2.Item5;
                double item4 = tuple2.Item4;
                double num5 = hypot2(item2 - item4, item - item3);
                // With strict <, the earliest of several equally close candidates is kept.
                if (num5 < num)
                {
                    num = num5;
                    result = num3;
                }

                num3++;
            }
            while (num3 != num4 + 1);
        }

        return result;
    }
}
