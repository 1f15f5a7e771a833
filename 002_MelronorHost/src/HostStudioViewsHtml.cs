/*
 * Builds the strings a browser-side studio needs. BuildUiBundle reads a fixed set of UI files,
 * rewrites their relative imports to "melronor-ui/" specifiers, and inlines the logo into the CSS.
 * It returns an escaped module map, the vendor asset payload and the CSS, caching them when the
 * key inputs are non-empty. buildFollowUpExpansionNode returns a fixed Korean follow-up question
 * with five options. buildDigitalTwinShowcaseHtml analyzes DS2 source, runs HostMils on it and
 * writes one self-contained HTML page with the results embedded as JSON. The static properties
 * forward to global::Serialization.JsonOptions, so options, lock object and cache are shared with
 * that class.
 */
namespace Melronor.Host;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Net.Http;
using Microsoft.FSharp.Core;
using Melronor.Runtime;
using Melronor.Core;

public static partial class HostStudioViewsHtml
{
    /// <summary>
    /// Returns the shared Options of global::Serialization.JsonOptions. Every ToJsonString and
    /// Serialize call in this file uses it, so a change there changes all embedded JSON here.
    /// </summary>
    internal static JsonSerializerOptions camelOptions
    {
        get
        {
            return global::Serialization.JsonOptions.Options;
        }
    }

    /// <summary>
    /// Reads and writes DefaultOptions on global::Serialization.JsonOptions. A set through this
    /// property replaces the value for every other reader of that field, not just for this class.
    /// </summary>
    internal static JsonSerializerOptions SerializerOptions
    {
        get
        {
            return global::Serialization.JsonOptions.DefaultOptions;
        }
        set
        {
            global::Serialization.JsonOptions.DefaultOptions = value;
        }
    }

    /// <summary>
    /// Returns the SyncRoot object of global::Serialization.JsonOptions. Code that locks on it
    /// synchronizes with any other code that locks the same object.
    /// </summary>
    internal static object bundleGate
    {
        get
        {
            return global::Serialization.JsonOptions.SyncRoot;
        }
    }

    /// <summary>
    /// Backed by JsonOptions.CachedTriple. BuildUiBundle writes Some(triple) here after a build
    /// whose mils module and vendor assets are both non-empty; callers holding the Option can reuse
    /// that triple.
    /// </summary>
    internal static FSharpOption<Tuple<string, string, string>> cachedUiBundle
    {
        get
        {
            return global::Serialization.JsonOptions.CachedTriple;
        }
        set
        {
            global::Serialization.JsonOptions.CachedTriple = value;
        }
    }

    /// <summary>
    /// Returns (module map JSON, compressGzipBase64 output of the vendor assets, CSS). Each UI
    /// file's text comes from lrx with the repo root and a file name. Import rewrites are plain
    /// string Replace calls, so they only hit the exact text given. An import written with double
    /// quotes or other spacing keeps its relative path and will not match a map key.
    /// </summary>
    internal static Tuple<string, string, string> BuildUiBundle(string repoRoot, Unit unitVar)
    {
        string milsModule = lrx(repoRoot, "mils.js");
        string graphModule = lrx(repoRoot, "graph.js");
        string i18nCatalog = lrx(repoRoot, "i18n-catalog.js");
        // Relative imports are rewritten to the "melronor-ui/" prefix so they match the keys of the
        // module map built below. The replaced text and the map key have to stay in step.
        string i18nModule = lrx(repoRoot, "i18n.js").Replace("from './i18n-catalog.js'", "from 'melronor-ui/i18n-catalog.js'");
        string modelViewerData = lrx(repoRoot, "model-viewer-data.js").Replace("from './mils.js'", "from 'melronor-ui/mils.js'");
        string callDagView = lrx(repoRoot, "call-dag-view.js");
        string modelTextView = lrx(repoRoot, "model-text-view.js");
        string causalMatrixView = lrx(repoRoot, "causal-matrix-view.js");
        string causalGraphView = lrx(repoRoot, "causal-graph-view.js").Replace("from './causal-matrix-view.js'", "from 'melronor-ui/causal-matrix-view.js'");
        string vendorAssets = lrx(repoRoot, "model-viewer-vendor/assets.js");
        // The vendor text goes only into the tuple's second item, not into the module map. That is
        // why model-viewers.js below has its dynamic import replaced by a call to
        // window.__DS_LOAD_VENDOR_ASSETS(). A page using this bundle has to define that function,
        // or the call throws.
        string vendorAssetsGzip = compressGzipBase64(vendorAssets);
        // Four relative imports and one dynamic import are rewritten in a chain. For example,
        // "from './call-dag-view.js'" becomes "from 'melronor-ui/call-dag-view.js'", which is a
        // key set further down.
        string modelViewers = lrx(repoRoot, "model-viewers.js").Replace("from './call-dag-view.js'", "from 'melronor-ui/call-dag-view.js'").Replace("from './causal-matrix-view.js'", "from 'melronor-ui/causal-matrix-view.js'").Replace("from './causal-graph-view.js'", "from 'melronor-ui/causal-graph-view.js'").Replace("from './model-text-view.js'", "from 'melronor-ui/model-text-view.js'").Replace("import('./model-viewer-vendor/assets.js')", "window.__DS_LOAD_VENDOR_ASSETS()");
        string studioCss;
        string rawCss = lrx(repoRoot, "studio.css");
        // When the logo file exists, its bytes are base64-encoded and spliced into the CSS as a
        // data: URI. This replaces only the exact text url('./studio-logo.png'). When it is
        // absent, the CSS keeps the relative URL unchanged.
        string logoPath = resolveUiAssetPath(repoRoot, "studio-logo.png");
        if (File.Exists(logoPath))
        {
            string logoBase64 = Convert.ToBase64String(File.ReadAllBytes(logoPath));
            studioCss = rawCss.Replace("url('./studio-logo.png')", "url('data:image/png;base64," + logoBase64 + "')");
        }
        else
        {
            studioCss = rawCss;
        }
        // Keys are module specifiers and values are full module source. Every "melronor-ui/..."
        // specifier that the rewrites above produce needs its own entry here.
        JsonObject jsonObject = new JsonObject();
        // i18n-catalog, mils, graph, call-dag-view, model-text-view and causal-matrix-view go in
        // as read, with no import rewrites applied here.
        jsonObject["melronor-ui/i18n-catalog.js"] = JsonValue.Create(i18nCatalog, default(JsonNodeOptions?));
        jsonObject["melronor-ui/i18n.js"] = JsonValue.Create(i18nModule, default(JsonNodeOptions?));
        jsonObject["melronor-ui/mils.js"] = JsonValue.Create(milsModule, default(JsonNodeOptions?));
        jsonObject["melronor-ui/graph.js"] = JsonValue.Create(graphModule, default(JsonNodeOptions?));
        jsonObject["melronor-ui/model-viewer-data.js"] = JsonValue.Create(modelViewerData, default(JsonNodeOptions?));
        jsonObject["melronor-ui/call-dag-view.js"] = JsonValue.Create(callDagView, default(JsonNodeOptions?));
        jsonObject["melronor-ui/model-text-view.js"] = JsonValue.Create(modelTextView, default(JsonNodeOptions?));
        jsonObject["melronor-ui/causal-matrix-view.js"] = JsonValue.Create(causalMatrixView, default(JsonNodeOptions?));
        jsonObject["melronor-ui/causal-graph-view.js"] = JsonValue.Create(causalGraphView, default(JsonNodeOptions?));
        jsonObject["melronor-ui/model-viewers.js"] = JsonValue.Create(modelViewers, default(JsonNodeOptions?));
        string modulesJson = jsonObject.ToJsonString(HostStudioViewsHtml.camelOptions);
        string escapedModules = modulesJson.Replace("<", "\\u003c").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        // Only the lowercase "</style" is rewritten, for example "</style>" becomes "<\/style>",
        // so the stylesheet text does not close an enclosing style element early.
        string safeCss = studioCss.Replace("</style", "<\\/style");
        Tuple<string, string, string> tuple = new Tuple<string, string, string>(escapedModules, vendorAssetsGzip, safeCss);
        // The cache is written only when both the mils module and the vendor assets are non-empty.
        // The tuple is returned either way, so a build with either of them empty still serves its
        // caller but leaves the cache as it was.
        if (!string.IsNullOrEmpty(milsModule) && !string.IsNullOrEmpty(vendorAssets))
        {
            HostStudioViewsHtml.cachedUiBundle = FSharpOption<Tuple<string, string, string>>.Some(tuple);
        }
        return tuple;
    }

    /// <summary>
    /// Appends one option object with the string properties id, label, description and
    /// recommendedTool, in that order, to the given array.
    /// </summary>
    internal static void AddFollowUpOption(JsonArray options, string id, string label, string desc, string toolName)
    {
        JsonObject jsonObject = new JsonObject();
        JsonObject jsonObject2 = jsonObject;
        string propertyName = "id";
        string value = id;
        JsonNodeOptions? nullable = default;
        jsonObject2[propertyName] = JsonValue.Create(value, nullable);
        JsonObject jsonObject3 = jsonObject;
        string propertyName2 = "label";
        string value2 = label;
        nullable = default;
        jsonObject3[propertyName2] = JsonValue.Create(value2, nullable);
        JsonObject jsonObject4 = jsonObject;
        string propertyName3 = "description";
        string value3 = desc;
        nullable = default;
        jsonObject4[propertyName3] = JsonValue.Create(value3, nullable);
        JsonObject jsonObject5 = jsonObject;
        string propertyName4 = "recommendedTool";
        string value4 = toolName;
        nullable = default;
        jsonObject5[propertyName4] = JsonValue.Create(value4, nullable);
        options.Add(jsonObject);
    }

    /// <summary>
    /// Returns a node tagged "melronor-followup-expansion/1". The project name falls back to
    /// "DSProject" when it is null, empty or whitespace. The hash and both URLs are stored exactly
    /// as passed.
    /// </summary>
    public static JsonObject buildFollowUpExpansionNode(string projectName, string sourceSha256, string previewUrl, string downloadUrl)
    {
        JsonObject jsonObject = new JsonObject();
        JsonObject jsonObject2 = jsonObject;
        string propertyName = "schema";
        string value = "melronor-followup-expansion/1";
        JsonNodeOptions? nullable = default;
        jsonObject2[propertyName] = JsonValue.Create(value, nullable);
        JsonObject jsonObject3 = jsonObject;
        string propertyName2 = "projectName";
        string value2;
        if (string.IsNullOrWhiteSpace(projectName))
        {
            value2 = "DSProject";
        }
        else
        {
            value2 = projectName;
        }
        nullable = default;
        jsonObject3[propertyName2] = JsonValue.Create(value2, nullable);
        JsonObject jsonObject4 = jsonObject;
        string propertyName3 = "sourceSha256";
        string value3 = sourceSha256;
        nullable = default;
        jsonObject4[propertyName3] = JsonValue.Create(value3, nullable);
        JsonObject jsonObject5 = jsonObject;
        string propertyName4 = "studioViewsPreviewUrl";
        string value4 = previewUrl;
        nullable = default;
        jsonObject5[propertyName4] = JsonValue.Create(value4, nullable);
        JsonObject jsonObject6 = jsonObject;
        string propertyName5 = "studioViewsDownloadUrl";
        string value5 = downloadUrl;
        nullable = default;
        jsonObject6[propertyName5] = JsonValue.Create(value5, nullable);
        JsonObject jsonObject7 = jsonObject;
        string propertyName6 = "agentInstruction";
        // Fixed Korean text. It tells the agent to show the DSL source and the Studio Views HTML
        // links first, then ask which further artifact to build.
        string value6 = "기본 DSL(.ds2) 원문과 DS Studio Views 통합 결과 HTML(웹 미리보기 URL 및 로컬 오프라인 다운로드 링크)을 먼저 사용자에게 제시한 뒤, 추가로 어떤 산출물(3D 디지털 트윈, HMI/SCADA 운전 화면, PLC 제어 프로그램, 표준 AASX 패키지)을 생성·확장할지 후속 질문으로 물어보세요.";
        nullable = default;
        jsonObject7[propertyName6] = JsonValue.Create(value6, nullable);
        JsonObject jsonObject8 = jsonObject;
        string propertyName7 = "questionKo";
        string value7 = "기본 공정 DSL(.ds2) 모델과 다이어그램·DS Studio Views(흐름/내부 동작/시퀀스/입체 구조/시간 분석/모델 요약/인과 관계) 통합 HTML이 준비되었습니다. 이어서 아래 항목 중 어떤 작업을 추가로 진행할까요?";
        nullable = default;
        jsonObject8[propertyName7] = JsonValue.Create(value7, nullable);
        JsonObject jsonObject9 = jsonObject;
        string propertyName8 = "suggestedQuestion";
        // Holds exactly the same text as questionKo. An edit to one must be copied to the other to
        // keep the two fields equal.
        string value8 = "기본 공정 DSL(.ds2) 모델과 다이어그램·DS Studio Views(흐름/내부 동작/시퀀스/입체 구조/시간 분석/모델 요약/인과 관계) 통합 HTML이 준비되었습니다. 이어서 아래 항목 중 어떤 작업을 추가로 진행할까요?";
        nullable = default;
        jsonObject9[propertyName8] = JsonValue.Create(value8, nullable);
        nullable = default;
        // The options are added in a fixed order: 3d, hmi, plc, aasx, refine. The labels are
        // numbered 1 to 5 to match. hmi, plc and aasx share the tool melronor.artifact.export, so
        // only the id tells them apart.
        JsonArray jsonArray = new JsonArray(nullable);
        AddFollowUpOption(jsonArray, "3d", "1. 3D 디지털 트윈 장면 (3D Digital Twin)", "로봇·컨베이어·지그 등 3D 설비 에셋 배치 및 공정 시뮬레이션 모션 연동", "melronor.scene.render");
        AddFollowUpOption(jsonArray, "hmi", "2. HMI / SCADA 운전 화면 (Operator HMI & SCADA)", "수동·자동 운전 조작반, 안전 인터록 상태 표시 및 설비 감시 화면 생성", "melronor.artifact.export");
        AddFollowUpOption(jsonArray, "plc", "3. PLC 제어 프로그램 (IEC 61131-3 ST / LD / LS XG5000 / Siemens TIA)", "5-Zone 표준 ST/LD 제어 코드 및 벤더별 PLC 프로젝트 패키지 추출", "melronor.artifact.export");
        AddFollowUpOption(jsonArray, "aasx", "4. 표준 IDTA AASX 패키지 (.aasx)", "SequenceControlData 서브모델이 포함된 IDTA Part 5 표준 AASX 패키지 내보내기", "melronor.artifact.export");
        AddFollowUpOption(jsonArray, "refine", "5. 공정 조건·인터록·사이클 타임 상세 수정", "병렬 분기, 제품 토큰(product/skip when), 물리 I/O 주소(%IX/%QX), 안전 인터록 추가·수정", "melronor.ai.probe");
        jsonObject["options"] = jsonArray;
        return jsonObject;
    }

    /// <summary>
    /// Normalizes the source, runs analysis and HostMils on it, and gathers the supplied artifact
    /// texts into one object. It then emits an HTML page with the artifacts, the MILS snapshot and
    /// the source embedded as script values, plus inline code that fills seven tab panes.
    /// </summary>
    public static string buildDigitalTwinShowcaseHtml(string repoRoot, string source, string projectName, int scanPeriodMs, string stCode, string xgiSt, string tiaScl, string plcopenXml, string hmiHtml, string opcUaXml, string timingSvg, string usdaText)
    {
        string value;
        // A null source becomes "", and CRLF becomes LF. The same normalized text feeds
        // AuthoringEngine.analyze, HostMils and DS2_SOURCE, so "a\r\nb" and "a\nb" produce the
        // same analysis input.
        string text = (source == null ? "" : source).Replace("\r\n", "\n");
        AuthoringResult authoringResult = AuthoringEngine.analyze(text);
        // The page title is chosen in this order: the projectName argument, then the name found by
        // analysis, then "MELRONOR_Smart_Line". Each step skips null or whitespace values.
        if (!string.IsNullOrWhiteSpace(projectName))
        {
            value = projectName;
        }
        else if (!string.IsNullOrWhiteSpace(authoringResult.projectName))
        {
            value = authoringResult.projectName;
        }
        else
        {
            value = "MELRONOR_Smart_Line";
        }
        JsonObject jsonObject;
        JsonObject jsonObject2;
        try
        {
            // Any exception from HostMils is caught. The snapshot then becomes
            // {status:"unsupported", reason:<message>}, so the page is still produced. Its MILS
            // Status card shows that status, or 'OK' when the snapshot has no status.
            jsonObject = HostMils.runFromSource(text, new JsonObject(default(JsonNodeOptions?)));
        }
        catch (Exception ex)
        {
            jsonObject2 = new JsonObject(default(JsonNodeOptions?));
            JsonObject jsonObject3 = jsonObject2;
            string propertyName = "status";
            string value2 = "unsupported";
            JsonNodeOptions? nullable = default;
            jsonObject3[propertyName] = JsonValue.Create(value2, nullable);
            JsonObject jsonObject4 = jsonObject2;
            string propertyName2 = "reason";
            string value3 = ex.Message;
            nullable = default;
            jsonObject4[propertyName2] = JsonValue.Create(value3, nullable);
            jsonObject = jsonObject2;
        }
        // From here jsonObject2 holds the MILS snapshot, and jsonObject is reused as a new, empty
        // artifacts object.
        jsonObject2 = jsonObject;
        jsonObject = new JsonObject(default(JsonNodeOptions?));
        JsonObject jsonObject5 = jsonObject;
        string propertyName3 = "schema";
        string value4 = "melronor-engineering-artifacts/1";
        JsonNodeOptions? nullable2 = default;
        jsonObject5[propertyName3] = JsonValue.Create(value4, nullable2);
        JsonObject jsonObject6 = jsonObject;
        string propertyName4 = "projectName";
        string value5 = value;
        nullable2 = default;
        jsonObject6[propertyName4] = JsonValue.Create(value5, nullable2);
        JsonObject jsonObject7 = jsonObject;
        string propertyName5 = "scanPeriodMs";
        int value6 = scanPeriodMs;
        nullable2 = default;
        jsonObject7[propertyName5] = JsonValue.Create(value6, nullable2);
        JsonObject jsonObject8 = jsonObject;
        string propertyName6 = "sourceHash";
        string value7 = authoringResult.sourceHash;
        nullable2 = default;
        jsonObject8[propertyName6] = JsonValue.Create(value7, nullable2);
        JsonObject jsonObject9 = jsonObject;
        string propertyName7 = "program5ZoneSt";
        // Each artifact argument goes through the same null-to-"" and CRLF-to-LF step. Every
        // artifact key is therefore present as a string, possibly empty, never null.
        string value8 = (stCode == null ? "" : stCode).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject9[propertyName7] = JsonValue.Create(value8, nullable2);
        JsonObject jsonObject10 = jsonObject;
        string propertyName8 = "lsXgiSt";
        string value9 = (xgiSt == null ? "" : xgiSt).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject10[propertyName8] = JsonValue.Create(value9, nullable2);
        JsonObject jsonObject11 = jsonObject;
        string propertyName9 = "siemensTiaScl";
        string value10 = (tiaScl == null ? "" : tiaScl).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject11[propertyName9] = JsonValue.Create(value10, nullable2);
        JsonObject jsonObject12 = jsonObject;
        string propertyName10 = "plcopenXml";
        string value11 = (plcopenXml == null ? "" : plcopenXml).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject12[propertyName10] = JsonValue.Create(value11, nullable2);
        JsonObject jsonObject13 = jsonObject;
        string propertyName11 = "hmiPanelHtml";
        string value12 = (hmiHtml == null ? "" : hmiHtml).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject13[propertyName11] = JsonValue.Create(value12, nullable2);
        JsonObject jsonObject14 = jsonObject;
        string propertyName12 = "opcuaNodesetXml";
        string value13 = (opcUaXml == null ? "" : opcUaXml).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject14[propertyName12] = JsonValue.Create(value13, nullable2);
        JsonObject jsonObject15 = jsonObject;
        string propertyName13 = "timingSvg";
        string value14 = (timingSvg == null ? "" : timingSvg).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject15[propertyName13] = JsonValue.Create(value14, nullable2);
        JsonObject jsonObject16 = jsonObject;
        string propertyName14 = "usdaScene";
        string value15 = (usdaText == null ? "" : usdaText).Replace("\r\n", "\n");
        nullable2 = default;
        jsonObject16[propertyName14] = JsonValue.Create(value15, nullable2);
        // The artifacts and the snapshot get the same <, U+2028 and U+2029 escaping as the UI
        // bundle. The source is serialized as a JSON string, so it becomes a quoted JavaScript
        // string literal before escaping.
        string item = jsonObject.ToJsonString(HostStudioViewsHtml.camelOptions);
        string value16 = item.Replace("<", "\\u003c").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        string item2 = jsonObject2.ToJsonString(HostStudioViewsHtml.camelOptions);
        string value17 = item2.Replace("<", "\\u003c").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        string item3 = JsonSerializer.Serialize<string>(text, HostStudioViewsHtml.camelOptions);
        string value18 = item3.Replace("<", "\\u003c").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        // The initial capacity is the snapshot length plus the artifacts length plus 16000 for the
        // fixed markup. The source length is not counted; the builder grows if the estimate is
        // short.
        StringBuilder stringBuilder = new StringBuilder(value17.Length + value16.Length + 16000);
        // The CSP allows inline scripts and styles, data: and blob: images, and frames from self,
        // blob: and data:. It blocks every network connection (connect-src 'none'), so the page
        // works only with what is embedded in it.
        StringBuilder stringBuilder2 = stringBuilder.Append("<!doctype html>\n<html lang=\"ko\">\n<head>\n<meta charset=\"utf-8\">\n<meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">\n<meta http-equiv=\"Content-Security-Policy\" content=\"default-src 'none'; script-src 'unsafe-inline'; style-src 'unsafe-inline'; img-src data: blob:; frame-src 'self' blob: data:; connect-src 'none'; object-src 'none'; base-uri 'none'; form-action 'none'\">\n");
        // The project name passes through lsa before it goes into the title and the header. The
        // embedded JSON values further down do not.
        stringBuilder2 = stringBuilder.AppendFormat("<title>{0} · MELRONOR V3 Showcase Bridge</title>\n", lsa(value));
        stringBuilder2 = stringBuilder.Append("<style>:root{--bg:#f1f5f9;--panel:#fff;--alt:#f8fafc;--text:#0f172a;--muted:#475569;--line:#cbd5e1;--accent:#0284c7}*{box-sizing:border-box}body{margin:0;background:var(--bg);color:var(--text);font:14px/1.5 system-ui,\"Malgun Gothic\",sans-serif}header{padding:14px 22px;background:var(--panel);border-bottom:1px solid var(--line);display:flex;justify-content:space-between;align-items:center;flex-wrap:wrap;gap:10px}main{max-width:1520px;margin:auto;padding:16px 22px;display:grid;gap:14px}.tabs{display:flex;flex-wrap:wrap;gap:6px;padding:8px;background:var(--panel);border:1px solid var(--line);border-radius:10px}.tabs button{border:1px solid var(--line);background:var(--alt);border-radius:7px;padding:6px 12px;font-weight:700;cursor:pointer}.tabs button[aria-selected=true]{background:#e0f2fe;border-color:var(--accent);color:#0369a1}.card{background:var(--panel);border:1px solid var(--line);border-radius:12px;padding:16px}.pane[hidden]{display:none}pre{margin:0;padding:12px;background:var(--alt);border:1px solid var(--line);border-radius:8px;overflow:auto;max-height:480px;font:12px/1.6 ui-monospace,Consolas,monospace}.kpis{display:grid;grid-template-columns:repeat(auto-fit,minmax(190px,1fr));gap:10px;margin-bottom:12px}.kpi{padding:10px 12px;border:1px solid var(--line);border-radius:8px;background:var(--alt)}.kpi strong{display:block;font-size:18px;margin-top:4px}</style>\n</head>\n<body>\n");
        stringBuilder2 = stringBuilder.AppendFormat("<header><div><strong>MELRONOR Platform · Digital Twin Showcase Bridge</strong> · <span>{0}</span></div><div><span style=\"font-size:12px;color:var(--muted)\">scan={1}ms · scope=DISPLAY_PREVIEW · vendorIdeImport=NOT_RUN · physicalAcceptance=NOT_RUN</span></div></header>\n<main>\n", lsa(value), scanPeriodMs);
        // Each data-tab value must match a section id of the form "pane-"+value. The click handler
        // shows only the section with that id and hides every other .pane.
        stringBuilder2 = stringBuilder.Append("<nav class=\"tabs\" role=\"tablist\"><button type=\"button\" data-tab=\"overview\" aria-selected=\"true\">1. 공정 · MILS 요약</button><button type=\"button\" data-tab=\"timing\" aria-selected=\"false\">2. Takt · 타이밍</button><button type=\"button\" data-tab=\"roi\" aria-selected=\"false\">3. CAPEX · ROI 추정</button><button type=\"button\" data-tab=\"code\" aria-selected=\"false\">4. DS2 ↔ PLC 코드</button><button type=\"button\" data-tab=\"hmi\" aria-selected=\"false\">5. Web HMI · EVDAZA Ω̃</button><button type=\"button\" data-tab=\"usda\" aria-selected=\"false\">6. OpenUSD · OPC UA</button><button type=\"button\" data-tab=\"bridge\" aria-selected=\"false\">7. Lib3D V3 연동 번들</button></nav>\n");
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-overview\" class=\"pane card\"><div class=\"kpis\" id=\"kpi-host\"></div><pre id=\"ds2-view\"></pre></section>\n");
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-timing\" class=\"pane card\" hidden><div id=\"timing-host\"></div></section>\n");
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-roi\" class=\"pane card\" hidden><h2>설비 투자 및 ROI 기준 모델</h2><p>Lib3D 3D 쇼케이스 HTML(`lib3d.factory.export_html`)에서 배치 설비 자산 수량과 연동해 CAPEX/Payback을 대화형으로 계산합니다.</p></section>\n");
        // Each data-code value must equal an artifact key, because the handler shows
        // A[b.dataset.code]. The first button's key is also the one shown when the page loads.
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-code\" class=\"pane card\" hidden><div class=\"tabs\" style=\"margin-bottom:10px\"><button type=\"button\" data-code=\"program5ZoneSt\" aria-selected=\"true\">IEC 61131-3 5-Zone ST</button><button type=\"button\" data-code=\"lsXgiSt\" aria-selected=\"false\">LS XGI ST</button><button type=\"button\" data-code=\"siemensTiaScl\" aria-selected=\"false\">Siemens TIA SCL</button><button type=\"button\" data-code=\"plcopenXml\" aria-selected=\"false\">PLCopen TC6</button></div><pre id=\"code-view\"></pre></section>\n");
        // The iframe is sandboxed with allow-scripts only, without allow-same-origin. HMI HTML
        // loaded through srcdoc can run its scripts but gets an opaque origin.
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-hmi\" class=\"pane card\" hidden><h2>EVDAZA 소프트 오메가 엔트로피 (Ω̃) &amp; Web HMI</h2><iframe id=\"hmi-frame\" sandbox=\"allow-scripts\" style=\"width:100%;height:420px;border:1px solid var(--line);border-radius:8px;background:#fff\"></iframe></section>\n");
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-usda\" class=\"pane card\" hidden><h2>OpenUSD 3D 씬 기술서 &amp; OPC UA NodeSet</h2><pre id=\"usda-view\"></pre></section>\n");
        stringBuilder2 = stringBuilder.Append("<section id=\"pane-bridge\" class=\"pane card\" hidden><h2>Lib3D Factory MCP (`engineeringArtifacts`) 직렬화 페이로드</h2><pre id=\"bridge-json\"></pre></section>\n</main>\n");
        // The artifacts become window.__MELRONOR_ENGINEERING_ARTIFACTS__, and the snapshot and
        // source become constants. Each is emitted as a JSON expression directly inside the script
        // element.
        stringBuilder2 = stringBuilder.Append("<script>\nwindow.__MELRONOR_ENGINEERING_ARTIFACTS__ = ");
        stringBuilder2 = stringBuilder.Append(value16);
        stringBuilder2 = stringBuilder.Append(";\nconst MILS_SNAPSHOT = ");
        stringBuilder2 = stringBuilder.Append(value17);
        stringBuilder2 = stringBuilder.Append(";\nconst DS2_SOURCE = ");
        stringBuilder2 = stringBuilder.Append(value18);
        // Text panes are filled through textContent. The timing SVG is parsed with DOMParser and
        // kept only if the root is an svg element in the SVG namespace with no parsererror. Before
        // import, script, foreignObject, iframe, object and embed elements are removed, along with
        // on* attributes and javascript: hrefs. Otherwise the pane shows 'Timing SVG unavailable'.
        // The USD pane falls back to the OPC UA XML when usdaScene is empty.
        stringBuilder2 = stringBuilder.Append(";\nconst A = window.__MELRONOR_ENGINEERING_ARTIFACTS__;\ndocument.getElementById('ds2-view').textContent = DS2_SOURCE;\nconst kpiHost = document.getElementById('kpi-host');\nconst kpiRows = [['Project', String(A.projectName ?? '')], ['Scan Period', String(A.scanPeriodMs ?? '') + ' ms'], ['MILS Status', String((MILS_SNAPSHOT && MILS_SNAPSHOT.status) || 'OK')], ['Scope', 'DISPLAY_PREVIEW / NOT_RUN']];\nkpiHost.replaceChildren(...kpiRows.map(([label, val]) => { const card = document.createElement('div'); card.className = 'kpi'; card.appendChild(document.createTextNode(label)); const strong = document.createElement('strong'); strong.textContent = val; card.appendChild(strong); return card; }));\nconst timingHost = document.getElementById('timing-host');\nconst mountSafeTimingSvg = (svgText) => { if (typeof svgText === 'string' && svgText.trim()) { try { const parsed = new DOMParser().parseFromString(svgText, 'image/svg+xml'); const root = parsed && parsed.documentElement; if (root && root.namespaceURI === 'http://www.w3.org/2000/svg' && root.localName === 'svg' && !parsed.querySelector('parsererror')) { for (const bad of root.querySelectorAll('script,foreignObject,iframe,object,embed')) bad.remove(); for (const el of [root, ...root.querySelectorAll('*')]) { for (const attr of Array.from(el.attributes)) { const n = attr.name.toLowerCase(); const v = (attr.value || '').trim().toLowerCase(); if (n.startsWith('on') || ((n === 'href' || n === 'xlink:href') && v.startsWith('javascript:'))) el.removeAttribute(attr.name); } } timingHost.replaceChildren(document.importNode(root, true)); return; } } catch {} } const p = document.createElement('p'); p.textContent = 'Timing SVG unavailable'; timingHost.replaceChildren(p); };\nmountSafeTimingSvg(A.timingSvg);\ndocument.getElementById('code-view').textContent = A.program5ZoneSt || '';\nif (A.hmiPanelHtml) document.getElementById('hmi-frame').srcdoc = A.hmiPanelHtml;\ndocument.getElementById('usda-view').textContent = A.usdaScene || A.opcuaNodesetXml || '';\ndocument.getElementById('bridge-json').textContent = JSON.stringify(A, null, 2);\nfor (const b of document.querySelectorAll('[data-tab]')) { b.addEventListener('click', () => { for (const x of document.querySelectorAll('[data-tab]')) x.setAttribute('aria-selected', String(x === b)); for (const p of document.querySelectorAll('.pane')) p.hidden = p.id !== 'pane-' + b.dataset.tab; }); }\nfor (const b of document.querySelectorAll('[data-code]')) { b.addEventListener('click', () => { for (const x of document.querySelectorAll('[data-code]')) x.setAttribute('aria-selected', String(x === b)); document.getElementById('code-view').textContent = A[b.dataset.code] || ''; }); }\n</script>\n</body>\n</html>\n");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// An F# function object that returns File.Exists(path), for use wherever an
    /// FSharpFunc&lt;string,bool&gt; is expected.
    /// </summary>
    [Serializable]
    internal sealed class FileExistsPredicate : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal FileExistsPredicate()
        {
        }

        public override bool Invoke(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// A single shared instance. The class holds no state, so one object serves every caller.
        /// </summary>
        internal static readonly HostStudioViewsHtml.FileExistsPredicate Instance = new HostStudioViewsHtml.FileExistsPredicate();
    }
}
