using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.Electrical;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests;

/// <summary>
/// Part 010 (Melronor.Export.Electrical): the electrical plan (rack/slot/channel allocation,
/// power budget), the IO BOM workbook and the schematic drawing, on a small DS2 source whose
/// controller drives a double-acting cylinder: two outputs (advance/return coils) and two inputs
/// (end-position sensors), all with declared LS-style addresses %QX0.s.p / %IX0.s.p.
/// </summary>
public class ElectricalTests
{
    private const string Source = @"ds2 v2;
project Cell {
  active Main;
  system Cyl {
    flow Flow {
      work Adv;
      work Ret finished;
      Adv <|> Ret;
    }
    api Adv = Flow.Adv;
    api Ret = Flow.Ret;
  }
  system Main {
    flow Main {
      work Push { Cyl.Adv { output bool at ""%QX0.2.0"" = true; input bool at ""%IX0.1.0"" == true; contact no; sensing normal; } }
      work Back { Cyl.Ret { output bool at ""%QX0.2.1"" = true; input bool at ""%IX0.1.1"" == true; contact no; sensing normal; } }
      Push => Back;
    }
  }
}
";

    private static ControlProjectIr Ir() => IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(Source), 10);

    private static ElectricalPlan Plan(JsonObject options = null) => ElectricalPlanner.build(Ir(), options ?? new JsonObject());

    private static ChannelPosition[] Bound(ElectricalPlan plan) =>
        plan.Allocation.Modules.SelectMany(m => m.Channels).Where(c => c.Status == "BOUND").ToArray();

    [Fact]
    public void Io_bom_workbook_lists_a_channel_per_signal_and_the_rack_gives_each_a_slot_and_channel()
    {
        var plan = Plan();
        var signals = plan.Allocation.Channels.Where(r => r.Bound).ToArray();
        Assert.Equal(2, signals.Count(r => r.Kind == "DI"));
        Assert.Equal(2, signals.Count(r => r.Kind == "DO"));

        // Every bound signal sits on exactly one channel of an I/O slot (slot 0 is the CPU).
        var bound = Bound(plan);
        Assert.Equal(signals.Select(r => r.Id).OrderBy(x => x), bound.Select(c => c.Row.Value.Id).OrderBy(x => x));
        Assert.All(bound, c => Assert.True(c.Slot >= 1 && c.Channel >= 1));
        Assert.Equal(bound.Length, bound.Select(c => (c.Slot, c.Channel)).Distinct().Count());

        // The workbook is an OOXML package whose sheets name every channel id.
        var bytes = IoBomWorkbookEmitter.buildWorkbook(plan);
        using var zip = new ZipArchive(new MemoryStream(bytes));
        var text = string.Concat(zip.Entries.Where(e => e.FullName.StartsWith("xl/", StringComparison.Ordinal))
            .Select(e => new StreamReader(e.Open(), Encoding.UTF8).ReadToEnd()));
        Assert.All(signals, r => Assert.Contains(r.Id, text));
    }

    [Fact]
    public void Schematic_comes_out_as_a_drawing_file()
    {
        var ir = Ir();

        var pdf = ElectricalSchematicCadEmitter.generateCadPlcElectricalPdf(ir);
        var dxf = Encoding.ASCII.GetString(ElectricalSchematicCadEmitter.generateCadPlcElectricalDxf(ir));

        Assert.Equal("%PDF-", Encoding.ASCII.GetString(pdf, 0, 5));
        Assert.Contains("SECTION", dxf);
        Assert.Contains("ENTITIES", dxf);
        Assert.Contains("EOF", dxf);
    }

    [Fact]
    public void Declared_base_slot_address_keeps_its_slot_and_pin()
    {
        var plan = Plan();

        // Generic profile: %IX0.1.0 is base 0, declared slot 1 (plan slot 2, the CPU sits in
        // slot 1), pin 0; %QX0.2.1 -> plan slot 3, pin 1.
        var bound = Bound(plan);
        var byAddress = bound.ToDictionary(c => c.Row.Value.Address, c => (c.Slot, c.Pin));
        Assert.Equal((2, 0), byAddress["%IX0.1.0"]);
        Assert.Equal((3, 1), byAddress["%QX0.2.1"]);
        Assert.All(bound, c => Assert.True(c.LayoutConfirmed));
    }

    [Fact]
    public void A_vendor_whose_catalog_lists_no_module_is_refused()
    {
        // The embedded catalog ships modules for the generic vendor only.
        var ex = Assert.Throws<InvalidOperationException>(() => Plan(new JsonObject { ["vendor"] = "siemens" }));
        Assert.Contains("EXPORT-E500_CATALOG_INVALID", ex.Message);
        Assert.Throws<ArgumentException>(() => Plan(new JsonObject { ["vendor"] = "acme" }));
    }

    [Fact]
    public void Electrical_provider_gives_the_requested_drawing_and_refuses_unknown_targets()
    {
        var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(Source, FSharpOption<string>.Some("electrical"), 10, "", "", FSharpOption<JsonObject>.None));
        Assert.True(built.IsOk);
        var options = ElectricalExportProvider.validateOptions(new JsonObject { ["language"] = "en" });
        Assert.True(options.IsOk);

        var pdf = ElectricalExportProvider.generate(built.ResultValue, SetModule.Singleton("cad-plc-pdf"), options.ResultValue);
        Assert.True(pdf.IsOk, pdf.IsError ? string.Join(" | ", pdf.ErrorValue.Select(d => d.Message)) : "");
        var file = Assert.Single(pdf.ResultValue.Files);
        Assert.EndsWith(".pdf", file.FileName);
        Assert.Equal("%PDF-", Encoding.ASCII.GetString(file.Bytes, 0, 5));

        var bad = ElectricalExportProvider.generate(built.ResultValue, SetModule.Singleton("cad-plc-svg"), options.ResultValue);
        Assert.True(bad.IsError);
    }

    [Fact]
    public void Schematic_sheets_are_numbered_in_order_and_the_directory_lists_every_sheet()
    {
        var model = ElectricalSchematicCadEmitter.buildModelFromPlan(Plan(new JsonObject { ["drawing_no"] = "EL" }), "", "");

        var sheets = model.Sheets.ToArray();
        Assert.Equal(Enumerable.Range(1, sheets.Length).Select(i => $"EL-{i:00}"), sheets.Select(s => s.DrawingNo));
        Assert.Equal("POWER_SAFETY", sheets[0].Kind);
        Assert.Contains(sheets, s => s.Kind == "SHEET_INDEX");
        Assert.Equal(2, sheets.Count(s => s.Kind == "SLOT_WIRING"));
    }

    [Fact]
    public void Module_count_covers_used_channels_plus_spare()
    {
        var plan = Plan(new JsonObject { ["sparePercent"] = 50.0, ["partsOverrides"] = new JsonObject { ["DI"] = new JsonObject { ["channelsPerModule"] = 2 } } });

        var di = plan.Allocation.Sizings.Single(s => s.Kind == "DI");
        // 2 used at 50 % spare -> target 3 -> two 2-channel modules, capacity 4, spare 2.
        Assert.Equal(2, di.Used);
        Assert.Equal(3, di.Target);
        Assert.Equal(2, di.Count);
        Assert.Equal(4, di.Capacity);
        Assert.Equal(2, di.Spare);
    }

    [Fact]
    public void Interposing_relay_tags_follow_the_option()
    {
        var withRelay = Bound(Plan()).Where(c => c.Kind == "DO").ToArray();
        var direct = Bound(Plan(new JsonObject { ["useInterposingRelay"] = false })).Where(c => c.Kind == "DO").ToArray();

        Assert.All(withRelay, c => Assert.Equal(RackSlotChannelAllocator.relayTagOf(c.Slot, c.Channel), c.RelayTag.Value));
        Assert.All(direct, c => Assert.Null(c.RelayTag));
        Assert.Throws<ArgumentException>(() => Plan(new JsonObject { ["useInterposingRelay"] = "false" }));
    }

    [Fact]
    public void Power_budget_design_load_is_the_total_times_the_safety_margin()
    {
        var budget = Plan().PowerBudget;

        Assert.Equal(Math.Round(budget.Lines.Sum(l => l.TotalMa), 3), budget.TotalMa);
        Assert.Equal(Math.Round(budget.TotalMa * 1.3, 3), budget.DesignMa);
        // Two DI sensors at 15 mA, two DO coils at 45 mA x 0.7.
        Assert.Equal(30.0, budget.Lines[0].TotalMa);
        Assert.Equal(63.0, budget.Lines[1].TotalMa);
    }
}
