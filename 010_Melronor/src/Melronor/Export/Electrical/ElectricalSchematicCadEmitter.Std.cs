/*
 * Draws one page of a digital-output wiring sheet for a single module slot and returns it as a
 * list of schematic primitives. Each call creates its own Canvas, and every drawing call appends
 * to it. The page holds a header, a module title block, and one wiring row per channel position
 * running from the module output to the N24 return rail. After the rows come brackets joining
 * paired channels, a summary table and two notes. Rows sit on a fixed 22.8 pitch below y=514, and
 * the pair brackets reuse that pitch so they line up with the rows.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using IoChannelRow = Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow;

namespace Melronor.Export.Electrical
{
public static partial class ElectricalSchematicCadEmitter
{
    /// <summary>
    /// Builds one page from the positions in `page`. `pageIndex` is zero-based and is shown as
    /// `pageIndex + 1` of `pageCount` in the header.
    /// </summary>
    internal static FSharpList<SchematicPrimitive> doPage(ElectricalPlan plan, ModuleAllocation m, FSharpList<ChannelPosition> page, int pageIndex, int pageCount)
    {
        var c = new Canvas();
        // The header's channel range comes from the first and last positions of this page only,
        // not from the whole module.
        Tuple<int, int> channelRange = firstAndLastChannel(page); int firstCh = channelRange.Item1; int lastCh = channelRange.Item2;
        sheetHeader(c, plan, string.Format(
            "SLOT {0:D2} DO WIRING: {1} ({2} PT) - CHANNELS {3}..{4} - PAGE {5}/{6}",
            m.slotValue, m.moduleValue.partNumberValue, m.moduleValue.channelsPerModuleValue,
            firstCh,
            lastCh,
            pageIndex + 1,
            pageCount));
        // Row j sits at y = 514 - j*22.8. The title block reaches 14 above row 0, so titleTop is
        // 528.
        double titleTop = 514d - 0d * 22.8 + 14d;
        // An empty page is clamped to one row, so the title block never gets a negative height.
        int lastIndex = page.Length - 1; int lastRow = ((lastIndex < 0) ? 0 : lastIndex);
        double titleBottom = 514d - (lastRow) * 22.8 - 14d;
        // With 8 rows, lastRow is 7 and titleBottom is 514 - 159.6 - 14 = 340.4. The rectangle
        // then rises 528 - 340.4 + 22 = 209.6 to leave room for the module caption.
        c.Rect(SchematicLayer.LActuator, 35d, titleBottom, 165d, titleTop - titleBottom + 22d);
        c.Text(SchematicLayer.LActuator, 35d + 3.5, titleTop + 14.5, 3.5, fitMm(132d, 3.5, string.Format("{0}  {1}", m.designationValue, m.moduleValue.partNumberValue)));
        // Every wired row ends with a node dot on this vertical return rail at x=480.
        c.Line(SchematicLayer.LPower24, 480d, titleBottom, 480d, titleTop + 12d);
        c.Text(SchematicLayer.LPower24, 480d - 6d, titleTop + 14.5, 2.5, "N24 (0V)");
        // the terminal-strip label `TB <strip>` of the DO bank
        c.Text(SchematicLayer.LTerminal, 378d - 16d, titleTop + 14.5, 2.5, string.Format("TB {0}", RackSlotChannelAllocator.terminalStrip("DO")));
        // The plan-wide flag only decides which supply rails and caption are drawn. Each row still
        // picks relay or direct wiring by its own relay tag.
        if (plan.UseInterposingRelay)
        {
            c.Line(SchematicLayer.LPower24, 282d, titleBottom, 282d, titleTop + 12d);
            c.Line(SchematicLayer.LSafety, 304d, titleBottom, 304d, titleTop + 12d);
            c.Text(SchematicLayer.LPower24, 282d - 8d, titleTop + 14.5, 2.5, "P24 (/1.A2)");
            c.Text(SchematicLayer.LSafety, 304d - 6d, titleTop + 20d, 2.5, "24V_MCR (K2/K3 /1.D2)");
        }
        else
        {
            // Without relays, a supply-entry glyph is drawn at x=178 instead. It is a line up to a
            // terminal circle and a stub to the right carrying the feed label.
            double cabX = 35d + 165d - 22d;
            double cabY = titleTop + 22d;
            c.Line(SchematicLayer.LSafety, cabX, titleBottom + 6d, cabX, cabY - 1.8);
            c.Circle(SchematicLayer.LTerminal, cabX, cabY, 1.8);
            c.Line(SchematicLayer.LSafety, cabX, cabY + 1.8, cabX, cabY + 6.5);
            c.Line(SchematicLayer.LSafety, cabX, cabY + 6.5, cabX + 8d, cabY + 6.5);
            c.Text(SchematicLayer.LSafety, cabX + 10.5, cabY + 5.3, 2.5, "24V_MCR -> DO COM (+V SUPPLY /1.D2)");
        }
        double titleRightX = 35d + 165d - 28d;
        c.Line(SchematicLayer.LFrame, titleRightX, titleBottom, titleRightX, titleTop + 8d);
        int g = 0;
        FSharpList<ChannelPosition> rowLeft = page;
        FSharpList<ChannelPosition> tail = page.TailOrNull;
        // `TailOrNull` is null only for the empty list. The loop therefore processes each position
        // exactly once, including the last, and skips an empty page. `g` counts rows from 0 to
        // give the row height `gy`.
        while ((object)tail != null)
        {
            ChannelPosition q = rowLeft.HeadOrDefault; int j = g; double gy = 514d - j * 22.8;
            FSharpOption<IoChannelRow> chRow = q.rowValue;
            // Positions without an IoChannelRow are spares and take the preview branch below.
            if ((object)chRow != null)
            {
                IoChannelRow w = chRow.Value;
                c.Text(SchematicLayer.LTitle, 35d + 3.5, gy + 1.8, 2.5, fitMm(88d, 2.5, w.Address));
                c.Text(SchematicLayer.LNote, 35d + 94d, gy + 1.8, 2.5, fitMm(40d, 2.5, string.Format("SAFE {0}", IoBomWorkbookEmitter.safeStateOf(plan, w))));
                string logicalStr = fitLogicalWithOwners(131d, 2.5, w.Logical, w.Owners);
                c.Text(SchematicLayer.LActuator, 35d + 3.5, gy - 4.8, 2.5, logicalStr);
                c.Text(SchematicLayer.LEquipment, 35d + 165d - 21d, gy - 1d, 2.5, string.Format("CH{0:D2}", q.channelValue));
                c.Rect(SchematicLayer.LTerminal, 35d + 165d - 6.5, gy - 1.5, 3d, 3d);
                c.Circle(SchematicLayer.LActuator, 35d + 165d, gy, 1.7);
                // A relay tag routes this channel through an interposing relay. Otherwise the
                // output switches 24V_MCR straight to the terminal.
                FSharpOption<string> relayTag = q.relayTagValue;
                if ((object)relayTag != null)
                {
                    // Leading dashes are trimmed from the tag before it is shown, so "-K5" is
                    // drawn as "K5" and its contact as "K5-a".
                    string circuitNo = relayTag.Value; string logCirc = circuitNo.TrimStart(new[] { '-' });
                    c.Line(SchematicLayer.LEquipment, 35d + 165d + 1.7, gy, 240d, gy);
                    c.Text(SchematicLayer.LTitle, 35d + 165d + 4.5, gy + 1.8, 2.5, string.Format("[{0}]", q.wireNumberValue));
                    c.Rect(SchematicLayer.LActuator, 240d, gy - 4d, 24d, 8d);
                    c.Text(SchematicLayer.LActuator, 240d + 2d, gy - 1.1, 2.5, fitMm(24d - 3.5, 2.5, logCirc));
                    // The coil box spans x 240–264, and its far side is tied to the P24 rail at
                    // x=282 with a node dot.
                    c.Line(SchematicLayer.LPower24, 240d + 24d, gy, 282d, gy);
                    c.NodeDot(SchematicLayer.LPower24, 282d, gy);
                    c.FlybackDiodeParallel(SchematicLayer.LActuator, (240d - 2.5), (240d + 24d) + 2.5, gy, 5.8, false);
                    // These three dashed segments form the mechanical link from the coil centre
                    // (x=252) over to the centre of the contact (x=329).
                    c.Dashed(SchematicLayer.LNote, 240d + 24d * 0.5, gy + 4d, 240d + 24d * 0.5, gy + 6.8, 1.8, 1.2);
                    c.Dashed(SchematicLayer.LNote, 240d + 24d * 0.5, gy + 6.8, 320d + 18d * 0.5, gy + 6.8, 2.2, 1.5);
                    c.Dashed(SchematicLayer.LNote, 320d + 18d * 0.5, gy + 6.8, 320d + 18d * 0.5, gy + 3.6, 1.8, 1.2);
                    // The relay contact takes 24V_MCR from the rail at x=304 and feeds the field
                    // terminal. The line stops at 378 - 2.3 so it meets the edge of the terminal
                    // circle.
                    c.NodeDot(SchematicLayer.LSafety, 304d, gy);
                    c.Line(SchematicLayer.LSafety, 304d, gy, 320d, gy);
                    c.NoContact(SchematicLayer.LActuator, 320d, gy, 18d);
                    c.Text(SchematicLayer.LActuator, 320d + 18d + 1.5, gy + 2.2, 2.5, fitMm(26d, 2.5, string.Format("{0}-a", logCirc)));
                    c.Text(SchematicLayer.LNote, 320d + 18d + 1.5, gy - 3.8, 2.5, "/C");
                    c.Line(SchematicLayer.LSafety, 320d + 18d, gy, 378d - 2.3, gy);
                }
                else
                {
                    // A small tilted stroke at x=178 marks the direct switch. The wire then
                    // continues from the output circle to the terminal edge.
                    double gapGlyphX = (35d + 165d) - 22d;
                    c.NodeDot(SchematicLayer.LSafety, gapGlyphX, gy + 3.2);
                    c.Line(SchematicLayer.LSafety, gapGlyphX, gy + 3.2, gapGlyphX + 5d, gy + 1.2);
                    c.Line(SchematicLayer.LSafety, gapGlyphX + 5d, gy, (35d + 165d) - 6.5, gy);
                    c.Line(SchematicLayer.LSafety, 35d + 165d + 1.7, gy, 378d - 2.3, gy);
                    c.Text(SchematicLayer.LTitle, 35d + 165d + 6d, gy + 1.8, 2.5, fitMm(150d, 2.5, string.Format("[{0}] DIRECT SWITCHED 24V_MCR (NO INTERPOSING RELAY)", q.wireNumberValue)));
                    }
                // Both branches rejoin here: terminal, then load box at x 412–460 with its
                // diagonal, then flyback diode, then return to N24.
                c.Circle(SchematicLayer.LTerminal, 378d, gy, 2.3);
                c.Text(SchematicLayer.LTerminal, 378d - 15d, gy + 3.6, 2.5, q.terminalValue);
                c.Line(SchematicLayer.LSafety, 378d + 2.3, gy, 412d, gy);
                c.Rect(SchematicLayer.LActuator, 412d, gy - 4.2, 48d, 8.4);
                c.Line(SchematicLayer.LActuator, 412d, gy - 4.2, 412d + 7.5, gy + 4.2);
                FSharpList<string> directWriters = RackSlotChannelAllocator.directWritersOf(plan.Allocation.bindingsByName, w);
                // The load label uses the first direct writer if there is one, else the first
                // owner, else a compacted form of the logical name. A non-null `TailOrNull` means
                // the list is non-empty.
                c.Text(SchematicLayer.LActuator, 412d + 8.8, gy - 1.1, 2.5, fitMm(48d - 10.5, 2.5, directWriters.TailOrNull != null ? directWriters.HeadOrDefault : (w.Owners.TailOrNull != null ? w.Owners.HeadOrDefault : compactTag(36d, 2.5, w.Logical))));
                c.FlybackDiodeParallel(SchematicLayer.LActuator, (412d - 2.5), (412d + 48d) + 2.5, gy, 5.8, true);
                c.Line(SchematicLayer.LPower24, 412d + 48d, gy, 480d, gy);
                c.NodeDot(SchematicLayer.LPower24, 480d, gy);
            }
            else
            {
                // Only the exact status "PAIRING_GAP" gives the reserved label. Any other status
                // without a channel row is shown as a plain spare.
                string spLabel = string.Equals(q.statusValue, "PAIRING_GAP") ? "RESERVED (PAIRING GAP)" : "SPARE";
                c.Text(SchematicLayer.LPreview, 35d + 3.5, gy + 1.8, 2.5, spLabel);
                c.Text(SchematicLayer.LPreview, 35d + 3.5, gy - 4.8, 2.5, "NO ADDRESS - NOT SYNTHESIZED");
                c.Text(SchematicLayer.LPreview, 35d + 165d - 21d, gy - 1d, 2.5, string.Format("CH{0:D2}", q.channelValue));
                c.Circle(SchematicLayer.LPreview, 35d + 165d, gy, 1.6);
                // Spares are drawn on the preview layer with a dashed wire and no coil, load or
                // rail connection.
                c.Dashed(SchematicLayer.LPreview, 35d + 165d + 1.6, gy, 378d - 2.1, gy, 3d, 2d);
                c.Text(SchematicLayer.LPreview, 35d + 165d + 6d, gy + 1.8, 2.5, string.Format("[{0}] SPARE", q.wireNumberValue));
                c.Circle(SchematicLayer.LPreview, 378d, gy, 2.1);
                c.Text(SchematicLayer.LPreview, 378d - 15d, gy + 3.4, 2.5, q.terminalValue);
                c.Text(SchematicLayer.LPreview, 412d + 2d, gy - 1d, 2.5, "SPARE (UNWIRED - NO COIL)");
                }
            g = g + 1; rowLeft = tail; tail = rowLeft.TailOrNull;
        }
        ChannelPosition[] pagePositions = Microsoft.FSharp.Collections.ListModule.ToArray<ChannelPosition>(page);
        // Each adjacent pair of positions is checked. With fewer than two positions,
        // `lastPairIndex` is below 0 and the loop body is skipped.
        int pairIndex = 0, lastPairIndex = pagePositions.Length - 2;
        if (lastPairIndex >= pairIndex)
            do
            {
                FSharpOption<string> ksp = pagePositions[pairIndex].pairIdValue;
                FSharpOption<string> ksq = pagePositions[pairIndex + 1].pairIdValue;
                if ((object)ksp != null)
                {
                    if ((object)ksq != null)
                    {
                        // A bracket is drawn only when both neighbours have a pair id and the ids
                        // are equal. Three positions in a row with the same id get two overlapping
                        // brackets.
                        if (string.Equals(ksp.Value, ksq.Value))
                {
                    string vs = ksp.Value;
                    // For pairIndex 2, g1 = 468.4, g2 = 445.6 and the lock circle sits at gym =
                    // 457.
                    double g1 = 514d - pairIndex * 22.8, g2 = 514d - (pairIndex + 1) * 22.8, gym = (g1 + g2) * 0.5;
                    double lockX = 480d + 6d;
                    c.Line(SchematicLayer.LSafety, lockX, g1, lockX + 7.5, g1);
                    c.Line(SchematicLayer.LSafety, lockX + 7.5, g1, lockX + 7.5, g2);
                    c.Line(SchematicLayer.LSafety, lockX, g2, lockX + 7.5, g2);
                    c.Circle(SchematicLayer.LSafety, lockX + 7.5, gym, 2d);
                    c.Text(SchematicLayer.LSafety, lockX + 11d, gym + 1.2, 2.5, string.Format("{0} <|>", vs));
                    c.Text(SchematicLayer.LNote, lockX + 11d, gym - 3.8, 2.5, "2n/2n+1 LOCK");
                }
                    }
                }
                pairIndex = pairIndex + 1;
            } while (pairIndex != lastPairIndex + 1);
        // Each position is turned into one table row of cell strings in the same order as the
        // wiring rows.
        FSharpList<FSharpList<string>> tableRows = Microsoft.FSharp.Collections.ListModule.Map<ChannelPosition, FSharpList<string>>((FSharpFunc<ChannelPosition, FSharpList<string>>)new ElectricalSchematicCadEmitter.ChannelLabelBuilder(plan), page);
        FSharpList<Tuple<string, double>> tableColumns = Microsoft.FSharp.Collections.ListModule.OfArray(new[]
        {
            new Tuple<string, double>("CH", 20d),
            new Tuple<string, double>("ADDRESS", 44d),
            new Tuple<string, double>("RELAY", 28d),
            new Tuple<string, double>("TERMINAL", 34d),
            new Tuple<string, double>("WIRE", 26d),
            new Tuple<string, double>("SAFE", 36d),
            new Tuple<string, double>("PAIR", 24d),
            new Tuple<string, double>("FUNCTION", 60d),
        });
        // The eight column widths add up to 272, placed at x=540 with the top at y=546 and rows 12
        // high.
        drawTableWithHeights(c, 540d, 546d, tableColumns, tableRows, 12d, 3.5, 2.5);
        // One header row plus the data rows sit above the notes. With 8 rows, noteY = 546 - 108 -
        // 8 = 430.
        double noteY = 546d - 12d * (tableRows.Length + 1) - 8d;
        c.Text(SchematicLayer.LNote, 540d, noteY, 2.5, fitMm(270d, 2.5, "Loads are fed from safety-interlocked 24V_MCR; every coil carries a parallel flyback diode."));
        c.Text(SchematicLayer.LNote, 540d, noteY - 7.5, 2.5, fitMm(270d, 2.5, "Double-acting (<|>) actuator pairs are locked onto (2n, 2n+1) channels of the same slot."));
        // The canvas items are returned in drawing order as an F# list.
        return Microsoft.FSharp.Collections.SeqModule.ToList<SchematicPrimitive>(c.items);
    }
}
}
