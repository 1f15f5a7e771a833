/*
 * Supplies fixed values for writing a GRAFCET HTML viewer page: an invariant culture, a UTF-8
 * encoder without BOM, a millimetre-to-point factor, and two page fragments. The caller writes the
 * page start, then ViewerHeadMarkup, which ends inside the open svg-host div. Next come the SVG,
 * the elements with ids ins-title, ins-body, disc-title and disc-body, and an opened script
 * element with id grafcet-model-data holding the JSON model. ViewerScriptMarkup closes that script
 * element, parses the model, and wires sheet paging, zoom, language, inspector, search and live
 * highlighting. Two helpers order GrafcetEmittedStats values by byte length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.PlcOpen;

namespace ExportConstants;

/// <summary>
/// Shared constants and page fragments for the GRAFCET drawing viewer, plus ordering of emitted output statistics.
/// </summary>
internal static class GrafcetViewerAssets
{
    /// <summary>
    /// InvariantCulture locale guarantees decimal separator '.' stability regardless of host OS regional settings.
    /// </summary>
    internal static readonly System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;

    /// <summary>
    /// UTF-8 encoding without a byte order mark.
    /// </summary>
    internal static readonly System.Text.UTF8Encoding Utf8NoBom = new System.Text.UTF8Encoding(false);

    /// <summary>
    /// Constant multiplier mapping 1 millimeter into points, calculated as 72 / 25.4.
    /// </summary>
    internal static readonly double PointsPerMillimetre = 72.0 / 25.4;

    /// <summary>
    /// Page style sheet and body markup up to the drawing host element.
    /// </summary>
    internal static readonly string ViewerHeadMarkup = string.Concat(
        "  <style>\n",
        "    :root { --bg:#0f172a; --panel:#ffffff; --ink:#0f172a; --muted:#475569; --line:#cbd5e1; --accent:#0284c7; --active-going:#16a34a; --active-finish:#2563eb; }\n",
        "    * { box-sizing:border-box; }\n",
        "    body { margin:0; font:12.5px/1.42 \"Malgun Gothic\",\"Meiryo\",\"Segoe UI\",sans-serif; background:#cbd5e1; color:var(--ink); display:flex; flex-direction:column; height:100vh; overflow:hidden; }\n",
        "    header { background:var(--bg); color:#f8fafc; padding:7px 14px; display:flex; align-items:center; justify-content:space-between; gap:10px; flex-shrink:0; border-bottom:1px solid #1e293b; }\n",
        "    .brand { display:flex; align-items:baseline; gap:10px; min-width:0; }\n",
        "    header h1 { margin:0; font-size:14px; font-weight:700; white-space:nowrap; overflow:hidden; text-overflow:ellipsis; }\n",
        "    header small { color:#94a3b8; font-size:11.5px; white-space:nowrap; }\n",
        "    .kpi-pills { display:flex; align-items:center; gap:6px; flex-wrap:nowrap; }\n",
        "    .kpi-pill { background:#1e293b; border:1px solid #334155; border-radius:999px; padding:2px 9px; font-size:11px; color:#e2e8f0; white-space:nowrap; }\n",
        "    .kpi-pill b.ok { color:#4ade80; }\n",
        "    .kpi-pill b.info { color:#38bdf8; }\n",
        "    .toolbar { display:flex; align-items:center; gap:6px; flex-wrap:nowrap; }\n",
        "    select, button, input[type=\"search\"] { font:inherit; font-size:11.5px; padding:3px 8px; border-radius:4px; border:1px solid #475569; background:#1e293b; color:#f8fafc; }\n",
        "    button { cursor:pointer; white-space:nowrap; }\n",
        "    input[type=\"search\"] { width:165px; background:#0f172a; color:#f8fafc; }\n",
        "    input[type=\"search\"]::placeholder { color:#94a3b8; }\n",
        "    button.light, select.light { background:#f8fafc; color:#0f172a; border-color:#cbd5e1; }\n",
        "    button.light.active, button[aria-pressed=\"true\"] { background:#0284c7; color:#ffffff; border-color:#0284c7; font-weight:600; }\n",
        "    button.sim-going { background:#dcfce7; color:#166534; border-color:#86efac; font-weight:600; }\n",
        "    button.sim-finish { background:#dbeafe; color:#1e40af; border-color:#93c5fd; font-weight:600; }\n",
        "    button.sim-hold { background:#fef9c3; color:#854d0e; border-color:#fde047; font-weight:600; }\n",
        "    button.sim-estop { background:#fee2e2; color:#991b1b; border-color:#fca5a5; font-weight:600; }\n",
        "    .nav-bar { background:#f8fafc; border-bottom:1px solid var(--line); padding:5px 14px; display:flex; align-items:center; justify-content:space-between; gap:10px; flex-shrink:0; }\n",
        "    .nav-left { display:flex; align-items:center; gap:6px; min-width:0; flex:1; }\n",
        "    .sheet-tabs { display:flex; align-items:center; gap:4px; flex-wrap:nowrap; overflow-x:auto; scrollbar-width:thin; padding-bottom:1px; flex:1; min-width:0; }\n",
        "    .sim-strip { display:flex; align-items:center; gap:4px; flex-wrap:nowrap; font-size:11.5px; color:var(--muted); flex-shrink:0; }\n",
        "    .workspace { display:grid; grid-template-columns:1fr 330px; gap:10px; padding:8px 12px; flex:1; min-height:0; }\n",
        "    .workspace.inspector-collapsed { grid-template-columns:1fr; }\n",
        "    .workspace.inspector-collapsed .inspector { display:none; }\n",
        "    @media (max-width:1024px) { body { height:auto; overflow:auto; } .workspace { grid-template-columns:1fr; } }\n",
        "    .canvas-wrap { background:#cbd5e1; border:1px solid #94a3b8; border-radius:6px; padding:8px; overflow:auto; display:flex; justify-content:center; align-items:flex-start; min-height:0; }\n",
        "    .canvas-wrap svg { max-width:100%; max-height:calc(100vh - 112px); width:auto; height:auto; box-shadow:0 3px 12px rgba(15,23,42,.18); background:#fff; transform-origin:top center; }\n",
        "    .canvas-wrap.zoomed svg { max-height:none; max-width:none; }\n",
        "    .inspector { background:#fff; border:1px solid var(--line); border-radius:6px; padding:10px 12px; display:flex; flex-direction:column; gap:8px; overflow:auto; min-height:0; }\n",
        "    .inspector h2 { margin:0; font-size:13px; color:#0f172a; border-bottom:1px solid var(--line); padding-bottom:5px; }\n",
        "    .kv { font-size:11.5px; margin:2px 0; word-break:break-all; }\n",
        "    .kv b { color:var(--muted); display:inline-block; min-width:96px; }\n",
        "    .code-lbl { font-size:11px; font-weight:700; color:#334155; margin-top:4px; }\n",
        "    pre.code { background:#f1f5f9; border:1px solid #e2e8f0; padding:7px; border-radius:4px; font-size:11px; white-space:pre-wrap; word-break:break-word; margin:3px 0; }\n",
        "    details.full-ast summary { cursor:pointer; font-size:11px; font-weight:600; color:#0369a1; margin-top:4px; }\n",
        "    .iso5457-sheet-frame, .grafcet-sheet-banner, .grafcet-subchart-banner { pointer-events:none; }\n",
        "    .grafcet-step, .grafcet-transition { cursor:pointer; pointer-events:bounding-box; }\n",
        "    .grafcet-step:hover > rect { stroke:#0284c7; }\n",
        "    .grafcet-step.selected > rect, .grafcet-transition.selected > line { stroke:#0284c7 !important; stroke-width:0.95 !important; }\n",
        "    .grafcet-step.live-going > rect { fill:#bbf7d0 !important; stroke:#16a34a !important; stroke-width:1.15 !important; }\n",
        "    .grafcet-step.live-finish > rect { fill:#bfdbfe !important; stroke:#2563eb !important; stroke-width:1.05 !important; }\n",
        "    .grafcet-step.live-hold > rect { fill:#fef08a !important; stroke:#ca8a04 !important; stroke-width:1.15 !important; }\n",
        "    .grafcet-step.live-estop > rect { fill:#fecaca !important; stroke:#dc2626 !important; stroke-width:1.25 !important; }\n",
        "    .grafcet-transition.live-fired > line, .grafcet-transition.live-fired > path, .grafcet-transition.live-fired > polygon { stroke:#f59e0b !important; stroke-width:1.15 !important; }\n",
        "    .disc-item { border-left:3px solid #f59e0b; background:#fffbeb; padding:5px 7px; font-size:11px; border-radius:0 4px 4px 0; margin-bottom:5px; }\n",
        "  </style>\n",
        "</head>\n",
        "<body>\n",
        "  <header>\n",
        "    <div class=\"brand\"><h1 id=\"ui-title\">GRAFCET (IEC 60848)</h1><small id=\"ui-subtitle\"></small></div>\n",
        "    <div class=\"kpi-pills\">\n",
        "      <span class=\"kpi-pill\"><span id=\"k-static-lbl\">IEC 60848</span>: <b class=\"ok\" id=\"k-static-val\"></b></span>\n",
        "      <span class=\"kpi-pill\"><span id=\"k-cov-lbl\">Coverage</span>: <b class=\"ok\" id=\"k-cov-val\"></b></span>\n",
        "      <span class=\"kpi-pill\"><span id=\"k-sfc-lbl\">Thread</span>: <b class=\"info\" id=\"k-sfc-val\"></b></span>\n",
        "      <span style=\"display:none\" id=\"k-sem-lbl\"></span><span style=\"display:none\" id=\"k-sem-val\"></span>\n",
        "    </div>\n",
        "    <div class=\"toolbar\">\n",
        "      <input type=\"search\" id=\"node-search\" placeholder=\"Step / Work / Q_...\" aria-label=\"Search step or signal\">\n",
        "      <button type=\"button\" id=\"btn-view-single\" aria-pressed=\"true\">Single</button>\n",
        "      <button type=\"button\" id=\"btn-view-all\" aria-pressed=\"false\">All</button>\n",
        "      <button type=\"button\" id=\"btn-zoom-out\">-</button>\n",
        "      <button type=\"button\" id=\"btn-zoom-fit\">Fit</button>\n",
        "      <button type=\"button\" id=\"btn-zoom-in\">+</button>\n",
        "      <button type=\"button\" id=\"btn-toggle-inspector\" aria-pressed=\"true\">Inspector</button>\n",
        "      <label for=\"lang-select\" id=\"ui-lang-lbl\" style=\"display:none\">Language</label>\n",
        "      <select id=\"lang-select\">\n",
        "        <option value=\"ko\">한국어 (KS C IEC 60848)</option>\n",
        "        <option value=\"en\">English (IEC 60848:2013)</option>\n",
        "        <option value=\"de\">Deutsch (DIN EN 60848)</option>\n",
        "        <option value=\"ja\">日本語 (IEC 60848)</option>\n",
        "      </select>\n",
        "    </div>\n",
        "  </header>\n",
        "  <nav class=\"nav-bar\" aria-label=\"Sheet &amp; Live Highlight Controls\">\n",
        "    <div class=\"nav-left\">\n",
        "      <button type=\"button\" class=\"light\" id=\"btn-prev-sheet\" title=\"Previous sheet\">◀</button>\n",
        "      <select class=\"light\" id=\"sheet-select\" aria-label=\"Select sheet\"></select>\n",
        "      <button type=\"button\" class=\"light\" id=\"btn-next-sheet\" title=\"Next sheet\">▶</button>\n",
        "      <div class=\"sheet-tabs\" id=\"sheet-tabs\"></div>\n",
        "    </div>\n",
        "    <div class=\"sim-strip\">\n",
        "      <span id=\"ui-sim-lbl\">실시간 하이라이트:</span>\n",
        "      <button type=\"button\" class=\"sim-going\" id=\"btn-sim-going\">AUTO Going</button>\n",
        "      <button type=\"button\" class=\"sim-finish\" id=\"btn-sim-finish\">Finish</button>\n",
        "      <button type=\"button\" class=\"sim-hold\" id=\"btn-sim-hold\">HOLD (50)</button>\n",
        "      <button type=\"button\" class=\"sim-estop\" id=\"btn-sim-estop\">ESTOP (99)</button>\n",
        "      <button type=\"button\" class=\"light\" id=\"btn-sim-clear\">Reset</button>\n",
        "    </div>\n",
        "  </nav>\n",
        "  <main class=\"workspace\" id=\"main-workspace\">\n",
        "    <div class=\"canvas-wrap\" id=\"svg-host\">\n");

    /// <summary>
    /// Consolidated single-sheet toggle, locale translation dictionary, inspector panel rendering initialization script.
    /// </summary>
    internal static readonly string ViewerScriptMarkup = string.Concat(
        "</script>\n",
        "  <script>\n",
        "  (function(){\n",
        "    var model = JSON.parse(document.getElementById(\"grafcet-model-data\").textContent);\n",
        "    var dict = {\n",
        "      ko: { title:\"GRAFCET 순차기능차트\", lang:\"언어\", single:\"단일 시트\", all:\"연속 보기\", insBtn:\"인스펙터\", searchPh:\"스텝 / Work / 신호 검색…\", sim:\"하이라이트:\", kStatic:\"정적 규범\", kCov:\"커버리지\", kSem:\"실행 정본\", kSfc:\"디지털 스레드\", insTitle:\"스텝 · 전이 역추적 인스펙터\", insHint:\"도면의 스텝 또는 전이 기호를 클릭하면 .ds2 라인, 5-Zone ST 범위, AAS SequenceControlData 경로 및 수식을 표시합니다.\", discTitle:\"엔진 편차 고지 및 해석 규칙 (AC-1.7)\", dispEq:\"도면 간결 표기 (IEC 60848)\", fullEq:\"정준 전체 수식 (SCAN-1 AST)\" },\n",
        "      en: { title:\"Normative GRAFCET (IEC 60848)\", lang:\"Language\", single:\"Single Sheet\", all:\"All Sheets\", insBtn:\"Inspector\", searchPh:\"Find step / Work / Q_…\", sim:\"Highlight:\", kStatic:\"IEC 60848\", kCov:\"Coverage\", kSem:\"Semantic Src\", kSfc:\"Digital Thread\", insTitle:\"Step & Transition Inspector\", insHint:\"Click any step or transition on the sheet to inspect its .ds2 line, 5-Zone PLC ST span, AAS SequenceControlData path, and predicates.\", discTitle:\"Divergence Disclosures & SCAN-1 Rules\", dispEq:\"Engineering Sheet Formula\", fullEq:\"Full Canonical SCAN-1 Predicate\" },\n",
        "      de: { title:\"Ablaufplan GRAFCET (DIN EN 60848)\", lang:\"Sprache\", single:\"Einzelblatt\", all:\"Alle Blätter\", insBtn:\"Inspektor\", searchPh:\"Schritt / Work / Signal…\", sim:\"Laufzeit:\", kStatic:\"DIN EN 60848\", kCov:\"Abdeckung\", kSem:\"Semantik\", kSfc:\"Digital Thread\", insTitle:\"Schritt- & Transitions-Inspektor\", insHint:\"Klicken Sie auf einen Schritt oder eine Transition, um DS2-Zeile, SPS-ST-Netzwerk, AAS-SequenceControlData-Pfad und Bedingungen anzuzeigen.\", discTitle:\"Abweichungshinweise & SCAN-1-Regeln\", dispEq:\"Kompakte Plan-Notation\", fullEq:\"Vollständige kanonische Bedingung\" },\n",
        "      ja: { title:\"GRAFCET 順序機能チャート (IEC 60848)\", lang:\"表示言語\", single:\"単一シート\", all:\"全シート\", insBtn:\"詳細パネル\", searchPh:\"ステップ / Work 検索…\", sim:\"ハイライト:\", kStatic:\"IEC 60848\", kCov:\"カバレッジ\", kSem:\"実行意味\", kSfc:\"デジタルスレッド\", insTitle:\"ステップ・トランジション詳細\", insHint:\"図面上のステップまたはトランジションをクリックすると、DS2行番号、PLC ST範囲、AASパスを表示します。\", discTitle:\"実装差異の開示とSCAN-1規則\", dispEq:\"図面簡潔表記\", fullEq:\"正規完全論理式 (SCAN-1)\" }\n",
        "    };\n",
        "    var canonStepIndex = {}, canonTransIndex = {}, designStepIndex = {}, designTransIndex = {};\n",
        "    (model.charts || []).forEach(function(ch){\n",
        "      (ch.steps || []).forEach(function(s){ canonStepIndex[s.stepId] = s; });\n",
        "      (ch.transitions || []).forEach(function(t){ canonTransIndex[t.transitionId] = t; });\n",
        "    });\n",
        "    (model.designCharts || []).forEach(function(ch){\n",
        "      (ch.steps || []).forEach(function(s){ designStepIndex[s.stepId] = s; });\n",
        "      (ch.transitions || []).forEach(function(t){ designTransIndex[t.transitionId] = t; });\n",
        "    });\n",
        "    var hostWrap = document.getElementById(\"svg-host\");\n",
        "    var wsEl = document.getElementById(\"main-workspace\");\n",
        "    var svgEl = document.querySelector(\"#svg-host svg\");\n",
        "    var origViewBox = svgEl ? svgEl.getAttribute(\"viewBox\") : \"\";\n",
        "    var origHeight = svgEl ? svgEl.getAttribute(\"height\") : \"\";\n",
        "    var origWidth = svgEl ? svgEl.getAttribute(\"width\") : \"\";\n",
        "    var sheetGroups = Array.prototype.slice.call(document.querySelectorAll(\".iso5457-sheet\"));\n",
        "    var viewSingle = true;\n",
        "    var activeSheetIdx = 0;\n",
        "    var zoomPct = 100;\n",
        "    function applyZoom(){\n",
        "      if (!svgEl || !hostWrap) return;\n",
        "      var zb = document.getElementById(\"btn-zoom-fit\");\n",
        "      if (zoomPct === 100){\n",
        "        hostWrap.classList.remove(\"zoomed\");\n",
        "        svgEl.style.width = \"\";\n",
        "        if (zb) zb.textContent = \"Fit\";\n",
        "      } else {\n",
        "        hostWrap.classList.add(\"zoomed\");\n",
        "        svgEl.style.width = zoomPct + \"%\";\n",
        "        if (zb) zb.textContent = zoomPct + \"%\";\n",
        "      }\n",
        "    }\n",
        "    function updateSheetView(){\n",
        "      if (!svgEl || sheetGroups.length === 0) return;\n",
        "      var bS = document.getElementById(\"btn-view-single\");\n",
        "      var bA = document.getElementById(\"btn-view-all\");\n",
        "      if (bS) bS.setAttribute(\"aria-pressed\", String(viewSingle));\n",
        "      if (bA) bA.setAttribute(\"aria-pressed\", String(!viewSingle));\n",
        "      if (!viewSingle){\n",
        "        sheetGroups.forEach(function(g){ g.style.display = \"\"; });\n",
        "        svgEl.setAttribute(\"viewBox\", origViewBox);\n",
        "        svgEl.setAttribute(\"width\", origWidth);\n",
        "        svgEl.setAttribute(\"height\", origHeight);\n",
        "      } else {\n",
        "        sheetGroups.forEach(function(g, i){ g.style.display = (i === activeSheetIdx) ? \"\" : \"none\"; });\n",
        "        var cur = sheetGroups[activeSheetIdx];\n",
        "        var ty = cur.getAttribute(\"data-sheet-top-y\") || \"0\";\n",
        "        var sw = cur.getAttribute(\"data-sheet-w\") || \"420\";\n",
        "        var sh = cur.getAttribute(\"data-sheet-h\") || \"297\";\n",
        "        svgEl.setAttribute(\"viewBox\", \"0 \" + ty + \" \" + sw + \" \" + sh);\n",
        "        svgEl.setAttribute(\"width\", sw + \"mm\");\n",
        "        svgEl.setAttribute(\"height\", sh + \"mm\");\n",
        "      }\n",
        "      var sSel = document.getElementById(\"sheet-select\");\n",
        "      if (sSel) sSel.value = String(activeSheetIdx);\n",
        "      document.querySelectorAll(\"[data-sheet-idx]\").forEach(function(btn){\n",
        "        var bi = Number(btn.getAttribute(\"data-sheet-idx\"));\n",
        "        if (bi === activeSheetIdx){ btn.classList.add(\"active\"); btn.scrollIntoView({ behavior:\"auto\", inline:\"nearest\", block:\"nearest\" }); }\n",
        "        else btn.classList.remove(\"active\");\n",
        "      });\n",
        "    }\n",
        "    var tabHost = document.getElementById(\"sheet-tabs\");\n",
        "    var sheetSel = document.getElementById(\"sheet-select\");\n",
        "    if (model.layout && model.layout.sheets){\n",
        "      model.layout.sheets.forEach(function(sh, idx){\n",
        "        var shortTitle = (sh.chartIds && sh.chartIds.length === 1) ? sh.chartIds[0] : (sh.title || \"\").split(\"(\")[0].trim();\n",
        "        if (shortTitle.length > 20) shortTitle = shortTitle.slice(0, 19) + \"…\";\n",
        "        if (sheetSel){\n",
        "          var opt = document.createElement(\"option\");\n",
        "          opt.value = String(idx);\n",
        "          opt.textContent = sh.sheetId + \" · \" + sh.title;\n",
        "          sheetSel.appendChild(opt);\n",
        "        }\n",
        "        if (tabHost){\n",
        "          var btn = document.createElement(\"button\");\n",
        "          btn.type = \"button\"; btn.className = \"light\" + (idx === 0 ? \" active\" : \"\");\n",
        "          btn.setAttribute(\"data-sheet-idx\", String(idx));\n",
        "          btn.textContent = sh.sheetId + \" · \" + shortTitle;\n",
        "          btn.title = sh.sheetId + \": \" + sh.title;\n",
        "          btn.addEventListener(\"click\", function(){\n",
        "            activeSheetIdx = idx;\n",
        "            if (!viewSingle && sheetGroups[idx]){ sheetGroups[idx].scrollIntoView({ behavior:\"smooth\", block:\"start\" }); }\n",
        "            updateSheetView();\n",
        "          });\n",
        "          tabHost.appendChild(btn);\n",
        "        }\n",
        "      });\n",
        "    }\n",
        "    if (sheetSel) sheetSel.addEventListener(\"change\", function(){ activeSheetIdx = Number(sheetSel.value) || 0; updateSheetView(); });\n",
        "    var bPrev = document.getElementById(\"btn-prev-sheet\"), bNext = document.getElementById(\"btn-next-sheet\");\n",
        "    if (bPrev) bPrev.addEventListener(\"click\", function(){ if (sheetGroups.length > 0){ activeSheetIdx = (activeSheetIdx - 1 + sheetGroups.length) % sheetGroups.length; updateSheetView(); } });\n",
        "    if (bNext) bNext.addEventListener(\"click\", function(){ if (sheetGroups.length > 0){ activeSheetIdx = (activeSheetIdx + 1) % sheetGroups.length; updateSheetView(); } });\n",
        "    var bSingle = document.getElementById(\"btn-view-single\"), bAll = document.getElementById(\"btn-view-all\");\n",
        "    if (bSingle) bSingle.addEventListener(\"click\", function(){ viewSingle = true; updateSheetView(); });\n",
        "    if (bAll) bAll.addEventListener(\"click\", function(){ viewSingle = false; updateSheetView(); });\n",
        "    var zIn = document.getElementById(\"btn-zoom-in\"), zOut = document.getElementById(\"btn-zoom-out\"), zFit = document.getElementById(\"btn-zoom-fit\");\n",
        "    if (zIn) zIn.addEventListener(\"click\", function(){ zoomPct = Math.min(300, zoomPct + 25); applyZoom(); });\n",
        "    if (zOut) zOut.addEventListener(\"click\", function(){ zoomPct = Math.max(50, zoomPct - 25); applyZoom(); });\n",
        "    if (zFit) zFit.addEventListener(\"click\", function(){ zoomPct = 100; applyZoom(); });\n",
        "    if (hostWrap) hostWrap.addEventListener(\"wheel\", function(ev){ if (ev.ctrlKey){ ev.preventDefault(); zoomPct = Math.max(50, Math.min(300, zoomPct + (ev.deltaY < 0 ? 20 : -20))); applyZoom(); } }, { passive:false });\n",
        "    var bIns = document.getElementById(\"btn-toggle-inspector\");\n",
        "    if (bIns && wsEl) bIns.addEventListener(\"click\", function(){\n",
        "      var collapsed = wsEl.classList.toggle(\"inspector-collapsed\");\n",
        "      bIns.setAttribute(\"aria-pressed\", String(!collapsed));\n",
        "    });\n",
        "    var currentLang = document.documentElement.lang || \"ko\";\n",
        "    var sel = document.getElementById(\"lang-select\");\n",
        "    if (sel) sel.value = dict[currentLang] ? currentLang : \"ko\";\n",
        "    function setText(id, val){ var el = document.getElementById(id); if (el) el.textContent = val; }\n",
        "    function applyLang(lang){\n",
        "      currentLang = dict[lang] ? lang : \"ko\";\n",
        "      var L = dict[currentLang];\n",
        "      document.documentElement.lang = currentLang;\n",
        "      setText(\"ui-title\", L.title + \" — \" + model.projectName);\n",
        "      setText(\"ui-subtitle\", model.layout.paperSize + \" · \" + model.layout.sheetCount + \" Sheets · \" + model.semanticSource);\n",
        "      setText(\"ui-lang-lbl\", L.lang);\n",
        "      setText(\"btn-view-single\", L.single);\n",
        "      setText(\"btn-view-all\", L.all);\n",
        "      setText(\"btn-toggle-inspector\", L.insBtn);\n",
        "      var sIn = document.getElementById(\"node-search\"); if (sIn) sIn.placeholder = L.searchPh;\n",
        "      setText(\"ui-sim-lbl\", L.sim);\n",
        "      setText(\"k-static-lbl\", L.kStatic);\n",
        "      setText(\"k-static-val\", model.staticCheck.passed ? \"PASS (0)\" : \"FAIL\");\n",
        "      setText(\"k-cov-lbl\", L.kCov);\n",
        "      setText(\"k-cov-val\", model.coverageLedger.mappedWorkCount + \"/\" + model.coverageLedger.expectedWorkCount + \" Works\");\n",
        "      setText(\"k-sem-lbl\", L.kSem);\n",
        "      setText(\"k-sem-val\", model.semanticSource);\n",
        "      setText(\"k-sfc-lbl\", L.kSfc);\n",
        "      var r = model.interoperabilitySummary.plcopenSfcReadiness;\n",
        "      setText(\"k-sfc-val\", \"SCD · SFC \" + r.directSteps + \"/\" + (r.directSteps + r.lowered60848Steps));\n",
        "      setText(\"ins-title\", L.insTitle);\n",
        "      setText(\"disc-title\", L.discTitle);\n",
        "      if (!window.__selectedNode) setText(\"ins-body\", L.insHint);\n",
        "    }\n",
        "    var discHost = document.getElementById(\"disc-body\");\n",
        "    (model.divergenceDisclosures || []).forEach(function(d){\n",
        "      var div = document.createElement(\"div\"); div.className = \"disc-item\";\n",
        "      var b = document.createElement(\"strong\"); b.textContent = \"[\" + d.code + \"] \";\n",
        "      var sp = document.createElement(\"span\"); sp.textContent = d.summary;\n",
        "      div.appendChild(b); div.appendChild(sp); discHost.appendChild(div);\n",
        "    });\n",
        "    function renderInspector(lines, primaryCode, secondaryCodeOpt){\n",
        "      var L = dict[currentLang] || dict.ko;\n",
        "      var host = document.getElementById(\"ins-body\"); host.textContent = \"\";\n",
        "      lines.forEach(function(pair){\n",
        "        var row = document.createElement(\"div\"); row.className = \"kv\";\n",
        "        var b = document.createElement(\"b\"); b.textContent = pair[0] + \": \";\n",
        "        var v = document.createElement(\"span\"); v.textContent = pair[1];\n",
        "        row.appendChild(b); row.appendChild(v); host.appendChild(row);\n",
        "      });\n",
        "      if (primaryCode){\n",
        "        if (secondaryCodeOpt){ var lbl1 = document.createElement(\"div\"); lbl1.className = \"code-lbl\"; lbl1.textContent = L.dispEq; host.appendChild(lbl1); }\n",
        "        var pre = document.createElement(\"pre\"); pre.className = \"code\"; pre.textContent = primaryCode; host.appendChild(pre);\n",
        "      }\n",
        "      if (secondaryCodeOpt && secondaryCodeOpt !== primaryCode){\n",
        "        var det = document.createElement(\"details\"); det.className = \"full-ast\"; det.open = secondaryCodeOpt.length <= 280;\n",
        "        var sum = document.createElement(\"summary\"); sum.textContent = L.fullEq;\n",
        "        var pre2 = document.createElement(\"pre\"); pre2.className = \"code\"; pre2.textContent = secondaryCodeOpt;\n",
        "        det.appendChild(sum); det.appendChild(pre2); host.appendChild(det);\n",
        "      }\n",
        "    }\n",
        "    function selectStepEl(g){\n",
        "      document.querySelectorAll(\".selected\").forEach(function(x){ x.classList.remove(\"selected\"); });\n",
        "      g.classList.add(\"selected\");\n",
        "      var sid = g.getAttribute(\"data-step-id\"); var cs = canonStepIndex[sid]; var ds = designStepIndex[sid]; var s = ds || cs; if (!s) return;\n",
        "      window.__selectedNode = sid;\n",
        "      var dActs = (s.actions || []).map(function(a){ return a.kind + \": \" + a.targetText + \" (\" + a.conditionOrAssignment + \")\"; }).join(\"\\n\");\n",
        "      var cActs = cs ? (cs.actions || []).map(function(a){ return a.kind + \": \" + a.targetText + \" (\" + a.conditionOrAssignment + \")\"; }).join(\"\\n\") : null;\n",
        "      var srcMeta = cs || s;\n",
        "      renderInspector([ [\"Step ID\", s.stepId + \" (\" + s.kind + \")\"], [\"Label\", s.displayLabel || \"-\"], [\"Chart\", s.chartId], [\"Work\", srcMeta.ownerWorkId || \"(Operating Mode)\"], [\"DS2 Line\", srcMeta.sourceLine ? String(srcMeta.sourceLine) : \"-\"], [\"PLC ST Lines\", srcMeta.plcStLineSpan ? (srcMeta.plcStLineSpan.start + \"..\" + srcMeta.plcStLineSpan.end) : \"-\"], [\"AAS SCD Path\", srcMeta.interoperability.aasScdPath], [\"AML Element\", srcMeta.interoperability.amlInternalElementId], [\"PLCopen SFC\", srcMeta.interoperability.plcopenSfcClassification] ], dActs || (srcMeta.quotedComments || []).join(\"\\n\"), cActs);\n",
        "    }\n",
        "    function selectTransEl(g){\n",
        "      document.querySelectorAll(\".selected\").forEach(function(x){ x.classList.remove(\"selected\"); });\n",
        "      g.classList.add(\"selected\");\n",
        "      var tid = g.getAttribute(\"data-transition-id\"); var ct = canonTransIndex[tid]; var dt = designTransIndex[tid]; var t = dt || ct; if (!t) return;\n",
        "      window.__selectedNode = tid;\n",
        "      var fullCanonEq = ct ? ct.receptivityText : t.receptivityText;\n",
        "      var dispEq = (dt && dt.displayReceptivityText) ? dt.displayReceptivityText : (t.displayReceptivityText || fullCanonEq);\n",
        "      var srcMeta = ct || t;\n",
        "      renderInspector([ [\"Transition\", \"(\" + t.transitionId + \") · \" + t.topology], [\"Chart\", t.chartId], [\"Links\", (t.upstreamStepIds.join(\",\") || \"SRC\") + \" -> \" + (t.downstreamStepIds.join(\",\") || \"PIT\")], [\"EdgeIndex\", srcMeta.ownerEdgeIndex !== null ? String(srcMeta.ownerEdgeIndex) : \"-\"], [\"AAS SCD Path\", srcMeta.interoperability.aasScdPath], [\"PLCopen SFC\", srcMeta.interoperability.plcopenSfcClassification] ], dispEq, fullCanonEq);\n",
        "    }\n",
        "    document.querySelectorAll(\".grafcet-step\").forEach(function(g){ g.addEventListener(\"click\", function(){ selectStepEl(g); }); });\n",
        "    document.querySelectorAll(\".grafcet-transition\").forEach(function(g){ g.addEventListener(\"click\", function(){ selectTransEl(g); }); });\n",
        "    var searchInput = document.getElementById(\"node-search\");\n",
        "    if (searchInput) searchInput.addEventListener(\"change\", function(){\n",
        "      var q = (searchInput.value || \"\").trim().toLowerCase(); if (!q) return;\n",
        "      var allNodes = Array.prototype.slice.call(document.querySelectorAll(\".grafcet-step, .grafcet-transition\"));\n",
        "      for (var i = 0; i < allNodes.length; i++){\n",
        "        var el = allNodes[i];\n",
        "        var txt = (el.textContent || \"\").toLowerCase() + \" \" + (el.getAttribute(\"data-work-id\") || \"\").toLowerCase() + \" \" + (el.getAttribute(\"data-step-id\") || \"\").toLowerCase();\n",
        "        if (txt.indexOf(q) >= 0){\n",
        "          var shEl = el.closest(\".iso5457-sheet\");\n",
        "          if (shEl){ var idx = sheetGroups.indexOf(shEl); if (idx >= 0){ activeSheetIdx = idx; updateSheetView(); } }\n",
        "          if (wsEl) wsEl.classList.remove(\"inspector-collapsed\");\n",
        "          if (el.classList.contains(\"grafcet-step\")) selectStepEl(el); else selectTransEl(el);\n",
        "          break;\n",
        "        }\n",
        "      }\n",
        "    });\n",
        "    if (sel) sel.addEventListener(\"change\", function(){ applyLang(sel.value); });\n",
        "    applyLang(sel ? sel.value : \"ko\");\n",
        "    updateSheetView();\n",
        "    applyZoom();\n",
        "    window.melronorGrafcetApplyRuntimeState = function(snapshot){\n",
        "      document.querySelectorAll(\".grafcet-transition\").forEach(function(tEl){\n",
        "        tEl.classList.remove(\"live-fired\");\n",
        "        if (!snapshot || !snapshot.firedTransitionIds) return;\n",
        "        var tid = tEl.getAttribute(\"data-transition-id\");\n",
        "        if (tid && snapshot.firedTransitionIds.indexOf(tid) >= 0){ tEl.classList.add(\"live-fired\"); }\n",
        "      });\n",
        "      document.querySelectorAll(\".grafcet-step\").forEach(function(g){\n",
        "        g.classList.remove(\"live-going\", \"live-finish\", \"live-hold\", \"live-estop\");\n",
        "        if (!snapshot) return;\n",
        "        var sid = g.getAttribute(\"data-step-id\");\n",
        "        if (snapshot.activeStepIds && snapshot.activeStepIds.indexOf(sid) >= 0){ g.classList.add(\"live-going\"); }\n",
        "        var wid = g.getAttribute(\"data-work-id\"); var wKey = g.getAttribute(\"data-work-key\") || wid; var uid = g.getAttribute(\"data-work-uid\");\n",
        "        var phase = g.getAttribute(\"data-work-phase\") || g.getAttribute(\"data-phase\") || \"\";\n",
        "        if (snapshot.activeWorkKeys && ((wKey && snapshot.activeWorkKeys.indexOf(wKey) >= 0) || (uid && snapshot.activeWorkKeys.indexOf(uid) >= 0))){\n",
        "          if (phase === \"finish\") g.classList.add(\"live-finish\");\n",
        "          else g.classList.add(\"live-going\");\n",
        "        }\n",
        "        var hmi = g.getAttribute(\"data-hmi-state\");\n",
        "        if (hmi !== null && snapshot.hmiSysState !== undefined && String(snapshot.hmiSysState) === hmi){\n",
        "          if (hmi === \"50\") g.classList.add(\"live-hold\");\n",
        "          else if (hmi === \"99\") g.classList.add(\"live-estop\");\n",
        "          else g.classList.add(\"live-going\");\n",
        "        }\n",
        "        var wState = (snapshot.works && ((wKey && snapshot.works[wKey]) || (wid && snapshot.works[wid]) || (uid && snapshot.works[uid]))) || null;\n",
        "        if (wState && phase){\n",
        "          var p = String(wState.phase || wState).toLowerCase();\n",
        "          if (p === \"going\" && (phase === \"going\" || phase === \"work\")) g.classList.add(\"live-going\");\n",
        "          if (p === \"finish\" && (phase === \"finish\" || phase === \"work\")) g.classList.add(\"live-finish\");\n",
        "        }\n",
        "      });\n",
        "    };\n",
        "    function demoState(mode){\n",
        "      if (mode === \"clear\"){ window.melronorGrafcetApplyRuntimeState(null); return; }\n",
        "      var curSheet = sheetGroups[activeSheetIdx] || document;\n",
        "      var wMap = {};\n",
        "      var wEls = curSheet.querySelectorAll(\".grafcet-step[data-work-id]\");\n",
        "      if (wEls.length === 0) wEls = document.querySelectorAll(\".grafcet-step[data-work-id]\");\n",
        "      var firstWid = wEls.length > 0 ? wEls[0].getAttribute(\"data-work-id\") : null;\n",
        "      if (mode === \"going\"){ if (firstWid) wMap[firstWid] = \"going\"; window.melronorGrafcetApplyRuntimeState({ hmiSysState:40, works:wMap }); }\n",
        "      else if (mode === \"finish\"){ if (firstWid) wMap[firstWid] = \"finish\"; window.melronorGrafcetApplyRuntimeState({ hmiSysState:40, works:wMap }); }\n",
        "      else if (mode === \"hold\"){ if (firstWid) wMap[firstWid] = \"going\"; window.melronorGrafcetApplyRuntimeState({ hmiSysState:50, works:wMap }); }\n",
        "      else if (mode === \"estop\"){ window.melronorGrafcetApplyRuntimeState({ hmiSysState:99, works:{} }); }\n",
        "    }\n",
        "    var bGoing = document.getElementById(\"btn-sim-going\"), bFin = document.getElementById(\"btn-sim-finish\"), bHold = document.getElementById(\"btn-sim-hold\"), bEstop = document.getElementById(\"btn-sim-estop\"), bClr = document.getElementById(\"btn-sim-clear\");\n",
        "    if (bGoing) bGoing.addEventListener(\"click\", function(){ demoState(\"going\"); });\n",
        "    if (bFin) bFin.addEventListener(\"click\", function(){ demoState(\"finish\"); });\n",
        "    if (bHold) bHold.addEventListener(\"click\", function(){ demoState(\"hold\"); });\n",
        "    if (bEstop) bEstop.addEventListener(\"click\", function(){ demoState(\"estop\"); });\n",
        "    if (bClr) bClr.addEventListener(\"click\", function(){ demoState(\"clear\"); });\n",
        "    window.addEventListener(\"message\", function(ev){\n",
        "      if (ev && ev.data && (ev.data.type === \"melronor:grafcet:runtime-state\" || ev.data.type === \"melronor-grafcet-runtime-state\")){ window.melronorGrafcetApplyRuntimeState(ev.data.payload); }\n",
        "    });\n",
        "  })();\n",
        "  </script>\n",
        "</body>\n",
        "</html>\n");

    /// <summary>
    /// Plain static int shared by all code in the process. It starts at zero and keeps its value
    /// from one export to the next. Code that increments it from several threads needs
    /// Interlocked.Increment or a lock for each caller to get a distinct number.
    /// </summary>
    internal static int SequenceCounter;

    /// <summary>
    /// Orders emitted statistics by SVG, HTML and JSON byte length, then by the optional XMI byte length.
    /// </summary>
    internal static int CompareEmittedStats(GrafcetEmittedStats @this, GrafcetEmittedStats obj, int n, Unit unitVar)
    {
        // n carries an earlier comparison result from the caller. Only a positive value ends the
        // comparison here. Zero and negative values both fall through, and the byte-length keys
        // below then decide the order. Example: n = 1 returns 1 without reading either record,
        // while n = 0 or n = -1 both go on to compare svgByteLength.
        if (n > 0)
        {
            // The caller's value comes back unchanged, so a caller that passed 7 receives 7 rather
            // than a value reduced to 1.
            return n;
        }
        // SVG size is the primary key. CompareTo gives a negative, zero or positive value, and
        // only its sign carries meaning for sorting. Example: svgByteLength 1200 against 1500
        // gives a negative result, so @this sorts first whatever its HTML, JSON or XMI sizes are.
        int result = @this.svgByteLength.CompareTo(obj.svgByteLength);
        // A non-zero result settles the order at once. A tie passes to the next key, so the keys
        // act lexicographically: SVG, then HTML, then JSON, then XMI.
        if (result != 0)
        {
            // The CompareTo value is passed back as it is. Callers should test its sign, not
            // compare it with exactly -1 or 1.
            return result;
        }
        // This key is reached only when both SVG sizes are equal. Example: both SVGs are 1500
        // bytes, and HTML 900 against 800 gives a positive result, so @this sorts after obj.
        result = @this.htmlByteLength.CompareTo(obj.htmlByteLength);
        // If the HTML sizes are also equal, the JSON size becomes the deciding key.
        if (result != 0)
        {
            // The HTML ordering holds no matter what the JSON or XMI sizes are.
            return result;
        }
        // Third key, reached only after ties on both SVG and HTML size. Example: SVG 1500/1500 and
        // HTML 900/900, then JSON 4000 against 4100 gives a negative result, so @this sorts first.
        result = @this.jsonByteLength.CompareTo(obj.jsonByteLength);
        // Equal JSON sizes leave only the optional XMI size to separate the two records.
        if (result != 0)
        {
            // The JSON ordering is returned without consulting the XMI option at all.
            return result;
        }
        // Final key: the optional XMI byte length, compared by F# structural comparison through
        // LanguagePrimitives.GenericComparer. An absent value (None) orders before any present
        // value, two absent values compare equal, and two present values compare by their
        // integers. Example: with the other three sizes equal, None against Some 4096 gives a
        // negative result, and Some 4096 against Some 2048 gives a positive one. A zero here means
        // the records are equal on all four keys.
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.agrafeXmiByteLengthOpt, obj.agrafeXmiByteLengthOpt);
    }

    /// <summary>
    /// Same ordering as <see cref="CompareEmittedStats"/>, using the given comparer for the optional XMI byte length.
    /// </summary>
    internal static int CompareEmittedStatsWithComparer(System.Collections.IComparer comp, GrafcetEmittedStats @this, GrafcetEmittedStats objTemp, int n, Unit unitVar)
    {
        // Same early exit as CompareEmittedStats: a positive n from the caller is returned before
        // comp is consulted. Zero or a negative n continues to the key-by-key comparison.
        if (n > 0)
        {
            // The caller's positive value is handed back unchanged.
            return n;
        }
        // The three byte-length keys use their own CompareTo and never pass through comp. A
        // supplied comparer therefore cannot change how the SVG, HTML or JSON sizes are ordered.
        // Example: 2048 against 3072 is negative under any comp.
        int result = @this.svgByteLength.CompareTo(objTemp.svgByteLength);
        // Only an exact SVG tie moves on to HTML size, as in the comparer-free overload.
        if (result != 0)
        {
            // The SVG result is returned without touching later fields or comp.
            return result;
        }
        // Second key, reached only when the SVG sizes match. Example: SVG 500/500, then HTML 1200
        // against 1100 gives a positive result, so @this sorts after objTemp.
        result = @this.htmlByteLength.CompareTo(objTemp.htmlByteLength);
        // A tie here defers to the JSON size.
        if (result != 0)
        {
            // The HTML ordering is returned directly.
            return result;
        }
        // Third key, reached only after ties on SVG and HTML size, and compared the same way as in
        // CompareEmittedStats.
        result = @this.jsonByteLength.CompareTo(objTemp.jsonByteLength);
        // Only when the JSON sizes are equal as well does comp come into play, on the XMI option.
        if (result != 0)
        {
            // The JSON result is returned, so comp is never consulted whenever any of the first
            // three sizes differ.
            return result;
        }
        // Only here is comp used. It is passed to F# generic comparison of the optional XMI size
        // in place of LanguagePrimitives.GenericComparer, and that is the only difference between
        // this overload and CompareEmittedStats. Two records therefore order differently under the
        // two overloads only when their SVG, HTML and JSON sizes are all equal.
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.agrafeXmiByteLengthOpt, objTemp.agrafeXmiByteLengthOpt);
    }
}
