/*
 * Draws one page of a digital-input wiring sheet for a single module and returns it as a list of
 * schematic primitives. diPage adds a header, two vertical 24 V rails, a module outline with its
 * common (COM) tap, one horizontal row per channel on the page, and then a channel table and two
 * notes on the right. Every drawing call goes into a single Canvas, and its items are returned as
 * a list at the end. Rows step 22.8 units downward from y 514, and the rail, outline and note
 * positions are all derived from that spacing and from the page length.
 */
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.Electrical;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;

namespace Melronor.Export.Electrical;

#nullable enable

public static partial class ElectricalSchematicCadEmitter
{
  /// <summary>
  /// Draws one page of channel positions; pageIndex is zero-based and appears in the header as
  /// pageIndex + 1 of pageCount.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
  internal static FSharpList<SchematicPrimitive> diPage(ElectricalPlan plan, ModuleAllocation m, FSharpList<ChannelPosition> page, int pageIndex, int pageCount)
  {
    Canvas canvas = new();
    // The first and last channel numbers of the page fill the CHANNELS range in the title.
    Tuple<int, int> tuple = firstAndLastChannel(page);
    int item = tuple.Item1;
    int item2 = tuple.Item2;

    Canvas obj = canvas;
    ElectricalPlan obj2 = plan;
    PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>, Unit, string, string, Tuple<int, string, int, int, int, int, int>> printfFormat = new("SLOT %02d DI WIRING: %s (%d PT) - CHANNELS %d..%d - PAGE %d/%d");
    FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> f = PrintfModule.PrintFormatToStringThen(printfFormat);
    int slotValue = m.slotValue;
    string modelValue = m.moduleValue.partNumberValue;
    int pointCountValue = m.moduleValue.channelsPerModuleValue;
    int xp = pageIndex + 1;
    int count2 = pageCount;
    // The title gets the slot, part number, channels per module, channel range and page position
    // in that order. For example, slot 3 on the second of two pages reads "SLOT 03 … PAGE 2/2".
    string text = FSharpFunc<int, int>.InvokeFast(FSharpFunc<int, string>.InvokeFast(f, slotValue, modelValue, pointCountValue, item, item2), xp, count2);
    sheetHeader(obj, obj2, text);
    // Reference line above the first row: 514 + 14 = 528. The rails end at num + 11 = 539, and the
    // module outline top is at num + 22 = 550.
    double num = 514.0 - 0.0 * 22.8 + 14.0;
    int lastRow = page.Length - 1;
    // Clamped so that an empty page uses row 0 rather than -1. The rails then run from 500 up to
    // 539.
    int num2 = (0 < lastRow) ? lastRow : 0;
    // Bottom of the rails and of the outline, 14 below the last row. With 16 channels, lastRow is
    // 15 and num3 = 514 − 342 − 14 = 158.
    double num3 = 514.0 - num2 * 22.8 - 14.0;
    string text2 = (m.moduleValue.descriptionValue ?? "").ToLowerInvariant();
    string text3 = (m.moduleValue.partNumberValue ?? "").ToUpperInvariant();
    // A module counts as sinking when its description mentions "sink" but not "sink/source", or
    // when its part number contains "NPN" or, on the next line, "SINK". Any other module is
    // treated as sourcing.
    bool flag = (text2.Contains("sink") && !text2.Contains("sink/source")) ? true : text3.Contains("NPN");
    bool flag2 = flag ? true : text3.Contains("SINK");
    canvas.Line(SchematicLayer.LPower24, 42.0, num3, 42.0, num + 11.0);
    canvas.Line(SchematicLayer.LPower24, 56.0, num3, 56.0, num + 11.0);
    canvas.Text(SchematicLayer.LPower24, 32.0, num + 13.0, 2.5, "P24 (BN /1.A2)");
    canvas.Text(SchematicLayer.LPower24, 54.0, num + 18.5, 2.5, "N24 (BU /1.A2)");
    canvas.Text(SchematicLayer.LTerminal, 208.0, num + 14.5, 2.5, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("TB %s")).Invoke(RackSlotChannelAllocator.terminalStrip("DI")));
    canvas.Rect(SchematicLayer.LSensor, 314.0, num3, 246.0, num - num3 + 22.0);
    canvas.Line(SchematicLayer.LFrame, 344.0, num3, 344.0, num + 12.0);
    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> printfFormat3 = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s   %s (%s)"));
    canvas.Text(SchematicLayer.LSensor, 318.0, num + 15.0, 3.5, fitMm(238.0, 3.5, FSharpFunc<string, string>.InvokeFast(printfFormat3, m.designationValue, m.moduleValue.partNumberValue, m.moduleValue.manufacturerValue)));
    // The COM row sits 5.5 above the reference line, at 533.5, which is above the first channel
    // row.
    double num4 = num + 5.5;
    // COM taps the P24 rail at x 42 for sinking modules and the N24 rail at x 56 otherwise.
    double num5 = flag2 ? 42.0 : 56.0;
    string text4 = flag2 ? "P24 (+24V) -> DI COM (NPN SINK IN)" : "N24 (0V) -> DI COM (PNP SOURCE IN)";
    canvas.NodeDot(SchematicLayer.LPower24, num5, num4);
    canvas.Line(SchematicLayer.LPower24, num5, num4, 222.0, num4);
    canvas.Circle(SchematicLayer.LTerminal, 224.0, num4, 2.0);
    canvas.Text(SchematicLayer.LTerminal, 208.0, num4 + 2.8, 2.5, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s:COM")).Invoke(RackSlotChannelAllocator.terminalStrip("DI")));
    canvas.Line(SchematicLayer.LPower24, 226.0, num4, 314.0, num4);
    canvas.Circle(SchematicLayer.LSensor, 314.0, num4, 1.7);
    canvas.Text(SchematicLayer.LEquipment, 318.5, num4 - 1.0, 2.5, "DI COM");
    canvas.Text(SchematicLayer.LPower24, 80.0, num4 + 1.8, 2.5, fitMm(126.0, 2.5, text4));
    // num2 is reused here as the zero-based row index that sets each row's y.
    num2 = 0;
    FSharpList<ChannelPosition> fSharpList2 = page;
    // The walk stops when a node's tail is null, so the terminating empty node is never drawn. An
    // empty page draws no rows.
    FSharpList<ChannelPosition> tailOrNull2 = fSharpList2.TailOrNull;
    if (tailOrNull2 != null)
    {
      do
      {
        ChannelPosition headOrDefault = fSharpList2.HeadOrDefault;
        double num7 = 514.0 - num2 * 22.8;
        FSharpOption<IoChannelPlan.IoChannelRow> connectedRow = headOrDefault.rowValue;
        // A channel with no plan row is drawn on the preview layer with dashed wiring and no PLC
        // address.
        if (connectedRow == null)
        {
          canvas.Rect(SchematicLayer.LPreview, 106.0, num7 - 4.4, 56.0, 8.8);
          canvas.Text(SchematicLayer.LPreview, 110.0, num7 - 1.0, 2.5, "SPARE");
          canvas.Dashed(SchematicLayer.LPreview, 162.0, num7, 221.7, num7, 3.0, 2.0);
          canvas.Circle(SchematicLayer.LPreview, 224.0, num7, 2.1);
          canvas.Text(SchematicLayer.LPreview, 209.0, num7 + 3.4, 2.5, headOrDefault.terminalValue);
          canvas.Dashed(SchematicLayer.LPreview, 226.1, num7, 314.0, num7, 3.0, 2.0);
          canvas.Text(SchematicLayer.LPreview, 236.0, num7 + 1.8, 2.5, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[%s]")).Invoke(headOrDefault.wireNumberValue));
          canvas.Circle(SchematicLayer.LPreview, 314.0, num7, 1.6);
          canvas.Text(SchematicLayer.LPreview, 322.2, num7 - 1.0, 2.5, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CH%02d")).Invoke(headOrDefault.channelValue));
          // A status of exactly "PAIRING_GAP" is labelled RESERVED; any other status is labelled
          // SPARE.
          canvas.Text(SchematicLayer.LPreview, 347.0, num7 + 1.8, 2.5, string.Equals(headOrDefault.statusValue, "PAIRING_GAP") ? "RESERVED" : "SPARE");
          canvas.Text(SchematicLayer.LPreview, 347.0, num7 - 4.8, 2.5, "NO ADDRESS - NOT SYNTHESIZED");
        }
        else
        {
          IoChannelPlan.IoChannelRow value = connectedRow.Value;
          // Each connected sensor takes a feed from P24 3.2 above its row and from N24 3.2 below
          // it. These two lines end at the left edge of the sensor box.
          canvas.NodeDot(SchematicLayer.LPower24, 42.0, num7 + 3.2);
          canvas.NodeDot(SchematicLayer.LPower24, 56.0, num7 - 3.2);
          canvas.Line(SchematicLayer.LPower24, 42.0, num7 + 3.2, 80.0, num7 + 3.2);
          canvas.Line(SchematicLayer.LPower24, 56.0, num7 - 3.2, 80.0, num7 - 3.2);
          canvas.Rect(SchematicLayer.LSensor, 80.0, num7 - 5.8, 82.0, 11.6);
          // These four lines trace a diamond spanning x 83.5 to 92.5, with a vertical stroke at
          // 90.2 inside it.
          canvas.Line(SchematicLayer.LSensor, 83.5, num7, 88.0, num7 + 3.4);
          canvas.Line(SchematicLayer.LSensor, 88.0, num7 + 3.4, 92.5, num7);
          canvas.Line(SchematicLayer.LSensor, 92.5, num7, 88.0, num7 - 3.4);
          canvas.Line(SchematicLayer.LSensor, 88.0, num7 - 3.4, 83.5, num7);
          canvas.Line(SchematicLayer.LSensor, 90.2, num7 - 2.2, 90.2, num7 + 2.2);
          string text5 = compactTag(63.5, 2.5, value.Logical);
          canvas.Text(SchematicLayer.LSensor, 95.0, num7 - 1.1, 2.5, text5);
          // The signal wire stops at 221.7 and resumes at 226.3, so it meets the edges of the
          // 2.3-radius terminal circle centred at 224.
          canvas.Line(SchematicLayer.LSensor, 162.0, num7, 221.7, num7);
          canvas.Text(SchematicLayer.LNote, 165.0, num7 + 1.8, 2.5, "SIG (BK)");
          canvas.Circle(SchematicLayer.LTerminal, 224.0, num7, 2.3);
          canvas.Text(SchematicLayer.LTerminal, 209.0, num7 + 3.6, 2.5, headOrDefault.terminalValue);
          canvas.Line(SchematicLayer.LEquipment, 226.3, num7, 314.0, num7);
          canvas.Text(SchematicLayer.LTitle, 236.0, num7 + 1.8, 2.5, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[%s] 0.5sq")).Invoke(headOrDefault.wireNumberValue));
          canvas.Circle(SchematicLayer.LSensor, 314.0, num7, 1.7);
          canvas.Rect(SchematicLayer.LTerminal, 317.5, num7 - 1.5, 3.0, 3.0);
          canvas.Text(SchematicLayer.LEquipment, 322.2, num7 - 1.0, 2.5, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CH%02d")).Invoke(headOrDefault.channelValue));
          canvas.Text(SchematicLayer.LTitle, 347.0, num7 + 1.8, 2.5, fitMm(130.0, 2.5, value.Address));
          // When the layout is not confirmed, UNCONFIRMED_LAYOUT is shown on the safety layer in
          // place of the address basis on the note layer.
          string text6 = headOrDefault.layoutConfirmedValue ? headOrDefault.addressBasisValue : "UNCONFIRMED_LAYOUT";
          SchematicLayer layer = headOrDefault.layoutConfirmedValue ? SchematicLayer.LNote : SchematicLayer.LSafety;
          canvas.Text(layer, 482.0, num7 + 1.8, 2.5, fitMm(74.0, 2.5, text6));
          string text7 = fitLogicalWithOwners(208.0, 2.5, value.Logical, value.Owners);
          canvas.Text(SchematicLayer.LSensor, 347.0, num7 - 4.8, 2.5, text7);
        }

        // The index and the list cursor advance together, so row i is always drawn at 514 − i ×
        // 22.8.
        num2++;
        fSharpList2 = tailOrNull2;
        tailOrNull2 = fSharpList2.TailOrNull;
      }
      while (tailOrNull2 != null);
    }

    // One string list is built per channel position, spares included, so the table has as many
    // rows as the page has channels.
    FSharpList<FSharpList<string>> columns = ListModule.Map(ChannelRowBuilder.Instance, page);
    // The column widths add up to 232, the same width the notes below are fitted to.
    drawTableWithHeights(canvas, 574.0, 546.0, FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("CH", 22.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("ADDRESS", 50.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("TERMINAL", 38.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("WIRE", 28.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("FUNCTION", 94.0), FSharpList<Tuple<string, double>>.Empty))))), columns, 12.0, 3.5, 2.5);
    // The notes start 8 below the header band plus one 12-high band per row. With 16 rows that
    // gives 546 − 204 − 8 = 334.
    num3 = 546.0 - 12.0 * (columns.Length + 1) - 8.0;
    canvas.Text(SchematicLayer.LNote, 574.0, num3, 2.5, fitMm(232.0, 2.5, "3-wire DC sensors: BN +24V, BU 0V, BK signal (0.5sq BLU)."));
    canvas.Text(SchematicLayer.LNote, 574.0, num3 - 7.5, 2.5, fitMm(232.0, 2.5, "Spare pins read SPARE and carry no synthesized PLC address."));
    // The primitives are returned in the order they were drawn onto the canvas.
    return SeqModule.ToList(canvas.items);
  }
}
