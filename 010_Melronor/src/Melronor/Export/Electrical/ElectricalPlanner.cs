/*
 * Builds an electrical plan from a control project IR and JSON options. build checks the options,
 * reads the spare percent, the vendor and the interposing-relay flag, selects IO modules, binds
 * channels and allocates rack slots. It then adds the vendor's infrastructure modules when the
 * allocation needs procurement. powerBudget turns that allocation into 24VDC budget lines, adds a
 * 1.3 design margin, picks a supply rating and totals the backplane current.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.Abstractions.ReportHelpers;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalPlanner
    {
        /// <summary>
        /// build appends these keys to commonKeys to form the set of accepted option keys.
        /// </summary>
        public static FSharpList<string> optionKeys =>
            App.Reporting.ElectricalModelComparers.DrawingMetadataKeys;

        /// <summary>
        /// One budget line; its total is quantity x mA each x factor, rounded to 3 decimals.
        /// </summary>
        internal static PowerBudgetLine ail(string item, int quantity, double maEach, double factor, string basis, bool editable) =>
            new PowerBudgetLine(item, quantity, maEach, factor, Math.Round(quantity * maEach * factor, 3), basis, editable);

        /// <summary>
        /// 24VDC supply rating for a design load in mA, in the same bands as the power sheet's
        /// formula: none below 1 mA, then 2.5A, 5A, 10A, 20A, and split supplies above 20 A.
        /// </summary>
        internal static string recommendedSmps(double designMa) =>
            designMa <= 0.0 ? "NOT_REQUIRED_NO_BOUND_CHANNEL"
            : designMa <= 2500.0 ? "2.5A"
            : designMa <= 5000.0 ? "5A"
            : designMa <= 10000.0 ? "10A"
            : designMa <= 20000.0 ? "20A"
            : "ABOVE_20A_SPLIT_SUPPLIES";

        /// <summary>
        /// Returns usedCount of the first sizing entry whose kindText exactly equals kind
        /// (case-sensitive), or 0 when no entry matches.
        /// </summary>
        internal static int FindKindQuantity(RackAllocation allocation, string kind)
        {
            FSharpOption<KindSizing> u = ListModule.TryFind(
                FuncConvert.FromFunc<KindSizing, bool>(s => string.Equals(s.kindText, kind)), allocation.kindSizingList);
            // An F# None option arrives here as null, so null means no matching kind.
            return u == null ? 0 : u.Value.usedCount;
        }

        public static PowerBudget powerBudget(RackAllocation allocation, FSharpList<InfrastructureModule> infrastructure)
        {
            // Example: 10 bound DI channels give 10 x 15 x 1.0 = 150 mA.
            PowerBudgetLine ail = ElectricalPlanner.ail("Bound DI field sensors (24VDC supply)", FindKindQuantity(allocation, "DI"), 15.0, 1.0,
                "planning value per sensor; edit", true);
            // Example: 10 bound DO channels give 10 x 45 x 0.7 = 315 mA.
            PowerBudgetLine ail2 = ElectricalPlanner.ail("Bound DO loads / solenoid coils", FindKindQuantity(allocation, "DO"), 45.0, 0.7,
                "planning value per coil x simultaneity; edit", true);
            // The relay line reuses the DO count and appears only when relays are enabled; 10
            // relays give 10 x 20 x 0.7 = 140 mA.
            var list = allocation.interposingRelayEnabled
                ? FSharpList<PowerBudgetLine>.Cons(
                    ElectricalPlanner.ail("Interposing relay coils (-RY)", FindKindQuantity(allocation, "DO"), 20.0, 0.7,
                        "planning value per relay x simultaneity; edit", true), FSharpList<PowerBudgetLine>.Empty)
                : FSharpList<PowerBudgetLine>.Empty;
            // Quantity here is the module count, not the channel count; kinds with no modules are
            // skipped, and these lines are not editable.
            var source = from s in allocation.kindSizingList
                         where s.countValue > 0
                         select ElectricalPlanner.ail($"{s.kindText} module {s.moduleSelection.partNumberValue} (24VDC module supply)", s.countValue, s.moduleSelection.external24vCurrentMaValue, 1.0, s.moduleSelection.selectionBasisValue, false);
            // Each infrastructure module counts once, and only modules that draw 24V current get a
            // line.
            var source2 = from i in infrastructure
                          where i.external24vCurrentMaValue > 0
                          select ElectricalPlanner.ail($"{i.roleValue} {i.partNumberValue} (24VDC supply)", 1, i.external24vCurrentMaValue, 1.0, "CATALOG_PRESET", false);
            FSharpList<PowerBudgetLine> fSharpList = ListModule.OfSeq(source.Concat(source2));
            // Line order is DI, DO, the optional relay line, IO modules, then infrastructure.
            var fSharpList2 = ListModule.Append(FSharpList<PowerBudgetLine>.Cons(ail, FSharpList<PowerBudgetLine>.Cons(ail2, FSharpList<PowerBudgetLine>.Empty)), ListModule.Append(list, fSharpList));
            // The sum is in mA and adds line totals that are already rounded.
            double loadW = fSharpList2.Sum(l => l.totalMilliamps);
            // Example: a 1000 mA load becomes 1300 mA, which recommendedSmps rates as "2.5A".
            double num = Math.Round(loadW * 1.3, 3);
            // Backplane current covers every sizing entry and every infrastructure module, with no
            // 24V filter; zero-count kinds add nothing.
            int eleW = allocation.kindSizingList.Sum(s => s.countValue * s.moduleSelection.backplaneCurrentMaValue)
                + infrastructure.Sum(i => i.backplaneCurrentMaValue);
            // The planning constants are stored with the budget, so they stay next to the line
            // values.
            return new PowerBudget(fSharpList2, Math.Round(loadW, 3), 1.3, num, recommendedSmps(num), eleW,
                15.0, 45.0, 20.0, 0.7);
        }

        public static ElectricalPlan build(ControlProjectIr ir, JsonObject options)
        {
            // Null options are treated as an empty object, so every option takes its default.
            JsonObject jsonObject = options ?? new JsonObject(default(JsonNodeOptions?));
            allowedKeys(jsonObject, ListModule.Append(commonKeys, ElectricalPlanner.optionKeys));
            // sparePercent defaults to 20, and bounded also gets the limits 10 and 50.
            double sparePercent = bounded(jsonObject, "sparePercent", 20.0, 10.0, 50.0);
            string vendorId = getText(jsonObject, "vendor", "generic");
            JsonNode relayNode = jsonObject["useInterposingRelay"];
            bool flag;
            // A missing key, or an explicit JSON null (which the indexer also returns as null),
            // defaults to using interposing relays.
            if (relayNode == null)
            {
                flag = true;
            }
            else
            {
                switch (relayNode.GetValueKind())
                {
                    case JsonValueKind.True:
                        flag = true;
                        break;
                    case JsonValueKind.False:
                        flag = false;
                        break;
                    // Values that are not JSON booleans, such as the string "true" or the number
                    // 1, are rejected.
                    default:
                        throw new ArgumentException("useInterposingRelay must be a boolean", "useInterposingRelay");
                }
            }
            FSharpList<SelectedIoModule> fSharpList = VendorHardwareCatalog.selectIoModules(vendorId, getObj(jsonObject, "partsOverrides"));
            IoBindingPlanV2 binding = IoChannelPlan.bindingPlan(ir);
            FSharpList<IoChannelPlan.IoChannelRow> channels = IoChannelPlan.channelsWithResolvedOwners(ir);
            RackAllocation allocation = RackSlotChannelAllocator.allocate(ir, vendorId, channels, binding, fSharpList, sparePercent, flag);
            // Without procurement there are no infrastructure modules, so the budget gets no
            // infrastructure lines and no infrastructure backplane current.
            FSharpList<InfrastructureModule> infrastructure = (!RackSlotChannelAllocator.hasProcurement(allocation))
                ? FSharpList<InfrastructureModule>.Empty
                : VendorHardwareCatalog.infrastructureModules(vendorId);

            return new ElectricalPlan(ir, jsonObject, vendorId, sparePercent, flag, allocation, infrastructure,
                ElectricalPlanner.powerBudget(allocation, infrastructure));
        }
    }
}
