namespace ExportSettings;

using System;
using System.IO;
using System.Text;
using Microsoft.FSharp.Collections;
using Melronor.Export.AasxBundle;

/// <summary>
/// Fixed contents of the PC control app package (PcControlAppPackager): the default request, the
/// asset names copied from the DS Studio UI tree (the same names the host's asset allow-list
/// serves), the host runtime files and the stop script. Set once by the static constructor.
/// </summary>
internal static class LauncherConfig
{
    internal static readonly PcControlAppPackager.PcControlAppRequest DefaultRequest;
    internal static readonly FSharpList<string> ProjectFiles;
    internal static readonly FSharpList<string> DemoProjectFiles;
    internal static readonly FSharpList<string> WebAssets;
    internal static readonly FSharpList<string> GeometryModules;
    internal static readonly FSharpList<string> PlantModules;
    internal static readonly FSharpList<string> ScriptModules;
    internal static readonly FSharpList<string> ProjectCatalog;
    internal static readonly FSharpList<string> ThreeModules;
    internal static readonly FSharpList<string> RuntimeFiles;
    internal static readonly FSharpList<string> UiPages;
    internal static readonly UTF8Encoding Utf8NoBom;
    internal static readonly string StopScript;

    /// <summary>
    /// The PC control app executable is an outside program: it is taken from the file
    /// DS-PC-Control-App.exe shipped next to this assembly, read when a package is built.
    /// </summary>
    internal static byte[] EmbeddedExecutable
    {
        get
        {
            string path = Path.Combine(AppContext.BaseDirectory, "DS-PC-Control-App.exe");
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("DS-PC-Control-App.exe is not shipped with this build: " + path);
            }

            return File.ReadAllBytes(path);
        }
    }

    static LauncherConfig()
    {
        static FSharpList<string> Strings(params string[] values) => ListModule.OfArray(values);
        // The safe default: observe only (no output writes), 10 ms scan.
        DefaultRequest = new PcControlAppPackager.PcControlAppRequest("", "ds-pc-control-app", "192.168.9.102:2004", 10, "REAL_OBSERVE");
        ProjectFiles = Strings("xg5000_demo_kit_3pallet_simultaneous.ds2", "xg5000_demo_kit_auto_cycle.ds2",
            "xg5000_demo_kit_manual_io.ds2", "xg5000_demo_kit.ds2");
        // The host also falls back to the 3-pallet demo kit when no active project exists.
        DemoProjectFiles = Strings("xg5000_demo_kit_3pallet_simultaneous.ds2", "xg5000_demo_kit.ds2");
        WebAssets = Strings("pc-control.html", "pc-control.js", "pc-control.css", "pc-control-render-gate.js", "user-language.js");
        GeometryModules = Strings("create-asset.mjs", "contracts.mjs", "bindings.mjs", "geometry.mjs",
            "surface-stability.mjs", "camera-depth.mjs", "mesh-depth-hierarchy.mjs", "badge-geometry.mjs",
            "manufacturing-geometry.mjs");
        PlantModules = Strings("plant-ir-snapshot.mjs", "fractal-part-system.mjs", "part-layer-3d.mjs");
        ScriptModules = Strings("activity.js", "ai-progress.js", "portable.js", "web.js", "authoring.js",
            "model-policy.js", "library-authoring.js", "libraryReferenceData.js", "pasted-images.js", "mils.js",
            "scada-sync.js", "example-models-i18n.js", "privacy-guard.js", "client-engine.js");
        ProjectCatalog = Strings("xg5000-demo-kit.ds2");
        ThreeModules = Strings("three.module.js", "three.core.js");
        RuntimeFiles = Strings("Melronor.Host.exe", "Melronor.Host.dll", "Melronor.Host.runtimeconfig.json",
            "Melronor.Host.deps.json");
        UiPages = Strings("ui/pc-control.html");
        Utf8NoBom = new UTF8Encoding(false);
        StopScript = "@echo off\r\n"
                     + "taskkill /im DS-PC-Control-App.exe /f >nul 2>&1\r\n"
                     + "taskkill /im Melronor.Host.exe /f >nul 2>&1\r\n";
    }
}
