using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class CpmAndScanQuantizedTimingEngine
{
    /// <summary>Rejects any option key outside the allowed set (ReportHelpers.allowedKeys).</summary>
    public static void validateKeys(FSharpSet<string> allowed, JsonObject options) =>
        ReportHelpers.allowedKeys(options, SetModule.ToList(allowed));
}
