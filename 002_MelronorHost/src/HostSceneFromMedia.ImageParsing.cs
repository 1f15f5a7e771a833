/*
 * Provides the small helpers that turn scene-from-media requests into catalog choices, safe
 * identifiers and validated image metadata. The JSON lookups (tryProp, tryStr, tryBool, tryFloat)
 * read request fields by trying alias keys in order. The resolvers then match class and label text
 * against the shared catalog and keyword rules. On the image path, tryLoadImageFromPayload gets
 * bytes from a local file or from base64 text and always calls ParsePngImage. That method checks
 * for PNG and otherwise hands off to DetectAndParseImage, which picks the JPEG or WebP parser by
 * magic bytes. Every parser returns either a MediaImageInfo with a SHA-256 fingerprint or an error
 * code and message pair.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
    /// <summary>Three-element JSON array rounded to four decimals.</summary>
    internal static JsonNode jVec3(double x, double y, double z)
    {
        // Each component is rounded separately before it is wrapped, so jVec3(1.23456, 0, -2.5)
        // yields [1.2346, 0, -2.5].
        return jArr(ListModule.OfArray(new JsonNode[]
        {
            JsonValue.Create(Math.Round(x, 4)),
            JsonValue.Create(Math.Round(y, 4)),
            JsonValue.Create(Math.Round(z, 4))
        }));
    }

    internal static string sha256Hex(byte[] bytes)
    {
        // The result is the lowercase hex digest with an "sha256:" prefix, which gives identical
        // bytes an identical fingerprint.
        return "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    }

    /// <summary>Returns the nested <c>payload</c> object when present, else the object itself.</summary>
    internal static JsonObject unwrapPayload(FSharpOption<JsonObject> payloadOpt)
    {
        // An F# None arrives here as null, so a missing payload gives an empty object rather than
        // a null that callers would have to check.
        if (payloadOpt == null)
        {
            return new JsonObject();
        }
        JsonObject o = payloadOpt.Value;
        // Only one level is unwrapped, and only when "payload" is itself an object; a "payload"
        // holding a string or an array leaves the outer object as the result.
        if (o["payload"] is JsonObject)
        {
            return o["payload"].AsObject();
        }
        return o;
    }

    internal static FSharpOption<JsonNode> tryProp(JsonObject o, FSharpList<string> keys)
    {
        // TryPick walks the keys in list order and stops at the first one for which the lookup
        // returns Some, so earlier aliases take precedence over later ones.
        return ListModule.TryPick<string, JsonNode>(new JsonNodeLookup(o), keys);
    }

    internal static FSharpOption<string> tryStr(JsonObject o, FSharpList<string> keys)
    {
        return ListModule.TryPick<string, string>(new StringLookup(o), keys);
    }

    internal static bool tryBool(JsonObject o, FSharpList<string> keys, bool fallback)
    {
        // A found value wins even when it is false; the fallback applies only when none of the
        // keys produces a bool.
        FSharpOption<bool> found = ListModule.TryPick<string, bool>(new BoolLookup(o), keys);
        if (found == null)
        {
            return fallback;
        }
        return found.Value;
    }

    internal static FSharpOption<double> tryFloat(JsonObject o, FSharpList<string> keys)
    {
        return ListModule.TryPick<string, double>(new DoubleLookup(o), keys);
    }

    /// <summary>
    /// Reads the shared envelope catalog on each access instead of caching a copy here.
    /// </summary>
    internal static FSharpMap<string, Lib3dEnvelopeSpec> lib3dCatalog => global::Serialization.SceneCatalogData.EnvelopeSpecsByName;

    internal static Lib3dEnvelopeSpec resolveAssetSpec(FSharpOption<string> assetOpt, string classText, string labelText)
    {
        // The asset name is trimmed and lowercased before the exact catalog lookup, so "
        // B01-02-Roller-Conveyor " finds the same entry as the lowercase key.
        FSharpOption<string> key = assetOpt == null ? null : FSharpOption<string>.Some(assetOpt.Value.Trim().ToLowerInvariant());
        FSharpOption<Lib3dEnvelopeSpec> found = key == null ? null : lib3dCatalog.TryFind(key.Value);
        if (found != null)
        {
            return found.Value;
        }
        // If there is no exact match, the asset text, class text and label text are joined into
        // one lowercase string. That string is tested for keyword substrings.
        string text = string.Concat(Operators.DefaultArg(assetOpt, ""), " ", classText, " ", labelText).ToLowerInvariant();
        // Any conveyor, turn or exit-style keyword selects the roller conveyor entry. This check
        // runs before the general resolver, so these terms never reach job.
        if (text.Contains("roller") || text.Contains("롤러") || text.Contains("turn") || text.Contains("outfeed") || text.Contains("exit") || text.Contains("cv_out") || text.Contains("conv_out") || text.Contains("배출"))
        {
            return lib3dCatalog["b01-02-roller-conveyor"];
        }
        // Text that matches none of the keywords is passed to job with a null second argument.
        return job(text, null);
    }

    internal static string inferStationRole(FSharpOption<string> explicitOpt, string classText, string labelText)
    {
        // An explicit role that is not blank wins as written, apart from trimming. A
        // whitespace-only value trims to "" and falls through to keyword inference.
        if (explicitOpt != null)
        {
            string trimmed = explicitOpt.Value.Trim();
            if (!string.Equals(trimmed, ""))
            {
                return trimmed;
            }
        }
        string text = string.Concat(classText, " ", labelText).ToLowerInvariant();
        // Control-cabinet keywords in the class or label text mark a station as a controller;
        // every other station defaults to "device".
        if (text.Contains("plc") || text.Contains("ctrl_panel") || text.Contains("control_panel") || text.Contains("cabinet") || text.Contains("제어반") || text.Contains("제어판") || text.Contains("controller"))
        {
            return "controller";
        }
        return "device";
    }

    internal static FSharpOption<string> resolveToolAsset(Lib3dEnvelopeSpec spec, FSharpOption<string> explicitToolOpt, string classText, string labelText)
    {
        // A non-blank explicit tool is returned trimmed, even for specs that are not robots.
        if (explicitToolOpt != null && !string.IsNullOrWhiteSpace(explicitToolOpt.Value))
        {
            return FSharpOption<string>.Some(explicitToolOpt.Value.Trim());
        }
        // Specs that are not robots get no inferred tool, so the keyword checks below apply to
        // robots only.
        if (!spec.isRobot)
        {
            return null;
        }
        string text = string.Concat(classText, " ", labelText).ToLowerInvariant();
        // The checks run in this order, so the first match wins: a label containing both "weld"
        // and "seal" gets the welding gun.
        if (text.Contains("weld") || text.Contains("용접"))
        {
            return FSharpOption<string>.Some("a03-03-servo-spot-welding-gun");
        }
        if (text.Contains("dispens") || text.Contains("seal") || text.Contains("실링") || text.Contains("도포"))
        {
            return FSharpOption<string>.Some("a03-05-dispensing-head");
        }
        if (text.Contains("nutrun") || text.Contains("torque") || text.Contains("fasten") || text.Contains("screw") || text.Contains("체결"))
        {
            return FSharpOption<string>.Some("a04-05-nutrunner-spindle");
        }
        // A robot whose text matches no tool keyword falls back to the default tool in its catalog
        // spec.
        return spec.defaultTool;
    }

    /// <summary>
    /// This set holds the same reserved words that ReservedWordList exposes as a list;
    /// sanitizeIdent uses the set for its membership check.
    /// </summary>
    internal static FSharpSet<string> ds2Keywords => global::Serialization.SceneCatalogData.KeywordSet;

    internal static FSharpList<string> ReservedWordList => global::Serialization.SceneCatalogData.Keywords;

    internal static string sanitizeIdent(string prefixFallback, string raw)
    {
        string trimmed = (raw ?? "").Trim();
        // Each run of characters outside ASCII letters, digits, Hangul syllables and underscore
        // becomes one underscore, and leading and trailing underscores are removed. For example,
        // "3 Axis-Robot" becomes "3_Axis_Robot".
        string cleaned = Regex.Replace(trimmed, "[^A-Za-z0-9가-힣_]+", "_").Trim('_');
        string ident = string.IsNullOrEmpty(cleaned) ? prefixFallback : cleaned;
        // Identifiers cannot start with a digit, so "3_Axis_Robot" with the fallback "st" becomes
        // "st_3_Axis_Robot".
        string prefixed = char.IsDigit(ident[0]) ? string.Concat(prefixFallback, "_", ident) : ident;
        // The reserved-word check ignores case, and a clash is resolved by adding the fallback
        // prefix, so a keyword becomes "st_" followed by that keyword.
        if (ds2Keywords.Contains(prefixed.ToLowerInvariant()))
        {
            return string.Concat(prefixFallback, "_", prefixed);
        }
        return prefixed;
    }

    internal static int readUInt16BE(byte[] bytes, int offset)
    {
        // The two bytes are combined as a big-endian unsigned 16-bit value, so 0x01 followed by
        // 0x2C gives 300.
        return bytes[offset] << 8 | bytes[offset + 1];
    }

    /// <summary>Walks JPEG segments until a SOF marker yields width and height.</summary>
    internal static FSharpResult<MediaImageInfo, Tuple<string, string>> ParseJpegImage(byte[] bytes, Unit unitVar)
    {
        // Scanning starts after the two-byte SOI marker, which DetectAndParseImage has already
        // checked.
        int pos = 2;
        FSharpOption<Tuple<int, int>> size = null;
        while (pos + 3 < bytes.Length && size == null)
        {
            // Every segment must begin with 0xFF. Any other byte means the scan has lost its
            // place, so pos is moved to the end to end the loop.
            if (bytes[pos] != 0xFF)
            {
                pos = bytes.Length;
                continue;
            }
            // Runs of 0xFF fill bytes before a marker code are skipped, as JPEG allows.
            while (pos < bytes.Length && bytes[pos] == 0xFF)
            {
                pos++;
            }
            if (pos >= bytes.Length)
            {
                continue;
            }
            byte marker = bytes[pos];
            pos++;
            // EOI (0xD9) or start of scan (0xDA) before any SOF means no dimensions will follow,
            // so the scan stops.
            if (marker == 0xD9 || marker == 0xDA)
            {
                pos = bytes.Length;
            }
            else if (marker != 0x01 && (marker < 0xD0 || marker > 0xD7))
            {
                if (pos + 1 >= bytes.Length)
                {
                    pos = bytes.Length;
                }
                else
                {
                    int segmentLength = readUInt16BE(bytes, pos);
                    // These are the SOF variants. 0xC4 (DHT), 0xC8 and 0xCC (DAC) also fall in the
                    // 0xC0–0xCF range but have no frame header, so they are left out.
                    bool isSof = (marker >= 0xC0 && marker <= 0xC3)
                        || (marker >= 0xC5 && marker <= 0xC7)
                        || (marker >= 0xC9 && marker <= 0xCB)
                        || (marker >= 0xCD && marker <= 0xCF);
                    // After the two length bytes, a SOF segment holds one precision byte, then the
                    // height, then the width. That is why height is read at pos+3 and width at
                    // pos+5.
                    if (isSof && pos + 6 < bytes.Length)
                    {
                        int height = readUInt16BE(bytes, pos + 3);
                        int width = readUInt16BE(bytes, pos + 5);
                        size = FSharpOption<Tuple<int, int>>.Some(Tuple.Create(width, height));
                    }
                    else if (segmentLength < 2)
                    {
                        pos = bytes.Length;
                    }
                    else
                    {
                        // The segment length includes its own two bytes, so adding it to pos,
                        // which points at the length field, lands on the next marker.
                        pos += segmentLength;
                    }
                }
            }
        }
        // A SOF that declares 0 for either side is treated as not found, which also keeps the
        // aspect-ratio division defined.
        if (size != null && size.Value.Item1 > 0 && size.Value.Item2 > 0)
        {
            int w = size.Value.Item1;
            int h = size.Value.Item2;
            // The aspect ratio is width over height, so a 1920×1080 image gives about 1.7778.
            return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewOk(new MediaImageInfo("JPEG", w, h, (double)w / (double)h, bytes.Length, sha256Hex(bytes)));
        }
        return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E400_INVALID_IMAGE", "JPEG SOF dimension marker not found."));
    }

    internal static FSharpOption<Tuple<int, int>> ReadWebpDimensions(byte[] bytes, string chunkTag, Unit unitVar)
    {
        if (string.Equals(chunkTag, "VP8L") && bytes.Length >= 25)
        {
            int b0 = bytes[21];
            int b1 = bytes[22];
            int b2 = bytes[23];
            int b3 = bytes[24];
            // In VP8L the signature byte is at offset 20, followed by two 14-bit fields holding
            // width−1 and height−1. For example, bytes 3F C0 3F 00 decode to width 63+1=64 and
            // height (3|252)+1=256.
            int width = (b0 | (b1 & 63) << 8) + 1;
            int height = (b1 >> 6 | b2 << 2 | (b3 & 15) << 10) + 1;
            return FSharpOption<Tuple<int, int>>.Some(Tuple.Create(width, height));
        }
        if (string.Equals(chunkTag, "VP8X") && bytes.Length >= 30)
        {
            // VP8X stores the canvas width−1 and height−1 as 24-bit little-endian values at
            // offsets 24 and 27.
            int width = (bytes[24] | bytes[25] << 8 | bytes[26] << 16) + 1;
            int height = (bytes[27] | bytes[28] << 8 | bytes[29] << 16) + 1;
            return FSharpOption<Tuple<int, int>>.Some(Tuple.Create(width, height));
        }
        return null;
    }

    internal static FSharpResult<MediaImageInfo, Tuple<string, string>> ParseWebpImage(byte[] bytes, Unit unitVar)
    {
        // Reading four bytes at offset 12 relies on DetectAndParseImage having already required at
        // least 30 bytes.
        string chunkTag = Encoding.ASCII.GetString(bytes, 12, 4);
        FSharpOption<Tuple<int, int>> size;
        if (string.Equals(chunkTag, "VP8 ") && bytes.Length >= 30)
        {
            // A lossy VP8 frame stores 16-bit little-endian sizes after its frame tag and start
            // code. The mask 16383 keeps the low 14 bits and drops the two scaling bits.
            int width = (bytes[26] | bytes[27] << 8) & 16383;
            int height = (bytes[28] | bytes[29] << 8) & 16383;
            size = FSharpOption<Tuple<int, int>>.Some(Tuple.Create(width, height));
        }
        else
        {
            size = ReadWebpDimensions(bytes, chunkTag, null);
        }
        // The same positive-size rule as JPEG applies, so a zero-sized header gives the
        // unsupported-header error.
        if (size != null && size.Value.Item1 > 0 && size.Value.Item2 > 0)
        {
            int w = size.Value.Item1;
            int h = size.Value.Item2;
            return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewOk(new MediaImageInfo("WEBP", w, h, (double)w / (double)h, bytes.Length, sha256Hex(bytes)));
        }
        return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E400_INVALID_IMAGE", "Unsupported WebP container header."));
    }

    internal static FSharpResult<MediaImageInfo, Tuple<string, string>> DetectAndParseImage(byte[] bytes, Unit unitVar)
    {
        // Images are identified by their content, not by file name or MIME type. FF D8 is the JPEG
        // start-of-image marker.
        if (bytes.Length >= 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
        {
            return ParseJpegImage(bytes, null);
        }
        // WebP is a RIFF container with "WEBP" at offset 8. The 30-byte minimum covers the deepest
        // fixed offset that the WebP readers use.
        if (bytes.Length >= 30 && bytes[0] == (byte)'R' && bytes[1] == (byte)'I' && bytes[2] == (byte)'F' && bytes[3] == (byte)'F'
            && bytes[8] == (byte)'W' && bytes[9] == (byte)'E' && bytes[10] == (byte)'B' && bytes[11] == (byte)'P')
        {
            return ParseWebpImage(bytes, null);
        }
        return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E400_UNSUPPORTED_IMAGE", "Expected PNG, JPEG, or WebP image bytes."));
    }

    internal static FSharpResult<MediaImageInfo, Tuple<string, string>> ParsePngImage(byte[] bytes, Unit unitVar)
    {
        // Byte 137 followed by "PNG" starts the PNG signature, and the IHDR chunk type at offset
        // 12 puts the width and height at offsets 16 and 20.
        if (bytes.Length >= 24 && bytes[0] == 137 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G'
            && bytes[12] == (byte)'I' && bytes[13] == (byte)'H' && bytes[14] == (byte)'D' && bytes[15] == (byte)'R')
        {
            // The unsigned values are cast to int, so a size above int.MaxValue turns negative and
            // is rejected by the positivity check below.
            int width = (int)BinaryPrimitives.ReadUInt32BigEndian(bytes.AsSpan(16, 4));
            int height = (int)BinaryPrimitives.ReadUInt32BigEndian(bytes.AsSpan(20, 4));
            if (width <= 0 || height <= 0)
            {
                return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E400_INVALID_IMAGE", "PNG IHDR dimensions must be positive."));
            }
            return FSharpResult<MediaImageInfo, Tuple<string, string>>.NewOk(new MediaImageInfo("PNG", width, height, (double)width / (double)height, bytes.Length, sha256Hex(bytes)));
        }
        // Input that is not PNG falls through to magic-byte detection, so this method is the
        // single entry point for all three formats.
        return DetectAndParseImage(bytes, null);
    }

    /// <summary>
    /// Loads image bytes from a local path (only when allowed) or from a base64 / data URL field.
    /// </summary>
    internal static FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>> tryLoadImageFromPayload(bool allowLocalPath, JsonObject p)
    {
        // Path aliases are checked first. When any of them is present, base64 fields in the same
        // payload are ignored entirely.
        FSharpOption<string> pathOpt = tryStr(p, ListModule.OfArray(new[] { "imagePath", "photoPath", "filePath" }));
        if (pathOpt != null)
        {
            // A local path is refused unless the caller allows it, and the message tells the
            // client to send base64 instead.
            if (!allowLocalPath)
            {
                return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E403_REMOTE_PATH_FORBIDDEN", "Local filesystem 'imagePath' is forbidden over remote HTTP MCP. Pass base64 via 'imageBase64' or 'dataUrl'."));
            }
            string path = pathOpt.Value;
            if (!File.Exists(path))
            {
                return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E404_IMAGE_NOT_FOUND", $"Image file does not exist: {path}"));
            }
            FileInfo info = new FileInfo(path);
            // The size is checked from file metadata before the read, so an oversized file is
            // never loaded into memory.
            if (info.Length > (long)MaxMediaBytes)
            {
                return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E413_MEDIA_TOO_LARGE", $"Image exceeds {MaxMediaBytes} byte limit."));
            }
            FSharpResult<MediaImageInfo, Tuple<string, string>> parsed = ParsePngImage(File.ReadAllBytes(path), null);
            if (parsed.IsError)
            {
                return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(parsed.ErrorValue);
            }
            return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewOk(FSharpOption<MediaImageInfo>.Some(parsed.ResultValue));
        }

        FSharpOption<string> base64Opt = tryStr(p, ListModule.OfArray(new[] { "imageBase64", "photoBase64", "dataUrl" }));
        // A payload with no image field at all is not an error. It succeeds with None so that
        // callers can continue without an image.
        if (base64Opt == null)
        {
            return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewOk(null);
        }
        string raw = base64Opt.Value;
        string encoded = raw;
        // For a data URL such as "data:image/png;base64,AAAA", only the text after the first comma
        // is decoded. Without a comma, the whole string goes to the decoder.
        if (raw.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
        {
            int comma = raw.IndexOf(',');
            encoded = comma > 0 ? raw.Substring(comma + 1).Trim() : raw;
        }
        // This length limit applies to the encoded text, before any decoding, which keeps very
        // large strings out of the decoder.
        if (encoded.Length > 33554432)
        {
            return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E413_MEDIA_TOO_LARGE", $"Base64 image exceeds {MaxMediaBytes} byte limit."));
        }
        try
        {
            byte[] bytes = Convert.FromBase64String(encoded);
            FSharpResult<MediaImageInfo, Tuple<string, string>> parsed = ParsePngImage(bytes, null);
            if (parsed.IsError)
            {
                return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(parsed.ErrorValue);
            }
            return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewOk(FSharpOption<MediaImageInfo>.Some(parsed.ResultValue));
        }
        catch (Exception)
        {
            return FSharpResult<FSharpOption<MediaImageInfo>, Tuple<string, string>>.NewError(Tuple.Create("SCENE-E400_INVALID_IMAGE", "Invalid base64 encoding for field photo."));
        }
    }

    internal static int CompareDxfBlockInserts(DxfBlockInsert @this, DxfBlockInsert obj, Unit unitVar)
    {
        // The three explicit tests cover ordinary numbers. Only when a NaN is involved does the
        // comparison fall through to the F# generic comparer.
        static int CompareFloat(double x, double y)
        {
            if (x < y)
            {
                return -1;
            }
            if (x > y)
            {
                return 1;
            }
            if (x == y)
            {
                return 0;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(LanguagePrimitives.GenericComparer, x, y);
        }

        // Inserts are ordered by ScaleY2 first, then by rotation, and finally by Handle using
        // ordinal comparison, so ties give the same order on every run.
        int byScale = CompareFloat(@this.ScaleY2, obj.ScaleY2);
        if (byScale != 0)
        {
            return byScale;
        }
        int byRotation = CompareFloat(@this.RotDegValue, obj.RotDegValue);
        if (byRotation != 0)
        {
            return byRotation;
        }
        return string.CompareOrdinal(@this.Handle, obj.Handle);
    }
}
