using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStudioViewsHtml
{
    /// <summary>
    /// The standalone ds_studio_views.html page: the studio UI modules (BuildUiBundle, memoized in
    /// cachedUiBundle) inlined as blob modules behind an import map, the vendor assets loaded on
    /// demand from their gzip+Base64 text, the studio CSS inline, and the source with its authoring
    /// analysis and MILS snapshot as window.__MELRONOR_STUDIO_VIEWS__; the page then imports
    /// melronor-ui/model-viewers.js. Every inline JSON value is script-safe escaped.
    /// </summary>
    public static string buildStudioViewsHtml(string repoRoot, string source)
    {
        string text = (source ?? "").Replace("\r\n", "\n");
        Tuple<string, string, string> bundle;
        lock (bundleGate)
        {
            bundle = cachedUiBundle != null ? cachedUiBundle.Value : BuildUiBundle(repoRoot, null);
        }
        AuthoringResult analysis = AuthoringEngine.analyze(text);
        JsonObject mils;
        try
        {
            mils = HostMils.runFromSource(text, new JsonObject());
        }
        catch (Exception ex)
        {
            mils = new JsonObject { ["status"] = "unsupported", ["reason"] = ex.Message };
        }
        var data = new JsonObject
        {
            ["source"] = text,
            ["analysis"] = JsonSerializer.SerializeToNode(analysis, camelOptions),
            ["mils"] = mils
        };
        string dataJson = data.ToJsonString(camelOptions).Replace("<", "\\u003c").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        string vendorJson = JsonSerializer.Serialize(bundle.Item2);
        string title = lsa(string.IsNullOrWhiteSpace(analysis.projectName) ? "DS Studio Views" : analysis.projectName);
        var sb = new StringBuilder(bundle.Item1.Length + bundle.Item2.Length + bundle.Item3.Length + dataJson.Length + 4000);
        sb.Append("<!doctype html>\n<html lang=\"ko\">\n<head>\n<meta charset=\"utf-8\">\n<meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">\n");
        sb.Append("<meta http-equiv=\"Content-Security-Policy\" content=\"default-src 'none'; script-src 'unsafe-inline' blob:; style-src 'unsafe-inline'; img-src data: blob:; connect-src 'none'; object-src 'none'; base-uri 'none'; form-action 'none'\">\n");
        sb.Append("<title>").Append(title).Append(" · DS Studio Views</title>\n<style>").Append(bundle.Item3).Append("</style>\n</head>\n<body>\n<main id=\"studio-views\"></main>\n");
        sb.Append("<script>\nwindow.__MELRONOR_STUDIO_VIEWS__ = ").Append(dataJson).Append(";\nconst MODULES = ").Append(bundle.Item1).Append(";\nconst VENDOR_GZIP_B64 = ").Append(vendorJson).Append(";\n");
        sb.Append("const imports = {};\nfor (const [k, v] of Object.entries(MODULES)) imports[k] = URL.createObjectURL(new Blob([v], { type: 'text/javascript' }));\n");
        sb.Append("const map = document.createElement('script'); map.type = 'importmap'; map.textContent = JSON.stringify({ imports }); document.head.appendChild(map);\n");
        sb.Append("window.__DS_LOAD_VENDOR_ASSETS = async () => { const bin = Uint8Array.from(atob(VENDOR_GZIP_B64), c => c.charCodeAt(0)); const js = await new Response(new Blob([bin]).stream().pipeThrough(new DecompressionStream('gzip'))).text(); return import(URL.createObjectURL(new Blob([js], { type: 'text/javascript' }))); };\n");
        sb.Append("import('melronor-ui/model-viewers.js');\n</script>\n</body>\n</html>\n");
        return sb.ToString();
    }
}
