/*
 * Maps a request split into path segments onto a file on disk for the studio host, and checks a
 * segment against fixed lists of bundled studio assets and sample models. ResolveStudioAssetPath
 * first rejects any segment that is not a single plain name. It then builds candidates in one of
 * two ways. SILS samples get two candidates from ResolveSilsSamplePath, one under the application
 * base directory and one under the repository root. Any other request gets a repository source
 * path plus two copies under the application's studio-app folders. The candidates sit in a fixed
 * order and the first one the filter object accepts is returned, so earlier entries take
 * precedence.
 */
using System;
using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostWorkbench
{
    /// <summary>
    /// Looks only at the second segment, so parts must hold at least two entries, and the first and
    /// any deeper segments play no part. The name and the fixed asset list go to ContainsFileName,
    /// which decides the result. The list is built again on every call.
    /// </summary>
    internal static bool IsBundledStudioAsset(string[] parts, Unit unitVar) =>
        ((Func<bool>)(() =>
            {
                string t0 = parts[1];
                FSharpList<string> xs = ListModule.OfArray(new[]
                {
                    "studio-logo.png", "battery-line.js", "battery-line.css", "battery-line-scene.js",
                    "battery-line-geometry.js", "battery-line-program.js", "battery-line-presentation.js",
                    "equipment-svg.js", "studio-icons.js", "external-twin-kit.js", "system-scada.js",
                    "system-scada.css", "hmi-monitor.js", "hmi-panel.js", "hmi-panel.css", "hmi-transport.js",
                    "hmi-model.js", "hmi-skin-field.css", "hmi-skin.js", "hmi-scene-map.js", "hmi-layout-lines.js",
                    "simulation-panel.js", "hmi-session.js", "hmi-window.html", "hmi-window.js", "hmi-window.css",
                    "hmi-window-client.js", "hmi-window-protocol.js", "hmi-window-platform.js",
                    "hmi-window-broker.js", "control-observation-view.js", "control-observation.css",
                    "plc-program-view.js", "control-ir-view.js", "control-ir-model.js", "control-ir-transport.js",
                    "control-ir.css", "control-ir-window.html", "control-ir-window.js", "control-ir-window.css",
                    "control-ir-window-client.js", "control-ir-window-host.js", "control-ir-window-protocol.js",
                    "user-language.js", "index.html", "pc-control.html", "pc-control.js", "pc-control.css",
                    "pc-control-render-gate.js", "production-management.js", "production-dashboard.html",
                    "production-dashboard.css", "production-dashboard.js", "third-party-notices.html", "boot.js",
                    "wasm-worker.js", "theme.js", "lang.js", "i18n.js", "i18n-catalog.js",
                    "example-models-i18n.js", "product-type-color.js", "studio.js", "studio-demo.js",
                    "ai-provider-presets.js", "studio.css", "graph.js", "mils.js", "scada-sync.js", "scada-pro.js",
                    "scada-pro-boot.js", "scada-pro-assets.js", "host-client.js", "project-store.js",
                    "project-adapters.js", "sils.js", "sils-scada-sync.js", "sils-view.js", "sils-panel.js",
                    "sils-inspection.js", "sils-session.js", "sils-replay-panel.js", "sils-3d.js",
                    "sils-feature-3d.js", "flow-3d.js", "generative-3d-engine.js", "display-cleaning-3d.js",
                    "display-cleaning-scene.js", "display-cleaning-software.js", "display-cleaning-data.js",
                    "display-cleaning-scada.js", "library-authoring.js", "libraryReferenceData.js",
                    "library-authoring-data.js", "library-demo.js", "library-demo-data.js", "library-demo-view.js",
                    "library-demo-scene.js", "library-demo-scada.js", "twin-cctv-topview.js", "xg5000-twin-sync.js",
                    "xg5000-cctv-overlay.js", "xg5000-ladder-monitor.js", "xg5000-studio-model.js",
                    "xg5000-studio-view.js", "tutorial-basic-view.js", "carwash-studio-view.js", "carwash-3d.html",
                    "carwash-3d-runtime.js", "camera-depth.js", "camera-depth-preparation.js",
                    "mesh-depth-hierarchy.mjs", "model-viewer-data.js", "causal-matrix-view.js",
                    "causal-graph-view.js", "model-viewers.js", "model-text-view.js", "model-text-transport.js",
                    "call-dag-view.js", "studio-film.js", "studio-plan-view.js", "studio-presentation-adapters.js",
                    "scene-preparing.js", "tactical-board.js", "tutorial-coach.js", "mils-feed.js",
                    "authoring-choice.js", "ide-status.js", "button-feedback.js", "mils-monitor.js",
                    "mils-monitor-model.js", "scada-hover.js", "scada-hover-model.js", "scada-hover.css"
                });
                return HostWorkbench.ContainsFileName<string>(t0, t0, xs);
            }))();

    /// <summary>
    /// Walks the F# list node by node and returns true at the first element equal to file. Only the
    /// empty node has a null TailOrNull, so the loop stops there without reading its head. For
    /// ["a","b"], "a" is compared, then "b", and then the empty node ends the walk with false.
    /// </summary>
    internal static bool ContainsStudioFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            // string.Equals without a comparison argument is ordinal, so "Index.html" does not
            // match "index.html".
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            // Advances to the tail before the next test. When that tail is the empty node, the
            // loop condition ends the walk.
            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Same ordinal, case-sensitive walk as ContainsStudioFile: true at the first equal element,
    /// false after the last node or for an empty list.
    /// </summary>
    internal static bool ContainsDemoFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Returns true as soon as an element equals file ordinally. Reaching the empty node's null
    /// tail means no match and false.
    /// </summary>
    internal static bool ContainsNoticeFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Linear scan of xs1 for an exact, case-sensitive match of file, stopping at the first hit.
    /// </summary>
    internal static bool ContainsViewerFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Walks xs1 head by head until the empty node. A null file matches only a null element, since
    /// string.Equals treats two nulls as equal.
    /// </summary>
    internal static bool ContainsSceneFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Ordinal membership test over xs1. Every node before a hit is compared, so the cost grows
    /// with the list length.
    /// </summary>
    internal static bool ContainsProjectFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Same node walk. An empty xs1 fails the loop test at once and returns false.
    /// </summary>
    internal static bool ContainsModelFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Exact-match search of xs1, ending either at the first equal element (true) or at the empty
    /// node (false).
    /// </summary>
    internal static bool ContainsTwinFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Compares file against each head in list order with ordinal equality and returns on the first
    /// match.
    /// </summary>
    internal static bool ContainsWindowFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Case matters here: "Boot.js" does not match "boot.js", because the comparison is ordinal.
    /// </summary>
    internal static bool ContainsMonitorFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Walks until TailOrNull is null, which only the empty node returns, so each real element is
    /// compared at most once.
    /// </summary>
    internal static bool ContainsHoverFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// True when file equals any element of xs1 exactly; false for an empty list or when the walk
    /// runs off the end.
    /// </summary>
    internal static bool ContainsCoachFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Same ordinal node walk; culture and case never affect the match.
    /// </summary>
    internal static bool ContainsBoardFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// IsKnownSampleModel relies on this for its sample names: an exact ordinal scan of xs1 that
    /// returns true at the first equal element.
    /// </summary>
    internal static bool ContainsCctvFile<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// True only when the second segment exactly matches one of the listed .ds2 names, bare or
    /// language-suffixed. parts must hold at least two entries. The test goes through
    /// ContainsCctvFile, so "calls.en.ds2" matches but "Calls.en.ds2" and "calls.fr.ds2" do not.
    /// </summary>
    internal static bool IsKnownSampleModel(string[] parts, Unit unitVar) =>
        ((Func<bool>)(() =>
            {
                string t0 = parts[1];
                FSharpList<string> xs = ListModule.OfArray(new[]
                {
                    "bodybuild-biw-line.ko.ds2", "calls.ds2", "01_chain.ds2", "풀단어.ds2", "all-features.ds2",
                    "display-cleaning.ds2", "tutorial-basic.ds2", "carwash-continuous.ds2", "library-basic.ds2",
                    "xg5000-demo-kit.ds2", "library-advanced.ds2", "tutorial-basic.ko.ds2",
                    "tutorial-basic.en.ds2", "tutorial-basic.de.ds2", "tutorial-basic.ja.ds2",
                    "carwash-continuous.ko.ds2", "carwash-continuous.en.ds2", "carwash-continuous.de.ds2",
                    "carwash-continuous.ja.ds2", "xg5000-demo-kit.ko.ds2", "xg5000-demo-kit.en.ds2",
                    "xg5000-demo-kit.de.ds2", "xg5000-demo-kit.ja.ds2", "library-basic.ko.ds2",
                    "library-basic.en.ds2", "library-basic.de.ds2", "library-basic.ja.ds2",
                    "library-advanced.ko.ds2", "library-advanced.en.ds2", "library-advanced.de.ds2",
                    "library-advanced.ja.ds2", "calls.ko.ds2", "calls.en.ds2", "calls.de.ds2", "calls.ja.ds2",
                    "01_chain.ko.ds2", "01_chain.en.ds2", "01_chain.de.ds2", "01_chain.ja.ds2",
                    "all-features.ko.ds2", "all-features.en.ds2", "all-features.de.ds2", "all-features.ja.ds2"
                });
                return HostWorkbench.ContainsCctvFile<string>(t0, t0, xs);
            }))();

    /// <summary>
    /// Exact, case-sensitive scan of xs1 like the other Contains helpers; returns false when the
    /// list is empty.
    /// </summary>
    internal static bool ContainsModelFileName<T>(string file, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(file, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Chooses where a SILS sample would sit under rootDir. If FileNameMatcher accepts any of
    /// extSlugs for this file, the file goes in samples/sils/extensions. Otherwise the production
    /// prefix rule below applies, and any other name stays directly in samples/sils.
    /// </summary>
    internal static string ResolveSilsSamplePath(string file, FSharpList<string> extSlugs, string rootDir) =>
        ((Func<string>)(() =>
            {
                FSharpOption<string> matchValue =
                    ListModule.TryFind<string>(new HostWorkbench.FileNameMatcher(file), extSlugs);
                // "production".Length is 10, so Substring keeps the dot: "production.line.json"
                // becomes rootDir/samples/sils/production/batch.line.json. The StartsWith test is
                // ordinal, so "Production.line.json" stays in samples/sils.
                return (matchValue == null)
                    ? ((!file.StartsWith("production.", StringComparison.Ordinal))
                        ? Path.Combine(rootDir, "samples", "sils", file)
                        : Path.Combine(rootDir, "samples", "sils", "production",
                            "batch" + file.Substring("production".Length)))
                    : Path.Combine(rootDir, "samples", "sils", "extensions", file);
            }))();

    /// <summary>
    /// Path.Combine drops every earlier part when it meets a rooted argument, and ".." would climb
    /// above the base folder. A segment therefore passes only if it is not "." or "..", is not
    /// rooted, and holds no '/' or '\' that would pack extra levels into one segment.
    /// </summary>
    private static bool IsPlainPathSegment(string part) =>
        !(part is "." or "..") && !Path.IsPathRooted(part) &&
        (part?.IndexOfAny(new[] { '/', '\\' }) ?? -1) < 0;

    /// <summary>
    /// Returns None when any segment fails IsPlainPathSegment. Otherwise it returns Some of the
    /// first candidate the relevant filter accepts, or None if it accepts none.
    /// </summary>
    internal static FSharpOption<string> ResolveStudioAssetPath(string repoRoot, string[] parts, Unit unitVar) =>
        ((Func<FSharpOption<string>>)(() =>
            {
                // Checked before any indexing or Path.Combine, so no path is ever built from a
                // rejected segment.
                if (!Array.TrueForAll(parts, IsPlainPathSegment))
                {
                    return FSharpOption<string>.None;
                }

                // Only the ordinal pair "samples", "sils" in the first two segments selects the
                // sample branch; "Samples" falls to the general branch.
                return
                    (string.Equals(parts[0], "samples") && string.Equals(parts[1], "sils"))
                    ? ((Func<FSharpOption<string>>)(() =>
                    {
                        // The third segment alone is the sample file name, so this branch needs at
                        // least three segments and ignores any after it.
                        string file = parts[2];
                        // ResolveSilsSamplePath tests the file name against these five slugs to
                        // decide whether it belongs in the extensions folder.
                        FSharpList<string> extSlugs =
                            FSharpList<string>.Cons("pneumatic",
                                FSharpList<string>.Cons("conveyor",
                                    FSharpList<string>.Cons("robot",
                                        FSharpList<string>.Cons("sync",
                                            FSharpList<string>.Cons("fourbar", FSharpList<string>.Empty)))));
                        // The base directory is tried before repoRoot, so a copy shipped beside
                        // the binaries wins over the repository copy.
                        return ListModule.TryFind<string>(
                            HostWorkbench.ExistingFilePredicate.Instance,
                            FSharpList<string>.Cons(HostWorkbench.ResolveSilsSamplePath(file, extSlugs, AppContext.BaseDirectory),
                                FSharpList<string>.Cons(HostWorkbench.ResolveSilsSamplePath(file, extSlugs, repoRoot),
                                    FSharpList<string>.Empty)));
                    }))()
                    : ((Func<FSharpOption<string>>)(() =>
                    {
                        // Path.Combine(parts) joins all segments with the platform separator under
                        // the published wwwroot/studio-app folder.
                        string appPath =
                            Path.Combine(AppContext.BaseDirectory, "wwwroot", "studio-app",
                                Path.Combine(parts));
                        // Same relative path under a studio-app folder sitting directly in the
                        // base directory, without wwwroot.
                        string flatAppPath =
                            Path.Combine(AppContext.BaseDirectory, "studio-app",
                                Path.Combine(parts));
                        // F# structural equality compares the arrays element by element. Exactly
                        // ["ui","project-store.js"] or ["ui","project-adapters.js"] maps to the
                        // host's local-*.js source. "engine" uses src/Melronor.3d/engine only when
                        // that file exists on disk, and "fixtures" maps to
                        // extensions/melronor-vscode/fixtures. Those two read only parts[1], so a
                        // missing ["engine","a","b"] ends up as packages/studio/engine/a/b. Every
                        // other request goes under packages/studio.
                        string sourcePath =
                            LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(parts,
                                new[] { "ui", "project-store.js" })
                                ? Path.Combine(repoRoot, "src", "Melronor.Host", "wwwroot", "ui",
                                    "local-project-store.js")
                                : (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                                    parts, new[] { "ui", "project-adapters.js" })
                                    ? Path.Combine(repoRoot, "src", "Melronor.Host", "wwwroot", "ui",
                                        "local-project-adapters.js")
                                    : ((string.Equals(parts[0], "engine") &&
                                        File.Exists(Path.Combine(repoRoot, "src", "Melronor.3d",
                                            "engine", parts[1])))
                                        ? Path.Combine(repoRoot, "src", "Melronor.3d", "engine",
                                            parts[1])
                                        : ((string.Equals(parts[0], "fixtures"))
                                            ? Path.Combine(repoRoot, "extensions",
                                                "melronor-vscode", "fixtures", parts[1])
                                            : Path.Combine(repoRoot, "packages", "studio",
                                                Path.Combine(parts)))));
                        // Tried in the order source, wwwroot/studio-app, flat studio-app. For
                        // ["ui","x.js"] that means repoRoot/packages/studio/ui/x.js, then
                        // base/wwwroot/studio-app/ui/x.js, then base/studio-app/ui/x.js, and the
                        // first one ExistingStudioPathFilter accepts is returned.
                        return ListModule.TryFind<string>(HostWorkbench.ExistingStudioPathFilter.Instance,
                            FSharpList<string>.Cons(sourcePath,
                                FSharpList<string>.Cons(appPath,
                                    FSharpList<string>.Cons(flatAppPath,
                                        FSharpList<string>.Empty))));
                    }))();
            }))();
}
