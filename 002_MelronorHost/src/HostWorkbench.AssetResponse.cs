/*
 * Decides which relative asset paths the host will serve, and prepares the HTTP response for them.
 * assetPath splits and screens a slash-separated path. ResolveAssetFile matches the segments
 * against fixed per-folder allowlists, chosen by segment count, and turns an accepted path into a
 * file location. prepareAssetResponse then sets the content type, caching and
 * Content-Security-Policy headers for that file, and for HTML rewrites the page so its embedded
 * policy and script tags carry the same per-response nonce as the header. HashPrincipalToken is a
 * standalone helper that turns a token into a prefixed SHA-256 hex string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostWorkbench
    {
        /// <summary>
        /// The choice uses the lowercased extension, so ".PNG" and ".png" both give image/png. Any
        /// extension not listed, including none, falls back to UTF-8 plain text.
        /// </summary>
        private static string AssetMediaType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".html": return "text/html; charset=utf-8";
                case ".css": return "text/css; charset=utf-8";
                case ".js":
                case ".mjs": return "text/javascript; charset=utf-8";
                case ".json": return "application/json; charset=utf-8";
                case ".svg": return "image/svg+xml";
                case ".wasm": return "application/wasm";
                case ".webcil":
                case ".dat":
                case ".blat":
                case ".dll": return "application/octet-stream";
                case ".jpg": return "image/jpeg";
                case ".png": return "image/png";
                default: return "text/plain; charset=utf-8";
            }
        }

        /// <summary>
        /// Wraps the arguments as an F# list so the allowlists below can be passed to helpers and
        /// ListModule functions that take FSharpList.
        /// </summary>
        private static FSharpList<string> Files(params string[] names)
        {
            return ListModule.OfArray(names);
        }

        /// <summary>
        /// True for "ui/wasm/..." with at least one segment after those two.
        /// </summary>
        private static bool IsWasmPath(string[] parts)
        {
            return parts.Length >= 3 && parts[0] == "ui" && parts[1] == "wasm";
        }

        /// <summary>
        /// Returns the file to serve for an already split relative path, or None when the path is
        /// not accepted. The allowlist decision is always made before any file location is looked
        /// up.
        /// </summary>
        internal static FSharpOption<string> ResolveAssetFile(string repoRoot, string[] parts, Unit unitVar)
        {
            // Set by exactly one branch below; any shape not matched leaves it false.
            bool allowed;
            if (parts != null && parts.Length == 2)
            {
                string name = parts[1];
                // For two-segment paths, the first segment picks a folder and the second is the
                // file name, passed with that folder's fixed list; for example, "sdk/geometry.mjs"
                // goes to the helper with the SDK list. Any other first segment is rejected.
                switch (parts[0])
                {
                    case "ui":
                        allowed = IsBundledStudioAsset(parts, null);
                        break;
                    case "sdk":
                        allowed = ContainsNoticeFile(name, name, Files(
                            "create-asset.mjs", "contracts.mjs", "bindings.mjs", "geometry.mjs",
                            "surface-stability.mjs", "camera-depth.mjs",
                            "mesh-depth-hierarchy.mjs", "badge-geometry.mjs", "manufacturing-geometry.mjs"));
                        break;
                    case "engine":
                        allowed = ContainsViewerFile(name, name, Files(
                            "plant-ir-snapshot.mjs", "fractal-part-system.mjs", "part-layer-3d.mjs"));
                        break;
                    case "hosts":
                        allowed = ContainsBoardFile(name, name, Files(
                            "activity.js", "ai-progress.js", "portable.js", "web.js", "authoring.js",
                            "model-policy.js", "library-authoring.js", "libraryReferenceData.js",
                            "pasted-images.js", "mils.js", "scada-sync.js", "example-models-i18n.js",
                            "privacy-guard.js", "client-engine.js"));
                        break;
                    case "fixtures":
                        allowed = IsKnownSampleModel(parts, null);
                        break;
                    default:
                        allowed = false;
                        break;
                }
            }
            else if (IsWasmPath(parts))
            {
                allowed = ArrayModule.ForAll<string>(SafeSegmentPredicate.Instance, ArrayModule.Skip(2, parts));
            }
            else if (parts.Length == 3)
            {
                string name = parts[2];
                switch ((parts[0], parts[1]))
                {
                    case ("ui", "model-viewer-vendor"):
                        allowed = ContainsStudioFile(name, name, Files(
                            "assets.js", "viewer.html", "three-r160.mjs", "orbit-controls-r160.mjs",
                            "aas-work-view.mjs", "provenance.json", "NOTICE.txt", "LICENSE-Apache-2.0.txt", "LICENSE-Three-MIT.txt"));
                        break;
                    case ("ui", "edge-projection-vendor"):
                        allowed = ContainsDemoFile(name, name, Files(
                            "edge-projection.mjs", "provenance.json", "NOTICE.txt",
                            "LICENSE-three-edge-projection-MIT.txt", "LICENSE-three-mesh-bvh-MIT.txt"));
                        break;
                    case ("lib3d", "presentation"):
                        allowed = ContainsProjectFile(name, name, Files(
                            "film-studio.mjs", "film-pipeline.mjs", "hdr-loader.mjs", "hdr-data.mjs",
                            "presentation-manifest.json"));
                        break;
                    case ("lib3d", "battery-line"):
                        allowed = ContainsWindowFile(name, name, Files(
                            "models-manifest.json", "NOTICE.txt", "source.ds2", "execution-evidence.json"));
                        break;
                    case ("lib3d", "library-demos"):
                        allowed = ContainsHoverFile(name, name, Files(
                            "models-manifest.json", "source-provenance.json", "NOTICE.txt"));
                        break;
                    case ("samples", "hils"):
                        allowed = ContainsModelFileName(name, name, Files(
                            "active_project.ds2", "app_config.json",
                            "xg5000_demo_kit_3pallet_simultaneous.ds2", "xg5000_demo_kit_auto_cycle.ds2",
                            "xg5000_demo_kit_manual_io.ds2", "xg5000_demo_kit.ds2",
                            "xg5000_demo_kit_3pallet_simultaneous.ko.ds2", "xg5000_demo_kit_3pallet_simultaneous.en.ds2",
                            "xg5000_demo_kit_3pallet_simultaneous.de.ds2", "xg5000_demo_kit_3pallet_simultaneous.ja.ds2",
                            "xg5000_demo_kit_auto_cycle.ko.ds2", "xg5000_demo_kit_auto_cycle.en.ds2",
                            "xg5000_demo_kit_auto_cycle.de.ds2", "xg5000_demo_kit_auto_cycle.ja.ds2",
                            "xg5000_demo_kit_manual_io.ko.ds2", "xg5000_demo_kit_manual_io.en.ds2",
                            "xg5000_demo_kit_manual_io.de.ds2", "xg5000_demo_kit_manual_io.ja.ds2",
                            "xg5000_demo_kit.ko.ds2", "xg5000_demo_kit.en.ds2",
                            "xg5000_demo_kit.de.ds2", "xg5000_demo_kit.ja.ds2"));
                        break;
                    case ("samples", "sils"):
                        // Unlike the other cases, this builds a KeywordMatcher from the file name
                        // and runs ListModule.Exists over a keyword list, so acceptance depends on
                        // that matcher rather than an exact name list.
                        allowed = ListModule.Exists<string>(new KeywordMatcher(name), Files(
                            "servo", "vfd", "xy", "pneumatic", "conveyor", "robot", "sync", "fourbar", "production"));
                        break;
                    default:
                        allowed = false;
                        break;
                }
            }
            else if (parts.Length == 6)
            {
                string name = parts[5];
                // At six segments, only the full "lib3d/kit/vendor/three/build" prefix is
                // accepted.
                allowed = parts[0] == "lib3d" && parts[1] == "kit" && parts[2] == "vendor" && parts[3] == "three" && parts[4] == "build"
                    && ContainsSceneFile(name, name, Files("three.module.js", "three.core.js"));
            }
            else if (parts.Length == 4)
            {
                string name = parts[3];
                // For four-segment paths, the first three segments pick the folder and the fourth
                // is the file name.
                switch ((parts[0], parts[1], parts[2]))
                {
                    case ("lib3d", "presentation", "sdk"):
                        allowed = ContainsModelFile(name, name, Files(
                            "create-asset.mjs", "contracts.mjs", "bindings.mjs", "geometry.mjs",
                            "surface-stability.mjs", "camera-depth.mjs",
                            "mesh-depth-hierarchy.mjs", "badge-geometry.mjs", "manufacturing-geometry.mjs"));
                        break;
                    case ("lib3d", "presentation", "models"):
                        // Unlike the fixed lists, this set is obtained from the repository root on
                        // each call through StudioWeb.presentationModelFiles.
                        allowed = StudioWeb.presentationModelFiles(repoRoot).Contains(name);
                        break;
                    case ("lib3d", "presentation", "assets"):
                        allowed = ContainsCoachFile(name, name, Files(
                            "concrete-floor-worn-001-color.jpg", "concrete-floor-worn-001-normal-gl.jpg",
                            "concrete-floor-worn-001-roughness.jpg", "assets.manifest.json", "NOTICE.txt"));
                        break;
                    case ("lib3d", "battery-line", "models"):
                        allowed = ContainsTwinFile(name, name, Files(
                            "a01-01-six-axis-robot.mjs", "b01-02-roller-conveyor.mjs",
                            "h05-01-module-stacking-press.mjs", "h05-02-busbar-laser-welder.mjs",
                            "h05-03-pack-leak-tester.mjs", "h05-04-pack-eol-electrical-tester.mjs"));
                        break;
                    case ("lib3d", "library-demos", "models"):
                        allowed = ContainsMonitorFile(name, name, Files(
                            "m01-03-air-floating-conveyor.mjs", "m03-01-brush-ultrasonic-cleaner.mjs",
                            "m03-04-tft-array-tester.mjs"));
                        break;
                    default:
                        allowed = false;
                        break;
                }
            }
            else
            {
                allowed = false;
            }

            if (!allowed)
            {
                return FSharpOption<string>.None;
            }

            // Only accepted three-segment "samples/hils/<name>" paths reach this, because a
            // two-segment "samples" path is rejected above, so parts[2] exists here.
            if (parts[0] == "samples" && parts[1] == "hils")
            {
                string bundled = Path.Combine(AppContext.BaseDirectory, "samples", "hils", parts[2]);
                string inRepo = Path.Combine(repoRoot, "samples", "hils", parts[2]);
                // A request for active_project.ds2 falls back to the three-pallet demo kit, in the
                // bundled copy and then the repository copy; other names get no fallback.
                FSharpList<string> fallbacks = parts[2] == "active_project.ds2"
                    ? Files(
                        Path.Combine(AppContext.BaseDirectory, "samples", "hils", "xg5000_demo_kit_3pallet_simultaneous.ds2"),
                        Path.Combine(repoRoot, "samples", "hils", "xg5000_demo_kit_3pallet_simultaneous.ds2"))
                    : FSharpList<string>.Empty;
                // Candidates are tried in this order: bundled copy, repository copy, then
                // fallbacks. The first one ExistingFileFinder accepts is returned, or None if it
                // accepts none.
                return ListModule.TryFind<string>(ExistingFileFinder.Instance, ListModule.Append(Files(bundled, inRepo), fallbacks));
            }

            // Every other accepted path is mapped to a location by ResolveStudioAssetPath.
            return ResolveStudioAssetPath(repoRoot, parts, null);
        }

        internal static FSharpOption<string> assetPath(string repoRoot, string relative)
        {
            // Empty entries are dropped, so "ui//wasm/a.wasm" and "/ui/wasm/a.wasm/" both become
            // ["ui","wasm","a.wasm"].
            string[] parts = relative.Split('/', StringSplitOptions.RemoveEmptyEntries);
            // Rejects "." and ".." segments, and any segment containing a backslash or colon, so
            // no segment can step to a parent folder or carry a drive or alternate separator. An
            // empty string or a lone "/" gives zero segments and also returns None.
            if (parts.Length == 0 || Array.Exists(parts, part => part == "." || part == ".." || part.Contains('\\') || part.Contains(':')))
            {
                return FSharpOption<string>.None;
            }
            return ResolveAssetFile(repoRoot, parts, null);
        }

        /// <summary>
        /// Sets the content type and response headers for serving path in ctx. Returns Some with
        /// the finished page body for HTML, or None for every other file.
        /// </summary>
        internal static FSharpOption<string> prepareAssetResponse(string path, HttpContext ctx)
        {
            HttpResponse response = ctx.Response;
            response.ContentType = AssetMediaType(path);
            // This is an exact, case-sensitive match on ".html", and every HTML-only rule below
            // keys off it.
            bool isHtml = Path.GetExtension(path) == ".html";
            string requestPath = ctx.Request.Path.Value ?? "";
            // A page counts as virtual-control when served under one of three fixed request paths,
            // or when the query's channel value, trimmed, is exactly "virtual". For example,
            // "?channel= virtual " matches but "?channel=Virtual" does not.
            bool isVirtualControlChannel =
                isHtml
                && (requestPath.Equals("/play/virtual-control", StringComparison.Ordinal)
                    || requestPath.Equals("/studio/virtual-control", StringComparison.Ordinal)
                    || requestPath.Equals("/play-exp/virtual-control", StringComparison.Ordinal)
                    || string.Equals(ctx.Request.Query["channel"].ToString().Trim(), "virtual", StringComparison.Ordinal));
            // The page channels are exclusive in priority order virtual, production, scope. A
            // pc-control.html requested with channel=virtual therefore counts only as virtual.
            bool isProductionPageChannel =
                isHtml && !isVirtualControlChannel
                && (string.Equals(Path.GetFileName(path), "pc-control.html", StringComparison.Ordinal)
                    || string.Equals(Path.GetFileName(path), "production-dashboard.html", StringComparison.Ordinal));
            bool isScopePageChannel =
                isHtml && !isVirtualControlChannel && !isProductionPageChannel
                && string.Equals(Path.GetFileName(path), "index.html", StringComparison.Ordinal);
            // This is not limited to HTML: any file named wasm-worker.js, or any path under a
            // "/ui/wasm/" folder after Windows separators are turned into slashes.
            bool isWorkerChannel =
                string.Equals(Path.GetFileName(path), "wasm-worker.js", StringComparison.Ordinal)
                || path.Replace('\\', '/').Contains("/ui/wasm/", StringComparison.Ordinal);
            bool isTrustedUiPage = isScopePageChannel || isProductionPageChannel || isVirtualControlChannel;
            // 24 random bytes give a 32-character Base64 nonce, new for every response. Non-HTML
            // files get an empty nonce.
            string scriptNonce = isHtml
                ? Convert.ToBase64String(RandomNumberGenerator.GetBytes(24))
                : "";
            string scriptSource;
            // The three page channels get WebAssembly compilation plus the nonce. Worker files get
            // WebAssembly without a nonce. Anything else gets only 'self' and blob:, plus the
            // nonce when it is HTML.
            if (isTrustedUiPage)
            {
                scriptSource = $"script-src 'self' 'wasm-unsafe-eval' blob: 'nonce-{scriptNonce}'";
            }
            else if (isWorkerChannel)
            {
                scriptSource = "script-src 'self' 'wasm-unsafe-eval' blob:";
            }
            else
            {
                scriptSource = "script-src 'self' blob:" + (isHtml ? $" 'nonce-{scriptNonce}'" : "");
            }
            string connectSource;
            // Production pages may connect to any http or https origin. The scope page may connect
            // to loopback on any port or to https. Virtual-control and everything else may connect
            // only to their own origin.
            if (isProductionPageChannel)
            {
                connectSource = "connect-src 'self' http: https:";
            }
            else if (isVirtualControlChannel)
            {
                connectSource = "connect-src 'self'";
            }
            else if (isScopePageChannel)
            {
                connectSource = "connect-src 'self' http://127.0.0.1:* http://localhost:* https:";
            }
            else
            {
                connectSource = "connect-src 'self'";
            }
            // HTML is never stored because its nonce changes on each response; other assets may be
            // cached but must be revalidated.
            ctx.Response.Headers["Cache-Control"] = isHtml ? "no-store" : "no-cache";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            ctx.Response.Headers["Referrer-Policy"] = "same-origin";
            if (!isHtml)
            {
                // Cross-origin reads are allowed for non-HTML responses only.
                ctx.Response.Headers["Access-Control-Allow-Origin"] = "*";
            }
            // The two policies differ only in "worker-src 'self' blob:", which the page channels
            // get; other responses leave worker sources to default-src.
            string csp = isTrustedUiPage
                ? $"default-src 'self'; {scriptSource}; worker-src 'self' blob:; style-src 'self' 'unsafe-inline'; img-src 'self' data: blob: https: http:; media-src 'self' data: blob: https: http:; {connectSource}; frame-src 'self' blob:; object-src 'none'; base-uri 'self'; frame-ancestors 'self'"
                : $"default-src 'self'; {scriptSource}; style-src 'self' 'unsafe-inline'; img-src 'self' data: blob: https: http:; media-src 'self' data: blob: https: http:; {connectSource}; frame-src 'self' blob:; object-src 'none'; base-uri 'self'; frame-ancestors 'self'";
            ctx.Response.Headers["Content-Security-Policy"] = new StringValues(csp);
            if (isHtml)
            {
                // The page's own markup is rewritten so that any policy it embeds, and its script
                // tags, agree with the header nonce.
                string text = File.ReadAllText(path, Utf8Encoding);
                // Replace changes every occurrence. If the page already allows WebAssembly, the
                // nonce is appended to that source list; otherwise each "script-src 'self'" gains
                // blob: and the nonce.
                string scriptTags = text.Contains("script-src 'self' 'wasm-unsafe-eval' blob:")
                    ? text.Replace(
                        "script-src 'self' 'wasm-unsafe-eval' blob:",
                        $"script-src 'self' 'wasm-unsafe-eval' blob: 'nonce-{scriptNonce}'")
                    : text.Replace("script-src 'self'", $"script-src 'self' blob: 'nonce-{scriptNonce}'");
                // For virtual-control, the page's own open connect-src is narrowed to 'self',
                // matching the header.
                string virtualSafe = isVirtualControlChannel
                    ? scriptTags.Replace("connect-src 'self' http: https:", "connect-src 'self'")
                    : scriptTags;
                // Only an index.html whose parent folder is named "ui" qualifies.
                bool isUiIndex =
                    Path.GetFileName(path) == "index.html"
                    && Path.GetFileName(Path.GetDirectoryName(path)) == "ui";
                // The tag is inserted before the nonce pass below, so the injected script also
                // receives the nonce.
                string visitInstrumented = isUiIndex
                    ? virtualSafe.Replace("</head>", "<script src=\"/ui/visit.js\" defer></script></head>")
                    : virtualSafe;
                // Adds the nonce to every <script tag, in any letter case, that has no nonce
                // attribute. For example, <script src="a.js"> becomes <script nonce="N"
                // src="a.js">, while a tag already carrying nonce= keeps its own value.
                string probeBootedPage =
                    Regex.Replace(visitInstrumented, "<script\\b(?![^>]*\\bnonce\\s*=)", $"<script nonce=\"{scriptNonce}\"", RegexOptions.IgnoreCase);
                // The length is the UTF-8 byte count of the rewritten text, not the file size,
                // because the edits change the length.
                ctx.Response.ContentLength = (long)Utf8Encoding.GetByteCount(probeBootedPage);
                return FSharpOption<string>.Some(probeBootedPage);
            }
            // No body is produced here for non-HTML files, so the length is the file's size on
            // disk.
            ctx.Response.ContentLength = new FileInfo(path).Length;
            return FSharpOption<string>.None;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of "vk-principal:" plus the token with SHA-256, and returns
        /// "tok:" followed by 64 lowercase hex digits, 68 characters in all. The same token always
        /// gives the same result, and the prefix makes the digest differ from a plain hash of the
        /// token alone.
        /// </summary>
        internal static string HashPrincipalToken(string token)
        {
            const string prefix = "vk-principal:";
            byte[] digest = SHA256.HashData(Utf8Encoding.GetBytes(prefix + token));
            return $"tok:{Convert.ToHexString(digest).ToLowerInvariant()}";
        }
    }
}
