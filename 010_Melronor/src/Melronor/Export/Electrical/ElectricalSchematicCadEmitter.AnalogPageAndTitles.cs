/*
 * Draws the wiring page for one analog input or output module and supplies the small helpers used
 * when assembling sheets: language normalization, per-slot sheet collection, sheet numbering,
 * option text lookup and localized sheet directory titles. analogPage adds lines, text and symbols
 * to a fresh Canvas, with one 22.8-unit row per channel position counting down from y 514. It then
 * adds a channel table and notes on the right and returns the canvas items as an F# list.
 * SheetDirectoryTitle compares language codes exactly and case-sensitively, which matches the
 * lowercase codes normalizeLang returns; any other code gets English titles.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Numerics;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        /// <summary>
        /// Builds the primitives for one page of an analog module's channels. The result holds the
        /// sheet header, a module box spanning all rows, one wiring row per channel position, and a
        /// channel table with two footnotes. Rows with no IO row are drawn as spares on the preview
        /// layer. The kind decides sensor versus actuator styling and whether a 24V loop supply is
        /// drawn.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static FSharpList<SchematicPrimitive> analogPage(ElectricalPlan plan, ModuleAllocation m, FSharpList<ChannelPosition> page, int pageIndex, int pageCount)
        {
            ElectricalSchematicCadEmitter.Canvas canvas = new ElectricalSchematicCadEmitter.Canvas();
            // The first and last channel numbers appear only in the sheet header's "CHANNELS a..b"
            // range.
            Tuple<int, int> tuple = firstAndLastChannel(page);
            int item = tuple.Item1;
            int item2 = tuple.Item2;
            // This is an exact, case-sensitive match, so any kind other than "AI" is drawn in
            // output styling.
            bool flag = string.Equals(m.kindValue, "AI");
            SchematicLayer lActuator;
            if (flag)
            {
                lActuator = SchematicLayer.LSensor;
            }
            else
            {
                lActuator = SchematicLayer.LActuator;
            }
            SchematicLayer schematicLayer = lActuator;
            string text;
            if (flag)
            {
                text = "TX";
            }
            else
            {
                text = "AO";
            }
            string text2 = text;
            string text3;
            if (flag)
            {
                text3 = "FIELD TX (24V LOOP) -> PLC AI (4..20mA / 0..10V)";
            }
            else
            {
                text3 = "PLC AO -> FIELD POSITIONER / DRIVE";
            }
            string text4 = text3;
            ElectricalSchematicCadEmitter.Canvas canvas2 = canvas;
            ElectricalPlan plan2 = plan;
            // The placeholders are filled in this order: slot, kind, part number, channels per
            // module, first channel, last channel, page number and page count.
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> headerFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>, Unit, string, string, Tuple<int, string, string, int, int, int, int, Tuple<int>>>("SLOT %02d %s WIRING (SHIELDED PAIRS): %s (%d CH) - CHANNELS %d..%d - PAGE %d/%d"));
            ElectricalSchematicCadEmitter.HeaderFormatter3 headerFormatter = new ElectricalSchematicCadEmitter.HeaderFormatter3(headerFormat);
            int slot = m.slotValue;
            string kind = m.kindValue;
            string moduleName = m.moduleValue.partNumberValue;
            int channelCount = m.moduleValue.channelsPerModuleValue;
            int num = item;
            int num2 = item2;
            // pageIndex is zero-based, but the header prints it one-based, so the first of three
            // pages reads "PAGE 1/3".
            int num3 = pageIndex + 1;
            int num4 = pageCount;
            int num5 = num3;
            int num6 = num2;
            // The wrapped formatter takes the first five arguments, and the remaining three go in
            // as last channel, page number and page count.
            sheetHeader(canvas2, plan2, FSharpFunc<int, int>.InvokeFast<int, string>(FSharpFunc<int, string>.InvokeFast<string, int, int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(headerFormatter, slot, kind, moduleName, channelCount, num), num6, num5, num4));
            // This is the top reference: the first row sits at 514, so everything above it hangs
            // from 514 + 14 = 528.
            double num7 = 514.0 - 0.0 * 22.8 + 14.0;
            // The row index of the last position is clamped at zero, so an empty page still gets a
            // box one row tall.
            num = page.Length - 1;
            int num8;
            if (0 < num)
            {
                num8 = num;
            }
            else
            {
                num8 = 0;
            }
            num = num8;
            // This is the bottom reference, 14 below the last row. With 8 positions, 514 - 7*22.8
            // - 14 = 340.4; with an empty page it is 500.
            double num9 = 514.0 - (double)num * 22.8 - 14.0;
            if (flag)
            {
                // Only input pages draw the vertical 24V loop supply bus at x 34. Each live row
                // taps into it further down.
                canvas.Line(SchematicLayer.LPower24, 34.0, num9, 34.0, num7 + 10.0);
                canvas.Text(SchematicLayer.LPower24, 28.0, num7 + 12.5, 2.5, "P24_TX (/1.A2)");
            }
            // The module box runs from the bottom reference up to 528 + 22 = 550. That leaves room
            // for the title text at 542.5 above the first row.
            canvas.Rect(schematicLayer, 342.0, num9, 226.0, num7 - num9 + 22.0);
            canvas.Line(SchematicLayer.LFrame, 372.0, num9, 372.0, num7 + 8.0);
            ElectricalSchematicCadEmitter.Canvas canvas3 = canvas;
            SchematicLayer schematicLayer2 = schematicLayer;
            double num10 = 346.0;
            double num11 = num7 + 14.5;
            double num12 = 3.5;
            double num13 = 218.0;
            double num14 = 3.5;
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s   %s (%s)"));
            // The "designation   part (kind)" title is shrunk by fitMm to fit a 218-unit width at
            // 3.5 text height.
            canvas3.Text(schematicLayer2, num10, num11, num12, fitMm(num13, num14, fSharpFunc.Invoke(m.designationValue).Invoke(m.moduleValue.partNumberValue).Invoke(m.kindValue)));
            // The terminal strip name comes from the kind through
            // RackSlotChannelAllocator.terminalStrip.
            canvas.Text(SchematicLayer.LTerminal, 266.0 - 20.0, num7 + 14.5, 2.5, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("TB %s (+/- PAIR)")).Invoke(RackSlotChannelAllocator.terminalStrip(m.kindValue)));
            canvas.Text(SchematicLayer.LNote, 50.0, num7 + 14.5, 2.5, text4);
            // This vertical bar at x 244 is the single shield ground point. Each live row's drain
            // is wired to it further down, and the ground symbol sits at its bottom end.
            canvas.Line(SchematicLayer.LEquipment, 244.0, num9 - 2.0, 244.0, num7 + 6.0);
            canvas.Ground(SchematicLayer.LEquipment, 244.0, num9 - 2.0);
            canvas.Text(SchematicLayer.LEquipment, 244.0 - 28.0, num7 + 8.5, 2.5, "FG SINGLE-END BAR");
            // The counter is reused here as the row index, which gives each row its y position.
            num = 0;
            FSharpList<ChannelPosition> fSharpList = page;
            FSharpList<ChannelPosition> fSharpList2 = fSharpList.TailOrNull;
            ChannelPosition x;
            double num15;
            FSharpOption<IoChannelPlan.IoChannelRow> ioChannelOption;
            FSharpOption<IoChannelPlan.IoChannelRow> someRow;
            IoChannelPlan.IoChannelRow value2;
            string text5;
            string text6;
            SchematicLayer layer;
            string text7;
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> fSharpFunc2;
            double value;
            double offset;
            // The walk stops when TailOrNull is null, which happens only on the empty-list
            // terminator. An empty page therefore draws no rows, and every element, including the
            // last, gets exactly one row.
            while (fSharpList2 != null)
            {
                x = fSharpList.HeadOrDefault;
                num8 = num;
                // The row y position is 514 minus 22.8 per index, so index 3 sits at 514 - 68.4 =
                // 445.6.
                num15 = 514.0 - (double)num8 * 22.8;
                ioChannelOption = x.rowValue;
                // A position without an IO row is a spare. Its pair, terminal and module inputs
                // are drawn dashed on the preview layer, and it is labelled as having no address.
                if (ioChannelOption == null)
                {
                    canvas.Rect(SchematicLayer.LPreview, 50.0 + 36.0, num15 - 4.5, 100.0 - 36.0, 9.0);
                    canvas.Text(SchematicLayer.LPreview, 92.0, num15 - 1.0, 2.5, "SPARE");
                    canvas.Dashed(SchematicLayer.LPreview, 150.0, num15 + 2.2, 264.2, num15 + 2.2, 3.0, 2.0);
                    canvas.Dashed(SchematicLayer.LPreview, 150.0, num15 - 2.2, 264.2, num15 - 2.2, 3.0, 2.0);
                    canvas.Circle(SchematicLayer.LPreview, 266.0, num15 + 2.2, 1.6);
                    canvas.Circle(SchematicLayer.LPreview, 266.0, num15 - 2.2, 1.6);
                    canvas.Text(SchematicLayer.LPreview, 250.0, num15 + 5.0, 2.5, x.terminalValue + "+/-");
                    canvas.Dashed(SchematicLayer.LPreview, 267.6, num15 + 2.2, 342.0, num15 + 2.2, 3.0, 2.0);
                    canvas.Dashed(SchematicLayer.LPreview, 267.6, num15 - 2.2, 342.0, num15 - 2.2, 3.0, 2.0);
                    canvas.Text(SchematicLayer.LPreview, 276.0, num15 + 4.2, 2.5, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[%s]")).Invoke(x.wireNumberValue));
                    canvas.Circle(SchematicLayer.LPreview, 342.0, num15 + 2.2, 1.4);
                    canvas.Circle(SchematicLayer.LPreview, 342.0, num15 - 2.2, 1.4);
                    canvas.Text(SchematicLayer.LPreview, 347.0, num15 - 1.0, 2.5, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CH%02d")).Invoke(x.channelValue));
                    canvas.Text(SchematicLayer.LPreview, 375.0, num15 + 1.8, 2.5, "SPARE");
                    canvas.Text(SchematicLayer.LPreview, 375.0, num15 - 4.8, 2.5, "NO ADDRESS - NOT SYNTHESIZED");
                }
                else
                {
                    someRow = ioChannelOption;
                    value2 = someRow.Value;
                    if (flag)
                    {
                        // On input pages the loop supply is dotted onto the bus and run across to
                        // the transmitter box at row y + 3.2.
                        canvas.NodeDot(SchematicLayer.LPower24, 34.0, num15 + 3.2);
                        canvas.Line(SchematicLayer.LPower24, 34.0, num15 + 3.2, 50.0, num15 + 3.2);
                    }
                    canvas.Rect(schematicLayer, 50.0, num15 - 6.0, 100.0, 12.0);
                    canvas.Circle(schematicLayer, 57.5, num15, 4.4);
                    canvas.Text(schematicLayer, 54.5, num15 - 1.2, 2.5, text2);
                    // The logical tag is compacted to fit an 82-unit width beside the device
                    // symbol.
                    text5 = compactTag(82.0, 2.5, value2.Logical);
                    canvas.Text(schematicLayer, 64.5, num15 - 1.1, 2.5, text5);
                    canvas.Line(schematicLayer, 150.0, num15 + 2.6, 264.0, num15 + 2.6);
                    canvas.Line(schematicLayer, 150.0, num15 - 2.6, 264.0, num15 - 2.6);
                    canvas.Text(SchematicLayer.LNote, 152.5, num15 + 3.6, 2.5, "+");
                    canvas.Text(SchematicLayer.LNote, 152.5, num15 - 5.6, 2.5, "-");
                    canvas.Dashed(SchematicLayer.LEquipment, 176.0, num15 + 5.0, 236.0, num15 + 5.0, 3.2, 1.8);
                    canvas.Dashed(SchematicLayer.LEquipment, 176.0, num15 - 5.0, 236.0, num15 - 5.0, 3.2, 1.8);
                    // These half-arcs, 90 to 270 degrees on the left and 270 to 450 on the right,
                    // close the two dashed shield lines into an outline around the pair.
                    canvas.Arc(SchematicLayer.LEquipment, 176.0, num15, 5.0, 90.0, 270.0);
                    canvas.Arc(SchematicLayer.LEquipment, 236.0, num15, 5.0, 270.0, 450.0);
                    canvas.Text(SchematicLayer.LNote, 178.0, num15 + 6.0, 2.5, fitMm(56.0, 2.5, "+/- SHIELDED"));
                    // The drain leaves the lower shield edge and joins the ground bar at x 244.
                    // Every live row is bonded to that one bar.
                    canvas.NodeDot(SchematicLayer.LEquipment, 236.0, num15 - 5.0);
                    canvas.Line(SchematicLayer.LEquipment, 236.0, num15 - 5.0, 244.0, num15 - 5.0);
                    canvas.NodeDot(SchematicLayer.LEquipment, 244.0, num15 - 5.0);
                    canvas.Circle(SchematicLayer.LTerminal, 266.0, num15 + 2.6, 1.8);
                    canvas.Circle(SchematicLayer.LTerminal, 266.0, num15 - 2.6, 1.8);
                    canvas.Text(SchematicLayer.LTerminal, 250.0, num15 + 5.4, 2.5, x.terminalValue + "+");
                    canvas.Text(SchematicLayer.LTerminal, 250.0, num15 - 7.4, 2.5, x.terminalValue + "-");
                    canvas.Line(SchematicLayer.LEquipment, 268.8, num15 + 2.6, 342.0, num15 + 2.6);
                    canvas.Line(SchematicLayer.LEquipment, 268.8, num15 - 2.6, 342.0, num15 - 2.6);
                    canvas.Text(SchematicLayer.LTitle, 276.0, num15 + 4.4, 2.5, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[%s]")).Invoke(x.wireNumberValue));
                    canvas.Circle(schematicLayer, 342.0, num15 + 2.6, 1.5);
                    canvas.Circle(schematicLayer, 342.0, num15 - 2.6, 1.5);
                    canvas.Text(SchematicLayer.LEquipment, 347.0, num15 - 1.0, 2.5, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CH%02d+")).Invoke(x.channelValue));
                    // The address column is fitted to a 116-unit width.
                    canvas.Text(SchematicLayer.LTitle, 375.0, num15 + 1.8, 2.5, fitMm(116.0, 2.5, value2.Address));
                    string text8;
                    // Confirmed layouts show their address basis as a note. Unconfirmed ones show
                    // "UNCONFIRMED_LAYOUT" on the safety layer instead, so the row stands out.
                    if (x.layoutConfirmedValue)
                    {
                        text8 = x.addressBasisValue;
                    }
                    else
                    {
                        text8 = "UNCONFIRMED_LAYOUT";
                    }
                    text6 = text8;
                    SchematicLayer layer2;
                    if (x.layoutConfirmedValue)
                    {
                        layer2 = SchematicLayer.LNote;
                    }
                    else
                    {
                        layer2 = SchematicLayer.LSafety;
                    }
                    layer = layer2;
                    canvas.Text(layer, 494.0, num15 + 1.8, 2.5, fitMm(70.0, 2.5, text6));
                    fSharpFunc2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>>("%s  %s  (x%s +%s %s)"));
                    string dataType = value2.DataType;
                    string logical = value2.Logical;
                    value = value2.Scale;
                    // Scale and offset use invariant culture with up to three decimals and no
                    // trailing zeros. For example, 0.1 prints as "0.1", 16 as "16" and 1.23456 as
                    // "1.235".
                    string text9 = value.ToString("0.###", InvariantCulture);
                    offset = value2.Offset;
                    // This builds "type  tag  (xscale +offset unit)". A REAL signal with scale
                    // 0.1, offset 0 and unit degC reads "REAL  TAG  (x0.1 +0 degC)".
                    text7 = fSharpFunc2.Invoke(dataType).Invoke(logical).Invoke(text9).Invoke(offset.ToString("0.###", InvariantCulture)).Invoke(value2.Unit);
                    // The description and owners are fitted together into a 189-unit width below
                    // the address.
                    canvas.Text(schematicLayer, 375.0, num15 - 4.8, 2.5, fitLogicalWithOwners(189.0, 2.5, text7, value2.Owners));
                }
                // The index and list cursor advance together, so each row's y position matches its
                // list position.
                num = num + 1;
                fSharpList = fSharpList2;
                fSharpList2 = fSharpList.TailOrNull;
            }
            // The table gets one row per page position, spares included, built by
            // ChannelRowBuilder2.
            FSharpList<FSharpList<string>> value3 = ListModule.Map<ChannelPosition, FSharpList<string>>(ElectricalSchematicCadEmitter.ChannelRowBuilder2.Instance, page);
            // The column widths add up to 224, the same width the footnotes below are fitted to.
            drawTableWithHeights(canvas, 582.0, 546.0, FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("CH", 22.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("ADDRESS", 46.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("TERMINAL", 38.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("WIRE", 26.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("TYPE", 28.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("FUNCTION", 64.0), FSharpList<Tuple<string, double>>.Empty)))))), value3, 12.0, 3.5, 2.5);
            // The footnotes start 8 below the table, which uses 12 units per row plus one header
            // row. With 8 positions this gives 546 - 12*9 - 8 = 430.
            double num16 = 546.0 - 12.0 * (double)(value3.Length + 1) - 8.0;
            canvas.Text(SchematicLayer.LNote, 582.0, num16, 2.5, fitMm(224.0, 2.5, "2C twisted shielded cable; cable shield grounded single-end at panel FG bar."));
            canvas.Text(SchematicLayer.LNote, 582.0, num16 - 7.5, 2.5, fitMm(224.0, 2.5, "Spare channels read SPARE and carry no synthesized PLC address."));
            // Items come back in the order they were added to the canvas.
            return SeqModule.ToList<SchematicPrimitive>(canvas.items);
        }

        /// <summary>
        /// Returns one of "en", "de", "ja" or "ko". Input is trimmed and lowercased first, so " EN
        /// " gives "en". Null, blank or any other code, such as "fr", gives "ko".
        /// </summary>
        internal static string normalizeLang(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "ko";
            }
            string text = raw.Trim().ToLowerInvariant();
            if (string.Equals(text, "en") || string.Equals(text, "de") || string.Equals(text, "ja"))
            {
                return text;
            }
            return "ko";
        }

        /// <summary>
        /// Runs ModuleSchematicMapper over each module allocation in plan order and concatenates
        /// the lists it returns. A module can therefore add any number of sheet entries, including
        /// none.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpList<Tuple<int, string, FSharpList<SchematicPrimitive>>> slotSheetEntries(string lang, ElectricalPlan plan)
        {
            return ListModule.Collect<ModuleAllocation, Tuple<int, string, FSharpList<SchematicPrimitive>>>(new ElectricalSchematicCadEmitter.ModuleSchematicMapper(lang, plan), plan.Allocation.moduleAllocationList);
        }

        /// <summary>
        /// Sheet numbers are one-based and zero-padded to at least two digits. Index 0 with base
        /// "DWG" gives "DWG-01", index 9 gives "DWG-10", and index 99 gives "DWG-100".
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static SchematicSheet sheetOf(string dwgBase, int index, string kind, string title, FSharpList<SchematicPrimitive> primitives)
        {
            int i = index;
            string kind2 = kind;
            string title2 = title;
            FSharpFunc<string, FSharpFunc<int, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s-%02d"));
            return new SchematicSheet(i, kind2, title2, FSharpFunc<string, int>.InvokeFast<string>(new ElectricalSchematicCadEmitter.StringIntCurry(fSharpFunc), dwgBase, index + 1), primitives);
        }

        /// <summary>
        /// The option is looked up with an empty default and trimmed. A missing, empty or
        /// whitespace-only value returns fallback; anything else returns the trimmed text.
        /// </summary>
        internal static string ReadPlanTextOrFallback(ElectricalPlan plan, string key, string fallback)
        {
            string text = ReportHelpers.getText(plan.Options, key, "").Trim();
            if (string.Equals(text, ""))
            {
                return fallback;
            }
            return text;
        }

        /// <summary>
        /// Returns the directory title for page i (zero-based) of n. When n is above 1, the title
        /// carries a one-based counter, so i 0 of 3 shows "(1/3)". When n is 1 or less, a fixed
        /// full-directory title is used.
        /// </summary>
        internal static string SheetDirectoryTitle(string lang, int i, int n)
        {
            if (string.Equals(lang, "de"))
            {
                if (n > 1)
                {
                    FSharpFunc<int, FSharpFunc<int, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Blattverzeichnis Fortsetzung (%d/%d)"));
                    return FSharpFunc<int, int>.InvokeFast<string>(new ElectricalSchematicCadEmitter.IntIntCurry(fSharpFunc), i + 1, n);
                }
                return "Blattverzeichnis (Vollständig)";
            }
            if (string.Equals(lang, "ja"))
            {
                if (n > 1)
                {
                    FSharpFunc<int, FSharpFunc<int, string>> fSharpFunc2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("図面シート目次 (%d/%d)"));
                    return FSharpFunc<int, int>.InvokeFast<string>(new ElectricalSchematicCadEmitter.IntIntCurry(fSharpFunc2), i + 1, n);
                }
                return "図面シート目次 (全件)";
            }
            if (string.Equals(lang, "ko"))
            {
                if (n > 1)
                {
                    FSharpFunc<int, FSharpFunc<int, string>> fSharpFunc3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("전체 도면 목차 (%d/%d)"));
                    return FSharpFunc<int, int>.InvokeFast<string>(new ElectricalSchematicCadEmitter.IntIntCurry(fSharpFunc3), i + 1, n);
                }
                return "전체 도면 목차 (Sheet Directory)";
            }
            // Every code other than "de", "ja" and "ko" reaches the English titles here, including
            // "en" and codes that have not been normalized.
            if (n > 1)
            {
                FSharpFunc<int, FSharpFunc<int, string>> fSharpFunc4 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Complete drawing sheet directory (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(new ElectricalSchematicCadEmitter.IntIntCurry(fSharpFunc4), i + 1, n);
            }
            return "Complete drawing sheet directory";
        }
    }
}
