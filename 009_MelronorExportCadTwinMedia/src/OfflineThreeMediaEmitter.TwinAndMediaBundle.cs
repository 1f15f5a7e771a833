using System;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class OfflineThreeMediaEmitter {
    /// <summary>
    /// The offline scene page: the declared scene (sceneCode) or, without one, the scene ledger's
    /// placed objects, with the optional patch applied, run by the packaged 3D runtime.
    /// </summary>
    public static EngineeringExport renderTwin(ControlProjectIr ir, JsonObject options) {
        var packet = scenePacket(ir, options);
        var hasScenePatch = applyScenePatch(packet, options);
        var runtime = OfflineBuildShowEmitter.resourceGzipUtf8("OfflineThreeRuntime.dat");
        var data = mediaBundle(ir, "scene3d", packet, null);
        var html = EngineeringCommon.htmlDocument(ir.ProjectName + " 3D digital twin", "<div id='engineering-media'><p id='status' role='status'>Loading offline 3D scene…</p></div>", "const bundle=" + data.ToJsonString() + ";\n" + runtime);
        var bytes = EngineeringCommon.utf8.GetBytes(html);
        var sha = "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
        var layout = buildLayoutVerification(ir, packet, EngineeringCommon.getText(options, "preset", ""), hasScenePatch, "scene3d.html", FSharpOption<string>.Some(sha));
        var report = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor.engineering.scene3d/1")),
            Tuple.Create("project", (JsonNode)JsonValue.Create(ir.ProjectName)),
            Tuple.Create("objects", (JsonNode)JsonValue.Create(packet["objects"] is JsonArray objects ? objects.Count : 0)),
            Tuple.Create("scenePatchApplied", (JsonNode)JsonValue.Create(hasScenePatch)),
            Tuple.Create("layout_verification", (JsonNode)layout),
        }));
        return new EngineeringExport(report, FSharpList<EngineeringArtifact>.Cons(new EngineeringArtifact("scene3d.html", "text/html;charset=utf-8", bytes), FSharpList<EngineeringArtifact>.Empty));
    }

    /// <summary>
    /// The film: the same scene played as eight chapters over durationSeconds (default 32).
    /// </summary>
    public static EngineeringExport film(ControlProjectIr ir, JsonObject options) {
        var duration = options?["durationSeconds"] is null ? 32.0 : finite("durationSeconds", options["durationSeconds"]);
        EngineeringCommon.require(duration >= 3.0 && duration <= 300.0, "MEDIA_DURATION", "durationSeconds must be within 3..300.");
        var packet = scenePacket(ir, options);
        applyScenePatch(packet, options);
        var labels = ListModule.OfArray(new[] { "Overview", "Layout", "Stations", "Flow", "Detail", "Signals", "Cycle", "Summary" });
        var chapters = ListModule.MapIndexed(new ChapterFactory(duration), labels);
        var runtime = OfflineBuildShowEmitter.resourceGzipUtf8("OfflineThreeRuntime.dat");
        var data = mediaBundle(ir, "film", packet, EngineeringCommon.array(ListModule.Map(IdentityNodeConverter.Instance, chapters)));
        data["durationSeconds"] = JsonValue.Create(duration);
        var html = EngineeringCommon.htmlDocument(ir.ProjectName + " film", "<div id='engineering-media'><p id='status' role='status'>Loading offline film…</p></div>", "const bundle=" + data.ToJsonString() + ";\n" + runtime);
        var report = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor.engineering.film/1")),
            Tuple.Create("project", (JsonNode)JsonValue.Create(ir.ProjectName)),
            Tuple.Create("chapters", (JsonNode)JsonValue.Create(chapters.Length)),
            Tuple.Create("durationSeconds", (JsonNode)JsonValue.Create(duration)),
        }));
        return new EngineeringExport(report, FSharpList<EngineeringArtifact>.Cons(new EngineeringArtifact("film.html", "text/html;charset=utf-8", EngineeringCommon.utf8.GetBytes(html)), FSharpList<EngineeringArtifact>.Empty));
    }

    internal static JsonObject scenePacket(ControlProjectIr ir, JsonObject options) {
        var declared = sceneCodePacket(options);
        if (declared is not null) {
            return declared.Value;
        }

        var ledger = SceneCoordinateProjector.build(ir, OfflineBuildShowEmitter.resolveTwinBindingNode(options));
        var packet = new JsonObject { ["objects"] = ledgerObjectsArray(ledger) };
        validateScene(packet);
        return packet;
    }

    internal static JsonObject mediaBundle(ControlProjectIr ir, string mode, JsonObject packet, JsonNode chapters) {
        var bundle = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("mode", (JsonNode)JsonValue.Create(mode)),
            Tuple.Create("project", (JsonNode)JsonValue.Create(ir.ProjectName)),
            Tuple.Create("works", EngineeringCommon.array(ListModule.Map(WorkToJsonConverter.Instance, ir.Works))),
            Tuple.Create("scene", (JsonNode)packet.DeepClone()),
        }));
        if (chapters is not null) {
            bundle["chapters"] = chapters;
        }

        return bundle;
    }

    /// <summary>
    /// The scene is data only: script and markup injection markers anywhere in it are refused.
    /// </summary>
    internal static void akc(JsonObject packet) {
        var text = packet.ToJsonString();
        EngineeringCommon.require(
            !(text.Contains("<script", StringComparison.OrdinalIgnoreCase) || text.Contains("eval(", StringComparison.Ordinal) || text.Contains("new Function", StringComparison.Ordinal) || text.Contains("innerHTML", StringComparison.Ordinal)),
            "MEDIA_SCENE_SCRIPT",
            "Scene data contains forbidden script execution or HTML injection markers."
        );
    }

    /// <summary>
    /// Each object must be an object; position and rotation, when given, are bounded vectors and
    /// geometry.size, when given, holds positive numbers.
    /// </summary>
    internal static void ake(JsonArray objects, Unit unitVar) {
        EngineeringCommon.require(objects.Count <= 5000, "MEDIA_OBJECTS", "renderPacket.objects exceeds 5000 entries.");
        for (var i = 0; i < objects.Count; i++) {
            if (objects[i] is not JsonObject obj) {
                throw new ArgumentException($"objects[{i}] must be an object.", "MEDIA_OBJECTS");
            }

            if (obj["position"] is not null) {
                vector($"objects[{i}].position", obj["position"]);
            }

            if (obj["rotation"] is not null) {
                vector($"objects[{i}].rotation", obj["rotation"]);
            }

            if (obj["geometry"] is JsonObject geometry && geometry["size"] is JsonArray size) {
                SeqModule.Iterate(PositiveSizeCheck.Instance, size);
            }
        }
    }

    /// <summary>
    /// The patch is an object whose objects entries name an existing scene object by id; their
    /// other properties replace the object's. The patched scene is validated again.
    /// </summary>
    internal static bool akf(JsonObject packet, FSharpOption<JsonNode> patchOpt, Unit unitVar) {
        if (patchOpt.Value is not JsonObject patch || patch["objects"] is not JsonArray patchObjects) {
            throw new ArgumentException("scenePatch must be an object with an objects array.", "MEDIA_SCENE_PATCH");
        }

        var objects = packet["objects"] as JsonArray ?? new JsonArray();
        var byId = MapModule.OfSeq(SeqModule.MapIndexed(IdIndexPairer.Instance, objects));
        foreach (var entry in patchObjects) {
            var id = entry is JsonObject e ? EngineeringCommon.getText(e, "id", "") : "";
            var index = byId.TryFind(id);
            if (string.IsNullOrWhiteSpace(id) || index is null) {
                throw new ArgumentException("scenePatch names an unknown object: " + id, "MEDIA_SCENE_PATCH");
            }

            var target = objects[index.Value].AsObject();
            foreach (var property in entry.AsObject()) {
                target[property.Key] = property.Value?.DeepClone();
            }
        }

        validateScene(packet);
        return true;
    }

    /// <summary>
    /// Counts the scene's objects and widens the bounds by each object's position.
    /// </summary>
    internal static int akh(JsonArray objects,
                            FSharpRef<double> minZ,
                            FSharpRef<double> minY,
                            FSharpRef<double> minX,
                            FSharpRef<double> maxZ,
                            FSharpRef<double> maxY,
                            FSharpRef<double> maxX,
                            Unit unitVar) {
        var count = 0;
        foreach (var node in objects) {
            if (node is not JsonObject obj) {
                continue;
            }

            count++;
            if (obj["position"] is JsonArray p && p.Count == 3) {
                ExpandBounds(minZ, minY, minX, maxZ, maxY, maxX, finite("position", p[0]), finite("position", p[1]), finite("position", p[2]));
            }
        }

        return count;
    }

    /// <summary>
    /// Euler angles in radians for rotation order XYZ, as (X, Y, Z).
    /// </summary>
    internal static Tuple<double, double, double> quaternionToEulerXYZ(SceneQuaternion q) {
        var m11 = 1.0 - 2.0 * (q.QY * q.QY + q.QZ * q.QZ);
        var m12 = 2.0 * (q.QX * q.QY - q.QW * q.QZ);
        var m13 = 2.0 * (q.QX * q.QZ + q.QW * q.QY);
        var m22 = 1.0 - 2.0 * (q.QX * q.QX + q.QZ * q.QZ);
        var m23 = 2.0 * (q.QY * q.QZ - q.QW * q.QX);
        var m32 = 2.0 * (q.QY * q.QZ + q.QW * q.QX);
        var m33 = 1.0 - 2.0 * (q.QX * q.QX + q.QY * q.QY);
        var y = Math.Asin(Math.Clamp(m13, -1.0, 1.0));
        return Math.Abs(m13) < 0.9999999
            ? Tuple.Create(Math.Atan2(-m23, m33), y, Math.Atan2(-m12, m11))
            : Tuple.Create(Math.Atan2(m32, m22), y, 0.0);
    }
}
