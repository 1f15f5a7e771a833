/*
 * Holds the fixed configuration of the hmi-scada export: its name, lists of target codes with
 * matching sets for membership checks, report file names and paths, the option specifications, and
 * a default provider. Every member is static and set once when the class is first used, except
 * ExportCount, which is a writable int that starts at zero.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.ExportOptionsValidator;
using static Melronor.Export.HmiScada.HmiScadaCommon;

namespace AlarmExport
{
  internal static class HmiScadaExportDefaults
  {
    internal static readonly string ExportName = "hmi-scada";

    internal static readonly FSharpList<string> ServiceCodes = Melronor.Export.HmiScada.HmiScadaCommon.serviceCodes;

    internal static readonly string ReportHtmlFileName = "scada_engineering_report.html";

    internal static readonly string ReportPdfFileName = "scada_engineering_report.pdf";

    /// <summary>
    /// Lists 14 target codes. Two of them come from constants on HmiScadaExportProvider, so
    /// changing those constants also changes this list.
    /// </summary>
    internal static readonly FSharpList<string> AllTargetCodes = ListModule.OfArray<string>(new string[14]
    {
      "hmi",
      "hmi-html",
      "hmi_panel.html",
      "hmi-tags.json",
      "opcua-xml",
      "scada_opcua_nodeset.xml",
      "hmi-vendors-zip",
      "scada",
      "scada-html",
      Melronor.Export.HmiScada.HmiScadaExportProvider.targetScadaReportHtmlFile,
      "scada-pdf",
      Melronor.Export.HmiScada.HmiScadaExportProvider.targetScadaReportPdfFile,
      "svc-11",
      "svc-12"
    });

    /// <summary>
    /// Static initializers run in the order they are written, so this set must stay below
    /// AllTargetCodes. If it were moved above, it would be built from a null list.
    /// </summary>
    internal static readonly FSharpSet<string> AllTargetSet = new FSharpSet<string>(AllTargetCodes);

    /// <summary>
    /// Each of these four codes also appears in AllTargetCodes, so ReportTargetSet is a subset of
    /// AllTargetSet.
    /// </summary>
    internal static readonly FSharpList<string> ReportTargetCodes = ListModule.OfArray<string>(new string[4]
    {
      "hmi-html",
      "opcua-xml",
      "scada-html",
      "scada-pdf"
    });

    internal static readonly FSharpSet<string> ReportTargetSet = new FSharpSet<string>(ReportTargetCodes);

    /// <summary>
    /// This path is the scada folder plus ReportHtmlFileName, written out as a literal. It must be
    /// edited together with that name, and the same holds for ReportPdfPath and ReportPdfFileName.
    /// </summary>
    internal static readonly string ReportHtmlPath = "scada/scada_engineering_report.html";

    internal static readonly string ReportPdfPath = "scada/scada_engineering_report.pdf";

    /// <summary>
    /// Builds 13 specs, and each passes false as its third argument. The paper_size and language
    /// specs give a value list (A4/A3 and ko/en/de/ja), while the other string options pass null.
    /// </summary>
    internal static readonly FSharpList<OptionSpec> OptionSpecs = ListModule.OfArray<OptionSpec>(new OptionSpec[13]
    {
      new OptionSpec("enterprise", OptionKind.NewKString(null), false, "OPC-TAG-1 Enterprise layer name (default UNASSIGNED; never inferred)"),
      new OptionSpec("site", OptionKind.NewKString(null), false, "OPC-TAG-1 Site layer name (default UNASSIGNED; never inferred)"),
      new OptionSpec("area", OptionKind.NewKString(null), false, "OPC-TAG-1 Area layer name (default UNASSIGNED; never inferred)"),
      new OptionSpec("vendors", OptionKind.KArray, false, "Designer tools for hmi-vendors-zip: ls-xpbuilder, siemens-wincc, mitsubishi-got2000, rockwell-ftview, omron-na, codesys-webvisu, beckhoff-tchmi (default all)"),
      new OptionSpec("drawing_no", OptionKind.NewKString(null), false, "ISO 7200 drawing/document number for scada-pdf / scada-html"),
      new OptionSpec("revision", OptionKind.NewKString(null), false, "ISO 7200 document revision code (default A)"),
      new OptionSpec("owner", OptionKind.NewKString(null), false, "ISO 7200 legal owner / company name"),
      new OptionSpec("drawn_by", OptionKind.NewKString(null), false, "ISO 7200 creator name"),
      new OptionSpec("checked_by", OptionKind.NewKString(null), false, "ISO 7200 reviewer name"),
      new OptionSpec("approved_by", OptionKind.NewKString(null), false, "ISO 7200 approver name"),
      new OptionSpec("issue_date", OptionKind.KIsoDate, false, "ISO 7200 issue date (YYYY-MM-DD)"),
      new OptionSpec("paper_size", OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(ListModule.OfArray<string>(new string[2] { "A4", "A3" }))), false, "SCADA/HMI engineering PDF sheet format (A3 or A4; default A3)"),
      new OptionSpec("language", OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(ListModule.OfArray<string>(new string[4] { "ko", "en", "de", "ja" }))), false, "SCADA/HMI engineering PDF language (ko, en, de, ja; default ko)")
    });

    /// <summary>
    /// A single adapter instance is created when the type initializes and is then shared by every
    /// caller of DefaultProvider.
    /// </summary>
    internal static readonly IExportProvider DefaultProvider = new Melronor.Export.HmiScada.HmiScadaExportProvider.ExportProviderAdapter();

    internal static int ExportCount;
  }
}
