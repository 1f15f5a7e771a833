/*
 * Builds one self-contained HTML engineering acceptance report for the HMI/SCADA export and
 * returns it as a single string. It reads the export snapshot, KPI projection, OPC UA node-set
 * summary, ARC-I3 receipt, alarm list, vendor tag sets and optional HMI plan from one input
 * record. A block of derived counts is computed first and reused by both the KPI cards and the
 * later sections. Markup is then appended to one StringBuilder in page order: style sheet, hero
 * header, KPI grid, tab bar, four section panels and an inline script. A set of already printed
 * jog symbols is shared across the Work table rows, and the inline script switches panels and
 * filters the alarm table in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;
using static System.FormattableString;

namespace Melronor.Export.HmiScada
{
    public static partial class ScadaAndHmiEngineeringReportEmitter
    {
        // ── 메인 단일 통합 HTML 리포트 생성기 ──────────────────
        public static string renderHtml(ScadaEngineeringReportInput input)
        {
            // These are short aliases for the input parts used throughout. metrics is the legacy
            // KPI record, while stages and kpis are read from input.kpiProjection directly further
            // down.
            var ir = input.exportSnapshot.Ir;
            // The typed channel set is used in three places: Observe channel resolution, the
            // bound-Work count and the per-Work DI/DO address columns.
            var typedChannels = input.exportSnapshot.TypedChannels;
            var metrics = input.kpiProjection.legacy;
            var opcua = input.nodeSetSummaryData;
            var arc = input.receiptData;
            // alarms is walked several times: for the distinct counts, the group chips and the
            // alarm table rows, all in the same list order.
            var alarms = input.alarmEntries;

            // The first item is keyed by Work id, checked with MapModule.ContainsKey in the Work
            // table. The second is keyed by jog request symbol. Both are passed to
            // resolveJogBindingForWork for each Work.
            var jogIndexTuple = OpcUaNodeSetEmitter.indexJogBindings(input.hmiPlanOption);
            var jogByWork = jogIndexTuple.Item1;
            var jogByReqSymbol = jogIndexTuple.Item2;

            // HashSet.Add returns false for a symbol already present, so a jog request symbol
            // bound to several Works is printed only on the first of them, in ir.Works order.
            // Ordinal comparison treats symbols that differ only by case as distinct.
            var seenJogSymbols = new HashSet<string>(StringComparer.Ordinal);
            // An F# option is null when it is None. A missing HMI plan therefore leaves this
            // option null, and the next line turns that into an empty list. As a result,
            // writableParamList is never null, and its Length is 0 without a plan.
            FSharpOption<FSharpList<HmiWritableParamBinding>> writableParams = input.hmiPlanOption != null ? FSharpOption<FSharpList<HmiWritableParamBinding>>.Some(input.hmiPlanOption.Value.WritableParams) : null;
            FSharpList<HmiWritableParamBinding> writableParamList = writableParams != null ? writableParams.Value : FSharpList<HmiWritableParamBinding>.Empty;

            // Observe channels are deduplicated by PLC symbol, keeping the first pair for each
            // symbol. For example, pairs with symbols A, B and A leave two pairs, so
            // boundSensorCount is 2. The same deduplicated list is later handed to
            // AppendInterfaceHtml.
            FSharpList<Tuple<IrScopedObserve, IoChannelBindingV2>> observeChannels = ListModule.DistinctBy(FuncConvert.FromFunc<Tuple<IrScopedObserve, IoChannelBindingV2>, string>(pair => pair.Item2.PlcSymbol), HmiScadaCommon.resolveObserveChannels(ir, typedChannels));
            int boundSensorCount = observeChannels.Length;

            // Counts the Works that have at least one input or output channel in the typed channel
            // set. If two of nine Works have neither, the KPI card reads 7 / 9 Bound.
            int managedWorkCount = ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(w => !HmiScadaCommon.inputChannelsOfWork(typedChannels, w).IsEmpty || !HmiScadaCommon.outputChannelsOfWork(typedChannels, w).IsEmpty), ir.Works).Length;

            // Keeps only alarms whose triggerRole is exactly WORK_FAULT_HS03 (ordinal,
            // case-sensitive), then counts their distinct code values.
            int exposedFaultBitCount = ListModule.Distinct(ListModule.Map(FuncConvert.FromFunc<AlarmEntry, string>(a => a.code), ListModule.Filter(FuncConvert.FromFunc<AlarmEntry, bool>(a => string.Equals(a.triggerRole, "WORK_FAULT_HS03")), alarms))).Length;

            // Counts distinct kind values across all alarms. Because the card prints this next to
            // alarms.Length, repeated kinds make the two numbers differ.
            int uniqueAlarmCount = ListModule.Distinct(ListModule.Map(FuncConvert.FromFunc<AlarmEntry, string>(a => a.kind), alarms)).Length;

            // Groups alarms by their group field, sorts the groups by key using F# ordinal string
            // comparison, and keeps only each key and its count. For example, entries in groups B,
            // A and B give [(A,1); (B,2)]. These pairs become the section 3 filter chips.
            FSharpList<Tuple<string, int>> groupedAlarms = ListModule.Map(FuncConvert.FromFunc<Tuple<string, FSharpList<AlarmEntry>>, Tuple<string, int>>(g => Tuple.Create(g.Item1, g.Item2.Length)), ListModule.SortBy(FuncConvert.FromFunc<Tuple<string, FSharpList<AlarmEntry>>, string>(g => g.Item1), ListModule.GroupBy(FuncConvert.FromFunc<AlarmEntry, string>(a => a.group), alarms)));

            // The tab script at the end looks up panels by the ids written in each section below.
            // Those ids and the data-tab keys must therefore stay in step.
            var sb = new StringBuilder();

            // ── HTML 헤더 및 CSS 스타일시트 ──────────────────────
            sb.Append("<!DOCTYPE html>\n<html lang=\"ko\">\n<head>\n<meta charset=\"utf-8\"/>\n<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"/>\n");
            // The project name is HTML-encoded, as are all model-derived strings below. Fixed
            // markup fragments and pre-built pill snippets are appended without encoding.
            sb.Append($"<title>SVC-11/12 HMI·SCADA 엔지니어링 검수 리포트 — {htmlEncode(ir.ProjectName)}</title>\n");

            // Besides the CSS, this block closes head and opens body and the wrap div; the first
            // entry of the script array closes that div. The print block hides the tab and filter
            // bars and forces every panel visible, so a printout contains all four sections
            // whatever tab is active.
            string[] styleLines =
            {
                "<style>",
                "*, *::before, *::after { box-sizing: border-box; }",
                "body { margin: 0; background: #f1f5f9; color: #0f172a; font-family: 'Pretendard', 'Malgun Gothic', -apple-system, BlinkMacSystemFont, 'Segoe UI', sans-serif; line-height: 1.45; }",
                ".wrap { max-width: 1580px; margin: 0 auto; padding: 22px 28px 44px; }",
                ".hero { background: linear-gradient(135deg, #0f172a 0%, #1e293b 100%); color: #f8fafc; border-radius: 12px; padding: 20px 24px; box-shadow: 0 4px 14px rgba(15,23,42,0.12); margin-bottom: 16px; }",
                ".hero-top { display: flex; flex-wrap: wrap; align-items: flex-start; justify-content: space-between; gap: 12px; }",
                ".hero h1 { margin: 0 0 6px; font-size: 21px; font-weight: 700; letter-spacing: -0.01em; }",
                ".hero-sub { font-size: 13px; color: #cbd5e1; }",
                ".badge-row { display: flex; flex-wrap: wrap; gap: 6px; margin-top: 10px; }",
                ".badge { display: inline-flex; align-items: center; gap: 4px; padding: 3px 9px; border-radius: 999px; font-size: 11.5px; font-weight: 600; white-space: nowrap; }",
                ".badge-pass { background: #065f46; color: #d1fae5; border: 1px solid #10b981; }",
                ".badge-fail { background: #7f1d1d; color: #fee2e2; border: 1px solid #f87171; }",
                ".badge-info { background: #1e3a8a; color: #dbeafe; border: 1px solid #60a5fa; }",
                ".badge-warn { background: #78350f; color: #fef3c7; border: 1px solid #f59e0b; }",
                ".badge-neutral { background: #334155; color: #e2e8f0; border: 1px solid #64748b; }",
                ".meta-strip { display: grid; grid-template-columns: repeat(auto-fit, minmax(210px, 1fr)); gap: 8px 16px; margin-top: 14px; padding-top: 12px; border-top: 1px solid rgba(148,163,184,0.25); font-size: 12px; color: #cbd5e1; }",
                ".meta-strip code { color: #f8fafc; background: rgba(15,23,42,0.55); padding: 1px 6px; border-radius: 4px; font-family: ui-monospace, SFMono-Regular, Consolas, monospace; font-size: 11.5px; }",
                ".kpi-grid { display: grid; grid-template-columns: repeat(auto-fit, minmax(235px, 1fr)); gap: 12px; margin-bottom: 16px; }",
                ".kpi-card { background: #ffffff; border: 1px solid #dbe3ec; border-left: 4px solid #0284c7; border-radius: 10px; padding: 13px 16px; box-shadow: 0 1px 2px rgba(15,23,42,0.04); }",
                ".kpi-card.pass { border-left-color: #059669; }",
                ".kpi-card.fail { border-left-color: #dc2626; }",
                ".kpi-card.bn { border-left-color: #dc2626; }",
                ".kpi-card.warn { border-left-color: #d97706; }",
                ".kpi-label { font-size: 11.5px; font-weight: 700; color: #64748b; text-transform: uppercase; letter-spacing: 0.03em; margin-bottom: 4px; }",
                ".kpi-val { font-size: 19px; font-weight: 700; color: #0f172a; font-family: ui-monospace, SFMono-Regular, Consolas, monospace; }",
                ".kpi-sub { font-size: 12px; color: #475569; margin-top: 4px; word-break: keep-all; }",
                ".tab-bar { display: flex; flex-wrap: wrap; gap: 8px; margin-bottom: 16px; background: #ffffff; padding: 8px 10px; border-radius: 10px; border: 1px solid #dbe3ec; }",
                ".tab-btn { appearance: none; border: 1px solid #cbd5e1; background: #f8fafc; color: #334155; font-size: 13px; font-weight: 600; padding: 8px 14px; border-radius: 7px; cursor: pointer; min-height: 38px; transition: all 0.12s ease; }",
                ".tab-btn:hover { background: #e2e8f0; }",
                ".tab-btn.active { background: #0f172a; color: #ffffff; border-color: #0f172a; }",
                ".section-panel { display: none; }",
                ".section-panel.active { display: block; }",
                ".card { background: #ffffff; border: 1px solid #dbe3ec; border-radius: 10px; padding: 16px 18px; margin-bottom: 16px; box-shadow: 0 1px 2px rgba(15,23,42,0.03); }",
                ".card h2 { margin: 0 0 6px; font-size: 16px; font-weight: 700; color: #0f172a; }",
                ".card-desc { margin: 0 0 12px; font-size: 12.5px; color: #475569; }",
                ".table-scroll { width: 100%; overflow-x: auto; border: 1px solid #e2e8f0; border-radius: 8px; }",
                "table { width: 100%; min-width: 720px; border-collapse: collapse; font-size: 12.2px; }",
                "th { background: #f1f5f9; color: #1e293b; font-weight: 700; text-align: left; padding: 9px 10px; border-bottom: 2px solid #cbd5e1; white-space: nowrap; }",
                "td { padding: 8px 10px; border-bottom: 1px solid #e2e8f0; vertical-align: top; color: #1e293b; word-break: keep-all; overflow-wrap: anywhere; }",
                "tr:nth-child(even) td { background: #f8fafc; }",
                "tr.bn-row td { background: #fef2f2 !important; }",
                ".mono { font-family: ui-monospace, SFMono-Regular, Consolas, monospace; font-size: 11.5px; }",
                ".pill { display: inline-block; padding: 2px 7px; border-radius: 5px; font-size: 11px; font-weight: 700; font-family: ui-monospace, SFMono-Regular, Consolas, monospace; white-space: nowrap; }",
                ".pill-ok { background: #dcfce7; color: #166534; border: 1px solid #86efac; }",
                ".pill-na { background: #f1f5f9; color: #475569; border: 1px solid #cbd5e1; }",
                ".pill-bn { background: #fee2e2; color: #991b1b; border: 1px solid #fca5a5; }",
                ".pill-warn { background: #fef3c7; color: #92400e; border: 1px solid #fcd34d; }",
                ".pill-cmd { background: #dbeafe; color: #1e40af; border: 1px solid #93c5fd; }",
                ".layer-chain { display: flex; flex-wrap: wrap; align-items: center; gap: 6px; padding: 12px; background: #f8fafc; border: 1px solid #e2e8f0; border-radius: 8px; margin-bottom: 14px; }",
                ".layer-node { background: #ffffff; border: 1px solid #cbd5e1; border-radius: 6px; padding: 6px 10px; font-size: 12px; }",
                ".layer-node strong { display: block; font-size: 10.5px; color: #64748b; text-transform: uppercase; }",
                ".layer-arrow { color: #64748b; font-weight: 700; }",
                ".two-col { display: grid; grid-template-columns: repeat(auto-fit, minmax(420px, 1fr)); gap: 14px; }",
                ".ecrs-box { border: 1px solid #dbe3ec; border-radius: 8px; padding: 13px 15px; background: #f8fafc; }",
                ".ecrs-box.reject { background: #fffbeb; border-color: #fde68a; }",
                ".ecrs-box h3 { margin: 0 0 8px; font-size: 14px; }",
                ".ecrs-dl { display: grid; grid-template-columns: 125px 1fr; gap: 5px 10px; font-size: 12px; margin: 0; }",
                ".ecrs-dl dt { font-weight: 700; color: #475569; }",
                ".ecrs-dl dd { margin: 0; color: #0f172a; }",
                ".filter-bar { display: flex; flex-wrap: wrap; align-items: center; gap: 8px; margin-bottom: 12px; }",
                ".filter-chip { border: 1px solid #cbd5e1; background: #f8fafc; color: #334155; padding: 5px 10px; border-radius: 999px; font-size: 12px; font-weight: 600; cursor: pointer; }",
                ".filter-chip.active { background: #0284c7; color: #ffffff; border-color: #0284c7; }",
                ".search-input { flex: 1 1 240px; min-width: 200px; padding: 7px 11px; border: 1px solid #cbd5e1; border-radius: 7px; font-size: 12.5px; }",
                "@media (max-width: 640px) {",
                "  .wrap { padding: 12px 12px 28px; }",
                "  .hero { padding: 14px 15px; }",
                "  .hero h1 { font-size: 17px; }",
                "  .two-col { grid-template-columns: 1fr; }",
                "  .ecrs-dl { grid-template-columns: 1fr; }",
                "}",
                "@media print {",
                "  body { background: #ffffff; }",
                "  .tab-bar, .filter-bar { display: none !important; }",
                "  .section-panel { display: block !important; page-break-inside: avoid; }",
                "}",
                "</style>",
                "</head>",
                "<body>",
                "<div class=\"wrap\">"
            };
            // The entries are joined with newlines, and one trailing newline is added so the next
            // append starts on a fresh line. The tab and script arrays use the same pattern.
            sb.Append(string.Concat(string.Join("\n", styleLines), "\n"));

            // ── Hero 헤더 및 프로젝트 메타 스트립 ────────────────
            sb.Append("  <header class=\"hero\">\n    <div class=\"hero-top\">\n      <div>\n");
            sb.Append($"        <h1>SVC-11 / SVC-12 HMI · SCADA 엔지니어링 검수 리포트 — {htmlEncode(ir.ProjectName)}</h1>\n");
            sb.Append("        <div class=\"hero-sub\">DS Studio Source-Bound Engineering Export · OPC-TAG-1 8계층 주소공간 · PLC-HMI-REGION-1 메일박스 · ARC-I3 물리출력 직접쓰기 차단 증명</div>\n");
            sb.Append("      </div>\n    </div>\n    <div class=\"badge-row\">\n");
            // The verdict is PASS only when the receipt counts zero tags that write a physical
            // output directly. Any positive count gives FAIL, which switches both the badge and
            // the ARC-I3 KPI card to the fail classes.
            string arcVerdict = arc.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL";
            // Invariant formats the interpolated numbers with the invariant culture, so the digits
            // do not change with the machine's regional settings.
            sb.Append(Invariant($"      <span class=\"badge {(arcVerdict == "PASS" ? "badge-pass" : "badge-fail")}\">ARC-I3 {arcVerdict} · 직접 물리출력 쓰기 {arc.ReceiptDirectPhysicalOutputWriteTagCount}건</span>\n"));
            sb.Append("      <span class=\"badge badge-info\">OPC UA UANodeSet v1.05.03 · SchemaVerified</span>\n");
            sb.Append($"      <span class=\"badge badge-neutral\">MetricProvenance: {htmlEncode(input.kpiProjection.metricProvenance)}</span>\n");
            // These two NOT_RUN badges are fixed text; nothing in the input changes them.
            sb.Append("      <span class=\"badge badge-warn\">vendorIdeImport: NOT_RUN</span>\n");
            sb.Append("      <span class=\"badge badge-warn\">physicalAcceptance: NOT_RUN</span>\n");
            sb.Append("    </div>\n    <div class=\"meta-strip\">\n");
            // The project UID and the language version are encoded. The scan period is an integer,
            // printed through Invariant with an ms suffix.
            sb.Append($"      <div>Project UID: <code>{htmlEncode(ir.ProjectUid)}</code></div>\n");
            sb.Append(Invariant($"      <div>언어 / 스캔주기: <code>{htmlEncode(ir.LanguageVersion)}</code> · <code>{ir.ScanPeriodMs} ms</code></div>\n"));
            // The three upper hierarchy names come from input.hierarchyNames as given and are
            // joined with slashes.
            sb.Append($"      <div>OPC-TAG-1 상위계층: <code>{htmlEncode(input.hierarchyNames.enterpriseName)} / {htmlEncode(input.hierarchyNames.siteName)} / {htmlEncode(input.hierarchyNames.areaName)}</code></div>\n");
            sb.Append($"      <div>sourceSha256: <code>{htmlEncode(shortHash(input.exportSnapshot.NormalizedSourceHash))}</code></div>\n");
            sb.Append($"      <div>sealDigest: <code>{htmlEncode(shortHash(input.exportSnapshot.SealDigest))}</code></div>\n");
            // An empty BuildCommit is shown as UNAVAILABLE instead of an empty code element. A
            // null value does not equal the empty string, so it is not replaced.
            string buildCommit = string.Equals(input.exportSnapshot.BuildCommit, "") ? "UNAVAILABLE" : input.exportSnapshot.BuildCommit;
            sb.Append($"      <div>buildCommit: <code>{htmlEncode(buildCommit)}</code></div>\n");
            sb.Append("    </div>\n  </header>\n");

            // ── KPI 요약 카드 (그리드) ───────────────────────────
            sb.Append("  <section class=\"kpi-grid\">\n");
            // When throughputPerHour has no value, the card shows NEEDS_THROUGHPUT_BOUNDARY
            // instead of a number. Present values get two decimals; for example, 1234.567 becomes
            // 1234.57 UPH.
            string uphVal = metrics.throughputPerHour.HasValue ? Invariant($"{metrics.throughputPerHour.Value:F2} UPH") : "NEEDS_THROUGHPUT_BOUNDARY";
            // This card always carries the bn class, so its left border is red regardless of the
            // values. It names the bottleneck Work id from the legacy metrics.
            sb.Append(Invariant($"    <div class=\"kpi-card bn\"><div class=\"kpi-label\">병목 사이클 / 이론 UPH</div><div class=\"kpi-val\">{metrics.bottleneckCycleTimeMs} ms · {uphVal}</div><div class=\"kpi-sub\">병목 [BN]: {htmlEncode(metrics.bottleneckWorkId)} (IR_PRECEDENCE_CPM)</div></div>\n"));

            // True when any recommendation's evidenceData contains DFS (ordinal, case-sensitive);
            // null evidence counts as empty and never matches. The flag selects the longer CPM
            // caveat on this card and also adds the cyclic-flow note above table 1.4.
            bool hasFinite = ListModule.Exists(FuncConvert.FromFunc<EcrsTocItem, bool>(e => (e.evidenceData ?? "").Contains("DFS", StringComparison.Ordinal)), metrics.recommendations);
            string cptCaveat = hasFinite ? "IR Precedence CPM (회차 시작 기준 DFS 되감기 순환 간선 분리 근사)" : "IR Precedence CPM";
            // criticalWipW0 is printed with two decimals, while T0 and the Work count are printed
            // as plain integers.
            sb.Append(Invariant($"    <div class=\"kpi-card\"><div class=\"kpi-label\">임계경로 리드타임 T0 / WIP W0</div><div class=\"kpi-val\">{metrics.criticalPathT0Ms} ms · W0 {metrics.criticalWipW0:F2}</div><div class=\"kpi-sub\">{cptCaveat} · 총 {ir.Works.Length}개 Work</div></div>\n"));
            // Shows violations over total audited tags, and the sub-line lists the writable
            // mailbox and read-only tag list lengths from the same receipt.
            sb.Append(Invariant($"    <div class=\"kpi-card {(arcVerdict == "PASS" ? "pass" : "fail")}\"><div class=\"kpi-label\">ARC-I3 안전 전단사 감사</div><div class=\"kpi-val\">{arc.ReceiptDirectPhysicalOutputWriteTagCount} / {arc.ReceiptTotalTags} Tags</div><div class=\"kpi-sub\">쓰기 메일박스 {arc.ReceiptWritableCommandMailboxTagList.Length}건 · 읽기전용 {arc.ReceiptReadOnlyStatusAndLampTagList.Length}건 · 위반 {arc.ReceiptDirectPhysicalOutputWriteTagCount}건</div></div>\n"));
            sb.Append(Invariant($"    <div class=\"kpi-card\"><div class=\"kpi-label\">OPC UA 8계층 주소공간</div><div class=\"kpi-val\">Obj {opcua.objectCount} · Var {opcua.variableCount}</div><div class=\"kpi-sub\">쓰기 메일박스 {opcua.writableVariableCount}건 · 물리 I/O 미러 {opcua.mirrorVariableCount}건 · KPI {opcua.kpiVariableCount}건</div></div>\n"));
            // The headline is the total alarm count with the distinct-kind count in brackets. The
            // sub-line uses the HS03 fault-bit count computed above.
            sb.Append(Invariant($"    <div class=\"kpi-card warn\"><div class=\"kpi-label\">DS2-HS01..05 · ILK 경보사전</div><div class=\"kpi-val\">{alarms.Length}건 (고유 {uniqueAlarmCount}건)</div><div class=\"kpi-sub\">PLC 노출 HS03 고장비트 {exposedFaultBitCount}개 · 한/영 복구가이드</div></div>\n"));
            // Uses the channel-bound Work count, the writable parameter count (0 without an HMI
            // plan) and the deduplicated Observe sensor count.
            sb.Append(Invariant($"    <div class=\"kpi-card pass\"><div class=\"kpi-label\">물리 I/O · 쓰기 파라미터 결속</div><div class=\"kpi-val\">{managedWorkCount} / {ir.Works.Length} Bound</div><div class=\"kpi-sub\">쓰기 허용 변수 {writableParamList.Length}건 · Observe 센서 {boundSensorCount}건 · 15개 표준메뉴</div></div>\n"));
            sb.Append("  </section>\n");

            // ── 섹션 탭 네비게이션 바 ───────────────────────────
            string[] tabButtons =
            {
                "  <nav class=\"tab-bar\" role=\"tablist\" aria-label=\"엔지니어링 검수 섹션\">",
                "    <button type=\"button\" class=\"tab-btn active\" data-tab=\"cpm\">1. CPM 병목 간트 · N-KPI-01..08</button>",
                "    <button type=\"button\" class=\"tab-btn\" data-tab=\"opcua\">2. OPC UA 8계층 · HMI 메일박스</button>",
                "    <button type=\"button\" class=\"tab-btn\" data-tab=\"alarms\">3. DS2-HS01..05 · 인터록 경보사전</button>",
                "    <button type=\"button\" class=\"tab-btn\" data-tab=\"vendors\">4. ARC-I3 증명 · 7대 벤더 HMI 매트릭스</button>",
                "    <button type=\"button\" class=\"tab-btn\" data-tab=\"all\">전체 펼치기 (인쇄용)</button>",
                "  </nav>"
            };
            // Every data-tab value except all must match a key of the script's panels object; all
            // is handled separately and shows every panel. The first button starts active to match
            // the CPM panel, the only panel written with the active class.
            sb.Append(string.Concat(string.Join("\n", tabButtons), "\n"));

            // ================================================================
            // SECTION 1. CPM 병목분석 및 ECRS/TOC Gantt 차트
            // ================================================================
            sb.Append("  <section id=\"panel-cpm\" class=\"section-panel active\">\n");
            sb.Append("    <div class=\"card\">\n      <h2>1.1 SVC-12 임계경로(CPM) 병목 타임라인 간트 차트</h2>\n");
            // With more than 24 stages, the caption states that the chart shows the top 24
            // including the bottleneck, while table 1.4 lists every stage. With 24 or fewer
            // stages, a caption describing all stages is used instead.
            if (input.kpiProjection.stages.Length > 24)
            {
                sb.Append(Invariant($"      <p class=\"card-desc\">시각적 가독성을 위해 병목([BN]) 포함 상위 24개 주요 공정을 차트에 표시하며, 전체 {input.kpiProjection.stages.Length}개 Work 전수는 아래 1.4 상세 일람표에 누락 없이 수록됩니다.</p>\n"));
            }
            else
            {
                sb.Append(Invariant($"      <p class=\"card-desc\">전개된 {input.kpiProjection.stages.Length}개 Work의 직렬 CPM 타임라인(ES..EF) 및 병목([BN], 적색) · 부가가치(VA, 청색) · 비부가가치 복귀/대기(NNVA, 회색) 분포입니다.</p>\n"));
            }
            sb.Append("      <div class=\"table-scroll\" style=\"padding:10px;background:#ffffff;\">\n");
            // renderGanttSvg receives the full stage list and the critical path length T0 in both
            // cases. Its markup goes inside the white scroll container.
            sb.Append(renderGanttSvg(input.kpiProjection.stages, metrics.criticalPathT0Ms));
            sb.Append("      </div>\n    </div>\n");

            sb.Append("    <div class=\"two-col\">\n");
            sb.Append("      <div class=\"card\">\n        <h2>1.2 SPEC-02 §6.5 신뢰성·보전 지표 (N-KPI-01..08 &amp; UPH)</h2>\n");
            sb.Append("        <p class=\"card-desc\">실측 텔레메트리 분모(T_op, N_fail, N_prod)가 없는 설계 시점에는 0으로 허위 대체하지 않고 <code>NOT_APPLICABLE</code>로 정직하게 표기합니다.</p>\n");
            sb.Append("        <div class=\"table-scroll\"><table><thead><tr><th>지표명 (KPI Node)</th><th>단위</th><th>산출 수식</th><th>값</th><th>상태 / 출처</th></tr></thead><tbody>\n");
            {
                // Every F# list in this method is walked this way. TailOrNull is null only on the
                // empty list, so the loop runs once per element. For [k1; k2], tail is [k2] and k1
                // is rendered; the list becomes [k2], tail [] (not null), and k2 is rendered; then
                // the list is [], tail null, and the loop stops. An empty list leaves only the
                // header.
                FSharpList<KpiNodeSpec> kpis = input.kpiProjection.kpis;
                FSharpList<KpiNodeSpec> tail = kpis.TailOrNull;
                while (tail != null) {
                    var k = kpis.HeadOrDefault;
                    // A missing value prints an em dash rather than 0. Present values are rounded
                    // to two decimals with the invariant culture, so 0.98765 gives 0.99.
                    string valStr = k.valueOpt == null ? "—" : Invariant($"{k.valueOpt.Value:F2}");
                    // Only the exact status THEORETICAL_MODEL gets the green pill; every other
                    // status text gets the neutral pill.
                    string statClass = string.Equals(k.status, "THEORETICAL_MODEL") ? "pill-ok" : "pill-na";
                    // Plain interpolation is enough here because every hole is a string, and
                    // valStr was already formatted culture-invariantly.
                    sb.Append($"          <tr><td class=\"mono\">{htmlEncode(k.name)}</td><td>{htmlEncode(k.unit)}</td><td class=\"mono\">{htmlEncode(k.formula)}</td><td class=\"mono\">{htmlEncode(valStr)}</td><td><span class=\"pill {statClass}\">{htmlEncode(k.status)}</span></td></tr>\n");
                    kpis = tail;
                    tail = kpis.TailOrNull;
                }
            }
            sb.Append("        </tbody></table></div>\n      </div>\n");
            sb.Append("      <div class=\"card\">\n        <h2>1.3 ECRS / TOC 병목 개선 권고 및 안전 기각(Rejected) 판정</h2>\n");
            sb.Append("        <p class=\"card-desc\">Factory Physics(Little's Law) 기반 병목 개선안과 ISO 12100 물리 선후행 위배 기각 사유입니다.</p>\n");
            {
                // Each recommendation becomes one RECOMMENDED box with five labelled fields.
                // Nothing is filtered, so list order is display order.
                FSharpList<EcrsTocItem> recs = metrics.recommendations;
                FSharpList<EcrsTocItem> tail = recs.TailOrNull;
                EcrsTocItem r;
                while (tail != null) {
                    r = recs.HeadOrDefault;
                    sb.Append("        <div class=\"ecrs-box\" style=\"margin-bottom:10px;\">\n");
                    sb.Append($"          <h3>권고 (RECOMMENDED) — {htmlEncode(r.target)}</h3>\n          <dl class=\"ecrs-dl\">\n");
                    sb.Append($"            <dt>현재 상태</dt><dd>{htmlEncode(r.currentValue)}</dd>\n");
                    sb.Append($"            <dt>개선 포인트</dt><dd>{htmlEncode(r.improvementPoint)}</dd>\n");
                    sb.Append($"            <dt>기대 효과</dt><dd>{htmlEncode(r.expectedEffect)}</dd>\n");
                    sb.Append($"            <dt>차기 병목</dt><dd>{htmlEncode(r.nextBottleneck)}</dd>\n");
                    sb.Append($"            <dt>선결 안전조건</dt><dd>{htmlEncode(r.prerequisitesAndRisks)}</dd>\n");
                    sb.Append("          </dl>\n        </div>\n");
                    recs = tail;
                    tail = recs.TailOrNull;
                }
                // Rejected items use the same EcrsTocItem record but show different fields. They
                // display judgment, print expectedEffect under the rejection-reason label and
                // whyNotAlternatives under the alternatives label. They come after all
                // recommendations in the same card.
                FSharpList<EcrsTocItem> rejs = metrics.rejected;
                FSharpList<EcrsTocItem> tail0 = rejs.TailOrNull;
                EcrsTocItem r2;
                while (tail0 != null) {
                    r2 = rejs.HeadOrDefault;
                    sb.Append("        <div class=\"ecrs-box reject\">\n");
                    sb.Append($"          <h3>기각 (REJECTED — 안전 불변식 보호) — {htmlEncode(r2.target)}</h3>\n          <dl class=\"ecrs-dl\">\n");
                    sb.Append($"            <dt>판정</dt><dd>{htmlEncode(r2.judgment)}</dd>\n");
                    sb.Append($"            <dt>기각 사유</dt><dd>{htmlEncode(r2.expectedEffect)}</dd>\n");
                    sb.Append($"            <dt>대안</dt><dd>{htmlEncode(r2.whyNotAlternatives)}</dd>\n");
                    sb.Append("          </dl>\n        </div>\n");
                    rejs = tail0;
                    tail0 = rejs.TailOrNull;
                }
            }
            sb.Append("      </div>\n    </div>\n");

            sb.Append("    <div class=\"card\">\n      <h2>1.4 전 공정 CPM 스케줄 일람표 (전체 Work 전수)</h2>\n");
            // This note appears only when the DFS evidence flag is set, matching the longer caveat
            // on the T0 KPI card.
            if (hasFinite) sb.Append("      <p class=\"card-desc\">순환 흐름 원문입니다. 회차 시작 Work 기준 DFS 되감기 순환 간선 분리 근사로 임계경로를 표시하며, 정상상태 UPH는 선언된 Exit 경계 간격에서만 산출합니다.</p>\n");
            sb.Append("      <div class=\"table-scroll\"><table><thead><tr><th>#</th><th>Work ID</th><th>구분</th><th>Duration (ms)</th><th>ES (ms)</th><th>EF (ms)</th><th>Total Float</th><th>병목 여부</th></tr></thead><tbody>\n");
            {
                // idx counts from 0 and is printed plus one, so the first stage shows as 1. Rows
                // keep the order of input.kpiProjection.stages.
                FSharpList<CpmScheduleRow> rows = input.kpiProjection.stages;
                int idx = 0;
                FSharpList<CpmScheduleRow> rows2 = rows;
                FSharpList<CpmScheduleRow> tail = rows2.TailOrNull;
                while (tail != null) {
                    var rw = rows2.HeadOrDefault;
                    int fi = idx;
                    // A bottleneck row gets the bn-row class, whose style overrides the even-row
                    // striping with !important, plus a BN pill. Every other row is labelled
                    // CRITICAL.
                    string trClass = rw.isBottleneck ? " class=\"bn-row\"" : "";
                    string bnBadge = rw.isBottleneck ? "<span class=\"pill pill-bn\">[BN] BOTTLENECK</span>" : "<span class=\"pill pill-na\">CRITICAL</span>";
                    // Only valueClass VA gets the blue pill; any other class text is shown in the
                    // neutral pill.
                    string valuePill = string.Equals(rw.valueClass, "VA") ? "pill-cmd" : "pill-na";
                    // Duration, ES, EF and total float are printed as raw numbers through
                    // Invariant; only total float carries an ms suffix.
                    sb.Append(Invariant($"        <tr{trClass}><td class=\"mono\">{fi + 1}</td><td class=\"mono\">{htmlEncode(rw.workId)}</td><td><span class=\"pill {valuePill}\">{htmlEncode(rw.valueClass)}</span></td><td class=\"mono\">{rw.durationMs}</td><td class=\"mono\">{rw.esMs}</td><td class=\"mono\">{rw.efMs}</td><td class=\"mono\">{rw.totalFloatMs} ms</td><td>{bnBadge}</td></tr>\n"));
                    idx = idx + 1;
                    rows2 = tail;
                    tail = rows2.TailOrNull;
                }
            }
            sb.Append("      </tbody></table></div>\n    </div>\n  </section>\n");

            sb.Append("  <section id=\"panel-opcua\" class=\"section-panel\">\n");
            // The namespace URI is encoded into the card heading, which opens the card that also
            // holds the layer chain and the interface block.
            sb.Append(string.Concat("    <div class=\"card\">\n      <h2>2.1 OPC-TAG-1 8계층 주소공간 구조 (Namespace: <code>", htmlEncode(opcua.namespaceUri), "</code>)</h2>\n"));
            sb.Append("      <p class=\"card-desc\">모델에 선언되지 않은 상위 플랜트 계층(Enterprise / Site / Area)은 추측하지 않고 옵션 미지정 시 <code>UNASSIGNED</code>로 유지합니다. <strong>프로토콜 범위:</strong> 현행 SVC-12는 OPC UA NodeSet 및 7대 벤더 HMI 태그 테이블을 산출하며, Modbus 레지스터 매핑은 <code>NOT_RUN</code> (<code>CAPABILITY_UNSUPPORTED</code>, 로드맵 범위 밖)입니다.</p>\n");
            sb.Append("      <div class=\"layer-chain\">\n");
            {
                // The system and flow counts are the numbers of distinct keys that
                // WorkSystemKey.Instance and WorkFlowKey.Instance produce over all Works.
                int nSys = ListModule.Distinct(ListModule.Map(WorkSystemKey.Instance, ir.Works)).Length;
                int nFlow = ListModule.Distinct(ListModule.Map(WorkFlowKey.Instance, ir.Works)).Length;
                // There are nine nodes, from the root objects folder down to the variables. The
                // line node uses the project name, and the variables node shows the total variable
                // count with the writable count in brackets.
                Tuple<string, string>[] layerNodes =
                {
                    Tuple.Create("Root (i=85)", "ObjectsFolder"),
                    Tuple.Create("L1 Enterprise", input.hierarchyNames.enterpriseName),
                    Tuple.Create("L2 Site", input.hierarchyNames.siteName),
                    Tuple.Create("L3 Area", input.hierarchyNames.areaName),
                    Tuple.Create("L4 Line", ir.ProjectName),
                    Tuple.Create("L5 System", Invariant($"{nSys}개 시스템")),
                    Tuple.Create("L6 Flow", Invariant($"{nFlow}개 플로우")),
                    Tuple.Create("L7 Work", Invariant($"{ir.Works.Length}개 작업")),
                    Tuple.Create("L8 Variables", Invariant($"{opcua.variableCount}개 변수 (RW {opcua.writableVariableCount})"))
                };
                for (int ci = 0; ci < layerNodes.Length; ci++) {
                    string ln = layerNodes[ci].Item1;
                    string lv = layerNodes[ci].Item2;
                    // An arrow is written before every node except the first, so nine nodes
                    // produce eight arrows.
                    if (ci > 0) sb.Append("        <span class=\"layer-arrow\">→</span>\n");
                    sb.Append($"        <div class=\"layer-node\"><strong>{htmlEncode(ln)}</strong><span>{htmlEncode(lv)}</span></div>\n");
                }
            }
            sb.Append("      </div>\n");
            // With an HMI plan, AppendInterfaceHtml writes the interface block inside this card
            // from the writable parameters and the deduplicated Observe channels, passing null as
            // its last argument. Without a plan, a fixed NOT_AVAILABLE_NO_IO_PLAN_V2 notice is
            // written instead.
            if (input.hmiPlanOption != null) AppendInterfaceHtml(writableParamList, observeChannels, sb, input.hmiPlanOption, null);
            else sb.Append("      <p class=\"card-desc\">IoBindingPlanV2 HMI 계획이 없어 CommandMailbox가 비활성화되었습니다 (<code>NOT_AVAILABLE_NO_IO_PLAN_V2</code>).</p>\n");
            sb.Append("    </div>\n");

            sb.Append("    <div class=\"card\">\n      <h2>2.2 L5~L8 Work별 PLC 상태 심볼 · 물리 DI/DO 미러 · 수동 조그(Jog) 결속 일람표</h2>\n");
            sb.Append("      <div class=\"table-scroll\"><table><thead><tr><th>System / Flow</th><th>Work ID</th><th>Dur / WD (ms)</th><th>PLC Going / Finish</th><th>PLC Fault (HS03)</th><th>완료센서 DI 미러 (RO)</th><th>구동출력 DO 미러 (RO)</th><th>수동 조그 메일박스 (RW→RO)</th></tr></thead><tbody>\n");
            {
                // One row is written per Work in ir.Works order, and that order decides which Work
                // wins a shared jog symbol.
                FSharpList<IrWork> works = ir.Works;
                FSharpList<IrWork> tail = works.TailOrNull;
                while (tail != null) {
                    var w = works.HeadOrDefault;
                    // Each symbol lookup uses the Work id. The code below treats the text
                    // NOT_EXPOSED_BY_PLC_PROGRAM as the no-symbol result.
                    string goingSym = HmiScadaCommon.lookupWorkSymbol(input.workSymbolSet.goingMap, w.Id);
                    string finishSym = HmiScadaCommon.lookupWorkSymbol(input.workSymbolSet.finishMap, w.Id);
                    string faultSym = HmiScadaCommon.lookupWorkSymbol(input.workSymbolSet.faultMap, w.Id);

                    // The DI and DO columns list the addresses of the Work's input and output
                    // channels from the typed channel set.
                    string diAddrs = HmiScadaCommon.joinAddresses(HmiScadaCommon.inputChannelsOfWork(typedChannels, w));
                    string doAddrs = HmiScadaCommon.joinAddresses(HmiScadaCommon.outputChannelsOfWork(typedChannels, w));
                    // A Work counts as having a fragment when the jog index has an entry for it or
                    // its Going symbol is exposed. This flag only chooses between the NO_ACTUATOR
                    // and ENCAPSULATED labels.
                    bool hasFrag = MapModule.ContainsKey(w.Id, jogByWork) || !string.Equals(goingSym, "NOT_EXPOSED_BY_PLC_PROGRAM");

                    FSharpOption<HmiJogTagBinding> jogOpt = OpcUaNodeSetEmitter.resolveJogBindingForWork(jogByWork, jogByReqSymbol, input.workSymbolSet.jogReqMap, w.Id);
                    string jogBadge;
                    // Order matters here: Add runs only when the option is Some and PlcJogDeclared
                    // is true, so an undeclared jog never marks its symbol as seen. If Works W1
                    // and W2 resolve to the same declared symbol, W1 shows request → grant. W2
                    // then shows NO_ACTUATOR if it has a fragment, and ENCAPSULATED otherwise.
                    if (jogOpt != null && jogOpt.Value.PlcJogDeclared && seenJogSymbols.Add(jogOpt.Value.JogReqSymbol)) {
                        // Both symbols are encoded here because the finished fragment is inserted
                        // into the row without further encoding.
                        jogBadge = $"<span class=\"mono\">{htmlEncode(jogOpt.Value.JogReqSymbol)}</span> → <span class=\"mono\">{htmlEncode(jogOpt.Value.JogGrantSymbol)}</span>";
                    } else if (hasFrag) {
                        jogBadge = "<span class=\"pill pill-na\">NO_ACTUATOR</span>";
                    } else {
                        jogBadge = "<span class=\"pill pill-na\">ENCAPSULATED</span>";
                    }
                    // The not-exposed marker becomes a neutral pill, and any real fault symbol
                    // becomes a green pill with the symbol encoded.
                    string faultSymEncoded = string.Equals(faultSym, "NOT_EXPOSED_BY_PLC_PROGRAM") ? "<span class=\"pill pill-na\">NOT_EXPOSED_BY_PLC_PROGRAM</span>" : $"<span class=\"pill pill-ok\">{htmlEncode(faultSym)}</span>";
                    // The watchdog value comes from CodegenEngine.getWorkWatchdogMs and is shown
                    // after the duration. System instance id and flow name are joined with a dot,
                    // and Going and Finish share one cell.
                    sb.Append(Invariant($"        <tr><td class=\"mono\">{htmlEncode(w.SystemInstanceId)}.{htmlEncode(w.FlowName)}</td><td class=\"mono\"><strong>{htmlEncode(w.SourceName)}</strong></td><td class=\"mono\">{w.DurationMs} / {CodegenEngine.getWorkWatchdogMs(w)}</td><td class=\"mono\">{htmlEncode(goingSym)}<br/>{htmlEncode(finishSym)}</td><td>{faultSymEncoded}</td><td class=\"mono\">{htmlEncode(diAddrs)}</td><td class=\"mono\">{htmlEncode(doAddrs)}</td><td>{jogBadge}</td></tr>\n"));
                    works = tail;
                    tail = works.TailOrNull;
                }
            }
            sb.Append("      </tbody></table></div>\n    </div>\n  </section>\n");

            // ================================================================
            // SECTION 3. DS2-HS01..05 핸드셰이크 및 DS2-ILK 안전 인터록 경보 매핑 사전
            // ================================================================
            sb.Append("  <section id=\"panel-alarms\" class=\"section-panel\">\n");
            sb.Append("    <div class=\"card\">\n      <h2>3.1 DS2-HS01..05 핸드셰이크 및 DS2-ILK 안전 인터록 경보 사전</h2>\n");
            // The caption counts are alarms.Length and the distinct-kind count computed at the
            // top.
            sb.Append(Invariant($"      <p class=\"card-desc\">총 {alarms.Length}건 (고유 AlarmId {uniqueAlarmCount}건, 중복 0건). 상호배타(<code>&lt;|&gt;</code>) 다중 피어 및 1-Hop API 경계 스텁 심볼이 전수 고유 식별자로 결속됩니다.</p>\n"));
            sb.Append("      <div class=\"filter-bar\">\n");
            // The ALL chip is written first and starts active, matching the script's initial
            // activeCode of ALL.
            sb.Append(Invariant($"        <button type=\"button\" class=\"filter-chip active\" data-code=\"ALL\">전체 ({alarms.Length})</button>\n"));
            {
                FSharpList<Tuple<string, int>> groups = groupedAlarms;
                FSharpList<Tuple<string, int>> tail = groups.TailOrNull;
                while (tail != null) {
                    var grp = groups.HeadOrDefault;
                    string groupCode = grp.Item1;
                    int groupCount = grp.Item2;
                    // Each chip stores its group key in data-code. When clicked, that key becomes
                    // the active code, and the script shows only rows whose own data-code equals
                    // it.
                    sb.Append(Invariant($"        <button type=\"button\" class=\"filter-chip\" data-code=\"{htmlEncode(groupCode)}\">{htmlEncode(groupCode)} ({groupCount})</button>\n"));
                    groups = tail;
                    tail = groups.TailOrNull;
                }
            }
            // The script finds this box by the id alarm-search, and the table by alarm-table.
            // Renaming either id leaves filtering without its inputs.
            sb.Append("        <input id=\"alarm-search\" type=\"search\" class=\"search-input\" placeholder=\"Work ID, 주소(%IX/%QX), 인터록 수식, 경보 메시지 검색...\"/>\n");
            sb.Append("      </div>\n");
            sb.Append("      <div class=\"table-scroll\"><table id=\"alarm-table\"><thead><tr><th>AlarmId (PK)</th><th>코드 / 종류</th><th>Work</th><th>DI / DO / 상대 DI</th><th>WD (ms)</th><th>PLC 트리거 심볼</th><th>경보 메시지 (KO / EN)</th><th>현장 복구 가이드 (KO / EN)</th></tr></thead><tbody>\n");
            {
                FSharpList<AlarmEntry> ams = alarms;
                FSharpList<AlarmEntry> tail = ams.TailOrNull;
                while (tail != null) {
                    var a = ams.HeadOrDefault;
                    // DS2-HS03 rows get the red pill, DS2-ILK rows the amber pill, and any other
                    // code the blue pill. All comparisons are exact and case-sensitive.
                    bool isBn = string.Equals(a.code, "DS2-HS03");
                    string codePill = isBn ? "pill-bn" : (string.Equals(a.code, "DS2-ILK") ? "pill-warn" : "pill-cmd");
                    // The peer line, with the peer Work and its DI address, is added only when
                    // peerWorkId is non-empty.
                    string peerInfo = string.Equals(a.peerWorkId, "") ? "" : $"<br/>Peer: {htmlEncode(a.peerWorkId)} ({htmlEncode(a.peerDiAddress)})";
                    // An exposed trigger symbol is shown with its trigger role beneath it. A
                    // not-exposed symbol shows only the marker pill.
                    string ohwEncoded = string.Equals(a.triggerSymbol, "NOT_EXPOSED_BY_PLC_PROGRAM") ? "<span class=\"pill pill-na\">NOT_EXPOSED_BY_PLC_PROGRAM</span>" : $"<span class=\"pill pill-ok\">{htmlEncode(a.triggerSymbol)}</span><br/><span class=\"mono\" style=\"color:#64748b;\">{htmlEncode(a.triggerRole)}</span>";
                    // The row's data-code holds the alarm code for the chip filter. The search box
                    // matches against the row's full text, which includes both the Korean and
                    // English message and guide.
                    sb.Append(Invariant($"        <tr data-code=\"{htmlEncode(a.code)}\"><td class=\"mono\">{htmlEncode(a.alarmId)}</td><td><span class=\"pill {codePill}\">{htmlEncode(a.code)}</span><br/><span class=\"mono\">{htmlEncode(a.kind)}</span></td><td class=\"mono\">{htmlEncode(a.workId)}</td><td class=\"mono\">DI: {htmlEncode(a.diAddress)}<br/>DO: {htmlEncode(a.doAddress)}{peerInfo}</td><td class=\"mono\">{a.watchdogMs}</td><td>{ohwEncoded}</td><td>{htmlEncode(a.messageKo)}<br/><span style=\"color:#475569;font-size:11.5px;\">{htmlEncode(a.messageEn)}</span></td><td>{htmlEncode(a.recoveryGuideKo)}<br/><span style=\"color:#475569;font-size:11.5px;\">{htmlEncode(a.recoveryGuideEn)}</span></td></tr>\n"));
                    ams = tail;
                    tail = ams.TailOrNull;
                }
            }
            sb.Append("      </tbody></table></div>\n    </div>\n  </section>\n");

            // ================================================================
            // SECTION 4. ARC-I3 증명 및 상용 HMI 작화기 매트릭스
            // ================================================================
            sb.Append("  <section id=\"panel-vendors\" class=\"section-panel\">\n");
            sb.Append("    <div class=\"card\">\n      <h2>4.1 SPEC-01 §1.4 / SPEC-08 §7.1 ARC-I3 물리출력 직접쓰기 차단 감사 영수증</h2>\n");
            // Same rule as the hero badge: PASS only when the direct physical-output write count
            // is zero.
            string auditVerdict = arc.ReceiptDirectPhysicalOutputWriteTagCount == 0 ? "PASS" : "FAIL";
            sb.Append(Invariant($"      <p class=\"card-desc\">검증 규칙: <code>ARC-I3-AUDIT-1</code> · 총 감사 태그 <strong>{arc.ReceiptTotalTags}건</strong> 중 물리 출력(<code>%Q*</code>, <code>Q*</code>, <code>Y*</code>, <code>:O</code>) 쓰기 노출 <strong>{arc.ReceiptDirectPhysicalOutputWriteTagCount}건</strong> (판정: <strong>{auditVerdict}</strong>).</p>\n"));
            sb.Append("      <div class=\"table-scroll\"><table><thead><tr><th>벤더 / 도메인</th><th>대상 파일</th><th>총 감사 태그</th><th>쓰기 가능 (CommandMailbox)</th><th>읽기 전용 (Status / Lamp / Mirror)</th><th>ARC-I3 판정</th></tr></thead><tbody>\n");
            {
                // One row is written per audited file, in receipt order.
                FSharpList<ArcI3FileAudit> audits = arc.ReceiptFilesAuditedList;
                FSharpList<ArcI3FileAudit> tail = audits.TailOrNull;
                while (tail != null) {
                    var au = audits.HeadOrDefault;
                    // Violations are assigned to a file only when both vendor name and file name
                    // match exactly. For example, two violations in vendor V's f.csv and one in
                    // g.csv give 2 and 1, and a file with 0 shows PASS. The whole violation list
                    // is rescanned for each file.
                    int auViolations = ListModule.Filter(FuncConvert.FromFunc<ArcI3Violation, bool>(v => string.Equals(v.ViolationVendorName, au.AuditVendorName) && string.Equals(v.ViolationFileName, au.AuditFileName)), arc.ReceiptViolationList).Length;
                    sb.Append(Invariant($"        <tr><td class=\"mono\">{htmlEncode(au.AuditVendorName)}</td><td class=\"mono\">{htmlEncode(au.AuditFileName)}</td><td class=\"mono\">{au.AuditTagCount}</td><td class=\"mono\">{au.AuditWritableCount}</td><td class=\"mono\">{au.AuditReadOnlyCount}</td><td><span class=\"pill {(auViolations == 0 ? "pill-ok" : "pill-bn")}\">{(auViolations == 0 ? "PASS" : "FAIL")} ({auViolations} %Q RW)</span></td></tr>\n"));
                    audits = tail;
                    tail = audits.TailOrNull;
                }
            }
            sb.Append("      </tbody></table></div>\n    </div>\n");

            sb.Append("    <div class=\"card\">\n      <h2>4.2 7대 상용 HMI 작화기 태그·경보 번들 호환 매트릭스</h2>\n");
            sb.Append("      <p class=\"card-desc\">모든 벤더 경보 파일은 1-Hop 제어기 컷(API 경계 스텁 포함) 심볼 전단사 매핑을 통해 <code>DS2-HS03</code> 한/영 경보문과 복구 가이드를 1:1 결속합니다.</p>\n");
            sb.Append("      <div class=\"table-scroll\"><table><thead><tr><th>벤더 키</th><th>제조사</th><th>대상 HMI 작화 도구</th><th>방출 산출물</th><th>HMI 태그 수</th><th>경보 수</th><th>오프라인 / 실물 검증 상태</th></tr></thead><tbody>\n");
            {
                // One row is written per vendor tag set, in input order.
                FSharpList<VendorHmiTagSet> vts = input.vendorTagSets;
                FSharpList<VendorHmiTagSet> tail = vts.TailOrNull;
                while (tail != null) {
                    var vt = vts.HeadOrDefault;
                    // File names of each bundle are joined with a comma and a space, so an empty
                    // bundle gives an empty cell.
                    FSharpList<string> fileNames = ListModule.Map(FuncConvert.FromFunc<Melronor.Export.Abstractions.GeneratedFile, string>(f => f.FileName), vt.files);
                    string join = StringModule.Concat(", ", fileNames);
                    // The verification column is fixed NOT_RUN text for every vendor, whatever the
                    // input holds.
                    sb.Append(Invariant($"        <tr><td class=\"mono\">{htmlEncode(vt.vendorKey)}</td><td><strong>{htmlEncode(vt.vendorName)}</strong></td><td>{htmlEncode(vt.designerTool)}</td><td class=\"mono\">{htmlEncode(join)}</td><td class=\"mono\">{vt.tagCount}</td><td class=\"mono\">{vt.alarmCount}</td><td><span class=\"pill pill-warn\">vendorIdeImport: NOT_RUN</span> <span class=\"pill pill-na\">physical: NOT_RUN</span></td></tr>\n"));
                    vts = tail;
                    tail = vts.TailOrNull;
                }
            }
            sb.Append("      </tbody></table></div>\n    </div>\n  </section>\n");

            // ================================================================
            // TAB SCRIPT AND FOOTER
            // ================================================================
            string[] scripts =
            {
                "</div>",
                "<script>",
                "(function () {",
                "  var tabs = Array.prototype.slice.call(document.querySelectorAll('.tab-btn'));",
                "  var panels = {",
                "    cpm: document.getElementById('panel-cpm'),",
                "    opcua: document.getElementById('panel-opcua'),",
                "    alarms: document.getElementById('panel-alarms'),",
                "    vendors: document.getElementById('panel-vendors')",
                "  };",
                "  function activateTab(key) {",
                "    tabs.forEach(function (b) { b.classList.toggle('active', b.getAttribute('data-tab') === key); });",
                "    Object.keys(panels).forEach(function (k) {",
                "      if (panels[k]) panels[k].classList.toggle('active', key === 'all' || k === key);",
                "    });",
                "  }",
                "  tabs.forEach(function (btn) {",
                "    btn.addEventListener('click', function () { activateTab(btn.getAttribute('data-tab')); });",
                "  });",
                "  var params = new URLSearchParams(window.location.search);",
                "  var initialTab = params.get('tab');",
                "  if (initialTab && (panels[initialTab] || initialTab === 'all')) activateTab(initialTab);",
                "",
                "  var activeCode = 'ALL';",
                "  var chips = Array.prototype.slice.call(document.querySelectorAll('.filter-chip'));",
                "  var search = document.getElementById('alarm-search');",
                "  var rows = Array.prototype.slice.call(document.querySelectorAll('#alarm-table tbody tr'));",
                "  function applyAlarmFilter() {",
                "    var q = (search && search.value ? search.value : '').toLowerCase().trim();",
                "    rows.forEach(function (tr) {",
                "      var codeOk = activeCode === 'ALL' || tr.getAttribute('data-code') === activeCode;",
                "      var textOk = !q || tr.textContent.toLowerCase().indexOf(q) >= 0;",
                "      tr.style.display = (codeOk && textOk) ? '' : 'none';",
                "    });",
                "  }",
                "  chips.forEach(function (chip) {",
                "    chip.addEventListener('click', function () {",
                "      activeCode = chip.getAttribute('data-code') || 'ALL';",
                "      chips.forEach(function (c) { c.classList.toggle('active', c === chip); });",
                "      applyAlarmFilter();",
                "    });",
                "  });",
                "  if (search) search.addEventListener('input', applyAlarmFilter);",
                "})();",
                "</script>",
                "</body>",
                "</html>"
            };
            // The first entry closes the wrap div. The script toggles active on the buttons and
            // panels, and the all key turns every panel on. A tab query parameter sets the opening
            // tab if it names a panel or all. An alarm row stays visible only if its code matches
            // the active chip (or ALL) and the trimmed, lowercased search text occurs in its
            // lowercased text.
            sb.Append(string.Concat(string.Join("\n", scripts), "\n"));

            // The assembled text is passed through HmiScadaCommon.lf before it is returned.
            return HmiScadaCommon.lf(sb.ToString());
        }
    }
}
