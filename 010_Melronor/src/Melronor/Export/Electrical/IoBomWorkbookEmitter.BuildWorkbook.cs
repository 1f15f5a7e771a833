/*
 * Builds the electrical plan's I/O BOM workbook as six sheets in a fixed order: Devices, I-O
 * Schedule, Module sizing, Terminal & Wire Schedule, then the power and purchase sheets. Each of
 * the first four sheets is made by OoxmlWorkbookWriter.sheet from headers and rows, then rebuilt
 * with a one-cell title banner row in the constructor's second slot, with all other fields copied.
 * Only the Devices banner varies: it reports the allocation's diagnostic count and status texts
 * when any diagnostics exist. The JSON helpers map a channel pair, a channel position or a
 * diagnostic to a flat object, writing "" for absent options and for a missing position row;
 * diagnosticJson writes addressValue under both "address" and "channelAddress".
 */
namespace Melronor.Export.Electrical;

using System;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using J = System.Text.Json.Nodes.JsonNode;

/// <summary>
/// The I/O BOM XLSX (device layout, I/O schedule, module sizing, terminal/wire schedule, power and
/// purchase sheets) and the JSON shapes for channel pairs, channel positions and address/layout
/// diagnostics of an electrical plan.
/// </summary>
public static partial class IoBomWorkbookEmitter
{
    /// <summary>Build the complete I/O BOM XLSX bytes.</summary>
    /// <param name="plan">The electrical plan.</param>
    /// <returns>The XLSX package.</returns>
    public static byte[] buildWorkbook(ElectricalPlan plan)
    {
        RackAllocation a = plan.Allocation;
        string banner;
        // An F# list has a null TailOrNull only when it is empty, so the fixed text is used when
        // there are no diagnostics. Otherwise the format fills procurementStatusText,
        // layoutStatusText and the list length in that order. For example, statuses P and L with 2
        // diagnostics give "Devices - P (L: 2 diagnostic(s); review layout before build)".
        string f = a.diagnosticList.TailOrNull == null ? "Devices - rack/slot/channel allocation; declared addresses are never changed" : FSharpFunc<string, string>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("Devices - %s (%s: %d diagnostic(s); review layout before build)")), a.procurementStatusText, a.layoutStatusText, a.diagnosticList.Length);
        banner = f;

        // This sheet serves only as a template: its name, headers, rows and layout settings are
        // copied into deviceSheet below, and the value itself is not added to the workbook.
        OoxmlWorkbookWriter.XlSheet devices = OoxmlWorkbookWriter.sheet("Devices", devicesHeaders, devicesRows(plan));
        // A list holding one row with a single TitleBanner cell carrying the banner text chosen
        // above.
        FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>> devicesRowsData = FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(banner, OoxmlWorkbookWriter.XlStyle.TitleBanner), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty);
        // The XlSheet constructor is positional, so the banner rows must go in the second argument
        // and every other argument must keep the order of the fields read from devices. Swapping
        // two fields of the same type would compile but produce a wrong sheet.
        OoxmlWorkbookWriter.XlSheet deviceSheet = new OoxmlWorkbookWriter.XlSheet(devices.Name, devicesRowsData, devices.Headers, devices.Rows, devices.FreezeHeader, devices.AutoFilter, devices.Validations, devices.Landscape, devices.PaperSize, devices.ColumnWidthOverrides);

        // Each text row from scheduleTextRows becomes a row of BodyMono string cells, keeping the
        // row order and the number of cells per row. No value is parsed or typed here, so numbers
        // in the schedule stay text cells.
        FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>> cellRows = ListModule.Map<FSharpList<string>, FSharpList<OoxmlWorkbookWriter.XlCell>>(FSharpFunc<FSharpList<string>, FSharpList<OoxmlWorkbookWriter.XlCell>>.FromConverter((FSharpList<string> r) => ListModule.Map<string, OoxmlWorkbookWriter.XlCell>(FSharpFunc<string, OoxmlWorkbookWriter.XlCell>.FromConverter((string arg0) => OoxmlWorkbookWriter.XlCell.NewStr(arg0, OoxmlWorkbookWriter.XlStyle.BodyMono)), r)), scheduleTextRows(plan));
        OoxmlWorkbookWriter.XlSheet schedule = OoxmlWorkbookWriter.sheet("I-O Schedule", scheduleHeaders, cellRows);
        // Same template-and-rebuild step as the Devices sheet, with a fixed banner instead of a
        // computed one.
        OoxmlWorkbookWriter.XlSheet scheduleSheet = new OoxmlWorkbookWriter.XlSheet(schedule.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("Typed I/O schedule - every channel of the model, bound or logical", OoxmlWorkbookWriter.XlStyle.TitleBanner), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), schedule.Headers, schedule.Rows, schedule.FreezeHeader, schedule.AutoFilter, schedule.Validations, schedule.Landscape, schedule.PaperSize, schedule.ColumnWidthOverrides);

        // One sheet row per entry of kindSizingList, in list order. sizingRow also receives the
        // plan, so a row can draw on more than the KindSizing entry. An empty list gives a sheet
        // with headers and banner but no body rows.
        FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>> sizingRowsData = ListModule.Map<KindSizing, FSharpList<OoxmlWorkbookWriter.XlCell>>(FSharpFunc<KindSizing, FSharpList<OoxmlWorkbookWriter.XlCell>>.FromConverter((KindSizing r) => sizingRow(plan, r)), plan.Allocation.kindSizingList);
        OoxmlWorkbookWriter.XlSheet sizing = OoxmlWorkbookWriter.sheet("Module sizing", sizingHeaders, sizingRowsData);
        // The banner only states the sizing rule to readers. The module counts shown come from
        // sizingRow and kindSizingList, and no arithmetic happens in this method.
        OoxmlWorkbookWriter.XlSheet sizingSheet = new OoxmlWorkbookWriter.XlSheet(sizing.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("Module sizing - ceil(used x (1 + spare%)) per kind; 0 modules when nothing is bound", OoxmlWorkbookWriter.XlStyle.TitleBanner), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), sizing.Headers, sizing.Rows, sizing.FreezeHeader, sizing.AutoFilter, sizing.Validations, sizing.Landscape, sizing.PaperSize, sizing.ColumnWidthOverrides);

        // Rows come straight from terminalRows as cells, so their styles are whatever that method
        // assigns.
        OoxmlWorkbookWriter.XlSheet terminal = OoxmlWorkbookWriter.sheet("Terminal & Wire Schedule", terminalHeaders, terminalRows(plan));
        // Same rebuild as the other sheets, adding the terminal schedule's banner.
        OoxmlWorkbookWriter.XlSheet terminalSheet = new OoxmlWorkbookWriter.XlSheet(terminal.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("Terminal and wire schedule - panel side; tube marking at both ends", OoxmlWorkbookWriter.XlStyle.TitleBanner), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), terminal.Headers, terminal.Rows, terminal.FreezeHeader, terminal.AutoFilter, terminal.Validations, terminal.Landscape, terminal.PaperSize, terminal.ColumnWidthOverrides);

        // The order of the Cons chain sets the sheet order in the package: Devices first, purchase
        // last. The power and purchase sheets are taken as their helpers return them, so any
        // banner they carry comes from those helpers. OoxmlWorkbookWriter.build turns the list
        // into the XLSX bytes returned to the caller.
        return OoxmlWorkbookWriter.build(FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(deviceSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(scheduleSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(sizingSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(terminalSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(powerSheet(plan), FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(purchaseSheet(plan), FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty)))))));
    }

    /// <summary>JSON object for a digital-output channel pair.</summary>
    internal static J pairJson(DoChannelPair p) => EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, J>[]
                {
                   new Tuple<string, J>("pairId", JsonValue.Create(p.pairKey)),
                   new Tuple<string, J>("leftWorkId", JsonValue.Create(p.leftWork)),
                   new Tuple<string, J>("rightWorkId", JsonValue.Create(p.rightWork)),
                   new Tuple<string, J>("leftChannelId", JsonValue.Create(p.leftChannel)),
                   new Tuple<string, J>("rightChannelId", JsonValue.Create(p.rightChannel)),
                   new Tuple<string, J>("slot", JsonValue.Create(p.slotIndex)),
                   new Tuple<string, J>("leftPin", JsonValue.Create(p.leftPinIndex)),
                   new Tuple<string, J>("rightPin", JsonValue.Create(p.rightPinIndex))
               }));

    /// <summary>JSON object for a channel position.</summary>
    internal static J positionJson(ChannelPosition c) => EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, J>[]
                {
                   new Tuple<string, J>("channel", JsonValue.Create(c.channelValue)),
                   new Tuple<string, J>("pin", JsonValue.Create(c.pinValue)),
                   new Tuple<string, J>("status", JsonValue.Create(c.statusValue)),
                   new Tuple<string, J>("channelId", JsonValue.Create(c.rowValue != null ? c.rowValue.Value.Id : "")),
                   new Tuple<string, J>("address", JsonValue.Create(c.rowValue != null ? c.rowValue.Value.Address : "")),
                   new Tuple<string, J>("addressBasis", JsonValue.Create(c.addressBasisValue)),
                   new Tuple<string, J>("layoutConfirmed", JsonValue.Create(c.layoutConfirmedValue)),
                   new Tuple<string, J>("diagnostic", JsonValue.Create(Operators.DefaultArg<string>(c.diagnosticCodeOptValue, ""))),
                   new Tuple<string, J>("terminal", JsonValue.Create(c.terminalValue)),
                   new Tuple<string, J>("wireNumber", JsonValue.Create(c.wireNumberValue)),
                   new Tuple<string, J>("relayTag", JsonValue.Create(Operators.DefaultArg<string>(c.relayTagValue, ""))),
                   new Tuple<string, J>("pairId", JsonValue.Create(Operators.DefaultArg<string>(c.pairIdValue, "")))
               }));

    /// <summary>JSON object for an address/layout diagnostic.</summary>
    internal static J diagnosticJson(AddressLayoutDiagnostic d) => EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, J>[]
                {
                   new Tuple<string, J>("code", JsonValue.Create(d.codeValue)),
                   new Tuple<string, J>("subcode", JsonValue.Create(d.subcodeValue)),
                   new Tuple<string, J>("severity", JsonValue.Create(d.severityValue)),
                   new Tuple<string, J>("channelId", JsonValue.Create(d.channelIdValue)),
                   new Tuple<string, J>("logicalPath", JsonValue.Create(d.logicalPathValue)),
                   new Tuple<string, J>("symbol", JsonValue.Create(d.symbolValue)),
                   new Tuple<string, J>("kind", JsonValue.Create(d.kindValue)),
                   new Tuple<string, J>("address", JsonValue.Create(d.addressValue)),
                   new Tuple<string, J>("channelAddress", JsonValue.Create(d.addressValue)),
                   new Tuple<string, J>("message", JsonValue.Create(d.messageValue))
               }));
}
