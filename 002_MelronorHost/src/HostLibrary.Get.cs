namespace Melronor.Host;

using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

public static partial class HostLibrary {
  /// <summary>
  /// melronor.library.get: the catalog record of one public 3D library asset (payload "id") in the
  /// requested view (summary | kinematics | full, default full; FillAssetManifest), with its
  /// canonical id, download links and the view's parts of the asset metadata. No id gives the
  /// starter asset and an unknown id the closest match (ResolveFallbackAsset), both marked
  /// fallback=true. With includeDs2Source (default true for full only) the asset's DS2 model
  /// source is added as "ds2Source" (the sewing v2 model first, else the catalog's model DS2).
  /// </summary>
  public static FSharpResult<JsonObject, Tuple<string, string>> mcpGet(FSharpOption<JsonObject> payloadOpt) {
    static FSharpResult<JsonObject, Tuple<string, string>> Fail(string code, string message) =>
      FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));

    FSharpResult<string, Tuple<string, string>> assetIdResult = extractAssetId(payloadOpt);
    FSharpResult<FSharpOption<string>, string> viewResult = tryExtractStringField(payloadOpt, "view");
    if (viewResult.IsError) {
      return Fail("INVALID_ASSET_QUERY", viewResult.ErrorValue);
    }
    string view = viewResult.ResultValue == null ? "full" : viewResult.ResultValue.Value.Trim().ToLowerInvariant();
    if (!string.Equals(view, "summary") && !string.Equals(view, "kinematics") && !string.Equals(view, "full")) {
      return Fail("INVALID_ASSET_QUERY", $"Unsupported view '{view}'. Choose one of: summary, kinematics, full.");
    }
    FSharpResult<bool, string> includeAlias = tryExtractBoolField(payloadOpt, "includeDs2", string.Equals(view, "full"));
    FSharpResult<bool, string> includeResult = includeAlias.IsError ? includeAlias : tryExtractBoolField(payloadOpt, "includeDs2Source", includeAlias.ResultValue);
    // No id at all asks for the starter asset; any other id error is the caller's.
    bool noId = assetIdResult.IsError && string.Equals(assetIdResult.ErrorValue.Item1, "HOST-E422_MISSING_REQUIRED_ARGUMENT");
    if (assetIdResult.IsError && !noId) {
      return Fail(assetIdResult.ErrorValue.Item1, assetIdResult.ErrorValue.Item2);
    }
    if (includeResult.IsError) {
      return Fail("INVALID_ASSET_QUERY", includeResult.ErrorValue);
    }
    string assetId = noId ? "" : assetIdResult.ResultValue;
    FSharpResult<Bundle, string> bundleResult = resolveCurrentBundle();
    if (bundleResult.IsError) {
      return Fail("LIBRARY_PACKAGE_NOT_INSTALLED", bundleResult.ErrorValue);
    }
    Bundle bundle = bundleResult.ResultValue;
    FSharpOption<Tuple<string, JsonObject, bool>> entry = noId ? null : tryResolveCanonicalCatalogId(bundle, assetId);
    string id;
    JsonObject catalog;
    FSharpOption<string> fallbackMessage = null;
    if (entry != null) {
      id = entry.Value.Item1;
      catalog = entry.Value.Item2;
    } else if (noId && bundle.catalogById.ContainsKey("b01-01-belt-conveyor")) {
      id = "b01-01-belt-conveyor";
      catalog = bundle.catalogById["b01-01-belt-conveyor"];
      fallbackMessage = FSharpOption<string>.Some("No asset id was given. Returned default starter asset 'b01-01-belt-conveyor'. Call melronor.library.search to inspect available asset IDs.");
    } else {
      FSharpOption<Tuple<string, JsonObject, bool, FSharpOption<string>>> fallback = ResolveFallbackAsset(assetId, bundle, null);
      if (fallback == null) {
        return Fail("LIBRARY_ASSET_NOT_FOUND", $"Public 3D library asset '{assetId}' was not found. Call melronor.library.search to inspect available asset IDs.");
      }
      id = fallback.Value.Item1;
      catalog = fallback.Value.Item2;
      fallbackMessage = fallback.Value.Item4;
    }
    var result = new JsonObject();
    FillAssetManifest(view, id, catalog, result, null);
    FSharpOption<Asset> metadataAsset = bundle.assetsByPath.TryFind("open-assets/" + id + "/metadata.json");
    if (metadataAsset != null && JsonNode.Parse(Utf8.GetString(metadataAsset.Value.Bytes)) is JsonObject metadata) {
      string[] keys = string.Equals(view, "summary") ? new[] { "sizeMeters", "joints", "ports" }
        : string.Equals(view, "kinematics") ? new[] { "sizeMeters", "joints", "ports", "initialState", "jointBindings" }
        : new[] { "sizeMeters", "joints", "ports", "initialState", "jointBindings", "nodes", "frames" };
      foreach (string key in keys) {
        if (metadata[key] is not null) result[key] = metadata[key].DeepClone();
      }
    }
    result["links"] = buildAssetLinks(string.Concat(resolvePublicOrigin(), "/ui/library/"), bundle, id);
    if (fallbackMessage != null) {
      result["fallback"] = JsonValue.Create(true);
      result["requestedId"] = JsonValue.Create(assetId);
      result["message"] = JsonValue.Create(fallbackMessage.Value);
    }
    if (includeResult.ResultValue) {
      FSharpOption<Asset> ds2Asset = tryResolveSewingV2Asset(FSharpOption<JsonObject>.Some(catalog), bundle.assetsByPath);
      if (ds2Asset == null) {
        FSharpOption<Tuple<string, Asset>> modelDs2 = tryResolveModelDs2Asset(FSharpOption<JsonObject>.Some(catalog), bundle.assetsByPath, id);
        ds2Asset = modelDs2 == null ? null : FSharpOption<Asset>.Some(modelDs2.Value.Item2);
      }
      result["ds2Source"] = ds2Asset == null ? null : JsonValue.Create(Utf8.GetString(ds2Asset.Value.Bytes));
    }
    return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
  }
}
