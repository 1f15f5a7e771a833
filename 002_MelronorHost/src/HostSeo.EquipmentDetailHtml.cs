/*
 * Builds a complete, self-contained Korean-language HTML detail page for one library model as a
 * single string. renderEquipmentDetailHtml derives absolute and relative URLs from the public
 * origin and the model id, then builds the title, the description and the dimension text once and
 * reuses them in the head metadata, the JSON-LD block and the visible body. A StringBuilder
 * assembles the head, breadcrumb, hero, download buttons, spec table, related-model cards and
 * footer in document order. The stylesheet constant is inlined into the head, so the page needs no
 * separate CSS request.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Melronor.Host;

public static partial class HostSeo
{
    /// <summary>
    /// Inlined into the style tag below; its class names (hero, badges, cta, specs, grid, card,
    /// foot) match the markup the method writes, and the media query stacks the hero into one
    /// column under 740px.
    /// </summary>
    private const string detailPageCss =
        "body{margin:0;background:#0e121a;color:#e7edf7;font:15px/1.6 -apple-system,BlinkMacSystemFont,\"Segoe UI\",\"Noto Sans KR\",sans-serif}\n" +
        "a{color:#7cb2ff;text-decoration:none}a:hover{text-decoration:underline}\n" +
        ".top{display:flex;flex-wrap:wrap;gap:14px;align-items:center;justify-content:space-between;padding:14px 24px;border-bottom:1px solid #243045;background:#121824}\n" +
        ".brand{font-weight:700;color:#fff;font-size:16px}.nav{display:flex;flex-wrap:wrap;gap:14px;font-size:14px}\n" +
        ".wrap{max-width:1080px;margin:0 auto;padding:24px 20px 56px}\n" +
        ".bc{font-size:13px;color:#93a4bd;margin-bottom:16px}.bc span{margin:0 6px}\n" +
        ".hero{display:grid;grid-template-columns:280px 1fr;gap:28px;align-items:start;background:#151c29;border:1px solid #26334a;border-radius:14px;padding:24px}\n" +
        "@media(max-width:740px){.hero{grid-template-columns:1fr}}\n" +
        ".thumb{width:100%;max-width:280px;aspect-ratio:1/1;object-fit:contain;border-radius:10px;background:#0c1018;border:1px solid #233046}\n" +
        ".badges{display:flex;flex-wrap:wrap;gap:8px;margin:8px 0 14px}\n" +
        ".badge{display:inline-block;padding:3px 10px;border-radius:999px;font-size:12px;background:#1d2a42;color:#b8d4ff;border:1px solid #2f456b}\n" +
        "h1{margin:0 0 8px;font-size:26px;line-height:1.25}h2{margin:28px 0 12px;font-size:19px}\n" +
        ".cta{display:flex;flex-wrap:wrap;gap:10px;margin-top:16px}\n" +
        ".btn{display:inline-block;padding:10px 16px;border-radius:8px;font-weight:600;font-size:14px;border:1px solid #35507d;background:#1b2840;color:#fff}\n" +
        ".btn.pri{background:#2b63f1;border-color:#2b63f1}.btn:hover{text-decoration:none;filter:brightness(1.08)}\n" +
        ".specs{width:100%;border-collapse:collapse;background:#151c29;border:1px solid #26334a;border-radius:10px;overflow:hidden}\n" +
        ".specs th,.specs td{padding:10px 14px;border-bottom:1px solid #222e43;text-align:left;font-size:14px}\n" +
        ".specs th{width:220px;color:#9eb0c9;background:#111723;font-weight:600}\n" +
        ".grid{display:grid;grid-template-columns:repeat(auto-fill,minmax(210px,1fr));gap:14px}\n" +
        ".card{display:block;background:#151c29;border:1px solid #26334a;border-radius:10px;padding:12px;color:#e7edf7}\n" +
        ".card:hover{border-color:#4b7be5;text-decoration:none}\n" +
        ".card img{width:100%;aspect-ratio:1/1;object-fit:contain;border-radius:6px;background:#0c1018;margin-bottom:8px}\n" +
        ".card strong{display:block;font-size:14px;line-height:1.35;margin-bottom:4px}.card small{color:#8fa1bc;font-size:12px}\n" +
        ".cats{display:flex;flex-wrap:wrap;gap:8px;margin:14px 0 20px}\n" +
        ".pager{display:flex;gap:12px;align-items:center;justify-content:center;margin-top:26px}\n" +
        ".foot{margin-top:40px;padding-top:18px;border-top:1px solid #233046;font-size:13px;color:#8fa1bc}";

    /// <summary>
    /// related holds (id, name, hasThumb) tuples, one card each; an empty list drops the whole
    /// related section.
    /// </summary>
    public static string renderEquipmentDetailHtml(string publicOrigin, HostLibrary.LibrarySeoModel model, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, bool>> related)
    {
        string origin = publicOrigin.TrimEnd('/');
        // The id is percent-escaped in every URL, e.g. "arm 01" becomes "arm%2001"; detailUrl is
        // absolute because it feeds the canonical link, the social tags and the JSON-LD, while the
        // viewer and thumbnail paths stay site-relative.
        string detailUrl = $"{origin}/library/models/{Uri.EscapeDataString(model.idValue)}";
        string viewerUrl = $"/ui/library/?model={Uri.EscapeDataString(model.idValue)}";
        string thumbPath = $"/ui/library/thumbnails/{Uri.EscapeDataString(model.idValue)}.png";
        // The social and JSON-LD image must be absolute, so the thumbnail path gets the origin,
        // with a fixed fallback image when the model has no thumbnail.
        string thumbUrl = model.hasThumbnailValue ? $"{origin}{thumbPath}" : "https://vallezo.com/images/vallezo-logo-512.png";
        // Only a size with exactly three components is formatted, using the invariant culture so
        // decimals use a dot and "0.##" trims to two places, e.g. {1.25, 2, 0.3333} gives "1.25m ×
        // 2m × 0.33m"; any other size falls back to fixed text.
        string dimStr = model.sizeMetersValue is { } d && d.Value.Length == 3
            ? string.Format(CultureInfo.InvariantCulture, "{0:0.##}m × {1:0.##}m × {2:0.##}m", d.Value[0], d.Value[1], d.Value[2])
            : "표준 모델 치수(3D 뷰어 참조)";
        string title = $"{model.labelValue} ({model.idValue}) — 무료 3D 산업 설비 GLB · AASX · DS2 모델 | ValleZo 3D Library";
        // The description template depends on whether the model's own description is blank; both
        // variants embed the dimension text and the joint count, and the result is reused in the
        // meta tags, the JSON-LD and the hero paragraph.
        var desc = string.IsNullOrWhiteSpace(model.descriptionValue)
            ? $"{model.labelValue} ({model.categoryValue}) 무료 키리스({model.dataLicenseValue}) 산업용 3D 설비 모델. 치수 {dimStr}, 관절 {model.jointNamesValue.Length}축, GLB·ZIP·IDTA v3.0.1 AASX·DS2 제어 코드 다운로드 및 브라우저 3D 뷰어 지원."
            : $"{model.labelValue} — {model.descriptionValue} ({model.categoryValue}) 무료 키리스({model.dataLicenseValue}) 3D 산업 설비 모델. 치수 {dimStr}, 관절 {model.jointNamesValue.Length}축, GLB·ZIP·IDTA v3.0.1 AASX·DS2 제어 코드 제공.";
        // With both path and hash, the hash is appended as a v query parameter, so the URL changes
        // whenever the hash does; with a path only, the plain path is used; with no path, null
        // suppresses the GLB button and redirects contentUrl to the viewer.
        string? glbHref = model.glbPathValue != null && model.glbShaValue != null ? $"/ui/library/{model.glbPathValue.Value}?v={model.glbShaValue.Value}" : (model.glbPathValue != null ? "/ui/library/" + model.glbPathValue.Value : null);
        string? archiveHref = model.archivePathValue != null && model.archiveShaValue != null ? $"/ui/library/{model.archivePathValue.Value}?v={model.archiveShaValue.Value}" : (model.archivePathValue != null ? "/ui/library/" + model.archivePathValue.Value : null);
        string aasxUrl = $"/ui/library/aasx/models/{Uri.EscapeDataString(model.idValue)}.aasx";
        string ds2Url = $"/ui/library/dsl/models/{Uri.EscapeDataString(model.idValue)}.v2.ds2";
        // contentUrl is absolute in either case: the GLB file when one exists, otherwise the
        // viewer page.
        string glbContentUrl = glbHref is { } g ? origin + g : origin + viewerUrl;
        // The $$$ raw string keeps single braces as literal JSON and interpolates only triple
        // braces; each value comes from jsonStr unquoted, so jsonStr must return a complete JSON
        // literal. The graph has three nodes: a 3DModel, a Dataset with GLB and AASX downloads,
        // and a three-step BreadcrumbList that mirrors the visible breadcrumb.
        string ld = $$$"""
{"@context":"https://schema.org","@graph":[{"@type":"3DModel","name":{{{jsonStr(model.labelValue)}}},"identifier":{{{jsonStr(model.idValue)}}},"description":{{{jsonStr(desc)}}},"url":{{{jsonStr(detailUrl)}}},"contentUrl":{{{jsonStr(glbContentUrl)}}},"encodingFormat":"model/gltf-binary","thumbnailUrl":{{{jsonStr(thumbUrl)}}},"license":"https://creativecommons.org/publicdomain/zero/1.0/","isAccessibleForFree":true,"creator":{"@type":"Organization","name":"ValleZo","url":"https://vallezo.com/"}},{"@type":"Dataset","name":{{{jsonStr(model.labelValue + " — AASX & 3D Digital Twin Package")}}},"identifier":{{{jsonStr(model.idValue)}}},"description":{{{jsonStr(desc)}}},"url":{{{jsonStr(detailUrl)}}},"license":"https://creativecommons.org/publicdomain/zero/1.0/","isAccessibleForFree":true,"keywords":[{{{jsonStr(model.labelValue)}}},{{{jsonStr(model.categoryValue)}}},"GLB","AASX","IDTA AAS 3.0","DS2","Industrial 3D Digital Twin"],"creator":{"@type":"Organization","name":"ValleZo","url":"https://vallezo.com/"},"distribution":[{"@type":"DataDownload","encodingFormat":"model/gltf-binary","contentUrl":{{{jsonStr(glbContentUrl)}}}},{"@type":"DataDownload","encodingFormat":"application/aas+zip","contentUrl":{{{jsonStr(origin + aasxUrl)}}}}]},{"@type":"BreadcrumbList","itemListElement":[{"@type":"ListItem","position":1,"name":"ValleZo DS Studio","item":{{{jsonStr(origin + "/")}}}},{"@type":"ListItem","position":2,"name":"3D 설비 라이브러리","item":{{{jsonStr(origin + "/library/models")}}}},{"@type":"ListItem","position":3,"name":{{{jsonStr(model.labelValue)}}},"item":{{{jsonStr(detailUrl)}}}}]}]}
""";
        // 4096 is only an initial capacity; the builder grows as needed.
        var sb = new StringBuilder(4096);
        sb.Append("<!doctype html>\n<html lang=\"ko\">\n<head>\n");
        sb.Append("  <meta charset=\"utf-8\">\n  <meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">\n");
        // Every dynamic value written into markup or attributes goes through htmlEnc.
        sb.AppendFormat("  <title>{0}</title>\n", htmlEnc(title));
        sb.AppendFormat("  <meta name=\"description\" content=\"{0}\">\n", htmlEnc(desc));
        sb.AppendFormat("  <link rel=\"canonical\" href=\"{0}\">\n", htmlEnc(detailUrl));
        sb.Append("  <meta property=\"og:type\" content=\"website\">\n  <meta property=\"og:site_name\" content=\"ValleZo DS Studio\">\n");
        sb.AppendFormat("  <meta property=\"og:title\" content=\"{0}\">\n", htmlEnc(title));
        sb.AppendFormat("  <meta property=\"og:description\" content=\"{0}\">\n", htmlEnc(desc));
        sb.AppendFormat("  <meta property=\"og:url\" content=\"{0}\">\n", htmlEnc(detailUrl));
        sb.AppendFormat("  <meta property=\"og:image\" content=\"{0}\">\n", htmlEnc(thumbUrl));
        sb.Append("  <meta name=\"twitter:card\" content=\"summary_large_image\">\n");
        sb.AppendFormat("  <meta name=\"twitter:title\" content=\"{0}\">\n", htmlEnc(title));
        sb.AppendFormat("  <meta name=\"twitter:description\" content=\"{0}\">\n", htmlEnc(desc));
        sb.AppendFormat("  <meta name=\"twitter:image\" content=\"{0}\">\n", htmlEnc(thumbUrl));
        // The JSON-LD is inserted without htmlEnc, because entity references are not decoded
        // inside a script element and would corrupt the JSON.
        sb.AppendFormat("  <script type=\"application/ld+json\">{0}</script>\n", ld);
        sb.AppendFormat("  <style>{0}</style>\n", detailPageCss);
        sb.Append("</head>\n<body>\n");
        sb.Append(renderHeaderNav());
        sb.Append("\n<main class=\"wrap\">\n");
        // The category is percent-escaped for the query string and HTML-encoded for the link text,
        // so one value is written safely in two different contexts.
        sb.AppendFormat("<nav class=\"bc\" aria-label=\"현재 위치\"><a href=\"/\">홈</a><span>›</span><a href=\"/library/models\">3D 산업 설비 라이브러리</a><span>›</span><a href=\"/library/models?category={0}\">{1}</a><span>›</span><span>{2}</span></nav>\n", Uri.EscapeDataString(model.categoryValue), htmlEnc(model.categoryValue), htmlEnc(model.labelValue));
        sb.Append("<section class=\"hero\">\n");
        // The visible image uses the relative thumbPath rather than the absolute thumbUrl; the
        // fallback image gets a plain alt text with just the label.
        if (model.hasThumbnailValue)
            sb.AppendFormat("  <img class=\"thumb\" src=\"{0}\" alt=\"{1} 3D 산업 설비 모델\" width=\"280\" height=\"280\">\n", htmlEnc(thumbPath), htmlEnc(model.labelValue));
        else
            sb.AppendFormat("  <img class=\"thumb\" src=\"{0}\" alt=\"{1}\" width=\"280\" height=\"280\">\n", htmlEnc("https://vallezo.com/images/vallezo-logo-512.png"), htmlEnc(model.labelValue));
        sb.Append("  <div>\n");
        sb.AppendFormat("    <h1>{0}</h1>\n", htmlEnc(model.labelValue));
        sb.Append("    <div class=\"badges\">");
        sb.AppendFormat("<span class=\"badge\">{0}</span>", htmlEnc(model.idValue));
        // The category badge is skipped for blank or whitespace categories, while the id, license
        // and format badges are always written.
        if (!string.IsNullOrWhiteSpace(model.categoryValue)) sb.AppendFormat("<span class=\"badge\">{0}</span>", htmlEnc(model.categoryValue));
        sb.AppendFormat("<span class=\"badge\">무료 키리스 · {0} / {1}</span>", htmlEnc(model.dataLicenseValue), htmlEnc(model.codeLicenseValue));
        sb.Append("<span class=\"badge\">IDTA AAS v3.0.1 · DS2 v2</span>");
        sb.Append("</div>\n");
        sb.AppendFormat("    <p>{0}</p>\n", htmlEnc(desc));
        sb.Append("    <div class=\"cta\">");
        sb.AppendFormat("<a class=\"btn pri\" href=\"{0}\">3D 인터랙티브 뷰어에서 보기</a>", htmlEnc(viewerUrl));
        sb.Append("<a class=\"btn\" href=\"/play\">DS Studio PLAY에서 시뮬레이션</a>");
        sb.Append("</div>\n  </div>\n</section>\n");
        sb.Append("<h2>다운로드 (로그인·API 키 불필요 · 상업/AI 활용 허용)</h2>\n<div class=\"cta\">");
        // The GLB and ZIP buttons appear only when their hrefs exist, and the size suffix appears
        // only when the byte count is known, formatted by formatBytes.
        if (glbHref is { } gh) { var glbSz = model.glbBytesValue != null ? $" ({formatBytes(model.glbBytesValue.Value)})" : ""; sb.AppendFormat("<a class=\"btn\" href=\"{0}\">GLB 3D 모델{1}</a>", htmlEnc(gh), htmlEnc(glbSz)); }
        if (archiveHref is { } ah) { var zipSz = model.archiveBytesValue != null ? $" ({formatBytes(model.archiveBytesValue.Value)})" : ""; sb.AppendFormat("<a class=\"btn\" href=\"{0}\">전체 패키지 ZIP{1}</a>", htmlEnc(ah), htmlEnc(zipSz)); }
        // The AASX and DS2 links are built from the id alone and are written for every model; no
        // existence check is made here.
        sb.AppendFormat("<a class=\"btn\" href=\"{0}\">IDTA v3.0.1 AASX 패키지</a>", htmlEnc(aasxUrl));
        sb.AppendFormat("<a class=\"btn\" href=\"{0}\">DS2 v2 제어 코드 (.v2.ds2)</a>", htmlEnc(ds2Url));
        if (model.metadataPathValue != null) sb.AppendFormat("<a class=\"btn\" href=\"/ui/library/{0}\">메타데이터 JSON</a>", htmlEnc(model.metadataPathValue.Value));
        sb.Append("</div>\n");
        sb.Append("<h2>기술 사양 및 메타데이터</h2>\n<table class=\"specs\"><tbody>\n");
        sb.AppendFormat("<tr><th>모델 ID</th><td><code>{0}</code></td></tr>\n", htmlEnc(model.idValue));
        // This row tests for an exactly empty category, so a whitespace-only category is shown
        // as-is here even though the badge above skipped it.
        sb.AppendFormat("<tr><th>산업 분류</th><td>{0}</td></tr>\n", htmlEnc(string.Equals(model.categoryValue, "") ? "일반 산업 설비" : model.categoryValue));
        sb.AppendFormat("<tr><th>외형 치수 (W × H × D)</th><td>{0}</td></tr>\n", htmlEnc(dimStr));
        // No joints gives the fixed-equipment text; otherwise the count and the names are shown,
        // e.g. ["j1","j2"] gives "2축 (j1, j2)".
        string joints = model.jointNamesValue.IsEmpty
            ? "고정형(참조 설비)"
            : $"{model.jointNamesValue.Length}축 ({string.Join(", ", model.jointNamesValue)})";
        sb.AppendFormat("<tr><th>구동 관절</th><td>{0}</td></tr>\n", htmlEnc(joints));
        // The port row is written only when the model lists ports.
        if (!model.portNamesValue.IsEmpty)
            sb.AppendFormat("<tr><th>연결 포트</th><td>{0}</td></tr>\n", htmlEnc(string.Join(", ", model.portNamesValue)));
        sb.AppendFormat("<tr><th>라이선스</th><td>3D 형상/데이터 {0} · 소스 코드 {1} (저장·상업·AI 학습 허용, 키리스)</td></tr>\n", htmlEnc(model.dataLicenseValue), htmlEnc(model.codeLicenseValue));
        // The release row is written only when a non-blank version exists.
        if (!string.IsNullOrWhiteSpace(model.releaseVersionValue)) sb.AppendFormat("<tr><th>릴리스 버전</th><td>{0}</td></tr>\n", htmlEnc(model.releaseVersionValue));
        sb.Append("<tr><th>범위 안내</th><td><code>DISPLAY_PREVIEW</code> — 시각화·디지털 트윈·시퀀스 설계 참조용(실물 PLC 안전 검증 아님)</td></tr>\n");
        sb.Append("</tbody></table>\n");
        if (!related.IsEmpty)
        {
            // The heading names the current model's category.
            sb.AppendFormat("<h2>같은 분류({0})의 다른 3D 설비</h2>\n<div class=\"grid\">\n", htmlEnc(model.categoryValue));
            foreach (var it in related)
            {
                // Tuple order is (id, name, hasThumb), matching how the caller builds the related
                // list.
                var (id, name, hasThumb) = it;
                sb.AppendFormat("<a class=\"card\" href=\"/library/models/{0}\">", Uri.EscapeDataString(id));
                // Card images are lazy-loaded and written only when the related model has a
                // thumbnail; cards without one show just the name and id.
                if (hasThumb) sb.AppendFormat("<img src=\"/ui/library/thumbnails/{0}.png\" alt=\"{1}\" loading=\"lazy\" width=\"180\" height=\"180\">", Uri.EscapeDataString(id), htmlEnc(name));
                sb.AppendFormat("<strong>{0}</strong><small>{1}</small></a>\n", htmlEnc(name), htmlEnc(id));
            }
            sb.Append("</div>\n");
        }
        sb.Append("<footer class=\"foot\">ValleZo Public 3D Equipment Library · <a href=\"/ui/library/\">인터랙티브 3D 뷰어</a> · <a href=\"/library/models\">전체 설비 카탈로그</a> · <a href=\"/mcp-guide\">MCP AI 연결</a> · <a href=\"https://vallezo.com/\">ValleZo</a></footer>\n");
        sb.Append("</main>\n");
        // The document is closed here and returned as one string; nothing is written to the
        // response in this method.
        sb.Append("</body>\n</html>\n");
        return sb.ToString();
    }
}
