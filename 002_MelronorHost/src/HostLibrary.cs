/*
 * Validates relative paths for a public asset library and resolves them under a root without
 * following links, hashes bytes, maps file extensions to HTTP content types, and finds DS2 and
 * sewing assets through catalog entries. It also supplies comparison, hashing and equality helpers
 * for Asset and Bundle records, and simple guards and lookups used while checking publication
 * metadata. checkedPath runs safePath first and then walks the disk. The resolvers read from a map
 * keyed by relative path, and return null when nothing matches.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class HostLibrary {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static UTF8Encoding Utf8 { get { return global::Serialization.CatalogData.StrictUtf8; } }

        /// <summary>
        /// Hashes the bytes with SHA-256 and returns 64 lowercase hex characters. Prefixing this
        /// with "sha256:" gives a string that IsSha256Digest accepts.
        /// </summary>
        internal static string ComputeSha256Hex(byte[] bytes) { return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant(); }
        /// <summary>
        /// A path is accepted only when it is non-empty, at most 512 chars, not rooted, starts with
        /// a letter or digit, and uses only letters, digits, '.', '_', '/' and '-'. Every
        /// '/'-separated segment must also pass PathSegmentFilter. Backslashes and spaces fail the
        /// regex, so "models/a.glb" passes and "\\x" or "a b" do not.
        /// </summary>
        internal static bool safePath(string value) { return !string.IsNullOrEmpty(value) && value.Length <= 512 && !Path.IsPathRooted(value) && System.Text.RegularExpressions.Regex.IsMatch(value, "^[A-Za-z0-9][A-Za-z0-9._/-]*$") && Microsoft.FSharp.Collections.ArrayModule.ForAll<string>(PathSegmentFilter.Instance, value.Split('/', StringSplitOptions.None)); }
        /// <summary>
        /// Resolves a relative path one segment at a time under root. It throws if the text fails
        /// safePath, or if any step along the way is a reparse point (link). The root itself is not
        /// inspected.
        /// </summary>
        internal static string checkedPath(string root, string relative) {
            if (safePath(relative)) { } else { throw new InvalidOperationException("Invalid public library path."); }
            string current = root;
            foreach (var segment in relative.Split('/', StringSplitOptions.None)) {
                current = Path.Combine(current, segment);
                // File.GetAttributes throws when the partial path does not exist, so a missing
                // directory or file ends the walk with an IO exception. An
                // InvalidOperationException is raised only for bad text or links.
                FileAttributes attributes = File.GetAttributes(current);
                // Checking each prefix, not only the final path, means a link on any intermediate
                // directory is also rejected. For example, with "a/b/c.png", the paths root/a,
                // root/a/b and root/a/b/c.png are all checked.
                if (attributes.HasFlag(FileAttributes.ReparsePoint)) { throw new InvalidOperationException("Library links are not supported."); }
            }
            return current;
        }

        /// <summary>
        /// Orders assets by length, then sha256, then contentType2 (both ordinal), then
        /// cachedMtimeTicks, then cachedBytes. The first difference decides the result.
        /// relativePath and rootPath do not take part.
        /// </summary>
        internal static int CompareAssets(Asset @this, Asset obj, Unit unitVar) {
            long y = @this.length, y_ = obj.length;
            // Yields -1, 0 or 1 without subtracting the longs, so huge lengths cannot overflow.
            // For example, 10 against 20 gives 0 - 1 = -1.
            int num6 = ((y > y_) ? 1 : 0) - ((y < y_) ? 1 : 0);
            if (num6 != 0) {
                return num6;
            }
            int num7 = string.CompareOrdinal(@this.sha256, obj.sha256);
            if (num7 != 0) {
                return num7;
            }
            int num8 = string.CompareOrdinal(@this.contentType2, obj.contentType2);
            if (num8 != 0) {
                return num8;
            }
            long y__ = @this.cachedMtimeTicks, y____ = obj.cachedMtimeTicks;
            int num9 = ((y__ > y____) ? 1 : 0) - ((y__ < y____) ? 1 : 0);
            if (num9 != 0) {
                return num9;
            }
            // The final tie-break uses F# generic comparison on the optional byte arrays, so None
            // and Some are ordered against each other as well.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<byte[]>>(LanguagePrimitives.GenericComparer, @this.cachedBytes, obj.cachedBytes);
        }

        /// <summary>
        /// Same field order and sign logic as CompareAssets. The supplied comparer is used only for
        /// the cachedBytes step.
        /// </summary>
        internal static int CompareAssetsWithComparer(IComparer comp, Asset @this, Asset objTemp, Unit unitVar) {
            long y = @this.length, y_ = objTemp.length;
            int num2 = ((y > y_) ? 1 : 0) - ((y < y_) ? 1 : 0);
            if (num2 != 0) {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.sha256, objTemp.sha256);
            if (num3 != 0) {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.contentType2, objTemp.contentType2);
            if (num4 != 0) {
                return num4;
            }
            long y_2 = @this.cachedMtimeTicks, y__ = objTemp.cachedMtimeTicks;
            int num5 = ((y_2 > y__) ? 1 : 0) - ((y_2 < y__) ? 1 : 0);
            if (num5 != 0) {
                return num5;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<byte[]>>(comp, @this.cachedBytes, objTemp.cachedBytes);
        }

        /// <summary>
        /// Builds the hash by folding fields in a fixed order: each step adds the golden-ratio
        /// constant, the field hash and shifted copies of the running value. Unlike CompareAssets,
        /// this hash also includes relativePath and rootPath.
        /// </summary>
        internal static int HashAsset(IEqualityComparer comp, Asset @this, Unit unitVar) {
            var h = 0;
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<byte[]>>(comp, @this.cachedBytes) + ((h << 6) + (h >> 2))));
            // A long is reduced to an int by XOR-ing its low and high 32 bits. A null string
            // counts as 0.
            h = unchecked((int)0x9E3779B9 + (((int)(@this.cachedMtimeTicks) ^ (int)((@this.cachedMtimeTicks) >> 32)) + ((h << 6) + (h >> 2))));
            // string.GetHashCode is randomized per process on .NET, so these hashes must not be
            // stored or compared across runs.
            h = unchecked((int)0x9E3779B9 + ((@this.contentType2 == null ? 0 : @this.contentType2.GetHashCode()) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.sha256 == null ? 0 : @this.sha256.GetHashCode()) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (((int)(@this.length) ^ (int)((@this.length) >> 32)) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.relativePath == null ? 0 : @this.relativePath.GetHashCode()) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.rootPath == null ? 0 : @this.rootPath.GetHashCode()) + ((h << 6) + (h >> 2))));
            return h;
        }

        /// <summary>
        /// Folds every Bundle field into one hash using the same mixing step as HashAsset.
        /// Collections, options and JSON nodes go through the F# generic hash with the given
        /// comparer, and strings use their own GetHashCode.
        /// </summary>
        internal static int HashBundle(IEqualityComparer comp, Bundle @this, Unit unitVar) {
            var h = 0;
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<JsonObject>>(comp, @this.fallbackManifest) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.ignoredPaths) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.excludedPaths) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.allowedExtensions) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.aliases) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.lineScriptPolicy == null ? 0 : @this.lineScriptPolicy.GetHashCode()) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.prefix2 == null ? 0 : @this.prefix2.GetHashCode()) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.health == null ? 0 : @this.health.GetHashCode()) + ((h << 6) + (h >> 2))));
            // categoryCounts is hashed through its own comparer-aware GetHashCode rather than the
            // generic intrinsic.
            h = unchecked((int)0x9E3779B9 + (@this.categoryCounts.GetHashCode(comp) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, JsonObject>>(comp, @this.indexByPath) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, Asset>>(comp, @this.assetsByRelativePath) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, JsonObject>>(comp, @this.catalogById) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonArray>(comp, @this.catalogItems) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, @this.manifest2) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + ((@this.manifestSha256 == null ? 0 : @this.manifestSha256.GetHashCode()) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.ds2Count) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (@this.count + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.assetPathSet) + ((h << 6) + (h >> 2))));
            h = unchecked((int)0x9E3779B9 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, Asset>>(comp, @this.assetsByPath) + ((h << 6) + (h >> 2))));
            return h;
        }

        /// <summary>
        /// Compares the descriptive half of a Bundle: category counts, health, prefix2,
        /// lineScriptPolicy, aliases, the three path sets and the optional fallback manifest. The
        /// &amp;&amp; chain stops at the first mismatch.
        /// </summary>
        internal static bool BundleFieldsEqual(Bundle @this, Bundle objTemp, IEqualityComparer comp, Unit unitVar) {
            return @this.categoryCounts.Equals(objTemp.categoryCounts, comp) && string.Equals(@this.health, objTemp.health) && string.Equals(@this.prefix2, objTemp.prefix2) && string.Equals(@this.lineScriptPolicy, objTemp.lineScriptPolicy) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.aliases, objTemp.aliases) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.allowedExtensions, objTemp.allowedExtensions) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.excludedPaths, objTemp.excludedPaths) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.ignoredPaths, objTemp.ignoredPaths) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<JsonObject>>(comp, @this.fallbackManifest, objTemp.fallbackManifest);
        }

        /// <summary>
        /// Compares counts, manifest digest and JSON, catalog data, and the relative-path and index
        /// maps, then finishes with BundleFieldsEqual. assetsByPath and assetPathSet are not part
        /// of this check.
        /// </summary>
        internal static bool BundleEqualsWithComparer(Bundle @this, Bundle objTemp, IEqualityComparer comp, Unit unitVar) {
            return @this.count.Equals(objTemp.count) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.ds2Count, objTemp.ds2Count) && string.Equals(@this.manifestSha256, objTemp.manifestSha256) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, @this.manifest2, objTemp.manifest2) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonArray>(comp, @this.catalogItems, objTemp.catalogItems) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, JsonObject>>(comp, @this.catalogById, objTemp.catalogById) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, Asset>>(comp, @this.assetsByRelativePath, objTemp.assetsByRelativePath) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, JsonObject>>(comp, @this.indexByPath, objTemp.indexByPath) && BundleFieldsEqual(@this, objTemp, comp, null);
        }

        /// <summary>
        /// Second half of BundleEqualsChecked. It uses F# ER equality, under which NaN equals
        /// itself, for indexByPath, categoryCounts, aliases, the path sets and fallbackManifest,
        /// and plain string equality for the text fields.
        /// </summary>
        internal static bool BundleEquals(Bundle @this, Bundle objTemp, Unit unitVar) {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, JsonObject>>(@this.indexByPath, objTemp.indexByPath) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<System.Tuple<string, int>>>(@this.categoryCounts, objTemp.categoryCounts) && string.Equals(@this.health, objTemp.health) && string.Equals(@this.prefix2, objTemp.prefix2) && string.Equals(@this.lineScriptPolicy, objTemp.lineScriptPolicy) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(@this.aliases, objTemp.aliases) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.allowedExtensions, objTemp.allowedExtensions) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.excludedPaths, objTemp.excludedPaths) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.ignoredPaths, objTemp.ignoredPaths) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<JsonObject>>(@this.fallbackManifest, objTemp.fallbackManifest);
        }

        /// <summary>
        /// Checks every Bundle field: first the asset maps, path set, counts, manifest and catalog,
        /// then everything else through BundleEquals. Cheaper or more likely differing checks
        /// placed earlier can stop the chain sooner.
        /// </summary>
        internal static bool BundleEqualsChecked(Bundle @this, Bundle objTemp, Unit unitVar) {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, Asset>>(@this.assetsByPath, objTemp.assetsByPath) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.assetPathSet, objTemp.assetPathSet) && @this.count.Equals(objTemp.count) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.ds2Count, objTemp.ds2Count) && string.Equals(@this.manifestSha256, objTemp.manifestSha256) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(@this.manifest2, objTemp.manifest2) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonArray>(@this.catalogItems, objTemp.catalogItems) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, JsonObject>>(@this.catalogById, objTemp.catalogById) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, Asset>>(@this.assetsByRelativePath, objTemp.assetsByRelativePath) && BundleEquals(@this, objTemp, null);
        }

        /// <summary>
        /// These properties forward to CatalogData. Each read returns whatever that property
        /// returns at the time.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpMap<string, string> unboundLogicalModeToManifestKey { get { return global::Serialization.CatalogData.LogicalCountNames; } }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpList<System.Tuple<string, string>> previewCapabilityDslFiles { get { return global::Serialization.CatalogData.PreviewFiles; } }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpSet<string> indexJsonPaths { get { return global::Serialization.CatalogData.KeySet; } }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpList<string> OrderedPaths { get { return global::Serialization.CatalogData.ManifestFiles; } }
        /// <summary>
        /// Looks first for the conventional key "dsl/models/{id}.ds2", so id "coat" tries
        /// "dsl/models/coat.ds2". Only if that is absent does it read the catalog item's ds2.path
        /// and look that up. The tuple carries whichever path matched, and null means neither was
        /// found. A ds2.path that is not a JSON string makes GetValue throw instead of returning
        /// null.
        /// </summary>
        internal static FSharpOption<System.Tuple<string, Asset>> tryResolveModelDs2Asset(FSharpOption<JsonObject> catalogItemOpt, FSharpMap<string, Asset> files, string id) { string pathValue = "dsl/models/" + id + ".ds2"; var value = files.TryFind(pathValue); if (value is not null) { return Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, Asset>>.Some(Tuple.Create(pathValue, value.Value)); } if (catalogItemOpt is not null) { var payload = catalogItemOpt.Value; object dsl2Node = payload!.ContainsKey("ds2") ? payload["ds2"] : null; if (dsl2Node is not null && dsl2Node is JsonObject && payload["ds2"]["path"] is not null) { var path = payload["ds2"]["path"].GetValue<string>(); var asset = files.TryFind(path); if (asset is not null) { return Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, Asset>>.Some(Tuple.Create(path, asset.Value)); } } } return null; }
        /// <summary>
        /// Follows sewingPreview.dslV2.path in the catalog item and returns the map lookup for it
        /// directly. A missing catalog item, a sewingPreview that is not an object, or an absent
        /// dslV2 or path gives null.
        /// </summary>
        internal static FSharpOption<Asset> tryResolveSewingV2Asset(FSharpOption<JsonObject> catalogItemOpt, FSharpMap<string, Asset> files) { if (catalogItemOpt is not null) { var payload = catalogItemOpt.Value; object sewingPreviewNode = payload!.ContainsKey("sewingPreview") ? payload["sewingPreview"] : null; if (sewingPreviewNode is not null && sewingPreviewNode is JsonObject) { var preview = payload["sewingPreview"]; object dslV2Node = preview["dslV2"]; if (dslV2Node is not null && preview["dslV2"]["path"] is not null) { return files.TryFind(preview["dslV2"]["path"].GetValue<string>()); } } } return null; }

        /// <summary>
        /// Maps the lower-cased extension to a content type, so "Scene.GLB" gives
        /// "model/gltf-binary". Text formats, including .md and .ds2, get a UTF-8 charset, and .hdr
        /// is served as raw octets. Any other extension, or none, throws, so only listed types can
        /// be served.
        /// </summary>
        internal static string contentType(string filename) { var extension = Path.GetExtension(filename).ToLowerInvariant(); if (string.Equals(extension, ".html")) return "text/html; charset=utf-8"; else if (string.Equals(extension, ".js") || string.Equals(extension, ".mjs")) return "text/javascript; charset=utf-8"; else if (string.Equals(extension, ".json")) return "application/json; charset=utf-8"; else if (string.Equals(extension, ".css")) return "text/css; charset=utf-8"; else if (string.Equals(extension, ".txt") || string.Equals(extension, ".md") || string.Equals(extension, ".ds2")) return "text/plain; charset=utf-8"; else if (string.Equals(extension, ".glb")) return "model/gltf-binary"; else if (string.Equals(extension, ".zip")) return "application/zip"; else if (string.Equals(extension, ".png")) return "image/png"; else if (string.Equals(extension, ".jpg") || string.Equals(extension, ".jpeg")) return "image/jpeg"; else if (string.Equals(extension, ".webp")) return "image/webp"; else if (string.Equals(extension, ".hdr")) return "application/octet-stream"; else throw new InvalidOperationException("Unsupported public library file."); }

        /// <summary>
        /// Guard that turns a failed DS2 identity comparison into an exception. It returns normally
        /// only when the passed condition is true.
        /// </summary>
        internal static void RequireDs2Identity(bool value) { if (value) { return; } else { throw new InvalidOperationException("DS2 publication identity, coverage or validation metadata differs."); } }

        /// <summary>
        /// Wraps the node in a NodeStringReader and hands it back as an F# function from a field
        /// name to a string. The lookup rules live in that class.
        /// </summary>
        internal static FSharpFunc<string, string> CreateStringReader(JsonNode node) {
            return new NodeStringReader(node);
        }

        /// <summary>
        /// Same pattern as CreateStringReader, returning an IntFieldReader as a function from field
        /// name to int.
        /// </summary>
        internal static FSharpFunc<string, int> CreateIntReader(JsonNode node) {
            return new IntFieldReader(node);
        }

        /// <summary>
        /// Same pattern, returning a DoubleFieldReader as a function from field name to double.
        /// </summary>
        internal static FSharpFunc<string, double> CreateDoubleReader(JsonNode node) {
            return new DoubleFieldReader(node);
        }

        /// <summary>
        /// Text is accepted only when it is non-empty, at most 2048 UTF-16 chars, and contains no
        /// char matched by ControlCharFilter.
        /// </summary>
        internal static bool IsSafeText(string value) {
            return !string.IsNullOrEmpty(value) && value.Length <= 2048 && !Microsoft.FSharp.Collections.SeqModule.Exists<char>(ControlCharFilter.Instance, value);
        }

        /// <summary>
        /// Requires the literal prefix "sha256:" followed by exactly 64 lowercase hex digits.
        /// Uppercase hex and null are rejected.
        /// </summary>
        internal static bool IsSha256Digest(string value) {
            return value == null ? false : System.Text.RegularExpressions.Regex.IsMatch(value, "^sha256:[a-f0-9]{64}$");
        }

        /// <summary>
        /// Linear membership test on an F# list using ordinal string equality. The second argument
        /// does not affect the result.
        /// </summary>
        internal static bool ContainsVersion<a>(string version, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) {
                // The empty F# list is the only node whose TailOrNull is null, so reaching it
                // means no element matched.
                if (xs1.TailOrNull != null) {
                } else {
                    return false;
                }
                var tmp = xs1;
                var tail = tmp.TailOrNull;
                var head = tmp.HeadOrDefault;
                // string.Equals is ordinal and case-sensitive, so "V1" does not match "v1". Two
                // nulls match.
                if (string.Equals(version, head)) {
                    return true;
                }
                xs1 = tail;
            }
        }

        /// <summary>
        /// Same walk as ContainsVersion, testing whether mode appears in the list.
        /// </summary>
        internal static bool ContainsMode<a>(string mode, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) {
                // Stops at the empty-list node and reports false.
                if (xs1.TailOrNull != null) {
                } else {
                    return false;
                }
                var tmp = xs1;
                var tail = tmp.TailOrNull;
                var head = tmp.HeadOrDefault;
                if (string.Equals(mode, head)) {
                    return true;
                }
                xs1 = tail;
            }
        }

        /// <summary>
        /// Same walk, testing whether verification appears in the list. The search is linear, so it
        /// costs one comparison per element up to the first match.
        /// </summary>
        internal static bool ContainsVerification<a>(string verification, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) {
                // Reaching the terminating empty node means every element was compared and none
                // matched.
                if (xs1.TailOrNull != null) {
                } else {
                    return false;
                }
                var tmp = xs1;
                var tail = tmp.TailOrNull;
                var head = tmp.HeadOrDefault;
                if (string.Equals(verification, head)) {
                    return true;
                }
                xs1 = tail;
            }
        }

        /// <summary>
        /// Same walk, testing whether kind appears in the list. An empty list returns false at
        /// once.
        /// </summary>
        internal static bool ContainsKind<a>(string kind, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) {
                if (xs1.TailOrNull != null) {
                } else {
                    return false;
                }
                var tmp = xs1;
                var tail = tmp.TailOrNull;
                var head = tmp.HeadOrDefault;
                // The comparison is exact, with no trimming or case folding of either side.
                if (string.Equals(kind, head)) {
                    return true;
                }
                xs1 = tail;
            }
        }

        /// <summary>
        /// Guard for open-asset checks. A false condition throws, naming identity, source pins,
        /// usage terms and coverage as the compared aspects.
        /// </summary>
        internal static void RequireOpenAssetIdentity(bool value) {
            if (value) {
                return;
            } else {
                throw new System.InvalidOperationException("Open asset identity, source pins, usage terms or coverage differs.");
            }
        }

        /// <summary>
        /// Returns a StringFieldReader over the node as an F# function from field name to string.
        /// Any trimming happens inside that class.
        /// </summary>
        internal static FSharpFunc<string, string> CreateTrimmedStringReader(JsonNode node) {
            return new StringFieldReader(node);
        }
    }
}
