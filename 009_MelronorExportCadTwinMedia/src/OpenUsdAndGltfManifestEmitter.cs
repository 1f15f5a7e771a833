/*
 * Turns a scene ledger into an OpenUSD text layer and a JSON scene manifest. renderLedgerUsda
 * writes one Xform prim per ledger instance under World and a project prim, holding its transform
 * and custom melronor attributes, and joins each instance to an IR work by work id. renderManifest
 * hashes the USDA bytes it is given and groups instances by asset type.
 * generate3dUsdAndCinematicPackage builds a ledger from the IR, renders it, and adds eight camera
 * chapters that circle the centre of the instances' bounding box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using static Melronor.Export.Abstractions.EngineeringCommon;

namespace Melronor.Export.CadTwinMedia;

/// Forward OpenUSD and unified scene manifest emitter.
public static class OpenUsdAndGltfManifestEmitter
{
    internal static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;

    /// <summary>
    /// Keeps ASCII letters, digits and underscore, and writes every other UTF-16 unit as _uXXXX_ in
    /// hex, so "A-1" becomes "A_u002D_1". Null or empty input gives "Prim", and a leading digit
    /// gets an underscore prefix, so "7B" becomes "_7B".
    /// </summary>
    internal static string primName(string value)
    {
        var sb = new StringBuilder();
        foreach (var ch in value ?? "")
        {
            if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == '_')
                sb.Append(ch);
            else
                sb.Append($"_u{(int)ch:X4}_");
        }
        var result = sb.ToString();
        if (result == "") return "Prim";
        if (char.IsDigit(result[0])) return $"_{result}";
        return result;
    }

    /// <summary>
    /// Backslashes are escaped before quotes so that the backslashes added for quotes are not
    /// doubled. Newlines become spaces so the value stays on one line, and null is written as an
    /// empty quoted string.
    /// </summary>
    internal static string usdString(string value) =>
        "\"" + (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", " ") + "\"";

    /// <summary>
    /// Gives at least three and at most six decimals, rounded, so 1.5 gives "1.500" and 0.1234567
    /// gives "0.123457". The invariant culture keeps '.' as the separator whatever the thread
    /// culture is.
    /// </summary>
    internal static string FormatNumber(double value) => value.ToString("0.000###", InvariantCulture);

    /// <summary>
    /// Keeps the given order of the name/value pairs, so JSON properties appear in the order they
    /// are listed.
    /// </summary>
    private static FSharpList<Tuple<string, JsonNode>> fields(params (string Name, JsonNode Value)[] items) =>
        ListModule.OfSeq(items.Select(x => Tuple.Create(x.Name, x.Value)));

    public static string renderLedgerUsda(ControlProjectIr ir, SceneLedger ledger)
    {
        var lines = new StringBuilder();
        lines.Append("#usda 1.0\n");
        lines.Append("(\n");
        lines.Append("    defaultPrim = \"World\"\n");
        lines.Append("    upAxis = \"Y\"\n");
        lines.Append("    metersPerUnit = 1.0\n");
        lines.Append($"    doc = {usdString("MELRONOR DS2-3D-SYNC-1 OpenUSD Digital Twin for " + ir.ProjectName)}\n");
        lines.Append($"    customLayerData = {{ string melronor:sceneId = {usdString(ledger.SceneIdValue)} string melronor:coordinateProfile = {usdString(ledger.CoordinateProfileValue)} string melronor:ledgerMode = {usdString(ledger.ModeValue)} string melronor:physicalAcceptance = \"NOT_RUN\" }}\n");
        lines.Append(")\n");
        lines.Append("\n");
        lines.Append($"def Xform \"World\"\n");
        lines.Append("{\n");
        lines.Append($"    def Xform \"{primName(ir.ProjectName)}\"\n");
        lines.Append("    {\n");

        // Sibling prim names must be unique. A name that is already taken gets _2, _3 and so on,
        // so two instances of work "W1" become "W1" and "W1_2". A later instance named "W1_2"
        // would then become "W1_2_2".
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var i in ledger.InstancesValue)
        {
            // Instances with an empty work id are named after their instance id.
            var display = i.workIdValue != "" ? i.workIdValue : i.instanceIdValue;
            var baseName = primName(display);
            var name = baseName;
            var suffix = 2;
            while (!seen.Add(name))
            {
                name = $"{baseName}_{suffix}";
                suffix++;
            }

            // When no work matches, the workId, phase and q attributes are left out for this prim.
            var work = ir.Works.FirstOrDefault(w => w.Id == i.workIdValue);

            lines.Append($"        def Xform \"{name}\"\n");
            lines.Append("        {\n");
            lines.Append($"            double3 xformOp:translate = ({FormatNumber(i.positionValue.X)}, {FormatNumber(i.positionValue.Y)}, {FormatNumber(i.positionValue.Z)})\n");
            lines.Append($"            quatd xformOp:orient = ({FormatNumber(i.orientationValue.QW)}, {FormatNumber(i.orientationValue.QX)}, {FormatNumber(i.orientationValue.QY)}, {FormatNumber(i.orientationValue.QZ)})\n");
            lines.Append($"            double3 xformOp:scale = ({FormatNumber(i.scaleValue.X)}, {FormatNumber(i.scaleValue.Y)}, {FormatNumber(i.scaleValue.Z)})\n");
            // USD applies authored xformOps only when they are listed in xformOpOrder, so removing
            // this line would leave every prim at its default transform.
            lines.Append("            uniform token[] xformOpOrder = [\"xformOp:translate\", \"xformOp:orient\", \"xformOp:scale\"]\n");
            
            lines.Append($"            custom string melronor:unitId = {usdString(i.unitIdValue)}\n");
            lines.Append($"            custom string melronor:instanceId = {usdString(i.instanceIdValue)}\n");
            // A missing asset id is written as an empty string.
            lines.Append($"            custom string melronor:assetId = {usdString(OptionModule.DefaultValue("", i.assetIdOptValue))}\n");
            lines.Append($"            custom string melronor:assetTypeId = {usdString(i.assetTypeIdValue)}\n");
            
            // Any grade that is neither physical nor logical falls into DISPLAY_PREVIEW.
            var kind = i.gradeValue switch {
                var k when k.IsPhysicalAsset => "PHYSICAL",
                var k when k.IsLogicalAsset => "LOGICAL",
                _ => "DISPLAY_PREVIEW"
            };
            lines.Append($"            custom string melronor:kind = {usdString(kind)}\n");
            lines.Append($"            custom string melronor:bindingVerified = {usdString(i.sourceBindingVerifiedValue ? "true" : "false")}\n");
            lines.Append($"            custom string melronor:placementBasis = {usdString(i.placementBasisValue)}\n");

            if (work != null)
            {
                // q and qCommitted always take the same value here: 1.0 with phase "Finish" if the
                // work starts finished, otherwise 0.0 with phase "Ready".
                string q = work.InitialFinished ? "1.0" : "0.0";
                lines.Append($"            custom string melronor:workId = {usdString(work.Id)}\n");
                lines.Append($"            custom string melronor:phase = {usdString(work.InitialFinished ? "Finish" : "Ready")}\n");
                lines.Append($"            custom double melronor:q = {q}\n");
                lines.Append($"            custom double melronor:qCommitted = {q}\n");
            }

            // Written only when the option holds a value. The null check covers an empty option.
            if (i.halfExtentsOptValue?.Value is SceneVector3 half)
            {
                lines.Append($"            custom double3 melronor:halfExtentsM = ({FormatNumber(half.X)}, {FormatNumber(half.Y)}, {FormatNumber(half.Z)})\n");
            }

            lines.Append("        }\n");
        }
        lines.Append("    }\n");
        lines.Append("}\n");

        return lines.ToString();
    }

    public static JsonObject renderManifest(ControlProjectIr ir, SceneLedger ledger, byte[] usdaBytes, string usdaBasis)
    {
        // Instances with an empty asset type id are left out. Groups are sorted by ordinal key so
        // output order is stable, and instance ids keep ledger order within each group.
        var assetGroups = ledger.InstancesValue
            .Where(i => i.assetTypeIdValue != "")
            .GroupBy(i => i.assetTypeIdValue)
            .OrderBy(g => g.Key, StringComparer.Ordinal)
            .Select(g => (JsonNode)CreateJsonObject(fields(
                ("assetTypeId", JsonValue.Create(g.Key)),
                ("instanceCount", JsonValue.Create(g.Count())),
                ("instanceIds", array(g.Select(i => (JsonNode)JsonValue.Create(i.instanceIdValue)))),
                ("meshDelivery", JsonValue.Create("NOT_INCLUDED_REFERENCE_ONLY")),
                ("gltf", JsonValue.Create("NOT_GENERATED"))
            )))
            .ToList();

        return CreateJsonObject(fields(
            ("schema", JsonValue.Create("melronor-digital-twin-scene-manifest/1")),
            ("project", JsonValue.Create(ir.ProjectName)),
            ("projectUid", JsonValue.Create(ir.ProjectUid)),
            ("sceneFile", JsonValue.Create("digital_twin_scene.usda")),
            ("sceneSha256", JsonValue.Create("sha256:" + Convert.ToHexString(SHA256.HashData(usdaBytes)).ToLowerInvariant())),
            ("usdaBasis", JsonValue.Create(usdaBasis)),
            ("ledger", SceneCoordinateProjector.ledgerJson(ledger)),
            ("assetTypes", array(assetGroups)),
            ("sceneParity", JsonValue.Create("SHARED_LEDGER_POSITIONS")),
            ("physicalAcceptance", JsonValue.Create("NOT_RUN"))
        ));
    }
    /// <summary>
    /// The legacy OpenUSD package: the USDA of the IR's own (logical fallback) ledger and an
    /// eight-chapter cinematic storyboard of 7.5 s chapters, each looking at the placed scene.
    /// </summary>
    public static UsdAndCinematicPackage generate3dUsdAndCinematicPackage(ControlProjectIr ir)
    {
        var ledger = SceneCoordinateProjector.build(ir, null);
        var usda = renderLedgerUsda(ir, ledger);
        const double durationSec = 60.0;
        var aabb = SceneCoordinateProjector.aabbOf(ledger.InstancesValue);
        // With no instances there is no box, and the cameras circle the origin.
        var center = aabb == null
            ? new SceneVector3(0.0, 0.0, 0.0)
            : new SceneVector3((aabb.Value.MinCorner.X + aabb.Value.MaxCorner.X) / 2.0, (aabb.Value.MinCorner.Y + aabb.Value.MaxCorner.Y) / 2.0, (aabb.Value.MinCorner.Z + aabb.Value.MaxCorner.Z) / 2.0);
        // One playback warp factor per chapter, indexed by chapter number from zero.
        var warp = new[] { 1.0, 0.6, 1.4, 1.0, 0.5, 0.8, 1.3, 0.6 };
        var chapters = ListModule.OfSeq(Enumerable.Range(0, 8).Select(index =>
        {
            // Each chapter moves the eye 45 degrees around a circle of radius 8, placed 4 above
            // the centre. At index 2 the angle is π/2, so the eye is (cx, cy+4, cz+8).
            var angle = index * Math.PI / 4.0;
            var eye = ListModule.OfArray(new[] { center.X + 8.0 * Math.Cos(angle), center.Y + 4.0, center.Z + 8.0 * Math.Sin(angle) });
            var target = ListModule.OfArray(new[] { center.X, center.Y, center.Z });
            // Each chapter covers one eighth of 60 s. Index 3 runs from 22.5 to 30.0 s, and ids
            // run from chapter-01 to chapter-08.
            return new CinematicChapter($"chapter-{index + 1:00}", durationSec * index / 8.0, durationSec * (index + 1) / 8.0, warp[index], eye, target, $"{ir.ProjectName} {index + 1}/8", $"{ir.ProjectName} chapter {index + 1} of 8");
        }));
        return new UsdAndCinematicPackage("SVC-13-3D", "OpenUSD usda 1.0", usda, durationSec, chapters);
    }
}
