/*
 * Turns an MCP download request into a JSON descriptor for one public 3D library asset, or into an
 * error pair of code and message. mcpDownload first reads the asset id and format from the
 * payload, then takes one of two paths. For "aasx" and the DS2-v2 spellings it gathers the catalog
 * label and category, DS2 text, metadata, GLB and thumbnail from the current bundle, builds a
 * package with AasxPackageEngine, and hands the result to BuildDownloadDescriptor. Every other
 * format maps to a single bundle path, and the method builds the descriptor here, with a URL
 * versioned by the asset's sha256 and rights and notices copied from the asset's metadata. The
 * small helpers check query strings, origins and string list membership.
 */
namespace Melronor.Host;

using System;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

public static partial class HostLibrary {
  /// <summary>
  /// Every failure becomes an Error holding a (code, message) tuple, built through the local Fail.
  /// The asset id and format are both parsed before either is checked, so when both are bad the
  /// asset id error is the one reported.
  /// </summary>
  public static FSharpResult<JsonObject, Tuple<string, string>> mcpDownload(FSharpOption<JsonObject> payloadOpt) {
    static FSharpResult<JsonObject, Tuple<string, string>> Fail(string code, string message) =>
      FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));

    FSharpResult<string, Tuple<string, string>> assetIdResult = extractAssetId(payloadOpt);
    FSharpResult<FSharpOption<string>, string> formatResult = tryExtractStringField(payloadOpt, "format");
    if (assetIdResult.IsError) {
      return Fail(assetIdResult.ErrorValue.Item1, assetIdResult.ErrorValue.Item2);
    }
    if (formatResult.IsError) {
      return Fail("INVALID_ASSET_QUERY", formatResult.ErrorValue);
    }
    string assetId = assetIdResult.ResultValue;
    FSharpOption<string> formatOpt = formatResult.ResultValue;
    // A missing format defaults to "archive". Lowercasing makes matching case-insensitive, so
    // "GLB" is treated as "glb" and "DS2-V2" as "ds2-v2".
    string format = (formatOpt == null ? "archive" : formatOpt.Value).ToLowerInvariant();

    if (string.Equals(format, "aasx") || string.Equals(format, "ds2-v2") || string.Equals(format, "ds2v2")) {
      // "ds2-v2" and "ds2v2" count as textual, while "aasx" is binary.
      bool textual = !string.Equals(format, "aasx");
      // If the caller gives no inlineText, it defaults to the textual flag: true for ds2-v2 and
      // false for aasx.
      FSharpResult<bool, string> aasxInlineResult = tryExtractBoolField(payloadOpt, "inlineText", textual);
      if (aasxInlineResult.IsError) {
        return Fail("INVALID_ASSET_QUERY", aasxInlineResult.ErrorValue);
      }
      if (aasxInlineResult.ResultValue && !textual) {
        return Fail("BINARY_INLINE_UNSUPPORTED", $"Binary format '{format}' is never inlined into MCP text context; fetch the immutable 'url' or 'aasxBase64' and verify 'sha256'.");
      }
      bool aasxInlineText = aasxInlineResult.ResultValue;
      FSharpResult<Bundle, string> aasxBundleResult = resolveCurrentBundle();
      if (aasxBundleResult.IsError) {
        return Fail("LIBRARY_PACKAGE_NOT_INSTALLED", aasxBundleResult.ErrorValue);
      }
      Bundle aasxBundle = aasxBundleResult.ResultValue;
      // Item1 is the canonical id, and every bundle path below is built from it. Item2 is the
      // catalog entry that supplies the label and category.
      FSharpOption<Tuple<string, JsonObject, bool>> aasxEntry = tryResolveCanonicalCatalogId(aasxBundle, assetId);
      if (aasxEntry == null) {
        return Fail("LIBRARY_ASSET_NOT_FOUND", $"Public 3D library asset '{assetId}' was not found. Call melronor.library.search to inspect available asset IDs.");
      }
      string id = aasxEntry.Value.Item1;
      JsonObject catalog = aasxEntry.Value.Item2;
      try {
        string viewerBase = string.Concat(resolvePublicOrigin(), "/ui/library/");
        string downloadPrefix = resolveAssetDownloadPrefix(viewerBase);

        string label;
        try {
          // Falls back to the id when the label is missing or GetValue throws, for example when
          // the label is not a JSON string. Category falls back to "general" in the same way.
          label = catalog["label"] == null ? id : catalog["label"].GetValue<string>();
        } catch (Exception) {
          label = id;
        }

        string category;
        try {
          category = catalog["category"] == null ? "general" : catalog["category"].GetValue<string>();
        } catch (Exception) {
          category = "general";
        }

        // DS2 text comes from the sewing-V2 resolver first and from the model DS2 resolver second.
        // If neither finds an asset, ds2Text stays none and the package is built without it.
        FSharpOption<Asset> ds2Asset = tryResolveSewingV2Asset(FSharpOption<JsonObject>.Some(catalog), aasxBundle.assetsByPath);
        if (ds2Asset == null) {
          FSharpOption<Tuple<string, Asset>> modelDs2 = tryResolveModelDs2Asset(FSharpOption<JsonObject>.Some(catalog), aasxBundle.assetsByPath, id);
          ds2Asset = modelDs2 == null ? null : FSharpOption<Asset>.Some(modelDs2.Value.Item2);
        }
        FSharpOption<string> ds2Text = ds2Asset == null ? null : FSharpOption<string>.Some(Utf8.GetString(ds2Asset.Value.Bytes));

        FSharpOption<Asset> metadataAsset = aasxBundle.assetsByPath.TryFind(string.Concat("open-assets/", id, "/metadata.json"));
        FSharpOption<string> metadataText = metadataAsset == null ? null : FSharpOption<string>.Some(Utf8.GetString(metadataAsset.Value.Bytes));

        FSharpOption<Asset> glbAsset = aasxBundle.assetsByPath.TryFind(string.Concat("open-assets/", id, "/model.glb"));
        FSharpOption<byte[]> glbBytes = glbAsset == null ? null : FSharpOption<byte[]>.Some(glbAsset.Value.Bytes);

        // The thumbnail is looked up in assetsByRelativePath under the bare id, unlike the
        // metadata and GLB lookups above, which use full "open-assets/<id>/..." keys in
        // assetsByPath.
        FSharpOption<Asset> thumbnailAsset = aasxBundle.assetsByRelativePath.TryFind(id);
        FSharpOption<byte[]> thumbnailBytes = thumbnailAsset == null ? null : FSharpOption<byte[]>.Some(thumbnailAsset.Value.Bytes);

        FSharpResult<Tuple<byte[], string, string>, Tuple<string, string>> aasx =
          AasxPackageEngine.buildLib3dEquipmentAasxWithThumbnail(id, label, category, ds2Text, metadataText, glbBytes, thumbnailBytes);
        // A package build error keeps its own code and message.
        if (aasx.IsError) {
          return Fail(aasx.ErrorValue.Item1, aasx.ErrorValue.Item2);
        }
        return BuildDownloadDescriptor(format, aasxInlineText, id, viewerBase, downloadPrefix, glbBytes, aasx, null);
      } catch (Exception) {
        return Fail("BUNDLE_HASH_MISMATCH", "Verified public 3D library asset hash changed on disk.");
      }
    }

    // Maps each accepted spelling to a canonical format name, a path template and a text flag. For
    // example, "zip" gives ("archive", ".../asset.zip", false) and "mjs" gives ("source",
    // "kit/models/<id>.mjs", true). Any other spelling gives null.
    Tuple<string, string, bool> spec = format switch {
      "" or "archive" or "zip" => new Tuple<string, string, bool>("archive", string.Concat("open-assets/", assetId, "/asset.zip"), false),
      "glb" => new Tuple<string, string, bool>("glb", string.Concat("open-assets/", assetId, "/model.glb"), false),
      "ds2" => new Tuple<string, string, bool>("ds2", string.Concat("dsl/models/", assetId, ".ds2"), true),
      "source" or "mjs" => new Tuple<string, string, bool>("source", string.Concat("kit/models/", assetId, ".mjs"), true),
      "metadata" => new Tuple<string, string, bool>("metadata", string.Concat("open-assets/", assetId, "/metadata.json"), true),
      _ => null
    };
    if (spec == null) {
      return Fail("INVALID_DOWNLOAD_FORMAT", $"Unsupported download format '{format}'. Choose one of: glb, archive, ds2, ds2-v2, aasx, source, metadata.");
    }
    bool isText = spec.Item3;
    string formatName = spec.Item1;
    // Inline defaults to true only for ds2. For the other text formats (source and metadata), the
    // caller must ask for it explicitly.
    FSharpResult<bool, string> inlineResult = tryExtractBoolField(payloadOpt, "inlineText", string.Equals(formatName, "ds2"));
    if (inlineResult.IsError) {
      return Fail("INVALID_ASSET_QUERY", inlineResult.ErrorValue);
    }
    // Only archive and glb reach this check as binary formats. Asking to inline either of them is
    // an error.
    if (inlineResult.ResultValue && !isText) {
      return Fail("BINARY_INLINE_UNSUPPORTED", $"Binary format '{formatName}' is never inlined into MCP text context; fetch the immutable 'url' and verify 'sha256'.");
    }
    bool inlineText = inlineResult.ResultValue;
    FSharpResult<Bundle, string> bundleResult = resolveCurrentBundle();
    if (bundleResult.IsError) {
      return Fail("LIBRARY_PACKAGE_NOT_INSTALLED", bundleResult.ErrorValue);
    }
    Bundle bundle = bundleResult.ResultValue;
    FSharpOption<Tuple<string, JsonObject, bool>> entry = tryResolveCanonicalCatalogId(bundle, assetId);
    if (entry == null) {
      return Fail("LIBRARY_ASSET_NOT_FOUND", $"Public 3D library asset '{assetId}' was not found. Call melronor.library.search to inspect available asset IDs.");
    }
    string canonicalId = entry.Value.Item1;

    // The path is rebuilt from the canonical id, not the id the caller sent. Only "metadata" can
    // reach the default arm, because unknown formats were rejected above. For example, format
    // "mjs" with canonical id "x" gives "kit/models/x.mjs".
    string defaultPath = format switch {
      "" or "archive" or "zip" => string.Concat("open-assets/", canonicalId, "/asset.zip"),
      "glb" => string.Concat("open-assets/", canonicalId, "/model.glb"),
      "ds2" => string.Concat("dsl/models/", canonicalId, ".ds2"),
      "source" or "mjs" => string.Concat("kit/models/", canonicalId, ".mjs"),
      _ => string.Concat("open-assets/", canonicalId, "/metadata.json")
    };

    string path;
    // A ds2 file may sit at a path named by the catalog entry. The resolver's path wins when it
    // finds one; otherwise the conventional dsl/models path is used.
    if (string.Equals(formatName, "ds2")) {
      FSharpOption<Tuple<string, Asset>> resolved = tryResolveModelDs2Asset(bundle.catalogById.TryFind(canonicalId), bundle.assetsByPath, canonicalId);
      path = resolved == null ? defaultPath : resolved.Value.Item1;
    } else {
      path = defaultPath;
    }

    FSharpOption<Asset> assetOpt = bundle.assetsByPath.TryFind(path);
    if (assetOpt == null) {
      return Fail("LIBRARY_ASSET_NOT_FOUND", $"Requested format '{formatName}' ('{path}') is not included in this library release.");
    }
    Asset asset = assetOpt.Value;
    try {
      string viewerBase = string.Concat(resolvePublicOrigin(), "/ui/library/");
      string downloadPrefix = resolveAssetDownloadPrefix(viewerBase);

      FSharpOption<string> content;
      // Content is inlined only when requested and when the asset is at most 1,000,000 bytes. A
      // 2,000,000-byte ds2 with inlineText true gets no "content" field and no error. In that case
      // the asset is instead checked with VerifyUnchanged, and a throw there ends in the catch
      // below.
      if (inlineText && asset.length <= 1000000L) {
        content = FSharpOption<string>.Some(Utf8.GetString(asset.Bytes));
      } else {
        asset.VerifyUnchanged();
        content = null;
      }

      JsonObject descriptor = new JsonObject();
      descriptor["schema"] = JsonValue.Create("lib3d-open-asset-download/1");
      descriptor["scope"] = JsonValue.Create("DISPLAY_PREVIEW");
      descriptor["physicalExecution"] = JsonValue.Create("NOT_RUN");
      descriptor["id"] = JsonValue.Create(canonicalId);
      descriptor["format"] = JsonValue.Create(formatName);
      descriptor["path"] = JsonValue.Create(path);
      descriptor["contentType"] = JsonValue.Create(asset.contentType2);
      // The sha256 query value ties the URL to this exact content. The "sha256" field below
      // carries the same hash with a "sha256:" prefix.
      descriptor["url"] = JsonValue.Create(string.Concat(downloadPrefix, path, "?v=", asset.sha256));
      descriptor["viewerUrl"] = JsonValue.Create(string.Concat(viewerBase, "?model=", Uri.EscapeDataString(canonicalId)));
      descriptor["bytes"] = JsonValue.Create(asset.length);
      descriptor["sha256"] = JsonValue.Create(string.Concat("sha256:", asset.sha256));
      descriptor["authenticationRequired"] = JsonValue.Create(false);

      FSharpOption<Asset> metadataAsset = bundle.assetsByPath.TryFind(string.Concat("open-assets/", canonicalId, "/metadata.json"));
      if (metadataAsset != null) {
        // Metadata that is not valid JSON, or not a JSON object, throws here and is reported as
        // BUNDLE_HASH_MISMATCH.
        JsonObject metadata = JsonNode.Parse(Utf8.GetString(metadataAsset.Value.Bytes)).AsObject();
        if (metadata["rights"] != null) {
          // DeepClone is required because a System.Text.Json node can have only one parent.
          // Attaching the metadata's node directly would throw.
          descriptor["rights"] = metadata["rights"].DeepClone();
        }
        if (metadata["downloads"] != null && metadata["downloads"]["licenses"] != null) {
          descriptor["accompanyingNotices"] = metadata["downloads"]["licenses"].DeepClone();
        }
        if (metadata["source"] != null) {
          descriptor["source"] = metadata["source"].DeepClone();
        }
      }

      // Only the archive note states what the archive contains. Every other format gets the
      // generic instruction to retain license files.
      descriptor["note"] = JsonValue.Create(string.Equals(formatName, "archive")
        ? "The archive contains the GLB, metadata, original model/DS2 source and required license notices."
        : "Retain the accompanying license/notice files when storing, converting or redistributing this representation.");

      if (content != null) {
        descriptor["content"] = JsonValue.Create(content.Value);
      }
      return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(descriptor);
    } catch (Exception) {
      return Fail("BUNDLE_HASH_MISMATCH", "Verified public 3D library asset hash changed on disk.");
    }
  }

  /// <summary>
  /// Returns true only when the key is present with exactly one value. "?k=a&amp;k=b" gives false,
  /// and so does a missing key.
  /// </summary>
  internal static bool HasSingleQueryValue(IQueryCollection query, string key) {
    if (query.ContainsKey(key)) {
      return query[key].Count == 1;
    }
    return false;
  }

  internal static bool IsBareHttpOrigin(string value) {
    if (!Uri.TryCreate(value, UriKind.Absolute, out Uri uri)) {
      return false;
    }
    bool httpWithoutUser = (string.Equals(uri.Scheme, "http") || string.Equals(uri.Scheme, "https")) && string.Equals(uri.UserInfo, "");
    if (httpWithoutUser && string.Equals(uri.AbsolutePath, "/") && string.Equals(uri.Query, "") && string.Equals(uri.Fragment, "")) {
      return string.Equals(uri.GetLeftPart(UriPartial.Authority), value);
    }
    return false;
  }

  /// <summary>
  /// Linear scan of the F# list with an ordinal comparison, returning at the first match. The
  /// parameter e is not read. An empty list gives false.
  /// </summary>
  internal static bool ListContainsModel<T>(string modelVal, T e, FSharpList<string> xs1) {
    while (!xs1.IsEmpty) {
      if (string.Equals(modelVal, xs1.Head)) {
        return true;
      }
      xs1 = xs1.Tail;
    }
    return false;
  }

  /// <summary>
  /// Same scan as ListContainsModel under a different name. The comparison is ordinal and
  /// case-sensitive, so "Chair" does not match "chair".
  /// </summary>
  internal static bool ListContainsValue<T>(string value, T e, FSharpList<string> xs1) {
    while (!xs1.IsEmpty) {
      if (string.Equals(value, xs1.Head)) {
        return true;
      }
      xs1 = xs1.Tail;
    }
    return false;
  }
}
