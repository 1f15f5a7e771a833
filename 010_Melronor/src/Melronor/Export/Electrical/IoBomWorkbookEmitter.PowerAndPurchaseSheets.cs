/*
 * Builds two worksheets for the electrical I/O workbook from an ElectricalPlan: a 24VDC power
 * budget and a purchase bill of materials. Each method turns plan data into rows of XlCell and
 * lets OoxmlWorkbookWriter.sheet assemble an XlSheet with the matching headers. It then copies
 * that sheet into a new XlSheet that adds a title banner and replaces the autofilter or validation
 * settings. Formulas and ranges are A1-style strings whose row numbers take row 3 as the first
 * data row, so they hold only while rows come out in the order built here.
 */
namespace Melronor.Export.Electrical;

using System;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.OoxmlWorkbookWriter;

public static partial class IoBomWorkbookEmitter
{
  /// <summary>
  /// Lays out one row per budget line, then five summary rows: total, design current, recommended
  /// supply, backplane current and a planning note. The summary formulas point at each other by
  /// computed row number, so inserting or reordering rows here shifts every reference.
  /// </summary>
  internal static XlSheet powerSheet(ElectricalPlan plan)
  {
    PowerBudget budget = plan.PowerBudget;
    Microsoft.FSharp.Collections.FSharpList<PowerBudgetLine> sortedLines = budget.Lines;
    // PowerBudgetRowBuilder receives each line with its zero-based index; rows keep the order of
    // budget.Lines.
    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<XlCell>> lineRows =
      Microsoft.FSharp.Collections.ListModule.MapIndexed<PowerBudgetLine, Microsoft.FSharp.Collections.FSharpList<XlCell>>(
        (Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<PowerBudgetLine, Microsoft.FSharp.Collections.FSharpList<XlCell>>>)PowerBudgetRowBuilder.Instance, sortedLines);
    // With n lines in rows 3 to n+2, the total lands on row n+3; for 4 lines the lines fill rows 3
    // to 6 and the total is row 7.
    int totalRow = 3 + sortedLines.Length;
    // This is the design-current row, one below the total; the recommended-supply row after it
    // tests this row's column E.
    int supplyRow = totalRow + 1;
    // Nested IF picks a supply size from the design current: zero or less gives the %s text, and
    // the 2500, 5000, 10000 and 20000 mA bounds give 2.5A to 20A. Anything larger gives
    // ABOVE_20A_SPLIT_SUPPLIES. For 3000 mA the first two tests fail and the third returns 5A.
    Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> supplyPrinter =
      Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, string, int, int, int, int>>("IF(E%d<=0,\"%s\",IF(E%d<=2500,\"2.5A\",IF(E%d<=5000,\"5A\",IF(E%d<=10000,\"10A\",IF(E%d<=20000,\"20A\",\"ABOVE_20A_SPLIT_SUPPLIES\")))))"));
    // All six holes get supplyRow except %s, which gets the no-bound-channel text; InvokeFast
    // supplies the first five curried arguments and Invoke the last.
    string supplyFormula =
      Microsoft.FSharp.Core.FSharpFunc<int, string>.InvokeFast<int, int, int, Microsoft.FSharp.Core.FSharpFunc<int, string>>(
        supplyPrinter,
        supplyRow, "NOT_REQUIRED_NO_BOUND_CHANNEL", supplyRow, supplyRow, supplyRow).Invoke(supplyRow);

    XlCell xlStr = XlCell.NewStr("Total 24VDC load (mA)", XlStyle.SectionHeader);
    XlCell blank = XlCell.NewBlank(XlStyle.SectionHeader);
    XlCell blank2 = XlCell.NewBlank(XlStyle.SectionHeader);
    XlCell blank3 = XlCell.NewBlank(XlStyle.SectionHeader);
    // Sums column E from row 3 to the row just above the total.
    Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> totalPrinter =
      Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, int>>("SUM(E%d:E%d)"));
    // Multiplies the total in column E of the total row by the safety factor in column D of the
    // design row itself.
    Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> designPrinter =
      Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, int>>("E%d*D%d"));
    // Each summary row has six cells, lining up with the line rows in columns A to F. Formula
    // cells also carry TotalMa, DesignMa ("R" format with ReportHelpers.inv) or RecommendedSmps
    // next to the formula text. With 4 lines, row 7 holds SUM(E3:E6), row 8 holds E7*D8 and row 9
    // tests E8. The safety factor is a plain InputEditable number, so editing it flows through
    // both formulas.
    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<XlCell>> rows =
      Microsoft.FSharp.Collections.ListModule.OfArray<Microsoft.FSharp.Collections.FSharpList<XlCell>>(new Microsoft.FSharp.Collections.FSharpList<XlCell>[]
      {
        Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[]
        {
          xlStr,
          blank,
          blank2,
          blank3,
          XlCell.NewFormula(
            Microsoft.FSharp.Core.FSharpFunc<int, int>.InvokeFast<string>(
              (Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>)new CountRatioFormatterFactory(totalPrinter), 3, totalRow - 1),
            Microsoft.FSharp.Core.FSharpOption<string>.Some(budget.TotalMa.ToString("R", ReportHelpers.inv)),
            XlStyle.BodyDecimal2),
          XlCell.NewStr("sum of the lines above", XlStyle.BodyText)
        }),
        Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[]
        {
          XlCell.NewStr("Design current (mA) = total x safety factor", XlStyle.SectionHeader),
          XlCell.NewBlank(XlStyle.SectionHeader),
          XlCell.NewBlank(XlStyle.SectionHeader),
          XlCell.NewNum(budget.SafetyFactor, XlStyle.InputEditable),
          XlCell.NewFormula(
            Microsoft.FSharp.Core.FSharpFunc<int, int>.InvokeFast<string>(
              (Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>)new CountRatioFormatterFactory(designPrinter), totalRow, supplyRow),
            Microsoft.FSharp.Core.FSharpOption<string>.Some(budget.DesignMa.ToString("R", ReportHelpers.inv)),
            XlStyle.BodyDecimal2),
          XlCell.NewStr("safety factor editable", XlStyle.BodyText)
        }),
        Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[]
        {
          XlCell.NewStr("Recommended SMPS rating (24VDC)", XlStyle.SectionHeader),
          XlCell.NewBlank(XlStyle.SectionHeader),
          XlCell.NewBlank(XlStyle.SectionHeader),
          XlCell.NewBlank(XlStyle.SectionHeader),
          XlCell.NewFormula(supplyFormula, Microsoft.FSharp.Core.FSharpOption<string>.Some(budget.RecommendedSmps), XlStyle.BodyText),
          XlCell.NewStr("2.5A / 5A / 10A / 20A thresholds on the design current", XlStyle.BodyText)
        }),
        Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[]
        {
          XlCell.NewStr("Backplane (5V) current total (mA), supplied by the rack PSU", XlStyle.BodyText),
          XlCell.NewInt(budget.BackplaneMa, XlStyle.BodyInt),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewStr("planning currents of sized modules and presets", XlStyle.BodyText)
        }),
        Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[]
        {
          XlCell.NewStr("Planning values only: verify against vendor datasheets; physical acceptance NOT_RUN", XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText),
          XlCell.NewBlank(XlStyle.BodyText)
        })
      });

    // Summary rows go after the line rows, which keeps the row arithmetic above valid.
    XlSheet sheet = OoxmlWorkbookWriter.sheet(
        "24VDC Power Budget",
      powerHeaders,
      Microsoft.FSharp.Core.Operators.op_Append(lineRows, rows)
    );
    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<XlCell>> banner = Microsoft.FSharp.Collections.ListModule.OfArray<Microsoft.FSharp.Collections.FSharpList<XlCell>>(new Microsoft.FSharp.Collections.FSharpList<XlCell>[]
    {
      Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[] { XlCell.NewStr("24VDC power budget - planning values; blue cells are editable", XlStyle.TitleBanner) })
    });

    // Copies every field of the sheet above but adds the banner and forces the autofilter argument
    // to false.
    return new XlSheet(
      sheet.Name,
      banner,
      sheet.Headers,
      sheet.Rows,
      sheet.FreezeHeader,
      false,
      sheet.Validations,
      sheet.Landscape,
      sheet.PaperSize,
      sheet.ColumnWidthOverrides
    );
  }

  /// <summary>
  /// Lists preset sizings first and infrastructure modules after as six-field tuples, turns them
  /// into cell rows, and attaches one validation over column F of the data rows.
  /// </summary>
  internal static XlSheet purchaseSheet(ElectricalPlan plan)
  {
    RackAllocation allocation = plan.Allocation;
    // Keeps only sizings accepted by RackSlotChannelAllocator.PositiveSizingPredicate.Shared, then
    // KindSizingRowMapper maps each to the six-field tuple.
    Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, int, string, string>> presetRows =
      Microsoft.FSharp.Collections.ListModule.Map<KindSizing, Tuple<string, string, string, int, string, string>>(
        (Microsoft.FSharp.Core.FSharpFunc<KindSizing, Tuple<string, string, string, int, string, string>>)KindSizingRowMapper.Instance,
        Microsoft.FSharp.Collections.ListModule.Filter<KindSizing>((Microsoft.FSharp.Core.FSharpFunc<KindSizing, bool>)RackSlotChannelAllocator.PositiveSizingPredicate.Shared, allocation.kindSizingList));

    // Infrastructure modules map to the same tuple shape, so both lists can be concatenated and
    // built by one row builder.
    Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, int, string, string>> infrastructureRows =
      Microsoft.FSharp.Collections.ListModule.Map<InfrastructureModule, Tuple<string, string, string, int, string, string>>(
        (Microsoft.FSharp.Core.FSharpFunc<InfrastructureModule, Tuple<string, string, string, int, string, string>>)InfrastructureModuleRowMapper.Instance, plan.Infrastructure);

    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<XlCell>> rows =
      Microsoft.FSharp.Collections.ListModule.MapIndexed<Tuple<string, string, string, int, string, string>, Microsoft.FSharp.Collections.FSharpList<XlCell>>(
        (Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string, string, int, string, string>, Microsoft.FSharp.Collections.FSharpList<XlCell>>>)BomRowCellsBuilder.Instance,
        Microsoft.FSharp.Core.Operators.op_Append(presetRows, infrastructureRows));

    // Last row of the validation range; with n data rows starting at row 3 it is n+2.
    int lastDataRow = 3; // assigned by branch below
    {
      int c1 = 3;
      int c2 = rows.Length;
      int c3;
      // An empty list counts as one row so the range still covers row 3 alone (F3:F3); otherwise
      // c2 and other both hold rows.Length and the comparison yields that length.
      if (rows.Length < 1)
        c3 = 1;
      else
      {
        int other = rows.Length;
        c3 = c2 >= other ? c2 : other;
      }
      // For 5 rows: 3 + 5 - 1 = 7, giving F3:F7.
      lastDataRow = c1 + c3 - 1;
    }
    XlSheet fileSheet = OoxmlWorkbookWriter.sheet("Purchase BOM", bomHeaders, rows);
    string name = fileSheet.Name;
    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<XlCell>> banner = Microsoft.FSharp.Collections.ListModule.OfArray<Microsoft.FSharp.Collections.FSharpList<XlCell>>(new Microsoft.FSharp.Collections.FSharpList<XlCell>[]
    {
      Microsoft.FSharp.Collections.ListModule.OfArray<XlCell>(new XlCell[] { XlCell.NewStr("Purchase BOM - quantities counted from the Devices sheet; engineering review required before ordering", XlStyle.TitleBanner) })
    });
    Microsoft.FSharp.Collections.FSharpList<string> headers = fileSheet.Headers;
    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<XlCell>> r = fileSheet.Rows;
    bool freeze = fileSheet.FreezeHeader;
    bool autoFilter = fileSheet.AutoFilter;
    // Yields an F-column range from 3 to lastDataRow, applied through CountRatioFormatterFactory.
    Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> rangePrinter =
      Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, int>>("F%d:F%d"));
    // The single validation pairs that range with CATALOG_PRESET, USER_OVERRIDE and
    // ENGINEER_CONFIRMED, replacing whatever validations the base sheet held.
    Microsoft.FSharp.Collections.FSharpList<XlValidation> validations =
      Microsoft.FSharp.Collections.ListModule.OfArray<XlValidation>(new XlValidation[]
      {
        new XlValidation(
          Microsoft.FSharp.Core.FSharpFunc<int, int>.InvokeFast<string>(
            (Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>)new CountRatioFormatterFactory(rangePrinter), 3, lastDataRow),
          Microsoft.FSharp.Collections.ListModule.OfArray<string>(new[] { "CATALOG_PRESET", "USER_OVERRIDE", "ENGINEER_CONFIRMED" })
        )
      });
    // Unlike the power sheet, this keeps the base sheet's autofilter setting.
    return new XlSheet(name, banner, headers, r, freeze, autoFilter, validations, fileSheet.Landscape, fileSheet.PaperSize, fileSheet.ColumnWidthOverrides);
  }
}
