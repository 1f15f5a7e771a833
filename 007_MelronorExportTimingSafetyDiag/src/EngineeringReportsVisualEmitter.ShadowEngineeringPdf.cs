/*
 * Renders the shadow duration diagnostics report as a PDF: one cover page with KPI cards and a
 * ranked bullet chart, followed by section sheets that hold a full per-work statistics table.
 * Per-work values come from the report's "works" array. The CPM analysis of the IR supplies the
 * w_crit durations and the critical-path set, which drive the ranking and the critical-anomaly
 * count. The section table is built and measured before the first page starts, because the title
 * block needs the total sheet count. After all drawing, Iso7200PdfWriter.verifyStructure checks
 * the bytes, and a failed check throws instead of returning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// Returns the finished PDF bytes. Options supply the language and paper, the report supplies
    /// the evidence class, pre-fault ratio, works and raw observations, and sealDigest is passed
    /// through to the title block.
    /// </summary>
    public static byte[] shadowEngineeringPdf(ControlProjectIr ir, JsonObject options, JsonObject report, string sealDigest)
    {
        // Language defaults to "ko" when options has none. The headers switch below matches only
        // "ko", "de" and "ja" and falls back to English for anything else.
        var lng = normalizeLang(EngineeringCommon.getText(options, "language", "ko"));
        // Item1 is the paper handed to PdfDocument, and Item2 widens the chart's label and value
        // columns further down.
        var paper = resolvePaper(options, "A3");
        var p = paper.Item1;
        var paperNote = paper.Item2;
        var doc = new PdfDocument(p, PdfFontPolicy.EmbeddedOnly);
        doc.Language = lng;
        var w = doc.PageWidth;
        var h = doc.PageHeight;
        const double margin = 26;
        var cw = w - 2 * margin;
        var title = lang(lng, "섀도우 동작시간 진단 및 잔여수명(RUC) 보고서", "SHADOW-DAUERDIAGNOSE & RUC-RESTLAUFZEITBERICHT", "シャドウ動作時間診断・残余寿命(RUC)レポート", "SHADOW DURATION DIAGNOSTICS & RUC REPORT");
        PdfTitleBlock tb = buildTitleBlock(ir, options, title, "SHADOW", jStr(report, "sourceHash", ""), sealDigest, "ms");
        var ec = jStr(report, "evidenceClass", "NOT_RUN");
        // Used whenever a work has no thresholdMs: the threshold becomes watchdog × ratio, e.g.
        // 1000 ms × 0.85 = 850 ms.
        double preRatio = jFloatOrNull(report, "preFaultRatio") ?? 0.85;
        var works = jObjs(report["works"]);
        var raw = jObjs(report["rawObservations"]);
        // The CPM run gets an empty duration override map.
        var cpmA = CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);
        // When the CPM analysis fails, cSet and wMap are empty, so no work counts as critical and
        // the critical-anomaly card shows 0.
        HashSet<string> cSet = cpmA.IsOk ? new HashSet<string>(cpmA.ResultValue.Cpm2.CriticalWorkIds, StringComparer.Ordinal) : new HashSet<string>(StringComparer.Ordinal);
        // Negative CPM durations are clamped to zero before they become w_crit values.
        var wMap = cpmA.IsOk ? MapModule.OfSeq(cpmA.ResultValue.Cpm2.Rows.Select(row => Tuple.Create(row.WorkId, Math.Max(0.0, row.DurationMs)))) : MapModule.Empty<string, double>();
        Dictionary<string, IrWork> wById = ir.Works.ToDictionary(ww => ww.Id, StringComparer.Ordinal);
        // Clamped to at least 1 ms so the scan rounding below never divides by zero.
        double sp = Math.Max(1, ir.ScanPeriodMs);

        var sectionTitle = lang(lng, "섹션 2 — Work별 동작시간 통계 · 드리프트 · 잔여수명(RUC) · 교정 제안", "Abschnitt 2 — Work-Dauerstatistik, Drift, RUC & Kalibrierungsvorschläge", "セクション 2 — Work 別動作時間統計・ドリフト・残余寿命(RUC)・較正提案", "Section 2 — Per-Work Duration Statistics, Drift, RUC & Calibration Proposals");
        var fin = lang(lng,
            $"evidenceClass = {ec} · 교정안은 실측 p50을 스캔 주기({sp} ms)로 올림 제시하며 원문을 자동 수정하지 않음 · physicalAcceptance = NOT_RUN",
            $"evidenceClass = {ec} · Vorschläge runden p50 auf Zykluszeit ({sp} ms) auf, ohne Quelltextänderung · physicalAcceptance = NOT_RUN",
            $"evidenceClass = {ec} · 較正案は実測 p50 をスキャン周期({sp} ms)へ切上げ提示(原典自動書換なし) · physicalAcceptance = NOT_RUN",
            $"evidenceClass = {ec} · Proposals round measured p50 up to scan ({sp} ms) and never mutate source · physicalAcceptance = NOT_RUN");
        var headers = lng switch
        {
            "ko" => ListModule.OfArray(new[] { "완전수식 Work ID", "모드", "w_crit", "상태", "표본/고장", "공칭(ms)", "WD (ms)", "p50 (ms)", "p95 (ms)", "스캔p95", "기울기", "R2", "RUC", "교정안" }),
            "de" => ListModule.OfArray(new[] { "Qualifizierte Work ID", "Modus", "w_crit", "Status", "N / Fehl.", "Nom (ms)", "WD (ms)", "p50 (ms)", "p95 (ms)", "Scan-p95", "Steigung", "R2", "RUC", "Vorschlag" }),
            "ja" => ListModule.OfArray(new[] { "完全修飾 Work ID", "モード", "w_crit", "状態", "標本/故障", "公称(ms)", "WD (ms)", "p50 (ms)", "p95 (ms)", "量子p95", "傾き", "R2", "RUC", "較正案" }),
            _    => ListModule.OfArray(new[] { "Qualified Work ID", "Mode", "w_crit", "Status", "N / Fault", "Nom (ms)", "WD (ms)", "p50 (ms)", "p95 (ms)", "Scan-p95", "Slope", "R2", "RUC", "Proposal" })
        };
        // The 14 column widths line up with the 14 headers and the 14 cells built per work, so
        // changing one of these lists means changing all three.
        var sectionTable = new PdfSectionTable(
            sectionTitle,
            fin,
            headers,
            ListModule.OfArray(new[] { 22, 7, 6.5, 14, 7, 7.5, 6.5, 6.5, 6.5, 7, 7, 5.5, 6.5, 7 }),
            ListModule.OfSeq(works.Select(wk =>
            {
                string wid = jStr(wk, "qualifiedId", jStr(wk, "workId", ""));
                // agt pairs this work with its CPM w_crit. Both the table and the chart use the same
                // lookup, so the two always show the same values.
                var (wc, _) = agt(wMap, wk);
                // The watchdog defaults to 1000 ms and is raised to at least 10 ms. The chart code
                // repeats this rule so both views agree.
                double W = Math.Max(10, GetJsonInt(wk, "watchdogMs", 1000));
                double? th = jFloatOrNull(wk, "thresholdMs");
                var thv = th ?? W * preRatio;
                var p5 = jFloatOrNull(wk, "p50Ms");
                var p95 = jFloatOrNull(wk, "p95Ms");
                // Scan-p95 rounds p95 up to a whole number of scans, e.g. p95 23.4 ms with sp 10
                // ms gives 30.0. RUC is the threshold minus p95, e.g. 850 − 700 = 150 ms. A
                // missing p95 counts as 0, so RUC then equals the threshold, while the p50 and p95
                // cells print NOT_RUN.
                return ListModule.OfArray(new[]
                {
                    wid,
                    jStr(wk, "executionMode", "fixed"),
                    wc.ToString(CultureInfo.InvariantCulture),
                    jStr(wk, "status", "NOT_RUN"),
                    $"{GetJsonInt(wk, "sampleCount", 0)} / {GetJsonInt(wk, "faultCount", 0)}",
                    FormatOneDecimal(GetJsonInt(wk, "nominalDurationMs", 0)),
                    FormatOneDecimal(W),
                    p5 is { } pv1 ? FormatOneDecimal(pv1) : "NOT_RUN",
                    p95 is { } pv2 ? FormatOneDecimal(pv2) : "NOT_RUN",
                    p95 is { } pq ? FormatOneDecimal(Math.Ceiling(pq / sp) * sp) : "NOT_RUN",
                    FormatOneDecimal(jFloat(wk, "slopeMsPerCycle")),
                    $"{jFloat(wk, "rSquared"):0.####}",
                    FormatOneDecimal(thv - (p95 ?? 0.0)),
                    proposalOf(wk, ir)
                });
            })));

        // The cover page counts as one sheet. The section sheets are counted first so the title
        // block can print the total before any of them is drawn.
        int sheets = 1 + countSectionSheets(doc, w, h, sectionTable);
        var p1 = doc.BeginPage();
        doc.DrawTitleBlock(tb, p1, sheets);
        // crit matches the critical set on workId only, while the chart labels prefer qualifiedId
        // when present.
        int driftN = works.Count(wk => FaultStatusPredicate.Shared.Invoke(wk)), crit = works.Count(wk => cSet.Contains(jStr(wk, "workId", "")) && FaultStatusPredicate.Shared.Invoke(wk));
        // The chart box spans from y = 156 up to 124 points below the top edge.
        var chartTop = h - 124;
        var chartH = chartTop - 156;
        var rowH = 17.5;
        // 46 points of the box are reserved for the chart title and legend. For example, h = 800
        // gives chartH 520 and floor(474 / 17.5) = 27 rows, and the count is never fewer than 1.
        var maxShow = Math.Max(1, (int)Math.Floor((chartH - 46) / rowH));
        var ranked = works.OrderBy(wk =>
        {
            string wid = jStr(wk, "qualifiedId", jStr(wk, "workId", ""));
            var (wc, _) = agt(wMap, wk);
            bool bKey = cSet.Contains(jStr(wk, "workId", ""));
            bool anom = FaultStatusPredicate.Shared.Invoke(wk);
            var p95v = jFloatOrNull(wk, "p95Ms");
            var tv = jFloatOrNull(wk, "thresholdMs");
            var W = Math.Max(10, GetJsonInt(wk, "watchdogMs", 1000));
            var thv = tv is { } t0 ? t0 : W * preRatio;
            // Overshoot example: p95 900 ms against a threshold of 850 ms gives 50, and negating
            // it makes larger overshoots sort first.
            double overshoot = p95v is { } pv ? pv - thv : 0;
            // Sort key order: critical-path works first, then anomalies (DRIFT, PRE_FAULT,
            // FAULT_OBSERVED or FAULT_ONLY), then the largest p95 overshoot of the threshold. The
            // work id breaks ties so the order is the same on every run. A missing p95 counts as
            // zero overshoot.
            return (bKey ? 0 : 1, anom ? 0 : 1, -overshoot, wid);
        }).Take(maxShow).ToList();
        string title0 = lang(lng, "SVC-18 섀도우 동작시간 진단 및 잔여수명(RUC) 스크리닝 — " + ir.ProjectName, "SVC-18 SHADOW-DAUERDIAGNOSE & RUC-SCREENING — " + ir.ProjectName, "SVC-18 シャドウ動作時間診断・RUC スクリーニング — " + ir.ProjectName, "SVC-18 SHADOW DURATION DIAGNOSTICS & RUC SCREENING — " + ir.ProjectName);
        var sub = lang(lng,
            $"evidenceClass = {ec}  |  선형 p50/p95 + OLS 추세 + RUC 스크리닝  |  원문 자동 수정 없음  |  physicalAcceptance = NOT_RUN",
            $"evidenceClass = {ec}  |  Lineare p50/p95 + OLS-Trend + RUC-Screening  |  Keine stille Quelltextänderung  |  physicalAcceptance = NOT_RUN",
            $"evidenceClass = {ec}  |  線形 p50/p95 + OLS トレンド + RUC 評価  |  原典自動書換なし  |  physicalAcceptance = NOT_RUN",
            $"evidenceClass = {ec}  |  Linear p50/p95 + OLS trend + RUC screening  |  No silent source mutation  |  physicalAcceptance = NOT_RUN");
        string evidenceTitle = lang(lng, "증거 등급", "NACHWEISKLASSE", "証跡クラス", "EVIDENCE CLASS");
        string evidenceValue = ec;
        string evidenceSub = lang(lng, $"전체 {works.Length}개 Work · 원시 표본 {raw.Length}건", $"{raw.Length} Rohproben über {works.Length} Works", $"全 {works.Length} Work にわたる実測標本 {raw.Length} 件", $"{raw.Length} raw samples across {works.Length} Works");
        // Only the evidence class MEASURED_SOURCE_BOUND gets the green accent. Every other value,
        // including the default NOT_RUN, is amber.
        PdfColor evidenceAccent = ec == "MEASURED_SOURCE_BOUND" ? cGreen : cAmber;
        var driftSub = $"{driftN} Works";
        string driftLabel = lang(lng, "이상 · 드리프트 Work", "DRIFT / VORWARNUNG", "異常・ドリフト検知 Work", "ANOMALY / DRIFT WORKS");
        var criticalValue = $"{crit} Works";
        string criticalLabel = lang(lng, "임계경로 이상 Work", "KRITISCHER-PFAD-WARNUNG", "臨界経路上の異常 Work", "CRITICAL-PATH ANOMALIES");

        // Each card is (label, value, caption, accent colour) as passed to drawKpiCards. The drift
        // and critical cards turn crimson as soon as their count is above zero.
        var cards = ListModule.OfArray(new[]
        {
            Tuple.Create(evidenceTitle, evidenceValue, evidenceSub, evidenceAccent),
            Tuple.Create(driftLabel, driftSub, "DRIFT · PRE_FAULT · FAULT_OBSERVED", driftN > 0 ? cCrimson : cGreen),
            Tuple.Create(criticalLabel, criticalValue, "w_crit = 1 " + lang(lng, "병목 Work", "Engpass-Works", "ボトルネック Work", "bottleneck Works"), crit > 0 ? cCrimson : cGreen),
            Tuple.Create(lang(lng, "스캔 양자화 단위", "SCAN-QUANTISIERUNG", "スキャン量子化単位", "SCAN QUANTIZATION UNIT"), $"{Math.Max(1, ir.ScanPeriodMs)} ms", lang(lng, $"사전고장 임계치 = 워치독의 {FormatOneDecimal(preRatio * 100)}%", $"Vorwarnschwelle = {FormatOneDecimal(preRatio * 100)}% vom Watchdog", $"予兆閾値 = ウォッチドッグの {FormatOneDecimal(preRatio * 100)}%", $"Pre-fault threshold = {FormatOneDecimal(preRatio * 100)}% of Watchdog"), cBlue)
        });

        var shown = ranked;
        // The title switches to the "top N of M" wording only when maxShow cut the ranked list
        // short.
        var barTitle = lang(lng,
            shown.Count < works.Length
                ? $"1. 공칭 / p50 / p95 / 사전고장 / 워치독 불릿 차트 (이상·임계 우선 상위 {shown.Count} / {works.Length}개 Work — 전체는 섹션 2)"
                : $"1. 공칭 / p50 / p95 / 사전고장 / 워치독 불릿 차트 ({shown.Count} Works)",
            shown.Count < works.Length
                ? $"1. Nominal / p50 / p95 / Vorwarnung / Watchdog Bullet-Diagramm (Top {shown.Count} von {works.Length} Works — Alle in Abschnitt 2)"
                : $"1. Nominal / p50 / p95 / Vorwarnung / Watchdog Bullet-Diagramm ({shown.Count} Works)",
            shown.Count < works.Length
                ? $"1. 公称 / p50 / p95 / 予兆閾値 / 監視限界 バレットチャート (優先上位 {shown.Count} / {works.Length} 件 — 全件はセクション 2)"
                : $"1. 公称 / p50 / p95 / 予兆閾値 / 監視限界 バレットチャート ({shown.Count} Works)",
            shown.Count < works.Length
                ? $"1. Nominal / p50 / p95 / Pre-Fault / Watchdog Bullet Chart (Priority Top {shown.Count} of {works.Length} Works — Complete List in Section 2)"
                : $"1. Nominal / p50 / p95 / Pre-Fault / Watchdog Bullet Chart ({shown.Count} Works)");
        var barLegend = lang(lng,
            "범례: [청색 막대 = 공칭(Nominal)]  [남색 막대 = 실측 p50]  [적색 실선 = p95]  [황색 실선 = 사전고장 임계치]  [회색 배경 = 워치독(WD)]",
            "Legende: [Blau = Nominal]  [Dunkelblau = p50]  [Rote Linie = p95]  [Gelbe Linie = Vorwarnung]  [Grau = Watchdog]",
            "凡例: [青 = 公称(Nominal)]  [濃紺 = 実測 p50]  [赤線 = p95]  [黄線 = 予兆閾値]  [灰背景 = ウォッチドッグ]",
            "Legend: [Blue bar = Nominal]  [Navy bar = p50]  [Red line = p95]  [Amber line = Pre-Fault]  [Grey band = Watchdog]");
        // Text is drawn top-down: the title, then the subtitle, then the KPI cards from 62 points
        // below the top.
        doc.DrawTextFittedColored(margin, h - 36, 12.5, 8.5, cw, title0, cNavy);
        doc.DrawTextFittedColored(margin, h - 50, 7, 5, cw, sub, cSlate);
        drawKpiCards(doc, margin, h - 62, cw, cards);
        doc.DrawRect(margin, 156, cw, chartH, 0.5, null);
        doc.DrawTextFittedColored(margin + 10, chartTop - 15, 8.5, 6, cw - 20, barTitle, cNavy);
        doc.DrawTextFittedColored(margin + 10, chartTop - 26.5, 6.1, 4.8, cw - 20, barLegend, cMuted);
        // These are the label column, the right-hand value column and the bar track width, and
        // paperNote widens the two text columns. For example, cw = 1000 without paperNote gives a
        // track of 1000 − 175 − 138 − 30 = 657 points, with 80 as the floor.
        double stW = paperNote ? 260 : 175, wkW = paperNote ? 192 : 138, wtRaw = Math.Max(80, cw - stW - wkW - 30);
        int ix = 0;
        foreach (var wk in shown)
        {
            // Rows step downward by rowH, starting 44 points below the chart top.
            var y = chartTop - 44 - ix * rowH;
            string gid = jStr(wk, "qualifiedId", jStr(wk, "workId", ""));
            var (wCrit, bStatus) = agt(wMap, wk);
            double W = Math.Max(10, GetJsonInt(wk, "watchdogMs", 1000));
            var th = jFloatOrNull(wk, "thresholdMs");
            var thvRun = th ?? W * preRatio;
            var p50 = jFloatOrNull(wk, "p50Ms");
            var p95 = jFloatOrNull(wk, "p95Ms");
            // Each row has its own scale: the largest of watchdog, w_crit and p95, plus 5%
            // headroom, so those marks stay inside the track. For example, W 1000, w_crit 400 and
            // p95 900 give a scale of 1050. With a 657-point track, the watchdog band is then
            // about 625.7 points wide and the p95 line sits at about 563.1.
            double scale = Math.Max(W, Math.Max(wCrit, p95 ?? 0)) * 1.05;
            doc.DrawTextFitted(margin + 10, y, 6.9, 4.9, stW - 8, gid);
            var x0 = margin + 10 + stW;
            // The grey watchdog band is drawn first so the nominal and p50 bars and the lines land
            // on top of it.
            doc.DrawRect(x0, y - 2, W / Math.Max(1, scale) * wtRaw, 9.5, 0.2, FSharpOption<PdfColor>.Some(cZebraFill));
            // The nominal and p50 bars get a minimum width of 2 points so tiny durations stay
            // visible.
            if (wCrit > 0) doc.DrawRect(x0, y - 0.5, Math.Max(2, wCrit / Math.Max(1, scale) * wtRaw), 6.5, 0, FSharpOption<PdfColor>.Some(cBlue));
            if (p50 is { } p50v) doc.DrawRect(x0, y + 1, Math.Max(2, p50v / Math.Max(1, scale) * wtRaw), 3.5, 0, FSharpOption<PdfColor>.Some(cNavy));
            // The p95 line appears only when p95 exists. The amber threshold line is drawn for
            // every row, using the watchdog-ratio fallback when thresholdMs is missing.
            if (p95 is { } p95v) { var xv = x0 + p95v / Math.Max(1, scale) * wtRaw; doc.DrawLine(xv, y - 3, xv, y + 9, 1.4, cCrimson); }
            { var tx = x0 + thvRun / Math.Max(1, scale) * wtRaw; doc.DrawLine(tx, y - 3, tx, y + 9, 0.9, cAmber); }
            // The caption shows measured values only when both p50 and p95 exist. Otherwise it
            // shows agt's second value and marks the row NOT_RUN.
            var bullet = p50 is { } p50b && p95 is { } p95b ? $"p50 {FormatOneDecimal(p50b)} | p95 {FormatOneDecimal(p95b)} | WD {W.ToString("0.###", CultureInfo.InvariantCulture)} ms" : $"nom {bStatus} | WD {W.ToString("0.###", CultureInfo.InvariantCulture)} ms (NOT_RUN)";
            doc.DrawTextFittedColored(x0 + wtRaw + 8, y, 6.4, 4.8, wkW, bullet, cSlate);
            ix++;
        }

        // Section sheets follow the cover page and reuse the same title block and the sheet total
        // computed earlier.
        drawSectionSheets(doc, tb, sheets, sectionTable);
        var bytes = doc.ToBytes();
        // verifyStructure parses the written bytes back. On error the export fails with an
        // EXPORT-E500_PDF_STRUCTURE message rather than returning the bytes.
        var verified = Iso7200PdfWriter.verifyStructure(bytes);
        if (verified.IsError) throw new InvalidOperationException("EXPORT-E500_PDF_STRUCTURE: " + verified.ErrorValue);
        return bytes;
    }
}
