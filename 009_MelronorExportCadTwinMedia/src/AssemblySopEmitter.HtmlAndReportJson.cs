/*
 * Turns a SopDocument into an HTML operation sheet and a JSON summary, and defines small F#
 * function objects for F# List and Seq calls. renderHtml picks a label set by language code. It
 * then builds a KPI grid, a header table, one section per flow, a safety table and a coverage
 * table, and wraps them with an inline stylesheet through EngineeringCommon.htmlDocument.
 * reportJson reports the same counts, cycle-time figures and completeness status as named fields
 * under a fixed schema string. The FSharpFunc subclasses carry a captured id, edge group or work
 * into Invoke, so ListModule can call them as predicates or mappers.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.CadTwinMedia;

public static partial class AssemblySopEmitter
{
    /// <summary>
    /// Builds the page in a fixed order: stylesheet, KPI grid, header, flow step sections, safety
    /// table, then coverage table. All visible labels come from one language branch, and the
    /// numbers come straight from document fields.
    /// </summary>
    public static string renderHtml(SopDocument document)
    {
        // Language matching uses ordinal string.Equals, so it is exact and case-sensitive. Only
        // "en", "de" and "ja" get their own labels; any other value, including null or "EN", falls
        // through to the Korean label set.
        string lang = document.language;
        // Sums step counts over all flows, so flows with 3 and 5 steps give 8. reportJson computes
        // the same figure for its "steps" field.
        int totalSteps = document.flows.Sum(f => f.stepList.Length);
        // Every branch below must assign every one of these locals, otherwise the compiler rejects
        // the later reads; a new label has to be added in all four branches.
        string scanLabel, completenessLabel, completenessNote, acceptanceLabel, basisLabel;
        string sopTitle, kpiHeading, headerHeading, safetyHeading, safetyPhase, safetyCheck, safetyBasis;
        FSharpList<string> headerColumns, coverageColumns;
        if (string.Equals(lang, "en"))
        {
            kpiHeading = "Flows / Total Steps"; scanLabel = $"DSL {document.languageVersion} · Scan {document.scanPeriodMs} ms"; basisLabel = "Basis: " + document.ctBasis;
            completenessLabel = "Completeness Check"; completenessNote = "All Works mapped 1:1 without omission"; acceptanceLabel = "Physical Acceptance"; headerHeading = "SOP Header & Cycle Time";
            headerColumns = ListModule.OfArray(new[] { "Field", "Value" });
            safetyHeading = "Pre/Post-Operation Safety Check (LOTO / Homing)"; safetyPhase = "Phase"; safetyCheck = "Safety Check Item"; safetyBasis = "Basis";
            coverageColumns = ListModule.OfArray(new[] { "Kind", "Item", "Mapped Steps" });
            sopTitle = document.projectName + " · Standard Operation Sheet SOP";
        }
        else if (string.Equals(lang, "de"))
        {
            kpiHeading = "Abläufe / Schritte gesamt"; scanLabel = $"DSL {document.languageVersion} · Zyklus {document.scanPeriodMs} ms"; basisLabel = "Basis: " + document.ctBasis;
            completenessLabel = "Vollständigkeitsprüfung"; completenessNote = "Alle Works 1:1 ohne Auslassung zugeordnet"; acceptanceLabel = "Physische Abnahme"; headerHeading = "SOP-Kopfdaten & Zykluszeit";
            headerColumns = ListModule.OfArray(new[] { "Feld", "Wert" });
            safetyHeading = "Sicherheitsprüfung vor/nach Betrieb (LOTO / Referenzfahrt)"; safetyPhase = "Phase"; safetyCheck = "Prüfpunkt"; safetyBasis = "Grundlage";
            coverageColumns = ListModule.OfArray(new[] { "Art", "Element", "Zugeordnete Schritte" });
            sopTitle = document.projectName + " · Arbeitsanweisung SOP";
        }
        else if (string.Equals(lang, "ja"))
        {
            kpiHeading = "工程フロー / 総ステップ"; scanLabel = $"言語 {document.languageVersion} · スキャン {document.scanPeriodMs} ms"; basisLabel = "根拠: " + document.ctBasis;
            completenessLabel = "完全性検証"; completenessNote = "全 Work 漏れなし (1:1 マッピング)"; acceptanceLabel = "現場物理検収"; headerHeading = "作業ヘッダ";
            headerColumns = ListModule.OfArray(new[] { "項目", "値" });
            safetyHeading = "運転前後安全点検 (LOTO / 原点復帰)"; safetyPhase = "時点"; safetyCheck = "点検項目"; safetyBasis = "根拠";
            coverageColumns = ListModule.OfArray(new[] { "種別", "項目", "マッピング工程" });
            sopTitle = document.projectName + " · 標準作業指導書 SOP";
        }
        else
        {
            kpiHeading = "공정 흐름 / 전체 스텝"; scanLabel = $"언어 {document.languageVersion} · 스캔 {document.scanPeriodMs} ms"; basisLabel = "근거: " + document.ctBasis;
            completenessLabel = "무결성 검증"; completenessNote = "전 Work 누락 없음 (1:1 매핑)"; acceptanceLabel = "현장 물리 인수"; headerHeading = "작업 헤더";
            headerColumns = ListModule.OfArray(new[] { "항목", "값" });
            safetyHeading = "운전 전·후 안전 점검 (LOTO / 원점복귀)"; safetyPhase = "시점"; safetyCheck = "점검 항목"; safetyBasis = "근거";
            coverageColumns = ListModule.OfArray(new[] { "종류", "항목", "매핑된 단계" });
            sopTitle = document.projectName + " · 표준작업지도서 SOP";
        }
        // Only the exact string "PASS" counts as complete. Any other status, including null, shows
        // the raw status text in the card and gets the "warn" marker instead of "pass".
        bool complete = string.Equals(document.completenessStatus, "PASS");
        // Each KPI card gets a heading, a value, a sub-line and a fourth string that is "", "pass"
        // or "warn", the same names as the .sop-kpi-card.pass and .warn rules in the stylesheet.
        // Physical acceptance is hard-coded to NOT_RUN with "warn" whatever the document holds.
        string body =
            "<div class=\"sop-kpi-grid\">" +
            BuildKpiCard(kpiHeading, $"{document.flows.Length} Flows / {totalSteps} Steps", scanLabel, "") +
            BuildKpiCard("NominalPhysicalCT", $"{document.nominalPhysicalCtMs} ms", basisLabel, "") +
            BuildKpiCard("ScanQuantizedCT", $"{document.scanQuantizedCtMs} ms", $"ScanOverhead {document.scanOverheadMs} ms", "") +
            BuildKpiCard(completenessLabel, document.completenessStatus, complete ? completenessNote : "reportCompletenessStatus = " + document.completenessStatus, complete ? "pass" : "warn") +
            BuildKpiCard(acceptanceLabel, "NOT_RUN", "physicalAcceptance = NOT_RUN", "warn") +
            "</div>";
        // The heading is HTML-encoded before insertion. The header rows come from headerPairs, and
        // HeaderPairRowMapper turns each pair into a row for the two-column table.
        string headerSection = "<section class=\"panel\"><h2>" + System.Net.WebUtility.HtmlEncode(headerHeading) + "</h2><div class=\"sop-table-scroll\">" + ReportHelpers.table(headerColumns, ListModule.Map<Tuple<string, string>, FSharpList<string>>(new HeaderPairRowMapper(), headerPairs(document))) + "</div></section>";
        // Renders one section per flow in document order through FlowSheetRowRenderer, which
        // receives the language code, then joins them with no separator; an empty flow list yields
        // an empty string.
        string stepSections = string.Concat(ListModule.Map<SopFlowSheet, string>(new FlowSheetRowRenderer(lang), document.flows));
        // Three-column safety table: phase, check item and basis, filled from the triples that
        // lotoRows returns, one row per triple.
        string safetySection = "<section class=\"panel\"><h2>" + System.Net.WebUtility.HtmlEncode(safetyHeading) + "</h2><div class=\"sop-table-scroll\">" + ReportHelpers.table(ListModule.OfArray(new[] { safetyPhase, safetyCheck, safetyBasis }), ListModule.Map<Tuple<string, string, string>, FSharpList<string>>(new LotoRowMapper(), lotoRows(document))) + "</div></section>";
        // Unlike the other headings, "Coverage" is a fixed English literal in every language and
        // is inserted without encoding; the column names still come from the language branch.
        string coverageSection = "<section class=\"panel\"><h2>Coverage</h2><div class=\"sop-table-scroll\">" + ReportHelpers.table(coverageColumns, ListModule.Map<SopCoverageRow, FSharpList<string>>(new CoverageHtmlRowMapper(), document.coverage)) + "</div></section>";
        // The stylesheet sits in the body ahead of the content. Its .sop-step-table rules size
        // columns 1 to 10 by position, so they depend on the column order the flow sections
        // produce. The last argument to htmlDocument is an empty string.
        return EngineeringCommon.htmlDocument(sopTitle, "<style>\nheader, main { max-width: 1580px !important; padding: 22px 32px !important; }\n.sop-kpi-grid { display: grid; grid-template-columns: repeat(auto-fit, minmax(210px, 1fr)); gap: 12px; margin: 0 0 18px; }\n.sop-kpi-card { background: #ffffff; border: 1px solid #dbe3ec; border-left: 4px solid #0284c7; border-radius: 8px; padding: 12px 15px; box-shadow: 0 1px 2px rgba(15,23,42,0.04); }\n.sop-kpi-card.warn { border-left-color: #d97706; }\n.sop-kpi-card.pass { border-left-color: #059669; }\n.sop-kpi-label { font-size: 11.5px; font-weight: 600; color: #64748b; text-transform: uppercase; letter-spacing: 0.03em; margin-bottom: 4px; }\n.sop-kpi-value { font-size: 18px; font-weight: 700; color: #0f172a; font-family: ui-monospace, SFMono-Regular, Consolas, monospace; }\n.sop-kpi-sub { font-size: 11.5px; color: #475569; margin-top: 3px; word-break: keep-all; }\n.sop-table-scroll { width: 100%; overflow-x: auto; border-radius: 6px; }\ntable { width: 100%; border-collapse: collapse; word-break: keep-all; overflow-wrap: anywhere; font-size: 12.5px; }\nth { background: #f1f5f9 !important; color: #0f172a !important; font-weight: 700; white-space: nowrap; padding: 9px 10px !important; border-bottom: 2px solid #cbd5e1 !important; }\ntd { padding: 8px 10px !important; vertical-align: top; line-height: 1.45; }\ntr:nth-child(even) td { background: #f8fafc; }\n.sop-step-table th:nth-child(1), .sop-step-table td:nth-child(1) { width: 54px; text-align: center; font-weight: 700; }\n.sop-step-table th:nth-child(2), .sop-step-table td:nth-child(2) { min-width: 140px; font-weight: 600; color: #0f172a; }\n.sop-step-table th:nth-child(3), .sop-step-table td:nth-child(3) { min-width: 115px; }\n.sop-step-table th:nth-child(4), .sop-step-table td:nth-child(4) { width: 88px; text-align: center; white-space: nowrap; }\n.sop-step-table th:nth-child(5), .sop-step-table td:nth-child(5) { width: 86px; white-space: nowrap; font-family: ui-monospace, Consolas, monospace; }\n.sop-step-table th:nth-child(6), .sop-step-table td:nth-child(6) { width: 76px; white-space: nowrap; font-family: ui-monospace, Consolas, monospace; }\n.sop-step-table th:nth-child(7), .sop-step-table td:nth-child(7) { min-width: 185px; }\n.sop-step-table th:nth-child(8), .sop-step-table td:nth-child(8) { min-width: 128px; font-family: ui-monospace, Consolas, monospace; font-size: 12px; }\n.sop-step-table th:nth-child(9), .sop-step-table td:nth-child(9) { min-width: 142px; font-family: ui-monospace, Consolas, monospace; font-size: 12px; }\n.sop-step-table th:nth-child(10), .sop-step-table td:nth-child(10) { min-width: 210px; color: #334155; }\n.sop-badge { display: inline-block; padding: 2px 8px; border-radius: 999px; font-size: 11px; font-weight: 700; white-space: nowrap; font-family: ui-monospace, Consolas, monospace; }\n.sop-badge-seq { background: #e0f2fe; color: #0369a1; }\n.sop-badge-call { background: #ede9fe; color: #6d28d9; }\n.sop-badge-log { background: #f1f5f9; color: #475569; }\n.sop-badge-act { background: #dcfce7; color: #15803d; }\n.sop-badge-pas { background: #fef3c7; color: #b45309; }\n.sop-flow-head { display: flex; align-items: center; justify-content: space-between; gap: 12px; flex-wrap: wrap; margin-bottom: 8px; }\n.sop-flow-head h2 { margin: 4px 0 !important; }\n.sop-flow-meta { font-size: 12px; color: #64748b; font-family: ui-monospace, Consolas, monospace; }\n</style>" + body + headerSection + stepSections + safetySection + coverageSection, "");
    }

    /// <summary>
    /// Builds the JSON summary from an F# list of name/node pairs in the order written here. flows
    /// is the flow count and steps is the same sum renderHtml shows. manualInspectionClassification
    /// and physicalAcceptance are constants and do not read the document.
    /// </summary>
    public static System.Text.Json.Nodes.JsonObject reportJson(SopDocument document)
    {
        return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
        {
            Tuple.Create("schema", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("melronor.engineering.sop/1")),
            Tuple.Create("project", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.projectName)),
            Tuple.Create("flows", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.flows.Length)),
            Tuple.Create("steps", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.flows.Sum(flow => flow.stepList.Length))),
            Tuple.Create("nominalPhysicalCtMs", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.nominalPhysicalCtMs)),
            Tuple.Create("scanQuantizedCtMs", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.scanQuantizedCtMs)),
            Tuple.Create("scanOverheadMs", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.scanOverheadMs)),
            Tuple.Create("ctBasis", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.ctBasis)),
            Tuple.Create("originSequence", (System.Text.Json.Nodes.JsonNode)EngineeringCommon.array(SeqModule.Map<string, System.Text.Json.Nodes.JsonNode>(new OriginSequenceJsonMapper(), document.originSequence))),
            Tuple.Create("coverage", (System.Text.Json.Nodes.JsonNode)EngineeringCommon.array(SeqModule.Map<SopCoverageRow, System.Text.Json.Nodes.JsonNode>(new CoverageJsonMapper(), document.coverage))),
            Tuple.Create("reportCompletenessStatus", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(document.completenessStatus)),
            Tuple.Create("manualInspectionClassification", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_DECLARED")),
            Tuple.Create("physicalAcceptance", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_RUN"))
        }));
    }

    /// <summary>
    /// Predicate that is true when an endpoint's Ref equals the captured id, compared ordinally and
    /// case-sensitively; a null id matches only a null Ref.
    /// </summary>
    [Serializable]
    internal sealed class EndpointIdMatcher : FSharpFunc<EndpointItem, bool>
    {
        public string id;

        internal EndpointIdMatcher(string id)
        {
            this.id = id;
        }

        public override bool Invoke(EndpointItem e)
        {
            return string.Equals(e.Ref, id);
        }
    }

    /// <summary>
    /// Maps an endpoint to its Ref, a space and the captured group's operator symbol, so Ref "A"
    /// becomes "A " followed by that symbol. Every endpoint mapped with one instance gets the same
    /// operator.
    /// </summary>
    [Serializable]
    internal sealed class EndpointLabelFormatter : FSharpFunc<EndpointItem, string>
    {
        public IrEdgeGroup Group;

        internal EndpointLabelFormatter(IrEdgeGroup group)
        {
            this.Group = group;
        }

        public override string Invoke(EndpointItem s)
        {
            return s.Ref + " " + Group.Op.Symbol;
        }
    }

    /// <summary>
    /// Stateless mapper with one shared Instance. For an edge group it returns one label per source
    /// endpoint, in source order, by building an EndpointLabelFormatter bound to that group.
    /// </summary>
    [Serializable]
    internal sealed class EdgeSourceLabels : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        internal static readonly EdgeSourceLabels Instance = new EdgeSourceLabels();

        internal EdgeSourceLabels()
        {
        }

        public override FSharpList<string> Invoke(IrEdgeGroup e)
        {
            return ListModule.Map<EndpointItem, string>(new EndpointLabelFormatter(e), e.Sources);
        }
    }

    /// <summary>
    /// Predicate that keeps edge groups whose targets include the captured work's Id.
    /// </summary>
    [Serializable]
    internal sealed class EdgeTargetsWorkFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork Work;

        internal EdgeTargetsWorkFilter(IrWork work)
        {
            this.Work = work;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Groups whose operator equals CausalOp.ExplicitReset, compared with F# generic
            // equality, return false before the target check runs, so they never match whatever
            // their targets are.
            if (!e.Op.Equals(CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer))
            {
                return contains(e.Targets, Work.Id);
            }
            return false;
        }
    }
}
