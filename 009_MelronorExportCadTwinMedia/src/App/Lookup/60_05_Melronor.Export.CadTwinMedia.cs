/*
 * Supplies the ordering, equality and hash helpers for the scene export types SceneVector3,
 * SceneQuaternion, SceneInstance, SceneLedger and WorkIoFacts, plus a few shared preset values.
 * Each helper takes its values as plain arguments and ignores a trailing F# unit. The Compare
 * methods are lexicographic: they test one field, return the first nonzero result, and move to the
 * next field only on a tie, so the field order inside each method sets the precedence. Every
 * Compare has a With twin that takes the caller's IComparer in place of F# GenericComparer, and
 * the ledger comparisons rank the strings and instances first before handing the remaining fields
 * to CompareLedger or CompareLedgerWith. The hash methods fold field hashes with one shared mixing
 * step, and a static constructor fills the readonly fields before any member is used.
 */
using System;

namespace App.Lookup
{
    /// <summary>
    /// Apart from the static fields at the end, the helpers keep no state: each reads only its
    /// arguments and, for ordering, F# GenericComparer, a supplied comparer or
    /// StringComparer.Ordinal.
    /// </summary>
    internal static class SceneOrdering
    {
        /// <summary>
        /// Orders two vectors by X, then Y, then Z, and uses F# GenericComparer only for pairs the
        /// plain double tests cannot rank. For (1, 2, 3) against (1, 5, 0), X ties at 0, Y gives 2
        /// &lt; 5 and -1 is returned, so Z is never read.
        /// </summary>
        internal static int CompareVector3(global::Melronor.Export.CadTwinMedia.SceneVector3 @this, global::Melronor.Export.CadTwinMedia.SceneVector3 obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            double x = @this.X;
            double y = obj.X;
            int xDone;
            // When either value is NaN, all three tests are false, so only that case reaches the
            // generic comparer. Ordinary numbers are always ranked by the direct tests.
            if (x < y) xDone = -1;
            else if (x > y) xDone = 1;
            else if (x == y) xDone = 0;
            else xDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            result = xDone;
            // A nonzero result settles the order at once; only an exact tie on X lets Y be read.
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            // Second key, reached only after X tied; x and y are reused for the new field.
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            x = @this.Y;
            y = obj.Y;
            int yDone;
            if (x < y) yDone = -1;
            else if (x > y) yDone = 1;
            else if (x == y) yDone = 0;
            else yDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            int eDone = yDone;
            // A Y difference decides the order; a Y tie falls through to Z.
            if (eDone < 0)
            {
                return eDone;
            }
            else
            {
                if (eDone > 0)
                {
                    return eDone;
                }
            }
            // Z is the last key, so its result is returned directly, including 0 when all three
            // fields match.
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            x = @this.Z;
            y = obj.Z;
            {
                if (x < y)
                {
                    return -1;
                }
                else
                {
                    if (x > y)
                    {
                        return 1;
                    }
                    else
                    {
                        if (x == y)
                        {
                            return 0;
                        }
                        else
                        {
                            // Reached only when one or both Z values are NaN.
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same X, Y, Z order as CompareVector3, but the NaN fallback uses the comparer passed by
        /// the caller instead of GenericComparer. The caller's comparer therefore affects only
        /// pairs that contain NaN; every other pair ranks the same as in CompareVector3.
        /// </summary>
        internal static int CompareVector3With(global::System.Collections.IComparer comp, global::Melronor.Export.CadTwinMedia.SceneVector3 @this, global::Melronor.Export.CadTwinMedia.SceneVector3 objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            double x = @this.X;
            double y = objTemp.X;
            int xDone;
            // comp is consulted here only when a NaN is involved; numbers that compare normally
            // never reach it.
            if (x < y) xDone = -1;
            else if (x > y) xDone = 1;
            else if (x == y) xDone = 0;
            else xDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            result = xDone;
            // The first nonzero result ends the comparison; 0 moves on to Y.
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            // Second key, read only after an X tie.
            x = @this.Y;
            y = objTemp.Y;
            int yDone;
            if (x < y) yDone = -1;
            else if (x > y) yDone = 1;
            else if (x == y) yDone = 0;
            else yDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            int eDone = yDone;
            // A Y difference is returned as is; a tie leaves Z to decide.
            if (eDone < 0)
            {
                return eDone;
            }
            else
            {
                if (eDone > 0)
                {
                    return eDone;
                }
            }
            // Z is the final key and returns its own three-way result.
            x = @this.Z;
            y = objTemp.Z;
            {
                if (x < y)
                {
                    return -1;
                }
                else
                {
                    if (x > y)
                    {
                        return 1;
                    }
                    else
                    {
                        if (x == y)
                        {
                            return 0;
                        }
                        else
                        {
                            // Only pairs with a NaN Z value get here, ranked by the supplied
                            // comparer.
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders quaternions lexicographically by QY, then QZ, then QW, with the same direct
        /// double tests and NaN fallback as CompareVector3. For (QY, QZ, QW) = (0, 1, 0) against
        /// (0, 0, 1), QY ties, QZ gives 1 &gt; 0 and 1 is returned before QW is read.
        /// </summary>
        internal static int CompareQuaternion(global::Melronor.Export.CadTwinMedia.SceneQuaternion @this, global::Melronor.Export.CadTwinMedia.SceneQuaternion obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            double x = @this.QY;
            double y = obj.QY;
            int xDone;
            // Same three-way test as for vectors: GenericComparer sees a pair only when NaN makes
            // all three tests false.
            if (x < y) xDone = -1;
            else if (x > y) xDone = 1;
            else if (x == y) xDone = 0;
            else xDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            result = xDone;
            // A QY difference settles the order; only a tie reaches QZ.
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            // QZ is the second key.
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            x = @this.QZ;
            y = obj.QZ;
            int yDone;
            if (x < y) yDone = -1;
            else if (x > y) yDone = 1;
            else if (x == y) yDone = 0;
            else yDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            int eDone = yDone;
            // A QZ difference is returned; a tie leaves QW to decide.
            if (eDone < 0)
            {
                return eDone;
            }
            else
            {
                if (eDone > 0)
                {
                    return eDone;
                }
            }
            // QW is the last key, and its result, including 0 for a full tie, is the method's
            // result.
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            x = @this.QW;
            y = obj.QW;
            {
                if (x < y)
                {
                    return -1;
                }
                else
                {
                    if (x > y)
                    {
                        return 1;
                    }
                    else
                    {
                        if (x == y)
                        {
                            return 0;
                        }
                        else
                        {
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Caller-comparer twin of CompareQuaternion: same QY, QZ, QW order, with comp used only in
        /// the NaN branches.
        /// </summary>
        internal static int CompareQuaternionWith(global::System.Collections.IComparer comp, global::Melronor.Export.CadTwinMedia.SceneQuaternion @this, global::Melronor.Export.CadTwinMedia.SceneQuaternion objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            double x = @this.QY;
            double y = objTemp.QY;
            int xDone;
            if (x < y) xDone = -1;
            else if (x > y) xDone = 1;
            else if (x == y) xDone = 0;
            else xDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            result = xDone;
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            // Second key, read only after QY tied.
            x = @this.QZ;
            y = objTemp.QZ;
            int yDone;
            if (x < y) yDone = -1;
            else if (x > y) yDone = 1;
            else if (x == y) yDone = 0;
            else yDone = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
            int eDone = yDone;
            if (eDone < 0)
            {
                return eDone;
            }
            else
            {
                if (eDone > 0)
                {
                    return eDone;
                }
            }
            // Final key; its three-way result is returned directly.
            x = @this.QW;
            y = objTemp.QW;
            {
                if (x < y)
                {
                    return -1;
                }
                else
                {
                    if (x > y)
                    {
                        return 1;
                    }
                    else
                    {
                        if (x == y)
                        {
                            return 0;
                        }
                        else
                        {
                            // Only a NaN on either side of QW reaches the supplied comparer.
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests QX, QY, QZ and QW in that order and stops at the first mismatch. A component
        /// counts as equal when the doubles are == or when both are NaN, so a quaternion holding
        /// NaN still equals a copy of itself, which plain == on doubles would reject.
        /// </summary>
        internal static bool EqualsQuaternion(global::Melronor.Export.CadTwinMedia.SceneQuaternion @this, global::Melronor.Export.CadTwinMedia.SceneQuaternion obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            double x = @this.QX;
            double y = obj.QX;
            bool equalsResult;
            if (x == y)
            {
                equalsResult = true;
            }
            else
            {
                // x != x holds only when x is NaN, and equality then requires y to be NaN too. NaN
                // against NaN gives true; NaN against 0 gives false.
                if (x != x)
                {
                    equalsResult = y != y;
                }
                else
                {
                    // x is an ordinary number unequal to y. This includes y being NaN: for x = 0
                    // and y = NaN, both tests above are false and the result is false.
                    equalsResult = false;
                }
            }
            // Later components are read only once the earlier ones match, so the first difference
            // returns false straight away.
            if (equalsResult)
            {
                x = @this.QY;
                y = obj.QY;
                bool equalsResult1;
                if (x == y)
                {
                    equalsResult1 = true;
                }
                else
                {
                    if (x != x)
                    {
                        equalsResult1 = y != y;
                    }
                    else
                    {
                        equalsResult1 = false;
                    }
                }
                // QZ is checked only when QX and QY both matched.
                if (equalsResult1)
                {
                    x = @this.QZ;
                    y = obj.QZ;
                    bool equalsResult2;
                    if (x == y)
                    {
                        equalsResult2 = true;
                    }
                    else
                    {
                        if (x != x)
                        {
                            equalsResult2 = y != y;
                        }
                        else
                        {
                            equalsResult2 = false;
                        }
                    }
                    if (equalsResult2)
                    {
                        x = @this.QW;
                        y = obj.QW;
                        // QW is last, so its equality outcome is returned directly.
                        if (x == y)
                        {
                            return true;
                        }
                        else
                        {
                            if (x != x)
                            {
                                return y != y;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders instances by halfExtentsOptValue, then massKgOptValue, then anchorBoltsOptValue
        /// through F# generic comparison of the option values. It then ranks by
        /// sourceBindingVerifiedValue and finally by placementBasisValue with ordinal string
        /// comparison. Each key is read only if every earlier key tied.
        /// </summary>
        internal static int CompareInstance(global::Melronor.Export.CadTwinMedia.SceneInstance @this, global::Melronor.Export.CadTwinMedia.SceneInstance obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // The whole option is handed to F# generic comparison, so the case where one or both
            // sides have no value is ranked there and not by this method.
            int result = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneVector3>>(global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer, @this.halfExtentsOptValue, obj.halfExtentsOptValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            // Mass is the second key and follows the same option comparison.
            int result1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer, @this.massKgOptValue, obj.massKgOptValue);
            if (result1 < 0)
            {
                return result1;
            }
            else
            {
                if (result1 > 0)
                {
                    return result1;
                }
            }
            // Anchor bolt counts are the third key.
            int result2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer, @this.anchorBoltsOptValue, obj.anchorBoltsOptValue);
            if (result2 < 0)
            {
                return result2;
            }
            else
            {
                if (result2 > 0)
                {
                    return result2;
                }
            }
            System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            bool x = @this.sourceBindingVerifiedValue;
            bool y = obj.sourceBindingVerifiedValue;
            // The flags map to 0 and 1 and are subtracted, so false sorts before true: false
            // against true gives -1, true against false gives 1, and equal flags give 0 and fall
            // through.
            int num = (x ? 1 : 0) - (y ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            else
            {
                if (num > 0)
                {
                    return num;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            // Ordinal comparison compares UTF-16 code units with no culture or case folding, and a
            // null string sorts before any non-null one. Only the sign of the result carries
            // meaning.
            global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
            return stringComparer.Compare(@this.placementBasisValue, obj.placementBasisValue);
        }

        /// <summary>
        /// Twin of CompareInstance that passes the caller's comparer into the three option
        /// comparisons. The boolean and ordinal string keys ignore comp, so they rank the same
        /// under any comparer.
        /// </summary>
        internal static int CompareInstanceWith(global::System.Collections.IComparer comp, global::Melronor.Export.CadTwinMedia.SceneInstance @this, global::Melronor.Export.CadTwinMedia.SceneInstance objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // comp, not GenericComparer, is handed to the option comparison here and for the next
            // two keys.
            int result = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneVector3>>(comp, @this.halfExtentsOptValue, objTemp.halfExtentsOptValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            int result1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, @this.massKgOptValue, objTemp.massKgOptValue);
            if (result1 < 0)
            {
                return result1;
            }
            else
            {
                if (result1 > 0)
                {
                    return result1;
                }
            }
            int result2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.anchorBoltsOptValue, objTemp.anchorBoltsOptValue);
            if (result2 < 0)
            {
                return result2;
            }
            else
            {
                if (result2 > 0)
                {
                    return result2;
                }
            }
            bool x = @this.sourceBindingVerifiedValue;
            bool y = objTemp.sourceBindingVerifiedValue;
            // Same boolean ranking as in CompareInstance: false before true, with the result
            // always -1, 0 or 1.
            int num = (x ? 1 : 0) - (y ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            else
            {
                if (num > 0)
                {
                    return num;
                }
            }
            global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
            // Last key; the ordinal result is returned as is.
            return stringComparer.Compare(@this.placementBasisValue, objTemp.placementBasisValue);
        }

        /// <summary>
        /// Ranks ledgers by PlacedAabbValue, PhysicalAssetIdsValue, PhysicalMassKgValue,
        /// PhysicalAnchorBoltsValue and DiagnosticsValue, in that order, all through F# generic
        /// comparison with GenericComparer. The string fields and instances are handled by
        /// CompareLedgerByStrings, which calls this method only after they tie.
        /// </summary>
        internal static int CompareLedger(global::Melronor.Export.CadTwinMedia.SceneLedger @this, global::Melronor.Export.CadTwinMedia.SceneLedger obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneAabb>>(global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer, @this.PlacedAabbValue, obj.PlacedAabbValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0001 = @this.PhysicalAssetIdsValue;
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0002 = obj.PhysicalAssetIdsValue;
            // The asset id lists are compared as whole F# lists, which F# orders element by
            // element, so the order of ids inside each list affects the result.
            int result1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(comp, source_tag_0001, source_tag_0002);
            if (result1 < 0)
            {
                return result1;
            }
            else
            {
                if (result1 > 0)
                {
                    return result1;
                }
            }
            // Mass is compared only after the box and asset ids tied.
            int result2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer, @this.PhysicalMassKgValue, obj.PhysicalMassKgValue);
            if (result2 < 0)
            {
                return result2;
            }
            else
            {
                if (result2 > 0)
                {
                    return result2;
                }
            }
            int result3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer, @this.PhysicalAnchorBoltsValue, obj.PhysicalAnchorBoltsValue);
            if (result3 < 0)
            {
                return result3;
            }
            else
            {
                if (result3 > 0)
                {
                    return result3;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0003 = @this.DiagnosticsValue;
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0004 = obj.DiagnosticsValue;
            // Diagnostics is the last key, and its list comparison result is returned directly.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(comp, source_tag_0003, source_tag_0004);
        }

        /// <summary>
        /// Full ledger ordering: SceneIdValue, CoordinateProfileValue and ModeValue by ordinal
        /// string comparison, then InstancesValue as an F# list, and only when all of these tie,
        /// the remaining fields through CompareLedger. Ledgers with scene ids a and b return a
        /// negative number at the first step without reading anything else.
        /// </summary>
        internal static int CompareLedgerByStrings(global::Melronor.Export.CadTwinMedia.SceneLedger @this, global::Melronor.Export.CadTwinMedia.SceneLedger obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
            // Ordinal comparison: null sorts first, and case and culture are not folded, so upper-
            // and lower-case ids rank apart.
            result = stringComparer.Compare(@this.SceneIdValue, obj.SceneIdValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer1 = global::System.StringComparer.@Ordinal;
            // The coordinate profile breaks ties on scene id.
            int num = stringComparer1.Compare(@this.CoordinateProfileValue, obj.CoordinateProfileValue);
            if (num < 0)
            {
                return num;
            }
            else
            {
                if (num > 0)
                {
                    return num;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer2 = global::System.StringComparer.@Ordinal;
            // Mode breaks ties on scene id and profile.
            int num1 = stringComparer2.Compare(@this.ModeValue, obj.ModeValue);
            if (num1 < 0)
            {
                return num1;
            }
            else
            {
                if (num1 > 0)
                {
                    return num1;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance> source_tag_0001 = @this.InstancesValue;
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance> source_tag_0002 = obj.InstancesValue;
            // Instance lists are compared element by element through F# generic list comparison,
            // after all three strings tied.
            int result1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance>>(comp, source_tag_0001, source_tag_0002);
            if (result1 < 0)
            {
                return result1;
            }
            else
            {
                if (result1 > 0)
                {
                    return result1;
                }
            }
            // F# represents the unit value as null, so null is passed for the ignored unit
            // argument; CompareLedger supplies the remaining five keys.
            return CompareLedger(@this, obj, null);
        }

        /// <summary>
        /// Caller-comparer twin of CompareLedger: the same five keys in the same order, with comp
        /// handed to every generic comparison in place of GenericComparer.
        /// </summary>
        internal static int CompareLedgerWith(global::System.Collections.IComparer comp, global::Melronor.Export.CadTwinMedia.SceneLedger @this, global::Melronor.Export.CadTwinMedia.SceneLedger objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneAabb>>(comp, @this.PlacedAabbValue, objTemp.PlacedAabbValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0001 = @this.PhysicalAssetIdsValue;
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0002 = objTemp.PhysicalAssetIdsValue;
            // Asset id lists are still compared element by element, now through the supplied
            // comparer.
            int result1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(comp, source_tag_0001, source_tag_0002);
            if (result1 < 0)
            {
                return result1;
            }
            else
            {
                if (result1 > 0)
                {
                    return result1;
                }
            }
            int result2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, @this.PhysicalMassKgValue, objTemp.PhysicalMassKgValue);
            if (result2 < 0)
            {
                return result2;
            }
            else
            {
                if (result2 > 0)
                {
                    return result2;
                }
            }
            int result3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.PhysicalAnchorBoltsValue, objTemp.PhysicalAnchorBoltsValue);
            if (result3 < 0)
            {
                return result3;
            }
            else
            {
                if (result3 > 0)
                {
                    return result3;
                }
            }
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0003 = @this.DiagnosticsValue;
            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0004 = objTemp.DiagnosticsValue;
            // Final key; the diagnostics list comparison is the result when everything before it
            // tied.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(comp, source_tag_0003, source_tag_0004);
        }

        /// <summary>
        /// Ledger comparison against a boxed argument: obj is only null-checked and cast, while
        /// every field is read from objTemp. A null obj returns 1. Otherwise SceneIdValue,
        /// CoordinateProfileValue and ModeValue are compared ordinally, InstancesValue with comp,
        /// and ties go to CompareLedgerWith, the same key order as CompareLedgerByStrings but with
        /// a supplied comparer.
        /// </summary>
        internal static int CompareLedgerBoxed(global::System.Collections.IComparer comp, global::Melronor.Export.CadTwinMedia.SceneLedger @this, object obj, global::Melronor.Export.CadTwinMedia.SceneLedger objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // The C# cast throws InvalidCastException when obj is a non-null object of another
            // type, so only null or a SceneLedger gets past this line.
            if ((global::Melronor.Export.CadTwinMedia.SceneLedger)obj != null)
            {
                int result;
                global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
                // The string keys use ordinal comparison whatever comp is supplied.
                result = stringComparer.Compare(@this.SceneIdValue, objTemp.SceneIdValue);
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                }
                global::System.StringComparer stringComparer1 = global::System.StringComparer.@Ordinal;
                int num = stringComparer1.Compare(@this.CoordinateProfileValue, objTemp.CoordinateProfileValue);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                }
                global::System.StringComparer stringComparer2 = global::System.StringComparer.@Ordinal;
                int num1 = stringComparer2.Compare(@this.ModeValue, objTemp.ModeValue);
                if (num1 < 0)
                {
                    return num1;
                }
                else
                {
                    if (num1 > 0)
                    {
                        return num1;
                    }
                }
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance> source_tag_0001 = @this.InstancesValue;
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance> source_tag_0002 = objTemp.InstancesValue;
                // Only this list comparison and the delegated tail use comp.
                int result1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance>>(comp, source_tag_0001, source_tag_0002);
                if (result1 < 0)
                {
                    return result1;
                }
                else
                {
                    if (result1 > 0)
                    {
                        return result1;
                    }
                }
                // All leading keys tied, so the five remaining fields decide.
                return CompareLedgerWith(comp, @this, objTemp, null);
            }
            else
            {
                // A null argument ranks below any ledger, so this ledger reports greater.
                return 1;
            }
        }

        /// <summary>
        /// Folds nine field hashes into one int, starting from 0 and walking the fields from
        /// DiagnosticsValue back to SceneIdValue. Each step computes the same constant plus the
        /// field hash plus (num &lt;&lt; 6) + (num &gt;&gt; 2), so every earlier result is carried
        /// into the later ones and the field order changes the outcome. Lists and options are
        /// hashed with comp; the three strings use their own GetHashCode, with null counting as 0.
        /// </summary>
        internal static int HashLedgerWith(global::System.Collections.IEqualityComparer comp, global::Melronor.Export.CadTwinMedia.SceneLedger @this, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int num = 0;
            // With num = 0 both shifts are 0, so this first step is the constant plus the
            // diagnostics list hash. A list hash of 5 gives -1640531527 + 5 = -1640531522.
            num = -1640531527 + (@this.DiagnosticsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            // Each later step mixes in the running value: num << 6 multiplies it by 64 and drops
            // high bits, and num >> 2 is an arithmetic shift that keeps the sign of a negative
            // num.
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.PhysicalAnchorBoltsValue) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, @this.PhysicalMassKgValue) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.PhysicalAssetIdsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneAabb>>(comp, @this.PlacedAabbValue) + ((num << 6) + (num >> 2)));
            // The instance list hash goes through the list's own comparer-aware GetHashCode, the
            // same form used for diagnostics and asset ids.
            num = -1640531527 + (@this.InstancesValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            int num1 = -1640531527;
            string text = @this.ModeValue;
            int value;
            // A null Mode contributes 0 instead of calling GetHashCode on null.
            if (text == null)
            {
                value = 0;
            }
            else
            {
                // The cast to object calls string's own GetHashCode, so the string fields ignore
                // comp completely.
                value = ((object)text).GetHashCode();
            }
            num = num1 + (value + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string text1 = @this.CoordinateProfileValue;
            int value1;
            if (text1 == null)
            {
                value1 = 0;
            }
            else
            {
                value1 = ((object)text1).GetHashCode();
            }
            // The coordinate profile is mixed in after Mode, carrying every earlier field's
            // contribution.
            num = num2 + (value1 + ((num << 6) + (num >> 2)));
            int num3 = -1640531527;
            string text2 = @this.SceneIdValue;
            int value2;
            if (text2 == null)
            {
                value2 = 0;
            }
            else
            {
                value2 = ((object)text2).GetHashCode();
            }
            // The SceneId step is last, and its result is returned with no further mixing.
            return num3 + (value2 + ((num << 6) + (num >> 2)));
        }

        /// <summary>
        /// Equality with a caller-supplied comparer: CoordinateProfileValue and ModeValue must
        /// match ordinally, then InstancesValue, PlacedAabbValue, PhysicalAssetIdsValue,
        /// PhysicalMassKgValue, PhysicalAnchorBoltsValue and DiagnosticsValue are checked with
        /// comp, stopping at the first difference. Ordinal Equals treats two nulls as equal and
        /// null against a string as unequal.
        /// </summary>
        internal static bool EqualsLedgerWith(global::Melronor.Export.CadTwinMedia.SceneLedger @this, global::Melronor.Export.CadTwinMedia.SceneLedger obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
            if (stringComparer.Equals(@this.CoordinateProfileValue, obj.CoordinateProfileValue))
            {
                global::System.StringComparer stringComparer1 = global::System.StringComparer.@Ordinal;
                if (stringComparer1.Equals(@this.ModeValue, obj.ModeValue))
                {
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance> source_tag_0001 = @this.InstancesValue;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance> source_tag_0002 = obj.InstancesValue;
                    // The F# list Equals overload that takes comp compares the elements pairwise
                    // with that comparer, so lists of different length are unequal.
                    if (source_tag_0001.Equals(source_tag_0002, comp))
                    {
                        // The optional placed box is compared with comp, including the case where
                        // one or both sides have no value.
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneAabb>>(comp, @this.PlacedAabbValue, obj.PlacedAabbValue))
                        {
                            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0003 = @this.PhysicalAssetIdsValue;
                            global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0004 = obj.PhysicalAssetIdsValue;
                            if (source_tag_0003.Equals(source_tag_0004, comp))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, @this.PhysicalMassKgValue, obj.PhysicalMassKgValue))
                                {
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.PhysicalAnchorBoltsValue, obj.PhysicalAnchorBoltsValue))
                                    {
                                        global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0005 = @this.DiagnosticsValue;
                                        global::Microsoft.FSharp.Collections.FSharpList<string> source_tag_0006 = obj.DiagnosticsValue;
                                        // Diagnostics is last, so its list equality is the
                                        // method's result.
                                        return source_tag_0005.Equals(source_tag_0006, comp);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Equality without an external comparer. A null obj gives false. Otherwise SceneIdValue,
        /// CoordinateProfileValue and ModeValue must match ordinally, and the instances, placed
        /// box, asset ids, mass, anchor bolts and diagnostics must be equal under F# ER generic
        /// equality. Each check runs only after all earlier ones pass.
        /// </summary>
        internal static bool EqualsLedger(global::Melronor.Export.CadTwinMedia.SceneLedger @this, global::Melronor.Export.CadTwinMedia.SceneLedger obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // A null argument is unequal to any ledger, so the field reads below only run against
            // a real object.
            if ((global::Melronor.Export.CadTwinMedia.SceneLedger)obj != null)
            {
                global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
                if (stringComparer.Equals(@this.SceneIdValue, obj.SceneIdValue))
                {
                    global::System.StringComparer stringComparer1 = global::System.StringComparer.@Ordinal;
                    if (stringComparer1.Equals(@this.CoordinateProfileValue, obj.CoordinateProfileValue))
                    {
                        global::System.StringComparer stringComparer2 = global::System.StringComparer.@Ordinal;
                        if (stringComparer2.Equals(@this.ModeValue, obj.ModeValue))
                        {
                            // GenericEqualityERIntrinsic is the F# equivalence-relation form of
                            // structural equality, applied here to the whole instance list and in
                            // the checks that follow to the options and string lists.
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.CadTwinMedia.SceneInstance>>(@this.InstancesValue, obj.InstancesValue))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.CadTwinMedia.SceneAabb>>(@this.PlacedAabbValue, obj.PlacedAabbValue))
                                {
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(@this.PhysicalAssetIdsValue, obj.PhysicalAssetIdsValue))
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(@this.PhysicalMassKgValue, obj.PhysicalMassKgValue))
                                        {
                                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(@this.PhysicalAnchorBoltsValue, obj.PhysicalAnchorBoltsValue))
                                            {
                                                // The diagnostics comparison is the last check and
                                                // decides the result.
                                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(@this.DiagnosticsValue, obj.DiagnosticsValue);
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders facts by five strings with ordinal comparison: ActuatorOutputValue,
        /// SensorBasisValue, ActuatorBasisValue, CoreSensorSymbolValue, then
        /// CoreActuatorSymbolValue. If ActuatorOutputValue ties and SensorBasisValue is A against
        /// B, a negative value is returned at the second step.
        /// </summary>
        internal static int CompareWorkIoFacts(global::Melronor.Export.CadTwinMedia.WorkIoFacts @this, global::Melronor.Export.CadTwinMedia.WorkIoFacts obj, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
            // Ordinal results can be any negative or positive int, not only -1 or 1, so the checks
            // below and any caller test only the sign.
            result = stringComparer.Compare(@this.ActuatorOutputValue, obj.ActuatorOutputValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer1 = global::System.StringComparer.@Ordinal;
            // Second key, read only after the actuator output tied.
            int num = stringComparer1.Compare(@this.SensorBasisValue, obj.SensorBasisValue);
            if (num < 0)
            {
                return num;
            }
            else
            {
                if (num > 0)
                {
                    return num;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer2 = global::System.StringComparer.@Ordinal;
            int num1 = stringComparer2.Compare(@this.ActuatorBasisValue, obj.ActuatorBasisValue);
            if (num1 < 0)
            {
                return num1;
            }
            else
            {
                if (num1 > 0)
                {
                    return num1;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer3 = global::System.StringComparer.@Ordinal;
            // The core sensor symbol is compared only when the first three strings matched.
            int num2 = stringComparer3.Compare(@this.CoreSensorSymbolValue, obj.CoreSensorSymbolValue);
            if (num2 < 0)
            {
                return num2;
            }
            else
            {
                if (num2 > 0)
                {
                    return num2;
                }
            }
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.@GenericComparer;
            global::System.StringComparer stringComparer4 = global::System.StringComparer.@Ordinal;
            // Last key; its ordinal result is returned unchanged, with null sorting before any
            // string.
            return stringComparer4.Compare(@this.CoreActuatorSymbolValue, obj.CoreActuatorSymbolValue);
        }

        /// <summary>
        /// Same five ordinal keys in the same order as CompareWorkIoFacts, so both methods give the
        /// same result for any pair.
        /// </summary>
        internal static int CompareWorkIoFactsOrdinal(global::Melronor.Export.CadTwinMedia.WorkIoFacts @this, global::Melronor.Export.CadTwinMedia.WorkIoFacts objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            global::System.StringComparer stringComparer = global::System.StringComparer.@Ordinal;
            result = stringComparer.Compare(@this.ActuatorOutputValue, objTemp.ActuatorOutputValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
            }
            global::System.StringComparer stringComparer1 = global::System.StringComparer.@Ordinal;
            int num = stringComparer1.Compare(@this.SensorBasisValue, objTemp.SensorBasisValue);
            if (num < 0)
            {
                return num;
            }
            else
            {
                if (num > 0)
                {
                    return num;
                }
            }
            global::System.StringComparer stringComparer2 = global::System.StringComparer.@Ordinal;
            int num1 = stringComparer2.Compare(@this.ActuatorBasisValue, objTemp.ActuatorBasisValue);
            if (num1 < 0)
            {
                return num1;
            }
            else
            {
                if (num1 > 0)
                {
                    return num1;
                }
            }
            global::System.StringComparer stringComparer3 = global::System.StringComparer.@Ordinal;
            int num2 = stringComparer3.Compare(@this.CoreSensorSymbolValue, objTemp.CoreSensorSymbolValue);
            if (num2 < 0)
            {
                return num2;
            }
            else
            {
                if (num2 > 0)
                {
                    return num2;
                }
            }
            global::System.StringComparer stringComparer4 = global::System.StringComparer.@Ordinal;
            // The final ordinal result is returned as is.
            return stringComparer4.Compare(@this.CoreActuatorSymbolValue, objTemp.CoreActuatorSymbolValue);
        }

        /// <summary>
        /// Mixes six string hashes, from CoreActuatorSymbolValue through SensorInputValue, with the
        /// same step as HashLedgerWith. Each null string contributes 0, and the order matters
        /// because every step shifts the running value before adding the next hash.
        /// </summary>
        internal static int HashWorkIoFacts(global::Melronor.Export.CadTwinMedia.WorkIoFacts @this, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            int num = 0;
            int num1 = -1640531527;
            string text = @this.CoreActuatorSymbolValue;
            int value;
            if (text == null)
            {
                value = 0;
            }
            else
            {
                value = ((object)text).GetHashCode();
            }
            // With num = 0 this first step is just the constant plus the string's hash.
            num = num1 + (value + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string text1 = @this.CoreSensorSymbolValue;
            int value1;
            if (text1 == null)
            {
                value1 = 0;
            }
            else
            {
                value1 = ((object)text1).GetHashCode();
            }
            num = num2 + (value1 + ((num << 6) + (num >> 2)));
            int num3 = -1640531527;
            string text2 = @this.ActuatorBasisValue;
            int value2;
            if (text2 == null)
            {
                value2 = 0;
            }
            else
            {
                value2 = ((object)text2).GetHashCode();
            }
            // Each step adds the running value times 64 and its arithmetic shift right by 2 to the
            // next field's hash.
            num = num3 + (value2 + ((num << 6) + (num >> 2)));
            int num4 = -1640531527;
            string text3 = @this.SensorBasisValue;
            int value3;
            if (text3 == null)
            {
                value3 = 0;
            }
            else
            {
                value3 = ((object)text3).GetHashCode();
            }
            num = num4 + (value3 + ((num << 6) + (num >> 2)));
            int num5 = -1640531527;
            string text4 = @this.ActuatorOutputValue;
            int value4;
            if (text4 == null)
            {
                value4 = 0;
            }
            else
            {
                value4 = ((object)text4).GetHashCode();
            }
            num = num5 + (value4 + ((num << 6) + (num >> 2)));
            int num6 = -1640531527;
            string text5 = @this.SensorInputValue;
            int value5;
            if (text5 == null)
            {
                value5 = 0;
            }
            else
            {
                value5 = ((object)text5).GetHashCode();
            }
            // SensorInputValue is mixed in last and the result is returned.
            return num6 + (value5 + ((num << 6) + (num >> 2)));
        }

        /// <summary>
        /// Preset scale values, set in the static constructor to the ascending list 10, 20, 25, 50,
        /// 100, 200, 500, 1000. F# lists are immutable, so readonly fixes the whole contents.
        /// </summary>
        internal static readonly global::Microsoft.FSharp.Collections.FSharpList<int> PresetScales;
        /// <summary>
        /// Shared reference to CultureInfo.InvariantCulture, whose number formats do not change
        /// with the machine's locale.
        /// </summary>
        internal static readonly global::System.Globalization.CultureInfo InvariantFormat;
        /// <summary>
        /// Quaternion built from the arguments (0, 0, 0, 1) in the static constructor.
        /// </summary>
        internal static readonly global::Melronor.Export.CadTwinMedia.SceneQuaternion IdentityRotation;
        /// <summary>
        /// Vector built from (1, 1, 1) in the static constructor.
        /// </summary>
        internal static readonly global::Melronor.Export.CadTwinMedia.SceneVector3 UnitScale;
        /// <summary>
        /// Mutable static int. No code shown assigns it, so it starts at the default 0, and unlike
        /// the fields above it is not readonly.
        /// </summary>
        internal static int SharedCounter;
        /// <summary>
        /// Runs once, before the first access to any static member of the class, so the readonly
        /// fields are set before any reader sees them.
        /// </summary>
        static SceneOrdering()
        {
            // Cons prepends, so the innermost call supplies the tail: the list is built outward
            // from Empty and reads 10 first and 1000 last.
            PresetScales = global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(10, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(20, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(25, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(50, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(100, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(200, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(500, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(1000, global::Microsoft.FSharp.Collections.FSharpList<int>.Empty))))))));
            InvariantFormat = global::System.Globalization.CultureInfo.@InvariantCulture;
            IdentityRotation = new global::Melronor.Export.CadTwinMedia.SceneQuaternion(0, 0, 0, 1);
            UnitScale = new global::Melronor.Export.CadTwinMedia.SceneVector3(1, 1, 1);
        }
    }
}
