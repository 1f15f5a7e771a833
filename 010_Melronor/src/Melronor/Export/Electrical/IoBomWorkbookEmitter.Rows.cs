using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.Abstractions.OoxmlWorkbookWriter;
using IoChannelRow = Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow;

namespace Melronor.Export.Electrical
{
    public static partial class IoBomWorkbookEmitter
    {
        /// <summary>One module sizing row under sizingHeaders, counts as numbers.</summary>
        internal static FSharpList<XlCell> sizingRow(ElectricalPlan plan, KindSizing s) =>
            ListModule.OfArray(new[]
            {
                XlCell.NewStr(s.kindText, XlStyle.BodyText),
                XlCell.NewInt(s.usedCount, XlStyle.BodyInt),
                XlCell.NewNum(plan.SparePercent, XlStyle.BodyDecimal2),
                XlCell.NewInt(s.targetCount, XlStyle.BodyInt),
                XlCell.NewInt(s.widthValue, XlStyle.BodyInt),
                XlCell.NewInt(s.countValue, XlStyle.BodyInt),
                XlCell.NewInt(s.capacityValue, XlStyle.BodyInt),
                XlCell.NewInt(s.spareValue, XlStyle.BodyInt),
                XlCell.NewStr(s.moduleSelection.partNumberValue, XlStyle.BodyMono),
                XlCell.NewStr(s.moduleSelection.manufacturerValue, XlStyle.BodyText),
                XlCell.NewInt((long)s.countValue * s.moduleSelection.backplaneCurrentMaValue, XlStyle.BodyInt),
                XlCell.NewInt(s.pairingGapValue, XlStyle.BodyInt),
                XlCell.NewStr(s.moduleSelection.selectionBasisValue, XlStyle.BodyText)
            });

        /// <summary>
        /// Sheets of plain text rows, the first row of each being its header, as one XLSX package.
        /// </summary>
        internal static byte[] workbook(FSharpList<Tuple<string, FSharpList<FSharpList<string>>>> sheets) =>
            OoxmlWorkbookWriter.build(ListModule.Map(FuncConvert.FromFunc<Tuple<string, FSharpList<FSharpList<string>>>, XlSheet>(t =>
                OoxmlWorkbookWriter.sheet(t.Item1, t.Item2.Head,
                    ListModule.Map(FuncConvert.FromFunc<FSharpList<string>, FSharpList<XlCell>>(r =>
                        ListModule.Map(FuncConvert.FromFunc<string, XlCell>(v => XlCell.NewStr(v, XlStyle.BodyText)), r)), t.Item2.Tail))), sheets));

        /// <summary>
        /// One budget line on sheet row idx + 3: quantity, mA each and factor are editable where the
        /// line is, and the total is the formula over them.
        /// </summary>
        [Serializable]
        internal sealed class PowerBudgetRowBuilder : OptimizedClosures.FSharpFunc<int, PowerBudgetLine, FSharpList<XlCell>>
        {
            public override FSharpList<XlCell> Invoke(int idx, PowerBudgetLine l)
            {
                int row = idx + 3;
                XlStyle input = l.isEditable ? XlStyle.InputEditable : XlStyle.BodyDecimal2;
                return ListModule.OfArray(new[]
                {
                    XlCell.NewStr(l.itemName, XlStyle.BodyText),
                    XlCell.NewInt(l.quantityCount, l.isEditable ? XlStyle.InputEditable : XlStyle.BodyInt),
                    XlCell.NewNum(l.maPerUnit, input),
                    XlCell.NewNum(l.scaleFactor, input),
                    XlCell.NewFormula(string.Format(CultureInfo.InvariantCulture, "B{0}*C{0}*D{0}", row),
                        FSharpOption<string>.Some(l.totalMilliamps.ToString("R", ReportHelpers.inv)), XlStyle.BodyDecimal2),
                    XlCell.NewStr(l.basisText, XlStyle.BodyText)
                });
            }

            internal static readonly PowerBudgetRowBuilder Instance = new PowerBudgetRowBuilder();
        }

        /// <summary>Purchase line of a sized I/O kind: part, maker, description, qty, basis, order no.</summary>
        [Serializable]
        internal sealed class KindSizingRowMapper : FSharpFunc<KindSizing, Tuple<string, string, string, int, string, string>>
        {
            public override Tuple<string, string, string, int, string, string> Invoke(KindSizing s) =>
                Tuple.Create(s.moduleSelection.partNumberValue, s.moduleSelection.manufacturerValue, s.moduleSelection.descriptionValue,
                    s.countValue, s.moduleSelection.selectionBasisValue, s.moduleSelection.orderNumberValue);

            internal static readonly KindSizingRowMapper Instance = new KindSizingRowMapper();
        }

        /// <summary>Purchase line of one rack infrastructure preset, always a single piece.</summary>
        [Serializable]
        internal sealed class InfrastructureModuleRowMapper : FSharpFunc<InfrastructureModule, Tuple<string, string, string, int, string, string>>
        {
            public override Tuple<string, string, string, int, string, string> Invoke(InfrastructureModule i) =>
                Tuple.Create(i.partNumberValue, i.manufacturerValue, i.descriptionValue, 1, "CATALOG_PRESET", i.orderNumberValue);

            internal static readonly InfrastructureModuleRowMapper Instance = new InfrastructureModuleRowMapper();
        }

        /// <summary>
        /// Purchase BOM cells of the line on sheet row idx + 3; the quantity counts the part on the
        /// Devices sheet, with the planned quantity as cached value.
        /// </summary>
        [Serializable]
        internal sealed class BomRowCellsBuilder : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, int, string, string>, FSharpList<XlCell>>
        {
            public override FSharpList<XlCell> Invoke(int idx, Tuple<string, string, string, int, string, string> t)
            {
                int row = idx + 3;
                return ListModule.OfArray(new[]
                {
                    XlCell.NewStr(t.Item1, XlStyle.BodyMono),
                    XlCell.NewStr(t.Item2, XlStyle.BodyText),
                    XlCell.NewStr(t.Item3, XlStyle.BodyText),
                    XlCell.NewStr("pcs", XlStyle.BodyText),
                    XlCell.NewFormula(string.Format(CultureInfo.InvariantCulture, "COUNTIF(Devices!B:B,A{0})", row),
                        FSharpOption<string>.Some(t.Item4.ToString(CultureInfo.InvariantCulture)), XlStyle.BodyInt),
                    XlCell.NewStr(t.Item5, XlStyle.InputEditable),
                    XlCell.NewStr(t.Item6, XlStyle.BodyMono)
                });
            }

            internal static readonly BomRowCellsBuilder Instance = new BomRowCellsBuilder();
        }

        /// <summary>
        /// Terminal and wire schedule row of one channel position, under terminalHeaders.
        /// </summary>
        internal sealed partial class ChannelBomRowMapper
        {
            public override FSharpList<XlCell> Invoke(ChannelPosition c)
            {
                FSharpOption<IoChannelRow> row = c.rowValue;
                return ListModule.OfArray(new[]
                {
                    XlCell.NewStr(c.terminalStripValue, XlStyle.BodyMono),
                    XlCell.NewStr(c.terminalValue, XlStyle.BodyMono),
                    XlCell.NewStr(row == null ? c.designationValue : c.designationValue + " " + row.Value.Address, XlStyle.BodyMono),
                    XlCell.NewStr(functionText(c), XlStyle.BodyText),
                    XlCell.NewStr(c.wireNumberValue, XlStyle.BodyMono),
                    XlCell.NewStr(c.wireSpecValue, XlStyle.BodyText),
                    XlCell.NewStr(ferruleText(c.kindValue), XlStyle.BodyText),
                    XlCell.NewStr(surgeText(c), XlStyle.BodyText),
                    XlCell.NewStr(c.relayTagValue == null ? "-" : c.relayTagValue.Value, XlStyle.BodyMono),
                    statusCell(c.statusValue)
                });
            }

            internal static readonly ChannelBomRowMapper Instance = new ChannelBomRowMapper();
        }

        /// <summary>
        /// One channel of the report: its design JSON with the safe state and the rack position it
        /// was placed on (null when it has none).
        /// </summary>
        [Serializable]
        internal sealed class ChannelJson : FSharpFunc<IoChannelRow, JsonNode>
        {
            public ElectricalPlan plan;
            public RackAllocation layout;

            internal ChannelJson(ElectricalPlan plan, RackAllocation layout)
            {
                this.plan = plan;
                this.layout = layout;
            }

            public override JsonNode Invoke(IoChannelRow r)
            {
                var o = (JsonObject)ChannelRowJsonFunction.Instance.Invoke(r);
                o["safeState"] = JsonValue.Create(safeStateOf(plan, r));
                FSharpOption<ChannelPosition> position = positionOf(plan, r);
                o["position"] = position == null ? null : positionJson(position.Value);
                return o;
            }
        }

        [Serializable]
        internal sealed class KindSizingJsonMapper : FSharpFunc<KindSizing, JsonNode>
        {
            public override JsonNode Invoke(KindSizing s) => EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
            {
                Tuple.Create("kind", (JsonNode)JsonValue.Create(s.kindText)),
                Tuple.Create("used", (JsonNode)JsonValue.Create(s.usedCount)),
                Tuple.Create("targetWithSpare", (JsonNode)JsonValue.Create(s.targetCount)),
                Tuple.Create("channelsPerModule", (JsonNode)JsonValue.Create(s.widthValue)),
                Tuple.Create("moduleCount", (JsonNode)JsonValue.Create(s.countValue)),
                Tuple.Create("capacity", (JsonNode)JsonValue.Create(s.capacityValue)),
                Tuple.Create("spare", (JsonNode)JsonValue.Create(s.spareValue)),
                Tuple.Create("pairingGaps", (JsonNode)JsonValue.Create(s.pairingGapValue)),
                Tuple.Create("partNumber", (JsonNode)JsonValue.Create(s.moduleSelection.partNumberValue)),
                Tuple.Create("manufacturer", (JsonNode)JsonValue.Create(s.moduleSelection.manufacturerValue))
            }));

            internal static readonly KindSizingJsonMapper Instance = new KindSizingJsonMapper();
        }

        [Serializable]
        internal sealed class KindSelectionPairSelector : FSharpFunc<KindSizing, Tuple<string, JsonNode>>
        {
            public override Tuple<string, JsonNode> Invoke(KindSizing s) =>
                Tuple.Create(s.kindText, (JsonNode)JsonValue.Create(s.moduleSelection.selectionBasisValue));

            internal static readonly KindSelectionPairSelector Instance = new KindSelectionPairSelector();
        }
    }
}
