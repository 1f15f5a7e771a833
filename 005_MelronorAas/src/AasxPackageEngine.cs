/*
 * Provides shared helpers for writing AASX packages, plus a builder that assembles a sealed,
 * enriched SDF JSON document. The encoding, timestamp and JSON option properties read from
 * AasRepositoryHelpers.AasSharedData rather than keeping their own copies. The two settable option
 * properties write back into that holder. Text hashing and the JSON builder both turn CRLF into
 * LF, so digests and output text stay the same whichever line endings the input or platform uses.
 */
namespace Melronor.Aas;

using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;

public static partial class AasxPackageEngine
{
    internal static DateTimeOffset fixedZipTimestamp => AasRepositoryHelpers.AasSharedData.ZipEpochDate;

    /// <summary>
    /// Encoding that sha256Text uses to turn text into the bytes it hashes.
    /// </summary>
    internal static UTF8Encoding utf8NoBom => AasRepositoryHelpers.AasSharedData.Utf8NoBomCodec;

    internal static JsonSerializerOptions jsonIndentedOpts => AasRepositoryHelpers.AasSharedData.PackageJsonOptions;

    /// <summary>
    /// Assigning replaces the value held in AasSharedData itself, so any later read of
    /// PackageJsonOptionsDefault returns the new options.
    /// </summary>
    internal static JsonSerializerOptions JsonWorkingOpts
    {
        get => AasRepositoryHelpers.AasSharedData.PackageJsonOptionsDefault;
        set => AasRepositoryHelpers.AasSharedData.PackageJsonOptionsDefault = value;
    }

    internal static JsonSerializerOptions jsonCompactOpts => AasRepositoryHelpers.AasSharedData.CompactJsonOptions;

    /// <summary>
    /// Like JsonWorkingOpts, a set writes through to CompactJsonOptionsDefault in the shared
    /// holder.
    /// </summary>
    internal static JsonSerializerOptions JsonStorageOpts
    {
        get => AasRepositoryHelpers.AasSharedData.CompactJsonOptionsDefault;
        set => AasRepositoryHelpers.AasSharedData.CompactJsonOptionsDefault = value;
    }

    /// <summary>
    /// SHA-256 yields 32 bytes, so the result is "sha256:" followed by 64 hex digits; ToHexString
    /// gives uppercase, which ToLowerInvariant turns to lowercase.
    /// </summary>
    internal static string sha256Bytes(byte[] bytes) =>
        "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();

    /// <summary>
    /// Only CRLF pairs become LF, so "a\r\nb" and "a\nb" hash alike, but a lone CR is kept and
    /// "a\rb" hashes differently.
    /// </summary>
    internal static string sha256Text(string text) =>
        sha256Bytes(utf8NoBom.GetBytes(text.Replace("\r\n", "\n")));

    /// <summary>
    /// Null becomes the empty string, so callers can pass optional text without checking it first.
    /// </summary>
    internal static string normalizeLf(string? text) =>
        (text ?? "").Replace("\r\n", "\n");

    internal static string sanitizeXmlAttr(string? s)
    {
        if (s is null)
            return "";

        // Ampersand must be replaced first; otherwise the ampersands in entities added later would
        // be escaped again, turning "<" into "&amp;lt;".
        return s
            .Replace("&", "&amp;")
            .Replace("<", "&lt;")
            .Replace(">", "&gt;")
            .Replace("\"", "&quot;")
            .Replace("'", "&apos;");
    }

    /// <summary>
    /// The result depends entirely on makeScopedIdShort, called with the scope "Item".
    /// </summary>
    internal static string sanitizeIdShort(string raw) =>
        AasType2Model.makeScopedIdShort("Item", raw);

    internal static string buildFallbackSealedSdfJson(
        string src,
        SdfDocument sdf,
        ControlProjectIr ir)
    {
        // This metadata, computed from the source text, the parsed document and the scan period,
        // supplies every seal field and count written below.
        var meta = CoreEngine.buildEnrichedSdfMetadata(src, sdf, ir.ScanPeriodMs);
        var seal = new JsonObject
        {
            ["specId"] = JsonValue.Create(meta.Seal.SpecId),
            ["authoringSsot"] = JsonValue.Create(meta.Seal.AuthoringSsot),
            ["direction"] = JsonValue.Create(meta.Seal.Direction),
            ["readOnly"] = JsonValue.Create(meta.Seal.ReadOnly),
            ["directEditPolicy"] = JsonValue.Create(meta.Seal.DirectEditPolicy),
            ["generator"] = JsonValue.Create(meta.Seal.Generator),
            ["specVersion"] = JsonValue.Create(meta.Seal.SpecVersion),
            ["sourceSha256"] = JsonValue.Create(meta.Seal.SourceSha256),
            ["sourceDs2Sha256"] = JsonValue.Create(meta.Seal.SourceDs2Sha256),
            ["normalizedSourceSha256"] = JsonValue.Create(meta.Seal.NormalizedSourceSha256),
            ["canonicalDs2Sha256"] = JsonValue.Create(meta.Seal.CanonicalDs2Sha256),
            ["sealDigest"] = JsonValue.Create(meta.Seal.SealDigest),
            ["sealHash"] = JsonValue.Create(meta.Seal.SealHash),
        };
        var layerMap = new JsonObject
        {
            ["L0_CoreAst"] = new JsonObject
            {
                ["totalSystems"] = JsonValue.Create(meta.TotalSystems),
                ["totalFlows"] = JsonValue.Create(meta.TotalFlows),
                ["totalWorks"] = JsonValue.Create(meta.TotalWorks),
                ["totalCausalLinks"] = JsonValue.Create(meta.TotalCausalLinks),
                ["totalMutexes"] = JsonValue.Create(meta.TotalMutexes),
                ["totalZoneMutexes"] = JsonValue.Create(meta.TotalZoneMutexes),
                ["minted4IdCount"] = JsonValue.Create(meta.Minted4IdCount),
            },
        };
        var l1 = new JsonObject
        {
            ["minted4IdCount"] = JsonValue.Create(meta.Minted4IdCount),
        };
        // Each layer is published under two names. A JsonNode can have only one parent, so the
        // second entry must be a DeepClone; adding l1 itself twice would throw.
        layerMap["L1_IdentityAndIoMinting"] = l1;
        layerMap["L1_IdentityAndLineage"] = (JsonObject)l1.DeepClone();
        var l2 = new JsonObject
        {
            ["pinnedWorkSlots"] = JsonValue.Create(meta.PinnedWorkSlots),
            ["pinnedEdgeSlots"] = JsonValue.Create(meta.PinnedEdgeSlots),
            ["spscCmdRingCapacity"] = JsonValue.Create(meta.SpscCmdRingCapacity),
            ["spscEventRingCapacity"] = JsonValue.Create(meta.SpscEventRingCapacity),
            ["estimatedPinnedHeapBytes"] = JsonValue.Create(meta.EstimatedPinnedHeapBytes),
        };
        layerMap["L2_TopologyAndTimingEnvelope"] = l2;
        layerMap["L2_RtZeroAllocSizing"] = (JsonObject)l2.DeepClone();
        var l3 = new JsonObject
        {
            ["omegaBaseline"] = JsonValue.Create(meta.L3OmegaBaseline),
            ["phiBaseline"] = JsonValue.Create(meta.L3PhiBaseline),
            ["watchdogFormula"] = JsonValue.Create(meta.L3WatchdogFormula),
        };
        layerMap["L3_EvdazaOmegaFieldIntelligence"] = l3;
        layerMap["L3_EvdazaOmegaBaseline"] = (JsonObject)l3.DeepClone();
        var l4 = new JsonObject
        {
            ["spatialSyncSpec"] = JsonValue.Create(meta.L4SpatialSyncSpec),
            ["aasRepoSpec"] = JsonValue.Create(meta.L4AasRepoSpec),
        };
        // Submodel ids keep the order of the metadata sequence.
        var submodels = new JsonArray();
        foreach (var m in meta.L4SubmodelIds)
            submodels.Add(JsonValue.Create(m));
        l4["submodelIds"] = submodels;
        layerMap["L4_Spatial3dAndAasTwin"] = l4;
        layerMap["L4_Spatial3dAndAas"] = (JsonObject)l4.DeepClone();
        var l5 = new JsonObject
        {
            ["schemaEvolutionPolicy"] = JsonValue.Create(meta.SchemaEvolutionPolicy),
        };
        var slots = new JsonArray();
        foreach (var s in meta.ReservedExtensionSlots)
            slots.Add(JsonValue.Create(s));
        l5["reservedExtensionSlots"] = slots;
        layerMap["L5_FutureExtensionSlots"] = l5;

        // systemCount comes from the parsed document, but workCount comes from the IR, so the two
        // counts come from different sources.
        var root = new JsonObject
        {
            ["$schema"] = JsonValue.Create(sdf.Schema),
            ["schemaVersion"] = JsonValue.Create("melronor-sdf/1.1"),
            ["specId"] = JsonValue.Create("MELRONOR-SDF-ENRICHED-1"),
            ["languageVersion"] = JsonValue.Create(sdf.LanguageVersion),
            ["projectName"] = JsonValue.Create(sdf.Project.Name),
            ["projectUid"] = JsonValue.Create(sdf.Project.Uid),
            ["systemCount"] = JsonValue.Create(sdf.Project.Systems.Length),
            ["workCount"] = JsonValue.Create(ir.Works.Length),
            ["platformSeal"] = seal,
            ["enrichmentLayers"] = layerMap,
            ["layers"] = (JsonObject)layerMap.DeepClone(),
        };

        // Indented output may use the platform newline, so CRLF is turned into LF and one trailing
        // newline is added, giving the same text on every platform.
        return root.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
    }
}
