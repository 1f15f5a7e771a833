using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // 002-views: the library bundle loader (loadFromRoot) and the large-file pin check that
    // AssetLoader hands files over 4 MiB to (ljc), put together from the pieces in HostLibrary.10-17.
    public static partial class HostLibrary
    {
        /// <summary>
        /// Hashes a file too large to keep in memory through one read handle and checks it against
        /// its pin; the bytes are not cached (None), so Asset.Bytes reads them again when served.
        /// </summary>
        internal static Tuple<FSharpOption<byte[]>, string> ljc(long size, bool isGlb, string fullPath, string pinnedHash, Unit unitVar)
        {
            using FileStream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, FileOptions.SequentialScan);
            if (stream.Length != size)
                throw new InvalidOperationException("Library asset pin mismatch.");
            if (isGlb)
            {
                byte[] header = new byte[12];
                stream.ReadExactly(header, 0, 12);
                if (BitConverter.ToUInt32(header, 0) != 0x46546C67u || BitConverter.ToUInt32(header, 4) != 2u || BitConverter.ToUInt32(header, 8) != size)
                    throw new InvalidOperationException("Invalid preview GLB header.");
                stream.Position = 0L;
            }
            string hash = Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
            if (!string.Equals(pinnedHash, string.Concat("sha256:", hash)))
                throw new InvalidOperationException("Library asset pin mismatch.");
            return new Tuple<FSharpOption<byte[]>, string>(null, hash);
        }

        internal static JsonObject ReadJsonAsset(FSharpMap<string, Asset> files, string path)
        {
            return JsonNode.Parse(Utf8.GetString(files[path].Bytes)).AsObject();
        }

        internal static FSharpSet<string> ReadStringSet(JsonObject manifest, string key)
        {
            if (manifest[key] is JsonArray values)
                return SetModule.OfSeq(SeqModule.Map(JsonValueText.Instance, (IEnumerable<JsonNode>)values));
            if (manifest[key] is JsonObject keyed)
                return SetModule.OfSeq(SeqModule.Map(JsonKeyText.Instance, (IEnumerable<KeyValuePair<string, JsonNode>>)keyed));
            return SetModule.Empty<string>();
        }

        internal sealed class JsonValueText : FSharpFunc<JsonNode, string>
        {
            internal static readonly JsonValueText Instance = new JsonValueText();
            public override string Invoke(JsonNode value) { return value.GetValue<string>(); }
        }

        internal sealed class JsonKeyText : FSharpFunc<KeyValuePair<string, JsonNode>, string>
        {
            internal static readonly JsonKeyText Instance = new JsonKeyText();
            public override string Invoke(KeyValuePair<string, JsonNode> entry) { return entry.Key; }
        }

        /// <summary>
        /// Loads and verifies the public library package under root: library-manifest.json lists
        /// every file with its byte length and "sha256:" pin; each file is checked (AssetLoader),
        /// the fixed documents (OrderedPaths) must be among them, and the catalog, open-asset index,
        /// thumbnails, category counts and page script policies are read from the verified files.
        /// Any failure throws; BundleLoader turns that into the "not installed" result.
        /// </summary>
        internal static Bundle loadFromRoot(string root)
        {
            DirectoryInfo rootInfo = new DirectoryInfo(root);
            if (!rootInfo.Exists || rootInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                throw new InvalidOperationException(unavailableMessage);
            byte[] manifestBytes = File.ReadAllBytes(checkedPath(root, "library-manifest.json"));
            string manifestSha256 = ComputeSha256Hex(manifestBytes);
            JsonObject manifest = JsonNode.Parse(Utf8.GetString(manifestBytes)).AsObject();

            List<Tuple<string, string, string, bool, long, long, long, Tuple<string>>> entries = new List<Tuple<string, string, string, bool, long, long, long, Tuple<string>>>();
            foreach (JsonNode entry in ArrayFieldLookup(manifest).Invoke("files"))
            {
                FSharpFunc<string, string> text = StringFieldLookup(entry);
                string path = text.Invoke("path");
                string fullPath = checkedPath(root, path);
                FileInfo info = new FileInfo(fullPath);
                entries.Add(new Tuple<string, string, string, bool, long, long, long, Tuple<string>>(path, contentType(path), fullPath, path.EndsWith(".glb", StringComparison.OrdinalIgnoreCase), info.Length, info.LastWriteTimeUtc.Ticks, entry["bytes"].GetValue<long>(), new Tuple<string>(text.Invoke("sha256"))));
            }
            FSharpMap<string, Asset> files = MapModule.OfSeq(SeqModule.Map(new AssetLoader(root), entries));
            FSharpRef<FSharpMap<string, Asset>> loaded = new FSharpRef<FSharpMap<string, Asset>>(files);
            if (!ListModule.ForAll(new MapContainsName(loaded), OrderedPaths))
                throw new InvalidOperationException(unavailableMessage);

            JsonArray catalogItems = ArrayFieldLookup(ReadJsonAsset(files, "catalog.json")).Invoke("items");
            FSharpMap<string, JsonObject> catalogById = MapModule.Empty<string, JsonObject>();
            FSharpMap<string, Asset> thumbnails = MapModule.Empty<string, Asset>();
            foreach (JsonNode item in catalogItems)
            {
                string id = JsonIdReader.Instance.Invoke(item);
                catalogById = catalogById.Add(id, item.AsObject());
                if (HasThumbnailPredicate.Instance.Invoke(item))
                {
                    string expected = GetStringOrEmpty(item["thumbnail"], "path");
                    EnsureThumbnailPublished(ThumbnailPathFilter.Instance.Invoke(expected));
                    thumbnails = thumbnails.Add(id, ValidateAssetEntry(files, item["thumbnail"], expected));
                }
            }
            FSharpSet<string> modelIds = SetModule.OfSeq(MapModule.Keys(catalogById));
            int ds2Count = SeqModule.Length(SeqModule.Filter(HasDs2KeyPredicate.Instance, (IEnumerable<JsonNode>)catalogItems));

            JsonObject openIndex = ReadJsonAsset(files, "open-assets/index.json");
            FSharpMap<string, JsonObject> openById = MapModule.Empty<string, JsonObject>();
            if (openIndex["assets"] is JsonArray openAssets)
            {
                foreach (JsonNode asset in openAssets)
                {
                    Tuple<string, JsonNode> pair = IdNodePairer.Instance.Invoke(asset);
                    openById = openById.Add(pair.Item1, pair.Item2.AsObject());
                }
            }

            Dictionary<string, int> counts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (JsonNode item in catalogItems)
            {
                string category = CategoryReader.Instance.Invoke(item);
                counts[category] = counts.TryGetValue(category, out int n) ? n + 1 : 1;
            }
            List<Tuple<string, int>> countList = new List<Tuple<string, int>>();
            foreach (KeyValuePair<string, int> kv in counts)
                countList.Add(new Tuple<string, int>(kv.Key, kv.Value));
            FSharpList<Tuple<string, int>> categoryCounts = ListModule.SortWith(new CategoryCountOrder(), ListModule.OfSeq(countList));

            string scriptPolicy = files.ContainsKey("index.html") ? BuildContentSecurityPolicy(Utf8.GetString(files["index.html"].Bytes)) : BuildContentSecurityPolicy("");
            string lineScriptPolicy = files.ContainsKey("line-workbench.html") ? BuildContentSecurityPolicy(Utf8.GetString(files["line-workbench.html"].Bytes)) : BuildContentSecurityPolicy("");
            FSharpMap<string, string> lineDocumentPolicies = MapModule.OfSeq(SeqModule.Choose(LineExamplePageRewriter.Instance, SeqModule.Map(AssetPairOf.Instance, files)));

            return new Bundle(files, modelIds, catalogItems.Count, FSharpOption<int>.Some(ds2Count), manifestSha256, manifest, catalogItems, catalogById, thumbnails, openById, categoryCounts, GetStringOrEmpty(manifest, "health"), scriptPolicy, lineScriptPolicy, lineDocumentPolicies, ReadStringSet(manifest, "linePrefabIds"), ReadStringSet(manifest, "experimentalCapabilities"), ReadStringSet(manifest, "crankCapabilities"), FSharpOption<JsonObject>.Some(openIndex));
        }

        internal sealed class AssetPairOf : FSharpFunc<KeyValuePair<string, Asset>, Tuple<string, Asset>>
        {
            internal static readonly AssetPairOf Instance = new AssetPairOf();
            public override Tuple<string, Asset> Invoke(KeyValuePair<string, Asset> entry) { return new Tuple<string, Asset>(entry.Key, entry.Value); }
        }

        /// <summary>Named categories first, by name; the uncategorised "" last (EmptyFlagTupler).</summary>
        internal sealed class CategoryCountOrder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<string, int>, Tuple<string, int>, int>
        {
            public override int Invoke(Tuple<string, int> a, Tuple<string, int> b)
            {
                Tuple<int, string> ka = EmptyFlagTupler.Instance.Invoke(a), kb = EmptyFlagTupler.Instance.Invoke(b);
                int c = ka.Item1.CompareTo(kb.Item1);
                return c != 0 ? c : string.CompareOrdinal(ka.Item2, kb.Item2);
            }
        }
    }
}
