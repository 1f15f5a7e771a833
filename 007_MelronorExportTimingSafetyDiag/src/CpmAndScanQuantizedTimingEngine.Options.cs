using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class CpmAndScanQuantizedTimingEngine
{
    /// <summary>Rejects any option key outside the allowed set (ReportHelpers.allowedKeys).</summary>
    public static void validateKeys(FSharpSet<string> allowed, JsonObject options) =>
        ReportHelpers.allowedKeys(options, SetModule.ToList(allowed));

    /// <summary>
    /// Per-work ceiling quantization error (hopModel): ceil(T/scan)*scan - T, e.g. 25 ms on a
    /// 10 ms scan gives 5 ms.
    /// </summary>
    internal static double quantizeErrorMs(int scan, double durationMs) =>
        System.Math.Ceiling(durationMs / scan) * scan - durationMs;
}
