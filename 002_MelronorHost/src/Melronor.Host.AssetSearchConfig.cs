/*
 * Answers an asset search request from a JSON index and reads settings from environment variables.
 * searchAssets checks the query keys, normalizes the text and category, and keeps the assets that
 * AssetMatchFilter accepts. It then cuts one page from the matches, copies each asset with viewer
 * and file links added, and wraps the page in a fixed response envelope. configuredPositiveInt and
 * configuredBool return their fallback whenever a variable is missing or its value is out of range
 * or not recognized.
 */
using Melronor.Rt;
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostLibrary
{
  internal static string searchAssets(JsonObject index, HttpContext ctx)
  {
    IQueryCollection query = ctx.Request.Query;
    FSharpSet<string> allowedKeys = new FSharpSet<string>(new[] { "q", "category", "limit", "offset" });
    if (SeqModule.Exists<global::System.Collections.Generic.KeyValuePair<string, StringValues>>(new DisallowedMultiValueFilter(allowedKeys), query))
      throw new InvalidOperationException("INVALID_ASSET_QUERY");

    // Whitespace is trimmed both before and after the byte-order mark, so a mark with spaces on
    // either side is still removed.
    string text = query["q"].ToString().Trim().Trim('\uFEFF').Trim();
    string category = query["category"].ToString().Trim().Trim('\uFEFF').Trim();
    // Lengths are checked after trimming but before normalization, and any control character in
    // either value rejects the request.
    if (text.Length > 256 || category.Length > 128 || Regex.IsMatch(string.Concat(text, category), "[\\x00-\\x1F\\x7F]"))
      throw new InvalidOperationException("INVALID_ASSET_QUERY");

    int limit = ParseBoundedInt(query, "limit", 20, 1, 100);
    int offset = ParseBoundedInt(query, "offset", 0, 0, 10000);
    // Text is NFKC-folded and lowercased, runs of '-', '_' and '/' become spaces, and it is split
    // on whitespace with empty pieces dropped; "Oak_Chair--Tall" gives ["oak","chair","tall"].
    string[] tokens = ArrayModule.Filter<string>(NonEmptyStringPredicate.Instance,
      Regex.Split(Regex.Replace(text.Normalize(NormalizationForm.FormKC).ToLowerInvariant(), "[-_/]+", " "), "\\s+"));
    // The category gets the same folding but stays one string rather than tokens.
    string categoryText = Regex.Replace(category.Normalize(NormalizationForm.FormKC).ToLowerInvariant(), "[-_/]+", " ");
    FSharpFunc<JsonNode, FSharpFunc<string, string>> fieldSelector = AssetFieldSelector.Instance;
    JsonArray assets = ((JsonNode)index)["assets"].AsArray();
    FSharpFunc<JsonNode, bool> matchFilter = new AssetMatchFilter(tokens, categoryText, fieldSelector);
    JsonNode[] matches = assets.Where(node => matchFilter.Invoke(node)).ToArray();

    string baseUrl = ctx.Request.Path.StartsWithSegments(new PathString("/library")) ? "/library/" : "/ui/library/";
    // Start is capped at the match count; with offset 50 and 30 matches the page is empty.
    int start = offset < matches.Length ? offset : matches.Length;
    JsonNode[] page = matches.Skip(start).Take(limit).ToArray();

    JsonArray items = new JsonArray();
    (string Name, string Key)[] linkFields = { ("metadata", "metadata"), ("glb", "glb"), ("archive", "archive") };
    foreach (JsonNode asset in page)
    {
      // Each page item is a deep copy, so adding "links" leaves the shared index unchanged.
      JsonObject item = asset.DeepClone().AsObject();
      JsonObject links = new JsonObject();
      // Only the id is URI-escaped; the stored file paths below are appended as they are.
      links["viewer"] = JsonValue.Create(string.Concat(baseUrl, "?model=", Uri.EscapeDataString(GetJsonString(asset, "id"))));
      foreach ((string name, string key) in linkFields)
        links[name] = JsonValue.Create(string.Concat(baseUrl, asset[key]["path"].GetValue<string>()));
      item["links"] = links;
      items.Add(item);
    }

    JsonObject result = new JsonObject();
    result["schema"] = JsonValue.Create("lib3d-open-asset-search/1");
    result["scope"] = JsonValue.Create("DISPLAY_PREVIEW");
    result["authenticationRequired"] = JsonValue.Create(false);
    // These nodes are cloned because a JsonNode can belong to only one parent.
    foreach (string key in new[] { "providerId", "releaseVersion" })
      result[key] = ((JsonNode)index)[key].DeepClone();
    result["coordinateProfile"] = JsonValue.Create("lib3d-world/1");
    JsonObject units = new JsonObject();
    units["length"] = JsonValue.Create("m");
    units["angle"] = JsonValue.Create("rad");
    result["units"] = units;
    result["upAxis"] = JsonValue.Create("Y");
    JsonObject queryInfo = new JsonObject();
    queryInfo["q"] = JsonValue.Create(text);
    queryInfo["category"] = JsonValue.Create(category);
    queryInfo["limit"] = JsonValue.Create(limit);
    queryInfo["offset"] = JsonValue.Create(offset);
    result["query"] = queryInfo;
    result["total"] = JsonValue.Create(matches.Length);
    result["returned"] = JsonValue.Create(page.Length);
    // With 45 matches, offset 0 and limit 20, nextOffset is 20; at offset 40 the page holds 5, so
    // nextOffset is null.
    result["nextOffset"] = offset + page.Length < matches.Length ? JsonValue.Create(offset + page.Length) : null;
    result["items"] = items;
    return result.ToJsonString((global::System.Text.Json.JsonSerializerOptions)null);
  }

  internal static int configuredPositiveInt(string name, int fallback, int maximum)
  {
    string raw = global::System.Environment.GetEnvironmentVariable(name);
    if (string.IsNullOrWhiteSpace(raw)) return fallback;
    int parsed;
    // The fallback is returned as given; only a parsed value must lie in 1..maximum.
    if (int.TryParse(raw.Trim(), out parsed) && parsed >= 1 && parsed <= maximum) return parsed;
    return fallback;
  }

  internal static bool configuredBool(string name, bool fallback)
  {
    string raw = global::System.Environment.GetEnvironmentVariable(name);
    if (string.IsNullOrWhiteSpace(raw)) return fallback;
    // Matching ignores case and surrounding spaces; any spelling not listed falls back.
    string value = raw.Trim().ToLowerInvariant();
    if (string.Equals(value, "1") || string.Equals(value, "true") || string.Equals(value, "yes")) return true;
    if (string.Equals(value, "0") || string.Equals(value, "false") || string.Equals(value, "no")) return false;
    return fallback;
  }
}
