/*
 * Turns an electrical plan into a JSON report object and renders schedule rows into an HTML table
 * string. The report starts from shared metadata and gains one key per section. Most sections map
 * a list from the plan's rack allocation through a mapper instance into a JSON array or object,
 * while a few hold fixed policy or status text. The power-budget section is built from the plan's
 * separate power budget, and its lines are mapped one object per line. The table builder
 * concatenates header cells and formatted row cells, with no separators, inside fixed wrapper
 * markup.
 */
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical
{
public static partial class IoBomWorkbookEmitter
{
/// <summary>
/// Copies the six fields of one power-budget line into an object with the keys item, quantity,
/// maEach, factor, totalMa and basis. Nothing is recomputed here, so totalMa is whatever the line
/// already holds, even if it disagrees with quantity, maEach and factor.
/// </summary>
internal static JsonNode lineJson(PowerBudgetLine l)
{
// The pairs are chained with Cons and end in Empty, so the F# list holds them in the order they
// are written.
JsonObject _ =
    EngineeringCommon.CreateJsonObject(
        Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("item", (JsonNode)JsonValue.Create((l.itemName), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("quantity", (JsonNode)JsonValue.Create((l.quantityCount), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("maEach", (JsonNode)JsonValue.Create((l.maPerUnit), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("factor", (JsonNode)JsonValue.Create((l.scaleFactor), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("totalMa", (JsonNode)JsonValue.Create((l.totalMilliamps), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("basis", (JsonNode)JsonValue.Create((l.basisText), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty)))))));
// The upcast lets the result stand wherever a plain node is expected, such as an array element.
return (JsonNode)_;
}

/// <summary>
/// Every later alias (_1 to _19) names the same JsonObject returned by metadata, because JsonObject
/// is a reference type. Each indexer assignment therefore adds a key to, or replaces a key in, the
/// single object returned at the end.
/// </summary>
public static JsonObject buildReport(ElectricalPlan plan)
{
// The rack allocation feeds most sections. Infrastructure and the power budget are read from the
// plan itself.
RackAllocation layout = plan.Allocation;
// The literal "iobom" is passed as metadata's third argument. Any key set below replaces a
// metadata key that has the same name.
JsonObject _ =
    ReportHelpers.metadata(
        plan.Ir,
        plan.Options,
        "iobom");
JsonObject _1 = _;
_1["sparePercent"] = (JsonNode)JsonValue.Create((plan.SparePercent), default(JsonNodeOptions?));
JsonObject _2 = _;
// The policy is stored as text, not applied. For example, with 10 used channels and sparePercent
// 20, the formula gives ceil(10 × 1.2) = 12.
_2["sparePolicy"] = (JsonNode)JsonValue.Create(("ceil(used * (1 + sparePercent/100)); unused capacity reported separately"), default(JsonNodeOptions?));
JsonObject _3 = _;
_3["vendor"] = (JsonNode)JsonValue.Create((plan.Vendor), default(JsonNodeOptions?));
JsonObject _4 = _;
_4["procurementStatus"] = (JsonNode)JsonValue.Create((layout.procurementStatusText), default(JsonNodeOptions?));
JsonObject _5 = _;
_5["layoutStatus"] = (JsonNode)JsonValue.Create((layout.layoutStatusText), default(JsonNodeOptions?));
JsonObject _6 = _;
// Written as NOT_RUN for every plan, whatever the allocation contains.
_6["importValidation"] = (JsonNode)JsonValue.Create(("NOT_RUN: EPLAN application import requires target-version review"), default(JsonNodeOptions?));
JsonObject _7 = _;
_7["useInterposingRelay"] = (JsonNode)JsonValue.Create((plan.UseInterposingRelay), default(JsonNodeOptions?));
JsonObject _8 = _;
// Each layout diagnostic becomes one array element through diagnosticJson, in list order.
_8["diagnostics"] = EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<AddressLayoutDiagnostic, JsonNode>(Microsoft.FSharp.Core.FSharpFunc<AddressLayoutDiagnostic, JsonNode>.FromConverter(d => diagnosticJson(d)), (layout.diagnosticList)));
JsonObject _9 = _;
// The key unplacedChannels is filled from unplacedConflictRows. The next key, unallocatedChannels,
// is filled from unsupportedTextRows through a different mapper, so the two arrays can differ in
// shape as well as source.
_9["unplacedChannels"] = EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow, JsonNode>(ChannelRowJsonFunction.Instance, (layout.unplacedConflictRows)));
JsonObject _10 = _;
_10["unallocatedChannels"] = EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow, JsonNode>(ChannelRowJsonMapper.Instance, (layout.unsupportedTextRows)));
JsonObject _11 = _;
// Unlike the singleton mappers, ChannelJson is built with the plan and the allocation, so each
// channel row is rendered with access to both.
_11["channels"] = EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow, JsonNode>(new IoBomWorkbookEmitter.ChannelJson(plan, layout), (layout.channelRows)));
JsonObject _12 = _;
_12["sizing"] = EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<KindSizing, JsonNode>(KindSizingJsonMapper.Instance, (layout.kindSizingList)));
// Assigned through _1, which is still the same report object. The kind sizing list is mapped with
// ListModule.Map into name–node pairs, giving one entry per sizing.
_1["partSelectionBasis"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.ListModule.Map<KindSizing, System.Tuple<string, JsonNode>>(KindSelectionPairSelector.Instance, layout.kindSizingList));
JsonObject _13 = _;
// Fixed catalog facts: a resource name, planningDataOnly set to true, and the supported vendor
// names taken from the catalog, not from this plan.
_13["hardwareCatalog"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("source", (JsonNode)JsonValue.Create(("Melronor.Export.Electrical.HardwareCatalog.json"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("planningDataOnly", (JsonNode)JsonValue.Create((true), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("supportedVendors", (JsonNode)ReportHelpers.strings(VendorHardwareCatalog.supportedVendors)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty))));
JsonObject _14 = _;
// Carries the rack number and one element per module allocation.
_14["allocation"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("rack", (JsonNode)JsonValue.Create((layout.rackNumber), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("modules", (JsonNode)EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<ModuleAllocation, JsonNode>(AllocationJsonMapper.Instance, (layout.moduleAllocationList)))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty)));
JsonObject _15 = _;
// The rule text describes pairing only. For n = 3, the paired channels would be 6 and 7. Each
// unpaired entry is a string triple rendered by ReasonTupleJsonMapper.
_15["doPairing"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("rule", (JsonNode)JsonValue.Create(("Mutually exclusive (<|>) Works that each own exactly one bound DO channel share adjacent channels (2n, 2n+1) of one module; declared addresses are never changed."), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("pairs", EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<DoChannelPair, JsonNode>(DoPairJson.Instance, (layout.doChannelPairList)))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("unpaired", EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<System.Tuple<string, string, string>, JsonNode>(ReasonTupleJsonMapper.Instance, (layout.unpairedMutexList)))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty))));
JsonObject _16 = _;
// Infrastructure modules come from the plan, not from the rack allocation.
_16["infrastructure"] = EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<InfrastructureModule, JsonNode>(InfrastructureJsonMapper.Instance, (plan.Infrastructure)));
PowerBudget power = plan.PowerBudget;
JsonObject _17 = _;
// Every total and factor is copied from the power budget as it stands, and basis is fixed text. No
// current is summed or scaled here.
_17["powerBudget24Vdc"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("lines", EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<PowerBudgetLine, JsonNode>(LineJsonMapper.Instance, (power.Lines)))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("totalMa", (JsonNode)JsonValue.Create((power.TotalMa), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("safetyFactor", (JsonNode)JsonValue.Create((power.SafetyFactor), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("designMa", (JsonNode)JsonValue.Create((power.DesignMa), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("recommendedSmps", (JsonNode)JsonValue.Create((power.RecommendedSmps), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("backplaneMa", (JsonNode)JsonValue.Create((power.BackplaneMa), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("sensorMaEach", (JsonNode)JsonValue.Create((power.SensorMaEach), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("coilMaEach", (JsonNode)JsonValue.Create((power.CoilMaEach), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("simultaneityFactor", (JsonNode)JsonValue.Create((power.SimultaneityFactor), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("basis", (JsonNode)JsonValue.Create(("nominal planning currents; not measured"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty)))))))))));
JsonObject _18 = _;
// The templates are literal strings. Placeholders such as {slot} and {channel} are left unfilled
// in the report.
_18["terminalNaming"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("DI", (JsonNode)JsonValue.Create(("-X1:{slot}-{channel}, wire I{rack}{slot}{channel}, 0.5sq BLU"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("DO", (JsonNode)JsonValue.Create(("-X2:{slot}-{channel} via -RY{slot}{channel} when useInterposingRelay, wire Q{rack}{slot}{channel}, 0.75sq"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("AI_AO", (JsonNode)JsonValue.Create(("-X3:{slot}-{channel}, 2C twisted shielded, FG single-end ground"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty))));
JsonObject _19 = _;
// Only the offline validation carries a description. The vendor IDE import and physical acceptance
// are always reported as NOT_RUN.
_19["verification"] = (JsonNode)EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("offlineValidation", (JsonNode)JsonValue.Create(("workbook parts well-formed; CAEX structure checked; see artifact provenance"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("vendorIdeImport", (JsonNode)JsonValue.Create(("NOT_RUN"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Cons(System.Tuple.Create<string, JsonNode>("physicalAcceptance", (JsonNode)JsonValue.Create(("NOT_RUN"), default(JsonNodeOptions?))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>>.Empty))));
// Returns the metadata object, now holding every section added above.
return _;
}

/// <summary>
/// Builds the table from a header list and a list of rows. Each row is a list of cell strings.
/// Empty inputs still produce a complete table with an empty header row and an empty body.
/// </summary>
internal static string styledScheduleTable(Microsoft.FSharp.Collections.FSharpList<string> headers, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>> rows)
{
var a =
    Microsoft.FSharp.Collections.ListModule.Map<string, string>(HeaderCell.Instance, headers);
// Header cells are joined with an empty separator, so each mapped cell must already be a complete
// element.
string head = Microsoft.FSharp.Core.StringModule.Concat("", a);
// The formatter is curried, taking an int and then a cell string. RowFormatter receives it once
// and applies it to every row.
Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> transform = CellFormatter.Instance;
var a_1 =
    Microsoft.FSharp.Collections.ListModule.Map<Microsoft.FSharp.Collections.FSharpList<string>, string>(new RowFormatter(transform), rows);
string body = Microsoft.FSharp.Core.StringModule.Concat("", a_1);
// The table class iobom-schedule and the table-scroll wrapper are fixed, so every schedule built
// here shares the same markup shell.
return "<div class=\"table-scroll\"><table class=\"iobom-schedule\"><thead><tr>" + head + "</tr></thead><tbody>" + body + "</tbody></table></div>";
}
}
}
