/*
 * Supplies F# function objects for typed JSON field reads, for finding a library-public folder
 * that holds a manifest, for classifying asset keys, and for ranking fuzzy id candidates. The
 * asset loader checks each file against its pinned size and SHA-256 hash before building an Asset.
 * Scene and example pages are rewritten, and inline scripts are hashed. Most of these objects are
 * stateless and shared through a static Instance. The rest keep their inputs in public fields set
 * by the constructor. Bundle loading is wrapped in a Lazy, so it runs once and its Ok or Error
 * result is reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostLibrary;

namespace Melronor.Host;

public static partial class HostLibrary
{
    internal sealed partial class ManifestHasKeyFunc : FSharpFunc<string, bool>
    {
        internal ManifestHasKeyFunc(JsonObject manifest)
        {
            this.manifest = manifest;
        }

        /// <summary>
        /// Returns true whenever the key is present in the manifest object, including when its
        /// value is JSON null; the value itself is not read.
        /// </summary>
        public override bool Invoke(string propertyName)
        {
            return manifest.ContainsKey(propertyName);
        }
    }

    internal sealed class StringFieldLookup2 : FSharpFunc<string, string>
    {
        public JsonNode node;

        internal StringFieldLookup2(JsonNode node)
        {
            this.node = node;
        }

        /// <summary>
        /// Reads the named property as a string. A missing property yields a null node and an
        /// exception, and a non-string value makes GetValue throw, so callers should only ask for
        /// keys known to hold strings.
        /// </summary>
        public override string Invoke(string key)
        {
            return node[key].GetValue<string>();
        }
    }

    internal sealed class IntValueLookup2 : FSharpFunc<string, int>
    {
        public JsonNode node;

        internal IntValueLookup2(JsonNode node)
        {
            this.node = node;
        }

        /// <summary>
        /// Same contract as the string lookup but for integers: missing keys, or values not
        /// convertible to int, throw rather than returning a default.
        /// </summary>
        public override int Invoke(string key)
        {
            return node[key].GetValue<int>();
        }
    }

    internal sealed class IntFunctionAdapter : FSharpFunc<string, int>
    {
        public FSharpFunc<string, int> Function;

        internal IntFunctionAdapter(FSharpFunc<string, int> function)
        {
            Function = function;
        }

        public override int Invoke(string key)
        {
            return Function.Invoke(key);
        }
    }

    internal sealed class IntAdapterFactory : FSharpFunc<JsonObject, FSharpFunc<string, int>>
    {
        /// <summary>
        /// Stateless, so one shared instance serves all callers.
        /// </summary>
        internal static readonly IntAdapterFactory Instance = new IntAdapterFactory();

        internal IntAdapterFactory()
        {
        }

        /// <summary>
        /// Builds the lookup with IntValueLookup for this object and wraps it, so each call returns
        /// a fresh closure bound to obj that forwards keys unchanged.
        /// </summary>
        public override FSharpFunc<string, int> Invoke(JsonObject obj)
        {
            FSharpFunc<string, int> lookup = IntValueLookup(obj);
            return new IntFunctionAdapter(lookup);
        }
    }

    internal sealed class StringFunctionAdapter : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Function;

        internal StringFunctionAdapter(FSharpFunc<string, string> function)
        {
            Function = function;
        }

        public override string Invoke(string key)
        {
            return Function.Invoke(key);
        }
    }

    internal sealed class StringAdapterFactory : FSharpFunc<JsonObject, FSharpFunc<string, string>>
    {
        internal static readonly StringAdapterFactory Instance = new StringAdapterFactory();

        internal StringAdapterFactory()
        {
        }

        /// <summary>
        /// Mirrors the integer factory: StringFieldLookup supplies the lookup, and the adapter only
        /// forwards keys to it.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(JsonObject obj)
        {
            FSharpFunc<string, string> lookup = StringFieldLookup(obj);
            return new StringFunctionAdapter(lookup);
        }
    }

    internal sealed class IdNodePairer : FSharpFunc<JsonNode, Tuple<string, JsonNode>>
    {
        internal static readonly IdNodePairer Instance = new IdNodePairer();

        internal IdNodePairer()
        {
        }

        /// <summary>
        /// Pairs each item with its "id" string for use as a key. An item with no "id" property
        /// fails with an exception instead of being skipped.
        /// </summary>
        public override Tuple<string, JsonNode> Invoke(JsonNode item)
        {
            return new Tuple<string, JsonNode>(item["id"].GetValue<string>(), item);
        }
    }

    internal sealed class AssetNameMatcher : OptimizedClosures.FSharpFunc<string, Asset, bool>
    {
        public string name;

        internal AssetNameMatcher(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The map key is ignored; the match is an exact ordinal comparison of the asset's
        /// relativePath against the captured name.
        /// </summary>
        public override bool Invoke(string _key, Asset asset)
        {
            return string.Equals(asset.relativePath, name);
        }
    }

    internal sealed class MapContainsName : FSharpFunc<string, bool>
    {
        public FSharpRef<FSharpMap<string, Asset>> result;

        internal MapContainsName(FSharpRef<FSharpMap<string, Asset>> result)
        {
            this.result = result;
        }

        /// <summary>
        /// Reads result.contents at call time, so it sees whatever map the reference cell holds
        /// when invoked, not the map present when this closure was built.
        /// </summary>
        public override bool Invoke(string name)
        {
            return MapModule.Exists<string, Asset>(new AssetNameMatcher(name), result.contents);
        }
    }

    internal sealed class LibraryPublicPathFinder : FSharpFunc<string, FSharpOption<string>>
    {
        internal static readonly LibraryPublicPathFinder Instance = new LibraryPublicPathFinder();

        internal LibraryPublicPathFinder()
        {
        }

        /// <summary>
        /// Checks for sub/library-public/library-manifest.json. When it is present, returns the
        /// absolute path of the library-public folder; otherwise returns null, which F# treats as
        /// None.
        /// </summary>
        public override FSharpOption<string> Invoke(string sub)
        {
            string publicDir = Path.Combine(sub, "library-public");
            string manifestPath = Path.Combine(publicDir, "library-manifest.json");
            if (File.Exists(manifestPath))
            {
                return FSharpOption<string>.Some(Path.GetFullPath(publicDir));
            }
            return null;
        }
    }

    internal sealed class LibrarySubdirectorySearch : FSharpFunc<string, FSharpOption<string>>
    {
        internal static readonly LibrarySubdirectorySearch Instance = new LibrarySubdirectorySearch();

        internal LibrarySubdirectorySearch()
        {
        }

        public override FSharpOption<string> Invoke(string relDir)
        {
            // A missing directory short-circuits to None without listing anything.
            if (Directory.Exists(relDir))
            {
                FSharpOption<string> found;
                try
                {
                    // TryPick stops at the first subdirectory, in the order GetDirectories returns
                    // them, that holds a manifest. Any exception while listing or probing, such as
                    // an access error, also becomes None.
                    found = ArrayModule.TryPick<string, string>(LibraryPublicPathFinder.Instance, Directory.GetDirectories(relDir));
                }
                catch (Exception)
                {
                    found = null;
                }
                return found;
            }
            return null;
        }
    }

    internal sealed class IsLineExamplePath : OptimizedClosures.FSharpFunc<string, Asset, bool>
    {
        internal static readonly IsLineExamplePath Instance = new IsLineExamplePath();

        internal IsLineExamplePath()
        {
        }

        /// <summary>
        /// Only the key is tested, with an ordinal prefix match, so "line-examples/a.html" passes
        /// while "Line-examples/a.html" does not.
        /// </summary>
        public override bool Invoke(string name, Asset _asset)
        {
            return name.StartsWith("line-examples/", StringComparison.Ordinal);
        }
    }

    internal sealed class IsLineExampleScenePage : FSharpFunc<Tuple<string, Asset>, bool>
    {
        internal static readonly IsLineExampleScenePage Instance = new IsLineExampleScenePage();

        internal IsLineExampleScenePage()
        {
        }

        public override bool Invoke(Tuple<string, Asset> entry)
        {
            string name = entry.Item1;
            // Matches one path segment ending in .html directly under scenes/, e.g.
            // "line-examples/scenes/Harbor_1.html". A nested path such as "scenes/x/y.html" fails
            // because [^/] excludes slashes.
            return Regex.IsMatch(name, "^line-examples/scenes/[^/]+\\.html$");
        }
    }

    internal sealed class IsLineKitModule : OptimizedClosures.FSharpFunc<string, Asset, bool>
    {
        internal static readonly IsLineKitModule Instance = new IsLineKitModule();

        internal IsLineKitModule()
        {
        }

        public override bool Invoke(string name, Asset _asset)
        {
            // Accepts anything under line-kit/, or the exact name line-scenes-data.mjs, before
            // falling back to the pattern.
            if (name.StartsWith("line-kit/", StringComparison.Ordinal) || string.Equals(name, "line-scenes-data.mjs"))
            {
                return true;
            }
            // The anchored pattern admits exactly four root-level names: factory-player.mjs,
            // factory-html-template.mjs, factory-examples-data.mjs and factory-showcase.mjs. A
            // path such as "dist/factory-player.mjs" fails the ^ anchor.
            return Regex.IsMatch(name, "^factory-(player|html-template|examples-data|showcase)\\.mjs$");
        }
    }

    internal sealed class AssetLoader : FSharpFunc<Tuple<string, string, string, bool, long, long, long, Tuple<string>>, Tuple<string, Asset>>
    {
        public string root;

        internal AssetLoader(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// The eight-element input is key, content type, full path, GLB flag, size, revision,
        /// pinned size and pinned hash. The last item is reached through Rest because System.Tuple
        /// nests items past the seventh.
        /// </summary>
        public override Tuple<string, Asset> Invoke(Tuple<string, string, string, bool, long, long, long, Tuple<string>> entry)
        {
            string key = entry.Item1;
            string contentType = entry.Item2;
            string fullPath = entry.Item3;
            bool isGlb = entry.Item4;
            long size = entry.Item5;
            long revision = entry.Item6;
            long pinnedSize = entry.Item7;
            string pinnedHash = entry.Rest.Item1;
            // The pinned size is compared before any I/O, so an entry whose declared and pinned
            // sizes differ is rejected without opening the file.
            if (pinnedSize != size)
            {
                throw new InvalidOperationException("Library asset pin mismatch.");
            }
            Tuple<FSharpOption<byte[]>, string> loaded;
            // Files up to 4 MiB (4194304 bytes) are read fully into memory and verified here.
            // Larger ones are passed to ljc with the same size, GLB flag, path and pinned hash.
            if (size <= 4194304L)
            {
                byte[] bytes = File.ReadAllBytes(fullPath);
                // Size came from the entry, not from the disk, so this catches a file whose actual
                // length differs from the recorded one.
                if (bytes.Length != size)
                {
                    throw new InvalidOperationException("Library asset pin mismatch.");
                }
                // The hex digest is lowercased and prefixed with "sha256:" for an exact
                // comparison, so a pin written in uppercase hex would not match.
                string hash = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
                if (!string.Equals(pinnedHash, string.Concat("sha256:", hash)))
                {
                    throw new InvalidOperationException("Library asset pin mismatch.");
                }
                if (isGlb)
                {
                    // A GLB must be longer than 20 bytes, which also keeps the three 4-byte header
                    // reads below in bounds.
                    if (size <= 20L)
                    {
                        throw new InvalidOperationException("Invalid preview GLB binary.");
                    }
                    // Checks the first three 32-bit words: the GLB magic constant, version 2, and
                    // a declared total length equal to the verified size. The hash check runs
                    // first, so only content matching its pin is parsed.
                    if (BitConverter.ToUInt32(bytes, 0) != 0x46546C67u || BitConverter.ToUInt32(bytes, 4) != 2u || BitConverter.ToUInt32(bytes, 8) != size)
                    {
                        throw new InvalidOperationException("Invalid preview GLB header.");
                    }
                }
                // Small files keep their bytes in the Asset and report the bare hex digest,
                // without the "sha256:" prefix used in the pin.
                loaded = new Tuple<FSharpOption<byte[]>, string>(FSharpOption<byte[]>.Some(bytes), hash);
            }
            else
            {
                loaded = ljc(size, isGlb, fullPath, pinnedHash, null);
            }
            FSharpOption<byte[]> content = loaded.Item1;
            string sha = loaded.Item2;
            // root comes from the closure, so every asset built by one loader shares the same
            // root.
            return new Tuple<string, Asset>(key, new Asset(root, key, size, sha, contentType, revision, content));
        }
    }

    internal sealed class FirstKeyLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject Document;

        internal FirstKeyLookup(JsonObject document)
        {
            Document = document;
        }

        /// <summary>
        /// Returns None both when the key is absent and when it holds JSON null. A value that is
        /// not a string throws from GetValue.
        /// </summary>
        public override FSharpOption<string> Invoke(string k)
        {
            if (Document.ContainsKey(k))
            {
                JsonNode value = ((JsonNode)Document)[k];
                if (value != null)
                {
                    return FSharpOption<string>.Some(value.GetValue<string>());
                }
            }
            return null;
        }
    }

    internal sealed class IsKitModelAsset : FSharpFunc<Tuple<string, Asset>, bool>
    {
        internal static readonly IsKitModelAsset Instance = new IsKitModelAsset();

        internal IsKitModelAsset()
        {
        }

        public override bool Invoke(Tuple<string, Asset> entry)
        {
            string name = entry.Item1;
            // Ordinal prefix test on the key only; the Asset is not inspected.
            return name.StartsWith("kit/models/", StringComparison.Ordinal);
        }
    }

    internal sealed class InlineScriptHasher : FSharpFunc<Match, string>
    {
        internal static readonly InlineScriptHasher Instance = new InlineScriptHasher();

        internal InlineScriptHasher()
        {
        }

        public override string Invoke(Match item)
        {
            // Produces a Content-Security-Policy hash source: 'sha256-' plus the Base64 SHA-256 of
            // capture group 2's UTF-8 bytes, in single quotes. Whitespace is hashed as is, so the
            // group must hold the exact script text.
            return "'sha256-" + Convert.ToBase64String(SHA256.HashData(Utf8.GetBytes(item.Groups[2].Value))) + "'";
        }
    }

    internal sealed class InlineScriptFilter : FSharpFunc<Match, bool>
    {
        internal static readonly InlineScriptFilter Instance = new InlineScriptFilter();

        internal InlineScriptFilter()
        {
        }

        public override bool Invoke(Match item)
        {
            // Drops matches whose group 1 contains a src= assignment (word boundary, any case,
            // optional spaces before =). Only matches without one are kept.
            return !Regex.IsMatch(item.Groups[1].Value, "\\bsrc\\s*=", RegexOptions.IgnoreCase);
        }
    }

    internal sealed class LineExamplePageRewriter : FSharpFunc<Tuple<string, Asset>, FSharpOption<Tuple<string, string>>>
    {
        internal static readonly LineExamplePageRewriter Instance = new LineExamplePageRewriter();

        internal LineExamplePageRewriter()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(Tuple<string, Asset> entry)
        {
            string name = entry.Item1;
            Asset asset = entry.Item2;
            // Stricter than the scene-page test: names may use only lowercase letters, digits and
            // hyphens, directly under line-examples/ or one level under scenes/. So
            // "line-examples/scenes/Harbor_1.html" counts as a scene page elsewhere but yields
            // None here.
            if (Regex.IsMatch(name, "^line-examples/([a-z0-9-]+|scenes/[a-z0-9-]+)\\.html$"))
            {
                // The page is decoded as UTF-8 and passed through BuildContentSecurityPolicy
                // before any rewriting, so the replacements below act on that output.
                string html = BuildContentSecurityPolicy(Utf8.GetString(asset.Bytes));
                string rewritten;
                if (name.StartsWith("line-examples/scenes/", StringComparison.Ordinal))
                {
                    // Scene pages also allow data: script sources and same-origin framing. Both
                    // replacements need the exact text, including the space after 'self'. If that
                    // text is absent, the page passes through unchanged with no error.
                    rewritten = html.Replace("script-src 'self' ", "script-src 'self' data: ").Replace("frame-ancestors 'none'", "frame-ancestors 'self'");
                }
                else
                {
                    rewritten = html;
                }
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(name, rewritten));
            }
            return null;
        }
    }

    internal sealed class OptionalIdGetter : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        internal static readonly OptionalIdGetter Instance = new OptionalIdGetter();

        internal OptionalIdGetter()
        {
        }

        /// <summary>
        /// Tolerates both a null node and a missing "id" property, returning None for each; a
        /// non-string id still throws.
        /// </summary>
        public override FSharpOption<string> Invoke(JsonNode p)
        {
            if (p != null)
            {
                JsonNode id = p["id"];
                if (id != null)
                {
                    return FSharpOption<string>.Some(id.GetValue<string>());
                }
            }
            return null;
        }
    }

    internal sealed class EmptyFlagTupler : FSharpFunc<Tuple<string, int>, Tuple<int, string>>
    {
        internal static readonly EmptyFlagTupler Instance = new EmptyFlagTupler();

        internal EmptyFlagTupler()
        {
        }

        public override Tuple<int, string> Invoke(Tuple<string, int> entry)
        {
            string name = entry.Item1;
            // Maps the empty name to flag 1 and others to 0, so sorting the pairs puts non-empty
            // names first and the empty name last. For example, ("",3) becomes (1,"") and
            // ("rock",5) becomes (0,"rock"); the input integer is dropped.
            int flag = string.Equals(name, "") ? 1 : 0;
            return new Tuple<int, string>(flag, name);
        }
    }

    internal sealed class CategoryReader : FSharpFunc<JsonNode, string>
    {
        internal static readonly CategoryReader Instance = new CategoryReader();

        internal CategoryReader()
        {
        }

        public override string Invoke(JsonNode row)
        {
            // A missing or JSON-null category yields "". A present one is trimmed, so "  Trees "
            // and "Trees" read as the same category.
            JsonNode category = row["category"];
            if (category == null)
            {
                return "";
            }
            return category.GetValue<string>().Trim();
        }
    }

    internal sealed class BundleLoader
    {
        public string targetRoot;

        public BundleLoader(string targetRoot)
        {
            this.targetRoot = targetRoot;
        }

        /// <summary>
        /// Any exception from loadFromRoot is replaced by one fixed message, so the Error result
        /// carries no detail about which step failed.
        /// </summary>
        internal FSharpResult<Bundle, string> Invoke()
        {
            FSharpResult<Bundle, string> result;
            try
            {
                result = FSharpResult<Bundle, string>.NewOk(loadFromRoot(targetRoot));
            }
            catch (Exception)
            {
                result = FSharpResult<Bundle, string>.NewError("Install the complete verified library package, then restart the Host.");
            }
            return result;
        }
    }

    internal static class LazyBundleFactory
    {
        internal static Lazy<FSharpResult<Bundle, string>> Invoke(string targetRoot)
        {
            // ExecutionAndPublication runs the loader at most once, even under concurrent access.
            // Because failures become an Error value rather than an exception, that Error is
            // cached too, and later reads do not retry.
            return new Lazy<FSharpResult<Bundle, string>>(new Func<FSharpResult<Bundle, string>>(new BundleLoader(targetRoot).Invoke), LazyThreadSafetyMode.ExecutionAndPublication);
        }
    }

    internal sealed class IsAtLeastTwoChars : FSharpFunc<string, bool>
    {
        internal static readonly IsAtLeastTwoChars Instance = new IsAtLeastTwoChars();

        internal IsAtLeastTwoChars()
        {
        }

        public override bool Invoke(string t)
        {
            // Counts characters only, so "ab" passes and "a" fails; a null string would throw.
            return t.Length >= 2;
        }
    }

    internal sealed class CaseInsensitiveIdMatcher : FSharpFunc<KeyValuePair<string, JsonObject>, FSharpOption<Tuple<string, JsonObject, bool>>>
    {
        public string trimmed;

        internal CaseInsensitiveIdMatcher(string trimmed)
        {
            this.trimmed = trimmed;
        }

        public override FSharpOption<Tuple<string, JsonObject, bool>> Invoke(KeyValuePair<string, JsonObject> kv)
        {
            // Compares the whole key ignoring case, so key "Oak" matches a trimmed "oak". The
            // third tuple element is always false for these matches.
            if (kv.Key.Equals(trimmed, StringComparison.OrdinalIgnoreCase))
            {
                return FSharpOption<Tuple<string, JsonObject, bool>>.Some(new Tuple<string, JsonObject, bool>(kv.Key, kv.Value, false));
            }
            return null;
        }
    }

    internal sealed class SlugContainsToken : FSharpFunc<string, bool>
    {
        public string candSlug;

        internal SlugContainsToken(string candSlug)
        {
            this.candSlug = candSlug;
        }

        public override bool Invoke(string t)
        {
            // String.Contains with a string argument is ordinal and case-sensitive. The slug comes
            // from a lowercased key, so only lowercase tokens can hit.
            return candSlug.Contains(t);
        }
    }

    internal sealed class CodePrefixCandidateMatcher : FSharpFunc<KeyValuePair<string, JsonObject>, FSharpOption<Tuple<string, JsonObject, int, int>>>
    {
        public string codePrefix;
        public string[] reqSlugTokens;

        internal CodePrefixCandidateMatcher(string codePrefix, string[] reqSlugTokens)
        {
            this.codePrefix = codePrefix;
            this.reqSlugTokens = reqSlugTokens;
        }

        public override FSharpOption<Tuple<string, JsonObject, int, int>> Invoke(KeyValuePair<string, JsonObject> kv)
        {
            // Keys are lowercased with invariant rules before the ordinal prefix test, so
            // codePrefix must already be lowercase to match anything.
            string lower = kv.Key.ToLowerInvariant();
            if (lower.StartsWith(codePrefix, StringComparison.Ordinal))
            {
                // Example: with prefix "k12-" and tokens ["oak","tall"], key "K12-Oak-Tree" gives
                // slug "oak-tree", one hit and length 12.
                string candSlug = lower.Substring(codePrefix.Length);
                int hits = ArrayModule.Length<string>(ArrayModule.Filter<string>(new SlugContainsToken(candSlug), reqSlugTokens));
                return FSharpOption<Tuple<string, JsonObject, int, int>>.Some(new Tuple<string, JsonObject, int, int>(kv.Key, kv.Value, hits, lower.Length));
            }
            return null;
        }
    }

    internal sealed class CodeCandidateSortKey : FSharpFunc<Tuple<string, JsonObject, int, int>, Tuple<int, int, string>>
    {
        internal static readonly CodeCandidateSortKey Instance = new CodeCandidateSortKey();

        internal CodeCandidateSortKey()
        {
        }

        public override Tuple<int, int, string> Invoke(Tuple<string, JsonObject, int, int> candidate)
        {
            string key = candidate.Item1;
            int hits = candidate.Item3;
            int length = candidate.Item4;
            // Negating hits makes an ascending sort put the most hits first, then the shorter key,
            // then key text as a tiebreak: (-2,10,…) sorts before (-1,8,…).
            return new Tuple<int, int, string>(-hits, length, key);
        }
    }

    internal sealed class RequiredTokenFilter : FSharpFunc<Tuple<string, JsonObject, int, int>, bool>
    {
        public string[] reqSlugTokens;

        internal RequiredTokenFilter(string[] reqSlugTokens)
        {
            this.reqSlugTokens = reqSlugTokens;
        }

        public override bool Invoke(Tuple<string, JsonObject, int, int> candidate)
        {
            int hits = candidate.Item3;
            // With no required tokens every prefix candidate passes; otherwise at least one token
            // must appear in the slug.
            if (reqSlugTokens.Length == 0)
            {
                return true;
            }
            return hits >= 1;
        }
    }

    internal sealed class IdCandidateSortKey : FSharpFunc<Tuple<string, JsonObject, int, int>, Tuple<int, int, string>>
    {
        internal static readonly IdCandidateSortKey Instance = new IdCandidateSortKey();

        internal IdCandidateSortKey()
        {
        }

        public override Tuple<int, int, string> Invoke(Tuple<string, JsonObject, int, int> candidate)
        {
            string key = candidate.Item1;
            int rank = candidate.Item3;
            int length = candidate.Item4;
            // Rank 0 (key starts with the id) sorts before rank 1, then shorter keys win, then key
            // text breaks ties.
            return new Tuple<int, int, string>(rank, length, key);
        }
    }

    internal sealed class IdCandidateMatcher : FSharpFunc<KeyValuePair<string, JsonObject>, FSharpOption<Tuple<string, JsonObject, int, int>>>
    {
        public string idLower;

        internal IdCandidateMatcher(string idLower)
        {
            this.idLower = idLower;
        }

        public override FSharpOption<Tuple<string, JsonObject, int, int>> Invoke(KeyValuePair<string, JsonObject> kv)
        {
            string lower = kv.Key.ToLowerInvariant();
            // Matching runs both ways. With idLower "oak", "oak-tree" gets rank 0, "dark-oak" gets
            // rank 1, and "oa" also matches with rank 1 because the id contains it. An empty key
            // is contained in every id, so it always matches.
            if (lower.Contains(idLower) || idLower.Contains(lower))
            {
                int rank = lower.StartsWith(idLower, StringComparison.Ordinal) ? 0 : 1;
                return FSharpOption<Tuple<string, JsonObject, int, int>>.Some(new Tuple<string, JsonObject, int, int>(kv.Key, kv.Value, rank, lower.Length));
            }
            return null;
        }
    }

    internal sealed class ScoreNameMapper : FSharpFunc<Tuple<string, JsonObject, int>, Tuple<int, string>>
    {
        internal static readonly ScoreNameMapper Instance = new ScoreNameMapper();

        internal ScoreNameMapper()
        {
        }

        public override Tuple<int, string> Invoke(Tuple<string, JsonObject, int> entry)
        {
            string name = entry.Item1;
            int score = entry.Item3;
            // Reorders to (score, name) and drops the JSON object, so the pairs sort by score
            // first and name second.
            return new Tuple<int, string>(score, name);
        }
    }

    internal sealed partial class LowerKeyFilter : FSharpFunc<string, bool>
    {
        public string LowerKey;
    }
}
