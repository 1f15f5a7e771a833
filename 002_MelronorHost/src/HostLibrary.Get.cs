namespace Melronor.Host;

using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

public static partial class HostLibrary {
  /// <summary>
  /// melronor.library.get: the catalog record of one public 3D library asset (payload "id"), with
  /// its canonical id and download links; with includeDs2Source=true the asset's DS2 model source
  /// is added as "ds2Source" (the sewing v2 model first, else the catalog's model DS2).
  /// </summary>
  public static FSharpResult<JsonObject, Tuple<string, string>> mcpGet(FSharpOption<JsonObject> payloadOpt) {
    static FSharpResult<JsonObject, Tuple<string, string>> Fail(string code, string message) =>
      FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));

    FSharpResult<string, Tuple<string, string>> assetIdResult = extractAssetId(payloadOpt);
    FSharpResult<bool, string> includeResult = tryExtractBoolField(payloadOpt, "includeDs2Source", false);
    if (assetIdResult.IsError) {
      return Fail(assetIdResult.ErrorValue.Item1, assetIdResult.ErrorValue.Item2);
    }
    if (includeResult.IsError) {
      return Fail("INVALID_ASSET_QUERY", includeResult.ErrorValue);
    }
    string assetId = assetIdResult.ResultValue;
    FSharpResult<Bundle, string> bundleResult = resolveCurrentBundle();
    if (bundleResult.IsError) {
      return Fail("LIBRARY_PACKAGE_NOT_INSTALLED", bundleResult.ErrorValue);
    }
    Bundle bundle = bundleResult.ResultValue;
    FSharpOption<Tuple<string, JsonObject, bool>> entry = tryResolveCanonicalCatalogId(bundle, assetId);
    if (entry == null) {
      return Fail("LIBRARY_ASSET_NOT_FOUND", $"Public 3D library asset '{assetId}' was not found. Call melronor.library.search to inspect available asset IDs.");
    }
    string id = entry.Value.Item1;
    JsonObject catalog = entry.Value.Item2;
    var result = (JsonObject)catalog.DeepClone();
    result["id"] = JsonValue.Create(id);
    result["links"] = buildAssetLinks(string.Concat(resolvePublicOrigin(), "/ui/library/"), bundle, id);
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
