/*
 * Turns an ElectricalPlan into the rows of the electrical IO-BOM workbook: device rows, channel
 * schedule text, per-kind sizing text and terminal rows. Channel positions are found by flattening
 * the channel lists of the plan's module allocations in allocation order, and both positionOf and
 * terminalRows read that flattened list. scalarText is the one path by which typed values become
 * cell text, and safeStateOf reuses it for bound channels. The small helpers map rows and
 * positions to fixed text tokens or styled cells, and nested mapper objects do the per-row work.
 */
using System;
using App.Reporting;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.Abstractions.IoChannelPlan;
using static Melronor.Export.Abstractions.OoxmlWorkbookWriter;

namespace Melronor.Export.Electrical
{
  /// <summary>Workbook rows for the electrical IO-BOM (devices, schedule,
  /// sizing, terminals). The allocation and the ordering rules live in the
  /// model.</summary>
  public static partial class IoBomWorkbookEmitter
  {
    /// <summary>Sheet names, in the fixed order.</summary>
    public static Microsoft.FSharp.Collections.FSharpList<string> sheetNames => ReportTables.SectionTitles;

    /// <summary>The procurement note, fixed exactly.</summary>
    public static string procurementNote => ReportTables.Disclaimer;

    /// <summary>
    /// Picks a letter from the module's role with an ordinal, case-sensitive match: PSU gives G,
    /// CPU gives K, BASE gives U, and any other role, "psu" included, gives N. It then fills the
    /// format with 1 and that letter, so a CPU becomes "=CTRL+R1-K1".
    /// </summary>
    internal static string infrastructureTag(InfrastructureModule item)
    {
      string text;
      string category = item.roleValue;
      if (string.Equals(category, "PSU"))
      {
        text = "G";
      }
      else if (string.Equals(category, "CPU"))
      {
        text = "K";
      }
      else if (string.Equals(category, "BASE"))
      {
        text = "U";
      }
      else
      {
        text = "N";
      }
      string letter = text;
      // The number put into the format is always 1 here, so every infrastructure tag carries R1.
      return FSharpFunc<int, string>.InvokeFast<string>(new IoBomWorkbookEmitter.IntToStringFunctionBinder(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("=CTRL+R%d-%s1"))), 1, letter);
    }

    /// <summary>The exact value as it is written into the workbook. The number is
    /// formatted in the invariant culture with round-trip precision; the token
    /// values are fixed tokens.</summary>
    public static string scalarText(ScalarValue value)
    {
      // The cases are tested in turn, and any value that matches none of them falls through to
      // NOT_APPLICABLE at the end.
      if (value.IsBooleanValue)
      {
        return ((ScalarValue.BooleanValue)value).Item ? "TRUE" : "FALSE";
      }
      if (value.IsIntegerValue)
      {
        return ((ScalarValue.IntegerValue)value).Item.ToString(ReportHelpers.inv);
      }
      if (value.IsRealValue)
      {
        // The "R" format with the invariant culture gives text that parses back to the same number
        // and always uses "." as the decimal point, so 0.1 is written as "0.1".
        return ((ScalarValue.RealValue)value).Item.ToString("R", ReportHelpers.inv);
      }
      if (value.IsLRealValue)
      {
        return ((ScalarValue.LRealValue)value).Item.ToString("R", ReportHelpers.inv);
      }
      if (value.IsStringValue)
      {
        // A null string is written as an empty cell text.
        return ((ScalarValue.StringValue)value).Item ?? "";
      }
      if (value.IsUnmeasuredValue)
      {
        return "UNMEASURED";
      }
      return "NOT_APPLICABLE";
    }

    /// <summary>Safe state of a channel: NOT_APPLICABLE for inputs, the bound
    /// safe value when a binding exists, otherwise the row's own safe text.</summary>
    public static string safeStateOf(ElectricalPlan plan, IoChannelRow row)
    {
      // Only the exact token "INPUT" returns early. Any other direction, a lowercase "input" among
      // them, goes on to the binding lookup.
      if (string.Equals(row.Direction, "INPUT"))
      {
        return "NOT_APPLICABLE";
      }
      // Bindings are keyed by the row's Id. An F# None is null, so the null check below tells a
      // found binding from a missing one.
      FSharpOption<IoChannelBindingV2> fSharpOption = MapModule.TryFind<string, IoChannelBindingV2>(row.Id, plan.Allocation.bindingsByName);
      if (fSharpOption != null)
      {
        FSharpOption<IoChannelBindingV2> fSharpOption2 = fSharpOption;
        IoChannelBindingV2 value = fSharpOption2.Value;
        return IoBomWorkbookEmitter.scalarText(value.SafeValue);
      }
      // With no binding, the row's own Safe text is used unchanged.
      return row.Safe;
    }

    /// <summary>The visible text for 'Kind': UNSUPPORTED_TEXT and bound rows
    /// show their kind; an unbound row shows the fixed token LOGICAL.</summary>
    internal static string displayKind(IoChannelRow row)
    {
      // UNSUPPORTED_TEXT is shown as it stands even on an unbound row, so it is never hidden
      // behind LOGICAL.
      if (string.Equals(row.Kind, "UNSUPPORTED_TEXT"))
      {
        return row.Kind;
      }
      if (row.Bound)
      {
        return row.Kind;
      }
      return "LOGICAL";
    }

    /// <summary>
    /// Rebuilds the flattened position list on each call, so the cost grows with the plan's total
    /// channel count. It returns the first position the matcher accepts, or None when none does.
    /// </summary>
    internal static FSharpOption<ChannelPosition> positionOf(ElectricalPlan plan, IoChannelRow row)
    {
      FSharpList<ChannelPosition> source = ListModule.Collect<ModuleAllocation, ChannelPosition>(IoBomWorkbookEmitter.ModuleChannelsSelector.Instance, plan.Allocation.moduleAllocationList);
      IoBomWorkbookEmitter.PositionRowMatcher matcher = new IoBomWorkbookEmitter.PositionRowMatcher(row);
      return ListModule.TryFind<ChannelPosition>(matcher, source);
    }

    /// <summary>
    /// An occupied position shows the Logical name of its row. An empty one is a spare, and a
    /// PAIRING_GAP status is marked as such.
    /// </summary>
    internal static string functionText(ChannelPosition position)
    {
      FSharpOption<IoChannelRow> slot = position.rowValue;
      if (slot != null)
      {
        FSharpOption<IoChannelRow> fSharpOption = slot;
        return fSharpOption.Value.Logical;
      }
      if (string.Equals(position.statusValue, "PAIRING_GAP"))
      {
        return "PAIRING_GAP (SPARE)";
      }
      return "SPARE";
    }

    /// <summary>
    /// Surge advice is given only for occupied DO, AI or AO positions. Spares and all other kinds
    /// get NOT_APPLICABLE.
    /// </summary>
    internal static string surgeText(ChannelPosition position)
    {
      string kind = position.kindValue;
      FSharpOption<IoChannelRow> slot = position.rowValue;
      if (string.Equals(kind, "DO"))
      {
        if (slot != null)
        {
          return "Flywheel diode / surge killer at coil";
        }
      }
      else if (string.Equals(kind, "AI") || string.Equals(kind, "AO"))
      {
        if (slot != null)
        {
          return "Shield FG single-end ground";
        }
      }
      return "NOT_APPLICABLE";
    }

    /// <summary>
    /// Only DO gets the 0.75sq ferrule. Every other kind, unknown ones included, gets 0.5sq.
    /// </summary>
    internal static string ferruleText(string kind)
    {
      if (string.Equals(kind, "DO"))
      {
        return "0.75sq insulated ferrule, both ends";
      }
      return "0.5sq insulated ferrule, both ends";
    }

    /// <summary>
    /// BOUND gets the good style and SPARE the plain body style. Any other status, PAIRING_GAP for
    /// one, gets the warning style.
    /// </summary>
    internal static XlCell statusCell(string v)
    {
      XlStyle st;
      if (string.Equals(v, "BOUND"))
      {
        st = XlStyle.StatusGood;
      }
      else if (string.Equals(v, "SPARE"))
      {
        st = XlStyle.BodyText;
      }
      else
      {
        st = XlStyle.StatusWarn;
      }
      return XlCell.NewStr(v, st);
    }

    public static FSharpList<FSharpList<XlCell>> devicesRows(ElectricalPlan plan)
    {
      RackAllocation rack = plan.Allocation;
      // Infrastructure rows come first, one per module, and the rows from each module allocation
      // follow in allocation order.
      return Operators.op_Append<FSharpList<XlCell>>(ListModule.Map<InfrastructureModule, FSharpList<XlCell>>(new IoBomWorkbookEmitter.DeviceRowMapper(rack), plan.Infrastructure), ListModule.Collect<ModuleAllocation, FSharpList<XlCell>>(IoBomWorkbookEmitter.DeviceRowCollector.Instance, rack.moduleAllocationList));
    }

    public static FSharpList<string> devicesHeaders => ReportTables.WireScheduleColumns;

    public static FSharpList<string> scheduleHeaders => ReportTables.ChannelColumns;

    public static FSharpList<string> sizingHeaders => ReportTables.ModuleSizingColumns;

    public static FSharpList<string> terminalHeaders => ReportTables.TerminalStripColumns;

    public static FSharpList<string> powerHeaders => ReportTables.PowerBudgetColumns;

    public static FSharpList<string> bomHeaders => ReportTables.PurchaseBomColumns;

    public static FSharpList<FSharpList<string>> scheduleTextRows(ElectricalPlan plan)
    {
      // Gives one text row per channel row, in the order of channelRows.
      return ListModule.Map<IoChannelRow, FSharpList<string>>(new IoBomWorkbookEmitter.ChannelRowFormatter(plan), plan.Allocation.channelRows);
    }

    public static FSharpList<FSharpList<string>> sizingTextRows(ElectricalPlan plan)
    {
      // Gives one text row per KindSizing entry, in list order.
      return ListModule.Map<KindSizing, FSharpList<string>>(new IoBomWorkbookEmitter.KindSizingRowFormatter(plan), plan.Allocation.kindSizingList);
    }

    public static FSharpList<FSharpList<XlCell>> terminalRows(ElectricalPlan plan)
    {
      // Uses the same flattening as positionOf, so spare and pairing-gap positions also get a
      // terminal row, one per channel position.
      FSharpList<ChannelPosition> positions = ListModule.Collect<ModuleAllocation, ChannelPosition>(IoBomWorkbookEmitter.ModuleChannelsSelector.Instance, plan.Allocation.moduleAllocationList);
      return ListModule.Map<ChannelPosition, FSharpList<XlCell>>(IoBomWorkbookEmitter.ChannelBomRowMapper.Instance, positions);
    }
  }
}
