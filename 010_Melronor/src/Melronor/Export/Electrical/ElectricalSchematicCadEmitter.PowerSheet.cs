/*
 * Builds the drawing primitives for the first schematic sheet as four framed panels on one shared
 * Canvas: AC incoming and 24VDC supply (1A), the dual-channel E-stop and K1/K2/K3 relay ladder
 * (1B), the 24VDC power budget table (1C), and a sheet index with an IEC symbol legend (1D).
 * Almost all geometry is fixed literal coordinates in millimetres. Only text and table rows come
 * from the inputs: the plan's PowerBudget, bound and module counts, unbound logical ports and
 * spare percent; the sheet directory; and the optional first DO sheet tag. The Canvas accumulates
 * primitives through its drawing calls, and its items list is returned at the end as an F# list.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        /// <summary>
        /// sheetDirectory holds one triple per drawing sheet and fills the 1D index table;
        /// firstDoSheetOpt, when present, adds a cross-reference tag to the safety-interlocked
        /// 24V_MCR off-page label.
        /// </summary>
        internal static FSharpList<SchematicPrimitive> powerSheet(ElectricalPlan plan, FSharpList<Tuple<string, string, string>> sheetDirectory, FSharpOption<string> firstDoSheetOpt)
        {
            // Every panel draws onto this one canvas, so the returned primitive list is whatever
            // all the calls below added to canvas.items.
            Canvas
                canvas = new Canvas();
            {
                // Read once and shared by the 1A SMPS block and the 1C budget table, so both
                // panels show the same TotalMa, DesignMa, SafetyFactor and RecommendedSmps.
                PowerBudget
                    budget = plan.PowerBudget;
                sheetHeader(canvas, plan, "1. POWER DISTRIBUTION & SAFETY INTERLOCK MASTER CIRCUIT (AC INCOMING, 24VDC SMPS, DUAL-CHANNEL E-STOP)");
                // Panel 1A frame spans x 28 to 435 and y 452 to 554 (452 + 102); the divider at
                // 542 leaves a 12 mm title strip at the top.
                canvas.Rect(SchematicLayer.LFrame, 28.0d, 452.0d, 407.0d, 102.0d);
                canvas.Line(SchematicLayer.LFrame, 28.0d, 542.0d, 435.0d, 542.0d);
                // fitMm receives the width the text may use: 396 starts at x 33 and ends at 429,
                // inside the frame edge at 435.
                canvas.Text(SchematicLayer.LTitle, 33.0d, 545.2d, 3.5d, fitMm(396.0d, 3.5d, "1A. AC INCOMING & 24VDC CONTROL POWER SUPPLY (IEC 60204-1)"));
                // The three incoming conductors use fixed y positions: L1 at 521, N at 503, PE at
                // 487; labels sit 1.6 above each one.
                canvas.Text(SchematicLayer.LPowerAc, 32.0d, 521.0d + 1.6d, 2.5d, "AC L1");
                canvas.Text(SchematicLayer.LPowerAc, 32.0d, 503.0d + 1.6d, 2.5d, "AC N");
                canvas.Text(SchematicLayer.LEquipment, 32.0d, 487.0d + 1.6d, 2.5d, "PE");
                // Consumes the list from the front with Skip(1), drawing one terminal circle of
                // radius 2.1 at x 56 per conductor, so three terminals end up stacked on TB-MAIN.
                var phases_1 = new[] { 521.0d, 503.0d, 487.0d }.ToList();
                while (phases_1.Count > 0)
                {
                    double
                        phaseY = phases_1[0];
                    canvas.Circle(SchematicLayer.LTerminal, 56.0d, phaseY, 2.1d);
                    phases_1 = phases_1.Skip(1).ToList();
                }
                canvas.Text(SchematicLayer.LTerminal, 41.0d, 487.0d - 6.8d, 2.5d, "TB-MAIN");
                // PE leaves the terminal at 58.1 (its right edge, 56 + 2.1) and runs to the ground
                // symbol at 72, then continues dashed to x 248 and steps up into the bottom of the
                // SMPS box at 486.
                canvas.Line(SchematicLayer.LEquipment, 58.1d, 487.0d, 72.0d, 487.0d);
                canvas.Ground(SchematicLayer.LEquipment, 72.0d, 487.0d);
                canvas.Dashed(SchematicLayer.LEquipment, 72.0d, 487.0d, 248.0d, 487.0d, 4.0d, 2.0d);
                canvas.Line(SchematicLayer.LEquipment, 248.0d, 487.0d, 248.0d, 490.0d);
                // Each tuple is label, rating note, left x, width, and whether the device gets the
                // breaker symbol (true) or the filter symbol (false); the devices are drawn left
                // to right in list order.
                var devices_1 = ListModule.OfArray(new[] { Tuple.Create("QF1 MAIN MCB (2P)", "RATING: ENG. SEL.", 82.0d, 30.0d, true), Tuple.Create("NF1 EMI FILTER", "RATING: ENG. SEL.", 136.0d, 30.0d, false), Tuple.Create("QF2 CTRL CP (2P)", "SMPS PROTECT", 190.0d, 28.0d, true) });
                // leadX is the point where the wires into the next device begin; it starts at the
                // terminal edge and then moves to each device's right edge, so the L1 and N wires
                // chain 58.1 to 82, 112 to 136, and 166 to 190.
                double
                    leadX = 58.1d;
                FSharpList<Tuple<string, string, double, double, bool>>
                    tail1 = devices_1.TailOrNull;
                // F# list walk: TailOrNull is null only for the empty list, so the loop handles
                // the current head while the list still has one, then advances by replacing the
                // list with its tail.
                while (tail1 != null)
                {
                    Tuple<string, string, double, double, bool>
                        head = devices_1.HeadOrDefault;
                    string
                        label = head.Item1, ratingNote = head.Item2;
                    bool
                        isMccb = head.Item5;
                    double
                        x = head.Item3, w = head.Item4;
                    canvas.Line(SchematicLayer.LPowerAc, leadX, 521.0d, x, 521.0d);
                    canvas.Line(SchematicLayer.LPowerAc, leadX, 503.0d, x, 503.0d);
                    // The box reaches 6.5 below N and 6.5 above L1: it starts at y 496.5 and is 18
                    // + 13 = 31 high, so its top is at 527.5.
                    canvas.Rect(SchematicLayer.LEquipment, x, 503.0d - 6.5d, w, 521.0d - 503.0d + 13.0d);
                    // Breakers get an arc on each pole at the box centre and a dashed tie between
                    // the poles, which stops 3.5 short of each conductor.
                    if (isMccb)
                    {
                        canvas.Arc(SchematicLayer.LPowerAc, x + w * 0.5d, 521.0d, 3.8d, 20.0d, 160.0d);
                        canvas.Arc(SchematicLayer.LPowerAc, x + w * 0.5d, 503.0d, 3.8d, 20.0d, 160.0d);
                        canvas.Dashed(SchematicLayer.LEquipment, x + w * 0.5d, 503.0d + 3.5d, x + w * 0.5d, 521.0d - 3.5d, 2.2d, 1.6d);
                    }
                    else
                    {
                        // The filter symbol carries each conductor through with a 4 mm inset, then
                        // drops a stub 5.5 from each conductor to a 6.4-wide bar, leaving a gap
                        // between the bars at 515.5 and 508.5.
                        double
                            coilCenterX = x + w * 0.5d;
                        canvas.Line(SchematicLayer.LPowerAc, x + 4.0d, 521.0d, x + w - 4.0d, 521.0d);
                        canvas.Line(SchematicLayer.LPowerAc, x + 4.0d, 503.0d, x + w - 4.0d, 503.0d);
                        canvas.Line(SchematicLayer.LEquipment, coilCenterX, 521.0d, coilCenterX, 521.0d - 5.5d);
                        canvas.Line(SchematicLayer.LEquipment, coilCenterX - 3.2d, 521.0d - 5.5d, coilCenterX + 3.2d, 521.0d - 5.5d);
                        canvas.Line(SchematicLayer.LEquipment, coilCenterX - 3.2d, 503.0d + 5.5d, coilCenterX + 3.2d, 503.0d + 5.5d);
                        canvas.Line(SchematicLayer.LEquipment, coilCenterX, 503.0d + 5.5d, coilCenterX, 503.0d);
                    }
                    // The name sits at 534.5 and the rating note at 529, both above the box top at
                    // 527.5, and each is fitted to 50 mm starting 4 mm left of the box.
                    canvas.Text(SchematicLayer.LTitle, x - 4.0d, 521.0d + 13.5d, 2.5d, fitMm(50.0d, 2.5d, label));
                    canvas.Text(SchematicLayer.LNote, x - 4.0d, 521.0d + 8.0d, 2.5d, fitMm(50.0d, 2.5d, ratingNote));
                    // After the last device (QF2 at 190, width 28) leadX is 218, which the lines
                    // below extend to the SMPS input at 236.
                    leadX = x + w;
                    devices_1 = tail1;
                    tail1 = devices_1.TailOrNull;
                }
                canvas.Line(SchematicLayer.LPowerAc, leadX, 521.0d, 236.0d, 521.0d);
                canvas.Line(SchematicLayer.LPowerAc, leadX, 503.0d, 236.0d, 503.0d);
                // The SMPS body spans x 236 to 318 and y 486 to 534; the PE dash from 248 and the
                // L1/N wires at 236 both end on its edges.
                canvas.Rect(SchematicLayer.LEquipment, 236.0d, 486.0d, 82.0d, 48.0d);
                // The AC/DC converter mark sits 21 mm left of the SMPS right edge: 236 + 82 - 21 =
                // 297, an 18 by 9 box split diagonally with AC and DC in opposite corners.
                double
                    ioX = 236.0d + 82.0d - 21.0d;
                canvas.Rect(SchematicLayer.LFrame, ioX, 523.5d, 18.0d, 9.0d);
                canvas.Line(SchematicLayer.LFrame, ioX, 523.5d, ioX + 18.0d, 523.5d + 9.0d);
                canvas.Text(SchematicLayer.LPowerAc, ioX + 1.0d, 523.5d + 4.8d, 2.5d, "AC");
                canvas.Text(SchematicLayer.LPower24, ioX + 9.6d, 523.5d + 0.8d, 2.5d, "DC");
                canvas.Text(SchematicLayer.LTitle, 236.0d + 3.0d, 527.5d, 2.5d, "G1 SMPS 24VDC");
                canvas.Text(SchematicLayer.LNote, 236.0d + 3.0d, 519.5d, 2.5d, "IN: AC L1/N/PE");
                canvas.Text(SchematicLayer.LNote, 236.0d + 3.0d, 511.5d, 2.5d, "OUT: +24V / 0V");
                canvas.Text(SchematicLayer.LTitle, 236.0d + 3.0d, 503.5d, 2.5d, fitMm(76.0d, 2.5d, string.Format(InvariantCulture, "REC: {0}", budget.RecommendedSmps)));
                // Shows the design current together with the safety factor that produced it; the
                // same three budget figures appear again in the 1C summary line.
                canvas.Text(SchematicLayer.LNote, 236.0d + 3.0d, 495.5d, 2.5d, fitMm(76.0d, 2.5d, string.Format(InvariantCulture, "DESIGN {0} mA (x{1})", FormatMm(budget.DesignMa), FormatMm(budget.SafetyFactor))));
                canvas.Text(SchematicLayer.LNote, 236.0d + 3.0d, 487.8d, 2.5d, fitMm(76.0d, 2.5d, string.Format(InvariantCulture, "LOAD {0} mA", FormatMm(budget.TotalMa))));
                // +24V leaves the SMPS right edge at 318 on the L1 height (521) and passes through
                // the F1 fuse box at 330 to 345; 0V at 503 runs unfused straight to the output
                // terminal.
                canvas.Line(SchematicLayer.LPower24, 236.0d + 82.0d, 521.0d, 330.0d, 521.0d);
                canvas.Rect(SchematicLayer.LEquipment, 330.0d, 521.0d - 2.8d, 15.0d, 5.6d);
                canvas.Line(SchematicLayer.LPower24, 330.0d, 521.0d, 345.0d, 521.0d);
                canvas.Text(SchematicLayer.LTitle, 323.0d, 521.0d + 11.0d, 2.5d, "F1 24VDC FUSE");
                canvas.Text(SchematicLayer.LNote, 323.0d, 521.0d + 5.6d, 2.5d, "ENG. SELECTION");
                canvas.Line(SchematicLayer.LPower24, 345.0d, 521.0d, 362.0d, 521.0d);
                canvas.Line(SchematicLayer.LPower24, 236.0d + 82.0d, 503.0d, 362.0d, 503.0d);
                // The output terminals have radius 2 at x 364, so the outgoing rails start at 366
                // to clear them.
                canvas.Circle(SchematicLayer.LTerminal, 364.0d, 521.0d, 2.0d);
                canvas.Circle(SchematicLayer.LTerminal, 364.0d, 503.0d, 2.0d);
                canvas.Text(SchematicLayer.LTerminal, 355.0d, 503.0d - 7.6d, 2.5d, "-X0:DC");
                canvas.Line(SchematicLayer.LPower24, 366.0d, 521.0d, 424.0d, 521.0d);
                canvas.Line(SchematicLayer.LPower24, 366.0d, 503.0d, 424.0d, 503.0d);
                canvas.Text(SchematicLayer.LPower24, 368.0d, 521.0d + 2.5d, 2.5d, "P24 (+24VDC)");
                canvas.Text(SchematicLayer.LPower24, 368.0d, 503.0d + 2.5d, 2.5d, "N24 (0VDC)");
                // Taps P24 at x 382 and carries it down to the internal distribution bus at y
                // 474.5, which runs from x 42 to 424 along the bottom of panel 1A.
                canvas.NodeDot(SchematicLayer.LPower24, 382.0d, 521.0d);
                canvas.Line(SchematicLayer.LPower24, 382.0d, 521.0d, 382.0d, 474.5d);
                canvas.Line(SchematicLayer.LPower24, 42.0d, 474.5d, 424.0d, 474.5d);
                canvas.NodeDot(SchematicLayer.LPower24, 382.0d, 474.5d);
                // Each tuple is bus x position, breaker label and destination text; the x
                // positions are 96 apart, and each label starts 7 right of its drop and is fitted
                // to 84, ending at drop + 91, before the next drop.
                var internalDrops_1 = ListModule.OfArray(new[] { Tuple.Create(44.0d, "CP1 2A", "PLC PSU/CPU /2.A2"), Tuple.Create(140.0d, "CP2 3A", "DI/TX 24V /DI,AI"), Tuple.Create(236.0d, "CP3 2A", "K1 SAFE /1.C2"), Tuple.Create(332.0d, "CP4 6A", "K2/K3 MCR /1.D2") });
                FSharpList<Tuple<double, string, string>>
                    tail2 = internalDrops_1.TailOrNull;
                while (tail2 != null)
                {
                    Tuple<double, string, string>
                        head = internalDrops_1.HeadOrDefault;
                    string
                        dest = head.Item3, breaker = head.Item2;
                    double
                        dropX = head.Item1;
                    // Each drop: node dot on the bus, 4 mm stub, a 7 by 6.5 breaker box from 464
                    // to 470.5 with an arc inside, then a wire down to 456.5 that turns 5.5 right
                    // toward the destination note.
                    canvas.NodeDot(SchematicLayer.LPower24, dropX, 474.5d);
                    canvas.Line(SchematicLayer.LPower24, dropX, 474.5d, dropX, 474.5d - 4.0d);
                    canvas.Rect(SchematicLayer.LEquipment, dropX - 3.5d, 474.5d - 10.5d, 7.0d, 6.5d);
                    canvas.Arc(SchematicLayer.LPower24, dropX, 474.5d - 7.2d, 2.2d, 290.0d, 430.0d);
                    canvas.Line(SchematicLayer.LPower24, dropX, 474.5d - 10.5d, dropX, 456.5d);
                    canvas.Line(SchematicLayer.LPower24, dropX, 456.5d, dropX + 5.5d, 456.5d);
                    canvas.Text(SchematicLayer.LTitle, dropX + 7.0d, 465.5d, 2.5d, fitMm(84.0d, 2.5d, breaker));
                    canvas.Text(SchematicLayer.LNote, dropX + 7.0d, 455.5d, 2.5d, fitMm(84.0d, 2.5d, dest));
                    internalDrops_1 = tail2;
                    tail2 = internalDrops_1.TailOrNull;
                }
                // Panel 1B spans x 28 to 435 and y 108 to 444, with its title strip above the
                // divider at 432.
                canvas.Rect(SchematicLayer.LFrame, 28.0d, 108.0d, 407.0d, 336.0d);
                canvas.Line(SchematicLayer.LFrame, 28.0d, 432.0d, 435.0d, 432.0d);
                canvas.Text(SchematicLayer.LTitle, 33.0d, 435.2d, 3.5d, fitMm(396.0d, 3.5d, "1B. DUAL-CHANNEL E-STOP & MCR RELAY K1 / K2 / K3 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)"));
                // The ladder rails are P24 at x 48 and N24 at x 418, running from y 154 to 424.
                // Every rung below starts with a node dot on the left rail, and rungs that reach
                // 418 end with a dot on the right rail.
                canvas.Line(SchematicLayer.LPower24, 48.0d, 154.0d, 48.0d, 424.0d);
                canvas.Line(SchematicLayer.LPower24, 418.0d, 154.0d, 418.0d, 424.0d);
                canvas.Text(SchematicLayer.LPower24, 48.0d - 14.0d, 424.0d + 1.5d, 2.5d, "P24");
                canvas.Text(SchematicLayer.LPower24, 418.0d - 6.0d, 424.0d + 1.5d, 2.5d, "N24");
                // K1 body spans x 264 to 342 and y 316 to 420; its input labels line up with the
                // rungs that end on its left edge at 402, 374, 346 and 323.
                canvas.Rect(SchematicLayer.LEquipment, 264.0d, 316.0d, 78.0d, 104.0d);
                canvas.Text(SchematicLayer.LTitle, 264.0d + 4.0d, 412.5d, 2.5d, "K1 SAFETY RELAY");
                canvas.Text(SchematicLayer.LNote, 264.0d + 4.0d, 401.0d, 2.5d, "S11/S12 CH1 IN");
                canvas.Text(SchematicLayer.LNote, 264.0d + 4.0d, 373.0d, 2.5d, "S21/S22 CH2 IN");
                canvas.Text(SchematicLayer.LNote, 264.0d + 4.0d, 345.0d, 2.5d, "S33/S34 EDM/RST");
                canvas.Text(SchematicLayer.LNote, 264.0d + 4.0d, 321.5d, 2.5d, "A1(+24V) A2(0V)");
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 402.0d);
                canvas.Line(SchematicLayer.LSafety, 48.0d, 402.0d, 74.0d, 402.0d);
                canvas.Text(SchematicLayer.LNote, 48.0d + 2.5d, 404.5d, 2.5d, "CH1");
                // CH1 is a series chain: the ES1 and SG1 NC contacts are each 28 wide (74 to 102,
                // 152 to 180), joined by wire and then run to K1 at 264. CH2 below repeats the
                // same x positions at y 374.
                canvas.NcContact(SchematicLayer.LSafety, 74.0d, 402.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 72.0d, 407.5d, 2.5d, "ES1 CH1 (NC)");
                canvas.Line(SchematicLayer.LSafety, 102.0d, 402.0d, 152.0d, 402.0d);
                canvas.NcContact(SchematicLayer.LSafety, 152.0d, 402.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 146.0d, 407.5d, 2.5d, "SG1 GUARD CH1 (NC)");
                canvas.Line(SchematicLayer.LSafety, 180.0d, 402.0d, 264.0d, 402.0d);
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 374.0d);
                canvas.Line(SchematicLayer.LSafety, 48.0d, 374.0d, 74.0d, 374.0d);
                canvas.Text(SchematicLayer.LNote, 48.0d + 2.5d, 376.5d, 2.5d, "CH2");
                canvas.NcContact(SchematicLayer.LSafety, 74.0d, 374.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 72.0d, 365.5d, 2.5d, "ES1 CH2 (NC)");
                canvas.Line(SchematicLayer.LSafety, 102.0d, 374.0d, 152.0d, 374.0d);
                canvas.NcContact(SchematicLayer.LSafety, 152.0d, 374.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 146.0d, 365.5d, 2.5d, "SG1 GUARD CH2 (NC)");
                canvas.Line(SchematicLayer.LSafety, 180.0d, 374.0d, 264.0d, 374.0d);
                // Dashed ties at the centre of each contact (74 + 28 / 2 = 88 and 152 + 28 / 2 =
                // 166) join the CH1 and CH2 contacts of each device, stopping 3.5 short of each
                // rung.
                canvas.Dashed(SchematicLayer.LSafety, 88.0d, 398.5d, 88.0d, 377.5d, 2.2d, 1.6d);
                canvas.Dashed(SchematicLayer.LSafety, 166.0d, 398.5d, 166.0d, 377.5d, 2.2d, 1.6d);
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 346.0d);
                canvas.Line(SchematicLayer.LSafety, 48.0d, 346.0d, 74.0d, 346.0d);
                canvas.Text(SchematicLayer.LNote, 48.0d + 2.0d, 348.5d, 2.5d, "RST");
                // Reset rung: the NO reset button in series with two 22-wide NC feedback contacts
                // (142 to 164, 178 to 200) into K1's S33/S34 input.
                canvas.NoContact(SchematicLayer.LSafety, 74.0d, 346.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 72.0d, 351.5d, 2.5d, "PB-RESET (NO)");
                canvas.Line(SchematicLayer.LSafety, 102.0d, 346.0d, 142.0d, 346.0d);
                canvas.NcContact(SchematicLayer.LSafety, 142.0d, 346.0d, 22.0d);
                canvas.Line(SchematicLayer.LSafety, 164.0d, 346.0d, 178.0d, 346.0d);
                canvas.NcContact(SchematicLayer.LSafety, 178.0d, 346.0d, 22.0d);
                canvas.Text(SchematicLayer.LSafety, 142.0d, 351.5d, 2.5d, "K2/K3 FEEDBACK (NC /1.D2)");
                canvas.Line(SchematicLayer.LSafety, 200.0d, 346.0d, 264.0d, 346.0d);
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 323.0d);
                // K1 supply rung: P24 runs into K1's left edge and leaves from its right edge (264
                // + 78 = 342) to N24, matching the A1/A2 label.
                canvas.Line(SchematicLayer.LPower24, 48.0d, 323.0d, 264.0d, 323.0d);
                canvas.Line(SchematicLayer.LPower24, 264.0d + 78.0d, 323.0d, 418.0d, 323.0d);
                canvas.NodeDot(SchematicLayer.LPower24, 418.0d, 323.0d);
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 290.0d);
                canvas.Line(SchematicLayer.LSafety, 48.0d, 290.0d, 74.0d, 290.0d);
                // K1's 13-14 contact feeds a node at x 134 that drops to y 264, so one contact
                // supplies both station rungs drawn by the next loop.
                canvas.NoContact(SchematicLayer.LSafety, 74.0d, 290.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 72.0d, 290.0d + 5.5d, 2.5d, "K1 13-14 (SAFE)");
                canvas.Line(SchematicLayer.LSafety, 102.0d, 290.0d, 134.0d, 290.0d);
                canvas.NodeDot(SchematicLayer.LSafety, 134.0d, 290.0d);
                canvas.Line(SchematicLayer.LSafety, 134.0d, 290.0d, 134.0d, 264.0d);
                // One entry per contactor: the rung y and the name. The first y (290) equals the
                // K1 13-14 rung, and the second (264) equals the bottom of the drop from x 134.
                var stations_1 = ListModule.OfArray(new[] { Tuple.Create(290.0d, "K2 MCR1"), Tuple.Create(264.0d, "K3 MCR2") });
                FSharpList<Tuple<double, string>>
                    tail3 = stations_1.TailOrNull;
                while (tail3 != null)
                {
                    Tuple<double, string>
                        head = stations_1.HeadOrDefault;
                    string
                        name = head.Item2;
                    double
                        stationY = head.Item1;
                    // Each coil box runs from 196 to 218 with a flyback diode across 192 to 222,
                    // then N24 continues from 218 to the right rail.
                    canvas.Line(SchematicLayer.LSafety, 134.0d, stationY, 196.0d, stationY);
                    canvas.Rect(SchematicLayer.LSafety, 196.0d, stationY - 4.2d, 22.0d, 8.4d);
                    // Only the first two characters go inside the coil box ("K2", "K3"), so each
                    // name must be at least two characters long; the full name goes into the note
                    // to its right.
                    canvas.Text(SchematicLayer.LSafety, 199.0d, stationY - 1.2d, 2.5d, name.Substring(0, 2));
                    canvas.FlybackDiodeParallel(SchematicLayer.LSafety, 192.0d, 222.0d, stationY, 6.2d, true);
                    canvas.Text(SchematicLayer.LNote, 226.0d, stationY + 1.5d, 2.5d, name + " SAFETY CONTACTOR (/1.E2)");
                    canvas.Line(SchematicLayer.LPower24, 218.0d, stationY, 418.0d, stationY);
                    canvas.NodeDot(SchematicLayer.LPower24, 418.0d, stationY);
                    stations_1 = tail3;
                    tail3 = stations_1.TailOrNull;
                }
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 232.0d);
                canvas.Line(SchematicLayer.LPower24, 48.0d, 232.0d, 74.0d, 232.0d);
                // K2-a and K3-a are NO contacts in series (74 to 96, 112 to 134), so the 24V_MCR
                // terminal and off-page arrow get P24 only through both contacts.
                canvas.NoContact(SchematicLayer.LSafety, 74.0d, 232.0d, 22.0d);
                canvas.Text(SchematicLayer.LSafety, 70.0d, 232.0d + 5.2d, 2.5d, "K2-a (/1.D3)");
                canvas.Line(SchematicLayer.LSafety, 96.0d, 232.0d, 112.0d, 232.0d);
                canvas.NoContact(SchematicLayer.LSafety, 112.0d, 232.0d, 22.0d);
                canvas.Text(SchematicLayer.LSafety, 108.0d, 232.0d + 5.2d, 2.5d, "K3-a (/1.D3)");
                canvas.Line(SchematicLayer.LSafety, 134.0d, 232.0d, 152.0d, 232.0d);
                canvas.Circle(SchematicLayer.LTerminal, 154.0d, 232.0d, 2.0d);
                canvas.Text(SchematicLayer.LTerminal, 142.0d, 232.0d - 8.0d, 2.5d, "-X0:MCR");
                canvas.Line(SchematicLayer.LSafety, 156.0d, 232.0d, 170.0d, 232.0d);
                canvas.OffPageArrowRight(SchematicLayer.LSafety, 170.0d, 232.0d);
                string toDoText;
                // An F# None option is null at runtime, so this branch is the case with no DO
                // sheet tag and drops the bracketed cross-reference.
                if (firstDoSheetOpt == null)
                    toDoText = "24V_MCR -> DO SLOT SHEETS (SAFETY-INTERLOCKED +24VDC)";
                else
                {
                    string
                        tag = firstDoSheetOpt.Value;
                    toDoText = string.Format(InvariantCulture, "24V_MCR -> DO SLOT SHEETS [{0} /D2] (SAFETY-INTERLOCKED +24VDC)", tag);
                }
                canvas.Text(SchematicLayer.LSafety, 184.0d, 232.0d - 1.2d, 2.5d, fitMm(230.0d, 2.5d, toDoText));
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 198.0d);
                canvas.Line(SchematicLayer.LPower24, 48.0d, 198.0d, 74.0d, 198.0d);
                canvas.NoContact(SchematicLayer.LSafety, 74.0d, 198.0d, 28.0d);
                // The status rung leaves K1 23-24 on the sensor layer toward the PLC DI off-page
                // arrow; it gets no right-rail return.
                canvas.Text(SchematicLayer.LSafety, 72.0d, 198.0d + 5.5d, 2.5d, "K1 23-24 (STATUS)");
                canvas.Line(SchematicLayer.LSensor, 102.0d, 198.0d, 118.0d, 198.0d);
                canvas.OffPageArrowRight(SchematicLayer.LSensor, 118.0d, 198.0d);
                canvas.Text(SchematicLayer.LSensor, 132.0d, 198.0d - 1.2d, 2.5d, fitMm(280.0d, 2.5d, "SafeDemand STATUS -> PLC DI (ADDRESS: DECLARED IN MODEL ONLY, NOT SYNTHESIZED)"));
                canvas.NodeDot(SchematicLayer.LPower24, 48.0d, 166.0d);
                canvas.Line(SchematicLayer.LSafety, 48.0d, 166.0d, 74.0d, 166.0d);
                canvas.NoContact(SchematicLayer.LSafety, 74.0d, 166.0d, 28.0d);
                canvas.Text(SchematicLayer.LSafety, 72.0d, 166.0d + 5.5d, 2.5d, "K1 Y1 (FAULT)");
                canvas.Line(SchematicLayer.LSafety, 102.0d, 166.0d, 126.0d, 166.0d);
                // The lamp is centred at 131.5; the rung resumes at 136.7 (131.5 + 5.2) on the far
                // side and runs to N24.
                canvas.PilotLamp(SchematicLayer.LSafety, 131.5d, 166.0d, 5.2d);
                canvas.Text(SchematicLayer.LSafety, 126.0d, 166.0d + 6.8d, 2.5d, "HL1");
                canvas.Line(SchematicLayer.LPower24, 136.7d, 166.0d, 418.0d, 166.0d);
                canvas.NodeDot(SchematicLayer.LPower24, 418.0d, 166.0d);
                canvas.Text(SchematicLayer.LSafety, 145.0d, 166.0d + 1.8d, 2.5d, fitMm(268.0d, 2.5d, "DiscrepancyFault (CH1<>CH2 BEYOND DISCREPANCY TIME) -> FAULT LAMP"));
                // The footer notes are drawn top-down from y 133.5 in 8.5 steps, so three notes
                // land at 133.5, 125 and 116.5, all above the frame bottom at 108.
                var notes_1 = ListModule.OfArray(new[] { "SIL / PL: NOT_ASSESSED. Safety category and performance level are validated by the integrator (ISO 13849-1).", "Planning schematic bound to the model; component ratings marked ENG. SELECTION are selected during panel design.", "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - no physical output was written by this export." });
                {
                    int
                        linei = 0;
                    FSharpList<string>
                        tail4 = notes_1.TailOrNull;
                    while (tail4 != null)
                    {
                        string
                            text = notes_1.HeadOrDefault;
                        int
                            i = linei;
                        canvas.Text(SchematicLayer.LNote, 33.0d, 133.5d - i * 8.5d, 2.5d, fitMm(396.0d, 2.5d, text));
                        linei = linei + 1;
                        notes_1 = tail4;
                        tail4 = notes_1.TailOrNull;
                    }
                }
                // Panel 1C spans x 445 to 812 and y 336 to 554, with its title strip above 542.
                canvas.Rect(SchematicLayer.LFrame, 445.0d, 336.0d, 367.0d, 218.0d);
                canvas.Line(SchematicLayer.LFrame, 445.0d, 542.0d, 812.0d, 542.0d);
                canvas.Text(SchematicLayer.LTitle, 450.0d, 545.2d, 3.5d, fitMm(356.0d, 3.5d, "1C. 24VDC POWER BUDGET & HARDWARE SIZING (BOUND-CHANNEL COUPLED)"));
                // Sums the bound channels across DI, DO, AI and AO only to choose the wording of
                // the note below; the per-kind counts are computed again for the display line.
                int
                    boundTotal = boundCount(plan, "DI") + boundCount(plan, "DO") + boundCount(plan, "AI") + boundCount(plan, "AO");
                string
                    boundLine = string.Format(InvariantCulture, "BOUND CHANNELS: DI {0}  |  DO {1}  |  AI {2}  |  AO {3}   (SIZED MODULES: DI {4}, DO {5}, AI {6}, AO {7})",
                                              boundCount(plan, "DI"),
                                              boundCount(plan, "DO"),
                                              boundCount(plan, "AI"),
                                              boundCount(plan, "AO"),
                                              moduleCount(plan, "DI"),
                                              moduleCount(plan, "DO"),
                                              moduleCount(plan, "AI"),
                                              moduleCount(plan, "AO"));
                string
                    sparedNote;
                // With no bound channel the spare policy is left out and the note counts only
                // logical ports; otherwise it also shows the spare percentage.
                if (boundTotal == 0)
                    sparedNote = string.Format(InvariantCulture, "NO PHYSICAL I/O CHANNEL IS BOUND - LOGICAL PORTS: {0} (LOGICAL_UNBOUND, NOT PROCURED)", plan.Allocation.logicalUnboundRows.Length);
                else
                    sparedNote = string.Format(InvariantCulture, "LOGICAL PORTS WITHOUT HARDWARE: {0} (LOGICAL_UNBOUND, NOT PROCURED)  |  SPARE POLICY: {1}%", plan.Allocation.logicalUnboundRows.Length, FormatMm(plan.SparePercent));
                canvas.Text(SchematicLayer.LTitle, 450.0d, 533.0d, 2.5d, fitMm(356.0d, 2.5d, boundLine));
                canvas.Text(SchematicLayer.LNote, 450.0d, 524.0d, 2.5d, fitMm(356.0d, 2.5d, sparedNote));
                // The column widths add up to 150 + 34 + 48 + 44 + 80 = 356, the same width the
                // panel's text lines are fitted to.
                var header_1 = ListModule.OfArray(new[] { Tuple.Create("LOAD ITEM", 150.0d), Tuple.Create("QTY", 34.0d), Tuple.Create("mA/EA", 48.0d), Tuple.Create("FACTOR", 44.0d), Tuple.Create("TOTAL mA", 80.0d) });
                // Each PowerBudgetLine in budget.Lines becomes one string row through
                // IoBomWorkbookEmitter.PowerBudgetRow.Instance, in list order.
                FSharpList<FSharpList<string>>
                    rows = ListModule.Map<PowerBudgetLine, FSharpList<string>>(IoBomWorkbookEmitter.PowerBudgetRow.Instance, budget.Lines);
                int
                    rowCount = rows.Length;
                drawTableWithHeights(canvas, 450.0d, 518.0d, header_1, rows, 11.2d, 3.5d, 2.5d);
                // Puts the summary one 8.5 step below the table, counting 11.2 per row plus one
                // for the header: with 4 rows, 518 - 11.2 * 5 - 8.5 = 453.5, and the backplane
                // line goes 8.5 lower at 445.
                double
                    tableBottom = 518.0d - 11.2d * ((double)(rowCount + 1)) - 8.5d;
                canvas.Text(SchematicLayer.LTitle, 450.0d, tableBottom, 2.5d, fitMm(356.0d, 2.5d, string.Format(InvariantCulture, "TOTAL {0} mA  |  DESIGN (x{1}) {2} mA  |  RECOMMENDED SMPS: {3}", FormatMm(budget.TotalMa), FormatMm(budget.SafetyFactor), FormatMm(budget.DesignMa), budget.RecommendedSmps)));
                // BackplaneMa is printed without FormatMm, and the simultaneity factor uses
                // "0.##", so 0.8 prints as "0.8" and 1 prints as "1".
                canvas.Text(SchematicLayer.LNote, 450.0d, tableBottom - 8.5d, 2.5d, fitMm(356.0d, 2.5d, string.Format(InvariantCulture, "BACKPLANE (5V): {0} mA FROM RACK PSU  |  SENSOR {1} mA, COIL {2} mA, SIMULTANEITY {3} EDITABLE IN XLSX", budget.BackplaneMa, FormatMm(budget.SensorMaEach), FormatMm(budget.CoilMaEach), budget.SimultaneityFactor.ToString("0.##", InvariantCulture))));
                // Panel 1D spans x 445 to 812 and y 108 to 328. The vertical line at 682 splits it
                // into the sheet index on the left and the symbol legend on the right, each with
                // its own title.
                canvas.Rect(SchematicLayer.LFrame, 445.0d, 108.0d, 367.0d, 220.0d);
                canvas.Line(SchematicLayer.LFrame, 445.0d, 316.0d, 812.0d, 316.0d);
                canvas.Line(SchematicLayer.LFrame, 682.0d, 108.0d, 682.0d, 328.0d);
                canvas.Text(SchematicLayer.LTitle, 450.0d, 319.2d, 3.5d, fitMm(226.0d, 3.5d, string.Format(InvariantCulture, "1D. DRAWING SHEET INDEX ({0} SHEETS)", sheetDirectory.Length)));
                canvas.Text(SchematicLayer.LTitle, 686.0d, 319.2d, 3.5d, fitMm(122.0d, 3.5d, "IEC SYMBOL LEGEND"));
                // Up to 13 sheets are listed in full. Beyond that, the first 12 are listed and a
                // 13th row summarises the rest: with 20 sheets it reads "+8 IN SHEET_INDEX" (20 -
                // 13 + 1), so the table never has more than 13 body rows.
                var sheetRows = (sheetDirectory.Length <= 13) ? ListModule.Map<Tuple<string, string, string>, FSharpList<string>>(SheetIndexRowMapper.Instance, sheetDirectory) : Operators.op_Append<FSharpList<string>>(ListModule.Map<Tuple<string, string, string>, FSharpList<string>>(TripleToStringListB.Instance, ListModule.Take<Tuple<string, string, string>>(12, sheetDirectory)), FSharpList<FSharpList<string>>.Cons(FSharpList<string>.Cons(string.Format(InvariantCulture, "+{0} IN SHEET_INDEX", sheetDirectory.Length - 13 + 1), FSharpList<string>.Cons("INDEX", FSharpList<string>.Cons("SEE FULL SHEET_INDEX PAGE", FSharpList<string>.Empty))), FSharpList<FSharpList<string>>.Empty));
                var indexHeader_1 = ListModule.OfArray(new[] { Tuple.Create("DRAWING NO", 64.0d), Tuple.Create("KIND", 58.0d), Tuple.Create("SHEET DESCRIPTION", 105.0d) });
                // With 13 body rows plus the header at 13 mm each, the table drops from 311 to 311
                // - 14 * 13 = 129, above the frame bottom at 108.
                drawTableWithHeights(canvas, 450.0d, 311.0d, indexHeader_1, sheetRows, 13.0d, 3.5d, 2.5d);
                // Legend entries stack downward at x 688, with their labels 24 to the right at
                // 712; each symbol reuses the same Canvas call and layer as its counterpart
                // elsewhere on the sheet.
                canvas.NoContact(SchematicLayer.LSafety, 688.0d, 294.0d, 20.0d);
                canvas.Text(SchematicLayer.LNote, 688.0d + 24.0d, 292.8d, 2.5d, fitMm(96.0d, 2.5d, "NO MAKE CONTACT"));
                canvas.NcContact(SchematicLayer.LSafety, 688.0d, 266.0d, 20.0d);
                canvas.Text(SchematicLayer.LNote, 688.0d + 24.0d, 264.8d, 2.5d, fitMm(96.0d, 2.5d, "NC SAFETY CONTACT"));
                canvas.Rect(SchematicLayer.LActuator, 688.0d + 1.0d, 236.0d, 18.0d, 7.6d);
                canvas.FlybackDiodeParallel(SchematicLayer.LActuator, 688.0d - 1.0d, 688.0d + 21.0d, 239.8d, 5.5d, true);
                canvas.Text(SchematicLayer.LNote, 688.0d + 24.0d, 238.5d, 2.5d, fitMm(96.0d, 2.5d, "COIL + FLYBACK DIODE"));
                // The four lines form a diamond centred at (695, 208.5), with side points at 691
                // and 699 and top and bottom points at 211.5 and 205.5, inside the 20 by 9 sensor
                // box.
                canvas.Rect(SchematicLayer.LSensor, 688.0d, 204.0d, 20.0d, 9.0d);
                canvas.Line(SchematicLayer.LSensor, 688.0d + 3.0d, 204.0d + 9.0d / 2.0d, 688.0d + 7.0d, 211.5d);
                canvas.Line(SchematicLayer.LSensor, 688.0d + 7.0d, 211.5d, 688.0d + 11.0d, 204.0d + 9.0d / 2.0d);
                canvas.Line(SchematicLayer.LSensor, 688.0d + 11.0d, 204.0d + 9.0d / 2.0d, 688.0d + 7.0d, 205.5d);
                canvas.Line(SchematicLayer.LSensor, 688.0d + 7.0d, 205.5d, 688.0d + 3.0d, 204.0d + 9.0d / 2.0d);
                canvas.Text(SchematicLayer.LNote, 688.0d + 24.0d, 207.2d, 2.5d, fitMm(96.0d, 2.5d, "3-WIRE PROX SENSOR"));
                // Two parallel conductors at 180.5 and 176.5 with a dashed equipment-layer line
                // below them at 174 make up the shielded pair symbol.
                canvas.Line(SchematicLayer.LSensor, 688.0d, 180.5d, 688.0d + 20.0d, 180.5d);
                canvas.Line(SchematicLayer.LSensor, 688.0d, 176.5d, 688.0d + 20.0d, 176.5d);
                canvas.Dashed(SchematicLayer.LEquipment, 688.0d + 2.0d, 174.0d, 688.0d + 18.0d, 174.0d, 2.5d, 1.5d);
                canvas.Text(SchematicLayer.LNote, 688.0d + 24.0d, 177.2d, 2.5d, fitMm(96.0d, 2.5d, "SHIELDED PAIR + FG"));
                // Three lines draw a bracket open on the left, from x 692 to 700 and y 143 to 153;
                // the text marker to its right completes the pair-lock symbol.
                canvas.Line(SchematicLayer.LActuator, 688.0d + 4.0d, 153.0d, 688.0d + 12.0d, 153.0d);
                canvas.Line(SchematicLayer.LActuator, 688.0d + 12.0d, 153.0d, 688.0d + 12.0d, 143.0d);
                canvas.Line(SchematicLayer.LActuator, 688.0d + 4.0d, 143.0d, 688.0d + 12.0d, 143.0d);
                canvas.Text(SchematicLayer.LActuator, 688.0d + 14.0d, 146.8d, 2.5d, "<|>");
                canvas.Text(SchematicLayer.LNote, 688.0d + 26.0d, 146.8d, 2.5d, fitMm(94.0d, 2.5d, "2n/2n+1 PAIR LOCK"));
                canvas.Circle(SchematicLayer.LTerminal, 688.0d + 4.0d, 122.0d, 2.0d);
                canvas.OffPageArrowRight(SchematicLayer.LSafety, 688.0d + 9.0d, 122.0d);
                canvas.Text(SchematicLayer.LNote, 688.0d + 24.0d, 120.8d, 2.5d, fitMm(96.0d, 2.5d, "TB / SHEET X-REF"));
                // The sheet's result is the canvas contents converted to an F# list; nothing else
                // is returned.
                return ListModule.OfSeq<SchematicPrimitive>(canvas.items);
            }
        }
    }
}
