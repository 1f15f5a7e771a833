/*
 * Turns an incoming scene-from-media request into either a static guide JSON or a scene built from
 * detections, and reads drawing text for the drawing path. For photos, executeFromPhoto loads any
 * image first and stops on a load error. It then hands the successful result to RouteExportByMode,
 * which picks BuildGuidePayload or BuildSceneFromDetections. ReadDrawingPayload accepts either
 * inline text or base64, deferring the latter to DecodeDrawingBase64. Both drawing paths share the
 * same size limit, format sniffing and "sha256:" digest rules. ParseSafetyZone independently
 * converts one zone object into a SafetyZoneSpec or none.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Host;

/// Drawing and image intake for scene-from-media.
public static partial class HostSceneFromMedia
{
    /// <summary>
    /// Always returns Ok; the only input that changes the output is the optional image metadata, so
    /// callers can use it as the fallback answer whenever no usable detections were sent.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> BuildGuidePayload(FSharpOption<MediaImageInfo> imgMetaOpt, Unit unitVar) {
        var guide = new JsonObject();
        guide["ok"] = (JsonNode)JsonValue.Create(true);
        guide["mode"] = (JsonNode)JsonValue.Create("guide");
        guide["scope"] = (JsonNode)JsonValue.Create("DISPLAY_PREVIEW");
        guide["physicalAcceptance"] = (JsonNode)JsonValue.Create("NOT_RUN");
        guide["protocol"] = (JsonNode)JsonValue.Create("AI-IMAGE-KIT/K-PHOTO -> melronor-intake/1 -> ds2/v2 -> Lib3D Build Show");
        guide["supportedImageFormats"] = (JsonNode)jArr(Microsoft.FSharp.Collections.FSharpList<JsonNode>.Cons((JsonNode)JsonValue.Create("PNG"), Microsoft.FSharp.Collections.FSharpList<JsonNode>.Cons((JsonNode)JsonValue.Create("JPEG"), Microsoft.FSharp.Collections.FSharpList<JsonNode>.Cons((JsonNode)JsonValue.Create("WEBP"), Microsoft.FSharp.Collections.FSharpList<JsonNode>.Empty))));
        guide["maxImageBytes"] = (JsonNode)JsonValue.Create(MaxMediaBytes);
        // The catalog map is turned into a list before each entry is converted, and an F# map
        // lists its entries in ascending key order, so the asset list comes out sorted by id.
        guide["supportedLib3dAssets"] = (JsonNode)jArr(Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, Lib3dEnvelopeSpec>, JsonNode>(EnvelopeIdToJson.Instance, Microsoft.FSharp.Collections.MapModule.ToList<string, Lib3dEnvelopeSpec>(HostSceneFromMedia.lib3dCatalog)));
        // The photoMeta block is written only when image metadata exists; with no image the guide
        // still carries formats, limits and schemas but no photoMeta key.
        if (imgMetaOpt != null && imgMetaOpt is FSharpOption<MediaImageInfo> faf && true) {
            var m = faf.Value;
            // The aspect ratio is rounded to four decimals, e.g. 1920x1080 gives 1.777… which is
            // emitted as 1.7778, while byte length and hash pass through unchanged.
            guide["photoMeta"] = (JsonNode)jObj(Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("format", (JsonNode)JsonValue.Create(m.imageFormat)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("widthPx", (JsonNode)JsonValue.Create(m.widthPixels)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("heightPx", (JsonNode)JsonValue.Create(m.heightPixels)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("aspectRatio", (JsonNode)JsonValue.Create(Math.Round(m.aspectRatioValue, 4))), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("byteLength", (JsonNode)JsonValue.Create(m.byteCount)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sha256", (JsonNode)JsonValue.Create(m.sha256Hash)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Empty)))))));
        }
        // These schema entries are plain descriptive strings, not JSON Schema objects; they tell
        // the caller what shape a detections request should take.
        guide["expectedDetectionsSchema"] = (JsonNode)jObj(Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("detections", (JsonNode)JsonValue.Create("[{id, tag, equipmentClass, assetTypeId?, toolAssetTypeId?, bboxNormalized?: [uMin,vMin,uMax,vMax], bboxPx?: [x,y,w,h], position?: [x,y,z], rotationDeg?, finishProfile?}]")), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("cameraCalibration", (JsonNode)JsonValue.Create("{fovDeg?: 48, pitchDeg?: 24, cameraHeightM?: 2.6, cellWidthM?: 6.4, cellDepthM?: 3.6}")), Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>>.Empty)));
        return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(guide);
    }

    /// <summary>
    /// Yields a zone only when both minXZ and maxXZ are present and each reads as a numeric array
    /// of exactly two numbers; any other shape, including one or three numbers, returns none.
    /// </summary>
    internal static FSharpOption<SafetyZoneSpec> ParseSafetyZone(JsonObject zo, Unit unitVar) {
        var matchValue = tryProp(zo, Microsoft.FSharp.Collections.FSharpList<string>.Cons("minXZ", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
        FSharpOption<FSharpList<double>> minOpt;
        if (matchValue != null) {
            var v1 = matchValue;
            minOpt = tryNumArray(v1.Value);
        } else {
            minOpt = null;
        }
        matchValue = tryProp(zo, Microsoft.FSharp.Collections.FSharpList<string>.Cons("maxXZ", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
        FSharpOption<FSharpList<double>> maxOpt;
        if (matchValue != null) {
            var v3 = matchValue;
            maxOpt = tryNumArray(v3.Value);
        } else {
            maxOpt = null;
        }
        // The nested tail checks assert list length: a non-null first tail plus a null third tail
        // means exactly two elements for min, and the same pattern is repeated for max.
        if (minOpt != null) {
            var faf = minOpt;
            if (faf.Value.TailOrNull != null) {
                var faf1 = faf.Value;
                if (faf1.TailOrNull.TailOrNull != null) {
                    var faf2 = faf1.TailOrNull;
                    if (faf2.TailOrNull.TailOrNull == null && maxOpt != null) {
                        var faf3 = maxOpt;
                        if (faf3.Value.TailOrNull != null) {
                            var faf4 = faf3.Value;
                            if (faf4.TailOrNull.TailOrNull != null) {
                                var faf5 = faf4.TailOrNull;
                                if (faf5.TailOrNull.TailOrNull == null) {
                                    var maxZ = faf5.HeadOrDefault;
                                    var minZ = faf2.HeadOrDefault;
                                    var maxX = faf4.HeadOrDefault;
                                    var minX = faf1.HeadOrDefault;
                                    string sid;
                                    // The id is looked up as "id" first, then "label", falling
                                    // back to "SHARED", and is always passed through sanitizeIdent
                                    // with the "ZONE" prefix.
                                    var matchValue1 = tryStr(zo, Microsoft.FSharp.Collections.FSharpList<string>.Cons("id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("label", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                                    string sRaw;
                                    if (matchValue1 != null) {
                                        var v = matchValue1;
                                        sRaw = v.Value;
                                    } else {
                                        sRaw = "SHARED";
                                    }
                                    sid = HostSceneFromMedia.sanitizeIdent("ZONE", sRaw);
                                    // The label prefers "label" over "id", the reverse of the id
                                    // lookup, and falls back to the sanitized id rather than the
                                    // raw text.
                                    matchValue1 = tryStr(zo, Microsoft.FSharp.Collections.FSharpList<string>.Cons("label", Microsoft.FSharp.Collections.FSharpList<string>.Cons("id", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                                    string label;
                                    if (matchValue1 != null) {
                                        var v = matchValue1;
                                        label = v.Value;
                                    } else {
                                        label = sid;
                                    }
                                    // Corners are normalized so swapped input still yields a valid
                                    // box, e.g. minXZ [4,1] with maxXZ [2,3] gives min (2,1) and
                                    // max (4,3).
                                    return FSharpOption<SafetyZoneSpec>.Some(new SafetyZoneSpec(sid, label, Math.Min(minX, maxX), Math.Min(minZ, maxZ), Math.Max(minX, maxX), Math.Max(minZ, maxZ)));
                                }
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reads matchValue.ResultValue without checking its tag, so it must only be called with an Ok
    /// result, as executeFromPhoto ensures.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> RouteExportByMode(FSharpFunc<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, FSharpFunc<JsonObject, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>>>>>>> buildShowExporter, JsonObject p, FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>> matchValue, Unit unitVar) {
        var imgMetaOpt = matchValue.ResultValue;
        // A missing mode reads as the empty string, and the comparison is case-insensitive because
        // the mode is lowercased here.
        var request = (HostSceneFromMedia.tryStr(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("mode", Microsoft.FSharp.Collections.FSharpList<string>.Empty)) is var matchValue1 && matchValue1 != null ? ((FSharpOption<string>)matchValue1).Value : "").ToLowerInvariant();
        // Top-level detections are searched as "detections" then "stations"; inside visionDraft
        // the order is reversed to "stations" then "detections".
        var detectionQuery = HostSceneFromMedia.tryProp(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("detections", Microsoft.FSharp.Collections.FSharpList<string>.Cons("stations", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
        FSharpOption<JsonNode> dv;
        var matchValue2 = HostSceneFromMedia.tryProp(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("visionDraft", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
        if (matchValue2 != null) {
            var v = matchValue2;
            if (v.Value is JsonObject vd) {
                dv = HostSceneFromMedia.tryProp(vd, Microsoft.FSharp.Collections.FSharpList<string>.Cons("stations", Microsoft.FSharp.Collections.FSharpList<string>.Cons("detections", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            } else {
                dv = null;
            }
        } else {
            dv = null;
        }
        // Any top-level hit wins even if it is not a usable array, so a top-level "detections"
        // that is an object or empty array hides a valid visionDraft list and leads to the guide.
        var effectiveDetectionQuery = detectionQuery != null ? detectionQuery : dv;
        FSharpOption<JsonArray> detectionArrOpt;
        if (effectiveDetectionQuery != null) {
            var v = effectiveDetectionQuery;
            // Only a JSON array with at least one element counts as detections; an empty array or
            // any other node type behaves like no detections at all.
            if (v.Value is JsonArray arr && arr.Count > 0) {
                var arr1 = arr;
                detectionArrOpt = FSharpOption<JsonArray>.Some(arr1);
            } else {
                detectionArrOpt = null;
            }
        } else {
            detectionArrOpt = null;
        }
        // An explicit "guide" mode returns the guide even when detections are present, so a caller
        // can inspect the guide without removing its data.
        if (string.Equals(request, "guide") || detectionArrOpt == null) {
            return HostSceneFromMedia.BuildGuidePayload(imgMetaOpt, null);
        }
        return HostSceneFromMedia.BuildSceneFromDetections(buildShowExporter, p, imgMetaOpt, detectionArrOpt, null);
    }

    internal static FSharpResult<JsonObject, Tuple<string, string>> executeFromPhoto(bool allowLocalPath, FSharpFunc<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, FSharpFunc<JsonObject, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>>>>>>> buildShowExporter, JsonObject p) {
        var matchValue = HostSceneFromMedia.tryLoadImageFromPayload(allowLocalPath, p);
        // Tag 1 is the Error case of an F# result; the load error is rewrapped unchanged so the
        // caller sees the loader's own code and message.
        if (matchValue.Tag == 1) {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(matchValue.ErrorValue);
        }
        return HostSceneFromMedia.RouteExportByMode(buildShowExporter, p, matchValue, null);
    }

    /// <summary>
    /// Expects matchValue to be Some, since ReadDrawingPayload calls it only after finding a
    /// drawingBase64 string.
    /// </summary>
    internal static FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>> DecodeDrawingBase64(JsonObject p, FSharpOption<string> matchValue, Unit unitVar) {
        var b64 = matchValue.Value;
        try {
            var buf = Convert.FromBase64String(b64);
            // The limit applies to the decoded bytes, not to the longer base64 text, so a payload
            // near the limit is accepted even though its encoded form is larger.
            if (buf.Length > MaxMediaBytes) {
                return FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("SCENE-E413_MEDIA_TOO_LARGE", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Drawing exceeds %d byte limit.")).Invoke(MaxMediaBytes)));
            }
            var text = HostSceneFromMedia.Utf8Encoding.GetString(buf);
            var declaredFormat = (HostSceneFromMedia.tryStr(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("format", Microsoft.FSharp.Collections.FSharpList<string>.Empty)) is var matchValue1 && matchValue1 != null ? ((FSharpOption<string>)matchValue1).Value : "auto").ToLowerInvariant();
            // The SVG test runs first, so text starting with "<svg" becomes svg even when format
            // says dxf. A dxf result needs the dxf declaration or both "SECTION" and "ENTITIES" in
            // the text. Otherwise the declared value is returned, e.g. "auto".
            var format = string.Equals(declaredFormat, "svg", StringComparison.Ordinal) || text.TrimStart().StartsWith("<svg", StringComparison.OrdinalIgnoreCase) ? "svg" : string.Equals(declaredFormat, "dxf", StringComparison.Ordinal) || (text.Contains("SECTION") && text.Contains("ENTITIES")) ? "dxf" : declaredFormat;
            // The digest covers the decoded bytes and is lowercase hex behind a "sha256:" prefix,
            // so identical drawings always hash the same whether sent inline or as base64.
            var sha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(buf)).ToLowerInvariant();
            return FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>>.NewOk(FSharpOption<Tuple<string, string, string>>.Some(new Tuple<string, string, string>(format, text, sha256)));
        } catch (Exception) {
            return FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("SCENE-E400_INVALID_DRAWING", "Invalid base64 encoding for drawingBase64."));
        }
    }

    /// Accepted keys, first match wins: dxfText, svgText, drawingText,
    /// then drawingBase64; format is auto|dxf|svg.
    internal static FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>> ReadDrawingPayload(JsonObject p, Unit unitVar) {
        // Returns Ok(Some(format, text, digest)) for a drawing, Ok(None) when no drawing key is
        // present, and an error only for size or base64 problems.
        var matchValue = tryStr(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("dxfText", Microsoft.FSharp.Collections.FSharpList<string>.Cons("svgText", Microsoft.FSharp.Collections.FSharpList<string>.Cons("drawingText", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
        FSharpOption<string> srcOpt;
        if (matchValue != null) {
            var v1 = matchValue;
            srcOpt = v1;
        } else {
            srcOpt = null;
        }
        if (srcOpt != null) {
            var v2 = srcOpt;
            var text = v2.Value;
            // The size check counts UTF-8 bytes rather than characters, so non-ASCII text reaches
            // the limit with fewer characters.
            var buf = HostSceneFromMedia.Utf8Encoding.GetBytes(text);
            if (buf.Length > MaxMediaBytes) {
                return FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("SCENE-E413_MEDIA_TOO_LARGE", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Drawing exceeds %d byte limit.")).Invoke(MaxMediaBytes)));
            }
            var declaredFormat = (HostSceneFromMedia.tryStr(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("format", Microsoft.FSharp.Collections.FSharpList<string>.Empty)) is var matchValue1 && matchValue1 != null ? ((FSharpOption<string>)matchValue1).Value : "auto").ToLowerInvariant();
            var format = string.Equals(declaredFormat, "svg", StringComparison.Ordinal) || text.TrimStart().StartsWith("<svg", StringComparison.OrdinalIgnoreCase) ? "svg" : string.Equals(declaredFormat, "dxf", StringComparison.Ordinal) || (text.Contains("SECTION") && text.Contains("ENTITIES")) ? "dxf" : declaredFormat;
            var sha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(buf)).ToLowerInvariant();
            return FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>>.NewOk(FSharpOption<Tuple<string, string, string>>.Some(new Tuple<string, string, string>(format, text, sha256)));
        }
        var matchValue3 = tryStr(p, Microsoft.FSharp.Collections.FSharpList<string>.Cons("drawingBase64", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
        // Absence of every drawing key is not an error; Ok(None) lets the caller decide whether a
        // drawing was required.
        if (matchValue3 == null) {
            return FSharpResult<FSharpOption<Tuple<string, string, string>>, Tuple<string, string>>.NewOk(null);
        } else {
            var v4 = matchValue3;
            return HostSceneFromMedia.DecodeDrawingBase64(p, v4, null);
        }
    }
}
