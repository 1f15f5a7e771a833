/*
 * Provides the helpers behind ordering, equality and hashing of several XGT record types, plus the
 * mappings between an XGT data size and its wire type code, bit and byte widths and one-letter
 * specifier. The header-diagnostic comparisons form a chain: the leading-fields compare hands off
 * to the flags compare, which hands off to the bytes-and-text compare. A partial result travels
 * down the chain as the argument n, and a positive n ends the chain at once. The hashes fold
 * fields into one int with a fixed additive constant and shift mixing, and a null string adds 0.
 * The five regex properties return the address patterns held by PlantFeatures.XgtAddressPatterns
 * on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class XgtFieldbus
    {
        /// <summary>
        ///     Compares two XGT scalar values by kind first, then by payload.
        /// </summary>
        internal static int CompareScalarValues(XgtScalarValue @this, XgtScalarValue obj, Unit unitVar = null)
        {
            // A null obj sorts before any value, so the result is 1 and no kind test runs.
            if (obj != null)
            {
                // Ranks each kind for ordering across kinds: XgtRealVal is 2, XgtIntVal is 1 and
                // every other kind is 0. The same ranking is applied to obj on the next line.
                int num = ((@this is XgtScalarValue.XgtRealVal) ? 2 : ((@this is XgtScalarValue.XgtIntVal) ? 1 : 0));
                int num2 = ((obj is XgtScalarValue.XgtRealVal) ? 2 : ((obj is XgtScalarValue.XgtIntVal) ? 1 : 0));
                // Payloads are compared only when both values are the same kind, so the casts
                // below cannot meet a mixed pair.
                if (num == num2)
                {
                    if (@this is XgtScalarValue.XgtIntVal)
                    {
                        XgtScalarValue.XgtIntVal xgtIntVal = (XgtScalarValue.XgtIntVal)@this;
                        XgtScalarValue.XgtIntVal xgtIntVal2 = (XgtScalarValue.XgtIntVal)obj;
                        int item3 = xgtIntVal.item;
                        int item4 = xgtIntVal2.item;
                        // Yields -1, 0 or 1 with no subtraction, so extreme values cannot overflow
                        // the way item3 - item4 could; for example 5 against 9 gives 0 - 1 = -1.
                        return ((item3 > item4) ? 1 : 0) - ((item3 < item4) ? 1 : 0);
                    }

                    if (@this is XgtScalarValue.XgtRealVal)
                    {
                        XgtScalarValue.XgtRealVal xgtRealVal = (XgtScalarValue.XgtRealVal)@this;
                        XgtScalarValue.XgtRealVal xgtRealVal2 = (XgtScalarValue.XgtRealVal)obj;
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        float item5 = xgtRealVal.item;
                        float item6 = xgtRealVal2.item;
                        // The ordered float tests settle every case in which neither value is NaN.
                        if (item5 < item6)
                        {
                            return -1;
                        }

                        if (item5 > item6)
                        {
                            return 1;
                        }

                        if (item5 == item6)
                        {
                            return 0;
                        }

                        // This is reached only when none of <, > and == held, which for floats
                        // means at least one side is NaN. The generic comparer then gives such
                        // values a fixed order instead of an undefined result.
                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, item5,
                            item6);
                    }

                    // Any rank-0 value is treated as XgtBoolVal here. A rank-0 value of another
                    // kind would make this cast throw.
                    XgtScalarValue.XgtBoolVal xgtBoolVal = (XgtScalarValue.XgtBoolVal)@this;
                    XgtScalarValue.XgtBoolVal xgtBoolVal2 = (XgtScalarValue.XgtBoolVal)obj;
                    bool item = xgtBoolVal.item;
                    bool item2 = xgtBoolVal2.item;
                    // Maps false to 0 and true to 1, so false sorts before true.
                    return (item ? 1 : 0).CompareTo(item2 ? 1 : 0);
                }

                // Different kinds are ordered by rank alone; for example a bool against a real
                // gives 0.CompareTo(2) = -1 whatever the payloads are.
                return num.CompareTo(num2);
            }

            return 1;
        }

        /// <summary>
        /// Orders two resolved addresses by bitOffset, then byteOffset, then bitInByte, then
        /// baseSlotIndexOpt, and each later key is read only when all earlier keys tie.
        /// </summary>
        internal static int CompareResolvedAddresses(XgtResolvedAddress @this, XgtResolvedAddress obj, int n, Unit unitVar = null)
        {
            // A positive n is an earlier decision from the caller and is returned unchanged. A
            // zero or negative n lets the key comparisons run.
            if (n > 0) return n;
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.bitOffset, obj.bitOffset);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.byteOffset, obj.byteOffset);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.bitInByte, obj.bitInByte);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            // The last key is an option value, so the generic comparer orders it, including the
            // case where one or both sides hold no value.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                LanguagePrimitives.GenericComparer, @this.baseSlotIndexOpt, obj.baseSlotIndexOpt);
        }

        /// <summary>
        /// Uses the same key order and short-circuit on n as CompareResolvedAddresses, but every
        /// key, the option included, goes through the caller's comp. A custom comparer therefore
        /// changes the whole ordering.
        /// </summary>
        internal static int CompareResolvedAddressesWith(IComparer comp, XgtResolvedAddress @this, XgtResolvedAddress objTemp, int n,
            Unit unitVar = null)
        {
            if (n > 0) return n;
            int num = ((IComparer)comp).Compare(@this.bitOffset, objTemp.bitOffset);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)comp).Compare(@this.byteOffset, objTemp.byteOffset);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)comp).Compare(@this.bitInByte, objTemp.bitInByte);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.baseSlotIndexOpt,
                objTemp.baseSlotIndexOpt);
        }

        /// <summary>
        /// Last link of the header-diagnostic chain. It orders FenetPosition2, FenetAdapterKind2,
        /// FenetBase2 and then FenetSlotNumber.
        /// </summary>
        internal static int CompareHeaderDiagBytesAndText(XgtHeaderDiag @this, XgtHeaderDiag obj, int n, Unit unitVar = null)
        {
            // The flags compare passes its IsError2 result as n, so a positive n means IsError2
            // already differed and is returned as the final answer.
            if (n > 0) return n;
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetPosition2, obj.FenetPosition2);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetAdapterKind2, obj.FenetAdapterKind2);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetBase2, obj.FenetBase2);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            // FenetSlotNumber is the last tiebreaker, so its result is returned directly even when
            // it is 0.
            return ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetSlotNumber, obj.FenetSlotNumber);
        }

        /// <summary>
        /// Middle link of the chain. It orders PlcInfoWord2, IsRun2, IsStop2 and IsError2, with
        /// false before true for the flags.
        /// </summary>
        internal static int CompareHeaderDiagFlags(XgtHeaderDiag @this, XgtHeaderDiag obj, Unit unitVar = null)
        {
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.PlcInfoWord2, obj.PlcInfoWord2);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.IsRun2, obj.IsRun2);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.IsStop2, obj.IsStop2);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            int num4 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.IsError2, obj.IsError2);
            if (num4 < 0) return num4;
            // Only a zero or positive IsError2 result reaches here. A positive one is returned by
            // the callee's n check, and zero lets the Fenet fields decide.
            return CompareHeaderDiagBytesAndText(@this, obj, num4);
        }

        /// <summary>
        /// Entry point of the chain. It orders CpuInfoByte2, CpuFamily2, SourceOfFrame2 and
        /// InvokeId2, then defers to the flags compare.
        /// </summary>
        internal static int CompareHeaderDiagLeadingFields(XgtHeaderDiag @this, XgtHeaderDiag obj, Unit unitVar = null)
        {
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.CpuInfoByte2, obj.CpuInfoByte2);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.CpuFamily2, obj.CpuFamily2);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.SourceOfFrame2, obj.SourceOfFrame2);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            int num4 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.InvokeId2, obj.InvokeId2);
            if (num4 < 0) return num4;
            if (num4 > 0) return num4;
            // Reached only when all four leading fields tie, so the flags compare starts with no
            // partial result.
            return CompareHeaderDiagFlags(@this, obj);
        }

        /// <summary>
        /// Same field order and n handling as CompareHeaderDiagBytesAndText. Despite the suffix it
        /// uses GenericComparer, not a caller-supplied comparer.
        /// </summary>
        internal static int CompareHeaderDiagBytesAndTextWith(XgtHeaderDiag @this, XgtHeaderDiag objTemp, int n, Unit unitVar = null)
        {
            if (n > 0) return n;
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetPosition2, objTemp.FenetPosition2);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetAdapterKind2, objTemp.FenetAdapterKind2);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetBase2, objTemp.FenetBase2);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            return ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.FenetSlotNumber, objTemp.FenetSlotNumber);
        }

        /// <summary>
        /// Like CompareHeaderDiagFlags, but it takes a partial result n and returns it at once when
        /// it is positive.
        /// </summary>
        internal static int CompareHeaderDiagFlagsWith(XgtHeaderDiag @this, XgtHeaderDiag objTemp, int n, Unit unitVar = null)
        {
            if (n > 0) return n;
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.PlcInfoWord2, objTemp.PlcInfoWord2);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.IsRun2, objTemp.IsRun2);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.IsStop2, objTemp.IsStop2);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            int num4 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.IsError2, objTemp.IsError2);
            if (num4 < 0) return num4;
            // Hands on the IsError2 result, which is 0 or positive here because a negative one
            // returned just above.
            return CompareHeaderDiagBytesAndTextWith(@this, objTemp, num4);
        }

        /// <summary>
        /// Orders the same leading fields as CompareHeaderDiagLeadingFields. Instead of testing
        /// InvokeId2 for a positive result itself, it passes that result down as n to the flags
        /// compare.
        /// </summary>
        internal static int CompareHeaderDiagLeadingFieldsWith(XgtHeaderDiag @this, XgtHeaderDiag objTemp, Unit unitVar = null)
        {
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.CpuInfoByte2, objTemp.CpuInfoByte2);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.CpuFamily2, objTemp.CpuFamily2);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.SourceOfFrame2, objTemp.SourceOfFrame2);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            int num4 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.InvokeId2, objTemp.InvokeId2);
            if (num4 < 0) return num4;
            return CompareHeaderDiagFlagsWith(@this, objTemp, num4);
        }

        /// <summary>
        /// Folds every header-diagnostic field into one int, from FenetSlotNumber first to
        /// CpuInfoByte2 last. Each step computes constant + (field + ((num &lt;&lt; 6) + (num
        /// &gt;&gt; 2))) in unchecked int arithmetic, so overflow wraps and does not throw.
        /// </summary>
        internal static int HashHeaderDiag(XgtHeaderDiag @this, Unit unitVar = null)
        {
            int num = 0;
            // With num starting at 0, the first step is just constant + FenetSlotNumber; for a
            // slot of 3 that is -1640531527 + 3 = -1640531524.
            num = -1640531527 + (@this.FenetSlotNumber + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.FenetBase2 + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string? het = @this.FenetAdapterKind2;
            int num3;
            // A null FenetAdapterKind2 adds 0, so null and any string whose hash is 0 fold in the
            // same way.
            if (het != null)
            {
                num3 = het.GetHashCode();
            }
            else
            {
                num3 = 0;
            }

            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.FenetPosition2 + ((num << 6) + (num >> 2)));
            // Booleans fold in as 0 or 1, so each flag changes the hash by the value of one step
            // before mixing.
            num = -1640531527 + ((@this.IsError2 ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.IsStop2 ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.IsRun2 ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.PlcInfoWord2 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.InvokeId2 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.SourceOfFrame2 + ((num << 6) + (num >> 2)));
            int num5 = -1640531527;
            het = @this.CpuFamily2;
            int num6;
            // CpuFamily2 gets the same null guard as FenetAdapterKind2.
            if (het != null)
            {
                num6 = het.GetHashCode();
            }
            else
            {
                num6 = 0;
            }

            num = num5 + (num6 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.CpuInfoByte2 + ((num << 6) + (num >> 2)));
            // Every field takes part in the hash, and the fold order matters: swapping two steps
            // changes the result for most inputs.
            return num;
        }

        /// <summary>
        /// Returns true only when InvokeId2, PlcInfoWord2, the three run-state flags and the four
        /// Fenet fields all match, checked in that order and stopping at the first mismatch.
        /// CpuInfoByte2, CpuFamily2 and SourceOfFrame2 are not examined.
        /// </summary>
        internal static bool EqualsHeaderDiag(XgtHeaderDiag @this, XgtHeaderDiag obj, Unit unitVar = null)
        {
            if (@this.InvokeId2 == obj.InvokeId2)
            {
                if (@this.PlcInfoWord2 == obj.PlcInfoWord2)
                {
                    if (@this.IsRun2 == obj.IsRun2)
                    {
                        if (@this.IsStop2 == obj.IsStop2)
                        {
                            if (@this.IsError2 == obj.IsError2)
                            {
                                if (@this.FenetPosition2 == obj.FenetPosition2)
                                {
                                    // string.Equals compares by value and treats two nulls as
                                    // equal, so a null adapter kind on both sides counts as a
                                    // match.
                                    if (string.Equals(@this.FenetAdapterKind2, obj.FenetAdapterKind2))
                                    {
                                        if (@this.FenetBase2 == obj.FenetBase2)
                                        {
                                            return @this.FenetSlotNumber == obj.FenetSlotNumber;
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
        /// Performs the same checks as EqualsHeaderDiag, with SourceOfFrame2 tested first.
        /// CpuInfoByte2 and CpuFamily2 are still not examined.
        /// </summary>
        internal static bool EqualsHeaderDiagLeadingFields(XgtHeaderDiag @this, XgtHeaderDiag obj, Unit unitVar = null)
        {
            if (@this.SourceOfFrame2 == obj.SourceOfFrame2)
            {
                if (@this.InvokeId2 == obj.InvokeId2)
                {
                    if (@this.PlcInfoWord2 == obj.PlcInfoWord2)
                    {
                        if (@this.IsRun2 == obj.IsRun2)
                        {
                            if (@this.IsStop2 == obj.IsStop2)
                            {
                                if (@this.IsError2 == obj.IsError2)
                                {
                                    if (@this.FenetPosition2 == obj.FenetPosition2)
                                    {
                                        string? s = @this.FenetAdapterKind2;
                                        string? s2 = obj.FenetAdapterKind2;
                                        // The C# == on strings compares by value, so this matches
                                        // the string.Equals test in EqualsHeaderDiag, null on both
                                        // sides included.
                                        if (s2 == s)
                                        {
                                            if (@this.FenetBase2 == obj.FenetBase2)
                                            {
                                                return @this.FenetSlotNumber == obj.FenetSlotNumber;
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

            return false;
        }

        /// <summary>
        /// Orders slot-contention items by BitOffsetValue, then the initial-value,
        /// latched-on-write, contended-by-ladder and restored-to-false flags, with false before
        /// true for each flag.
        /// </summary>
        internal static int CompareSlotContentionItems(XgtSlotContentionItem @this, XgtSlotContentionItem obj, Unit unitVar = null)
        {
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.BitOffsetValue, obj.BitOffsetValue);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.InitialValueFlag, obj.InitialValueFlag);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.LatchedOnWriteFlag, obj.LatchedOnWriteFlag);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            int num4 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.ContendedByPlcLadderFlag, obj.ContendedByPlcLadderFlag);
            if (num4 < 0) return num4;
            if (num4 > 0) return num4;
            // RestoredToFalseFlag is the final tiebreaker, so its comparison is returned as is.
            return ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.RestoredToFalseFlag, obj.RestoredToFalseFlag);
        }

        /// <summary>
        /// Same key order as CompareSlotContentionItems, again through GenericComparer, and it
        /// takes no partial result.
        /// </summary>
        internal static int CompareSlotContentionItemsWith(XgtSlotContentionItem @this, XgtSlotContentionItem objTemp, Unit unitVar = null)
        {
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.BitOffsetValue, objTemp.BitOffsetValue);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.InitialValueFlag, objTemp.InitialValueFlag);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.LatchedOnWriteFlag, objTemp.LatchedOnWriteFlag);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            int num4 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.ContendedByPlcLadderFlag, objTemp.ContendedByPlcLadderFlag);
            if (num4 < 0) return num4;
            if (num4 > 0) return num4;
            return ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.RestoredToFalseFlag, objTemp.RestoredToFalseFlag);
        }

        /// <summary>
        /// Folds the four flags, BitOffsetValue, DeviceAreaText and RawAddressText into one int,
        /// using the same constant-plus-shift step as HashHeaderDiag. The two text fields also feed
        /// the hash even though neither comparison above reads them.
        /// </summary>
        internal static int HashSlotContentionItem(XgtSlotContentionItem @this, Unit unitVar = null)
        {
            int num = 0;
            num = -1640531527 + ((@this.RestoredToFalseFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.ContendedByPlcLadderFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.LatchedOnWriteFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.InitialValueFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.BitOffsetValue + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string? hex = @this.DeviceAreaText;
            int num3;
            // A null DeviceAreaText adds 0 to the step, and RawAddressText below gets the same
            // guard.
            if (hex != null)
            {
                num3 = hex.GetHashCode();
            }
            else
            {
                num3 = 0;
            }

            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            int num5 = -1640531527;
            hex = @this.RawAddressText;
            int num6;
            if (hex != null)
            {
                num6 = hex.GetHashCode();
            }
            else
            {
                num6 = 0;
            }

            num = num5 + (num6 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Orders rack probe reports by OutputBytesBuffer, ActiveInputList, ActiveOutputList and
        /// then ContentionResultList, using whatever order GenericComparer defines for those field
        /// types. A positive n returns first, unchanged.
        /// </summary>
        internal static int CompareRackProbeReports(XgtRackProbeReport @this, XgtRackProbeReport obj, int n, Unit unitVar = null)
        {
            if (n > 0) return n;
            int num = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.OutputBytesBuffer, obj.OutputBytesBuffer);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.ActiveInputList, obj.ActiveInputList);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.ActiveOutputList, obj.ActiveOutputList);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            return ((IComparer)LanguagePrimitives.GenericComparer).Compare(@this.ContentionResultList, obj.ContentionResultList);
        }

        /// <summary>
        /// Same key order and n short-circuit as CompareRackProbeReports, with every field compared
        /// through the caller's comp.
        /// </summary>
        internal static int CompareRackProbeReportsWith(IComparer comp, XgtRackProbeReport @this, XgtRackProbeReport objTemp, int n,
            Unit unitVar = null)
        {
            if (n > 0) return n;
            int num = ((IComparer)comp).Compare(@this.OutputBytesBuffer, objTemp.OutputBytesBuffer);
            if (num < 0) return num;
            if (num > 0) return num;
            int num2 = ((IComparer)comp).Compare(@this.ActiveInputList, objTemp.ActiveInputList);
            if (num2 < 0) return num2;
            if (num2 > 0) return num2;
            int num3 = ((IComparer)comp).Compare(@this.ActiveOutputList, objTemp.ActiveOutputList);
            if (num3 < 0) return num3;
            if (num3 > 0) return num3;
            return ((IComparer)comp).Compare(@this.ContentionResultList, objTemp.ContentionResultList);
        }

        /// <summary>Codes the wire 'data type' 2-byte field for <paramref name="sz" />.</summary>
        public static ushort dataTypeCode(XgtDataSize sz)
        {
            // Tags 1 through 4 map to wire codes of the same number; for example a tag of 3 gives
            // code 3.
            if (1.Equals(sz.Tag))
            {
                return 1;
            }

            if (2.Equals(sz.Tag))
            {
                return 2;
            }

            if (3.Equals(sz.Tag))
            {
                return 3;
            }

            if (4.Equals(sz.Tag))
            {
                return 4;
            }

            // Any tag outside 1 to 4 falls through to wire code 0.
            return 0;
        }

        /// <summary>Provides the size in bits of <paramref name="sz" />.</summary>
        public static int bitWidthOf(XgtDataSize sz)
        {
            // Tags 1 to 4 give 8, 16, 32 and 64 bits, so tag 3 gives 32.
            if (1.Equals(sz.Tag))
            {
                return 8;
            }

            if (2.Equals(sz.Tag))
            {
                return 16;
            }

            if (3.Equals(sz.Tag))
            {
                return 32;
            }

            if (4.Equals(sz.Tag))
            {
                return 64;
            }

            // Any other tag is counted as a single bit.
            return 1;
        }

        /// <summary>Provides the size in bytes of <paramref name="sz" />.</summary>
        public static int byteWidthOf(XgtDataSize sz)
        {
            // Tags 1 to 4 give 1, 2, 4 and 8 bytes; for example tag 3 is bitWidthOf's 32 bits
            // divided by 8, which is 4.
            if (1.Equals(sz.Tag))
            {
                return 1;
            }

            if (2.Equals(sz.Tag))
            {
                return 2;
            }

            if (3.Equals(sz.Tag))
            {
                return 4;
            }

            if (4.Equals(sz.Tag))
            {
                return 8;
            }

            // Any other tag still takes one whole byte, so a single-bit size is not reported as 0
            // bytes.
            return 1;
        }

        /// <summary>
        /// Renders a size as the letter used in address text: tags 1 to 4 give B, W, D and L, and
        /// anything else gives X.
        /// </summary>
        internal static string typeCharOf(XgtDataSize sz)
        {
            if (1.Equals(sz.Tag))
            {
                return "B";
            }

            if (2.Equals(sz.Tag))
            {
                return "W";
            }

            if (3.Equals(sz.Tag))
            {
                return "D";
            }

            if (4.Equals(sz.Tag))
            {
                return "L";
            }

            return "X";
        }

        /// <summary>
        /// Reads a size letter back into an XgtDataSize and returns an error result, not an
        /// exception, for any unknown letter.
        /// </summary>
        internal static FSharpResult<XgtDataSize, string> parseSizeChar(char c)
        {
            // Uppercasing first makes the lookup case-insensitive, so 'd' and 'D' both give
            // XgtDWord.
            char c2 = char.ToUpperInvariant(c);
            char c3 = c2;
            switch (c3)
            {
                case 'B':
                    return FSharpResult<XgtDataSize, string>.NewOk(XgtDataSize.XgtByte);
                case 'D':
                    return FSharpResult<XgtDataSize, string>.NewOk(XgtDataSize.XgtDWord);
                case 'L':
                    return FSharpResult<XgtDataSize, string>.NewOk(XgtDataSize.XgtLWord);
                case 'W':
                    return FSharpResult<XgtDataSize, string>.NewOk(XgtDataSize.XgtWord);
                case 'X':
                    return FSharpResult<XgtDataSize, string>.NewOk(XgtDataSize.XgtBit);
                default:
                    // The message shows the uppercased character, so an input of 'q' reports 'Q'.
                    return FSharpResult<XgtDataSize, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<char, string>>(
                        new PrintfFormat<FSharpFunc<char, string>, Unit, string, string, char>(
                            "Unsupported XGT data size specifier '%c'.")).Invoke(c2));
            }
        }

        /// <summary>
        /// Each of these five properties forwards to PlantFeatures.XgtAddressPatterns on every read
        /// and stores nothing of its own, so they stay the same as the shared patterns.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex xgiHierPattern
        {
            // The xgiHierPattern name maps onto FullDirectAddressRegex, so the pattern's meaning
            // follows that shared regex, not this name.
            get { return PlantFeatures.XgtAddressPatterns.FullDirectAddressRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex xgiFlatPattern
        {
            // The xgiFlatPattern name maps onto DirectAddressRegex.
            get { return PlantFeatures.XgtAddressPatterns.DirectAddressRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex xgiWordBitPattern
        {
            // The xgiWordBitPattern name maps onto WordBitAddressRegex.
            get { return PlantFeatures.XgtAddressPatterns.WordBitAddressRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex xgkWordBitPattern
        {
            // The xgkWordBitPattern name maps onto ShortBitAddressRegex; the two names differ, so
            // check which shared regex a change should touch.
            get { return PlantFeatures.XgtAddressPatterns.ShortBitAddressRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex xgkDirectPattern
        {
            // The xgkDirectPattern name maps onto ShortWordAddressRegex.
            get { return PlantFeatures.XgtAddressPatterns.ShortWordAddressRegex; }
        }
    }
}
