/*
 * Renders an electrical plan's I/O bill of materials as a styled HTML page and as a shorter
 * Markdown document, and defines small F# function objects that format worksheet XML entries and
 * filter or map I/O channel rows. Both builders read the plan's Allocation and PowerBudget and
 * reuse the shared members sizingHeaders, scheduleHeaders, sizingTextRows, scheduleTextRows and
 * procurementNote, so the sizing and schedule tables come out the same in both formats. Each
 * function object is stateless and exposes a single shared Instance where one is declared.
 */
namespace Melronor.Export.Electrical
{
    using Melronor.Export.Abstractions;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Globalization;
    using System.Net;
    using System.Text.Json.Nodes;

    public static partial class IoBomWorkbookEmitter
    {
        #region Emit HTML

        /// <summary>The rendered I/O BOM document as HTML, with a KPI summary and provenance.</summary>
        public static string buildHtml(ElectricalPlan plan)
        {
            // Every allocation-derived table and KPI below reads from this one RackAllocation.
            RackAllocation a = plan.Allocation;
            FSharpList<string> rackH = ListModule.OfArray(new[] { "Device tag", "Kind", "Slot", "Part number", "Manufacturer", "Used / width", "Terminal strip", "Selection basis" });
            // Each ModuleAllocation becomes one string row through AllocationSummaryRow; the rows
            // keep the list's order.
            var rackRows = ListModule.Map<ModuleAllocation, FSharpList<string>>(AllocationSummaryRow.Instance, a.moduleAllocationList);

            FSharpList<string> pairH = ListModule.OfArray(new[] { "Pair", "Left Work", "Right Work", "Slot", "Pins" });
            var pairRows = ListModule.Map<DoChannelPair, FSharpList<string>>(DoChannelPairRow.Instance, a.doChannelPairList);

            // Unpaired mutually exclusive Works become rows here and are later appended after the
            // real pairs under the same pair headers, so defects show at the bottom of the pairing
            // table.
            var defectRows = ListModule.Map<Tuple<string, string, string>, FSharpList<string>>(DividerRowBuilder.Instance, a.unpairedMutexList);

            var powerRows = ListModule.Map<PowerBudgetLine, FSharpList<string>>(PowerBudgetRow.Instance, plan.PowerBudget.Lines);

            // Total bound channels is the sum of usedCount over all kind sizings; checked makes an
            // overflow past int.MaxValue throw OverflowException, so no HTML is returned with a
            // wrapped count.
            int boundChannels = 0;
            foreach (KindSizing sizing in a.kindSizingList)
            {
                boundChannels = checked(boundChannels + sizing.usedCount);
            }

            // Module count is summed the same way from countValue, again under checked arithmetic,
            // e.g. sizings with counts 2 and 3 give 5 module(s).
            int sizedModules = 0;
            foreach (KindSizing sizing in a.kindSizingList)
            {
                sizedModules = checked(sizedModules + sizing.countValue);
            }

            // The style block goes at the very start of the body; its class names (iobom-kpi-grid,
            // iobom-kpi, k-label, k-val, k-sub, table-scroll) must match the markup built below or
            // the KPI cards and scrolling tables lose their layout.
            string kpiStyle = "<style>"
                + "header,main{max-width:1540px}"
                + ".iobom-kpi-grid{display:grid;grid-template-columns:repeat(auto-fit,minmax(190px,1fr));gap:12px;margin:14px 0}"
                + ".iobom-kpi{background:#f8fbfd;border:1px solid #d7e3ec;border-radius:8px;padding:12px 14px}"
                + ".iobom-kpi .k-label{font-size:11px;font-weight:600;text-transform:uppercase;letter-spacing:.04em;color:#5c7488}"
                + ".iobom-kpi .k-val{font-size:20px;font-weight:700;color:#142b3e;margin-top:2px}"
                + ".iobom-kpi .k-sub{font-size:11px;color:#667e91;margin-top:2px}"
                + ".table-scroll{width:100%;overflow-x:auto}"
                + "table th,table td{word-break:keep-all;overflow-wrap:break-word;vertical-align:middle}"
                + "table.iobom-schedule th,table.iobom-schedule td{padding:7px 8px;font-size:11.5px}"
                + "table.iobom-schedule th{white-space:nowrap}"
                + "td.col-id{max-width:108px;font:10.5px/1.3 Consolas,'Cascadia Mono',monospace;word-break:break-all;overflow-wrap:anywhere;color:#51697c}"
                + "td.col-path{min-width:190px;font-weight:600;color:#173147;word-break:keep-all}"
                + "td.col-owners{min-width:92px;word-break:keep-all}"
                + "td.col-nowrap{white-space:nowrap}"
                + ".mono-chip{font:11.5px/1.3 Consolas,'Cascadia Mono',monospace;background:#eef4f8;border:1px solid #d4e1ea;border-radius:4px;padding:2px 6px}"
                + ".badge-ok{background:#e6f6f2;border-color:#9bd7c8;color:#066353;font-weight:600}"
                + ".badge-warn{background:#fff6e5;border-color:#f0cf90;color:#8f5800;font-weight:600}"
                + ".badge-muted{background:#f1f5f8;border-color:#d4dfe7;color:#5f7486;font-family:Consolas,monospace}"
                + "</style>";

            // Four KPI cards: vendor and spare policy, bound channels with module count, logical
            // unbound ports, and 24VDC design load with SMPS and 5V backplane current. Free text
            // is HTML-encoded, and decimals use "0.###", so a spare of 10.5 prints as 10.5, 20
            // prints as 20, and at most three decimals are kept.
            string kpiSummary = "<div class=\"iobom-kpi-grid\">"
                + $"<div class=\"iobom-kpi\"><div class=\"k-label\">Vendor Preset</div><div class=\"k-val\">{WebUtility.HtmlEncode(plan.Vendor.ToUpperInvariant())}</div><div class=\"k-sub\">Spare policy {plan.SparePercent.ToString("0.###", ReportHelpers.inv)}% · {(plan.UseInterposingRelay ? "Interposing Relay (-RY)" : "Direct DO")}</div></div>"
                + $"<div class=\"iobom-kpi\"><div class=\"k-label\">Bound Physical I/O</div><div class=\"k-val\">{boundChannels.ToString(CultureInfo.InvariantCulture)} ch</div><div class=\"k-sub\">Sized PLC cards: {sizedModules.ToString(CultureInfo.InvariantCulture)} module(s)</div></div>"
                + $"<div class=\"iobom-kpi\"><div class=\"k-label\">Logical Unbound</div><div class=\"k-val\">{a.logicalUnboundRows.Length.ToString(CultureInfo.InvariantCulture)} port(s)</div><div class=\"k-sub\">Zero hardware procured / synthesized</div></div>"
                + $"<div class=\"iobom-kpi\"><div class=\"k-label\">24VDC Design Load</div><div class=\"k-val\">{plan.PowerBudget.DesignMa.ToString("0.###", ReportHelpers.inv)} mA</div><div class=\"k-sub\">Recommended SMPS: {WebUtility.HtmlEncode(plan.PowerBudget.RecommendedSmps)} (5V: {plan.PowerBudget.BackplaneMa.ToString(CultureInfo.InvariantCulture)} mA)</div></div>"
                + "</div>";

            // Same seven columns as the Markdown diagnostics table, but the rows come from
            // AddressDiagnosticRow rather than the summary row builder.
            FSharpList<string> layoutIssueHeaders = ListModule.OfArray(new[] { "Code", "Subcode", "Severity", "Kind", "Address", "Logical path", "Message" });
            var layoutIssueRows = ListModule.Map<AddressLayoutDiagnostic, FSharpList<string>>(AddressDiagnosticRow.Instance, a.diagnosticList);
            // With no diagnostics this is an empty string, so no empty panel is emitted; otherwise
            // the heading repeats the layout status text.
            string layoutIssues = layoutIssueRows.IsEmpty ? "" : $"<section class=\"panel\"><h2>Address layout diagnostics ({WebUtility.HtmlEncode(a.layoutStatusText)})</h2><div class=\"table-scroll\">{ReportHelpers.table(layoutIssueHeaders, layoutIssueRows)}</div></section>";

            // Section order: styles, source panel, notes and KPIs, optional diagnostics, sizing,
            // rack, pairing, schedule, then power budget. The pairing explanation is HTML-encoded
            // so its "<|>" shows literally instead of being read as markup.
            string body = kpiStyle
                          + ReportHelpers.sourcePanel(plan.Options)
                          + "<section class=\"panel\">"
                          + "<p>" + WebUtility.HtmlEncode(procurementNote) + "</p>"
                          + "<p><strong>Layout status:</strong> " + WebUtility.HtmlEncode(a.layoutStatusText)
                          + " · <strong>Procurement status:</strong> " + WebUtility.HtmlEncode(a.procurementStatusText) + "</p>"
                          + kpiSummary
                          + "</section>"
                          + layoutIssues
                          + "<section class=\"panel\"><h2>Module sizing</h2><div class=\"table-scroll\">" + ReportHelpers.table(sizingHeaders, sizingTextRows(plan)) + "</div></section>"
                          + "<section class=\"panel\"><h2>Rack allocation</h2><div class=\"table-scroll\">" + ReportHelpers.table(rackH, rackRows) + "</div></section>"
                          + "<section class=\"panel\"><h2>Double-acting pairing (2n / 2n+1)</h2><p>" + WebUtility.HtmlEncode("Mutually exclusive (<|>) Works that each own exactly one bound DO channel share adjacent channels (2n, 2n+1) of one module; declared addresses are never changed.") + "</p><div class=\"table-scroll\">" + ReportHelpers.table(pairH, Microsoft.FSharp.Core.Operators.op_Append<FSharpList<string>>(pairRows, defectRows)) + "</div></section>"
                          + "<section class=\"panel\"><h2>Typed I/O schedule</h2>" + styledScheduleTable(scheduleHeaders, scheduleTextRows(plan)) + "</section>"
                          + "<section class=\"panel\"><h2>24VDC power budget (planning)</h2><div class=\"table-scroll\">" + ReportHelpers.table(powerHeaders, powerRows) + "</div>"
                          + $"<p>Total {plan.PowerBudget.TotalMa.ToString("0.###", ReportHelpers.inv)} mA · design {plan.PowerBudget.DesignMa.ToString("0.###", ReportHelpers.inv)} mA · recommended SMPS {WebUtility.HtmlEncode(plan.PowerBudget.RecommendedSmps)} · backplane {plan.PowerBudget.BackplaneMa.ToString(CultureInfo.InvariantCulture)} mA</p></section>";

            // Wraps the assembled body in a full HTML document with this title; the third argument
            // is passed as an empty string.
            return EngineeringCommon.htmlDocument("Typed I/O and hardware BOM", body, "");
        }

        #endregion

        #region Emit Markdown

        /// <summary>The rendered I/O BOM document as Markdown.</summary>
        public static string buildMarkdown(ElectricalPlan plan)
        {
            // Holds the optional diagnostics section; it stays empty when the allocation reports
            // no diagnostics.
            string s;
            if (plan.Allocation.diagnosticList.IsEmpty)
            {
                s = "";
            }
            else
            {
                // The header matches the HTML diagnostics table so both formats show the same
                // columns.
                FSharpList<string> iH = ListModule.OfArray(new[] { "Code", "Subcode", "Severity", "Kind", "Address", "Logical path", "Message" });
                var iR = ListModule.Map<AddressLayoutDiagnostic, FSharpList<string>>(AddressDiagnosticSummaryRow.Instance, plan.Allocation.diagnosticList);
                // The leading blank lines separate this heading from the schedule table it follows
                // at the end of the document.
                s = "\n\n## Address layout diagnostics\n\n" + ReportHelpers.mdTable(iH, iR);
            }

            // The Markdown holds only the source block, procurement note, statuses as inline code,
            // the sizing and schedule tables and the optional diagnostics; rack, pairing and power
            // tables appear only in the HTML.
            return "# I/O and hardware BOM\n\n" + ReportHelpers.sourceMarkdown(plan.Options) + procurementNote + "\n\n" + $"LayoutStatus: `{plan.Allocation.layoutStatusText}` · ProcurementStatus: `{plan.Allocation.procurementStatusText}`\n\n" + ReportHelpers.mdTable(sizingHeaders, sizingTextRows(plan)) + "\n\n" + ReportHelpers.mdTable(scheduleHeaders, scheduleTextRows(plan)) + s + "\n";
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Two-argument F# closure taking a zero-based sheet index and a (name, rows) sheet tuple;
        /// it builds the content-type Override entry for that worksheet.
        /// </summary>
        [Serializable]
        internal sealed class SheetOverrideFormatter : OptimizedClosures.FSharpFunc<int, Tuple<string, FSharpList<FSharpList<string>>>, string>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal SheetOverrideFormatter() { }

            /// <summary>
            /// The sheet tuple is ignored; only the index is used, shifted to one-based, so index 0
            /// yields PartName "/xl/worksheets/sheet1.xml".
            /// </summary>
            public override string Invoke(int i, Tuple<string, FSharpList<FSharpList<string>>> sheet) => PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("<Override PartName=\"/xl/worksheets/sheet%d.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>")).Invoke(i + 1);

            internal static readonly SheetOverrideFormatter Instance = new SheetOverrideFormatter();
        }

        /// <summary>
        /// Innermost layer of the adapter chain: forwards the last int argument to the wrapped
        /// printf stage and returns the finished string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Wrapped;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringAdapter(FSharpFunc<int, string> wrapped) : base()
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(int arg30)
            {
                return this.Wrapped.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle layer: applies the string argument to the wrapped stage and wraps the resulting
        /// int-to-string function in IntToStringAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntFormatterAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Wrapped;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToIntFormatterAdapter(FSharpFunc<string, FSharpFunc<int, string>> wrapped) : base()
            {
                this.Wrapped = wrapped;
            }
            public override FSharpFunc<int, string> Invoke(string arg20)
            {
                FSharpFunc<int, string> next = this.Wrapped.Invoke(arg20);
                return new IntToStringAdapter(next);
            }
        }

        /// <summary>
        /// Outer layer over the curried int -&gt; string -&gt; int -&gt; string printf function;
        /// each Invoke applies one argument and wraps the rest, so InvokeFast can supply all three
        /// arguments.
        /// </summary>
        [Serializable]
        internal sealed class CurriedFormatterAdapter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Wrapped;

            [System.Diagnostics.DebuggerNonUserCode]
            internal CurriedFormatterAdapter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> wrapped) : base()
            {
                this.Wrapped = wrapped;
            }
            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg10)
            {
                FSharpFunc<string, FSharpFunc<int, string>> next = this.Wrapped.Invoke(arg10);
                return new StringToIntFormatterAdapter(next);
            }
        }

        /// <summary>
        /// Two-argument closure building the worksheet Relationship entry for a zero-based sheet
        /// index; like SheetOverrideFormatter it does not read the sheet tuple.
        /// </summary>
        [Serializable]
        internal sealed class WorksheetRelationshipFormatter : OptimizedClosures.FSharpFunc<int, Tuple<string, FSharpList<FSharpList<string>>>, string>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal WorksheetRelationshipFormatter() { }

            public override string Invoke(int i, Tuple<string, FSharpList<FSharpList<string>>> sheet)
            {
                // The format takes, in order, an int for the relationship id, a string for the
                // type namespace, and an int for the target sheet number.
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, string, int>>("<Relationship Id=\"rId%d\" Type=\"%s/worksheet\" Target=\"worksheets/sheet%d.xml\"/>"));
                // Both numbers use i + 1, so the id and target stay aligned: index 2 gives Id
                // "rId3" and Target "worksheets/sheet3.xml", with Type set to the relationships
                // namespace followed by "/worksheet".
                return FSharpFunc<int, string>.InvokeFast<int, string>(new CurriedFormatterAdapter(format), i + 1, "http://schemas.openxmlformats.org/officeDocument/2006/relationships", i + 1);
            }

            internal static readonly WorksheetRelationshipFormatter Instance = new WorksheetRelationshipFormatter();
        }

        /// <summary>
        /// Predicate selecting channel rows whose Kind is exactly "UNSUPPORTED_TEXT".
        /// </summary>
        [Serializable]
        internal sealed class UnsupportedTextRowFilter : FSharpFunc<IoChannelPlan.IoChannelRow, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal UnsupportedTextRowFilter() { }

            /// <summary>
            /// string.Equals here is ordinal and case-sensitive, so a Kind of "unsupported_text" is
            /// not matched.
            /// </summary>
            public override bool Invoke(IoChannelPlan.IoChannelRow c) => string.Equals(c.Kind, "UNSUPPORTED_TEXT");

            internal static readonly UnsupportedTextRowFilter Instance = new UnsupportedTextRowFilter();
        }

        /// <summary>
        /// Maps a channel row to a JSON object with the row's Id as "channelId" and a fixed
        /// "reason" explaining that text transport needs an explicitly chosen bus or interface.
        /// </summary>
        [Serializable]
        internal sealed class ChannelRowJsonMapper : FSharpFunc<IoChannelPlan.IoChannelRow, JsonNode>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ChannelRowJsonMapper() { }

            /// <summary>
            /// The pairs are consed in order, channelId first and reason second, and that order is
            /// passed on to CreateJsonObject.
            /// </summary>
            public override JsonNode Invoke(IoChannelPlan.IoChannelRow c) => EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("channelId", JsonValue.Create(c.Id)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reason", JsonValue.Create("Text transport is not a discrete or analog hardware channel; choose a bus/interface explicitly")), FSharpList<Tuple<string, JsonNode>>.Empty)));

            internal static readonly ChannelRowJsonMapper Instance = new ChannelRowJsonMapper();
        }

        [Serializable]
        internal sealed partial class ChannelRowJsonFunction : FSharpFunc<IoChannelPlan.IoChannelRow, JsonNode>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ChannelRowJsonFunction() { }
        }
        #endregion
    }
}
