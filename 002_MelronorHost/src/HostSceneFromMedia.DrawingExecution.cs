/*
 * Turns an MCP request into a JSON scene result. For a drawing, it either returns a fixed guide
 * object or passes the loaded drawing and station list to the Build Show path. executeMcpOperation
 * is the entry point: it unwraps the payload and chooses the photo or drawing handler by operation
 * name. The drawing handler loads the drawing with tryLoadDrawingFromPayload, stops on an error,
 * and otherwise passes the still-wrapped result to BuildShowOrGuide. Every step returns an F#
 * Result that holds either a JsonObject or a (code, message) tuple. MediaImageInfo is a separate
 * record of image metadata with structural equality, hashing and ordering.
 */
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using BuildShowExporter = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.SdfDocument, Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.ControlProjectIr, Microsoft.FSharp.Core.FSharpFunc<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, System.Tuple<string, string>>>>>>>>;
using DrawingLoad = Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string, string>>, System.Tuple<string, string>>;
using SceneResult = Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, System.Tuple<string, string>>;

namespace Melronor.Host
{
    public static partial class HostSceneFromMedia
    {
        /// <summary>
        /// Yields Ok(Some(kind, text, digest)) when a local file path is given and readable.
        /// Without a path it returns whatever ReadDrawingPayload produces from the inline fields,
        /// with null as its second argument.
        /// </summary>
        internal static DrawingLoad tryLoadDrawingFromPayload(bool allowLocalPath, JsonObject p)
        {
            // The three key names go to tryStr together; when it finds none of them, the payload
            // is read as inline drawing content instead of as a file path.
            FSharpOption<string> localPath = tryStr(p, ListModule.OfArray(new[] { "drawingPath", "filePath", "inputPath" }));
            if (localPath == null)
            {
                return ReadDrawingPayload(p, null);
            }

            // Testing the flag before File.Exists means a call that may not use local paths never
            // touches the filesystem, and its reply does not reveal whether the path exists.
            if (!allowLocalPath)
            {
                return DrawingLoad.NewError(Tuple.Create(
                    "SCENE-E403_REMOTE_PATH_FORBIDDEN",
                    "Local filesystem 'drawingPath' is forbidden over remote HTTP MCP. Pass 'drawingText', 'dxfText', 'svgText', or 'drawingBase64'."));
            }

            string path = localPath.Value;
            if (!File.Exists(path))
            {
                return DrawingLoad.NewError(Tuple.Create("SCENE-E404_DRAWING_NOT_FOUND", $"Drawing file does not exist: {path}"));
            }

            FileInfo info = new FileInfo(path);
            // Size is checked from file metadata before reading, so an oversized file is never
            // loaded into memory; a file exactly MaxMediaBytes long is still accepted.
            if (info.Length > MaxMediaBytes)
            {
                return DrawingLoad.NewError(Tuple.Create("SCENE-E413_MEDIA_TOO_LARGE", $"Drawing exceeds {MaxMediaBytes} byte limit."));
            }

            byte[] bytes = File.ReadAllBytes(path);
            // Decoding uses the same byte array that is hashed below, so the digest covers the raw
            // file bytes, not the decoded text.
            string text = Utf8Encoding.GetString(bytes);
            // Matching is case-insensitive after lowercasing, so "PLAN.SVG" gives "svg". Any other
            // extension, or none at all, gives "auto".
            string kind = Path.GetExtension(path).ToLowerInvariant() switch
            {
                ".svg" => "svg",
                ".dxf" => "dxf",
                _ => "auto"
            };
            // The result is "sha256:" followed by 64 lowercase hex characters.
            string digest = "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
            return DrawingLoad.NewOk(FSharpOption<Tuple<string, string, string>>.Some(Tuple.Create(kind, text, digest)));
        }

        /// <summary>
        /// Expects matchValue to be an Ok result, because ResultValue is read without checking;
        /// executeFromDrawing only calls this after ruling out an error.
        /// </summary>
        internal static SceneResult BuildShowOrGuide(BuildShowExporter buildShowExporter, JsonObject p, DrawingLoad matchValue, Unit unitVar)
        {
            FSharpOption<Tuple<string, string, string>> drawing = matchValue.ResultValue;

            FSharpOption<string> modeOpt = tryStr(p, ListModule.OfArray(new[] { "mode" }));
            // A missing mode becomes an empty string, and lowercasing lets "Guide" or "GUIDE"
            // select guide mode.
            string mode = (modeOpt == null ? "" : modeOpt.Value).ToLowerInvariant();

            // A top-level "stations" entry wins. Only when it is absent is "stations" looked up
            // inside "layoutSpec", and only if layoutSpec is a JSON object.
            FSharpOption<JsonNode> stationsNode = tryProp(p, ListModule.OfArray(new[] { "stations" }));
            if (stationsNode == null)
            {
                FSharpOption<JsonNode> layoutSpec = tryProp(p, ListModule.OfArray(new[] { "layoutSpec" }));
                stationsNode = layoutSpec != null && layoutSpec.Value is JsonObject layoutObject
                    ? tryProp(layoutObject, ListModule.OfArray(new[] { "stations" }))
                    : null;
            }

            // A stations value that is not an array, or is an empty array, counts as no stations
            // at all.
            FSharpOption<JsonArray> stations =
                stationsNode != null && stationsNode.Value is JsonArray stationArray && stationArray.Count > 0
                    ? FSharpOption<JsonArray>.Some(stationArray)
                    : null;

            // An explicit guide mode returns the guide even when a drawing or stations were
            // supplied. Without that mode, the guide appears only when both are missing; for
            // example, "stations": [] with no drawing gives the guide.
            if (string.Equals(mode, "guide") || (drawing == null && stations == null))
            {
                JsonObject guide = new JsonObject();
                guide["ok"] = JsonValue.Create(true);
                guide["mode"] = JsonValue.Create("guide");
                guide["scope"] = JsonValue.Create("DISPLAY_PREVIEW");
                guide["physicalAcceptance"] = JsonValue.Create("NOT_RUN");
                guide["protocol"] = JsonValue.Create("AI-IMAGE-KIT/K-DRAWING -> melronor-intake/1 -> ds2/v2 -> Lib3D Build Show");
                guide["supportedDrawingFormats"] = jArr(ListModule.OfArray(new JsonNode[]
                {
                    JsonValue.Create("DXF (AC1009..AC1032, $INSUNITS mm/cm/m)"),
                    JsonValue.Create("SVG (2D line/rect/circle/g)"),
                    JsonValue.Create("layoutSpec JSON")
                }));
                guide["maxDrawingBytes"] = JsonValue.Create(MaxMediaBytes);
                // Each catalog entry is turned into JSON by EnvelopeIdToJson. MapModule.ToList
                // returns entries in key order, so the asset list comes out sorted by key.
                FSharpList<JsonNode> assets = ListModule.Map<Tuple<string, Lib3dEnvelopeSpec>, JsonNode>(
                    EnvelopeIdToJson.Instance,
                    MapModule.ToList(lib3dCatalog));
                guide["supportedLib3dAssets"] = jArr(assets);
                guide["usageExample"] = JsonValue.Create("Pass drawingText (ASCII DXF or SVG) + optional mcChart, projectName, unit ('auto'|'mm'|'cm'|'m'), includeDxfVerification=true.");
                return SceneResult.NewOk(guide);
            }

            // Either input may be None here. A stations-only request reaches the build with no
            // drawing, and a drawing-only request reaches it with no stations.
            return BuildShowFromDrawing(buildShowExporter, p, drawing, stations, null);
        }

        /// <summary>
        /// Load errors are rewrapped into a SceneResult so the caller sees the same (code, message)
        /// tuple without BuildShowOrGuide running.
        /// </summary>
        internal static SceneResult executeFromDrawing(bool allowLocalPath, BuildShowExporter buildShowExporter, JsonObject p)
        {
            DrawingLoad loaded = tryLoadDrawingFromPayload(allowLocalPath, p);
            if (loaded.IsError)
            {
                return SceneResult.NewError(loaded.ErrorValue);
            }

            return BuildShowOrGuide(buildShowExporter, p, loaded, null);
        }

        /// <summary>
        /// Operation names are compared ordinally and are case-sensitive. Any name other than the
        /// two listed returns HOST-E404_UNKNOWN_OPERATION after the payload has already been
        /// unwrapped.
        /// </summary>
        public static SceneResult executeMcpOperation(string op, bool allowLocalPath, BuildShowExporter buildShowExporter, FSharpOption<JsonObject> payloadOpt)
        {
            JsonObject payload = unwrapPayload(payloadOpt);
            if (string.Equals(op, "melronor.scene.from_photo"))
            {
                return executeFromPhoto(allowLocalPath, buildShowExporter, payload);
            }

            if (string.Equals(op, "melronor.scene.from_drawing"))
            {
                return executeFromDrawing(allowLocalPath, buildShowExporter, payload);
            }

            return SceneResult.NewError(Tuple.Create("HOST-E404_UNKNOWN_OPERATION", $"Unsupported media scene operation: {op}"));
        }

        /// <summary>
        /// Holds six image properties that are set once in the constructor and exposed through
        /// read-only properties.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class MediaImageInfo :
            IEquatable<MediaImageInfo>,
            IStructuralEquatable,
            IComparable<MediaImageInfo>,
            IComparable,
            IStructuralComparable
        {
            /// <summary>
            /// Added at every step of the field-by-field hash mix below.
            /// </summary>
            private const int HashSeed = -1640531527;

            internal string imageFormat;
            internal int widthPixels;
            internal int heightPixels;
            internal double aspectRatioValue;
            internal int byteCount;
            internal string sha256Hash;

            public MediaImageInfo(string format, int widthPx, int heightPx, double aspectRatio, int byteLength, string sha256)
            {
                imageFormat = format;
                widthPixels = widthPx;
                heightPixels = heightPx;
                aspectRatioValue = aspectRatio;
                byteCount = byteLength;
                sha256Hash = sha256;
            }

            public string Format => imageFormat;

            public int WidthPx => widthPixels;

            public int HeightPx => heightPixels;

            public double AspectRatio => aspectRatioValue;

            public int ByteLength => byteCount;

            public string Sha256 => sha256Hash;

            /// <summary>
            /// The "%+A" format prints the record in F# structured form, with field names.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<MediaImageInfo, string>, Unit, string, string, MediaImageInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument sorts before any instance. Items are ordered by format using ordinal
            /// comparison, then by width, and CompareImageInfo decides the remaining cases.
            /// </summary>
            public int CompareTo(MediaImageInfo obj)
            {
                if (obj == null)
                {
                    return 1;
                }

                int formatOrder = string.CompareOrdinal(imageFormat, obj.imageFormat);
                if (formatOrder != 0)
                {
                    return formatOrder;
                }

                // Gives -1, 0 or 1 without subtracting the widths, so large values cannot
                // overflow. For example, width 800 against 1024 gives 0 - 1 = -1.
                int widthOrder = (widthPixels > obj.widthPixels ? 1 : 0) - (widthPixels < obj.widthPixels ? 1 : 0);
                if (widthOrder != 0)
                {
                    return widthOrder;
                }

                return CompareImageInfo(this, obj, null);
            }

            /// <summary>
            /// The cast throws InvalidCastException for a non-MediaImageInfo argument; a null
            /// argument casts to null and returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((MediaImageInfo)obj);
            }

            /// <summary>
            /// Follows the same format-then-width order as the typed CompareTo, but hands ties to
            /// CompareImageInfoWith along with the supplied comparer.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                MediaImageInfo other = (MediaImageInfo)obj;
                if (other == null)
                {
                    return 1;
                }

                int formatOrder = string.CompareOrdinal(imageFormat, other.imageFormat);
                if (formatOrder != 0)
                {
                    return formatOrder;
                }

                int widthOrder = (widthPixels > other.widthPixels ? 1 : 0) - (widthPixels < other.widthPixels ? 1 : 0);
                if (widthOrder != 0)
                {
                    return widthOrder;
                }

                return CompareImageInfoWith(comp, this, other, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                // Fields are folded in reverse order, Sha256 first and Format last, each as seed +
                // field + (hash << 6) + (hash >> 2). The arithmetic wraps on overflow in unchecked
                // context. Strings use string.GetHashCode, which .NET randomizes per process, so
                // these hashes differ between runs.
                hash = HashSeed + ((sha256Hash == null ? 0 : sha256Hash.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                hash = HashSeed + (byteCount + ((hash << 6) + (hash >> 2)));
                // The double is hashed through the F# generic hash using the supplied comparer.
                hash = HashSeed + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aspectRatioValue) + ((hash << 6) + (hash >> 2)));
                hash = HashSeed + (heightPixels + ((hash << 6) + (hash >> 2)));
                hash = HashSeed + (widthPixels + ((hash << 6) + (hash >> 2)));
                hash = HashSeed + ((imageFormat == null ? 0 : imageFormat.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares aspect ratios with ==, so two NaN values are unequal here and the comparer
            /// argument is not consulted.
            /// </summary>
            public bool Equals(MediaImageInfo obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }

                return string.Equals(imageFormat, obj.imageFormat)
                    && widthPixels == obj.widthPixels
                    && heightPixels == obj.heightPixels
                    && aspectRatioValue == obj.aspectRatioValue
                    && byteCount == obj.byteCount
                    && string.Equals(sha256Hash, obj.sha256Hash);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is MediaImageInfo other && Equals(other, comp);
            }

            /// <summary>
            /// Unlike the comparer overload, this treats two NaN aspect ratios as equal, so the two
            /// Equals paths can disagree on the same pair.
            /// </summary>
            public bool Equals(MediaImageInfo obj)
            {
                if (obj == null)
                {
                    return false;
                }

                double left = aspectRatioValue;
                double right = obj.aspectRatioValue;
                bool sameAspect = left == right || (double.IsNaN(left) && double.IsNaN(right));

                return string.Equals(imageFormat, obj.imageFormat)
                    && widthPixels == obj.widthPixels
                    && heightPixels == obj.heightPixels
                    && sameAspect
                    && byteCount == obj.byteCount
                    && string.Equals(sha256Hash, obj.sha256Hash);
            }

            /// <summary>
            /// Routes through the typed Equals, so object equality also treats two NaN aspect
            /// ratios as equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is MediaImageInfo other && Equals(other);
            }
        }
    }
}
