using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// Comparison, hashing and equality of the ScanQuantizedCycleTime fields after
/// nominalPhysicalCtMs and scanPeriodMs, in field order.
/// </summary>
public static partial class CpmAndScanQuantizedTimingEngine
{
    internal static int CompareScanTail(ScanQuantizedCycleTime @this, ScanQuantizedCycleTime obj, Unit unitVar) =>
        CompareScanTailWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);

    internal static int CompareScanTailWith(IComparer comp, ScanQuantizedCycleTime @this, ScanQuantizedCycleTime obj, Unit unitVar)
    {
        int c = @this.precedenceHops.CompareTo(obj.precedenceHops);
        if (c != 0) return c;
        c = @this.callHops.CompareTo(obj.callHops);
        if (c != 0) return c;
        c = @this.skipWhenHops.CompareTo(obj.skipWhenHops);
        if (c != 0) return c;
        c = @this.criticalHops.CompareTo(obj.criticalHops);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.scanOverheadMs, obj.scanOverheadMs);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.scanQuantizedCtMs, obj.scanQuantizedCtMs);
        if (c != 0) return c;
        return @this.criticalHopPath.CompareTo(obj.criticalHopPath, comp);
    }

    internal static int ScanCycleHash(IEqualityComparer comp, ScanQuantizedCycleTime @this, Unit unitVar)
    {
        static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        int h = 0;
        h = Mix(h, @this.criticalHopPath.GetHashCode(comp));
        h = Mix(h, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.scanQuantizedCtMs));
        h = Mix(h, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.scanOverheadMs));
        h = Mix(h, @this.criticalHops);
        h = Mix(h, @this.skipWhenHops);
        h = Mix(h, @this.callHops);
        h = Mix(h, @this.precedenceHops);
        h = Mix(h, @this.scanPeriodMs);
        return Mix(h, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.nominalPhysicalCtMs));
    }

    internal static bool ScanTailEquals(ScanQuantizedCycleTime @this, ScanQuantizedCycleTime obj, IEqualityComparer comp, Unit unitVar) =>
        @this.nominalPhysicalCtMs == obj.nominalPhysicalCtMs && @this.scanPeriodMs == obj.scanPeriodMs
        && @this.precedenceHops == obj.precedenceHops && @this.callHops == obj.callHops && @this.skipWhenHops == obj.skipWhenHops
        && @this.criticalHops == obj.criticalHops && @this.scanOverheadMs == obj.scanOverheadMs && @this.scanQuantizedCtMs == obj.scanQuantizedCtMs
        && @this.criticalHopPath.Equals(obj.criticalHopPath, comp);

    internal static bool ScanTailEqualsER(ScanQuantizedCycleTime @this, ScanQuantizedCycleTime obj, Unit unitVar) =>
        @this.precedenceHops == obj.precedenceHops && @this.callHops == obj.callHops && @this.skipWhenHops == obj.skipWhenHops
        && @this.criticalHops == obj.criticalHops
        && (@this.scanOverheadMs == obj.scanOverheadMs || (double.IsNaN(@this.scanOverheadMs) && double.IsNaN(obj.scanOverheadMs)))
        && (@this.scanQuantizedCtMs == obj.scanQuantizedCtMs || (double.IsNaN(@this.scanQuantizedCtMs) && double.IsNaN(obj.scanQuantizedCtMs)))
        && @this.criticalHopPath.Equals(obj.criticalHopPath);
}
