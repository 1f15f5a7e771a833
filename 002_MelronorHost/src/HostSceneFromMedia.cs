/*
 * Orders, compares and hashes four record shapes (image info, 3D envelope specs, resolved
 * stations, safety zones), and supplies small helpers that build System.Text.Json nodes. Each
 * comparer walks the fields in a fixed order and returns at the first nonzero result; ties fall
 * through to the next field, and some chains finish in a *Rest method that receives both values.
 * Double fields are tested with <, > and == first, and only the NaN case reaches the F# generic
 * comparison. Hash methods fold every field into one running integer, starting from zero. The
 * methods share no mutable state, so they can be called in any order.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host;

[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class HostSceneFromMedia
{
    /// <summary>
    /// Compile-time literal equal to 16 × 1024 × 1024. C# copies a const into each caller when that
    /// caller is compiled, so callers must be recompiled after this value changes.
    /// </summary>
    [global::Microsoft.FSharp.Core.LiteralAttribute]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const int MaxMediaBytes = 16777216;
    
    /// <summary>
    /// Orders images by height first, then aspect ratio, then byte count, and finally by ordinal
    /// hash text. For example, heights 720 and 1080 return -1 at once, and the later fields are
    /// never read. NaN ratios are settled by the default F# generic comparer.
    /// </summary>
    internal static int CompareImageInfo(MediaImageInfo @this, MediaImageInfo obj, Unit unitVar)
    {
        int num;
        // This comparer is read only in the NaN branch of the ratio test. Reassigning it before
        // each field leaves the result unchanged.
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        int left = @this.heightPixels;
        int right = obj.heightPixels;
        // Gives -1, 0 or 1 without subtracting. For example, with left = int.MinValue and right =
        // 1, left - right would wrap to int.MaxValue and wrongly report "greater", but 0 - 1 gives
        // -1.
        num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        double leftRatio = @this.aspectRatioValue;
        double rightRatio = obj.aspectRatioValue;
        int ratioComparison;
        // The three plain tests cover every pair of ordinary doubles. Reaching the final else
        // means at least one ratio is NaN.
        if (leftRatio < rightRatio)
        {
            ratioComparison = -1;
        }
        else if (leftRatio > rightRatio)
        {
            ratioComparison = 1;
        }
        else if (leftRatio == rightRatio)
        {
            ratioComparison = 0;
        }
        else
        {
            // Only NaN ratios reach this call, so this comparer decides where NaN sorts relative
            // to numbers and to other NaNs.
            ratioComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, leftRatio, rightRatio);
        }
        left = ratioComparison;
        if (left < 0)
        {
            return left;
        }
        if (left > 0)
        {
            return left;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int leftBytes = @this.byteCount;
        int rightBytes = obj.byteCount;
        left = ((leftBytes > rightBytes) ? 1 : 0) - ((leftBytes < rightBytes) ? 1 : 0);
        if (left < 0)
        {
            return left;
        }
        if (left > 0)
        {
            return left;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        // Final tiebreak on the hash text. CompareOrdinal compares UTF-16 code units with no
        // culture rules, sorts null before any non-null string and treats two nulls as equal.
        return string.CompareOrdinal(@this.sha256Hash, obj.sha256Hash);
    }
    
    /// <summary>
    /// Uses the same field order as CompareImageInfo but takes the comparer from the caller. That
    /// comparer is consulted only when an aspect ratio is NaN, so with ordinary numbers both
    /// methods return the same sign.
    /// </summary>
    internal static int CompareImageInfoWith(IComparer comp, MediaImageInfo @this, MediaImageInfo objTemp, Unit unitVar)
    {
        int num;
        int left = @this.heightPixels;
        int right = objTemp.heightPixels;
        num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        double leftRatio = @this.aspectRatioValue;
        double rightRatio = objTemp.aspectRatioValue;
        int ratioComparison;
        if (leftRatio < rightRatio)
        {
            ratioComparison = -1;
        }
        else if (leftRatio > rightRatio)
        {
            ratioComparison = 1;
        }
        else if (leftRatio == rightRatio)
        {
            ratioComparison = 0;
        }
        else
        {
            // Unlike CompareImageInfo, a NaN ratio here follows the ordering of the comparer the
            // caller supplied.
            ratioComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, leftRatio, rightRatio);
        }
        left = ratioComparison;
        if (left < 0)
        {
            return left;
        }
        if (left > 0)
        {
            return left;
        }
        int leftBytes = @this.byteCount;
        int rightBytes = objTemp.byteCount;
        left = ((leftBytes > rightBytes) ? 1 : 0) - ((leftBytes < rightBytes) ? 1 : 0);
        if (left < 0)
        {
            return left;
        }
        if (left > 0)
        {
            return left;
        }
        return string.CompareOrdinal(@this.sha256Hash, objTemp.sha256Hash);
    }
    
    /// <summary>
    /// Orders envelope specs by the robot flag, then the double-actuator flag, then the default
    /// action text, the rearm text and the duration. This chain never reads assetTypeId or the
    /// sizes; CompareEnvelopeMeasures covers those fields.
    /// </summary>
    internal static int CompareEnvelopeFlags(Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, Unit unitVar)
    {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        bool leftFlag = @this.isRobot;
        bool rightFlag = obj.isRobot;
        // Subtracting the 0/1 flag values puts false before true. For example, isRobot true
        // against false gives 1 - 0 = 1.
        num = ((leftFlag ? 1 : 0) - (rightFlag ? 1 : 0));
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        leftFlag = @this.isDoubleActuator;
        rightFlag = obj.isDoubleActuator;
        int num2 = ((leftFlag ? 1 : 0) - (rightFlag ? 1 : 0));
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        // Ordinal comparison, so "B" (U+0042) sorts before "a" (U+0061), and null sorts before any
        // text.
        int num3 = string.CompareOrdinal(@this.defaultActionKr, obj.defaultActionKr);
        if (num3 < 0)
        {
            return num3;
        }
        if (num3 > 0)
        {
            return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(@this.defaultRearmKr, obj.defaultRearmKr);
        if (num4 < 0)
        {
            return num4;
        }
        if (num4 > 0)
        {
            return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int leftDuration = @this.defaultDurationMs;
        int rightDuration = obj.defaultDurationMs;
        // Duration is the last field, so two specs that match on every earlier field compare by
        // duration alone. For example, 500 ms against 250 ms gives 1.
        return ((leftDuration > rightDuration) ? 1 : 0) - ((leftDuration < rightDuration) ? 1 : 0);
    }
    
    /// <summary>
    /// Compares assetTypeId with ordinal rules, then sizeX, then sizeY. A negative result from any
    /// of these fields returns at once.
    /// </summary>
    internal static int CompareEnvelopeMeasures(Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, Unit unitVar)
    {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(@this.assetTypeId, obj.assetTypeId);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2;
        double left = @this.sizeX;
        double right = obj.sizeX;
        int sizeXComparison;
        if (left < right)
        {
            sizeXComparison = -1;
        }
        else if (left > right)
        {
            sizeXComparison = 1;
        }
        else if (left == right)
        {
            sizeXComparison = 0;
        }
        else
        {
            // Only NaN sizes get here. The default F# generic comparer then decides their order.
            sizeXComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, left, right);
        }
        num2 = sizeXComparison;
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        left = @this.sizeY;
        right = obj.sizeY;
        int sizeYComparison;
        if (left < right)
        {
            sizeYComparison = -1;
        }
        else if (left > right)
        {
            sizeYComparison = 1;
        }
        else if (left == right)
        {
            sizeYComparison = 0;
        }
        else
        {
            sizeYComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, left, right);
        }
        int num3 = sizeYComparison;
        // A negative sizeY result is final. A zero or positive sizeY result is passed on instead
        // of being returned.
        if (num3 < 0)
        {
            return num3;
        }
        // CompareEnvelopeMeasuresRest receives both specs plus the sizeY result (0 or positive)
        // and produces the value returned to the caller.
        return CompareEnvelopeMeasuresRest(@this, obj, num3, null);
    }
    
    /// <summary>
    /// Same field order and results as CompareEnvelopeFlags, without the comparer local. None of
    /// these fields is a double, so no comparer is ever needed.
    /// </summary>
    internal static int CompareEnvelopeFlagsDirect(Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec objTemp, Unit unitVar)
    {
        int num;
        bool leftFlag = @this.isRobot;
        bool rightFlag = objTemp.isRobot;
        num = ((leftFlag ? 1 : 0) - (rightFlag ? 1 : 0));
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        leftFlag = @this.isDoubleActuator;
        rightFlag = objTemp.isDoubleActuator;
        int num2 = ((leftFlag ? 1 : 0) - (rightFlag ? 1 : 0));
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        int num3 = string.CompareOrdinal(@this.defaultActionKr, objTemp.defaultActionKr);
        if (num3 < 0)
        {
            return num3;
        }
        if (num3 > 0)
        {
            return num3;
        }
        int num4 = string.CompareOrdinal(@this.defaultRearmKr, objTemp.defaultRearmKr);
        if (num4 < 0)
        {
            return num4;
        }
        if (num4 > 0)
        {
            return num4;
        }
        int leftDuration = @this.defaultDurationMs;
        int rightDuration = objTemp.defaultDurationMs;
        return ((leftDuration > rightDuration) ? 1 : 0) - ((leftDuration < rightDuration) ? 1 : 0);
    }
    
    /// <summary>
    /// Matches CompareEnvelopeMeasures, except that NaN sizes are ordered by the comparer the
    /// caller passes in.
    /// </summary>
    internal static int CompareEnvelopeMeasuresWith(IComparer comp, Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec objTemp, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.assetTypeId, objTemp.assetTypeId);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        int num2;
        double left = @this.sizeX;
        double right = objTemp.sizeX;
        int sizeXComparison;
        if (left < right)
        {
            sizeXComparison = -1;
        }
        else if (left > right)
        {
            sizeXComparison = 1;
        }
        else if (left == right)
        {
            sizeXComparison = 0;
        }
        else
        {
            sizeXComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
        }
        num2 = sizeXComparison;
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        left = @this.sizeY;
        right = objTemp.sizeY;
        int sizeYComparison;
        if (left < right)
        {
            sizeYComparison = -1;
        }
        else if (left > right)
        {
            sizeYComparison = 1;
        }
        else if (left == right)
        {
            sizeYComparison = 0;
        }
        else
        {
            sizeYComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
        }
        int num3 = sizeYComparison;
        if (num3 < 0)
        {
            return num3;
        }
        // As in CompareEnvelopeMeasures, a sizeY result of zero or above goes to the Rest method
        // together with the caller's comparer.
        return CompareEnvelopeMeasuresWithRest(comp, @this, objTemp, num3, null);
    }
    
    /// <summary>
    /// Folds 11 fields into one int, starting with defaultDurationMs and ending with assetTypeId.
    /// Each step computes num = C + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), where C is
    /// the fixed constant shown. Overflow wraps in the default unchecked context, and &gt;&gt;
    /// keeps the sign of negative values.
    /// </summary>
    internal static int GetEnvelopeSpecHashCode(IEqualityComparer comp, Lib3dEnvelopeSpec @this, Unit unitVar)
    {
        int num = 0;
        // With num = 0 the shifted terms are 0. For defaultDurationMs = 100 the result is
        // -1640531527 + 100 = -1640531427.
        num = -1640531527 + (@this.defaultDurationMs + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string text = @this.defaultRearmKr;
        int num3;
        // A null string adds 0 in place of a hash code.
        if (text == null)
        {
            num3 = 0;
        }
        else
        {
            // On .NET Core, string hash codes are randomized per process. The result can therefore
            // differ between runs and must not be stored or compared across processes.
            num3 = ((object)text).GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        text = @this.defaultActionKr;
        int num5;
        if (text == null)
        {
            num5 = 0;
        }
        else
        {
            num5 = ((object)text).GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.isDoubleActuator ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.isRobot ? 1 : 0) + ((num << 6) + (num >> 2)));
        // These fields are hashed through the supplied equality comparer, so their contribution
        // depends on what that comparer does for their types.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.defaultTool) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.transferY) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.sizeZ) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.sizeY) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.sizeX) + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        text = @this.assetTypeId;
        int num7;
        if (text == null)
        {
            num7 = 0;
        }
        else
        {
            num7 = ((object)text).GetHashCode();
        }
        // assetTypeId is folded in last, so it passes through the fewest shift-and-add rounds.
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        return num;
    }
    
    /// <summary>
    /// Compares sizeY, sizeZ, transferY, defaultTool, both flags, both texts and the duration, in
    /// that order, and returns false at the first mismatch. sizeX and assetTypeId are not read
    /// here.
    /// </summary>
    internal static bool EnvelopeSpecEqualsWith(Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, IEqualityComparer comp, Unit unitVar)
    {
        // Plain == on doubles, so a NaN size never equals anything on this path, not even another
        // NaN.
        if (@this.sizeY == obj.sizeY)
        {
            if (@this.sizeZ == obj.sizeZ)
            {
                // transferY and defaultTool are compared by the caller's comparer rather than by
                // ==.
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.transferY, obj.transferY))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.defaultTool, obj.defaultTool))
                    {
                        if (@this.isRobot == obj.isRobot)
                        {
                            if (@this.isDoubleActuator == obj.isDoubleActuator)
                            {
                                // The static string.Equals compares ordinally and treats two nulls
                                // as equal.
                                if (string.Equals(@this.defaultActionKr, obj.defaultActionKr))
                                {
                                    if (string.Equals(@this.defaultRearmKr, obj.defaultRearmKr))
                                    {
                                        return @this.defaultDurationMs == obj.defaultDurationMs;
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
                return false;
            }
            return false;
        }
        return false;
    }
    
    /// <summary>
    /// Checks the same fields as EnvelopeSpecEqualsWith, minus sizeY, but under equivalence rules
    /// in which NaN equals NaN. It starts at sizeZ and uses ER equality for transferY and
    /// defaultTool.
    /// </summary>
    internal static bool EnvelopeSpecEqualsDefault(Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, Unit unitVar)
    {
        double sizeZ = @this.sizeZ;
        double sizeZ2 = obj.sizeZ;
        bool flag;
        // Trace: sizeZ = NaN and sizeZ2 = NaN fails ==, but sizeZ != sizeZ is true, so flag =
        // !(NaN == NaN) = true. For sizeZ = NaN and sizeZ2 = 1.0, flag = !(true) = false.
        if (sizeZ == sizeZ2)
        {
            flag = true;
        }
        else if (sizeZ != sizeZ)
        {
            flag = !(sizeZ2 == sizeZ2);
        }
        else
        {
            flag = false;
        }
        if (flag)
        {
            // ER equality treats NaN values inside these fields as equal to each other, in line
            // with the sizeZ check above.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.transferY, obj.transferY))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.defaultTool, obj.defaultTool))
                {
                    if (@this.isRobot == obj.isRobot)
                    {
                        if (@this.isDoubleActuator == obj.isDoubleActuator)
                        {
                            if (string.Equals(@this.defaultActionKr, obj.defaultActionKr))
                            {
                                if (string.Equals(@this.defaultRearmKr, obj.defaultRearmKr))
                                {
                                    return @this.defaultDurationMs == obj.defaultDurationMs;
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
            return false;
        }
        return false;
    }
    
    /// <summary>
    /// Folds the station fields into one int with the same shift-and-add step as
    /// GetEnvelopeSpecHashCode, from layer through to id. Tuple fields are first reduced to a
    /// single value each. Null strings add 0, and string hashes change from process to process.
    /// </summary>
    internal static int GetResolvedStationHashCode(IEqualityComparer comp, ResolvedStation @this, Unit unitVar)
    {
        int num = 0;
        int num2 = -1640531527;
        string text = @this.layer;
        int num3;
        if (text == null)
        {
            num3 = 0;
        }
        else
        {
            num3 = ((object)text).GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        // footprintSize is read through Item1 and Item2, so it must be non-null.
        Tuple<double, double> footprintSize = @this.footprintSize;
        double item = footprintSize.Item1;
        double item2 = footprintSize.Item2;
        int num5 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item);
        // + binds tighter than ^, so the pair is combined as ((h1 << 5) + h1) ^ h2. For example,
        // h1 = 1 and h2 = 2 gives 33 ^ 2 = 35.
        num = num4 + (((num5 << 5) + num5 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item2)) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.finishProfile) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.confidence) + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        text = @this.rearmName;
        int num7;
        if (text == null)
        {
            num7 = 0;
        }
        else
        {
            num7 = ((object)text).GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        text = @this.actionName;
        int num9;
        if (text == null)
        {
            num9 = 0;
        }
        else
        {
            num9 = ((object)text).GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.isDoubleActuator ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.durationMs + ((num << 6) + (num >> 2)));
        int num10 = -1640531527;
        Tuple<double, double, double> scale = @this.scale;
        double item3 = scale.Item1;
        double item4 = scale.Item2;
        double item5 = scale.Item3;
        int num11 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item3);
        int num12 = (num11 << 5) + num11 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item4);
        // A triple is combined by applying the pair step twice: first to items 1 and 2, then to
        // that result and item 3.
        num = num10 + (((num12 << 5) + num12 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item5)) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.rotationDeg) + ((num << 6) + (num >> 2)));
        int num13 = -1640531527;
        Tuple<double, double, double> rawPosition = @this.rawPosition;
        item3 = rawPosition.Item1;
        item4 = rawPosition.Item2;
        item5 = rawPosition.Item3;
        int num14 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item3);
        int num15 = (num14 << 5) + num14 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item4);
        num = num13 + (((num15 << 5) + num15 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item5)) + ((num << 6) + (num >> 2)));
        int num16 = -1640531527;
        Tuple<double, double, double> position = @this.position;
        item3 = position.Item1;
        item4 = position.Item2;
        item5 = position.Item3;
        int num17 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item3);
        int num18 = (num17 << 5) + num17 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item4);
        num = num16 + (((num18 << 5) + num18 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, item5)) + ((num << 6) + (num >> 2)));
        // toolAssetTypeId is hashed through the supplied comparer rather than by a direct
        // GetHashCode call.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.toolAssetTypeId) + ((num << 6) + (num >> 2)));
        int num19 = -1640531527;
        text = @this.assetTypeId;
        int num20;
        if (text == null)
        {
            num20 = 0;
        }
        else
        {
            num20 = ((object)text).GetHashCode();
        }
        num = num19 + (num20 + ((num << 6) + (num >> 2)));
        int num21 = -1640531527;
        text = @this.role;
        int num22;
        if (text == null)
        {
            num22 = 0;
        }
        else
        {
            num22 = ((object)text).GetHashCode();
        }
        num = num21 + (num22 + ((num << 6) + (num >> 2)));
        int num23 = -1640531527;
        text = @this.systemId;
        int num24;
        if (text == null)
        {
            num24 = 0;
        }
        else
        {
            num24 = ((object)text).GetHashCode();
        }
        num = num23 + (num24 + ((num << 6) + (num >> 2)));
        int num25 = -1640531527;
        text = @this.label;
        int num26;
        if (text == null)
        {
            num26 = 0;
        }
        else
        {
            num26 = ((object)text).GetHashCode();
        }
        num = num25 + (num26 + ((num << 6) + (num >> 2)));
        int num27 = -1640531527;
        text = @this.rawTag;
        int num28;
        if (text == null)
        {
            num28 = 0;
        }
        else
        {
            num28 = ((object)text).GetHashCode();
        }
        num = num27 + (num28 + ((num << 6) + (num >> 2)));
        int num29 = -1640531527;
        text = @this.id;
        int num30;
        if (text == null)
        {
            num30 = 0;
        }
        else
        {
            num30 = ((object)text).GetHashCode();
        }
        num = num29 + (num30 + ((num << 6) + (num >> 2)));
        // id is folded in last, after every other field.
        return num;
    }
    
    /// <summary>
    /// Checks isDoubleActuator, actionName, rearmName, confidence, finishProfile, footprintSize and
    /// layer, in that order, and returns false at the first mismatch. Identity, position and
    /// duration fields are not read here.
    /// </summary>
    internal static bool ResolvedStationEqualsWith(ResolvedStation @this, ResolvedStation obj, IEqualityComparer comp, Unit unitVar)
    {
        if (@this.isDoubleActuator == obj.isDoubleActuator)
        {
            if (string.Equals(@this.actionName, obj.actionName))
            {
                if (string.Equals(@this.rearmName, obj.rearmName))
                {
                    // Plain ==, so a NaN confidence makes the stations unequal.
                    if (@this.confidence == obj.confidence)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.finishProfile, obj.finishProfile))
                        {
                            // Both footprints must be non-null, since their items are read
                            // directly. The two sizes are compared with ==, width first.
                            Tuple<double, double> footprint = @this.footprintSize;
                            Tuple<double, double> footprint2 = obj.footprintSize;
                            double item = footprint.Item1;
                            double item2 = footprint.Item2;
                            double item3 = footprint2.Item1;
                            double item4 = footprint2.Item2;
                            bool flag;
                            if (item == item3)
                            {
                                flag = item2 == item4;
                            }
                            else
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                return string.Equals(@this.layer, obj.layer);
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
        return false;
    }
    
    /// <summary>
    /// Checks label, systemId, role, assetTypeId, toolAssetTypeId and then position one coordinate
    /// at a time. A match on all of them hands the remaining fields to ResolvedStationEqualsRest.
    /// </summary>
    internal static bool ResolvedStationEqualsGeometry(ResolvedStation @this, ResolvedStation obj, IEqualityComparer comp, Unit unitVar)
    {
        if (string.Equals(@this.label, obj.label))
        {
            if (string.Equals(@this.systemId, obj.systemId))
            {
                if (string.Equals(@this.role, obj.role))
                {
                    if (string.Equals(@this.assetTypeId, obj.assetTypeId))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.toolAssetTypeId, obj.toolAssetTypeId))
                        {
                            Tuple<double, double, double> position = @this.position;
                            Tuple<double, double, double> position2 = obj.position;
                            double item = position.Item1;
                            double item2 = position.Item2;
                            double item3 = position.Item3;
                            double item4 = position2.Item1;
                            double item5 = position2.Item2;
                            double item6 = position2.Item3;
                            bool flag;
                            // Coordinates are compared with ==, so a NaN in either position makes
                            // the result false.
                            if (item == item4 && item2 == item5)
                            {
                                flag = item3 == item6;
                            }
                            else
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                // The final answer comes from ResolvedStationEqualsRest, which
                                // receives the same comparer.
                                return ResolvedStationEqualsRest(@this, obj, comp, null);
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
        return false;
    }
    
    /// <summary>
    /// Checks durationMs, isDoubleActuator, both names, confidence, finishProfile, footprintSize
    /// and layer. Doubles are compared so that NaN equals NaN. ResolvedStationEqualsFast calls it
    /// to finish its own chain.
    /// </summary>
    internal static bool ResolvedStationEqualsDefault(ResolvedStation @this, ResolvedStation obj, Unit unitVar)
    {
        if (@this.durationMs == obj.durationMs)
        {
            if (@this.isDoubleActuator == obj.isDoubleActuator)
            {
                if (string.Equals(@this.actionName, obj.actionName))
                {
                    if (string.Equals(@this.rearmName, obj.rearmName))
                    {
                        double confidence = @this.confidence;
                        double confidence2 = obj.confidence;
                        bool flag;
                        // Same NaN trace as the sizeZ check in EnvelopeSpecEqualsDefault: two NaN
                        // confidences match, but NaN against a number does not.
                        if (confidence == confidence2)
                        {
                            flag = true;
                        }
                        else if (confidence != confidence)
                        {
                            flag = !(confidence2 == confidence2);
                        }
                        else
                        {
                            flag = false;
                        }
                        if (flag)
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.finishProfile, obj.finishProfile))
                            {
                                // ER equality compares the footprint tuples by their items, with
                                // NaN matching NaN.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.footprintSize, obj.footprintSize))
                                {
                                    return string.Equals(@this.layer, obj.layer);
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
            return false;
        }
        return false;
    }
    
    /// <summary>
    /// Checks identity and placement (systemId, role, assetTypeId, tool, position, rawPosition,
    /// rotationDeg, scale) under NaN-equal rules. It then defers to ResolvedStationEqualsDefault
    /// for duration, flags, names and the other fields. label, rawTag and id are not compared.
    /// </summary>
    internal static bool ResolvedStationEqualsFast(ResolvedStation @this, ResolvedStation obj, Unit unitVar)
    {
        if (string.Equals(@this.systemId, obj.systemId))
        {
            if (string.Equals(@this.role, obj.role))
            {
                if (string.Equals(@this.assetTypeId, obj.assetTypeId))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.toolAssetTypeId, obj.toolAssetTypeId))
                    {
                        // The position and rawPosition tuples are compared with ER equality as
                        // whole tuples, not item by item as in ResolvedStationEqualsGeometry.
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.position, obj.position))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.rawPosition, obj.rawPosition))
                            {
                                double rotationDeg = @this.rotationDeg;
                                double rotationDeg2 = obj.rotationDeg;
                                bool flag;
                                if (rotationDeg == rotationDeg2)
                                {
                                    flag = true;
                                }
                                else if (rotationDeg != rotationDeg)
                                {
                                    flag = !(rotationDeg2 == rotationDeg2);
                                }
                                else
                                {
                                    flag = false;
                                }
                                if (flag)
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.scale, obj.scale))
                                    {
                                        // Equal placement only starts the answer. The remaining
                                        // fields decide it in ResolvedStationEqualsDefault.
                                        return ResolvedStationEqualsDefault(@this, obj, null);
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
                return false;
            }
            return false;
        }
        return false;
    }
    
    /// <summary>
    /// Orders safety zones by Id4, then Label2 with ordinal rules, then MinXValue. If those match,
    /// CompareSafetyZoneRest decides the order.
    /// </summary>
    internal static int CompareSafetyZone(SafetyZoneSpec @this, SafetyZoneSpec obj, Unit unitVar)
    {
        // A null obj returns 1 below, so any zone sorts after null.
        if (obj != null)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = string.CompareOrdinal(@this.Id4, obj.Id4);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = string.CompareOrdinal(@this.Label2, obj.Label2);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            int num3;
            double leftMinX = @this.MinXValue;
            double rightMinX = obj.MinXValue;
            int minXComparison;
            if (leftMinX < rightMinX)
            {
                minXComparison = -1;
            }
            else if (leftMinX > rightMinX)
            {
                minXComparison = 1;
            }
            else if (leftMinX == rightMinX)
            {
                minXComparison = 0;
            }
            else
            {
                // Only a NaN MinXValue reaches this call, and the default F# generic comparer
                // orders it.
                minXComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, leftMinX, rightMinX);
            }
            num3 = minXComparison;
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // CompareSafetyZoneRest compares the fields that remain after MinXValue.
            return CompareSafetyZoneRest(@this, obj, null);
        }
        return 1;
    }
    
    /// <summary>
    /// Same order as CompareSafetyZone, except that NaN MinXValues go to the caller's comparer. The
    /// null test uses obj, while the fields are read from objTemp, so objTemp must be non-null
    /// whenever obj is.
    /// </summary>
    internal static int CompareSafetyZoneWith(IComparer comp, SafetyZoneSpec @this, object obj, SafetyZoneSpec objTemp, Unit unitVar)
    {
        // The cast throws InvalidCastException if obj is a non-null object of another type. Null
        // passes the cast and leads to the return of 1.
        if (((SafetyZoneSpec)obj) != null)
        {
            int num = string.CompareOrdinal(@this.Id4, objTemp.Id4);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.Label2, objTemp.Label2);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3;
            double leftMinX = @this.MinXValue;
            double rightMinX = objTemp.MinXValue;
            int minXComparison;
            if (leftMinX < rightMinX)
            {
                minXComparison = -1;
            }
            else if (leftMinX > rightMinX)
            {
                minXComparison = 1;
            }
            else if (leftMinX == rightMinX)
            {
                minXComparison = 0;
            }
            else
            {
                minXComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, leftMinX, rightMinX);
            }
            num3 = minXComparison;
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // The caller's comparer is passed on, so the remaining double fields use the same NaN
            // ordering.
            return CompareSafetyZoneWithRest(comp, @this, objTemp, null);
        }
        return 1;
    }
    
    /// <summary>
    /// Passes through SceneCatalogData.Utf8NoBom and reads that property again on each access.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static UTF8Encoding Utf8Encoding => global::Serialization.SceneCatalogData.Utf8NoBom;
    
    /// <summary>
    /// Wraps the string as a JSON string value.
    /// </summary>
    internal static JsonNode jStr(string s) => JsonValue.Create(s);
    
    /// <summary>
    /// Wraps the int as a JSON number with no rounding, unlike jNum.
    /// </summary>
    internal static JsonNode ToJsonInt(int n) => JsonValue.Create(n);
    
    /// <summary>
    /// Rounds to 4 decimal places before wrapping, using Math.Round's default to-even mode. For
    /// example, 2.71828 becomes 2.7183, and 0.00001 becomes 0.
    /// </summary>
    internal static JsonNode jNum(double v) => JsonValue.Create(Math.Round(v, 4));
    
    internal static JsonNode jBool(bool b) => JsonValue.Create(b);
    
    /// <summary>
    /// Builds an object from (name, node) pairs in list order and returns an empty object for an
    /// empty list.
    /// </summary>
    internal static JsonObject jObj(FSharpList<Tuple<string, JsonNode>> pairs)
    {
        JsonObject jsonObject = new JsonObject();
        FSharpList<Tuple<string, JsonNode>> fsharpList = pairs;
        FSharpList<Tuple<string, JsonNode>> tailOrNull;
        // An F# list ends with a node whose TailOrNull is null. The loop therefore stops without
        // reading the empty node's head.
        while ((tailOrNull = fsharpList.TailOrNull) != null)
        {
            Tuple<string, JsonNode> headOrDefault = fsharpList.HeadOrDefault;
            // The indexer overwrites, so if a name appears twice the later pair's value wins. For
            // example, [("a", 1); ("a", 2)] yields {"a":2}.
            jsonObject[headOrDefault.Item1] = headOrDefault.Item2;
            fsharpList = tailOrNull;
        }
        return jsonObject;
    }

    /// <summary>
    /// Builds an array from the items in list order; an empty list gives an empty array.
    /// </summary>
    internal static JsonArray jArr(FSharpList<JsonNode> items)
    {
        JsonArray jsonArray = new JsonArray();
        foreach (JsonNode item in items)
        {
            // Add makes this array the node's parent. A node that already sits inside another
            // JsonObject or JsonArray cannot be added until it is removed from there.
            jsonArray.Add(item);
        }
        return jsonArray;
    }
}
