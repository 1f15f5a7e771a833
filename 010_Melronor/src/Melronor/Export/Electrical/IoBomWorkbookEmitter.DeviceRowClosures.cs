/*
 * Turns the electrical plan into the row data of an I/O bill-of-materials workbook, using F#
 * function objects that list mapping applies item by item. DeviceRowMapper builds a 12-cell row
 * for an infrastructure module. DeviceRowCollector builds a 12-cell module row and appends one
 * 12-cell row per channel position through ChannelPositionRowMapper, so each module sits directly
 * above its channels. ChannelRowFormatter and KindSizingRowFormatter turn I/O plan records and
 * per-kind sizing records into string lists, reading the ElectricalPlan captured at construction.
 * The remaining classes wrap curried string functions so that each applied argument yields another
 * wrapper.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using XlCell = Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell;
using XlStyle = Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle;
using IoChannelRow = Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow;

namespace Melronor.Export.Electrical {
  public static partial class IoBomWorkbookEmitter {
    /// <summary>Cells of one infrastructure module row within a rack.</summary>
    internal sealed partial class DeviceRowMapper : FSharpFunc<InfrastructureModule, FSharpList<XlCell>> {
      /// <summary>
      /// The rack column comes from Allocation.rackNumber, not from item, so every row this
      /// instance produces shows the same rack. The slot column is a literal "-", and the function
      /// column is the role plus " preset".
      /// </summary>
      public override FSharpList<XlCell> Invoke(InfrastructureModule item) {
        return ListModule.OfArray(new[] {
          XlCell.NewStr(infrastructureTag(item), XlStyle.BodyMono),
          XlCell.NewStr(item.partNumberValue, XlStyle.BodyMono),
          XlCell.NewStr(item.manufacturerValue, XlStyle.BodyText),
          XlCell.NewStr(item.roleValue, XlStyle.BodyText),
          XlCell.NewInt((long)Allocation.rackNumber, XlStyle.BodyInt),
          XlCell.NewStr("-", XlStyle.BodyText),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr(item.roleValue + " preset", XlStyle.BodyText),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr("CATALOG_PRESET", XlStyle.BodyText)
        });
      }
    }

    /// <summary>Cells of one channel position row below its module row.</summary>
    [Serializable]
    internal sealed class ChannelPositionRowMapper : FSharpFunc<ChannelPosition, FSharpList<XlCell>> {
      /// <summary>
      /// The allocation that owns the mapped channels. It supplies the manufacturer and kind
      /// columns, so all channel rows of one module repeat the same values.
      /// </summary>
      public ModuleAllocation Module;

      internal ChannelPositionRowMapper(ModuleAllocation module) {
        this.Module = module;
      }

      public override FSharpList<XlCell> Invoke(ChannelPosition c) {
        // An F# None option is null at runtime, so a position with no plan record gets an empty
        // address cell.
        FSharpOption<IoChannelRow> row = c.rowValue;
        string address = row == null ? "" : row.Value.Address;
        // Columns line up with the module row. Part number and the last column stay blank, and
        // rack, slot and channel come from the position itself.
        return ListModule.OfArray(new[] {
          XlCell.NewStr(c.designationValue, XlStyle.BodyMono),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr(Module.moduleValue.manufacturerValue, XlStyle.BodyText),
          XlCell.NewStr(Module.kindValue, XlStyle.BodyText),
          XlCell.NewInt((long)c.rackValue, XlStyle.BodyInt),
          XlCell.NewInt((long)c.slotValue, XlStyle.BodyInt),
          XlCell.NewInt((long)c.channelValue, XlStyle.BodyInt),
          XlCell.NewStr(address, XlStyle.BodyMono),
          XlCell.NewStr(functionText(c), XlStyle.BodyText),
          XlCell.NewStr(c.terminalValue, XlStyle.BodyMono),
          XlCell.NewStr(c.wireNumberValue, XlStyle.BodyMono),
          XlCell.NewStr("", XlStyle.BodyText)
        });
      }
    }

    /// <summary>A module row followed by the rows of its channel positions.</summary>
    [Serializable]
    internal sealed class DeviceRowCollector : FSharpFunc<ModuleAllocation, FSharpList<FSharpList<XlCell>>> {
      internal DeviceRowCollector() {
      }

      public override FSharpList<FSharpList<XlCell>> Invoke(ModuleAllocation m) {
        FSharpList<XlCell> moduleRow = ListModule.OfArray(new[] {
          XlCell.NewStr(m.designationValue, XlStyle.BodyMono),
          XlCell.NewStr(m.moduleValue.partNumberValue, XlStyle.BodyMono),
          XlCell.NewStr(m.moduleValue.manufacturerValue, XlStyle.BodyText),
          XlCell.NewStr(m.kindValue, XlStyle.BodyText),
          XlCell.NewInt((long)m.rackValue, XlStyle.BodyInt),
          XlCell.NewInt((long)m.slotValue, XlStyle.BodyInt),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr("MODULE", XlStyle.BodyText),
          XlCell.NewStr(RackSlotChannelAllocator.terminalStrip(m.kindValue), XlStyle.BodyText),
          XlCell.NewStr("", XlStyle.BodyText),
          XlCell.NewStr(m.moduleValue.selectionBasisValue, XlStyle.BodyText)
        });
        // Cons puts the module row first, and Map keeps the order of channelsValue. A module with
        // 3 channel positions yields 4 rows, and one with none yields only its module row.
        return FSharpList<FSharpList<XlCell>>.Cons(moduleRow, ListModule.Map(new ChannelPositionRowMapper(m), m.channelsValue));
      }

      /// <summary>
      /// The collector has no fields, so one shared instance serves every mapping.
      /// </summary>
      internal static readonly DeviceRowCollector Instance = new DeviceRowCollector();
    }

    /// <summary>Text fields of one I/O plan record, with terminal and wire spec or conflict markers.</summary>
    [Serializable]
    internal sealed class ChannelRowFormatter : FSharpFunc<IoChannelRow, FSharpList<string>> {
      /// <summary>
      /// Plan used to look up the channel position and safe state of each record.
      /// </summary>
      public ElectricalPlan plan;

      internal ChannelRowFormatter(ElectricalPlan plan) {
        this.plan = plan;
      }

      public override FSharpList<string> Invoke(IoChannelRow r) {
        string terminal, wireSpec;
        // The terminal and wire spec columns follow a three-way choice. A record with a channel
        // position copies its terminal and wire spec.
        FSharpOption<ChannelPosition> position = positionOf(plan, r);
        if (position != null) {
          terminal = position.Value.terminalValue;
          wireSpec = position.Value.wireSpecValue;
        } else if (r.Bound && !string.Equals(r.Kind, "UNSUPPORTED_TEXT")) {
          // A bound record with no position gets conflict markers, unless its kind is exactly
          // "UNSUPPORTED_TEXT" (ordinal comparison).
          terminal = "UNASSIGNED_CONFLICT";
          wireSpec = "ADDRESS_LAYOUT_CONFLICT";
        } else {
          // Reached by unbound records, and by bound "UNSUPPORTED_TEXT" records that have no
          // position.
          terminal = "LOGICAL_UNBOUND";
          wireSpec = "NOT_APPLICABLE";
        }
        // Owners are joined with ";", so ["A"; "B"] becomes "A;B" and an empty list becomes "".
        // The Bound column is written as "TRUE" or "FALSE".
        return ListModule.OfArray(new[] {
          r.Id,
          r.Direction,
          displayKind(r),
          r.Kind,
          r.Bound ? "TRUE" : "FALSE",
          r.Address,
          r.DataType,
          r.Logical,
          safeStateOf(plan, r),
          StringModule.Concat(";", r.Owners),
          terminal,
          wireSpec
        });
      }
    }

    /// <summary>Text fields of one per-kind module sizing record.</summary>
    [Serializable]
    internal sealed class KindSizingRowFormatter : FSharpFunc<KindSizing, FSharpList<string>> {
      /// <summary>
      /// Plan whose SparePercent is repeated on every sizing row.
      /// </summary>
      public ElectricalPlan plan;

      internal KindSizingRowFormatter(ElectricalPlan plan) {
        this.plan = plan;
      }

      public override FSharpList<string> Invoke(KindSizing s) {
        // SparePercent uses the "0.###" format, so 12.5 prints "12.5" and 10 prints "10". The
        // installed-channels column is module count times channels per module: 3 modules of 16
        // channels gives "48". Integer counts use the invariant culture.
        return ListModule.OfArray(new[] {
          s.kindText,
          s.usedCount.ToString(CultureInfo.InvariantCulture),
          plan.SparePercent.ToString("0.###", ReportHelpers.inv),
          s.targetCount.ToString(CultureInfo.InvariantCulture),
          s.widthValue.ToString(CultureInfo.InvariantCulture),
          s.countValue.ToString(CultureInfo.InvariantCulture),
          s.capacityValue.ToString(CultureInfo.InvariantCulture),
          s.spareValue.ToString(CultureInfo.InvariantCulture),
          s.moduleSelection.partNumberValue,
          s.moduleSelection.manufacturerValue,
          (s.countValue * s.moduleSelection.channelsPerModuleValue).ToString(CultureInfo.InvariantCulture),
          s.pairingGapValue.ToString(CultureInfo.InvariantCulture),
          s.moduleSelection.selectionBasisValue
        });
      }
    }

    /// <summary>
    /// Forwards a string to the wrapped function unchanged. CurriedStringFunction uses it to wrap
    /// each partially applied result.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter : FSharpFunc<string, string> {
      public FSharpFunc<string, string> InnerFunction;

      internal StringFunctionAdapter(FSharpFunc<string, string> innerFunction) {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(string value) {
        return InnerFunction.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the first string argument and wraps the returned function in StringFunctionAdapter,
    /// so both stages of the curried call are objects of these classes.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunction : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

      internal CurriedStringFunction(FSharpFunc<string, FSharpFunc<string, string>> innerFunction) {
        this.InnerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(string value) {
        // A new adapter is created on every call, and the inner function is applied once per outer
        // argument.
        return new StringFunctionAdapter(InnerFunction.Invoke(value));
      }
    }

    /// <summary>
    /// Forwards an int argument to the wrapped function and returns its string result.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter2 : FSharpFunc<int, string> {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringAdapter2(FSharpFunc<int, string> innerFunction) {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(int value) {
        return InnerFunction.Invoke(value);
      }
    }

    /// <summary>
    /// A curried string-then-int function. The first argument is applied here, and the second goes
    /// through IntToStringAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntFunction : FSharpFunc<string, FSharpFunc<int, string>> {
      public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

      internal CurriedStringIntFunction(FSharpFunc<string, FSharpFunc<int, string>> innerFunction) {
        this.InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(string value) {
        return new IntToStringAdapter2(InnerFunction.Invoke(value));
      }
    }

    [Serializable]
    internal sealed partial class ChannelBomRowMapper : FSharpFunc<ChannelPosition, FSharpList<XlCell>> {
      /// <summary>
      /// The mapper has no fields, so a single instance can map any number of channel positions.
      /// </summary>
      internal ChannelBomRowMapper() {
      }
    }
  }
}
