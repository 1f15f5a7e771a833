using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class TimingAndHandshakeEmitter
{
    /// <summary>
    /// The "timing" family entry (TimingSafetyDiagExportProvider.generateWithSeal): checks the
    /// option keys, paper size and format, then renders every discovered segment through
    /// BuildTimingExport.
    /// </summary>
    public static EngineeringExport timingWithSeal(ControlProjectIr ir, JsonObject options, string sealDigest)
    {
        CpmAndScanQuantizedTimingEngine.validateKeys(timingOptionKeys, options);
        var paper = EngineeringCommon.getText(options, "paper_size", "A4").Trim().ToUpperInvariant();
        EngineeringCommon.require(string.Equals(paper, "A4") || string.Equals(paper, "A3"), "ENGINEERING_PAPER", "paper_size must be A4 or A3.");
        var normalized = options.DeepClone().AsObject();
        normalized["paper_size"] = JsonValue.Create(paper);
        var format = EngineeringCommon.getText(options, "format", "all").Trim().ToLowerInvariant();
        EngineeringCommon.require(ContainsValue(format, format, timingFormats), "ENGINEERING_FORMAT", "Unknown format '" + format + "'.");
        var report = ReportHelpers.metadata(ir, options, "timing");
        return BuildTimingExport(ir, options, sealDigest, normalized, format, discover(ir), report, null);
    }
}
