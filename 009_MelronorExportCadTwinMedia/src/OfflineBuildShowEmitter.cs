/*
 * Validates and normalizes the JSON options of an offline 3D build show, turns scene instances or
 * IR works into station records, and wraps a data bundle and a script into one self-contained HTML
 * page. resolveEffectiveDurationSeconds has to run first, because validateAndNormalizeBuildShow
 * takes its result as the duration that bounds and scales every cue time. Each validation failure
 * throws ArgumentException with the code EXPORT-E400_BUILD_SHOW_OPTIONS as its parameter name. The
 * nested FSharpFunc classes are callbacks for F# List, Seq and Map functions: stateless ones
 * expose one Shared instance, the rest keep their inputs in fields, and StationInfoBuilder and
 * DefaultWorkStationBuilder yield RawStationInfo records.
 */
namespace Melronor.Export.CadTwinMedia;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using Melronor.Codegen;

using static global::Melronor.Export.Abstractions.EngineeringCommon;

public static partial class OfflineBuildShowEmitter
{
    /// <summary>
    /// Lazily built lookup. hasCoreLib3dAsset reads its Value, so any load cost or load failure
    /// appears at the first such call rather than when the class is initialized.
    /// </summary>
    internal static Lazy<FSharpMap<string, string>> coreLib3dMap => global::App.Lookup.LazyLookupTable.AkaMap;

    /// <summary>
    /// Blank or whitespace-only IDs return false before the map is touched, so they never force the
    /// lazy load. Other IDs are trimmed and matched exactly and case-sensitively against the map
    /// keys. Example: " a01-01-six-axis-robot " is looked up as "a01-01-six-axis-robot".
    /// </summary>
    public static bool hasCoreLib3dAsset(string assetTypeId)
    {
        return !string.IsNullOrWhiteSpace(assetTypeId) && coreLib3dMap.Value.ContainsKey(assetTypeId.Trim());
    }

    /// <summary>
    /// Accepts only a JSON number whose text parses, in the invariant culture, to a finite double.
    /// A missing node, a JSON null, a string such as "5" and a literal too large for a double all
    /// fail. Example: 1e400 parses to positive infinity, so IsFinite rejects it. The path is used
    /// only to build the error message.
    /// </summary>
    internal static double readFinite(string path, global::System.Text.Json.Nodes.JsonNode? node)
    {
        if (node == null || node.GetValueKind() != global::System.Text.Json.JsonValueKind.Number || !double.TryParse(node.ToJsonString(), global::System.Globalization.NumberStyles.Float | global::System.Globalization.NumberStyles.AllowLeadingSign, global::System.Globalization.CultureInfo.InvariantCulture, out double v) || !double.IsFinite(v))
        {
            string msg = path + " must be a finite number.";
            // The error code travels as ArgumentException.ParamName, so the exception Message ends
            // with the code in the framework's "(Parameter '...')" suffix. Every validator in this
            // class throws this way.
            throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        return v;
    }

    /// <summary>
    /// A missing key and a JSON null both yield the fallback. Otherwise only the true and false
    /// literals are accepted, so the string "true" or the number 1 throws.
    /// </summary>
    internal static bool readBool(string path, global::System.Text.Json.Nodes.JsonNode? node, bool fallback)
    {
        if (node == null)
        {
            return fallback;
        }
        return node.GetValueKind() switch
        {
            global::System.Text.Json.JsonValueKind.True => true,
            global::System.Text.Json.JsonValueKind.False => false,
            _ => throw new global::System.ArgumentException(path + " must be a boolean.", "EXPORT-E400_BUILD_SHOW_OPTIONS"),
        };
    }

    /// <summary>
    /// A missing key and a JSON null yield the fallback. A present string is returned untrimmed and
    /// may be empty, so callers do their own length and content checks. Numbers, booleans, arrays
    /// and objects throw.
    /// </summary>
    internal static string readStr(string path, global::System.Text.Json.Nodes.JsonNode? node, string fallback)
    {
        if (node == null)
        {
            return fallback;
        }
        if (node.GetValueKind() == global::System.Text.Json.JsonValueKind.String)
        {
            return node.GetValue<string>();
        }
        string msg = path + " must be a string.";
        throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
    }

    /// <summary>
    /// Requires an array of exactly expectedLen elements. A non-array throws, and so does an absent
    /// node, because there is no fallback. Each element is then checked for finiteness and against
    /// the inclusive range minVal..maxVal, with its index added to the error path.
    /// </summary>
    internal static FSharpList<double> readNumberList(string path, global::System.Text.Json.Nodes.JsonNode? node, int expectedLen, double minVal, double maxVal)
    {
        if (node is not global::System.Text.Json.Nodes.JsonArray arr || arr.Count != expectedLen)
        {
            string msg = $"{path} must be an array of {expectedLen} finite numbers.";
            throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        // MapIndexed is lazy. ToList forces it here, so element errors are raised inside this
        // call, at the first bad index. Example: path "p", range 0..1 and input [0.5, 2, 0.2] fail
        // with "p[1] (2) must stay within [0 .. 1]."
        return SeqModule.ToList<double>(SeqModule.MapIndexed<global::System.Text.Json.Nodes.JsonNode, double>(new IndexedFiniteRangeReader(path, minVal, maxVal), arr));
    }

    /// <summary>
    /// Requires a leading # and exactly six hex digits of either case. Three-digit shorthand such
    /// as #fff and eight-digit forms with alpha are rejected. The value is only checked, not
    /// returned, so callers keep their own casing.
    /// </summary>
    internal static void validateHexColor(string path, string raw)
    {
        if (!Regex.IsMatch(raw, "^#[0-9a-fA-F]{6}$", RegexOptions.CultureInvariant))
        {
            string msg = path + " must be a 6-digit hex color like #38bdf8.";
            throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
    }

    /// <summary>
    /// Walks the F# list in a loop and stops when the current node has no tail, which marks the end
    /// of the list. Returns true at the first element equal to k by ordinal comparison. Matching is
    /// exact and case-sensitive, so "Robot" does not match "robot".
    /// </summary>
    internal static bool ContainsKeyInList<T>(string k, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            FSharpList<string> tail = xs1.TailOrNull;
            string head = xs1.HeadOrDefault!;
            if (string.Equals(k, head))
            {
                return true;
            }
            string nextKey = k;
            T nextElement = e;
            xs1 = tail;
            e = nextElement;
            k = nextKey;
        }
    }

    /// <summary>
    /// Looks for the binding under the camelCase key first and then under the snake_case key. A
    /// null options object, or neither key holding a JSON object, gives None, which is null here.
    /// </summary>
    internal static FSharpOption<global::System.Text.Json.Nodes.JsonObject> resolveTwinBindingNode(global::System.Text.Json.Nodes.JsonObject? options)
    {
        if (options == null)
        {
            return null;
        }
        var tb = options["twinBinding"];
        var tbSnake = options["twin_binding"];
        // A twinBinding value that is present but not an object does not block the snake_case
        // fallback: { twinBinding: 5, twin_binding: {} } resolves to the twin_binding object.
        return tb is global::System.Text.Json.Nodes.JsonObject o1 ? FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(o1) : (tbSnake is global::System.Text.Json.Nodes.JsonObject o2 ? FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(o2) : null);
    }

    /// <summary>
    /// Lets a setting live either at the top level of options or inside the twin binding, but not
    /// in both. A JSON null at either place counts as absent, so { key: null } next to a twin value
    /// is not a conflict.
    /// </summary>
    internal static FSharpOption<global::System.Text.Json.Nodes.JsonNode> resolveExclusiveOption(global::System.Text.Json.Nodes.JsonObject? options, FSharpOption<global::System.Text.Json.Nodes.JsonObject> twinOpt, string key)
    {
        FSharpOption<global::System.Text.Json.Nodes.JsonNode> o2 = options?[key] == null ? null : FSharpOption<global::System.Text.Json.Nodes.JsonNode>.Some(options[key]!);
        FSharpOption<global::System.Text.Json.Nodes.JsonNode> t2 = twinOpt == null || twinOpt.Value[key] == null ? null : FSharpOption<global::System.Text.Json.Nodes.JsonNode>.Some(twinOpt.Value[key]!);
        // Precedence is options first, then twinOpt. When both hold the key, the call throws
        // instead of choosing one.
        if (o2 != null)
        {
            if (t2 != null)
            {
                string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Specify '%s' in either options or twinBinding, not both.")).Invoke(key);
                throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            return FSharpOption<global::System.Text.Json.Nodes.JsonNode>.Some(o2.Value);
        }
        return t2 != null ? FSharpOption<global::System.Text.Json.Nodes.JsonNode>.Some(t2.Value) : null;
    }

    /// <summary>
    /// Rejects text that contains any of three substrings, matched ordinally and case-sensitively
    /// exactly as written. The method only throws and leaves the text unchanged.
    /// </summary>
    internal static void checkNoForbiddenMarkers(string path, string textValue)
    {
        if (textValue.Contains("eval(", StringComparison.Ordinal) || textValue.Contains("new Function", StringComparison.Ordinal) || textValue.Contains("innerHTML", StringComparison.Ordinal))
        {
            string msg = path + " contains forbidden script execution or HTML injection markers.";
            throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
    }

    /// <summary>
    /// Only the images member is examined. An absent or JSON-null value passes, any non-array
    /// throws, and an array goes to validateImageEntries with the same path prefix.
    /// </summary>
    internal static void validateSceneObjectUrls(string path, global::System.Text.Json.Nodes.JsonObject objNode)
    {
        global::System.Text.Json.Nodes.JsonNode? images = objNode["images"];
        if (images == null)
        {
            return;
        }
        if (images is not global::System.Text.Json.Nodes.JsonArray)
        {
            string msg = path + ".images must be an array.";
            throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        validateImageEntries(path, images, null);
    }

    /// <summary>
    /// Same ordinal, case-sensitive list walk as ContainsKeyInList. An empty list returns false.
    /// </summary>
    internal static bool ContainsPresetInList<T>(string preset, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            FSharpList<string> tail = xs1.TailOrNull;
            string head = xs1.HeadOrDefault!;
            if (string.Equals(preset, head))
            {
                return true;
            }
            string nextPreset = preset;
            T nextElement = e;
            xs1 = tail;
            e = nextElement;
            preset = nextPreset;
        }
    }

    /// <summary>
    /// Same ordinal, case-sensitive list walk as ContainsKeyInList, comparing shape against each
    /// element.
    /// </summary>
    internal static bool ContainsShapeInList<T>(string shape, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            FSharpList<string> tail = xs1.TailOrNull;
            string head = xs1.HeadOrDefault!;
            if (string.Equals(shape, head))
            {
                return true;
            }
            string nextShape = shape;
            T nextElement = e;
            xs1 = tail;
            e = nextElement;
            shape = nextShape;
        }
    }

    /// <summary>
    /// Same ordinal, case-sensitive list walk as ContainsKeyInList, comparing matName against each
    /// element.
    /// </summary>
    internal static bool ContainsMatNameInList<T>(string matName, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            FSharpList<string> tail = xs1.TailOrNull;
            string head = xs1.HeadOrDefault!;
            if (string.Equals(matName, head))
            {
                return true;
            }
            string nextMatName = matName;
            T nextElement = e;
            xs1 = tail;
            e = nextElement;
            matName = nextMatName;
        }
    }

    /// <summary>
    /// Creates a new JSON array on each call. No value and a JSON null both give that empty array,
    /// and anything other than an array throws. An array is passed to appendCustomAssetEntries
    /// together with the empty output array, and its return value is the result.
    /// </summary>
    public static JsonArray validateAndNormalizeCustomAssets(FSharpOption<global::System.Text.Json.Nodes.JsonNode?> nodeOpt)
    {
        var outArr = new global::System.Text.Json.Nodes.JsonArray();
        if (nodeOpt == null)
        {
            return outArr;
        }
        global::System.Text.Json.Nodes.JsonNode? v = nodeOpt.Value;
        if (v == null)
        {
            return outArr;
        }
        if (!(nodeOpt?.Value is global::System.Text.Json.Nodes.JsonArray arr1))
        {
            throw new global::System.ArgumentException("options.customAssets must be a JSON array.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        return appendCustomAssetEntries(outArr, arr1, null);
    }

    /// <summary>
    /// Handles packed assets the same way as custom assets, but for an object. No value or a JSON
    /// null gives an empty F# map, a non-object throws, and an object's entries are gathered by
    /// collectPackedAssetEntries.
    /// </summary>
    public static FSharpMap<string, string> validateAndNormalizePackedAssets(FSharpOption<global::System.Text.Json.Nodes.JsonNode?> nodeOpt)
    {
        if (nodeOpt == null)
        {
            return MapModule.Empty<string, string>();
        }
        global::System.Text.Json.Nodes.JsonNode? v = nodeOpt.Value;
        if (v == null)
        {
            return MapModule.Empty<string, string>();
        }
        if (!(nodeOpt?.Value is global::System.Text.Json.Nodes.JsonObject inbox))
        {
            throw new global::System.ArgumentException("options.packedAssets must be a JSON object.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        return collectPackedAssetEntries(inbox, null);
    }

    /// <summary>
    /// Derives the one duration that every build-show timing is measured against.
    /// options.durationSeconds and options.buildShow.durationSeconds are each range-checked to
    /// 3..300 inclusive, and when both appear they must agree within 1e-6. Examples: (30, absent)
    /// gives 30, (absent, 45) gives 45, (absent, absent) gives 32, and (30, 31) throws a conflict
    /// error.
    /// </summary>
    internal static double resolveEffectiveDurationSeconds(global::System.Text.Json.Nodes.JsonObject? outerOptions)
    {
        FSharpOption<double> durationOuter = outerOptions?["durationSeconds"] == null ? null : FSharpOption<double>.Some(readFinite("options.durationSeconds", outerOptions["durationSeconds"]));
        if (durationOuter != null && (durationOuter.Value < 3 || durationOuter.Value > 300))
        {
            throw new global::System.ArgumentException("options.durationSeconds must be within 3..300.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        // A buildShow value that is not an object is ignored here. validateAndNormalizeBuildShow
        // reports that shape error later.
        FSharpOption<double> bsRaw = outerOptions?["buildShow"] is global::System.Text.Json.Nodes.JsonObject bsNodeTmp && bsNodeTmp["durationSeconds"] != null
            ? FSharpOption<double>.Some(readFinite("options.buildShow.durationSeconds", bsNodeTmp["durationSeconds"]))
            : null;
        if (bsRaw != null && (bsRaw.Value < 3 || bsRaw.Value > 300))
        {
            throw new global::System.ArgumentException("options.buildShow.durationSeconds must be within 3..300.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        double buildShowDuration;
        if (durationOuter != null)
        {
            double outerV = durationOuter.Value;
            // The 1e-6 tolerance treats 30 and 30.0000001 as equal, and the outer value is the one
            // kept.
            if (bsRaw != null && Math.Abs(outerV - bsRaw.Value) > 0.000001)
            {
                string msg = FSharpFunc<double, double>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("Conflicting durationSeconds between options.durationSeconds (%g) and options.buildShow.durationSeconds (%g).")), outerV, bsRaw.Value);
                throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            buildShowDuration = outerV;
        }
        else
        {
            // 32 seconds is the baseline length. validateAndNormalizeBuildShow divides the
            // duration by 32 to scale its default cue times.
            buildShowDuration = bsRaw?.Value ?? 32.0;
        }
        return buildShowDuration;
    }

    /// <summary>
    /// Returns the value of the first key that holds a JSON string, trimmed, or "" if no key does.
    /// TryPick stops at the first string even if it trims to empty, so { a: " ", b: "x" } with keys
    /// [a; b] gives "", not "x". The object itself is not null-checked.
    /// </summary>
    internal static string FirstStringOrEmpty(global::System.Text.Json.Nodes.JsonObject o, FSharpList<string> keys)
    {
        FSharpOption<string> v = ListModule.TryPick<string, string>(new OptionsStringLookup(o), keys);
        return v == null ? "" : v.Value;
    }

    /// <summary>
    /// Returns true only when p equals an element exactly, by ordinal comparison. A string that
    /// merely starts with an element does not match, so the aspect check below accepts only the
    /// three presets verbatim.
    /// </summary>
    internal static bool ContainsPrefixInList<T>(string p, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            FSharpList<string> tail = xs1.TailOrNull;
            string head = xs1.HeadOrDefault!;
            if (string.Equals(p, head))
            {
                return true;
            }
            string nextValue = p;
            T nextElement = e;
            xs1 = tail;
            e = nextElement;
            p = nextValue;
        }
    }

    /// <summary>
    /// Reads an optional time in seconds that must lie within 0..durationSeconds inclusive. An
    /// absent or JSON-null node returns the fallback without any range check, so callers pass
    /// defaults that already lie in range. Example: duration 32 and value 33 throw "path (33) must
    /// stay within [0 .. durationSeconds=32]."
    /// </summary>
    internal static double ReadBoundedSeconds(double durationSeconds, string path, global::System.Text.Json.Nodes.JsonNode? node, double fallback)
    {
        if (node == null)
        {
            return fallback;
        }
        double v = readFinite(path, node);
        // Zero is allowed, and so is exactly durationSeconds. Only values outside both ends throw.
        if (v < 0 || v > durationSeconds)
        {
            string msg = FSharpFunc<string, double>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>>, Unit, string, string, Tuple<string, double, double>>("%s (%g) must stay within [0 .. durationSeconds=%g].")), path, v, durationSeconds);
            throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        return v;
    }

    /// <summary>
    /// Validates options.buildShow against fixed key lists and returns a new, fully populated
    /// object in a fixed key order, filling each missing setting with its default. durationSeconds
    /// must come from resolveEffectiveDurationSeconds on the same options, because a nested
    /// durationSeconds is checked against it and every cue time is bounded by it. A missing
    /// buildShow is treated as an empty object, so the result is never partial.
    /// </summary>
    public static JsonObject validateAndNormalizeBuildShow(double durationSeconds, global::System.Text.Json.Nodes.JsonObject? outerOptions)
    {
        // Time base for default cue times: each default is a fixed share of a 32-second show,
        // multiplied by duration/32. Example: at 64 seconds tb is 2, so optimizeWaveAtSec defaults
        // to 43.4, switchAtSec to 44.7, liveFlowStartAtSec to 46.4 and aasBadgesAtSec to 53.6. At
        // 32 seconds they are 21.7, 22.35, 23.2 and 26.8.
        double tb = durationSeconds / 32.0;
        // A top-level aspectPreset is read only to serve as the default for
        // buildShow.aspectPreset, so the nested value wins when both are given.
        string preAspectTmp = outerOptions?["aspectPreset"] == null ? "" : readStr("options.aspectPreset", outerOptions["aspectPreset"], "");
        var rawN = outerOptions == null ? null : outerOptions["buildShow"];
        if (rawN != null)
        {
            // rejectReservedKeys runs on the raw node before its type is checked.
            rejectReservedKeys("options.buildShow", rawN);
        }
        var bsObj = rawN == null ? new global::System.Text.Json.Nodes.JsonObject() : (rawN is global::System.Text.Json.Nodes.JsonObject objBs ? objBs : throw new global::System.ArgumentException("options.buildShow must be a JSON object.", "EXPORT-E400_BUILD_SHOW_OPTIONS"));
        // checkAllowedKeys receives the full list of keys this method reads. The fx and
        // compareModes sub-objects get their own lists below.
        checkAllowedKeys("options.buildShow", bsObj, ListModule.OfArray(new[] { "schema", "enabled", "autoPlayQuery", "cleanShortsMode", "subPartAssembly", "fx", "compareModes", "aasBadgesAtSec", "liveFlowStartAtSec", "audioSfx", "aspectPreset", "durationSeconds", "tobeAmrAssist", "overheadConduit", "maxAasBadges" }));
        // Repeats the range and agreement checks of resolveEffectiveDurationSeconds against the
        // duration passed in. A buildShow.durationSeconds therefore cannot contradict the duration
        // in use, however the caller computed it.
        if (bsObj["durationSeconds"] != null)
        {
            double dv = readFinite("options.buildShow.durationSeconds", bsObj["durationSeconds"]);
            if (dv < 3 || dv > 300)
            {
                throw new global::System.ArgumentException("options.buildShow.durationSeconds must be within 3..300.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            if (Math.Abs(dv - durationSeconds) > 0.000001)
            {
                string msg = FSharpFunc<double, double>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("Conflicting durationSeconds between options.durationSeconds (%g) and options.buildShow.durationSeconds (%g).")), durationSeconds, dv);
                throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
        }
        // schema may be omitted, but if given it must be exactly this string. The output always
        // carries it.
        string schema = readStr("options.buildShow.schema", bsObj["schema"], "melronor-build-show/1.0");
        if (!string.Equals(schema, "melronor-build-show/1.0"))
        {
            string msg2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("options.buildShow.schema must be '%s'.")).Invoke("melronor-build-show/1.0");
            throw new global::System.ArgumentException(msg2, "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        bool wantEnabled = readBool("options.buildShow.enabled", bsObj["enabled"], true);
        bool wantAuto = readBool("options.buildShow.autoPlayQuery", bsObj["autoPlayQuery"], true);
        bool wantClean = readBool("options.buildShow.cleanShortsMode", bsObj["cleanShortsMode"], true);
        bool wantSubPart = readBool("options.buildShow.subPartAssembly", bsObj["subPartAssembly"], true);
        bool wantAudioBs = readBool("options.buildShow.audioSfx", bsObj["audioSfx"], true);
        string rawPrenorm = readStr("options.buildShow.aspectPreset", bsObj["aspectPreset"], preAspectTmp);
        string aspectNormalized;
        // A blank or whitespace-only preset is left to inferAspectPresetFromDimensions, which
        // receives the outer options.
        if (string.IsNullOrWhiteSpace(rawPrenorm))
        {
            aspectNormalized = inferAspectPresetFromDimensions(outerOptions);
        }
        else
        {
            // The preset is trimmed and lower-cased before the exact match, so " Shorts-9x16 "
            // becomes "shorts-9x16". The error message echoes the raw input.
            string aspectWanted = rawPrenorm.Trim().ToLowerInvariant();
            FSharpList<string> allowedAsp = FSharpList<string>.Cons("landscape-16x9", FSharpList<string>.Cons("shorts-9x16", FSharpList<string>.Cons("square-1x1", FSharpList<string>.Empty)));
            if (!ContainsPrefixInList(aspectWanted, aspectWanted, allowedAsp))
            {
                string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Unsupported aspectPreset '%s'. Allowed: [landscape-16x9, shorts-9x16, square-1x1].")).Invoke(rawPrenorm);
                throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            aspectNormalized = aspectWanted;
        }
        var fxNode = bsObj["fx"] == null
            ? new global::System.Text.Json.Nodes.JsonObject()
            : (bsObj["fx"] is global::System.Text.Json.Nodes.JsonObject fxObjG ? fxObjG : throw new global::System.ArgumentException("options.buildShow.fx must be a JSON object.", "EXPORT-E400_BUILD_SHOW_OPTIONS"));
        checkAllowedKeys("options.buildShow.fx", fxNode, ListModule.OfArray(new[] { "blueprintLaserScan", "targetReticle", "dropBeams", "shockwaveRings", "optimizeWaveAtSec" }));
        bool f1 = readBool("options.buildShow.fx.blueprintLaserScan", fxNode["blueprintLaserScan"], true);
        bool f2 = readBool("options.buildShow.fx.targetReticle", fxNode["targetReticle"], true);
        bool f3 = readBool("options.buildShow.fx.dropBeams", fxNode["dropBeams"], true);
        bool f4 = readBool("options.buildShow.fx.shockwaveRings", fxNode["shockwaveRings"], true);
        // Default cue times are rounded to three decimals after scaling. Explicit values are kept
        // as given once they fall within 0..durationSeconds.
        double f5 = ReadBoundedSeconds(durationSeconds, "options.buildShow.fx.optimizeWaveAtSec", fxNode["optimizeWaveAtSec"], Math.Round(21.7 * tb, 3));
        var cmNode = bsObj["compareModes"] == null
            ? new global::System.Text.Json.Nodes.JsonObject()
            : (bsObj["compareModes"] is global::System.Text.Json.Nodes.JsonObject objC ? objC : throw new global::System.ArgumentException("options.buildShow.compareModes must be a JSON object.", "EXPORT-E400_BUILD_SHOW_OPTIONS"));
        checkAllowedKeys("options.buildShow.compareModes", cmNode, ListModule.OfArray(new[] { "enabled", "asisLabel", "tobeLabel", "switchAtSec" }));
        bool wantCompareModes = readBool("options.buildShow.compareModes.enabled", cmNode["enabled"], true);
        string asLabel = readStr("options.buildShow.compareModes.asisLabel", cmNode["asisLabel"], "AS-IS");
        string toLabel = readStr("options.buildShow.compareModes.tobeLabel", cmNode["tobeLabel"], "TO-BE");
        // Labels are checked by UTF-16 length without trimming. " " is accepted, while "" and a
        // 41-character label throw.
        if (asLabel.Length == 0 || asLabel.Length > 40 || toLabel.Length == 0 || toLabel.Length > 40)
        {
            throw new global::System.ArgumentException("options.buildShow.compareModes labels must be 1..40 characters.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
        }
        double switchAtSec = ReadBoundedSeconds(durationSeconds, "options.buildShow.compareModes.switchAtSec", cmNode["switchAtSec"], Math.Round(22.35 * tb, 3));
        double liveFlowAtSec = ReadBoundedSeconds(durationSeconds, "options.buildShow.liveFlowStartAtSec", bsObj["liveFlowStartAtSec"], Math.Round(23.2 * tb, 3));
        double aasBadgesAtSec = ReadBoundedSeconds(durationSeconds, "options.buildShow.aasBadgesAtSec", bsObj["aasBadgesAtSec"], Math.Round(26.8 * tb, 3));
        FSharpOption<global::System.Text.Json.Nodes.JsonObject> twinHint = resolveTwinBindingNode(outerOptions);
        // The AMR assist default is on only when compare modes are enabled and
        // twinDeclaresMultiStationOrAmr returns false for the resolved twin binding. Turning
        // compareModes off therefore also turns this default off, and an explicit tobeAmrAssist
        // boolean overrides it either way.
        bool stacBase = wantCompareModes && !twinDeclaresMultiStationOrAmr(twinHint);
        bool tobeAmrAssistNorm = readBool("options.buildShow.tobeAmrAssist", bsObj["tobeAmrAssist"], stacBase);
        bool overheadConduitNorm = readBool("options.buildShow.overheadConduit", bsObj["overheadConduit"], true);
        int maxAasBadgesNorm;
        if (bsObj["maxAasBadges"] == null)
        {
            maxAasBadgesNorm = 12;
        }
        else
        {
            double mb = readFinite("options.buildShow.maxAasBadges", bsObj["maxAasBadges"]);
            // Accepts whole numbers 1..32 within a 1e-6 tolerance and stores the rounded int.
            // Example: 4.0000001 becomes 4, while 4.5, 0 and 33 throw. Absent or JSON null gives
            // 12.
            if (mb < 1 || mb > 32 || Math.Abs(mb - Math.Round(mb)) > 0.000001)
            {
                throw new global::System.ArgumentException("options.buildShow.maxAasBadges must be an integer within [1 .. 32].", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            maxAasBadgesNorm = (int)Math.Round(mb);
        }
        // Every output node is created here from the values read, so no input node is moved into
        // the result. The key order here sets the serialized order of the normalized options.
        return CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("schema", JsonValue.Create("melronor-build-show/1.0")), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("enabled", JsonValue.Create(wantEnabled)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("autoPlayQuery", JsonValue.Create(wantAuto)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("cleanShortsMode", JsonValue.Create(wantClean)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("subPartAssembly", JsonValue.Create(wantSubPart)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("aspectPreset", JsonValue.Create(aspectNormalized)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("durationSeconds", JsonValue.Create(durationSeconds)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("tobeAmrAssist", JsonValue.Create(tobeAmrAssistNorm)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("overheadConduit", JsonValue.Create(overheadConduitNorm)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("maxAasBadges", JsonValue.Create(maxAasBadgesNorm)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("fx", CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("blueprintLaserScan", JsonValue.Create(f1)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("targetReticle", JsonValue.Create(f2)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("dropBeams", JsonValue.Create(f3)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("shockwaveRings", JsonValue.Create(f4)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("optimizeWaveAtSec", JsonValue.Create(f5)) }))), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("compareModes", CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("enabled", JsonValue.Create(wantCompareModes)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("asisLabel", JsonValue.Create(asLabel)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("tobeLabel", JsonValue.Create(toLabel)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("switchAtSec", JsonValue.Create(switchAtSec)) }))), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("aasBadgesAtSec", JsonValue.Create(aasBadgesAtSec)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("liveFlowStartAtSec", JsonValue.Create(liveFlowAtSec)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("audioSfx", JsonValue.Create(wantAudioBs)) }));
    }

    /// <summary>
    /// Maps the three recognized roles to their stock asset IDs by exact, case-sensitive match. Any
    /// other role, including "" and "Robot", gets the linear clamp jig.
    /// </summary>
    internal static string defaultAssetTypeForRole(string role)
    {
        if (string.Equals(role, "robot"))
        {
            return "a01-01-six-axis-robot";
        }
        if (string.Equals(role, "vision"))
        {
            return "a05-02-inspection-station";
        }
        return string.Equals(role, "conveyor") ? "b01-01-belt-conveyor" : "a04-02-pneumatic-linear-clamp-jig";
    }

    /// <summary>
    /// Returns geometry for one sub-part of a station as a name and six numbers. The first and
    /// third numbers scale with sx and sz, and the second is sy plus a constant; the last three
    /// scale with sx and sz around a fixed middle value. Example: a robot with pIdx 7 gives k = 2,
    /// the upper_arm; with sx 1, sy 0.5 and sz 1 that is (upper_arm, 0.14, 1.18, 0.04, 0.46, 0.16,
    /// 0.18).
    /// </summary>
    internal static Tuple<string, double, double, double, double, double, double> subPartSpecsForRole(string role, int pIdx, double sx, double sy, double sz)
    {
        // Parts cycle every five indices. C# remainder keeps the sign, so a negative pIdx gives a
        // negative k that only the default arm matches, which yields the beacon part.
        int k = pIdx % 5;
        if (string.Equals(role, "robot"))
        {
            return k switch
            {
                0 => new Tuple<string, double, double, double, double, double, double>("turret", 0.0, sy + 0.14, 0.0, 0.42 * sx, 0.24, 0.42 * sz),
                1 => new Tuple<string, double, double, double, double, double, double>("lower_arm", -0.14 * sx, sy + 0.44, 0.0, 0.2 * sx, 0.44, 0.2 * sz),
                2 => new Tuple<string, double, double, double, double, double, double>("upper_arm", 0.14 * sx, sy + 0.68, 0.04 * sz, 0.46 * sx, 0.16, 0.18 * sz),
                3 => new Tuple<string, double, double, double, double, double, double>("wrist_gripper", 0.34 * sx, sy + 0.56, 0.04 * sz, 0.2 * sx, 0.2, 0.26 * sz),
                _ => new Tuple<string, double, double, double, double, double, double>("beacon", -0.32 * sx, sy + 0.24, -0.3 * sz, 0.12 * sx, 0.32, 0.12 * sz),
            };
        }
        if (string.Equals(role, "vision"))
        {
            return k switch
            {
                0 => new Tuple<string, double, double, double, double, double, double>("arch_col_l", -0.34 * sx, sy + 0.34, 0.0, 0.14 * sx, 0.62, 0.16 * sz),
                1 => new Tuple<string, double, double, double, double, double, double>("arch_col_r", 0.34 * sx, sy + 0.34, 0.0, 0.14 * sx, 0.62, 0.16 * sz),
                2 => new Tuple<string, double, double, double, double, double, double>("light_hood", 0.0, sy + 0.68, 0.0, 0.82 * sx, 0.14, 0.44 * sz),
                3 => new Tuple<string, double, double, double, double, double, double>("camera_lens", 0.0, sy + 0.52, 0.0, 0.22 * sx, 0.2, 0.22 * sz),
                _ => new Tuple<string, double, double, double, double, double, double>("beacon", 0.36 * sx, sy + 0.84, -0.12 * sz, 0.1 * sx, 0.24, 0.1 * sz),
            };
        }
        if (string.Equals(role, "conveyor"))
        {
            return k switch
            {
                0 => new Tuple<string, double, double, double, double, double, double>("rail_frame", 0.0, sy + 0.1, -0.36 * sz, 0.92 * sx, 0.14, 0.12 * sz),
                1 => new Tuple<string, double, double, double, double, double, double>("roller_deck", 0.0, sy + 0.1, 0.36 * sz, 0.92 * sx, 0.14, 0.12 * sz),
                2 => new Tuple<string, double, double, double, double, double, double>("drive_motor", -0.3 * sx, sy + 0.14, 0.0, 0.26 * sx, 0.2, 0.32 * sz),
                3 => new Tuple<string, double, double, double, double, double, double>("stopper", 0.32 * sx, sy + 0.16, 0.0, 0.16 * sx, 0.22, 0.42 * sz),
                _ => new Tuple<string, double, double, double, double, double, double>("beacon", -0.36 * sx, sy + 0.28, -0.34 * sz, 0.1 * sx, 0.26, 0.1 * sz),
            };
        }
        // Any role not handled above, including "", gets this fixture-style part set.
        return k switch
        {
            0 => new Tuple<string, double, double, double, double, double, double>("column_frame", -0.28 * sx, sy + 0.26, -0.22 * sz, 0.22 * sx, 0.46, 0.22 * sz),
            1 => new Tuple<string, double, double, double, double, double, double>("actuator_head", 0.0, sy + 0.54, -0.06 * sz, 0.68 * sx, 0.18, 0.48 * sz),
            2 => new Tuple<string, double, double, double, double, double, double>("slide_ram", 0.08 * sx, sy + 0.32, 0.04 * sz, 0.24 * sx, 0.28, 0.24 * sz),
            3 => new Tuple<string, double, double, double, double, double, double>("fixture_nest", 0.0, sy + 0.11, 0.12 * sz, 0.52 * sx, 0.14, 0.36 * sz),
            _ => new Tuple<string, double, double, double, double, double, double>("beacon", 0.34 * sx, sy + 0.28, -0.3 * sz, 0.1 * sx, 0.28, 0.1 * sz),
        };
    }

    /// <summary>
    /// Returns the value of the first listed key that holds a JSON string, trimmed, or "". A null
    /// row also gives "". As in FirstStringOrEmpty, a whitespace-only value at an earlier key ends
    /// the search with "".
    /// </summary>
    internal static string tryPropStr(global::System.Text.Json.Nodes.JsonObject row, FSharpList<string> keys)
    {
        FSharpOption<string> v = ListModule.TryPick<string, string>(new RowStringLookup(row), keys);
        return v == null ? "" : v.Value;
    }

    /// <summary>
    /// Returns a deep clone of the first listed key whose value is a JSON object. A key holding
    /// some other kind is skipped and the next key is tried. The clone lets callers edit the
    /// result, as StationInfoBuilder does with toolAssetTypeId, without changing the source row.
    /// </summary>
    internal static FSharpOption<global::System.Text.Json.Nodes.JsonObject> tryCloneJsonObj(global::System.Text.Json.Nodes.JsonObject row, FSharpList<string> keys)
    {
        return ListModule.TryPick<string, global::System.Text.Json.Nodes.JsonObject>(new RowObjectCloner(row), keys);
    }

    /// <summary>
    /// Hash for RawStationInfo that folds in all eight fields, from aasSubmodel through to the
    /// instance. At each step the previous value is mixed with its left and right shifts, then the
    /// field hash and a fixed constant are added. Every field that StationInfoEquals compares
    /// contributes, so equal records hash alike. Strings are hashed without the comparer; the other
    /// fields go through it.
    /// </summary>
    internal static int ComputeStationHash(IEqualityComparer comp, RawStationInfo @this, Unit unitVar)
    {
        int num = 0;
        num = -1640531527 + (Operators.Unchecked.Hash(@this.aasSubmodelValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (Operators.Unchecked.Hash(@this.roleValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(comp, @this.initialJointsOptValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(comp, @this.toolAttachmentOptValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.boundWorksValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (Operators.Unchecked.Hash(@this.assetSourceValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (Operators.Unchecked.Hash(@this.assetTypeIdValue) + ((num << 6) + (num >> 2)));
        return -1640531527 + (@this.instanceValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// Structural equality behind the comparer-based Equals. Fields are compared in declaration
    /// order, and the first mismatch returns false. Strings use ordinal equality, while the list
    /// and the options go through comp.
    /// </summary>
    internal static bool StationInfoEquals(RawStationInfo @this, RawStationInfo obj, IEqualityComparer comp, Unit unitVar)
    {
        if (@this.instanceValue.Equals(obj.instanceValue, comp))
        {
            if (string.Equals(@this.assetTypeIdValue, obj.assetTypeIdValue))
            {
                if (string.Equals(@this.assetSourceValue, obj.assetSourceValue))
                {
                    FSharpList<Tuple<string, string, string>> value = @this.boundWorksValue;
                    FSharpList<Tuple<string, string, string>> rhs = obj.boundWorksValue;
                    if (value.Equals((object)rhs, comp))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(comp, @this.toolAttachmentOptValue, obj.toolAttachmentOptValue))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(comp, @this.initialJointsOptValue, obj.initialJointsOptValue))
                            {
                                if (string.Equals(@this.roleValue, obj.roleValue))
                                {
                                    return string.Equals(@this.aasSubmodelValue, obj.aasSubmodelValue);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Decides whether a scene instance is a logical controller rather than a physical station. It
    /// looks up the raw instance row by instance ID and the system row by system name, and a
    /// missing row reads as "". Tier and scope comparisons ignore case.
    /// </summary>
    internal static bool IsLogicalStationInstance(FSharpMap<string, JsonObject> systemsMap, FSharpMap<string, JsonObject> rawInstMap, SceneInstance inst)
    {
        FSharpOption<JsonObject> rawInstOpt = rawInstMap.TryFind(inst.instanceIdValue);
        string instanceTier = rawInstOpt == null ? "" : tryPropStr(rawInstOpt.Value, FSharpList<string>.Cons("assetTier", FSharpList<string>.Cons("asset_tier", FSharpList<string>.Empty)));
        FSharpOption<JsonObject> rawInstScopeOpt = rawInstMap.TryFind(inst.instanceIdValue);
        string instanceScope = rawInstScopeOpt == null ? "" : tryPropStr(rawInstScopeOpt.Value, FSharpList<string>.Cons("scope", FSharpList<string>.Empty));
        FSharpOption<JsonObject> systemOpt = systemsMap.TryFind(inst.systemNameValue);
        string systemTier = systemOpt == null ? "" : tryPropStr(systemOpt.Value, FSharpList<string>.Cons("assetTier", FSharpList<string>.Cons("asset_tier", FSharpList<string>.Empty)));
        // An instance-level logical tier, or the preview scope, is enough on its own, whatever the
        // asset type.
        if (instanceTier.Equals("CONTROLLER_LOGICAL", StringComparison.OrdinalIgnoreCase) || instanceScope.Equals("LOGICAL_STAGE_PREVIEW", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // A logical system tier counts only when the instance has no asset type of its own. Tier
        // "controller_logical" with assetTypeId "" gives true; with "a01-01-six-axis-robot" it
        // gives false.
        if (systemTier.Equals("CONTROLLER_LOGICAL", StringComparison.OrdinalIgnoreCase))
        {
            return string.Equals(inst.assetTypeIdValue, "");
        }
        return false;
    }

    internal static string offlineBuildShowDocument(string title, string dataJson, string script, string lang)
    {
        // Assembles the standalone page. Title and lang are HTML-encoded, but dataJson and script
        // are inserted verbatim. dataJson must therefore be JSON text that is also a valid
        // JavaScript expression, and script can read the bundle constant declared just before it.
        // The Content-Security-Policy allows only inline scripts and styles plus blob: and data:
        // sources, and sets connect-src, base-uri and form-action to 'none'. A loading message
        // shows inside #engineering-media.
        return string.Concat(new string[]
        {
            "<!doctype html>\n<html lang=\"" + WebUtility.HtmlEncode(lang) + "\"><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">",
            "<meta http-equiv=\"Content-Security-Policy\" content=\"default-src 'none'; script-src 'unsafe-inline' blob:; style-src 'unsafe-inline'; img-src data: blob:; media-src blob:; worker-src blob:; connect-src 'none'; base-uri 'none'; form-action 'none'\">",
            "<title>",
            WebUtility.HtmlEncode(title),
            "</title></head><body>",
            "<div id='engineering-media'><p id='status' role='status'>Loading offline 3D Build Show…</p></div>",
            "<script>const bundle=",
            dataJson,
            ";\n",
            script,
            "</script></body></html>\n",
        });
    }

    /// <summary>
    /// Chooser over a JSON object's entries. String values become (key, value) pairs, untrimmed,
    /// and every other kind, including JSON null, is dropped.
    /// </summary>
    [Serializable]
    internal sealed class StringValueEntrySelector : FSharpFunc<KeyValuePair<string, JsonNode?>, FSharpOption<Tuple<string, string>>>
    {
        [DebuggerNonUserCodeAttribute]
        internal StringValueEntrySelector()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(KeyValuePair<string, JsonNode?> kv)
        {
            if (kv.Value != null && kv.Value.GetValueKind() == JsonValueKind.String)
            {
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(kv.Key, kv.Value.GetValue<string>()));
            }
            return null;
        }
        internal static readonly StringValueEntrySelector Shared = new StringValueEntrySelector();
    }

    /// <summary>
    /// Loader that turns the CoreLib3dAssets.dat resource into an F# map from asset ID to string
    /// value.
    /// </summary>
    [Serializable]
    internal sealed class CoreLibAssetMapLoader : FSharpFunc<Unit, FSharpMap<string, string>>
    {
        [DebuggerNonUserCodeAttribute]
        internal CoreLibAssetMapLoader()
        {
        }

        public override FSharpMap<string, string> Invoke(Unit unitVar)
        {
            // The resource text comes from resourceGzipUtf8. Text that is not valid JSON makes
            // JsonNode.Parse throw instead of returning an empty map.
            string res = resourceGzipUtf8("CoreLib3dAssets.dat");
            // A root that is not an object, or an assets member that is not an object, yields an
            // empty map rather than an error.
            if (JsonNode.Parse(res) is not JsonObject root)
            {
                return MapModule.Empty<string, string>();
            }
            if (root["assets"] is not JsonObject assets)
            {
                return MapModule.Empty<string, string>();
            }
            // Only string-valued entries pass StringValueEntrySelector, so an asset whose value is
            // an object or a number is absent from the map.
            return MapModule.OfSeq<string, string>(SeqModule.Choose<KeyValuePair<string, JsonNode?>, Tuple<string, string>>(StringValueEntrySelector.Shared, assets));
        }
        internal static readonly CoreLibAssetMapLoader Shared = new CoreLibAssetMapLoader();
    }

    /// <summary>
    /// Element check for readNumberList. It holds the option path and the inclusive bounds, and
    /// reports failures with the element index appended to the path.
    /// </summary>
    [Serializable]
    internal sealed class IndexedFiniteRangeReader : OptimizedClosures.FSharpFunc<int, JsonNode, double>
    {
        public string path;
        public double minVal;
        public double maxVal;

        [DebuggerNonUserCodeAttribute]
        internal IndexedFiniteRangeReader(string path, double minVal, double maxVal)
        {
            this.path = path;
            this.minVal = minVal;
            this.maxVal = maxVal;
        }

        public override double Invoke(int idx, JsonNode item)
        {
            // readFinite already rejects non-numbers and non-finite values under the indexed path,
            // so only the range test remains.
            double v = readFinite($"{path}[{idx}]", item);
            if (v < minVal || v > maxVal)
            {
                string msg = FSharpFunc<string, int>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>, Unit, string, string, Tuple<string, int, double, double, double>>("%s[%d] (%g) must stay within [%g .. %g].")), path, idx, v, minVal, maxVal);
                throw new global::System.ArgumentException(msg, "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            return v;
        }
    }

    /// <summary>
    /// Key lookup for FirstStringOrEmpty. It returns Some with the trimmed string when the key
    /// holds a JSON string, and otherwise None, so TryPick moves on to the next key.
    /// </summary>
    [Serializable]
    internal sealed class OptionsStringLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject sourceObject;

        [DebuggerNonUserCodeAttribute]
        internal OptionsStringLookup(JsonObject sourceObject)
        {
            this.sourceObject = sourceObject;
        }

        public override FSharpOption<string> Invoke(string k)
        {
            if (sourceObject[k] == null || sourceObject[k]!.GetValueKind() != JsonValueKind.String)
            {
                return null;
            }
            return FSharpOption<string>.Some(sourceObject[k]!.GetValue<string>().Trim());
        }
    }

    /// <summary>
    /// Same lookup as OptionsStringLookup, except that a null row returns None for every key.
    /// </summary>
    [Serializable]
    internal sealed class RowStringLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject row;

        [DebuggerNonUserCodeAttribute]
        internal RowStringLookup(JsonObject row)
        {
            this.row = row;
        }

        public override FSharpOption<string> Invoke(string k)
        {
            if (row != null && row[k] != null && row[k]!.GetValueKind() == JsonValueKind.String)
            {
                return FSharpOption<string>.Some(row[k]!.GetValue<string>().Trim());
            }
            return null;
        }
    }

    /// <summary>
    /// Lookup for tryCloneJsonObj. It returns None for a null row, a missing key or a value that is
    /// not an object.
    /// </summary>
    [Serializable]
    internal sealed class RowObjectCloner : FSharpFunc<string, FSharpOption<JsonObject>>
    {
        public JsonObject row;

        [DebuggerNonUserCodeAttribute]
        internal RowObjectCloner(JsonObject row)
        {
            this.row = row;
        }

        public override FSharpOption<JsonObject> Invoke(string k)
        {
            if (row == null || row[k] == null)
            {
                return null;
            }
            // DeepClone gives a detached copy, because a JsonNode can belong to only one parent
            // and the original stays in the row.
            return row[k] is JsonObject o ? FSharpOption<JsonObject>.Some(o.DeepClone().AsObject()) : null;
        }
    }

    /// <summary>
    /// Immutable record for one station in the show: its scene instance, the chosen asset type and
    /// where that choice came from, the works bound to it, an optional tool attachment and initial
    /// joint pose, the role, and an aasSubmodel alias. It compares structurally on all eight
    /// fields, so two records built from equal inputs are equal and hash alike.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class RawStationInfo : IEquatable<RawStationInfo>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly SceneInstance instanceValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string assetTypeIdValue;

        /// <summary>
        /// The builders in this class set CUSTOM_ASSET, TWIN_BINDING or ROLE_DEFAULT_PREVIEW here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string assetSourceValue;

        /// <summary>
        /// Tuples of (workId, label, aasSubmodel alias). StationInfoBuilder puts the instance's own
        /// work first, and LabelTupleJsonConverter writes the tuples under those three names.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<Tuple<string, string, string>> boundWorksValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<global::System.Text.Json.Nodes.JsonObject> toolAttachmentOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<global::System.Text.Json.Nodes.JsonObject> initialJointsOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string roleValue;

        /// <summary>
        /// The builders here set this to an alias of the form SM_nn_ASSET or SM_nn_WORK, where nn
        /// cycles from 01 to 07 with the station index.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string aasSubmodelValue;

        /// <summary>
        /// The read-only properties expose the fields at the positions 0..7 recorded by
        /// CompilationMapping, in the same order as the constructor arguments.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal SceneInstance Instance
        {
            [DebuggerNonUserCode]
            get
            {
                return instanceValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal string AssetTypeId
        {
            [DebuggerNonUserCode]
            get
            {
                return assetTypeIdValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal string AssetSource
        {
            [DebuggerNonUserCode]
            get
            {
                return assetSourceValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpList<Tuple<string, string, string>> BoundWorks
        {
            [DebuggerNonUserCode]
            get
            {
                return boundWorksValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal FSharpOption<global::System.Text.Json.Nodes.JsonObject> ToolAttachmentOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return toolAttachmentOptValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal FSharpOption<global::System.Text.Json.Nodes.JsonObject> InitialJointsOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return initialJointsOptValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        internal string Role
        {
            [DebuggerNonUserCode]
            get
            {
                return roleValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        internal string AasSubmodel
        {
            [DebuggerNonUserCode]
            get
            {
                return aasSubmodelValue;
            }
        }

        /// <summary>
        /// Stores the arguments as given, with no validation, so the JSON objects in the option
        /// fields stay shared with whoever passed them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RawStationInfo))]
        internal RawStationInfo(SceneInstance instance, string assetTypeId, string assetSource, FSharpList<Tuple<string, string, string>> boundWorks, FSharpOption<global::System.Text.Json.Nodes.JsonObject> toolAttachmentOpt, FSharpOption<global::System.Text.Json.Nodes.JsonObject> initialJointsOpt, string role, string aasSubmodel)
        {
            instanceValue = instance;
            assetTypeIdValue = assetTypeId;
            assetSourceValue = assetSource;
            boundWorksValue = boundWorks;
            toolAttachmentOptValue = toolAttachmentOpt;
            initialJointsOptValue = initialJointsOpt;
            roleValue = role;
            aasSubmodelValue = aasSubmodel;
        }

        /// <summary>
        /// Formats the record with F#'s %+A structured printing, which lists the fields by name.
        /// </summary>
        public override string ToString()
        {
            FSharpFunc<RawStationInfo, string> clo = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RawStationInfo, string>>(new PrintfFormat<FSharpFunc<RawStationInfo, string>, Unit, string, string, RawStationInfo>("%+A"));
            return clo.Invoke(this);
        }

        /// <summary>
        /// Comparer-based hash used by structural collections. The parameterless GetHashCode calls
        /// it with the generic equality comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return ComputeStationHash(comp, this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        internal bool Equals(RawStationInfo obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return StationInfoEquals(this, obj, comp, null);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Objects that are not RawStationInfo, null included, compare unequal. Records go to the
        /// comparer-based overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            RawStationInfo obj2 = this;
            RawStationInfo rawStationInfo = obj as RawStationInfo;
            if (rawStationInfo != null)
            {
                return obj2.Equals(rawStationInfo, comp);
            }
            return false;
        }

        /// <summary>
        /// IEquatable path. It compares the same eight fields in the same order as
        /// StationInfoEquals, but the list and the options use F# ER equality instead of a supplied
        /// comparer.
        /// </summary>
        public bool Equals(RawStationInfo obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (instanceValue.Equals(obj.instanceValue))
                    {
                        if (string.Equals(assetTypeIdValue, obj.assetTypeIdValue))
                        {
                            if (string.Equals(assetSourceValue, obj.assetSourceValue))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, string>>>(boundWorksValue, obj.boundWorksValue))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(toolAttachmentOptValue, obj.toolAttachmentOptValue))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(initialJointsOptValue, obj.initialJointsOptValue))
                                        {
                                            if (string.Equals(roleValue, obj.roleValue))
                                            {
                                                return string.Equals(aasSubmodelValue, obj.aasSubmodelValue);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Object equality accepts only RawStationInfo instances and passes them to the typed
        /// overload.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is RawStationInfo obj2)
            {
                return this.Equals(obj2);
            }
            return false;
        }
    }

    /// <summary>
    /// Chooser that keys a system object by its trimmed systemName, then system, then name.
    /// Non-objects are dropped, and so are objects whose first string among those keys trims to
    /// empty. Example: { system: "Line A " } yields ("Line A", object).
    /// </summary>
    [Serializable]
    internal sealed class SystemNameObjectSelector : FSharpFunc<JsonNode, FSharpOption<Tuple<string, JsonObject>>>
    {
        [DebuggerNonUserCodeAttribute]
        internal SystemNameObjectSelector()
        {
        }

        public override FSharpOption<Tuple<string, JsonObject>> Invoke(JsonNode n)
        {
            if (n is JsonObject o)
            {
                string name = tryPropStr(o, FSharpList<string>.Cons("systemName", FSharpList<string>.Cons("system", FSharpList<string>.Cons("name", FSharpList<string>.Empty))));
                if (string.Equals(name, ""))
                {
                    return null;
                }
                return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>(name, o));
            }
            return null;
        }
        internal static readonly SystemNameObjectSelector Shared = new SystemNameObjectSelector();
    }

    /// <summary>
    /// Chooser that keys an instance object by instanceId, then instance_id, then id, trimmed. The
    /// object itself is kept, not copied. As with systems, an empty or whitespace-only string at an
    /// earlier key drops the object.
    /// </summary>
    [Serializable]
    internal sealed class InstanceIdObjectSelector : FSharpFunc<JsonNode, FSharpOption<Tuple<string, JsonObject>>>
    {
        [DebuggerNonUserCodeAttribute]
        internal InstanceIdObjectSelector()
        {
        }

        public override FSharpOption<Tuple<string, JsonObject>> Invoke(JsonNode n)
        {
            if (n is JsonObject o)
            {
                string id = tryPropStr(o, FSharpList<string>.Cons("instanceId", FSharpList<string>.Cons("instance_id", FSharpList<string>.Cons("id", FSharpList<string>.Empty))));
                if (string.Equals(id, ""))
                {
                    return null;
                }
                return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>(id, o));
            }
            return null;
        }
        internal static readonly InstanceIdObjectSelector Shared = new InstanceIdObjectSelector();
    }

    /// <summary>
    /// Key selector that returns the scene instance ID.
    /// </summary>
    [Serializable]
    internal sealed class SceneInstanceAssetKeySelector : FSharpFunc<SceneInstance, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal SceneInstanceAssetKeySelector()
        {
        }

        public override string Invoke(SceneInstance i)
        {
            return i.instanceIdValue;
        }
        internal static readonly SceneInstanceAssetKeySelector Shared = new SceneInstanceAssetKeySelector();
    }

    /// <summary>
    /// Builds the RawStationInfo for the scene instance at position idx from the instance and
    /// system rows held in the maps. Asset type, tool attachment and joint pose are each taken from
    /// the most specific source that has them: the instance row, then the system row, then a
    /// role-based default.
    /// </summary>
    [Serializable]
    internal sealed class StationInfoBuilder : OptimizedClosures.FSharpFunc<int, SceneInstance, RawStationInfo>
    {
        public FSharpMap<string, string> customAssetMap;
        public FSharpMap<string, JsonObject> systemsMap;
        public FSharpMap<string, JsonObject> rawInstMap;
        /// <summary>
        /// Extra work bindings keyed by canonical instance ID. The builder only reads them and
        /// copies the matching list into an F# list.
        /// </summary>
        public Dictionary<string, List<Tuple<string, string, string>>> aliasByCanonical;

        [DebuggerNonUserCodeAttribute]
        internal StationInfoBuilder(FSharpMap<string, string> customAssetMap, FSharpMap<string, JsonObject> systemsMap, FSharpMap<string, JsonObject> rawInstMap, Dictionary<string, List<Tuple<string, string, string>>> aliasByCanonical)
        {
            this.customAssetMap = customAssetMap;
            this.systemsMap = systemsMap;
            this.rawInstMap = rawInstMap;
            this.aliasByCanonical = aliasByCanonical;
        }

        public override RawStationInfo Invoke(int idx, SceneInstance inst)
        {
            FSharpOption<JsonObject> rawInstOpt = rawInstMap.TryFind(inst.instanceIdValue);
            FSharpOption<JsonObject> systemOpt = systemsMap.TryFind(inst.systemNameValue);
            // The label is the work ID, else the system name, else the instance ID; a value is
            // skipped only when it is exactly "".
            string label = !string.Equals(inst.workIdValue, "") ? inst.workIdValue : (!string.Equals(inst.systemNameValue, "") ? inst.systemNameValue : inst.instanceIdValue);
            // Alias numbers cycle through 1..7 via idx % 7 + 1 and repeat: idx 0 gives
            // SM_01_ASSET, idx 6 gives SM_07_ASSET, and idx 7 gives SM_01_ASSET again.
            string alias = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("SM_%02d_ASSET")).Invoke(idx % 7 + 1);
            // A system row may name the asset under libraryAssetId, assetTypeId or
            // library_asset_id. The first string found wins, and the instance's own assetTypeId
            // outranks all of them.
            string systemAssetId = systemOpt == null ? "" : tryPropStr(systemOpt.Value, FSharpList<string>.Cons("libraryAssetId", FSharpList<string>.Cons("assetTypeId", FSharpList<string>.Cons("library_asset_id", FSharpList<string>.Empty))));
            string customAssetTypeIdTmp = !string.Equals(inst.assetTypeIdValue, "") ? inst.assetTypeIdValue : (!string.Equals(systemAssetId, "") ? systemAssetId : "");
            // roleForLabel infers the role from label, asset type and system name joined with
            // spaces. The role picks the default asset when no asset type is known.
            string role = roleForLabel(label + " " + customAssetTypeIdTmp + " " + inst.systemNameValue);
            string assetName;
            string assetPick;
            // A known asset type is kept as is. Its source is CUSTOM_ASSET when customAssetMap has
            // that exact key and TWIN_BINDING otherwise. Without an asset type, the role default
            // is used and marked ROLE_DEFAULT_PREVIEW.
            if (!string.Equals(customAssetTypeIdTmp, ""))
            {
                assetName = customAssetTypeIdTmp;
                assetPick = customAssetMap.ContainsKey(customAssetTypeIdTmp) ? "CUSTOM_ASSET" : "TWIN_BINDING";
            }
            else
            {
                assetName = defaultAssetTypeForRole(role);
                assetPick = "ROLE_DEFAULT_PREVIEW";
            }
            // The instance and system tool attachments are deep clones, so filling toolAssetTypeId
            // below never changes the raw rows held in the maps.
            FSharpOption<JsonObject> instanceTool = rawInstOpt == null ? null : tryCloneJsonObj(rawInstOpt.Value, FSharpList<string>.Cons("toolAttachment", FSharpList<string>.Cons("tool_attachment", FSharpList<string>.Empty)));
            string explicitTool = rawInstOpt == null ? "" : tryPropStr(rawInstOpt.Value, FSharpList<string>.Cons("attachedToolAssetTypeId", FSharpList<string>.Cons("attached_tool_asset_type_id", FSharpList<string>.Cons("attachedToolAssetId", FSharpList<string>.Empty))));
            FSharpOption<JsonObject> systemTool = systemOpt == null ? null : tryCloneJsonObj(systemOpt.Value, FSharpList<string>.Cons("toolAttachment", FSharpList<string>.Cons("tool_attachment", FSharpList<string>.Empty)));
            FSharpOption<JsonObject> toolAttachmentNormalized;
            // An instance-level toolAttachment always wins, even over the instance's
            // attachedToolAssetTypeId. If its toolAssetTypeId is missing or JSON null, it is
            // filled from toolLibraryAssetId, toolAssetId or assetTypeId, in that order.
            if (instanceTool != null)
            {
                JsonObject tool = instanceTool.Value;
                if (tool["toolAssetTypeId"] == null)
                {
                    string libraryId = tryPropStr(tool, FSharpList<string>.Cons("toolLibraryAssetId", FSharpList<string>.Cons("toolAssetId", FSharpList<string>.Cons("assetTypeId", FSharpList<string>.Empty))));
                    if (!string.Equals(libraryId, ""))
                    {
                        tool["toolAssetTypeId"] = JsonValue.Create(libraryId);
                    }
                }
                toolAttachmentNormalized = FSharpOption<JsonObject>.Some(tool);
            }
            else if (systemTool != null)
            {
                // When only the system has an attachment, a non-empty instance tool ID replaces
                // its toolAssetTypeId. Otherwise a missing toolAssetTypeId is filled from the same
                // library keys.
                JsonObject tool = systemTool.Value;
                if (!string.Equals(explicitTool, ""))
                {
                    tool["toolAssetTypeId"] = JsonValue.Create(explicitTool);
                }
                else if (tool["toolAssetTypeId"] == null)
                {
                    string libraryId = tryPropStr(tool, FSharpList<string>.Cons("toolLibraryAssetId", FSharpList<string>.Cons("toolAssetId", FSharpList<string>.Cons("assetTypeId", FSharpList<string>.Empty))));
                    if (!string.Equals(libraryId, ""))
                    {
                        tool["toolAssetTypeId"] = JsonValue.Create(libraryId);
                    }
                }
                toolAttachmentNormalized = FSharpOption<JsonObject>.Some(tool);
            }
            else if (!string.Equals(explicitTool, ""))
            {
                // An explicit tool ID with no attachment object gets a default attachment:
                // mountPort flange, a zero local position and the identity quaternion (0, 0, 0,
                // 1).
                toolAttachmentNormalized = FSharpOption<JsonObject>.Some(CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, JsonNode>("mountPort", JsonValue.Create("flange")), new Tuple<string, JsonNode>("toolAssetTypeId", JsonValue.Create(explicitTool)), new Tuple<string, JsonNode>("localPosition", array(new JsonNode[] { JsonValue.Create(0.0), JsonValue.Create(0.0), JsonValue.Create(0.0) })), new Tuple<string, JsonNode>("localQuaternion", array(new JsonNode[] { JsonValue.Create(0.0), JsonValue.Create(0.0), JsonValue.Create(0.0), JsonValue.Create(1.0) })) })));
            }
            else
            {
                toolAttachmentNormalized = null;
            }
            FSharpOption<JsonObject> instanceJoints = rawInstOpt == null ? null : tryCloneJsonObj(rawInstOpt.Value, FSharpList<string>.Cons("initialJoints", FSharpList<string>.Cons("initial_joints", FSharpList<string>.Empty)));
            FSharpOption<JsonObject> initialJointsTmp;
            // Joint poses follow the same precedence: a clone of the instance's own initialJoints,
            // else a fixed six-joint pose for the collaborative robot asset, else none.
            if (instanceJoints != null)
            {
                initialJointsTmp = instanceJoints;
            }
            else if (string.Equals(assetName, "a01-04-collaborative-robot"))
            {
                initialJointsTmp = FSharpOption<JsonObject>.Some(CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, JsonNode>("j1", JsonValue.Create(0.0)), new Tuple<string, JsonNode>("j2", JsonValue.Create(1.15)), new Tuple<string, JsonNode>("j3", JsonValue.Create(-1.35)), new Tuple<string, JsonNode>("j4", JsonValue.Create(-1.37)), new Tuple<string, JsonNode>("j5", JsonValue.Create(1.57)), new Tuple<string, JsonNode>("j6", JsonValue.Create(0.0)) })));
            }
            else
            {
                initialJointsTmp = null;
            }
            FSharpList<Tuple<string, string, string>> boundAliases;
            // Alias bindings for this instance ID are copied into an immutable F# list, in their
            // list order. If there is no entry, the list is empty.
            if (aliasByCanonical.TryGetValue(inst.instanceIdValue, out List<Tuple<string, string, string>>? aliasList))
            {
                boundAliases = SeqModule.ToList<Tuple<string, string, string>>(aliasList);
            }
            else
            {
                boundAliases = FSharpList<Tuple<string, string, string>>.Empty;
            }
            // The station's own binding (workId, label, alias) always comes first, ahead of any
            // alias bindings.
            FSharpList<Tuple<string, string, string>> boundWorksTmp = FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>(inst.workIdValue, label, alias), boundAliases);
            return new RawStationInfo(inst, assetName, assetPick, boundWorksTmp, toolAttachmentNormalized, initialJointsTmp, role, alias);
        }
    }

    /// <summary>
    /// Builds a RawStationInfo for a work that has no scene instance, placing synthetic logical
    /// stations along X starting from xOrigin.
    /// </summary>
    [Serializable]
    internal sealed class DefaultWorkStationBuilder : OptimizedClosures.FSharpFunc<int, IrWork, RawStationInfo>
    {
        public double xOrigin;

        [DebuggerNonUserCodeAttribute]
        internal DefaultWorkStationBuilder(double xOrigin)
        {
            this.xOrigin = xOrigin;
        }

        public override RawStationInfo Invoke(int idx, IrWork w)
        {
            // Each index steps 2.35 along X, and Z alternates between 0 and -0.35. Example:
            // xOrigin -3 and idx 3 give X 4.05 and Z -0.35; idx 0 gives X -3 and Z 0.
            double worldX = xOrigin + idx * 2.35;
            double worldZ = idx % 2 == 0 ? 0.0 : -0.35;
            // The role comes from the work ID and system name, and the asset is always the role
            // default, so the source is ROLE_DEFAULT_PREVIEW and no tool attachment is set.
            string roleFb = roleForLabel(w.Id + " " + w.SystemName);
            string assetPick = defaultAssetTypeForRole(roleFb);
            // Uses the same 1..7 cycle as StationInfoBuilder but with a _WORK suffix, so fallback
            // aliases can be told apart from instance aliases.
            string fallbackId = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("SM_%02d_WORK")).Invoke(idx % 7 + 1);
            // The work's minted scene node ID fills both ID arguments. The instance gets
            // LogicalAsset grade, the identity quaternion, a (1, 1, 1) vector and the
            // LOGICAL_FALLBACK_SEQUENCE tag.
            SceneInstance asset = new SceneInstance(w.MintedIds.SceneNodeId, w.MintedIds.SceneNodeId, w.Id, w.QualifiedId, w.SystemName, w.FlowName, assetPick, null, SceneAssetGrade.LogicalAsset, new SceneVector3(worldX, 0.0, worldZ), new SceneQuaternion(0.0, 0.0, 0.0, 1.0), new SceneVector3(1.0, 1.0, 1.0), FSharpOption<SceneVector3>.Some(new SceneVector3(0.55, 0.39, 0.475)), null, null, false, "LOGICAL_FALLBACK_SEQUENCE");
            string assetName = assetPick;
            string assetSource = "ROLE_DEFAULT_PREVIEW";
            // The only binding uses the work ID as both work ID and label, with the fallback
            // alias.
            FSharpList<Tuple<string, string, string>> boundLogical = FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>(w.Id, w.Id, fallbackId), FSharpList<Tuple<string, string, string>>.Empty);
            FSharpOption<global::System.Text.Json.Nodes.JsonObject> initJointsLogical = !string.Equals(assetPick, "a01-04-collaborative-robot") ? null : FSharpOption<JsonObject>.Some(CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("j1", JsonValue.Create(0.0)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("j2", JsonValue.Create(1.15)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("j3", JsonValue.Create(-1.35)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("j4", JsonValue.Create(-1.37)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("j5", JsonValue.Create(1.57)), new Tuple<string, global::System.Text.Json.Nodes.JsonNode>("j6", JsonValue.Create(0.0)) })));
            FSharpOption<global::System.Text.Json.Nodes.JsonObject> toolAttachmentRaw = null;
            RawStationInfo objE = new RawStationInfo(asset, assetName, assetSource, boundLogical, toolAttachmentRaw, initJointsLogical, roleFb, fallbackId);
            return objE;
        }
    }

    /// <summary>
    /// Projects a binding tuple to its label, the middle element.
    /// </summary>
    [Serializable]
    internal sealed class WorkLabelTupleSelector : FSharpFunc<Tuple<string, string, string>, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkLabelTupleSelector()
        {
        }

        public override string Invoke(Tuple<string, string, string> tupledArg)
        {
            return tupledArg.Item2;
        }
        internal static readonly WorkLabelTupleSelector Shared = new WorkLabelTupleSelector();
    }

    /// <summary>
    /// Serializes a binding tuple as { workId, label, aasSubmodel }, in that order.
    /// </summary>
    [Serializable]
    internal sealed class LabelTupleJsonConverter : FSharpFunc<Tuple<string, string, string>, JsonNode>
    {
        [DebuggerNonUserCodeAttribute]
        internal LabelTupleJsonConverter()
        {
        }

        public override JsonNode Invoke(Tuple<string, string, string> tupledArg)
        {
            string workId = tupledArg.Item1;
            string label = tupledArg.Item2;
            string aasSubmodel = tupledArg.Item3;
            return CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, JsonNode>("workId", JsonValue.Create(workId)), new Tuple<string, JsonNode>("label", JsonValue.Create(label)), new Tuple<string, JsonNode>("aasSubmodel", JsonValue.Create(aasSubmodel)) }));
        }
        internal static readonly LabelTupleJsonConverter Shared = new LabelTupleJsonConverter();
    }

    /// <summary>
    /// Chooser that picks objects whose trimmed id is exactly "overview" and returns a deep clone,
    /// so the copy can be attached to another parent while the original stays in place.
    /// </summary>
    [Serializable]
    internal sealed class OverviewNodeSelector : FSharpFunc<JsonNode, FSharpOption<JsonNode>>
    {
        [DebuggerNonUserCodeAttribute]
        internal OverviewNodeSelector()
        {
        }

        public override FSharpOption<JsonNode> Invoke(JsonNode n)
        {
            if (n is JsonObject o && string.Equals(tryPropStr(o, FSharpList<string>.Cons("id", FSharpList<string>.Empty)), "overview"))
            {
                return FSharpOption<JsonNode>.Some(o.DeepClone());
            }
            return null;
        }
        internal static readonly OverviewNodeSelector Shared = new OverviewNodeSelector();
    }

    /// <summary>
    /// Selects stations whose asset type, after lower-casing, starts with b01-, a04-02, a04-04,
    /// a05-02 or h05-. Example: "B01-01-belt-conveyor" matches once lowered, while "a04-03-x" does
    /// not.
    /// </summary>
    [Serializable]
    internal sealed class StationBlueprintFilter : FSharpFunc<RawStationInfo, bool>
    {
        [DebuggerNonUserCodeAttribute]
        internal StationBlueprintFilter()
        {
        }

        public override bool Invoke(RawStationInfo info)
        {
            string assetType = info.assetTypeIdValue.ToLowerInvariant();
            if (assetType.StartsWith("b01-", StringComparison.Ordinal) || assetType.StartsWith("a04-02", StringComparison.Ordinal) || assetType.StartsWith("a04-04", StringComparison.Ordinal) || assetType.StartsWith("a05-02", StringComparison.Ordinal))
            {
                return true;
            }
            return assetType.StartsWith("h05-", StringComparison.Ordinal);
        }
        internal static readonly StationBlueprintFilter Shared = new StationBlueprintFilter();
    }

    /// <summary>
    /// Keeps stations whose instance position Z lies at least 0.15 from zero in either direction.
    /// Example: -0.35 passes, 0.1 does not.
    /// </summary>
    [Serializable]
    internal sealed class LargeOffsetFilter : FSharpFunc<RawStationInfo, bool>
    {
        [DebuggerNonUserCodeAttribute]
        internal LargeOffsetFilter()
        {
        }

        public override bool Invoke(RawStationInfo info)
        {
            return Math.Abs(info.instanceValue.positionValue.Z) >= 0.15;
        }
        internal static readonly LargeOffsetFilter Shared = new LargeOffsetFilter();
    }

    /// <summary>
    /// Chooser that pairs a non-empty trimmed assetTypeId with its trimmed baseAssetTypeId, which
    /// may be "". Non-objects, and objects without an assetTypeId string, are dropped.
    /// </summary>
    [Serializable]
    internal sealed class AssetTypeBaseSelector : FSharpFunc<JsonNode, FSharpOption<Tuple<string, string>>>
    {
        [DebuggerNonUserCodeAttribute]
        internal AssetTypeBaseSelector()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(JsonNode n)
        {
            if (n is JsonObject o)
            {
                string assetTypeId = tryPropStr(o, FSharpList<string>.Cons("assetTypeId", FSharpList<string>.Empty));
                string baseAssetTypeId = tryPropStr(o, FSharpList<string>.Cons("baseAssetTypeId", FSharpList<string>.Empty));
                if (!string.Equals(assetTypeId, ""))
                {
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(assetTypeId, baseAssetTypeId));
                }
                return null;
            }
            return null;
        }
        internal static readonly AssetTypeBaseSelector Shared = new AssetTypeBaseSelector();
    }

    /// <summary>
    /// Serializes a work as { id, qualifiedId, system, flow, durationMs }, with the values taken
    /// directly from the IR work.
    /// </summary>
    [Serializable]
    internal sealed class WorkDescriptorJsonConverter : FSharpFunc<IrWork, JsonNode>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkDescriptorJsonConverter()
        {
        }

        public override JsonNode Invoke(IrWork w)
        {
            return CreateJsonObject(ListModule.OfArray(new[] { new Tuple<string, JsonNode>("id", JsonValue.Create(w.Id)), new Tuple<string, JsonNode>("qualifiedId", JsonValue.Create(w.QualifiedId)), new Tuple<string, JsonNode>("system", JsonValue.Create(w.SystemName)), new Tuple<string, JsonNode>("flow", JsonValue.Create(w.FlowName)), new Tuple<string, JsonNode>("durationMs", JsonValue.Create(w.DurationMs)) }));
        }
        internal static readonly WorkDescriptorJsonConverter Shared = new WorkDescriptorJsonConverter();
    }

    /// <summary>
    /// Key selector that returns the work's ID.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkIdSelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
        internal static readonly WorkIdSelector Shared = new WorkIdSelector();
    }

    /// <summary>
    /// Key selector that returns the scene instance ID.
    /// </summary>
    [Serializable]
    internal sealed class SceneInstanceIdSelector : FSharpFunc<SceneInstance, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal SceneInstanceIdSelector()
        {
        }

        public override string Invoke(SceneInstance i)
        {
            return i.instanceIdValue;
        }
        internal static readonly SceneInstanceIdSelector Shared = new SceneInstanceIdSelector();
    }

    /// <summary>
    /// Wraps a string as a JSON value node.
    /// </summary>
    [Serializable]
    internal sealed class StringToJsonValueConverter : FSharpFunc<string, JsonNode>
    {
        [DebuggerNonUserCodeAttribute]
        internal StringToJsonValueConverter()
        {
        }

        public override JsonNode Invoke(string value)
        {
            return JsonValue.Create(value);
        }
        internal static readonly StringToJsonValueConverter Shared = new StringToJsonValueConverter();
    }
}
