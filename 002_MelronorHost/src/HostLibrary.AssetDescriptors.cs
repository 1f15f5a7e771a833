/*
 * Builds JSON answers for a 3D asset library: a status summary, per-asset descriptors and maps of
 * download links. It also has helpers that turn optional fields of a JSON argument object into F#
 * Result values, and one that normalizes a library id. trySummary checks the library root
 * directory and reads a bundle result from bundleCache only if it has already been computed.
 * buildAssetLinks joins a resolved download prefix with paths that it looks up in the bundle's
 * assetsByPath. In each field helper, a missing object, missing key or JSON null gives the
 * fallback, and a wrong JSON kind gives an error message that names the key.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        /// <summary>
        /// Always returns the scope, libraryUrl and mcpTools entries, then adds status, and a code
        /// when the library is unavailable.
        /// </summary>
        public static JsonObject trySummary()
        {
            JsonNodeOptions? c = null;
            var a = resolvePublicOrigin() + "/ui/library/";

            var b = new JsonObject(c)
            {
                ["scope"] = JsonValue.Create("DISPLAY_PREVIEW", c),
                ["libraryUrl"] = JsonValue.Create(a, c),
                ["mcpTools"] = ListToolNames(null)
            };

            var d = resolveRoot();
            var root = new DirectoryInfo(d);

            // A missing root and a root that is a reparse point (such as a symbolic link or
            // junction) both count as not installed.
            var shouldReturnEarly = true;
            if (root.Exists)
            {
                var attrs = root.Attributes;
                if (!attrs.HasFlag(FileAttributes.ReparsePoint))
                {
                    shouldReturnEarly = false;
                }
            }

            if (shouldReturnEarly)
            {
                b["status"] = JsonValue.Create("UNAVAILABLE", c);
                b["code"] = JsonValue.Create("LIBRARY_PACKAGE_NOT_INSTALLED", c);
                return b;
            }

            // Only a Lazy whose value already exists is read, so building a summary never starts
            // the bundle work. If there is no cache entry or the value is not yet computed, the
            // status is VERIFYING.
            if (bundleCache.TryGetValue(d, out Lazy<FSharpResult<Bundle, string>> lazyBundle) && lazyBundle.IsValueCreated)
            {
                var bundleResult = lazyBundle.Value;
                // A bundle that failed to load is reported with the same code as a missing
                // directory.
                if (bundleResult.IsError)
                {
                    b["status"] = JsonValue.Create("UNAVAILABLE", c);
                    b["code"] = JsonValue.Create("LIBRARY_PACKAGE_NOT_INSTALLED", c);
                    return b;
                }
                else
                {
                    return buildReadyLibrarySummary(b, bundleResult, null);
                }
            }
            else
            {
                b["status"] = JsonValue.Create("VERIFYING", c);
                return b;
            }
        }

        /// <summary>
        /// The hash is sent with a "sha256:" prefix, so an asset hash of "ab12" becomes
        /// "sha256:ab12".
        /// </summary>
        internal static JsonObject buildAssetDescriptor(Asset asset)
        {
            JsonNodeOptions? b = null;

            var a = new JsonObject(b)
            {
                ["path"] = JsonValue.Create(asset.relativePath, b),
                ["bytes"] = JsonValue.Create(asset.length, b),
                ["sha256"] = JsonValue.Create("sha256:" + asset.sha256, b)
            };

            return a;
        }

        /// <summary>
        /// The environment variable overrides the caller's prefix only if it is an absolute http or
        /// https URI with no query, fragment or user info. Anything else, including a blank value,
        /// returns the fallback unchanged and unnormalized.
        /// </summary>
        internal static string resolveAssetDownloadPrefix(string fallbackBasePrefix)
        {
            var d = Environment.GetEnvironmentVariable("MELRONOR_LIBRARY_CDN_BASE_URL");

            if (string.IsNullOrWhiteSpace(d))
            {
                return fallbackBasePrefix;
            }

            // Trailing slashes are removed and exactly one is added back, so a value ending in
            // "//" yields a prefix ending in a single "/".
            var e = d.Trim().TrimEnd('/');

            if (Uri.TryCreate(e, UriKind.Absolute, out Uri absoluteUri))
            {
                if ((absoluteUri.Scheme.Equals("https") || absoluteUri.Scheme.Equals("http")) && 
                    string.IsNullOrEmpty(absoluteUri.Query) && 
                    string.IsNullOrEmpty(absoluteUri.Fragment) && 
                    string.IsNullOrEmpty(absoluteUri.UserInfo))
                {
                    return e + "/";
                }
            }

            return fallbackBasePrefix;
        }

        /// <summary>
        /// A link is added only when the bundle contains the path. The "?v=" hash changes the URL
        /// whenever the asset content changes.
        /// </summary>
        internal static void AddAssetLink(Bundle release, string downloadPrefix, JsonObject links, string key, string relative)
        {
            if (release.assetsByPath.TryGetValue(relative, out Asset asset))
            {
                links[key] = downloadPrefix + relative + "?v=" + asset.sha256;
            }
        }

        internal static JsonObject buildAssetLinks(string basePrefix, Bundle release, string id)
        {
            var downloadPrefix = HostLibrary.resolveAssetDownloadPrefix(basePrefix);
            var links = new JsonObject();
            // The viewer link uses the plain base prefix, not the download prefix, and is the only
            // place where the id is URI-escaped; the asset paths below insert it as is.
            links["viewer"] = basePrefix + "?model=" + Uri.EscapeDataString(id);

            HostLibrary.AddAssetLink(release, downloadPrefix, links, "metadata", $"open-assets/{id}/metadata.json");
            HostLibrary.AddAssetLink(release, downloadPrefix, links, "glb", $"open-assets/{id}/model.glb");
            HostLibrary.AddAssetLink(release, downloadPrefix, links, "archive", $"open-assets/{id}/asset.zip");

            // The ds2 path comes from tryResolveModelDs2Asset, which gets the catalog entry for
            // the id (None if absent). A null result means there is no ds2 asset and no link is
            // added.
            var ds2Relative = HostLibrary.tryResolveModelDs2Asset(release.catalogById.TryFind(id), release.assetsByPath, id);
            if (ds2Relative != null)
            {
                var tuple = ds2Relative.Value;
                links["ds2"] = downloadPrefix + tuple.Item1 + "?v=" + tuple.Item2.sha256;
            }

            HostLibrary.AddAssetLink(release, downloadPrefix, links, "source", $"kit/models/{id}.mjs");
            // These two links are added without checking the bundle and without a version query.
            links["aasx"] = downloadPrefix + $"aasx/models/{id}.aasx";
            links["ds2V2"] = downloadPrefix + $"dsl/models/{id}.v2.ds2";

            return links;
        }

        internal static FSharpResult<FSharpOption<string>, string> tryExtractStringField(FSharpOption<JsonObject> pOpt, string key)
        {
            // An F# None arrives here as null, so a missing argument object gives Ok None.
            if (pOpt == null)
            {
                return FSharpResult<FSharpOption<string>, string>.NewOk(null);
            }

            var p = pOpt.Value;

            if (!p.ContainsKey(key) || p[key] == null)
            {
                return FSharpResult<FSharpOption<string>, string>.NewOk(null);
            }

            if (p[key].GetValueKind() != JsonValueKind.String)
            {
                return FSharpResult<FSharpOption<string>, string>.NewError(
                    $"Argument '{key}' must be a string."
                );
            }

            // Whitespace is trimmed, then byte order marks, then whitespace again. A value of a
            // space, a BOM, "abc" and a space therefore becomes "abc". A value that trims to empty
            // still returns Ok Some("").
            var value = p[key].GetValue<string>().Trim().Trim('\uFEFF').Trim();
            return FSharpResult<FSharpOption<string>, string>.NewOk(FSharpOption<string>.Some(value));
        }

        /// <summary>
        /// Strict range check: for minimum 1 and maximum 100, 0 and 101 are both errors.
        /// </summary>
        internal static FSharpResult<int, string> tryExtractIntField(FSharpOption<JsonObject> pOpt, string key, int fallback, int minimum, int maximum)
        {
            if (pOpt == null)
            {
                return FSharpResult<int, string>.NewOk(fallback);
            }

            var p = pOpt.Value;

            if (!p.ContainsKey(key) || p[key] == null)
            {
                return FSharpResult<int, string>.NewOk(fallback);
            }

            if (p[key].GetValueKind() != JsonValueKind.Number)
            {
                return FSharpResult<int, string>.NewError(
                    $"Argument '{key}' must be an integer in {minimum}..{maximum}."
                );
            }

            // GetValue<int> throws for numbers that are not an exact int, such as 2.5 or 1e12. The
            // catch reports them with the same message as a non-number.
            try
            {
                var value = p[key].GetValue<int>();
                if (value < minimum || value > maximum)
                {
                    return FSharpResult<int, string>.NewError(
                        $"Argument '{key}' must be in {minimum}..{maximum}."
                    );
                }
                return FSharpResult<int, string>.NewOk(value);
            }
            catch (Exception)
            {
                return FSharpResult<int, string>.NewError(
                    $"Argument '{key}' must be an integer in {minimum}..{maximum}."
                );
            }
        }

        /// <summary>
        /// Unlike tryExtractIntField, values above maximum are clamped rather than rejected. For
        /// minimum 1 and maximum 100, 500 gives Ok 100, while 0 gives an error.
        /// </summary>
        internal static FSharpResult<int, string> tryExtractClampedIntField(FSharpOption<JsonObject> pOpt, string key, int fallback, int minimum, int maximum)
        {
            if (pOpt == null)
            {
                return FSharpResult<int, string>.NewOk(fallback);
            }

            var p = pOpt.Value;

            if (!p.ContainsKey(key) || p[key] == null)
            {
                return FSharpResult<int, string>.NewOk(fallback);
            }

            if (p[key].GetValueKind() != JsonValueKind.Number)
            {
                return FSharpResult<int, string>.NewError(
                    $"Argument '{key}' must be an integer in {minimum}..{maximum}."
                );
            }

            try
            {
                var value = p[key].GetValue<int>();
                if (value < minimum)
                {
                    return FSharpResult<int, string>.NewError(
                        $"Argument '{key}' must be at least {minimum}."
                    );
                }
                return FSharpResult<int, string>.NewOk(value < maximum ? value : maximum);
            }
            catch (Exception)
            {
                return FSharpResult<int, string>.NewError(
                    $"Argument '{key}' must be an integer in {minimum}..{maximum}."
                );
            }
        }

        internal static FSharpResult<bool, string> tryExtractBoolField(FSharpOption<JsonObject> pOpt, string key, bool fallback)
        {
            if (pOpt == null)
            {
                return FSharpResult<bool, string>.NewOk(fallback);
            }

            var p = pOpt.Value;

            if (!p.ContainsKey(key) || p[key] == null)
            {
                return FSharpResult<bool, string>.NewOk(fallback);
            }

            // Only the JSON literals true and false are accepted. The string "true" and the
            // numbers 0 and 1 are errors.
            switch (p[key].GetValueKind())
            {
                case JsonValueKind.True:
                    return FSharpResult<bool, string>.NewOk(true);
                case JsonValueKind.False:
                    return FSharpResult<bool, string>.NewOk(false);
                default:
                    return FSharpResult<bool, string>.NewError(
                        $"Argument '{key}' must be a boolean."
                    );
            }
        }

        /// <summary>
        /// Reads only the value of the first tuple; an empty list makes the indexer throw. The text
        /// is lowercased and backslashes become slashes, then at most one known prefix and one
        /// known extension are removed, in the order written. For example, "Assets\Pump-01.GLB"
        /// becomes "assets/pump-01.glb", then "pump-01.glb", then "pump-01".
        /// </summary>
        internal static FSharpResult<string, Tuple<string, string>> NormalizeLibraryId(FSharpList<Tuple<string, string>> foundVals, Unit unitVar)
        {
            var a = foundVals;
            var c = a[0].Item2.ToLowerInvariant().Replace('\\', '/');
            string d;
            // Prefixes are matched only at the very start, before the outer slashes are trimmed.
            // "/models/x" matches none and ends up as "models/x".
            if (c.StartsWith("open-assets/"))
            {
                d = c.Substring("open-assets/".Length);
            }
            else if (c.StartsWith("assets/"))
            {
                d = c.Substring("assets/".Length);
            }
            else if (c.StartsWith("library/"))
            {
                d = c.Substring("library/".Length);
            }
            else if (c.StartsWith("models/"))
            {
                d = c.Substring("models/".Length);
            }
            else
            {
                d = c;
            }

            string e;
            if (d.EndsWith(".glb"))
            {
                e = d.Substring(0, d.Length - 4);
            }
            else if (d.EndsWith(".gltf"))
            {
                e = d.Substring(0, d.Length - 5);
            }
            else if (d.EndsWith(".json"))
            {
                e = d.Substring(0, d.Length - 5);
            }
            else if (d.EndsWith(".ds2"))
            {
                e = d.Substring(0, d.Length - 4);
            }
            else
            {
                e = d;
            }

            // Trimming comes after the stripping, so an input such as "models/.glb" reduces to an
            // empty id and returns the missing-argument error tuple.
            var f = e.Trim('/');
            if (string.IsNullOrWhiteSpace(f))
            {
                var t = new Tuple<string, string>("HOST-E422_MISSING_REQUIRED_ARGUMENT", "Missing required argument 'id' for public 3D library lookup.");
                return FSharpResult<string, Tuple<string, string>>.NewError(t);
            }

            return FSharpResult<string, Tuple<string, string>>.NewOk(f);
        }
    }
}
