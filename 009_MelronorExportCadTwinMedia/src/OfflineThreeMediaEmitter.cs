/*
 * Checks and builds JSON scene packets for a media export. Scene code is accepted only as a fixed
 * createScene wrapper around a JSON object literal; that literal is parsed and passed through
 * validateScene, which enforces size, camera vectors and the objects array. Optional scene patches
 * are passed to akf. buildLayoutVerification combines work ids, object ids and the scene's extents
 * into a verification record. ledgerObjectsArray turns placed ledger entries into box objects. The
 * nested FSharpFunc subclasses are the per-element callbacks that these methods hand to the F#
 * list and sequence helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class OfflineThreeMediaEmitter {
    /// <summary>
    /// Parses the node's serialized JSON text with the invariant culture, so a number such as 12.5
    /// gives "12.5" and then 12.5. A JSON string such as "5" serializes with its quotes, fails to
    /// parse and is rejected like a null node. NaN and infinities also fail the IsFinite test and
    /// raise MEDIA_NUMBER.
    /// </summary>
    internal static double finite(string path, JsonNode node) {
        double value = 0.0;
        var ok = node is not null
                 && double.TryParse(
                     node.ToJsonString(),
                     NumberStyles.Float,
                     CultureInfo.InvariantCulture,
                     out value
                 )
                 && double.IsFinite(value);
        EngineeringCommon.require(ok, "MEDIA_NUMBER", $"{path} must be finite.");
        return value;
    }

    internal static void vector(string path, JsonNode node) {
        // The array shape is checked before AsArray is called below, so a non-array node fails
        // with MEDIA_VECTOR rather than an AsArray exception.
        var ok = node is JsonArray && node.AsArray().Count == 3;
        EngineeringCommon.require(ok, "MEDIA_VECTOR", $"{path} requires three finite coordinates.");
        var array = node.AsArray();
        // Each of the three coordinates must parse as finite and have an absolute value no greater
        // than 100000 (see FiniteBoundsCheck).
        SeqModule.Iterate(new FiniteBoundsCheck(path), array);
    }

    /// <summary>
    /// Walks the F# list cell by cell and returns true on the first element equal to value. The
    /// type parameter and e take no part in the search.
    /// </summary>
    internal static bool ListContains<T>(string value, T e, FSharpList<string> xs1) {
        while (true) {
            // An F# empty list has a null TailOrNull, so reaching the end without a match returns
            // false.
            if (xs1.TailOrNull is null) {
                return false;
            }

            var value1 = xs1;
            var tail = value1.TailOrNull;
            var hd = value1.HeadOrDefault;
            if (string.Equals(value, hd)) {
                return true;
            }

            xs1 = tail;
        }
    }

    internal static void validateScene(JsonObject packet) {
        // The limit counts characters of the serialized packet, not encoded bytes, and is checked
        // before any structural checks run.
        EngineeringCommon.require(
            packet.ToJsonString().Length <= 12_000_000,
            "MEDIA_SCENE_SIZE",
            "Packed scene exceeds 12 MB JSON limit."
        );
        // akc runs on the whole packet before the camera and objects checks.
        akc(packet);
        var canonValue = (packet?["camera"]);
        switch (canonValue) {
            // A camera object needs both position and target as three-element bounded vectors. A
            // missing key passes a null node to vector, which then fails.
            case JsonObject camera: {
                    var camera1 = camera;
                    vector("camera.position", camera1["position"]);
                    vector("camera.target", camera1["target"]);
                    break;
                }
            // A packet with no camera is accepted as is.
            case null: {
                    break;
                }
            default: {
                    // The error code goes in as the ArgumentException parameter name, so callers
                    // see MEDIA_CAMERA there.
                    throw new ArgumentException("camera must contain position/target vectors.", "MEDIA_CAMERA");
                }
        }

        var canonValue1 = (packet?["objects"]);
        switch (canonValue1) {
            case JsonArray objects: {
                    var objects1 = objects;
                    // ake checks the objects array. A missing objects key is accepted, and any
                    // other JSON type is rejected below.
                    ake(objects1, null);
                    break;
                }
            case null: {
                    break;
                }
            default: {
                    throw new ArgumentException("renderPacket.objects must be an array.", "MEDIA_OBJECTS");
                }
        }
    }

    internal static FSharpOption<JsonObject> sceneCodePacket(JsonObject options) {
        // A missing sceneCode and an empty one both read as "", and both mean there is no scene
        // code, so null (None) is returned.
        var source = EngineeringCommon.getText(options, "sceneCode", "");
        if (string.Equals(source, "")) {
            return null;
        }

        EngineeringCommon.require(
            source.Length <= 1_000_000,
            "MEDIA_SCENECODE_SIZE",
            "sceneCode exceeds 1 MB."
        );
        // The pattern is anchored to the whole text and allows only an optional export, the exact
        // createScene(THREE, scene, context) signature and a single return of
        // context.createDeclaredScene(...). The json group is greedy, so it runs from the first
        // brace after the call's parenthesis to the last closing brace before the final ")". The
        // one-second timeout makes a slow match throw RegexMatchTimeoutException instead of
        // hanging.
        var mtch = Regex.Match(source, @"\A\s*(?:export\s+)?function\s+createScene\s*\(\s*THREE\s*,\s*scene\s*,\s*context\s*\)\s*\{\s*return\s+context\.createDeclaredScene\s*\((?<json>\{[\s\S]*\})\)\s*;?\s*\}\s*\z", RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1.0));
        EngineeringCommon.require(
            mtch.Success,
            "MEDIA_SCENECODE_CONTRACT",
            "sceneCode must be function createScene(THREE, scene, context) { return context.createDeclaredScene(<JSON object>); }. General JavaScript is not accepted."
        );
        // AsObject throws if the captured text parses to something other than a JSON object. The
        // parsed packet then goes through the same validation as any rendered scene.
        var packet = JsonNode.Parse(mtch.Groups["json"].Value).AsObject();
        validateScene(packet);
        return FSharpOption<JsonObject>.Some(packet);
    }
    /// <summary>
    /// Returns false without touching the packet when neither key is present. Otherwise it returns
    /// akf's result for the single patch supplied.
    /// </summary>
    internal static bool applyScenePatch(JsonObject packet, JsonObject options) {
        FSharpOption<JsonNode>? patch;
        var value = (options?["scene_patch"]);
        var value1 = (options?["scenePatch"]);
        if (value is not null) {
            if (value1 is not null) {
                // Both spellings present is an error even if they hold the same value, so the
                // patch source is never ambiguous.
                throw new ArgumentException(
                    "Supply either scene_patch or scenePatch, not both.",
                    "MEDIA_SCENE_PATCH_AMBIGUOUS"
                );
            }

            patch = FSharpOption<JsonNode>.Some(value);
        }
        else if (value1 is not null) {
            var value2 = value1;
            patch = FSharpOption<JsonNode>.Some(value2);
        }
        else {
            patch = ((FSharpOption<JsonNode>)null);
        }

        var value3 = patch;
        if (value3 is null) {
            return false;
        }

        return akf(packet, value3, null);
    }

    /// <summary>
    /// The bounds are passed as mutable references in z, y, x order for the minimums and then the
    /// maximums. A point with any non-finite coordinate is skipped as a whole, so one bad axis
    /// cannot widen the other two.
    /// </summary>
    internal static void ExpandBounds(FSharpRef<double> minZ,
                                      FSharpRef<double> minY,
                                      FSharpRef<double> minX,
                                      FSharpRef<double> maxZ,
                                      FSharpRef<double> maxY,
                                      FSharpRef<double> maxX,
                                      double x,
                                      double y,
                                      double z) {
        if (double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(z)) {
            minX.contents = Math.Min(minX.contents, x);
            minY.contents = Math.Min(minY.contents, y);
            minZ.contents = Math.Min(minZ.contents, z);
            maxX.contents = Math.Max(maxX.contents, x);
            maxY.contents = Math.Max(maxY.contents, y);
            maxZ.contents = Math.Max(maxZ.contents, z);
        }
    }

    internal static JsonNode CreateVectorNode(double x, double y, double z) {
        return EngineeringCommon.array(FSharpList<JsonNode>.Cons(JsonValue.Create(x), FSharpList<JsonNode>.Cons(JsonValue.Create(y), FSharpList<JsonNode>.Cons(JsonValue.Create(z), FSharpList<JsonNode>.Empty))));
    }
    internal static JsonObject buildLayoutVerification(ControlProjectIr ir,
                                                       JsonObject packet,
                                                       string preset,
                                                       bool hasScenePatch,
                                                       string htmlFileName,
                                                       FSharpOption<string> htmlShaOpt) {
        // A blank or whitespace-only preset becomes UNSPECIFIED, and any other preset is trimmed.
        var archetype = (string.IsNullOrWhiteSpace(preset) ? "UNSPECIFIED" : preset.Trim());
        var workIds = ListModule.Map(WorkIdSelector.Instance, ir.Works);
        // Only array elements that are objects with a non-blank id contribute, in array order.
        var objectIds = (packet["objects"] is JsonArray objectsArray
                             ? SeqModule.ToList(SeqModule.Choose(OptionalIdSelector.Instance, objectsArray))
                             : FSharpList<string>.Empty);
        // Distinct keeps first occurrences, so work ids A,B and object ids B,C give A,B,C.
        var targets = ListModule.Distinct(ListModule.Append(workIds, objectIds));
        // The minimums start at +∞ and the maximums at −∞, so the first finite point fed to
        // ExpandBounds sets both ends of every axis.
        var minZ = new FSharpRef<double>(double.PositiveInfinity);
        var minY = new FSharpRef<double>(double.PositiveInfinity);
        var minX = new FSharpRef<double>(double.PositiveInfinity);
        var maxZ = new FSharpRef<double>(double.NegativeInfinity);
        var maxY = new FSharpRef<double>(double.NegativeInfinity);
        var maxX = new FSharpRef<double>(double.NegativeInfinity);
        var objectCount = (packet["objects"] is JsonArray boundsObjects
                               ? akh(boundsObjects, minZ, minY, minX, maxZ, maxY, maxX, null)
                               : 0);
        // If no finite point was recorded, the infinities remain, hasBounds is false and both
        // extent entries below are written as null.
        var hasBounds = double.IsFinite(minX.contents) && double.IsFinite(maxX.contents) && double.IsFinite(minY.contents) && double.IsFinite(maxY.contents) && double.IsFinite(minZ.contents) && double.IsFinite(maxZ.contents);
        var snapshots = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("protectedHtmlFile", (JsonNode)JsonValue.Create(htmlFileName)),
            Tuple.Create("htmlSha256", (JsonNode)(htmlShaOpt is not null ? JsonValue.Create(htmlShaOpt.Value) : JsonValue.Create("PENDING"))),
            Tuple.Create("sceneCodeProtectedNoEval", (JsonNode)JsonValue.Create(true)),
            Tuple.Create("scenePatchApplied", (JsonNode)JsonValue.Create(hasScenePatch)),
        }));
        var fields = new List<Tuple<string, JsonNode>> {
            Tuple.Create("archetype", (JsonNode)JsonValue.Create(archetype)),
            Tuple.Create("status", (JsonNode)JsonValue.Create("GENERATED_STATIC_GEOMETRY_NOT_RUN")),
            Tuple.Create("applies_to", hasScenePatch ? (JsonNode)JsonValue.Create("custom_scene") : (JsonNode)EngineeringCommon.array(SeqModule.Map(StringValueConverter.Instance, targets))),
        };
        if (hasScenePatch) {
            fields.Add(Tuple.Create("patched_targets", (JsonNode)EngineeringCommon.array(SeqModule.Map(PatchTargetConverter.Instance, targets))));
        }

        fields.Add(Tuple.Create("metric_bounds", (JsonNode)EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("declaredStationCount", (JsonNode)JsonValue.Create(ir.Works.Length)),
            Tuple.Create("declaredObjectCount", (JsonNode)JsonValue.Create(objectCount)),
            Tuple.Create("sceneExtentMinM", hasBounds ? CreateVectorNode(minX.contents, minY.contents, minZ.contents) : null),
            Tuple.Create("sceneExtentMaxM", hasBounds ? CreateVectorNode(maxX.contents, maxY.contents, maxZ.contents) : null),
            Tuple.Create("collisionCheck", (JsonNode)JsonValue.Create("NOT_RUN")),
            Tuple.Create("clearanceMarginMm", (JsonNode)(null)),
        }))));
        fields.Add(Tuple.Create("snapshots", (JsonNode)snapshots));
        fields.Add(Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create("NOT_RUN")));
        // Fields are built as a list so that their order stays fixed, with patched_targets present
        // only for patched scenes.
        return EngineeringCommon.CreateJsonObject(ListModule.OfSeq(fields));
    }
    internal static JsonArray ledgerObjectsArray(SceneLedger ledger) {
        var objects = new JsonArray();
        // Only entries returned by SceneCoordinateProjector.placed are emitted, one JSON object
        // each, in list order.
        var rendered = SceneCoordinateProjector.placed(ledger);
        var t0k = rendered;
        while (t0k.TailOrNull is not null) {
            var x = t0k.HeadOrDefault;
            // Item1, Item2 and Item3 of the Euler result are used as the X, Y and Z rotations.
            var orientation = quaternionToEulerXYZ(x.orientationValue);
            var rotationZ = orientation.Item3;
            var rotationY = orientation.Item2;
            var rotationX = orientation.Item1;
            var widthMm = 0.0;
            var heightMm = 0.0;
            var thicknessMm = 0.0;
            var visualSize = x.halfExtentsOptValue;
            // Half extents are doubled into full sizes. Each size has a floor of 0.05, so half
            // extents (10, 5, 0.01) give 20, 10 and 0.05.
            if (visualSize is not null) {
                var t0 = visualSize;
                var p = t0.Value;
                widthMm = Math.Max(0.05, (p.X * 2.0));
                heightMm = Math.Max(0.05, (p.Y * 2.0));
                thicknessMm = Math.Max(0.05, (p.Z * 2.0));
            }
            else {
                // Without half extents, the size is 0.9 times the scale with the same floor, so
                // scale (2, 1, 0) gives 1.8, 0.9 and 0.05.
                widthMm = Math.Max(0.05, (0.9 * x.scaleValue.X));
                heightMm = Math.Max(0.05, (0.9 * x.scaleValue.Y));
                thicknessMm = Math.Max(0.05, (0.9 * x.scaleValue.Z));
            }

            var geometry = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("kind", (JsonNode)JsonValue.Create("box")),
                Tuple.Create("size", (JsonNode)EngineeringCommon.array(ListModule.OfArray(new[] { (JsonNode)JsonValue.Create((double)widthMm), (JsonNode)JsonValue.Create((double)heightMm), (JsonNode)JsonValue.Create((double)thicknessMm) }))),
            }));
            var obj = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("id", (JsonNode)JsonValue.Create(x.instanceIdValue)),
                Tuple.Create("position", (JsonNode)EngineeringCommon.array(ListModule.OfArray(new[] { (JsonNode)JsonValue.Create((double)(x.positionValue.X)), (JsonNode)JsonValue.Create((double)(x.positionValue.Y)), (JsonNode)JsonValue.Create((double)(x.positionValue.Z)) }))),
                Tuple.Create("rotation", (JsonNode)EngineeringCommon.array(ListModule.OfArray(new[] { (JsonNode)JsonValue.Create(rotationX), (JsonNode)JsonValue.Create(rotationY), (JsonNode)JsonValue.Create(rotationZ) }))),
                Tuple.Create("geometry", (JsonNode)geometry),
            }));
            // workId and assetTypeId are added only when non-empty, so consumers must handle their
            // absence.
            if (!string.Equals(x.workIdValue, "")) {
                var t0d = obj;
                var value = x.workIdValue;
                t0d["workId"] = JsonValue.Create(value);
            }

            if (!string.Equals(x.assetTypeIdValue, "")) {
                var t0c = obj;
                var value1 = x.assetTypeIdValue;
                t0c["assetTypeId"] = JsonValue.Create(value1);
            }

            objects.Add(obj);
            t0k = t0k.TailOrNull;
        }

        return objects;
    }


    [System.Serializable]
    internal sealed class FiniteBoundsCheck : FSharpFunc<JsonNode, Unit> {
        public string path;

        [System.Diagnostics.DebuggerNonUserCode]
        internal FiniteBoundsCheck(string path) => this.path = path;

        public override Unit Invoke(JsonNode x) {
            // The bound is inclusive, so -100000 passes and 100000.5 fails. Parse failures raise
            // MEDIA_NUMBER from finite before this MEDIA_VECTOR check runs.
            EngineeringCommon.require(Math.Abs(OfflineThreeMediaEmitter.finite(this.path, x)) <= 100000.0, "MEDIA_VECTOR", this.path + " is out of bounds.");
            // F# Unit is represented as null in C#.
            return null;
        }
    }


    [System.Serializable]
    internal sealed class PositiveSizeCheck : FSharpFunc<JsonNode, Unit> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal PositiveSizeCheck() { }

        public override Unit Invoke(JsonNode x) {
            // Zero fails as well as negative values, and parse errors are reported under the fixed
            // path geometry.size.
            EngineeringCommon.require(OfflineThreeMediaEmitter.finite("geometry.size", x) > 0, "MEDIA_GEOMETRY_SIZE", "Geometry dimensions must be positive.");
            return null;
        }

        internal static readonly PositiveSizeCheck Instance = new OfflineThreeMediaEmitter.PositiveSizeCheck();
    }


    [System.Serializable]
    internal sealed class ChapterFactory : OptimizedClosures.FSharpFunc<int, string, JsonObject> {
        public double duration;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ChapterFactory(double duration) => this.duration = duration;

        public override JsonObject Invoke(int index, string label) {
            // The id is numbered from one and zero-padded to two digits, so index 0 gives
            // chapter-01.
            FSharpFunc<int, string> arg = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("chapter-%02d"));
            // There are eight speeds, one for each eighth of the duration, selected by index.
            var speeds = FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.6, FSharpList<double>.Cons(1.4, FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.5, FSharpList<double>.Cons(0.8, FSharpList<double>.Cons(1.3, FSharpList<double>.Cons(0.6, FSharpList<double>.Empty))))))));
            var item = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("id", (JsonNode)JsonValue.Create(arg.Invoke(index + 1))),
                Tuple.Create("title", (JsonNode)JsonValue.Create(label)),
                Tuple.Create("startSeconds", (JsonNode)JsonValue.Create(duration * ((double)index) / 8.0)),
                Tuple.Create("endSeconds", (JsonNode)JsonValue.Create((double)(duration * (((double)index) + 1.0) / 8.0))),
                Tuple.Create("speed", (JsonNode)JsonValue.Create(speeds[index])),
            }));
            return item;
        }
    }


    [System.Serializable]
    internal sealed class IdentityNodeConverter : FSharpFunc<JsonObject, JsonNode> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal IdentityNodeConverter() { }

        /// <summary>
        /// Returns the same object as a JsonNode so that lists of rows fit JsonNode-typed helpers.
        /// </summary>
        public override JsonNode Invoke(JsonObject row) {
            return row;
        }

        internal static readonly IdentityNodeConverter Instance = new OfflineThreeMediaEmitter.IdentityNodeConverter();
    }


    [System.Serializable]
    internal sealed class IdIndexPairer : OptimizedClosures.FSharpFunc<int, JsonNode, Tuple<string, int>> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal IdIndexPairer() { }

        public override Tuple<string, int> Invoke(int idx, JsonNode n) {
            // Pairs an element's id with its position. AsObject throws for non-object elements,
            // and a missing id gives "".
            return Tuple.Create(EngineeringCommon.getText(n.AsObject(), "id", ""), idx);
        }

        internal static readonly IdIndexPairer Instance = new OfflineThreeMediaEmitter.IdIndexPairer();
    }


    [System.Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdSelector() { }

        public override string Invoke(IrWork w) {
            // Used in buildLayoutVerification to take work ids in IR order.
            return w.Id;
        }

        internal static readonly WorkIdSelector Instance = new OfflineThreeMediaEmitter.WorkIdSelector();
    }


    [System.Serializable]
    internal sealed class OptionalIdSelector : FSharpFunc<JsonNode, FSharpOption<string>> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal OptionalIdSelector() { }

        public override FSharpOption<string> Invoke(JsonNode n) {
            // Non-objects and objects whose id is missing or blank yield None, so Choose drops
            // them.
            var candidate = n as JsonObject;
            if (candidate is not null) {
                var item = candidate;
                var text = EngineeringCommon.getText(item, "id", "");
                if (string.IsNullOrWhiteSpace(text)) {
                    return null;
                }

                return FSharpOption<string>.Some(text);
            }

            return null;
        }

        internal static readonly OptionalIdSelector Instance = new OfflineThreeMediaEmitter.OptionalIdSelector();
    }


    [System.Serializable]
    internal sealed class StringValueConverter : FSharpFunc<string, JsonNode> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringValueConverter() { }

        /// <summary>
        /// Wraps each target id as a JSON string for applies_to.
        /// </summary>
        public override JsonNode Invoke(string value) {
            return JsonValue.Create(value);
        }

        internal static readonly StringValueConverter Instance = new OfflineThreeMediaEmitter.StringValueConverter();
    }


    [System.Serializable]
    internal sealed class PatchTargetConverter : FSharpFunc<string, JsonNode> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal PatchTargetConverter() { }

        /// <summary>
        /// Same mapping as StringValueConverter, used to build patched_targets.
        /// </summary>
        public override JsonNode Invoke(string value) {
            return JsonValue.Create(value);
        }

        internal static readonly PatchTargetConverter Instance = new OfflineThreeMediaEmitter.PatchTargetConverter();
    }


    [System.Serializable]
    internal sealed class WorkToJsonConverter : FSharpFunc<IrWork, JsonNode> {

        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkToJsonConverter() { }

        public override JsonNode Invoke(IrWork work) {
            // Emits id, system, flow, durationMs and the resolved watchdog value for one work, in
            // that key order.
            return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] { Tuple.Create("id", (JsonNode)JsonValue.Create(work.Id)), Tuple.Create("system", (JsonNode)JsonValue.Create(work.SystemName)), Tuple.Create("flow", (JsonNode)JsonValue.Create(work.FlowName)), Tuple.Create("durationMs", (JsonNode)JsonValue.Create(work.DurationMs)), Tuple.Create("watchdogMs", (JsonNode)JsonValue.Create(work.ResolvedWatchdogMs)) }));
        }

        internal static readonly WorkToJsonConverter Instance = new OfflineThreeMediaEmitter.WorkToJsonConverter();
    }
}
