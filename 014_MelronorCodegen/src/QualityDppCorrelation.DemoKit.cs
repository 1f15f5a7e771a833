using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation {
    /// <summary>
    /// A demo-kit station is a Work whose last Id segment is "ST" followed by digits, e.g.
    /// "Line.ST4".
    /// </summary>
    internal static bool IsDemoKitStation(IrWork w) {
        var seg = GetLastIdSegment(w);
        if (seg.Length < 3 || !seg.StartsWith("ST", StringComparison.OrdinalIgnoreCase)) return false;
        for (int i = 2; i < seg.Length; i++) {
            if (!char.IsAsciiDigit(seg[i])) return false;
        }
        return true;
    }

    [Serializable]
    internal sealed class DemoKitFilters : FSharpFunc<IrWork, bool> {
        public override bool Invoke(IrWork w) => IsDemoKitStation(w);
        internal static readonly DemoKitFilters Instance = new DemoKitFilters();
    }

    /// <summary>The Works that are no demo-kit station, kept after the stations.</summary>
    [Serializable]
    internal sealed class WorkFilters : FSharpFunc<IrWork, bool> {
        public override bool Invoke(IrWork w) => !IsDemoKitStation(w);
        internal static readonly WorkFilters Instance = new WorkFilters();
    }

    /// <summary>The ST4 inspection station that the demokit_st4 preset measures.</summary>
    [Serializable]
    internal sealed class InspectionWorkFilter : FSharpFunc<IrWork, bool> {
        public override bool Invoke(IrWork w) => string.Equals(GetLastIdSegment(w), "ST4", StringComparison.OrdinalIgnoreCase);
        internal static readonly InspectionWorkFilter Instance = new InspectionWorkFilter();
    }

    /// <summary>An assembly Work other than the primary station.</summary>
    [Serializable]
    internal sealed class AssemblyWorkFilter : FSharpFunc<IrWork, bool> {
        public IrWork primary;

        internal AssemblyWorkFilter(IrWork primary) {
            this.primary = primary;
        }

        public override bool Invoke(IrWork w) {
            if (string.Equals(w.Id, primary.Id)) return false;
            var seg = GetLastIdSegment(w);
            return seg.Contains("ASSY", StringComparison.OrdinalIgnoreCase) || seg.Contains("ASSEMBL", StringComparison.OrdinalIgnoreCase);
        }
    }
}
