using System;
using System.Globalization;
using System.Linq;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        /// <summary>
        /// Channel numbers of the first and last position of a wiring page; (0, 0) for an empty page.
        /// </summary>
        internal static Tuple<int, int> firstAndLastChannel(FSharpList<ChannelPosition> page) =>
            page.IsEmpty ? Tuple.Create(0, 0) : Tuple.Create(page.Head.channelValue, ListModule.Last(page).channelValue);

        /// <summary>
        /// The DXF frame and title block of one sheet: the A1 sheet the drawing is laid out on, the
        /// sheet's own title and drawing number, and the model's revision and sign-off fields.
        /// </summary>
        internal static DxfSheetSpec sheetSpec(SchematicModel model, SchematicSheet s) =>
            new DxfSheetSpec(841.0, 594.0, s.title, s.drawingNo, model.revision, "NTS", model.project, model.owner,
                model.drawnBy, model.checkedBy, model.approvedBy, model.issueDate,
                Melronor.Export.PlcOpen.GrafcetExportProvider.shortHash12(model.sourceHash),
                Melronor.Export.PlcOpen.GrafcetExportProvider.shortHash12(model.sealDigest));

        /// <summary>
        /// Lays the plan out as numbered sheets: the power and safety master sheet, the complete
        /// sheet directory, the rack pages, the module summary, one or more wiring pages per slot,
        /// the logical ports and the address conflicts. The directory lists every sheet, itself
        /// included, so its page count is settled before the drawing numbers are handed out.
        /// </summary>
        internal static SchematicModel buildModelFromPlan(ElectricalPlan plan, string sourceHash, string sealDigest)
        {
            string lang = normalizeLang(ReportHelpers.getText(plan.Options, "language", "ko"));
            string drawingBase = ReadPlanTextOrFallback(plan, "drawing_no", "MELRONOR-EL-002");
            string titlePrefix = ReadPlanTextOrFallback(plan, "title", "");
            var emptyPage = FSharpList<SchematicPrimitive>.Empty;
            var rackPages = rackSheets(plan);
            var racks = ListModule.MapIndexed(new RackNetworkMapper(lang, rackPages), rackPages);
            var slotEntries = slotSheetEntries(lang, plan);
            var slots = ListModule.Map(SlotWiringMapper.Instance, slotEntries);
            var logicalPages = logicalPortSheets(plan);
            var conflictPages = addressConflictSheets(plan);
            var logical = ListModule.MapIndexed(new LogicalPortsMapper(lang, logicalPages), logicalPages);
            var conflicts = ListModule.MapIndexed(new AddressConflictsMapper(lang, conflictPages), conflictPages);
            int summaryCount = moduleSummarySheets(plan, MapModule.Empty<int, string>()).Length;
            // The directory holds 28 rows a page and lists its own pages too.
            int others = 1 + racks.Length + summaryCount + slots.Length + logical.Length + conflicts.Length;
            int indexCount = 1;
            while ((others + indexCount + 27) / 28 != indexCount)
                indexCount = (others + indexCount + 27) / 28;
            FSharpFunc<string, FSharpFunc<int, string>> numberFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s-%02d"));
            int firstSlotSheet = 1 + indexCount + racks.Length + summaryCount;
            var slotFirstSheet = MapModule.Empty<int, string>();
            int position = firstSlotSheet;
            foreach (var entry in slotEntries)
            {
                if (!slotFirstSheet.ContainsKey(entry.Item1))
                    slotFirstSheet = slotFirstSheet.Add(entry.Item1, FSharpFunc<string, int>.InvokeFast(new StringIntCurry(numberFormat), drawingBase, position + 1));
                position++;
            }
            FSharpOption<ModuleAllocation> firstDo = ListModule.TryFind(FuncConvert.FromFunc<ModuleAllocation, bool>(m => string.Equals(m.kindValue, "DO")), plan.Allocation.moduleAllocationList);
            FSharpOption<string> firstDoSheetOpt = firstDo == null ? null : MapModule.TryFind(firstDo.Value.slotValue, slotFirstSheet);
            var summaryPages = moduleSummarySheets(plan, slotFirstSheet);
            var summaries = ListModule.MapIndexed(new ModuleSummaryMapper(lang, summaryPages), summaryPages);
            string powerTitle = localizePrimitiveText(lang, "1. POWER DISTRIBUTION & SAFETY INTERLOCK MASTER CIRCUIT (AC INCOMING, 24VDC SMPS, DUAL-CHANNEL E-STOP)");
            if (titlePrefix != "")
                powerTitle = titlePrefix + " - " + powerTitle;
            var placeholders = ListModule.Replicate(indexCount, emptyPage);
            var indexLabels = ListModule.MapIndexed(new SheetIndexMapper(lang, placeholders), placeholders);
            var rest = ListModule.Concat(new[] { racks, summaries, slots, logical, conflicts });
            var labels = ListModule.Map(FuncConvert.FromFunc<Tuple<string, string, FSharpList<SchematicPrimitive>>, Tuple<string, string>>(t => Tuple.Create(t.Item1, t.Item2)),
                FSharpList<Tuple<string, string, FSharpList<SchematicPrimitive>>>.Cons(Tuple.Create("POWER_SAFETY", powerTitle, emptyPage), ListModule.Append(indexLabels, rest)));
            var sheetDirectory = ListModule.MapIndexed(new DrawingLabelFormatter(drawingBase), labels);
            var contPages = sheetIndexContinuationSheets(plan, sheetDirectory);
            var index = ListModule.MapIndexed(new SheetIndexMapper(lang, contPages), contPages);
            var power = Tuple.Create("POWER_SAFETY", powerTitle, powerSheet(plan, sheetDirectory, firstDoSheetOpt));
            var pages = FSharpList<Tuple<string, string, FSharpList<SchematicPrimitive>>>.Cons(power, ListModule.Append(index, rest));
            var sheets = ListModule.MapIndexed(new SheetBuilder(drawingBase), pages);
            return new SchematicModel(plan.Ir.ProjectName, plan.Vendor, sourceHash, sealDigest, sheets, lang,
                ReadPlanTextOrFallback(plan, "revision", "-"), ReadPlanTextOrFallback(plan, "owner", "MELRONOR"),
                ReadPlanTextOrFallback(plan, "drawn_by", "MELRONOR"), ReadPlanTextOrFallback(plan, "checked_by", "-"),
                ReadPlanTextOrFallback(plan, "approved_by", "-"), ReadPlanTextOrFallback(plan, "issue_date", "DETERMINISTIC"));
        }

        /// <summary>
        /// Wiring pages of one module: 16 channels a page for DI/DO, 8 for the shielded analog
        /// pairs. Each entry carries the slot, the sheet title and the page primitives.
        /// </summary>
        [Serializable]
        internal sealed class ModuleSchematicMapper : FSharpFunc<ModuleAllocation, FSharpList<Tuple<int, string, FSharpList<SchematicPrimitive>>>>
        {
            public string lang;
            public ElectricalPlan plan;

            internal ModuleSchematicMapper(string lang, ElectricalPlan plan)
            {
                this.lang = lang;
                this.plan = plan;
            }

            public override FSharpList<Tuple<int, string, FSharpList<SchematicPrimitive>>> Invoke(ModuleAllocation m)
            {
                bool analog = string.Equals(m.kindValue, "AI") || string.Equals(m.kindValue, "AO");
                var pages = ListModule.ChunkBySize(analog ? 8 : 16, m.channelsValue);
                int n = pages.Length;
                return ListModule.MapIndexed(FuncConvert.FromFunc<int, FSharpList<ChannelPosition>, Tuple<int, string, FSharpList<SchematicPrimitive>>>((i, page) =>
                {
                    Tuple<int, int> range = firstAndLastChannel(page);
                    FSharpList<SchematicPrimitive> primitives =
                        string.Equals(m.kindValue, "DI") ? diPage(plan, m, page, i, n)
                        : string.Equals(m.kindValue, "DO") ? doPage(plan, m, page, i, n)
                        : analogPage(plan, m, page, i, n);
                    string wiring = analog ? " WIRING (SHIELDED PAIRS): " : " WIRING: ";
                    string title = string.Format(InvariantCulture, "SLOT {0:D2} {1}{2}{3} - CHANNELS {4}..{5} - PAGE {6}/{7}",
                        m.slotValue, m.kindValue, wiring, m.moduleValue.partNumberValue, range.Item1, range.Item2, i + 1, n);
                    return Tuple.Create(m.slotValue, localizePrimitiveText(lang, title), primitives);
                }), pages);
            }
        }

        /// <summary>DI page table row: channel, address, terminal, wire number and function.</summary>
        [Serializable]
        internal sealed class ChannelRowBuilder : FSharpFunc<ChannelPosition, FSharpList<string>>
        {
            public override FSharpList<string> Invoke(ChannelPosition ch)
            {
                FSharpOption<IoChannelPlan.IoChannelRow> row = ch.rowValue;
                return ListModule.OfArray(new[]
                {
                    "CH" + ch.channelValue.ToString("00", CultureInfo.InvariantCulture),
                    row != null ? row.Value.Address : "SPARE",
                    ch.terminalValue,
                    ch.wireNumberValue,
                    row != null ? row.Value.Logical : "SPARE"
                });
            }

            internal static readonly ChannelRowBuilder Instance = new ChannelRowBuilder();
        }

        /// <summary>Analog page table row: as the DI row, with the data type before the function.</summary>
        [Serializable]
        internal sealed class ChannelRowBuilder2 : FSharpFunc<ChannelPosition, FSharpList<string>>
        {
            public override FSharpList<string> Invoke(ChannelPosition ch)
            {
                FSharpOption<IoChannelPlan.IoChannelRow> row = ch.rowValue;
                return ListModule.OfArray(new[]
                {
                    "CH" + ch.channelValue.ToString("00", CultureInfo.InvariantCulture),
                    row != null ? row.Value.Address : "SPARE",
                    ch.terminalValue,
                    ch.wireNumberValue,
                    row != null ? row.Value.DataType : "-",
                    row != null ? row.Value.Logical : "SPARE"
                });
            }

            internal static readonly ChannelRowBuilder2 Instance = new ChannelRowBuilder2();
        }

        /// <summary>
        /// Rack card of one I/O module, in the shape of the infrastructure rows: label, reference,
        /// part number, maker, bay, connection, the bound flag of every channel and the layer.
        /// </summary>
        [Serializable]
        internal sealed class BoxTupleBuilder : FSharpFunc<ModuleAllocation, Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>
        {
            public override Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>> Invoke(ModuleAllocation m)
            {
                bool input = string.Equals(m.kindValue, "DI") || string.Equals(m.kindValue, "AI");
                bool[] flags = m.channelsValue.Select(c => string.Equals(c.statusValue, "BOUND")).ToArray();
                return new Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>(
                    string.Format(InvariantCulture, "S{0:00} {1}", m.slotValue, m.kindValue), m.designationValue,
                    m.moduleValue.partNumberValue, m.moduleValue.manufacturerValue,
                    string.Format(InvariantCulture, "SLOT {0:00}", m.slotValue), RackSlotChannelAllocator.terminalStrip(m.kindValue),
                    flags, new Tuple<SchematicLayer>(input ? SchematicLayer.LSensor : SchematicLayer.LActuator));
            }

            internal static readonly BoxTupleBuilder Instance = new BoxTupleBuilder();
        }

        [Serializable]
        internal sealed class NetModuleFilter : FSharpFunc<InfrastructureModule, bool>
        {
            public override bool Invoke(InfrastructureModule i) => string.Equals(i.roleValue, "NET");

            internal static readonly NetModuleFilter Instance = new NetModuleFilter();
        }

        [Serializable]
        internal sealed class CpuModuleFilter : FSharpFunc<InfrastructureModule, bool>
        {
            public override bool Invoke(InfrastructureModule i) => string.Equals(i.roleValue, "CPU");

            internal static readonly CpuModuleFilter Instance = new CpuModuleFilter();
        }

        [Serializable]
        internal sealed class BoundSizingPredicate : FSharpFunc<KindSizing, bool>
        {
            public string kind;

            internal BoundSizingPredicate(string kind)
            {
                this.kind = kind;
            }

            public override bool Invoke(KindSizing s) => string.Equals(s.kindText, kind);
        }

        /// <summary>
        /// Draws one rack page: up to 48 cards in two rows of 24 (system bay first, then the I/O
        /// slots), each with its channel dots filled when bound; the first page also carries the
        /// control network below the rack.
        /// </summary>
        [Serializable]
        internal sealed class PageBuildState : OptimizedClosures.FSharpFunc<int, FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>, FSharpList<SchematicPrimitive>>
        {
            public ElectricalPlan plan;
            public RackAllocation alloc;
            public FSharpOption<InfrastructureModule> psu;
            public FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>> moduleRows;
            public FSharpList<FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>> chunks;
            public FSharpOption<InfrastructureModule> network;
            public FSharpOption<InfrastructureModule> cpu;

            internal PageBuildState(ElectricalPlan plan, RackAllocation alloc, FSharpOption<InfrastructureModule> psu,
                FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>> moduleRows,
                FSharpList<FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>> chunks,
                FSharpOption<InfrastructureModule> network, FSharpOption<InfrastructureModule> cpu)
            {
                this.plan = plan;
                this.alloc = alloc;
                this.psu = psu;
                this.moduleRows = moduleRows;
                this.chunks = chunks;
                this.network = network;
                this.cpu = cpu;
            }

            public override FSharpList<SchematicPrimitive> Invoke(int pageIndex, FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>> page)
            {
                var c = new Canvas();
                sheetHeader(c, plan, string.Format(InvariantCulture, "2. PLC RACK ELEVATION & NETWORK TOPOLOGY (RACK {0}, {1} CARDS - PAGE {2}/{3})", alloc.rackNumber, moduleRows.Length, pageIndex + 1, chunks.Length));
                string baseText = psu == null ? "BASE: NONE (NO MODULE SIZED)" : string.Format(InvariantCulture, "BASE: {0} {1}", psu.Value.manufacturerValue, psu.Value.partNumberValue);
                c.Text(SchematicLayer.LTitle, 36.0, 544.0, 3.5, fitMm(760.0, 3.5, string.Format(InvariantCulture, "2A. RACK {0} ELEVATION  |  {1}", alloc.rackNumber, baseText)));
                if (page.IsEmpty)
                {
                    c.Rect(SchematicLayer.LPreview, 36.0, 460.0, 760.0, 72.0);
                    c.Text(SchematicLayer.LTitle, 46.0, 506.0, 3.5, "NO MODULE IS SIZED (NO BOUND PHYSICAL CHANNEL).");
                }
                int k = 0;
                foreach (var card in page)
                {
                    double x = 36.0 + (k % 24) * 31.5;
                    double y = k < 24 ? 432.0 : 322.0;
                    SchematicLayer layer = card.Rest.Item1;
                    c.Rect(SchematicLayer.LEquipment, x, y, 30.0, 96.0);
                    c.Text(SchematicLayer.LTitle, x + 1.5, y + 90.0, 2.5, fitMm(27.0, 2.5, card.Item1));
                    c.Text(layer, x + 1.5, y + 84.0, 2.0, fitMm(27.0, 2.0, card.Item2));
                    c.Text(SchematicLayer.LNote, x + 1.5, y + 79.0, 2.0, fitMm(27.0, 2.0, card.Item3));
                    c.Text(SchematicLayer.LNote, x + 1.5, y + 74.0, 2.0, fitMm(27.0, 2.0, card.Item4));
                    c.Text(SchematicLayer.LNote, x + 1.5, y + 69.0, 2.0, fitMm(27.0, 2.0, card.Item5));
                    c.Text(SchematicLayer.LNote, x + 1.5, y + 4.0, 2.0, fitMm(27.0, 2.0, card.Item6));
                    bool[] flags = card.Item7;
                    for (int f = 0; f < flags.Length && f < 32; f++)
                    {
                        double dx = x + 5.0 + (f % 4) * 6.5;
                        double dy = y + 62.0 - (f / 4) * 6.5;
                        c.Circle(layer, dx, dy, 1.6);
                        if (flags[f])
                            c.NodeDot(layer, dx, dy);
                    }
                    k++;
                }
                if (pageIndex == 0)
                {
                    c.Text(SchematicLayer.LTitle, 36.0, 292.0, 3.5, fitMm(760.0, 3.5, "2B. CONTROL NETWORK TOPOLOGY (ETHERNET) - IP ADDRESSES: NOT_ASSIGNED (ENGINEERING SELECTION)"));
                    string cpuText = cpu == null ? "CPU: NOT SIZED" : string.Format(InvariantCulture, "CPU: {0} {1}", cpu.Value.manufacturerValue, cpu.Value.partNumberValue);
                    c.Rect(SchematicLayer.LEquipment, 36.0, 240.0, 120.0, 36.0);
                    c.Text(SchematicLayer.LEquipment, 40.0, 262.0, 2.5, fitMm(112.0, 2.5, cpuText));
                    c.Text(SchematicLayer.LNote, 40.0, 250.0, 2.5, "IP: NOT_ASSIGNED");
                    if (network != null)
                    {
                        c.Line(SchematicLayer.LEquipment, 156.0, 258.0, 216.0, 258.0);
                        c.Rect(SchematicLayer.LEquipment, 216.0, 240.0, 120.0, 36.0);
                        c.Text(SchematicLayer.LEquipment, 220.0, 262.0, 2.5, fitMm(112.0, 2.5, string.Format(InvariantCulture, "NET: {0} {1}", network.Value.manufacturerValue, network.Value.partNumberValue)));
                        c.Text(SchematicLayer.LNote, 220.0, 250.0, 2.5, "PORT: ETHERNET/BUS");
                    }
                    c.Text(SchematicLayer.LNote, 36.0, 226.0, 2.5, fitMm(760.0, 2.5, "Fieldbus/remote I/O couplers are drawn only when the catalog lists a NET preset for the vendor."));
                }
                return SeqModule.ToList(c.items);
            }
        }

        /// <summary>
        /// Draws one page of the address layout diagnostics, 28 rows per page, numbered like the
        /// logical-port pages; a page without diagnostics states that none were found.
        /// </summary>
        [Serializable]
        internal sealed class AddressConflictPageBuilder : OptimizedClosures.FSharpFunc<int, FSharpList<FSharpList<string>>, FSharpList<SchematicPrimitive>>
        {
            public ElectricalPlan plan;
            public FSharpList<Tuple<string, double>> columns;
            public FSharpList<FSharpList<string>> rows;
            public FSharpList<FSharpList<FSharpList<string>>> pages;

            internal AddressConflictPageBuilder(ElectricalPlan plan, FSharpList<Tuple<string, double>> columns, FSharpList<FSharpList<string>> rows, FSharpList<FSharpList<FSharpList<string>>> pages)
            {
                this.plan = plan;
                this.columns = columns;
                this.rows = rows;
                this.pages = pages;
            }

            public override FSharpList<SchematicPrimitive> Invoke(int pageIndex, FSharpList<FSharpList<string>> page)
            {
                var canvas = new Canvas();
                sheetHeader(canvas, plan, string.Format(InvariantCulture, "ADDRESS LAYOUT DIAGNOSTICS ({0}) - PAGE {1}/{2} (ROWS {3}..{4} OF {5})",
                    plan.Allocation.layoutStatusText, pageIndex + 1, pages.Length, pageIndex * 28 + 1, pageIndex * 28 + page.Length, rows.Length));
                if (page.IsEmpty)
                    canvas.Text(SchematicLayer.LNote, 36.0, 530.0, 2.5, "No address layout diagnostic: every declared address fits its slot and channel.");
                else
                    drawTableWithHeights(canvas, 36.0, 548.0, columns, page, 13.5, 3.5, 2.5);
                return SeqModule.ToList<SchematicPrimitive>(canvas.items);
            }
        }
    }
}
