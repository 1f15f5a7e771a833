/*
 * Converts parsed SOP data into workbook rows and sheets. Each F# function object here turns one
 * input into one piece of a sheet: a localized banner string, a row of cells, or a whole sheet.
 * FlowSheetBuilder2 is the piece that combines the others. It maps each flow's steps through
 * StepToRowMapper into table rows, and takes the banner text from whichever formatter its shared
 * reference holds when it runs. The name/value and triple mappers are stateless, so each exposes a
 * single reusable Instance.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.Abstractions.OoxmlWorkbookWriter;
using BannerFormat = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>;
using SheetNameFormat = Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>;

namespace Melronor.Export.CadTwinMedia;

/// Standard operation sheet (SOP) emitter: projects an SopDocument
/// into an .xlsx workbook with one sheet per flow.
public static partial class AssemblySopEmitter {

  /// Japanese flow banner:
  /// "<project> · <system> (<kind>) · 工程フロー <flow> · NominalPhysicalCT <n> ms / ScanQuantizedCT <n> ms".
  internal sealed partial class JapaneseSummaryFormatter : FSharpFunc<SopFlowSheet, string> {
    /// <summary>
    /// Builds the six-argument curried formatter on every call, then fills four string slots and
    /// two millisecond slots. The project name and both cycle times come from the document, while
    /// the system, kind and flow texts come from the flow.
    /// </summary>
    public override string Invoke(SopFlowSheet f) {
      BannerFormat banner = PrintfModule.PrintFormatToStringThen<BannerFormat>(
        new PrintfFormat<BannerFormat, Unit, string, string, Tuple<string, string, string, string, int, int>>(
          "%s · %s (%s) · 工程フロー %s · NominalPhysicalCT %d ms / ScanQuantizedCT %d ms"));
      // InvokeFast applies the first five arguments in one step and returns a one-argument
      // function. Invoking that function with the scan-quantized cycle time completes the string.
      return FSharpFunc<string, string>.InvokeFast<string, string, int, FSharpFunc<int, string>>(
        banner,
        document.projectName,
        f.systemNameText,
        f.systemKindText,
        f.flowNameText,
        document.nominalPhysicalCtMs).Invoke(document.scanQuantizedCtMs);
    }
  }

  /// Korean flow banner:
  /// "<project> · <system> (<kind>) · 공정 흐름 <flow> · NominalPhysicalCT <n> ms / ScanQuantizedCT <n> ms".
  internal sealed class KoreanSummaryFormatter : FSharpFunc<SopFlowSheet, string> {
    /// <summary>
    /// Captured at construction, so every banner from this instance uses the same project name and
    /// cycle times.
    /// </summary>
    public SopDocument document;

    internal KoreanSummaryFormatter(SopDocument document) {
      this.document = document;
    }

    /// <summary>
    /// Works the same way as the Japanese formatter; only the literal flow label in the format
    /// differs.
    /// </summary>
    public override string Invoke(SopFlowSheet f) {
      BannerFormat banner = PrintfModule.PrintFormatToStringThen<BannerFormat>(
        new PrintfFormat<BannerFormat, Unit, string, string, Tuple<string, string, string, string, int, int>>(
          "%s · %s (%s) · 공정 흐름 %s · NominalPhysicalCT %d ms / ScanQuantizedCT %d ms"));
      return FSharpFunc<string, string>.InvokeFast<string, string, int, FSharpFunc<int, string>>(
        banner,
        document.projectName,
        f.systemNameText,
        f.systemKindText,
        f.flowNameText,
        document.nominalPhysicalCtMs).Invoke(document.scanQuantizedCtMs);
    }
  }

  /// (name, value) -> [name (mono); value (text)].
  internal sealed class NameValueRowMapper : FSharpFunc<Tuple<string, string>, FSharpList<XlCell>> {
    internal NameValueRowMapper() {
    }

    public override FSharpList<XlCell> Invoke(Tuple<string, string> tupledArg) {
      string name = tupledArg.Item1;
      string value = tupledArg.Item2;
      // The name cell uses the monospace body style and the value cell uses plain body text.
      return FSharpList<XlCell>.Cons(XlCell.NewStr(name, XlStyle.BodyMono),
             FSharpList<XlCell>.Cons(XlCell.NewStr(value, XlStyle.BodyText),
             FSharpList<XlCell>.Empty));
    }

    /// <summary>
    /// Holds no state, so one shared instance serves every call.
    /// </summary>
    internal static readonly NameValueRowMapper Instance = new NameValueRowMapper();
  }

  /// One SopStep -> one table row, columns in SopStep field order.
  internal sealed class StepToRowMapper : FSharpFunc<SopStep, FSharpList<XlCell>> {
    /// <summary>
    /// Passed to the start-condition, sensor and abnormal-text helpers. The actuator column does
    /// not take it.
    /// </summary>
    public string lang;

    internal StepToRowMapper(string lang) {
      this.lang = lang;
    }

    public override FSharpList<XlCell> Invoke(SopStep st) {
      // An F# empty list has a null tail, so this test is true exactly when there are no call
      // targets. In that case the category cell holds only the category name; otherwise the joined
      // targets follow an arrow.
      string callTargetsText = (st.callTargets.TailOrNull == null) ? "" : (" → " + join(st.callTargets));
      // Emits ten cells. The index, duration and watchdog values are widened to long for the
      // integer cell style.
      return FSharpList<XlCell>.Cons(XlCell.NewInt((long)(st.stepIndex), XlStyle.BodyInt),
             FSharpList<XlCell>.Cons(XlCell.NewStr(st.workIdentifier, XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(st.categoryName + callTargetsText, XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(st.systemKindName, XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewInt((long)(st.durationMillis), XlStyle.BodyInt),
             FSharpList<XlCell>.Cons(XlCell.NewInt((long)(st.watchdogMillis), XlStyle.BodyInt),
             FSharpList<XlCell>.Cons(XlCell.NewStr(startConditionFor(lang, st), XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(actuatorText(st), XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(sensorTextFor(lang, st), XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(abnormalTextFor(lang, st), XlStyle.BodyText),
             FSharpList<XlCell>.Empty))))))))));
    }
  }

  /// Build one XlSheet per SopFlowSheet. The sheet name is
  /// "SOP <n> <system>.<flow>" with n counted from 1; the banner row
  /// carries the localized flow title. A flow without steps still
  /// emits its sheet.
  internal sealed class FlowSheetBuilder2 : OptimizedClosures.FSharpFunc<int, SopFlowSheet, XlSheet> {
    public string lang;
    /// <summary>
    /// This is a shared reference cell whose contents are read on each Invoke. A formatter stored
    /// into it after this builder is created is still the one used.
    /// </summary>
    public FSharpRef<FSharpFunc<SopFlowSheet, string>> flowBannerFmt;

    internal FlowSheetBuilder2(string lang, FSharpRef<FSharpFunc<SopFlowSheet, string>> flowBannerFmt) {
      this.lang = lang;
      this.flowBannerFmt = flowBannerFmt;
    }

    public override XlSheet Invoke(int i, SopFlowSheet f) {
      // The index i is zero-based and is printed as i + 1. For example, i = 0 with system "A" and
      // flow "F1" gives "SOP 1 A.F1".
      SheetNameFormat sheetNameFmt = PrintfModule.PrintFormatToStringThen<SheetNameFormat>(
        new PrintfFormat<SheetNameFormat, Unit, string, string, Tuple<int, string, string>>("SOP %d %s.%s"));
      string sheetName =
        FSharpFunc<int, string>.InvokeFast<string, string>(sheetNameFmt, (i) + 1, f.systemNameText, f.flowNameText);

      var headers = stepHeadersFor(lang);
      // A flow with an empty step list maps to an empty row list, so the sheet is still produced
      // with headers only.
      var rows = ListModule.Map<SopStep, FSharpList<XlCell>>(new StepToRowMapper(lang), f.stepList);

      var baseSheet = sheet(sheetName, headers, rows);

      // The banner is a single cell styled TitleBanner, holding the text produced by the current
      // formatter.
      var bannerRow = FSharpList<XlCell>.Cons(XlCell.NewStr(flowBannerFmt.contents.Invoke(f),
                                         XlStyle.TitleBanner),
                                FSharpList<XlCell>.Empty);
      // This one-row list goes into the slot after the name. Whatever sheet() had placed in that
      // slot is not carried over.
      var updatedRows = FSharpList<FSharpList<XlCell>>.Cons(bannerRow,
                                  FSharpList<FSharpList<XlCell>>.Empty);

      // XlSheet is rebuilt with every other field copied unchanged from the sheet() result.
      return new XlSheet(baseSheet.Name,
                         updatedRows,
                         baseSheet.Headers,
                         baseSheet.Rows,
                         baseSheet.FreezeHeader,
                         baseSheet.AutoFilter,
                         baseSheet.Validations,
                         baseSheet.Landscape,
                         baseSheet.PaperSize,
                         baseSheet.ColumnWidthOverrides);
    }
  }

  /// (a, b, c) -> three text cells.
  internal sealed class TripleRowMapper : FSharpFunc<Tuple<string, string, string>, FSharpList<XlCell>> {
    internal TripleRowMapper() {
    }

    public override FSharpList<XlCell> Invoke(Tuple<string, string, string> tupledArg) {
      string first = tupledArg.Item1;
      string second = tupledArg.Item2;
      string third = tupledArg.Item3;
      // All three cells use the plain body text style, in tuple order.
      return FSharpList<XlCell>.Cons(XlCell.NewStr(first, XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(second, XlStyle.BodyText),
             FSharpList<XlCell>.Cons(XlCell.NewStr(third, XlStyle.BodyText),
             FSharpList<XlCell>.Empty)));
    }

    /// <summary>
    /// Stateless like NameValueRowMapper, so it is shared through a single instance.
    /// </summary>
    internal static readonly TripleRowMapper Instance = new TripleRowMapper();
  }
}
