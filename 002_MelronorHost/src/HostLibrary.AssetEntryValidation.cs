/*
 * Validates published library entries, finds the installed library and its cached bundle, and
 * resolves loosely typed catalog ids to catalog entries. tryGetOpenAssetForBuildShow loads the
 * bundle through resolveCurrentBundle, which picks a root with resolveRoot and shares one Lazy
 * load per root through bundleCache. It then calls tryResolveCanonicalCatalogId, which tries an
 * exact key, then a case-insensitive match, then FindCatalogEntry's code-prefix, id and token
 * searches. The entry validators compare a JSON entry's path, byte count and "sha256:"-prefixed
 * digest with the bundle's Asset record and pass each result to a guard. The file also builds a
 * Content-Security-Policy from a page's inline scripts and reads the public origin from the
 * environment.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        internal static FSharpFunc<string, int> IntFieldLookup(JsonNode node)
        {
            return new HostLibrary.IntFieldLookup2(node);
        }

        internal static FSharpFunc<string, JsonArray> ArrayFieldLookup(JsonNode node)
        {
            return new HostLibrary.ArrayFieldLookup2(node);
        }

        /// <summary>
        /// A valid identifier starts with a lowercase ASCII letter or digit, and every later
        /// character is a lowercase letter, a digit, '.', '_' or '-'. For example "abc.d-1" passes,
        /// while "Abc", "-a" and "" fail. A null value returns false without running the regex.
        /// </summary>
        internal static bool IsValidIdentifier(string value)
        {
            if (value is not null)
                return Regex.IsMatch(value, @"^[a-z0-9][a-z0-9._-]*$");
            return false;
        }

        internal static bool IsTripleArray(JsonNode node)
        {
            // The node must be a non-null JSON array of exactly three elements before its contents
            // are looked at. A null node, an object, a scalar or an array of any other length
            // returns false.
            if (node is not null && node.GetValueKind() == JsonValueKind.Array && (node.AsArray().Count == 3))
            {
                JsonArray values = node.AsArray();
                // The result is true only when NodeFiniteCheck accepts every one of the three
                // elements.
                return SeqModule.ForAll<JsonNode>(HostLibrary.NodeFiniteCheck.Instance, (IEnumerable<JsonNode>)values);
            }

            return false;
        }

        /// <summary>
        /// Checks a file entry against the bundle's asset table in two steps, and the path check
        /// comes first. The key must exist in files and the entry's "path" must equal expected.
        /// Only then are the pins compared: "sha256" must equal "sha256:" plus the asset's digest,
        /// and "bytes" must equal its length.
        /// </summary>
        internal static HostLibrary.Asset ValidateFileEntry(FSharpMap<string, HostLibrary.Asset> files, JsonNode node, string expected)
        {
            bool pathMatches;
            if (files.ContainsKey(expected))
                pathMatches = string.Equals(node["path"].GetValue<string>(), expected);
            else
                pathMatches = false;
            RequireOpenAssetIdentity(pathMatches);
            // This lookup is reached only after the path guard has been called with the
            // key-presence result.
            HostLibrary.Asset asset = files[expected];
            bool pinsMatch;
            if (string.Equals(node["sha256"].GetValue<string>(), "sha256:" + asset.sha256))
                pinsMatch = (node["bytes"].GetValue<long>() == asset.length);
            else
                pinsMatch = false;
            RequireOpenAssetIdentity(pinsMatch);
            return asset;
        }

        /// <summary>
        /// Linear, ordinal scan of an F# list that stops at the first equal head. The state
        /// argument is ignored, and an empty list returns false.
        /// </summary>
        internal static bool ContainsKind2<T>(string kind, T state, FSharpList<string> values)
        {
            while (!values.IsEmpty)
            {
                if (string.Equals(kind, values.Head))
                    return true;
                values = values.Tail;
            }
            return false;
        }

        /// <summary>
        /// Same scan as ContainsKind2: it returns true at the first element equal to value and
        /// false once the list runs out. The state argument is not read.
        /// </summary>
        internal static bool ContainsValue<T>(string value, T state, FSharpList<string> values)
        {
            while (!values.IsEmpty)
            {
                if (string.Equals(value, values.Head))
                    return true;
                values = values.Tail;
            }
            return false;
        }

        /// <summary>
        /// A false value throws InvalidOperationException, so callers pass the outcome of a
        /// comparison and continue only when it held.
        /// </summary>
        internal static void EnsureThumbnailPublished(bool value)
        {
            if (!value)
                throw new InvalidOperationException("Equipment thumbnail publication is incomplete or its source/image pins differ.");
        }

        internal static FSharpFunc<string, string> StringFieldLookup(JsonNode node)
        {
            return new HostLibrary.StringFieldLookup2(node);
        }

        internal static FSharpFunc<string, int> IntValueLookup(JsonNode node)
        {
            return new HostLibrary.IntValueLookup2(node);
        }

        /// <summary>
        /// Like ValidateFileEntry, but it also allows a null node and reports failures through
        /// EnsureThumbnailPublished. The byte count is compared before the digest, so a length
        /// mismatch skips reading "sha256".
        /// </summary>
        internal static HostLibrary.Asset ValidateAssetEntry(FSharpMap<string, HostLibrary.Asset> files, JsonNode value, string expected)
        {
            bool pathMatches;
            if (value is not null && files.ContainsKey(expected))
                pathMatches = string.Equals(value["path"].GetValue<string>(), expected);
            else
                pathMatches = false;
            // A null node or a missing key throws here, so the files[expected] lookup below only
            // runs for a key that exists.
            EnsureThumbnailPublished(pathMatches);
            HostLibrary.Asset asset = files[expected];
            bool pinsMatch;
            if (value["bytes"].GetValue<long>() == asset.length)
                pinsMatch = string.Equals(value["sha256"].GetValue<string>(), "sha256:" + asset.sha256);
            else
                pinsMatch = false;
            EnsureThumbnailPublished(pinsMatch);
            return asset;
        }

        /// <summary>
        /// Reads four bytes starting at index 'at', most significant byte first. For example, bytes
        /// 00 00 01 02 give 258. The caller must ensure that at + 3 is within the array, or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        internal static uint ReadBigEndianUInt32(byte[] png, int at)
        {
            return (uint)(((int)png[at] << 24) | ((int)png[at + 1] << 16) | ((int)png[at + 2] << 8) | (int)png[at + 3]);
        }

        /// <summary>
        /// This is the same text that resolveCurrentBundle returns as its error when the root is
        /// missing.
        /// </summary>
        internal static string unavailableMessage
        {
            get
            {
                return "Install the complete verified library package, then restart the Host.";
            }
        }

        /// <summary>
        /// Picks the library root in a fixed order. First a non-blank MELRONOR_LIBRARY_ROOT, then
        /// an existing "library-public" folder beside the application, then the first release
        /// folder that LibrarySubdirectorySearch accepts.
        /// </summary>
        internal static string resolveRoot()
        {
            string configured = Environment.GetEnvironmentVariable("MELRONOR_LIBRARY_ROOT");
            if (!string.IsNullOrWhiteSpace(configured))
                return Path.GetFullPath(configured);
            string bundled = Path.Combine(AppContext.BaseDirectory, "library-public");
            if (Directory.Exists(bundled))
                return Path.GetFullPath(bundled);
            // There are two release candidates, tried in list order. The first is obj/releases
            // four levels above the application base directory, and the second is obj/releases
            // under the current working directory.
            FSharpList<string> releaseDirs = FSharpList<string>.Cons(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "obj", "releases"), FSharpList<string>.Cons(Path.Combine(Directory.GetCurrentDirectory(), "obj", "releases"), FSharpList<string>.Empty));
            FSharpOption<string> found = ListModule.TryPick<string, string>(HostLibrary.LibrarySubdirectorySearch.Instance, releaseDirs);
            if (found is not null)
                return found.Value;
            // When nothing else is found, the bundled path is still returned even though it does
            // not exist. resolveCurrentBundle then rejects it with the install message.
            return Path.GetFullPath(bundled);
        }

        internal static void EnsureLineExamplesComplete(bool value)
        {
            if (!value)
                throw new InvalidOperationException("LINE_EXAMPLES_INCOMPLETE: 3D line examples and their publication manifest differ.");
        }

        /// <summary>
        /// A null node or an absent key gives "". A present key whose value is not a string still
        /// throws from GetValue.
        /// </summary>
        internal static string GetStringOrEmpty(JsonNode node, string key)
        {
            if (node is null || node[key] is null)
                return "";
            return node[key].GetValue<string>();
        }

        /// <summary>
        /// -1 is the sentinel for a null node or an absent key, so callers cannot tell it apart
        /// from a stored -1.
        /// </summary>
        internal static int GetIntOrMinusOne(JsonNode node, string key)
        {
            if (node is null || node[key] is null)
                return -1;
            return node[key].GetValue<int>();
        }

        public static string resolvePublicOrigin()
        {
            string resolved = Environment.GetEnvironmentVariable("MELRONOR_PUBLIC_ORIGIN");
            if (!string.IsNullOrWhiteSpace(resolved) &&
                Uri.TryCreate(resolved.Trim(), UriKind.Absolute, out Uri uri) &&
                (string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase) || string.Equals(uri.Scheme, "http", StringComparison.OrdinalIgnoreCase)) &&
                string.Equals(uri.AbsolutePath, "/", StringComparison.Ordinal) &&
                string.Equals(uri.Query, "", StringComparison.Ordinal) &&
                string.Equals(uri.Fragment, "", StringComparison.Ordinal) &&
                string.Equals(uri.UserInfo, "", StringComparison.Ordinal))
            {
                return uri.GetLeftPart(UriPartial.Authority);
            }
            return "https://origin.example";
        }

        /// <summary>
        /// Keys are tried in list order, and the first key for which FirstKeyLookup produces a
        /// value wins. An empty key list returns fallback.
        /// </summary>
        internal static string FirstStringOrFallback(JsonObject o, FSharpList<string> keys, string fallback)
        {
            FSharpOption<string> found = ListModule.TryPick<string, string>(new HostLibrary.FirstKeyLookup(o), keys);
            if (found is null)
                return fallback;
            return found.Value;
        }

        /// <summary>
        /// Finds every script element without regard to case, spanning newlines, and keeps those
        /// that InlineScriptFilter accepts. It maps each kept element through InlineScriptHasher
        /// and joins the results with spaces after script-src 'self'. With no kept scripts the
        /// directive reads "script-src 'self' ;".
        /// </summary>
        internal static string BuildContentSecurityPolicy(string htmlText)
        {
            string prefix = "default-src 'self'; script-src 'self' ";
            string separator = " ";
            HostLibrary.InlineScriptHasher hashScript = HostLibrary.InlineScriptHasher.Instance;
            HostLibrary.InlineScriptFilter isInlineScript = HostLibrary.InlineScriptFilter.Instance;
            MatchCollection scripts = Regex.Matches(htmlText, @"<script\b([^>]*)>(.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return prefix + StringModule.Concat(separator, SeqModule.Map<Match, string>(hashScript, SeqModule.Filter<Match>(isInlineScript, SeqModule.Cast<Match>((System.Collections.IEnumerable)scripts)))) + "; style-src 'self' 'unsafe-inline'; img-src 'self' data: blob:; connect-src 'self'; object-src 'none'; base-uri 'none'; frame-ancestors 'none'; form-action 'none'";
        }

        /// <summary>
        /// This process-wide dictionary is keyed by library root path and held in CatalogData.
        /// Every caller of getOrCreateBundleLazy shares the same entries.
        /// </summary>
        internal static ConcurrentDictionary<string, Lazy<FSharpResult<Bundle, string>>> bundleCache
        {
            get
            {
                return global::Serialization.CatalogData.BundleCache;
            }
        }

        // One lazy load per library root, shared by every caller of that root.
        internal static Lazy<FSharpResult<Bundle, string>> getOrCreateBundleLazy(string root) =>
            bundleCache.GetOrAdd(root, LazyBundleFactory.Invoke);

        internal static FSharpResult<Bundle, string> resolveCurrentBundle()
        {
            string root = HostLibrary.resolveRoot();
            DirectoryInfo rootInfo = new DirectoryInfo(root);
            // A missing root or a root that is a reparse point is refused before any bundle is
            // loaded or cached.
            if (!rootInfo.Exists || rootInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                return FSharpResult<Bundle, string>.NewError("Install the complete verified library package, then restart the Host.");
            // Bundles are cached per root through a Lazy, so the first rvelteria is shared and
            // its result, including an error, is reused.
            return getOrCreateBundleLazy(root).Value;
        }

        /// <summary>
        /// Group 1 of this pattern is the code that FindCatalogEntryByCodePrefix turns into its
        /// "code-" prefix.
        /// </summary>
        internal static Regex catalogCodePrefixRegex
        {
            get
            {
                return global::Serialization.CatalogData.BundleCodePattern;
            }
        }

        /// <summary>
        /// Lowercases the text, splits it on runs of '-', '_', '/' or whitespace, and keeps only
        /// the pieces that IsAtLeastTwoChars accepts. For example, "Red_Chair-a" gives ["red",
        /// "chair"] if single letters are rejected.
        /// </summary>
        internal static string[] splitAssetTokens(string s)
        {
            return ArrayModule.Filter<string>(HostLibrary.IsAtLeastTwoChars.Instance, Regex.Split(s.ToLowerInvariant(), @"[-_\s/]+"));
        }

        /// <summary>
        /// Example: for idLower "ab-red-chair" with group 1 "ab", the prefix is "ab-", the rest is
        /// "red-chair", and the tokens are ["red","chair"]. CodePrefixCandidateMatcher then
        /// collects the catalog entries as (id, object, int, int) candidates.
        /// </summary>
        internal static FSharpOption<Tuple<string, JsonObject, bool>> FindCatalogEntryByCodePrefix(HostLibrary.Bundle release, string idLower, Match codeMatch, Unit unitVar)
        {
            string prefix = codeMatch.Groups[1].Value + "-";
            string rest;
            if (idLower.Length > prefix.Length)
                rest = idLower.Substring(prefix.Length);
            else
                rest = "";
            string[] tokens = HostLibrary.splitAssetTokens(rest);
            FSharpMap<string, JsonObject> catalog = release.catalogById;
            FSharpList<Tuple<string, JsonObject, int, int>> candidates = SeqModule.ToList<Tuple<string, JsonObject, int, int>>(SeqModule.Choose<KeyValuePair<string, JsonObject>, Tuple<string, JsonObject, int, int>>(new HostLibrary.CodePrefixCandidateMatcher(prefix, tokens), (IEnumerable<KeyValuePair<string, JsonObject>>)catalog));
            if (candidates.IsEmpty)
                return null;
            // A lone candidate is accepted outright when there are no tokens, or when its first
            // score (Item3) is at least 1. Otherwise it still goes through the filtered ranking
            // below.
            if (candidates.Tail.IsEmpty)
            {
                Tuple<string, JsonObject, int, int> only = candidates.Head;
                bool accepted;
                if (tokens.Length == 0)
                    accepted = true;
                else
                    accepted = only.Item3 >= 1;
                if (accepted)
                    return FSharpOption<Tuple<string, JsonObject, bool>>.Some(new Tuple<string, JsonObject, bool>(only.Item1, only.Item2, true));
            }
            // Candidates that fail RequiredTokenFilter are dropped, and the rest are ordered by
            // CodeCandidateSortKey. The head of that order is the answer, and an empty list gives
            // no match.
            FSharpList<Tuple<string, JsonObject, int, int>> ranked = ListModule.SortBy<Tuple<string, JsonObject, int, int>, Tuple<int, int, string>>(HostLibrary.CodeCandidateSortKey.Instance, ListModule.Filter<Tuple<string, JsonObject, int, int>>(new HostLibrary.RequiredTokenFilter(tokens), candidates));
            if (!ranked.IsEmpty)
            {
                Tuple<string, JsonObject, int, int> best = ranked.Head;
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(new Tuple<string, JsonObject, bool>(best.Item1, best.Item2, true));
            }
            return null;
        }

        /// <summary>
        /// Falls through three searches in order. First the code-prefix search when the regex
        /// matches, then IdCandidateMatcher over every id sorted by IdCandidateSortKey, then a
        /// token search. Each stage's first hit ends the search, with the flag set to true.
        /// </summary>
        internal static FSharpOption<Tuple<string, JsonObject, bool>> FindCatalogEntry(HostLibrary.Bundle release, string idLower, Unit unitVar)
        {
            Match codeMatch = HostLibrary.catalogCodePrefixRegex.Match(idLower);
            FSharpOption<Tuple<string, JsonObject, bool>> byCode;
            if (codeMatch.Success)
                byCode = HostLibrary.FindCatalogEntryByCodePrefix(release, idLower, codeMatch, null);
            else
                byCode = null;
            if (byCode is not null)
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(byCode.Value);
            HostLibrary.IdCandidateSortKey idSortKey = HostLibrary.IdCandidateSortKey.Instance;
            FSharpMap<string, JsonObject> catalog = release.catalogById;
            FSharpList<Tuple<string, JsonObject, int, int>> byId = SeqModule.ToList<Tuple<string, JsonObject, int, int>>(SeqModule.SortBy<Tuple<string, JsonObject, int, int>, Tuple<int, int, string>>(idSortKey, SeqModule.Choose<KeyValuePair<string, JsonObject>, Tuple<string, JsonObject, int, int>>(new HostLibrary.IdCandidateMatcher(idLower), (IEnumerable<KeyValuePair<string, JsonObject>>)catalog)));
            if (!byId.IsEmpty)
            {
                Tuple<string, JsonObject, int, int> best = byId.Head;
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(new Tuple<string, JsonObject, bool>(best.Item1, best.Item2, true));
            }
            string[] tokens = HostLibrary.splitAssetTokens(idLower);
            // A query of fewer than two usable tokens, such as "chair", stops here, so a single
            // word never drives the token search.
            if (tokens.Length < 2)
            {
                return null;
            }
            HostLibrary.ScoreNameMapper scoreSortKey = HostLibrary.ScoreNameMapper.Instance;
            catalog = release.catalogById;
            FSharpList<Tuple<string, JsonObject, int>> byTokens = SeqModule.ToList<Tuple<string, JsonObject, int>>(SeqModule.SortBy<Tuple<string, JsonObject, int>, Tuple<int, string>>(scoreSortKey, SeqModule.Choose<KeyValuePair<string, JsonObject>, Tuple<string, JsonObject, int>>(new HostLibrary.RequiredTokenMatcher(tokens), (IEnumerable<KeyValuePair<string, JsonObject>>)catalog)));
            if (!byTokens.IsEmpty)
            {
                Tuple<string, JsonObject, int> best = byTokens.Head;
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(new Tuple<string, JsonObject, bool>(best.Item1, best.Item2, true));
            }
            return null;
        }

        /// <summary>
        /// Blank ids and ids containing '/', '\' or ".." are rejected before any lookup. An exact
        /// key match returns the flag false. Lowercasing is needed only for FindCatalogEntry, since
        /// the case-insensitive pass works from the trimmed id.
        /// </summary>
        internal static FSharpOption<Tuple<string, JsonObject, bool>> tryResolveCanonicalCatalogId(HostLibrary.Bundle release, string rawId)
        {
            if (string.IsNullOrWhiteSpace(rawId))
            {
                return null;
            }
            string trimmed = rawId.Trim();
            if (trimmed.Contains("/") || trimmed.Contains("\\") || trimmed.Contains(".."))
            {
                return null;
            }
            FSharpOption<JsonObject> exact = release.catalogById.TryFind(trimmed);
            if (exact is not null)
            {
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(new Tuple<string, JsonObject, bool>(trimmed, exact.Value, false));
            }
            string idLower = trimmed.ToLowerInvariant();
            FSharpMap<string, JsonObject> catalog = release.catalogById;
            FSharpOption<Tuple<string, JsonObject, bool>> caseInsensitive = SeqModule.TryPick<KeyValuePair<string, JsonObject>, Tuple<string, JsonObject, bool>>(new HostLibrary.CaseInsensitiveIdMatcher(trimmed), (IEnumerable<KeyValuePair<string, JsonObject>>)catalog);
            if (caseInsensitive is not null)
            {
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(caseInsensitive.Value);
            }
            return HostLibrary.FindCatalogEntry(release, idLower, null);
        }

        /// <summary>
        /// Returns the model bytes and parsed metadata only when the bundle loads, both
        /// "open-assets/&lt;id&gt;/model.glb" and "metadata.json" exist, and both are within the
        /// size limits. Every failure, including a bundle load error, gives None rather than an
        /// exception.
        /// </summary>
        public static FSharpOption<Tuple<byte[], JsonObject>> tryGetOpenAssetForBuildShow(string id)
        {
            JsonNodeOptions? nodeOptions = default;
            JsonDocumentOptions documentOptions = default;
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            string trimmed = id.Trim();
            if (trimmed.Contains("/") || trimmed.Contains(".."))
            {
                return null;
            }
            FSharpResult<HostLibrary.Bundle, string> current = HostLibrary.resolveCurrentBundle();
            // Tag 0 is the Ok case of FSharpResult, so any error result ends here.
            if (current.Tag != 0)
                return null;
            HostLibrary.Bundle release = current.ResultValue;
            FSharpOption<Tuple<string, JsonObject, bool>> resolved = HostLibrary.tryResolveCanonicalCatalogId(release, trimmed);
            string assetId;
            // An id that does not resolve is still tried verbatim as a folder name.
            if (resolved is not null)
                assetId = resolved.Value.Item1;
            else
                assetId = trimmed;
            FSharpOption<HostLibrary.Asset> model = release.assetsByPath.TryFind("open-assets/" + assetId + "/model.glb");
            FSharpOption<HostLibrary.Asset> metadata = release.assetsByPath.TryFind("open-assets/" + assetId + "/metadata.json");
            if (model is null || metadata is null)
                return null;
            HostLibrary.Asset metadataAsset = metadata.Value;
            HostLibrary.Asset modelAsset = model.Value;
            bool withinLimits;
            // The model may be at most 16,000,000 bytes and the metadata at most 8,000,000 bytes,
            // checked before the metadata is decoded.
            if (modelAsset.length <= 16000000L)
                withinLimits = (metadataAsset.length <= 8000000L);
            else
                withinLimits = false;
            if (!withinLimits)
                return null;
            FSharpOption<Tuple<byte[], JsonObject>> result;
            // Invalid UTF-8 JSON and any parse exception give None. Valid JSON whose root is not
            // an object, such as an array, also gives None.
            try
            {
                JsonNode parsed = JsonNode.Parse(HostLibrary.Utf8.GetString(metadataAsset.Bytes), nodeOptions, documentOptions);
                if (parsed is JsonObject metadataObject)
                    result = FSharpOption<Tuple<byte[], JsonObject>>.Some(new Tuple<byte[], JsonObject>(modelAsset.Bytes, metadataObject));
                else
                    result = null;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns a new array each call, with three fixed tool names in search, get, download
        /// order.
        /// </summary>
        internal static JsonArray ListToolNames(Unit unitVar0)
        {
            JsonNode[] names = new JsonNode[3];
            JsonNodeOptions? options = default;
            names[0] = JsonValue.Create("melronor.library.search", options);
            names[1] = JsonValue.Create("melronor.library.get", options);
            names[2] = JsonValue.Create("melronor.library.download", options);
            return new JsonArray(names);
        }
    }
}
