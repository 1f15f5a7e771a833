namespace Melronor.Export.CadTwinMedia;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;

using static global::Melronor.Export.Abstractions.EngineeringCommon;

public static partial class OfflineBuildShowEmitter
{
    /// <summary>
    /// Reads a gzip-packed UTF-8 resource embedded in this assembly. A resource that is not
    /// packaged fails with MEDIA_RESOURCE_MISSING, which the providers report as unavailable.
    /// </summary>
    internal static string resourceGzipUtf8(string name)
    {
        var assembly = typeof(OfflineBuildShowEmitter).Assembly;
        var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, name, StringComparison.Ordinal) || n.EndsWith("." + name, StringComparison.Ordinal));
        if (resourceName == null)
        {
            throw new InvalidOperationException("MEDIA_RESOURCE_MISSING: " + name + " is not packaged with this build.");
        }
        using var stream = assembly.GetManifestResourceStream(resourceName)!;
        using var gzip = new GZipStream(stream, CompressionMode.Decompress);
        using var reader = new StreamReader(gzip, utf8);
        return reader.ReadToEnd();
    }

    internal static void checkAllowedKeys(string path, JsonObject obj, FSharpList<string> allowed)
    {
        foreach (var property in obj)
        {
            if (!ContainsKeyInList(property.Key, property.Key, allowed))
            {
                throw new ArgumentException(path + "." + property.Key + " is not a supported option.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
        }
    }

    /// <summary>
    /// Prototype keys are refused at any depth, so no option can reach the page script's object
    /// prototypes.
    /// </summary>
    internal static void rejectReservedKeys(string path, JsonNode node)
    {
        if (node is JsonObject obj)
        {
            foreach (var property in obj)
            {
                if (string.Equals(property.Key, "__proto__") || string.Equals(property.Key, "constructor") || string.Equals(property.Key, "prototype"))
                {
                    throw new ArgumentException(path + "." + property.Key + " is a reserved key.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
                }
                if (property.Value != null)
                {
                    rejectReservedKeys(path + "." + property.Key, property.Value);
                }
            }
        }
        else if (node is JsonArray arr)
        {
            for (int i = 0; i < arr.Count; i++)
            {
                if (arr[i] != null)
                {
                    rejectReservedKeys($"{path}[{i}]", arr[i]!);
                }
            }
        }
    }

    /// <summary>
    /// Without an explicit preset the canvas decides: wider than 1.2:1 is landscape, narrower than
    /// 0.8:1 is shorts, anything between is square; no dimensions means landscape.
    /// </summary>
    internal static string inferAspectPresetFromDimensions(JsonObject? outerOptions)
    {
        if (outerOptions?["width"] == null || outerOptions["height"] == null)
        {
            return "landscape-16x9";
        }
        double ratio = readFinite("options.width", outerOptions["width"]) / readFinite("options.height", outerOptions["height"]);
        return ratio > 1.2 ? "landscape-16x9" : (ratio < 0.8 ? "shorts-9x16" : "square-1x1");
    }

    internal static bool twinDeclaresMultiStationOrAmr(FSharpOption<JsonObject> twinHint)
    {
        if (twinHint == null)
        {
            return false;
        }
        var twin = twinHint.Value;
        if (twin["instances"] is JsonArray instances && instances.Count > 1)
        {
            return true;
        }
        return twin.ToJsonString().Contains("amr", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// robot, vision or conveyor from the words of a station label; anything else is a fixture.
    /// </summary>
    internal static string roleForLabel(string label)
    {
        string l = label.ToLowerInvariant();
        if (l.Contains("robot") || l.Contains("weld") || l.Contains("a01-"))
        {
            return "robot";
        }
        if (l.Contains("vision") || l.Contains("camera") || l.Contains("inspect") || l.Contains("a05-"))
        {
            return "vision";
        }
        if (l.Contains("conveyor") || l.Contains("belt") || l.Contains("transfer") || l.Contains("b01-"))
        {
            return "conveyor";
        }
        return "fixture";
    }

    /// <summary>
    /// Images are inline data URLs only: a string, or an object whose url is one.
    /// </summary>
    internal static void validateImageEntries(string path, JsonNode images, Unit unitVar)
    {
        var arr = images.AsArray();
        for (int i = 0; i < arr.Count; i++)
        {
            var entry = arr[i];
            string url = entry is JsonObject o ? tryPropStr(o, FSharpList<string>.Cons("url", FSharpList<string>.Cons("src", FSharpList<string>.Empty))) : (entry != null && entry.GetValueKind() == JsonValueKind.String ? entry.GetValue<string>() : "");
            if (!url.StartsWith("data:image/", StringComparison.Ordinal))
            {
                throw new ArgumentException($"{path}.images[{i}] must be a data:image/ URL.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
        }
    }

    internal static JsonArray appendCustomAssetEntries(JsonArray outArr, JsonArray entries, Unit unitVar)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            string path = $"options.customAssets[{i}]";
            if (entries[i] is not JsonObject entry)
            {
                throw new ArgumentException(path + " must be a JSON object.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            rejectReservedKeys(path, entry);
            checkNoForbiddenMarkers(path, entry.ToJsonString());
            if (string.Equals(tryPropStr(entry, FSharpList<string>.Cons("assetTypeId", FSharpList<string>.Empty)), ""))
            {
                throw new ArgumentException(path + ".assetTypeId is required.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
            validateSceneObjectUrls(path, entry);
            outArr.Add(entry.DeepClone());
        }
        return outArr;
    }

    internal static FSharpMap<string, string> collectPackedAssetEntries(JsonObject inbox, Unit unitVar)
    {
        foreach (var property in inbox)
        {
            if (property.Value == null || property.Value.GetValueKind() != JsonValueKind.String)
            {
                throw new ArgumentException("options.packedAssets." + property.Key + " must be a string.", "EXPORT-E400_BUILD_SHOW_OPTIONS");
            }
        }
        return MapModule.OfSeq(SeqModule.Choose(StringValueEntrySelector.Shared, inbox));
    }

    /// <summary>
    /// The build show: one station per placed (non-logical) ledger instance, or one per work
    /// when the ledger has none, played by the packaged build-show runtime.
    /// </summary>
    public static EngineeringExport renderBuildShowWithAssets(FSharpMap<string, ExternalLib3dGlbAsset> externalAssets, ControlProjectIr ir, SceneLedger ledger, JsonObject options)
    {
        double duration = resolveEffectiveDurationSeconds(options);
        JsonObject buildShow = validateAndNormalizeBuildShow(duration, options);
        FSharpOption<JsonNode?> Opt(string key) => options?[key] == null ? null : FSharpOption<JsonNode?>.Some(options[key]);
        JsonArray customAssets = validateAndNormalizeCustomAssets(Opt("customAssets"));
        FSharpMap<string, string> packedAssets = validateAndNormalizePackedAssets(Opt("packedAssets"));
        FSharpMap<string, string> customAssetMap = MapModule.OfSeq(SeqModule.Choose(AssetTypeBaseSelector.Shared, customAssets));
        FSharpOption<JsonObject> twin = resolveTwinBindingNode(options);
        FSharpMap<string, JsonObject> systemsMap = twin != null && twin.Value["systems"] is JsonArray systems ? MapModule.OfSeq(SeqModule.Choose(SystemNameObjectSelector.Shared, systems)) : MapModule.Empty<string, JsonObject>();
        FSharpMap<string, JsonObject> rawInstMap = twin != null && twin.Value["instances"] is JsonArray instances ? MapModule.OfSeq(SeqModule.Choose(InstanceIdObjectSelector.Shared, instances)) : MapModule.Empty<string, JsonObject>();
        var placed = ListModule.Filter(FSharpFunc<SceneInstance, bool>.FromConverter(inst => !IsLogicalStationInstance(systemsMap, rawInstMap, inst)), SceneCoordinateProjector.placed(ledger));
        FSharpList<RawStationInfo> stations = placed.IsEmpty
            ? ListModule.MapIndexed(new DefaultWorkStationBuilder(0.0), ir.Works)
            : ListModule.MapIndexed(new StationInfoBuilder(customAssetMap, systemsMap, rawInstMap, new Dictionary<string, List<Tuple<string, string, string>>>()), placed);
        bool preferGlb = readBool("options.preferGlbAssets", options?["preferGlbAssets"], true);
        var glbAssets = new JsonObject();
        foreach (var station in stations)
        {
            var asset = externalAssets.TryFind(station.assetTypeIdValue);
            if (preferGlb && asset != null && glbAssets[station.assetTypeIdValue] == null)
            {
                glbAssets[station.assetTypeIdValue] = JsonValue.Create(asset.Value.GlbGzipBase64);
            }
        }
        string script = resourceGzipUtf8("OfflineBuildShowRuntime.dat");
        var stationNodes = new JsonArray();
        foreach (var s in stations)
        {
            stationNodes.Add(CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("id", (JsonNode)JsonValue.Create(s.instanceValue.instanceIdValue)),
                Tuple.Create("assetTypeId", (JsonNode)JsonValue.Create(s.assetTypeIdValue)),
                Tuple.Create("assetSource", (JsonNode)JsonValue.Create(s.assetSourceValue)),
                Tuple.Create("role", (JsonNode)JsonValue.Create(s.roleValue)),
                Tuple.Create("aasSubmodel", (JsonNode)JsonValue.Create(s.aasSubmodelValue)),
                Tuple.Create("position", array(new JsonNode[] { JsonValue.Create(s.instanceValue.positionValue.X), JsonValue.Create(s.instanceValue.positionValue.Y), JsonValue.Create(s.instanceValue.positionValue.Z) })),
                Tuple.Create("boundWorks", array(ListModule.Map(LabelTupleJsonConverter.Shared, s.boundWorksValue))),
                Tuple.Create("toolAttachment", s.toolAttachmentOptValue == null ? null : (JsonNode)s.toolAttachmentOptValue.Value),
                Tuple.Create("initialJoints", s.initialJointsOptValue == null ? null : (JsonNode)s.initialJointsOptValue.Value),
            })));
        }
        var data = CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor-build-show/1.0")),
            Tuple.Create("project", (JsonNode)JsonValue.Create(ir.ProjectName)),
            Tuple.Create("sceneId", (JsonNode)JsonValue.Create(ledger.SceneIdValue)),
            Tuple.Create("buildShow", (JsonNode)buildShow),
            Tuple.Create("works", array(ListModule.Map(WorkDescriptorJsonConverter.Shared, ir.Works))),
            Tuple.Create("stations", (JsonNode)stationNodes),
            Tuple.Create("customAssets", (JsonNode)customAssets),
            Tuple.Create("packedAssets", (JsonNode)CreateJsonObject(ListModule.Map(FSharpFunc<Tuple<string, string>, Tuple<string, JsonNode>>.FromConverter(kv => Tuple.Create(kv.Item1, (JsonNode)JsonValue.Create(kv.Item2))), MapModule.ToList(packedAssets)))),
            Tuple.Create("glbAssets", (JsonNode)glbAssets),
        }));
        string html = offlineBuildShowDocument(ir.ProjectName + " 3D Build Show", data.ToJsonString(), script, readStr("options.language", options?["language"], "ko"));
        byte[] bytes = utf8.GetBytes(html);
        string sha = "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
        var layout = OfflineThreeMediaEmitter.buildLayoutVerification(ir, new JsonObject { ["objects"] = stationNodes.DeepClone() }, buildShow["aspectPreset"]!.GetValue<string>(), false, "artifact.3d.build-show.html", FSharpOption<string>.Some(sha));
        var report = CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor-build-show/1.0")),
            Tuple.Create("stations", (JsonNode)JsonValue.Create(stations.Length)),
            Tuple.Create("durationSeconds", (JsonNode)JsonValue.Create(duration)),
            Tuple.Create("aspectPreset", buildShow["aspectPreset"]!.DeepClone()),
            Tuple.Create("glbAssets", (JsonNode)JsonValue.Create(glbAssets.Count)),
            Tuple.Create("layout_verification", (JsonNode)layout),
        }));
        return new EngineeringExport(report, FSharpList<EngineeringArtifact>.Cons(new EngineeringArtifact("artifact.3d.build-show.html", "text/html;charset=utf-8", bytes), FSharpList<EngineeringArtifact>.Empty));
    }
}
