/*
 * Holds the fixed lookup data for exports: target names grouped by output kind, the option names
 * accepted for general and build requests, and a spec for each option with its value kind, bounds
 * or allowed words, and help text. Everything is built once by static field initializers as
 * immutable F# lists and sets, and all callers share the same instances. The initializers run top
 * to bottom in the order written, and the union in AllTargets relies on that. A single provider
 * adapter and one writable counter are also kept here.
 */
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using static Melronor.Export.Abstractions.ExportOptionsValidator;
namespace App.Lookup
{
    /// <summary>
    /// Static and internal, so the catalog has no instances and is visible only inside this
    /// assembly.
    /// </summary>
    internal static class TargetCatalog
    {
        /// <summary>
        /// An F# list that keeps the order written, with both codes as exact strings.
        /// </summary>
        internal static readonly FSharpList<string> ServiceCodes = ListModule.OfArray(new[] { "SVC-13-3D", "SVC-19-FILM" });
        /// <summary>
        /// Passing false stops the encoding from emitting a UTF-8 byte order mark, so text written
        /// through it starts directly with its content bytes.
        /// </summary>
        internal static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false);
        /// <summary>
        /// Several spellings map to the same scene output. F# set membership compares strings
        /// exactly, so "USDA" would not match "usda".
        /// </summary>
        internal static readonly FSharpSet<string> Scene3dTargets = new FSharpSet<string>(new[] { "scene3d", "usda", "openusd", "digital_twin_scene.usda" });
        internal static readonly FSharpSet<string> Scene3dHtmlTargets = new FSharpSet<string>(new[] { "scene3d-html" });
        /// <summary>
        /// Each of these one-name sets keeps its output kind testable on its own, even when the
        /// kind has a single spelling.
        /// </summary>
        internal static readonly FSharpSet<string> Scene3dHtmlZipTargets = new FSharpSet<string>(new[] { "scene3d-html-zip" });
        internal static readonly FSharpSet<string> BuildHtmlTargets = new FSharpSet<string>(new[] { "scene3d-build-html" });
        internal static readonly FSharpSet<string> BuildZipTargets = new FSharpSet<string>(new[] { "scene3d-build-zip" });
        /// <summary>
        /// Holds both "film" and "film-html", so a film request can be recognised by either
        /// spelling.
        /// </summary>
        internal static readonly FSharpSet<string> FilmTargets = new FSharpSet<string>(new[] { "film", "film-html" });
        internal static readonly FSharpSet<string> FilmZipTargets = new FSharpSet<string>(new[] { "film-zip" });
        /// <summary>
        /// Joins every grouped set with the CAD and SOP names into one set, and duplicates
        /// collapse. Moving this field above the sets it reads would make the initializer see null
        /// for them, because static fields are assigned in textual order.
        /// </summary>
        internal static readonly FSharpSet<string> AllTargets = SetModule.UnionMany(new[] { Scene3dTargets, Scene3dHtmlTargets, Scene3dHtmlZipTargets, BuildHtmlTargets, BuildZipTargets, FilmTargets, FilmZipTargets, new FSharpSet<string>(new[] { "cad-3d-dwg", "cad-3d-pdf", "cad-3d-dxf", "sop-xlsx", "sop-pdf", "sop-html" }) });
        /// <summary>
        /// A separate literal set rather than a derived one. It leaves out "scene3d",
        /// "digital_twin_scene.usda" and "film", which AllTargets includes, so the two sets give
        /// different answers for those three names.
        /// </summary>
        internal static readonly FSharpSet<string> KnownTargets = new FSharpSet<string>(new[] { "scene3d-html", "scene3d-html-zip", "scene3d-build-html", "scene3d-build-zip", "film-html", "film-zip", "usda", "openusd", "cad-3d-dwg", "cad-3d-pdf", "cad-3d-dxf", "sop-xlsx", "sop-pdf", "sop-html" });
        /// <summary>
        /// An F# list, so a lookup scans it in order. Both spellings of the scene patch and twin
        /// binding options appear, so either alias is accepted by name.
        /// </summary>
        internal static readonly FSharpList<string> RecognizedOptionNames = ListModule.OfArray(new[] { "durationSeconds", "bpm", "width", "height", "brand", "faultShot", "renderPacket", "frames", "chapters", "sceneCode", "preset", "scene_patch", "scenePatch", "twinBinding", "twin_binding", "language" });
        /// <summary>
        /// The names for build exports overlap with the general list on timing, size, language and
        /// twin binding, and add the build-only options such as aspectPreset and customAssets.
        /// </summary>
        internal static readonly FSharpList<string> BuildOptionNames = ListModule.OfArray(new[] { "durationSeconds", "bpm", "width", "height", "language", "aspectPreset", "buildShow", "twinBinding", "twin_binding", "customAssets", "packedAssets", "preferGlbAssets" });
        /// <summary>
        /// Numeric kinds carry a lower and an upper bound, for example width 320 and 3840. A string
        /// kind given null, which is how F# represents None, has no word list, while Some(list)
        /// restricts the value to those words. paper_size lists "A1" and "a1" separately, which
        /// only makes sense if the words are compared exactly. Alias pairs such as scene_patch and
        /// scenePatch each get their own entry with the same kind.
        /// </summary>
        internal static readonly FSharpList<OptionSpec> OptionSpecs = ListModule.OfArray(new[]
        {
            new OptionSpec("durationSeconds", OptionKind.NewKReal(3d, 300d), false, "Film / 3D timeline length in seconds."),
            new OptionSpec("bpm", OptionKind.NewKReal(40d, 220d), false, "Presentation soundtrack tempo."),
            new OptionSpec("width", OptionKind.NewKInt(320L, 3840L), false, "Offline renderer canvas width in pixels."),
            new OptionSpec("height", OptionKind.NewKInt(180L, 3840L), false, "Offline renderer canvas height in pixels."),
            new OptionSpec("brand", OptionKind.NewKString(null), false, "Brand caption (at most 160 characters)."),
            new OptionSpec("faultShot", OptionKind.KBool, false, "Include the fault chapter overlay."),
            new OptionSpec("renderPacket", OptionKind.KObject, false, "Declared display geometry (threeScene or objects); exclusive with sceneCode."),
            new OptionSpec("frames", OptionKind.KArray, false, "Supplied replay frames with increasing timeSeconds."),
            new OptionSpec("chapters", OptionKind.KArray, false, "Exactly eight contiguous storyboard chapters."),
            new OptionSpec("sceneCode", OptionKind.NewKString(null), false, "Declarative createScene factory text; exclusive with renderPacket."),
            new OptionSpec("preset", OptionKind.NewKString(null), false, "Industry layout archetype preset (e.g. automotive, battery, semiconductor)."),
            new OptionSpec("aspectPreset", OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(ListModule.OfArray(new[] { "landscape-16x9", "shorts-9x16", "square-1x1" }))), false, "3D Build Show viewport preset (landscape-16x9, shorts-9x16, square-1x1)."),
            new OptionSpec("buildShow", OptionKind.KObject, false, "Declarative melronor-build-show/1.0 sequence options for scene3d-build-html / scene3d-build-zip."),
            new OptionSpec("customAssets", OptionKind.KArray, false, "Declarative AI Lib3D asset customization overrides (scale, finishProfile, customParts) for scene3d-build-html / scene3d-build-zip."),
            new OptionSpec("packedAssets", OptionKind.KObject, false, "Pre-packed gzip-base64 lib3d-gallery-asset/4 payloads from modified Lib3D .mjs plugins."),
            new OptionSpec("preferGlbAssets", OptionKind.KBool, false, "Prefer mounted Host open-assets GLB payloads over pre-baked core Lib3D packs when available."),
            new OptionSpec("scene_patch", OptionKind.KObject, false, "Custom declarative scene patch (objects/camera) applied before rendering."),
            new OptionSpec("scenePatch", OptionKind.KObject, false, "Alias of scene_patch."),
            new OptionSpec("twinBinding", OptionKind.KObject, false, "melronor-twin-binding lib3d-world/1 ledger with placed instances or deviceInstances."),
            new OptionSpec("twin_binding", OptionKind.KObject, false, "Alias of twinBinding."),
            new OptionSpec("utilitySpec", OptionKind.KObject, false, "Utility connection specifications by code (E1, A1, N1, S1, ...); unspecified codes print TBD."),
            new OptionSpec("fenceClearanceM", OptionKind.NewKReal(0d, 50d), false, "Safety fence envelope clearance around the placed AABB in metres (default 1.0)."),
            new OptionSpec("envelopeMeters", OptionKind.KArray, false, "Optional declared bay/hall envelope [X, Y, Z] in metres for layout boundary."),
            new OptionSpec("modelSpaceTrueScale", OptionKind.KBool, false, "DXF/DWG model space at 1:1 mm with the sheet frame enlarged by the chosen scale (defaults to true when placed instances exist)."),
            new OptionSpec("paper_size", OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(ListModule.OfArray(new[] { "A1", "A3", "a1", "a3" }))), false, "Drawing sheet format for cad-3d-pdf and CAD Paper Space layouts (A1 default, A3)."),
            new OptionSpec("opPanelPositionM", OptionKind.KArray, false, "Declared operator panel / HMI position [x, y, z] in metres."),
            new OptionSpec("doorInterlockPositionsM", OptionKind.KArray, false, "Declared interlocked door positions [[x, y, z], ...] in metres."),
            new OptionSpec("drawing_no", OptionKind.NewKString(null), false, "Title block drawing number."),
            new OptionSpec("revision", OptionKind.NewKString(null), false, "Title block revision."),
            new OptionSpec("owner", OptionKind.NewKString(null), false, "Title block owner."),
            new OptionSpec("drawn_by", OptionKind.NewKString(null), false, "Title block drawn-by field."),
            new OptionSpec("checked_by", OptionKind.NewKString(null), false, "Title block checked-by field."),
            new OptionSpec("approved_by", OptionKind.NewKString(null), false, "Title block approved-by field."),
            new OptionSpec("issue_date", OptionKind.KIsoDate, false, "Title block issue date YYYY-MM-DD (default DETERMINISTIC)."),
            new OptionSpec("language", OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(ListModule.OfArray(new[] { "ko", "en", "de", "ja" }))), false, "Engineering drawing/SOP language (ko, en, de, ja; default ko).")
        });
        /// <summary>
        /// One adapter instance is created when the class initialises and is shared by every caller
        /// through this field.
        /// </summary>
        internal static readonly IExportProvider Provider = new CadTwinMediaExportProvider.CadTwinMediaProviderAdapter();
        /// <summary>
        /// The only writable field here. It starts at zero, and any code in this assembly can
        /// change it.
        /// </summary>
        internal static int CachedCount;
    }
}
