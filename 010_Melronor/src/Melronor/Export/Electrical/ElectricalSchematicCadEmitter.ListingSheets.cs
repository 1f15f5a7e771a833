/*
 * Builds the tabular listing sheets of an electrical schematic: a sheet index, rack pages, the I/O
 * module and rack hardware summary, unbound logical ports and address diagnostics. Each method
 * turns part of the ElectricalPlan into rows and splits them into fixed-size page chunks. It then
 * hands every chunk, with its page index, to a builder object that returns the primitives for one
 * sheet, so each result is a list of sheets and each sheet is a list of SchematicPrimitive. The
 * module summary also shares two mutable row queues with its page emitter, and anything left in
 * them is laid out on extra continuation sheets.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{

public static partial class ElectricalSchematicCadEmitter
{
    /// <summary>
    /// Rows are built from each directory entry and its index, with the builder also holding the
    /// whole directory, then grouped 28 per page.
    /// </summary>
    internal static FSharpList<FSharpList<SchematicPrimitive>> sheetIndexContinuationSheets(ElectricalPlan plan, FSharpList<Tuple<string, string, string>> sheetDirectory)
    {
        // The column widths add up to 760, the same width the summary titles below are fitted to.
        var columns = FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SHEET NO", 70.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("DRAWING NO", 130.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SECTION KIND", 130.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SHEET DESCRIPTION", 430.0), FSharpList<Tuple<string, double>>.Empty))));
        var rowsAll = ListModule.MapIndexed(new SheetDirectoryRowBuilder(sheetDirectory), sheetDirectory);
        // There is no empty-list guard here: an empty directory gives no chunks and so no index
        // continuation pages, whereas the listings below force one empty page.
        var chunks = ListModule.ChunkBySize(28, rowsAll);
        return ListModule.MapIndexed(new SheetIndexPageBuilder(plan, columns, rowsAll, chunks), chunks);
    }


    internal static FSharpList<FSharpList<SchematicPrimitive>> rackSheets(ElectricalPlan plan)
    {
        RackAllocation alloc = plan.Allocation;
        // The first infrastructure module matching the predicate, or None; it reaches the page
        // builder separately from the table rows.
        FSharpOption<InfrastructureModule> psu = ListModule.TryFind(InfrastructurePredicates.Instance, plan.Infrastructure);
        FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>> psuRows = ListModule.Map(new InfrastructureRowMapper(alloc), ListModule.Filter(InfrastructureSelector.Instance, plan.Infrastructure));
        FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>> cards = ListModule.Map(BoxTupleBuilder.Instance, alloc.moduleAllocationList);
        // Row order is fixed: the selected infrastructure rows come first, then one row per
        // allocated module card.
        FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>> moduleRows = Operators.op_Append(psuRows, cards);
        // TailOrNull is null only for an empty F# list, and then a single empty chunk is used so
        // one rack page is still drawn. Otherwise the rows go 48 per page, e.g. 100 rows give
        // chunks of 48, 48 and 4, so three pages.
        FSharpList<FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>> chunks = (moduleRows.TailOrNull == null) ? FSharpList<FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>>.Cons(FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>.Empty, FSharpList<FSharpList<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>>.Empty) : ListModule.ChunkBySize<Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>(48, moduleRows);
        FSharpOption<InfrastructureModule> network = ListModule.TryFind(NetModuleFilter.Instance, plan.Infrastructure);
        FSharpOption<InfrastructureModule> cpu = ListModule.TryFind(CpuModuleFilter.Instance, plan.Infrastructure);
        return ListModule.MapIndexed(new PageBuildState(plan, alloc, psu, moduleRows, chunks, network, cpu), chunks);
    }


    internal static FSharpList<FSharpList<SchematicPrimitive>> moduleSummarySheets(ElectricalPlan plan, FSharpMap<int, string> slotFirstSheetMap)
    {
        // Twelve module columns whose widths total 760.
        var moduleColumns = FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SLOT", 30.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("KIND", 30.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("DESIGNATION", 80.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("PART NUMBER", 122.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("MANUFACTURER", 100.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("USED / CH", 54.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SPARE", 38.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("TB", 32.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("5V mA", 42.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("24V mA", 46.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("BASIS", 90.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("WIRING SHEET", 96.0), FSharpList<Tuple<string, double>>.Empty))))))))))));
        // Eight pairing columns totalling 720, narrower than the other tables.
        var pairingColumns = FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("PAIR", 42.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("LEFT WORK", 140.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("RIGHT WORK", 140.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SLOT", 42.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("LEFT CH", 84.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("RIGHT CH", 84.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("TERMINAL PAIR", 118.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("STATUS", 70.0), FSharpList<Tuple<string, double>>.Empty))))))));
        var infraColumns = FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("DEVICE TAG", 110.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("ROLE", 64.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("PART NUMBER", 170.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("MANUFACTURER", 146.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("ORDER NUMBER", 150.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SELECTION BASIS", 120.0), FSharpList<Tuple<string, double>>.Empty))))));
        var moduleRows = ListModule.Map(new ModuleSlotRowMapper(slotFirstSheetMap), plan.Allocation.moduleAllocationList);
        // Channel pairs are listed first, followed by the unpaired mutex entries.
        var pairingRows = Operators.op_Append(ListModule.Map(DoChannelPairRowMapper.Instance, plan.Allocation.doChannelPairList), ListModule.Map(SheetEntryRowMapper.Instance, plan.Allocation.unpairedMutexList));
        var hardwareRows = ListModule.Map(new InfraRowBuilder(plan), plan.Infrastructure);
        // Modules go 28 per page, and an empty module list still yields one empty chunk so one
        // summary page is drawn.
        FSharpList<FSharpList<FSharpList<string>>> modChunks = (moduleRows.TailOrNull == null) ? FSharpList<FSharpList<FSharpList<string>>>.Cons(FSharpList<FSharpList<string>>.Empty, FSharpList<FSharpList<FSharpList<string>>>.Empty) : ListModule.ChunkBySize<FSharpList<string>>(28, moduleRows);
        // With no modules, both the pairing and hardware queues start empty, so no continuation
        // sheets are produced.
        FSharpList<FSharpList<string>> pairingRemain = (moduleRows.TailOrNull == null) ? FSharpList<FSharpList<string>>.Empty : pairingRows;
        // The queues are wrapped in refs because the page emitter receives them; whatever rows
        // they still hold after the module pages are built are drawn by the loop below.
        var pairingRemainRef = new FSharpRef<FSharpList<FSharpList<string>>>(pairingRemain);
        FSharpList<FSharpList<string>> hardwareRemain = (moduleRows.TailOrNull == null) ? FSharpList<FSharpList<string>>.Empty : hardwareRows;
        var hardwareRemainRef = new FSharpRef<FSharpList<FSharpList<string>>>(hardwareRemain);
        // F# lists are eager, so MapIndexed runs every page builder here before the loop reads the
        // refs; the loop has to stay after this call.
        var pages = ListModule.MapIndexed(new IoSummaryPageEmitter(plan, moduleColumns, pairingColumns, infraColumns, moduleRows, modChunks, pairingRemainRef, hardwareRemainRef), modChunks);
        var continuationSheets = new List<FSharpList<SchematicPrimitive>>();
        // Each pass makes progress: a non-empty pairing queue loses at least one row, and once it
        // is empty the hardware limit at the starting height is 32, so the loop always ends.
        while (pairingRemainRef.contents.TailOrNull != null || hardwareRemainRef.contents.TailOrNull != null)
        {
            var c = new Canvas();
            sheetHeader(c, plan, "3. I/O MODULE & RACK HARDWARE SUMMARY (3B PAIRING & 3C INFRASTRUCTURE CONTINUATION)");
            // The top of the first table on a continuation sheet; y moves down the page as tables
            // are placed.
            var y = 544.0;
            if (pairingRemainRef.contents.TailOrNull != null)
            {
                // Rows that fit above a floor of 126 at 12.5 per row, minus two: (544 - 126) /
                // 12.5 = 33.44, truncated to 33, minus 2 gives 31.
                int pairingRowsPerSheet = (int)((y - 126.0) / 12.5) - 2;
                // Clamped so that at least one pairing row is taken per sheet.
                int pairingLimit = (1 < pairingRowsPerSheet) ? pairingRowsPerSheet : 1;
                FSharpList<FSharpList<string>> pairingRowsChunk = ListModule.Truncate(pairingLimit, pairingRemainRef.contents);
                // Skips by the real chunk length, which is smaller than the limit on the last
                // pairing sheet.
                pairingRemainRef.contents = ListModule.Skip(pairingRowsChunk.Length, pairingRemainRef.contents);
                c.Text(SchematicLayer.LTitle, 36.0, y + 4.0, 3.5, fitMm(760.0, 3.5, "3B. DOUBLE-ACTING SOLENOID PAIRING SCHEDULE (2n / 2n+1 MUTEX RULE)"));
                drawTableWithHeights(c, 36.0, y, pairingColumns, pairingRowsChunk, 12.5, 3.5, 2.5);
                // Moves below the table plus its header row and an 18 gap: after 31 rows, 544 -
                // 12.5 * 32 - 18 = 126.
                y = y - 12.5 * (pairingRowsChunk.Length + 1) - 18.0;
            }
            // Hardware rows start only once all pairing rows are placed, so the 3C table never
            // appears before the 3B table is finished.
            if (pairingRemainRef.contents.TailOrNull == null && hardwareRemainRef.contents.TailOrNull != null)
            {
                // Same row fit against a floor of 114: with y = 126 after a full pairing sheet it
                // gives 0 - 2 = -2, so nothing is drawn; after 10 pairing rows (y = 388.5) it
                // gives 21 - 2 = 19, and with no pairing rows it gives 34 - 2 = 32.
                int hardwareLimit = (int)((y - 114.0) / 12.5) - 2;
                if (hardwareLimit >= 1)
                {
                    FSharpList<FSharpList<string>> hardwareChunk = ListModule.Truncate(hardwareLimit, hardwareRemainRef.contents);
                    hardwareRemainRef.contents = ListModule.Skip(hardwareChunk.Length, hardwareRemainRef.contents);
                    c.Text(SchematicLayer.LTitle, 36.0, y + 4.0, 3.5, fitMm(760.0, 3.5, "3C. RACK INFRASTRUCTURE PRESETS (PSU / CPU / BASE / NET)"));
                    drawTableWithHeights(c, 36.0, y, infraColumns, hardwareChunk, 12.5, 3.5, 2.5);
                }
            }
            // Every pass adds exactly one sheet, even when that pass only fills the pairing table.
            continuationSheets.Add(SeqModule.ToList(c.items));
        }
        // The module pages come first, followed by the continuation sheets in the order they were
        // drawn.
        return Operators.op_Append(pages, SeqModule.ToList(continuationSheets));
    }


    internal static FSharpList<FSharpList<SchematicPrimitive>> logicalPortSheets(ElectricalPlan plan)
    {
        var columns = FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("CHANNEL ID", 148.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("KIND", 58.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("DIRECTION", 52.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("DATA TYPE", 56.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("LOGICAL PATH", 236.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("OWNER WORKS", 126.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("STATUS", 84.0), FSharpList<Tuple<string, double>>.Empty)))))));
        // Logical unbound rows come first, then the unsupported text rows, and both pass through
        // the same formatter.
        var rows = ListModule.Map(ChannelRowFormatter.Instance, Operators.op_Append(plan.Allocation.logicalUnboundRows, plan.Allocation.unsupportedTextRows));
        // Rows go 28 per page, and with no rows one empty page is still produced.
        FSharpList<FSharpList<FSharpList<string>>> chunks = (rows.TailOrNull == null) ? FSharpList<FSharpList<FSharpList<string>>>.Cons(FSharpList<FSharpList<string>>.Empty, FSharpList<FSharpList<FSharpList<string>>>.Empty) : ListModule.ChunkBySize<FSharpList<string>>(28, rows);
        return ListModule.MapIndexed(new LogicalPortPageBuilder(plan, columns, rows, chunks), chunks);
    }


    internal static FSharpList<FSharpList<SchematicPrimitive>> addressConflictSheets(ElectricalPlan plan)
    {
        var columns = FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SUBCODE", 132.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("SEVERITY", 56.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("KIND", 36.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("ADDRESS", 96.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("LOGICAL PATH", 200.0), FSharpList<Tuple<string, double>>.Cons(new Tuple<string, double>("MESSAGE", 240.0), FSharpList<Tuple<string, double>>.Empty))))));
        var rows = ListModule.Map(AddressDiagnosticRowMapper.Instance, plan.Allocation.diagnosticList);
        // Diagnostics go 28 per page, and an empty diagnostic list still yields a single empty
        // page.
        FSharpList<FSharpList<FSharpList<string>>> chunks = (rows.TailOrNull == null) ? FSharpList<FSharpList<FSharpList<string>>>.Cons(FSharpList<FSharpList<string>>.Empty, FSharpList<FSharpList<FSharpList<string>>>.Empty) : ListModule.ChunkBySize<FSharpList<string>>(28, rows);
        return ListModule.MapIndexed(new AddressConflictPageBuilder(plan, columns, rows, chunks), chunks);
    }
}
}
