// HostState.TryResolveSealedPlcBundleWithPeriod: resolves a SILS bundleRef to a sealed PLC
// bundle from the in-memory store (sealedPlcBundles) or the bundle folders on disk
// (sils_bundle_manifest.json); the SILS endpoints call it and no file held it (002-state).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            // Lookup keys in the order a bundleRef object is read; bundleMatchesLookupPair knows
            // each of them.
            private static readonly string[] sealedBundleLookupKeys =
            {
                "bundleId", "id", "bundle_id", "executionId", "execution_id", "artifactRevision",
                "artifact_revision", "manifestSha256", "sourceSha256", "sourceHash", "canonicalDs2Sha256",
                "sealDigest", "stSha256", "ldXmlSha256"
            };

            /// <summary>
            /// A bundleRef is a string (matched against every id and hash, key "any") or an object
            /// with one lookup key and an optional expectedArtifactSha256 pin, which is returned
            /// beside the bundle. Among several matches the one sealed at the explicit period is
            /// taken, else the newest. Errors are (status, code, message).
            /// </summary>
            internal FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>> TryResolveSealedPlcBundleWithPeriod(JsonNode bundleRefNode, FSharpOption<int> explicitPeriodOpt)
            {
                string primaryKey = null;
                string primaryVal = null;
                FSharpOption<string> nestedShaOpt = null;
                if (bundleRefNode is JsonValue refValue && refValue.TryGetValue<string>(out string refText) && !string.IsNullOrWhiteSpace(refText))
                {
                    primaryKey = "any";
                    primaryVal = refText.Trim();
                }
                else if (bundleRefNode is JsonObject refObj)
                {
                    foreach (string key in sealedBundleLookupKeys)
                    {
                        if (refObj[key] is JsonValue v && v.TryGetValue<string>(out string s) && !string.IsNullOrWhiteSpace(s))
                        {
                            primaryKey = key;
                            primaryVal = s.Trim();
                            break;
                        }
                    }
                    if (refObj["expectedArtifactSha256"] is JsonValue pin && pin.TryGetValue<string>(out string pinText) && !string.IsNullOrWhiteSpace(pinText))
                        nestedShaOpt = FSharpOption<string>.Some(pinText.Trim());
                }
                if (primaryKey == null)
                {
                    return FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>>.NewError(
                        Tuple.Create(400, "SILS_BUNDLE_REF_INVALID", "SILS_BUNDLE_REF_INVALID: bundleRef must be a non-empty string or an object with bundleId, executionId, artifactRevision or a sealed SHA-256."));
                }

                var seenBundleIds = new HashSet<string>(StringComparer.Ordinal);
                var allMatches = new List<Tuple<DateTime, SealedPlcBundle>>();
                lock (sealedPlcBundles)
                {
                    foreach (string k in sealedPlcBundles.Keys.ToList())
                        CollectMatchingBundle(this, primaryVal, primaryKey, seenBundleIds, allMatches, k);
                }
                if (allMatches.Count == 0)
                {
                    // Bundles sealed by an earlier run are read back from their folders and kept
                    // in the store under their id and hashes.
                    string bundlesRoot = Path.Combine(artifactStoreDir, "sils-bundles");
                    if (Directory.Exists(bundlesRoot))
                    {
                        foreach (string dir in Directory.GetDirectories(bundlesRoot))
                        {
                            FSharpOption<SealedPlcBundle> loaded = readSealedBundleManifestFromDir(dir);
                            if (loaded == null) continue;
                            SealedPlcBundle b = loaded.Value;
                            if (!bundleMatchesLookupPair(b, primaryKey, primaryVal) || !seenBundleIds.Add(b.bundleId)) continue;
                            lock (sealedPlcBundles)
                            {
                                CacheSealedPlcBundle(this, b, b.bundleId);
                                CacheBundleByHash(this, b, b.manifestSha256);
                            }
                            allMatches.Add(Tuple.Create(Directory.GetLastWriteTimeUtc(dir), b));
                        }
                    }
                }
                if (allMatches.Count == 0)
                {
                    return FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>>.NewError(
                        Tuple.Create(404, "SILS_BUNDLE_NOT_FOUND", $"SILS_BUNDLE_NOT_FOUND: no sealed PLC bundle matches {primaryKey} '{primaryVal}'."));
                }
                var ordered = allMatches.OrderByDescending(m => m.Item1).Select(m => m.Item2).ToList();
                SealedPlcBundle chosen = explicitPeriodOpt != null
                    ? ordered.FirstOrDefault(b => b.scanPeriodMs == explicitPeriodOpt.Value) ?? ordered[0]
                    : ordered[0];
                return FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(Tuple.Create(chosen, nestedShaOpt));
            }
        }
    }
}
