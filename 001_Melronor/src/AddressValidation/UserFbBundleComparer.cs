/*
 * Orders, hashes and tests equality of TiaUserFbBundle values field by field. Ordering is a chain
 * of helpers, each comparing a few fields and handing a tie to the next, so a later field only
 * matters when every earlier one ties. The Cmp-suffixed chain walks the same fields in the same
 * order but passes a caller's IComparer to the list and NaN steps. ComputeBundleHash folds
 * twenty-two fields into one int through an IEqualityComparer. Two equality chains check the same
 * fields but treat NaN in rungReductionPct differently, and only EqualsHeadWithComparer uses a
 * comparer for the name list. A static constructor fills a case-insensitive keyword set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.PlcVendors.SiemensTia;
namespace AddressValidation;

internal static class UserFbBundleComparer
{
    /// <summary>
    /// Filled once by the static constructor with upper-case names. Because the set uses
    /// OrdinalIgnoreCase, Contains("end_if") and Contains("End_If") both match the stored "END_IF".
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HashSet<string> ReservedKeywords;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SortCounter;

    /// <summary>
    /// Last link of the default-comparer chain. It compares the SCL text, global DB XML, PLC tag
    /// XML, HMI tag XML and finally sha256, all with string.CompareOrdinal. Ordinal comparison
    /// looks at UTF-16 code units with no culture rules; a null string sorts before any non-null
    /// one, and two nulls tie. The result is not limited to -1, 0 or 1, because CompareOrdinal can
    /// return any negative or positive number, so callers must test only its sign.
    /// </summary>
    internal static int CompareTextFields(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        int num;
        // The paired < 0 and > 0 tests that follow return the first nonzero result unchanged. Only
        // a zero lets the next field decide.
        num = string.CompareOrdinal(@this.tiaUserFbScl, obj.tiaUserFbScl);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2 = string.CompareOrdinal(@this.tiaGlobalDbXml, obj.tiaGlobalDbXml);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int num3 = string.CompareOrdinal(@this.tiaPlcTagsXml, obj.tiaPlcTagsXml);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int num4 = string.CompareOrdinal(@this.winCcHmiTagsXml, obj.winCcHmiTagsXml);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return string.CompareOrdinal(@this.sha256, obj.sha256);
    }

    /// <summary>
    /// Fourth link: orders by rungReductionPct, then directPhysicalOutputWriteTags, then the LAD
    /// XML text, and on a full tie defers to CompareTextFields. It fixes the comparer to
    /// LanguagePrimitives.GenericComparer, where CompareRealAndTextFieldsCmp takes one as a
    /// parameter.
    /// </summary>
    internal static int CompareRealAndTextFields(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        int num;
        IComparer comparer = LanguagePrimitives.GenericComparer;
        double leftPct = @this.rungReductionPct;
        double rightPct = obj.rungReductionPct;
        // Plain double tests settle every case without NaN: 0.25 against 0.5 takes the first
        // branch and yields -1, 0.5 against 0.25 yields 1, and equal values yield 0. Only when one
        // or both values are NaN do all three tests fail. The result then comes from
        // GenericComparisonWithComparerIntrinsic using the comparer.
        int num2 = ((!(leftPct < rightPct)) ? ((leftPct > rightPct) ? 1 : ((!(leftPct == rightPct)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, leftPct, rightPct) : 0)) : (-1));
        num = num2;
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num3;
        int leftTags = @this.directPhysicalOutputWriteTags;
        int rightTags = obj.directPhysicalOutputWriteTags;
        // Gives the sign of the difference without subtracting, so extreme values cannot overflow.
        // For leftTags = int.MinValue and rightTags = 1, leftTags - rightTags would wrap to a
        // positive number, while this gives 0 - 1 = -1. Every int field in this class is compared
        // this way.
        num3 = ((leftTags > rightTags) ? 1 : 0) - ((leftTags < rightTags) ? 1 : 0);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int num4 = string.CompareOrdinal(@this.tiaBlocksLadXml, obj.tiaBlocksLadXml);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareTextFields(@this, obj, null);
    }

    /// <summary>
    /// Third link: compares userFbBodyRungCount, flatRungCount, minimizedRungCount and
    /// mainCompileUnitCount in that order, each giving -1, 0 or 1, and passes a full tie to
    /// CompareRealAndTextFields. Example: body counts 12 and 12 tie, flat counts 40 and 35 give 1,
    /// and the minimized counts are never read.
    /// </summary>
    internal static int CompareIntBlockThenReal(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        int num;
        int leftBody = @this.userFbBodyRungCount;
        int rightBody = obj.userFbBodyRungCount;
        num = ((leftBody > rightBody) ? 1 : 0) - ((leftBody < rightBody) ? 1 : 0);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int leftFlat = @this.flatRungCount;
        int rightFlat = obj.flatRungCount;
        int num2 = ((leftFlat > rightFlat) ? 1 : 0) - ((leftFlat < rightFlat) ? 1 : 0);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int leftMin = @this.minimizedRungCount;
        int rightMin = obj.minimizedRungCount;
        int num3 = ((leftMin > rightMin) ? 1 : 0) - ((leftMin < rightMin) ? 1 : 0);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int leftUnits = @this.mainCompileUnitCount;
        int rightUnits = obj.mainCompileUnitCount;
        int num4 = ((leftUnits > rightUnits) ? 1 : 0) - ((leftUnits < rightUnits) ? 1 : 0);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareRealAndTextFields(@this, obj, null);
    }

    /// <summary>
    /// Second link: orders by taskScheduleKind (ordinal), taskCycleMs, the userFbNames list, then
    /// userFbCount, and hands a tie to CompareIntBlockThenReal. The comparer fetched first is used
    /// only for the list step.
    /// </summary>
    internal static int CompareListBlock(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        int num;
        IComparer comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(@this.taskScheduleKind, obj.taskScheduleKind);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2;
        int leftCycle = @this.taskCycleMs;
        int rightCycle = obj.taskCycleMs;
        num2 = ((leftCycle > rightCycle) ? 1 : 0) - ((leftCycle < rightCycle) ? 1 : 0);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        FSharpList<string> leftNames = @this.userFbNames;
        FSharpList<string> that = obj.userFbNames;
        // F# list comparison is lexicographic, element by element with the given comparer. ["A";
        // "B"] against ["A"; "C"] is decided at the second element, and ["A"] against ["A"; "B"]
        // is negative because the shorter list runs out first. Equal lists fall through to
        // userFbCount.
        int num3 = leftNames.CompareTo(that, comparer);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int leftCount = @this.userFbCount;
        int rightCount = obj.userFbCount;
        int num4 = ((leftCount > rightCount) ? 1 : 0) - ((leftCount < rightCount) ? 1 : 0);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareIntBlockThenReal(@this, obj, null);
    }

    /// <summary>
    /// First link: compares plcSeries, engineeringTool and programName ordinally, then
    /// scanPeriodMs, and passes a tie to CompareListBlock. Since each link stops at its first
    /// difference, the full key order is these four fields, then the four in CompareListBlock, the
    /// four in CompareIntBlockThenReal, the three in CompareRealAndTextFields and the five in
    /// CompareTextFields.
    /// </summary>
    internal static int CompareHeadBlock(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        int num;
        num = string.CompareOrdinal(@this.plcSeries, obj.plcSeries);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2 = string.CompareOrdinal(@this.engineeringTool, obj.engineeringTool);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int num3 = string.CompareOrdinal(@this.programName, obj.programName);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int num4;
        int leftScan = @this.scanPeriodMs;
        int rightScan = obj.scanPeriodMs;
        num4 = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareListBlock(@this, obj, null);
    }

    /// <summary>
    /// End of the comparer-taking chain. It needs no IComparer because its five fields are strings
    /// compared with string.CompareOrdinal, so for the same pair it returns what CompareTextFields
    /// returns.
    /// </summary>
    internal static int CompareTextFieldsFinal(TiaUserFbBundle @this, TiaUserFbBundle objTemp, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.tiaUserFbScl, objTemp.tiaUserFbScl);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2 = string.CompareOrdinal(@this.tiaGlobalDbXml, objTemp.tiaGlobalDbXml);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int num3 = string.CompareOrdinal(@this.tiaPlcTagsXml, objTemp.tiaPlcTagsXml);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int num4 = string.CompareOrdinal(@this.winCcHmiTagsXml, objTemp.winCcHmiTagsXml);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return string.CompareOrdinal(@this.sha256, objTemp.sha256);
    }

    /// <summary>
    /// Same fields and order as CompareRealAndTextFields. The supplied comp decides only the NaN
    /// case of rungReductionPct; for ordinary doubles and for the int and string steps it is never
    /// consulted.
    /// </summary>
    internal static int CompareRealAndTextFieldsCmp(IComparer comp, TiaUserFbBundle @this, TiaUserFbBundle objTemp, Unit unitVar)
    {
        int num;
        double leftPct = @this.rungReductionPct;
        double rightPct = objTemp.rungReductionPct;
        int num2 = ((!(leftPct < rightPct)) ? ((leftPct > rightPct) ? 1 : ((!(leftPct == rightPct)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, leftPct, rightPct) : 0)) : (-1));
        num = num2;
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num3;
        int leftTags = @this.directPhysicalOutputWriteTags;
        int rightTags = objTemp.directPhysicalOutputWriteTags;
        num3 = ((leftTags > rightTags) ? 1 : 0) - ((leftTags < rightTags) ? 1 : 0);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int num4 = string.CompareOrdinal(@this.tiaBlocksLadXml, objTemp.tiaBlocksLadXml);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareTextFieldsFinal(@this, objTemp, null);
    }

    /// <summary>
    /// Same four count comparisons as CompareIntBlockThenReal. comp is not read here; it is only
    /// passed on to CompareRealAndTextFieldsCmp.
    /// </summary>
    internal static int CompareIntBlockCmp(IComparer comp, TiaUserFbBundle @this, TiaUserFbBundle objTemp, Unit unitVar)
    {
        int num;
        int leftBody = @this.userFbBodyRungCount;
        int rightBody = objTemp.userFbBodyRungCount;
        num = ((leftBody > rightBody) ? 1 : 0) - ((leftBody < rightBody) ? 1 : 0);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int leftFlat = @this.flatRungCount;
        int rightFlat = objTemp.flatRungCount;
        int num2 = ((leftFlat > rightFlat) ? 1 : 0) - ((leftFlat < rightFlat) ? 1 : 0);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int leftMin = @this.minimizedRungCount;
        int rightMin = objTemp.minimizedRungCount;
        int num3 = ((leftMin > rightMin) ? 1 : 0) - ((leftMin < rightMin) ? 1 : 0);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int leftUnits = @this.mainCompileUnitCount;
        int rightUnits = objTemp.mainCompileUnitCount;
        int num4 = ((leftUnits > rightUnits) ? 1 : 0) - ((leftUnits < rightUnits) ? 1 : 0);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareRealAndTextFieldsCmp(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Mirrors CompareListBlock, except that the caller's comp goes to the userFbNames list
    /// comparison and down the rest of the chain. A custom comparer therefore changes how list
    /// elements and a NaN rungReductionPct are ordered.
    /// </summary>
    internal static int CompareListBlockCmp(IComparer comp, TiaUserFbBundle @this, TiaUserFbBundle objTemp, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.taskScheduleKind, objTemp.taskScheduleKind);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2;
        int leftCycle = @this.taskCycleMs;
        int rightCycle = objTemp.taskCycleMs;
        num2 = ((leftCycle > rightCycle) ? 1 : 0) - ((leftCycle < rightCycle) ? 1 : 0);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        FSharpList<string> leftNames = @this.userFbNames;
        FSharpList<string> that = objTemp.userFbNames;
        int num3 = leftNames.CompareTo(that, comp);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int leftCount = @this.userFbCount;
        int rightCount = objTemp.userFbCount;
        int num4 = ((leftCount > rightCount) ? 1 : 0) - ((leftCount < rightCount) ? 1 : 0);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareIntBlockCmp(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Head of the comparer-taking chain, with the same field order as CompareHeadBlock plus an
    /// extra argument n.
    /// </summary>
    internal static int CompareHeadBlockCmp(IComparer comp, TiaUserFbBundle @this, TiaUserFbBundle objTemp, int n, Unit unitVar)
    {
        // A positive n is returned unchanged before any field is read. With n of zero or below,
        // the field comparisons that follow decide.
        if (n > 0)
        {
            return n;
        }

        int num = string.CompareOrdinal(@this.plcSeries, objTemp.plcSeries);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2 = string.CompareOrdinal(@this.engineeringTool, objTemp.engineeringTool);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int num3 = string.CompareOrdinal(@this.programName, objTemp.programName);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        int num4;
        int leftScan = @this.scanPeriodMs;
        int rightScan = objTemp.scanPeriodMs;
        num4 = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        return CompareListBlockCmp(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Folds twenty-two fields into one int, starting from 0, taking sha256 first and targetProfile
    /// last. Strings use their own GetHashCode, int fields enter as their raw values, and
    /// rungReductionPct and userFbNames are hashed through comp. Each step shifts the running value
    /// before adding, so reordering the steps changes the result.
    /// </summary>
    internal static int ComputeBundleHash(IEqualityComparer comp, TiaUserFbBundle @this, Unit unitVar)
    {
        int num = 0;
        int num2 = -1640531527;
        string text = @this.sha256;
        int num3;
        // A null string contributes 0 instead of throwing, so a bundle with a null sha256 still
        // hashes.
        if (text != null)
        {
            num3 = text.GetHashCode();
        }
        else
        {
            int num4 = 0;
            num3 = num4;
        }

        // Combine step: new = constant + (fieldHash + (old << 6) + (old >> 2)). On this first step
        // old is 0, so both shifts vanish and num is just the constant plus the sha256 hash; from
        // the next field on, the running value is mixed into each addition. The sums can exceed
        // the int range and then wrap in an unchecked context. The >> is an arithmetic shift, so a
        // negative running value stays negative.
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num5 = -1640531527;
        text = @this.winCcHmiTagsXml;
        int num6;
        if (text != null)
        {
            num6 = text.GetHashCode();
        }
        else
        {
            int num7 = 0;
            num6 = num7;
        }

        num = num5 + (num6 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        text = @this.tiaPlcTagsXml;
        int num9;
        if (text != null)
        {
            num9 = text.GetHashCode();
        }
        else
        {
            int num10 = 0;
            num9 = num10;
        }

        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        int num11 = -1640531527;
        text = @this.tiaGlobalDbXml;
        int num12;
        if (text != null)
        {
            num12 = text.GetHashCode();
        }
        else
        {
            int num13 = 0;
            num12 = num13;
        }

        num = num11 + (num12 + ((num << 6) + (num >> 2)));
        int num14 = -1640531527;
        text = @this.tiaUserFbScl;
        int num15;
        if (text != null)
        {
            num15 = text.GetHashCode();
        }
        else
        {
            int num16 = 0;
            num15 = num16;
        }

        num = num14 + (num15 + ((num << 6) + (num >> 2)));
        int num17 = -1640531527;
        text = @this.tiaBlocksLadXml;
        int num18;
        if (text != null)
        {
            num18 = text.GetHashCode();
        }
        else
        {
            int num19 = 0;
            num18 = num19;
        }

        num = num17 + (num18 + ((num << 6) + (num >> 2)));
        // Int fields need no separate hashing: a directPhysicalOutputWriteTags of 7 simply adds 7
        // inside the combine step.
        num = -1640531527 + (@this.directPhysicalOutputWriteTags + ((num << 6) + (num >> 2)));
        // The double is hashed through comp, so the caller's IEqualityComparer takes part in
        // hashing rungReductionPct.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.rungReductionPct) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.mainCompileUnitCount + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.minimizedRungCount + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.flatRungCount + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.userFbBodyRungCount + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.userFbCount + ((num << 6) + (num >> 2)));
        // userFbNames is hashed structurally through comp, so two lists with equal elements in the
        // same order contribute the same value.
        num = -1640531527 + (@this.userFbNames.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.taskCycleMs + ((num << 6) + (num >> 2)));
        int num20 = -1640531527;
        text = @this.taskScheduleKind;
        int num21;
        if (text != null)
        {
            num21 = text.GetHashCode();
        }
        else
        {
            int num22 = 0;
            num21 = num22;
        }

        num = num20 + (num21 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.scanPeriodMs + ((num << 6) + (num >> 2)));
        int num23 = -1640531527;
        text = @this.programName;
        int num24;
        if (text != null)
        {
            num24 = text.GetHashCode();
        }
        else
        {
            int num25 = 0;
            num24 = num25;
        }

        num = num23 + (num24 + ((num << 6) + (num >> 2)));
        int num26 = -1640531527;
        text = @this.engineeringTool;
        int num27;
        if (text != null)
        {
            num27 = text.GetHashCode();
        }
        else
        {
            int num28 = 0;
            num27 = num28;
        }

        num = num26 + (num27 + ((num << 6) + (num >> 2)));
        int num29 = -1640531527;
        text = @this.plcSeries;
        int num30;
        if (text != null)
        {
            num30 = text.GetHashCode();
        }
        else
        {
            int num31 = 0;
            num30 = num31;
        }

        num = num29 + (num30 + ((num << 6) + (num >> 2)));
        int num32 = -1640531527;
        text = @this.vendor;
        int num33;
        if (text != null)
        {
            num33 = text.GetHashCode();
        }
        else
        {
            int num34 = 0;
            num33 = num34;
        }

        num = num32 + (num33 + ((num << 6) + (num >> 2)));
        int num35 = -1640531527;
        text = @this.targetProfile;
        int num36;
        if (text != null)
        {
            num36 = text.GetHashCode();
        }
        else
        {
            int num37 = 0;
            num36 = num37;
        }

        // The last combine step is returned directly, and the result can be any int, negative
        // included.
        return num35 + (num36 + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// Tail of EqualsHeadWithComparer. It checks mainCompileUnitCount, rungReductionPct and
    /// directPhysicalOutputWriteTags, then the six string fields from the LAD XML to sha256, and
    /// returns false at the first mismatch.
    /// </summary>
    internal static bool EqualsTextTail(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        if (@this.mainCompileUnitCount == obj.mainCompileUnitCount)
        {
            // Plain == on doubles, so two NaN values count as unequal and the bundles compare
            // unequal. EqualsRealAndTextFields treats that case the other way.
            if (@this.rungReductionPct == obj.rungReductionPct)
            {
                if (@this.directPhysicalOutputWriteTags == obj.directPhysicalOutputWriteTags)
                {
                    // Static string.Equals compares ordinally and accepts nulls: two nulls are
                    // equal, while a null and a non-null are not.
                    if (string.Equals(@this.tiaBlocksLadXml, obj.tiaBlocksLadXml))
                    {
                        if (string.Equals(@this.tiaUserFbScl, obj.tiaUserFbScl))
                        {
                            if (string.Equals(@this.tiaGlobalDbXml, obj.tiaGlobalDbXml))
                            {
                                if (string.Equals(@this.tiaPlcTagsXml, obj.tiaPlcTagsXml))
                                {
                                    if (string.Equals(@this.winCcHmiTagsXml, obj.winCcHmiTagsXml))
                                    {
                                        return string.Equals(@this.sha256, obj.sha256);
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
    /// Equality that takes a comparer. It checks scanPeriodMs, taskScheduleKind and taskCycleMs,
    /// then userFbNames through comp, then userFbCount, userFbBodyRungCount, flatRungCount and
    /// minimizedRungCount, and leaves the rest to EqualsTextTail.
    /// </summary>
    internal static bool EqualsHeadWithComparer(TiaUserFbBundle @this, TiaUserFbBundle obj, IEqualityComparer comp, Unit unitVar)
    {
        if (@this.scanPeriodMs == obj.scanPeriodMs)
        {
            if (string.Equals(@this.taskScheduleKind, obj.taskScheduleKind))
            {
                if (@this.taskCycleMs == obj.taskCycleMs)
                {
                    FSharpList<string> names = @this.userFbNames;
                    FSharpList<string> that = obj.userFbNames;
                    // List equality runs element by element using comp; lists of different lengths
                    // are unequal.
                    if (names.Equals(that, comp))
                    {
                        if (@this.userFbCount == obj.userFbCount)
                        {
                            if (@this.userFbBodyRungCount == obj.userFbBodyRungCount)
                            {
                                if (@this.flatRungCount == obj.flatRungCount)
                                {
                                    if (@this.minimizedRungCount == obj.minimizedRungCount)
                                    {
                                        return EqualsTextTail(@this, obj, null);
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
    /// Tail of EqualsStructure. Unlike EqualsTextTail, it treats two NaN rungReductionPct values as
    /// equal, then checks directPhysicalOutputWriteTags and the six string fields from the LAD XML
    /// to sha256.
    /// </summary>
    internal static bool EqualsRealAndTextFields(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        double leftPct = @this.rungReductionPct;
        double rightPct = obj.rungReductionPct;
        bool num;
        if (leftPct == rightPct)
        {
            num = true;
        }
        else if (leftPct != leftPct)
        {
            num = !(rightPct == rightPct);
        }
        else
        {
            // Reached when the left side is a number that differs from the right, e.g. 0.5 against
            // NaN or 0.5 against 0.75.
            num = false;
        }

        if (num)
        {
            if (@this.directPhysicalOutputWriteTags == obj.directPhysicalOutputWriteTags)
            {
                if (string.Equals(@this.tiaBlocksLadXml, obj.tiaBlocksLadXml))
                {
                    if (string.Equals(@this.tiaUserFbScl, obj.tiaUserFbScl))
                    {
                        if (string.Equals(@this.tiaGlobalDbXml, obj.tiaGlobalDbXml))
                        {
                            if (string.Equals(@this.tiaPlcTagsXml, obj.tiaPlcTagsXml))
                            {
                                if (string.Equals(@this.winCcHmiTagsXml, obj.winCcHmiTagsXml))
                                {
                                    return string.Equals(@this.sha256, obj.sha256);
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
    /// Comparer-free equality that reads the same fields in the same order as
    /// EqualsHeadWithComparer. Here mainCompileUnitCount is checked before handing off to
    /// EqualsRealAndTextFields.
    /// </summary>
    internal static bool EqualsStructure(TiaUserFbBundle @this, TiaUserFbBundle obj, Unit unitVar)
    {
        if (@this.scanPeriodMs == obj.scanPeriodMs)
        {
            if (string.Equals(@this.taskScheduleKind, obj.taskScheduleKind))
            {
                if (@this.taskCycleMs == obj.taskCycleMs)
                {
                    // ER equality compares the lists structurally; for string elements this
                    // amounts to element-by-element equality with matching lengths.
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.userFbNames, obj.userFbNames))
                    {
                        if (@this.userFbCount == obj.userFbCount)
                        {
                            if (@this.userFbBodyRungCount == obj.userFbBodyRungCount)
                            {
                                if (@this.flatRungCount == obj.flatRungCount)
                                {
                                    if (@this.minimizedRungCount == obj.minimizedRungCount)
                                    {
                                        if (@this.mainCompileUnitCount == obj.mainCompileUnitCount)
                                        {
                                            return EqualsRealAndTextFields(@this, obj, null);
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

    static UserFbBundleComparer()
    {
        // The nested Cons calls ending in Empty build an F# list that only seeds the HashSet. Any
        // duplicate would be dropped, and lookups ignore case, so "Bool" and "bool" both match
        // "BOOL".
        ReservedKeywords = new HashSet<string>(FSharpList<string>.Cons("IF", FSharpList<string>.Cons("NOT", FSharpList<string>.Cons("THEN", FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Cons("AND", FSharpList<string>.Cons("OR", FSharpList<string>.Cons("XOR", FSharpList<string>.Cons("MOD", FSharpList<string>.Cons("TRUE", FSharpList<string>.Cons("FALSE", FSharpList<string>.Cons("REAL", FSharpList<string>.Cons("LREAL", FSharpList<string>.Cons("DINT", FSharpList<string>.Cons("INT", FSharpList<string>.Cons("UDINT", FSharpList<string>.Cons("UINT", FSharpList<string>.Cons("SINT", FSharpList<string>.Cons("USINT", FSharpList<string>.Cons("LINT", FSharpList<string>.Cons("ULINT", FSharpList<string>.Cons("WORD", FSharpList<string>.Cons("DWORD", FSharpList<string>.Cons("LWORD", FSharpList<string>.Cons("BYTE", FSharpList<string>.Cons("BOOL", FSharpList<string>.Cons("TIME", FSharpList<string>.Cons("T", FSharpList<string>.Empty))))))))))))))))))))))))))))), StringComparer.OrdinalIgnoreCase);
    }
}
