/*
 * Adds to HostState the checks and storage used when handling project operations: a revision
 * precondition, a payload fingerprint, and a disk cache for the studio views HTML bundle.
 * evaluateCasPrecondition either lets a request through or returns a (status, code, message)
 * rejection, and it writes diagnostic fields into the caller's result object.
 * computeCanonicalPayloadHash hashes the operation name together with a canonical form of the
 * payload. The studio views methods share one directory per normalized source hash under
 * artifactStoreDir. Its meta file records studioViewsBuildKey, and cached HTML is reused only
 * while that key matches. Smaller helpers resolve asset paths, create random link ids and read
 * JSON integers.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    public partial class HostState
    {
        /// <summary>
        /// Returns null (F# None) when the request may proceed, which happens when no expected
        /// revision was supplied or it matches the active one. Otherwise it returns
        /// Some("REJECTED", code, message), and by then it has already added expectedRevision and
        /// actualRevision to resultObj.
        /// </summary>
        internal FSharpOption<Tuple<string, string, string>> evaluateCasPrecondition(
            FSharpOption<JsonObject> payloadOpt,
            JsonObject resultObj)
        {
            FSharpOption<string> expectedOpt = HostProposeEngine.getExpectedRevision(payloadOpt);
            if (expectedOpt == null)
            {
                return null;
            }

            string expected = expectedOpt.Value;
            // A blank value counts as malformed, not as a conflict. For example, "  " yields
            // HOST-E422, and expectedRevision is written as "" rather than echoing the raw input.
            if (string.IsNullOrWhiteSpace(expected))
            {
                resultObj["expectedRevision"] = JsonValue.Create("");
                resultObj["actualRevision"] = JsonValue.Create(revision);
                return FSharpOption<Tuple<string, string, string>>.Some(
                    new Tuple<string, string, string>(
                        "REJECTED",
                        "HOST-E422_INVALID_REVISION",
                        "If provided, 'expected_revision' (or 'expected_base_revision') must be a non-empty string."));
            }

            // The comparison is delegated entirely to isMatchingActiveCasRevision, and a match
            // means there is no objection.
            if (this.isMatchingActiveCasRevision(expected))
            {
                return null;
            }

            resultObj["expectedRevision"] = JsonValue.Create(expected);
            resultObj["actualRevision"] = JsonValue.Create(revision);
            // Recovery guidance is attached only on a real conflict, telling the client to re-read
            // the active revision before retrying.
            resultObj["recoveryOperation"] = JsonValue.Create("melronor.project.get");
            resultObj["recoveryHint"] =
                JsonValue.Create("Read the current active revision with melronor.project.get and retry with matching expected_revision.");
            return FSharpOption<Tuple<string, string, string>>.Some(
                new Tuple<string, string, string>(
                    "REJECTED",
                    "HOST-E409_REVISION_CONFLICT",
                    $"Expected revision '{expected}' does not match active revision '{revision}'"));
        }

        /// <summary>
        /// The result is the SHA-256 hex of "opName|canonicalJson", with idempotency_key and
        /// idempotencyKey stripped, so two retries that differ only in that key hash equally. A
        /// missing payload and one that canonicalizes to null both become "{}", so both hash
        /// "opName|{}".
        /// </summary>
        internal string computeCanonicalPayloadHash(string opName, FSharpOption<JsonObject> payloadOpt)
        {
            var ignoredKeys = new FSharpSet<string>(new[] { "idempotency_key", "idempotencyKey" });

            string canonicalPayload;
            if (payloadOpt != null)
            {
                JsonNode canonicalNode = this.canonicalizeJsonNode(payloadOpt.Value, ignoredKeys);
                canonicalPayload = canonicalNode == null ? "{}" : canonicalNode.ToJsonString();
            }
            else
            {
                canonicalPayload = "{}";
            }

            // The opName prefix keeps identical payloads sent to different operations from sharing
            // a hash.
            return HostSerializers.computeSha256Hex($"{opName}|{canonicalPayload}");
        }

        /// <summary>
        /// Only builds paths and checks nothing on disk. Null or empty hashes give None, otherwise
        /// the pair is (html path, meta path) inside artifactStoreDir/normShaHex.
        /// </summary>
        internal FSharpOption<Tuple<string, string>> studioViewsPaths(string normShaHex)
        {
            if (string.IsNullOrEmpty(normShaHex))
            {
                return null;
            }

            string studioDir = Path.Combine(artifactStoreDir, normShaHex);
            return FSharpOption<Tuple<string, string>>.Some(
                new Tuple<string, string>(
                    Path.Combine(studioDir, "ds_studio_views.html"),
                    Path.Combine(studioDir, "ds_studio_views.meta.json")));
        }

        /// <summary>
        /// Reports whether any studio views HTML exists for this hash, at the top level or in any
        /// subfolder. It ignores the meta file and the build key, so an outdated file still counts
        /// as present.
        /// </summary>
        internal bool hasStaleStudioViewsOnDisk(string normShaHex)
        {
            if (string.IsNullOrEmpty(normShaHex))
            {
                return false;
            }

            string studioDir = Path.Combine(artifactStoreDir, normShaHex);
            if (!Directory.Exists(studioDir))
            {
                return false;
            }

            string currentHtmlLeaf = Path.Combine(studioDir, "ds_studio_views.html");
            if (File.Exists(currentHtmlLeaf))
            {
                return true;
            }

            try
            {
                // The recursive search finds copies in nested folders. An enumeration failure such
                // as denied access is reported as false instead of being thrown.
                return Directory.EnumerateFiles(studioDir, "ds_studio_views.html", SearchOption.AllDirectories).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A cache hit needs both files to exist and the meta buildCommit to equal
        /// studioViewsBuildKey under ordinal comparison. The returned sha256 is recomputed from the
        /// HTML that was read, not taken from the meta file. Any read or parse error is treated as
        /// a miss.
        /// </summary>
        internal FSharpOption<Tuple<string, string, string, string>> tryReadCachedStudioViewsHtml(string normShaHex)
        {
            FSharpOption<Tuple<string, string>> paths = this.studioViewsPaths(normShaHex);
            if (paths == null)
            {
                return null;
            }

            string htmlAbs = paths.Value.Item1;
            string metaAbs = paths.Value.Item2;
            if (!File.Exists(htmlAbs) || !File.Exists(metaAbs))
            {
                return null;
            }

            try
            {
                string metaRaw = File.ReadAllText(metaAbs, Encoding.UTF8);
                JsonNode metaNode = JsonNode.Parse(metaRaw, null, default(JsonDocumentOptions));
                string buildCommit = "";
                // A buildCommit that is missing or not a string falls back to the empty default
                // rather than throwing.
                if (metaNode is JsonObject metaObject && metaObject["buildCommit"] != null)
                {
                    try
                    {
                        buildCommit = metaObject["buildCommit"].GetValue<string>();
                    }
                    catch (Exception)
                    {
                        buildCommit = "";
                    }
                }

                if (string.Equals(buildCommit, studioViewsBuildKey, StringComparison.Ordinal))
                {
                    string htmlContent = File.ReadAllText(htmlAbs, Encoding.UTF8);
                    string actualSha = HostSerializers.computeSha256Hex(htmlContent);
                    return FSharpOption<Tuple<string, string, string, string>>.Some(
                        new Tuple<string, string, string, string>("ds_studio_views.html", "hmi", actualSha, htmlContent));
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the HTML first and then the meta file, and does nothing when zero retention is
        /// active. Errors are swallowed. A failure between the two writes leaves HTML without meta,
        /// which tryReadCachedStudioViewsHtml treats as a miss while hasStaleStudioViewsOnDisk
        /// still reports true.
        /// </summary>
        internal void persistStudioViewsHtml(string normShaHex, string htmlContent, string itemSha)
        {
            if (HostPrivacy.isZeroRetentionActive())
            {
                return;
            }

            FSharpOption<Tuple<string, string>> paths = this.studioViewsPaths(normShaHex);
            if (paths == null)
            {
                return;
            }

            string htmlAbs = paths.Value.Item1;
            string metaAbs = paths.Value.Item2;
            try
            {
                string parent = Path.GetDirectoryName(htmlAbs);
                Directory.CreateDirectory(parent);
                // new UTF8Encoding(false) writes no byte-order mark, so the file bytes match the
                // UTF-8 content that was hashed.
                File.WriteAllText(htmlAbs, htmlContent, new UTF8Encoding(false));
                var metaObject = new JsonObject();
                metaObject["buildCommit"] = JsonValue.Create(studioViewsBuildKey);
                metaObject["sha256"] = JsonValue.Create(itemSha);
                // The meta file ends with a newline and CRLF is normalized to LF, so its bytes are
                // the same on every platform.
                File.WriteAllText(
                    metaAbs,
                    (metaObject.ToJsonString(HostSerializers.jsonOptions) + "\n").Replace("\r\n", "\n"),
                    new UTF8Encoding(false));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Owner-level wrapper around tryGetOrBuildStudioViewsForCaller. An Ok result becomes Some,
        /// while any error becomes None and its details are dropped.
        /// </summary>
        internal FSharpOption<Tuple<string, string, string, string>> getOrBuildStudioViewsHtml(string normShaHex, FSharpOption<string> srcOpt)
        {
            var result = this.tryGetOrBuildStudioViewsForCaller(normShaHex, srcOpt, true, "owner");
            if (result.IsOk)
            {
                return FSharpOption<Tuple<string, string, string, string>>.Some(result.ResultValue);
            }

            return null;
        }

        /// <summary>
        /// The source is recorded through recordCompiledSource, whose normalized hash keys the URLs
        /// and the cache. The sourceSha256 fields, however, carry srcSha exactly as passed. HTML is
        /// built only for eager generation or inline requests, so plain metadata calls stay cheap.
        /// </summary>
        internal Tuple<JsonObject, string, string> buildStudioViewsMetadataNode(
            string src,
            string srcSha,
            string projectName,
            bool eagerGenerate,
            bool includeInlineHtml)
        {
            string normalizedSourceSha = this.recordCompiledSource(srcSha, src);
            string publicOrigin = HostLibrary.resolvePublicOrigin();
            string previewRelativeUrl = $"/api/artifact/preview/{normalizedSourceSha}/ds_studio_views.html";
            string downloadRelativeUrl = $"/api/artifact/download/{normalizedSourceSha}/ds_studio_views.html";
            // Absolute URLs are the resolved public origin plus the relative path, and both forms
            // are emitted for clients that use either.
            string previewUrl = publicOrigin + previewRelativeUrl;
            string downloadUrl = publicOrigin + downloadRelativeUrl;

            var metadata = new JsonObject();
            // schema discriminator for the studio views bundle.
            metadata["schema"] = JsonValue.Create("melronor-studio-views-bundle/1");
            metadata["artifactName"] = JsonValue.Create("ds_studio_views.html");
            metadata["projectName"] = JsonValue.Create(projectName);
            metadata["sourceSha256"] = JsonValue.Create(srcSha);
            metadata["previewUrl"] = JsonValue.Create(previewUrl);
            metadata["downloadUrl"] = JsonValue.Create(downloadUrl);
            metadata["relativePreviewUrl"] = JsonValue.Create(previewRelativeUrl);
            metadata["relativeDownloadUrl"] = JsonValue.Create(downloadRelativeUrl);
            metadata["offlineStandaloneHtml"] = JsonValue.Create(true);
            metadata["includedViews"] = new JsonArray(new JsonNode[]
            {
                JsonValue.Create("flow"),
                JsonValue.Create("dag"),
                JsonValue.Create("seqdiag"),
                JsonValue.Create("neon3d"),
                JsonValue.Create("timing"),
                JsonValue.Create("doc"),
                JsonValue.Create("causal"),
                JsonValue.Create("milsSimulation"),
            });

            // Describes the tool call a client can issue to fetch the same artifact by name and
            // source hash.
            var getCall = new JsonObject();
            getCall["name"] = JsonValue.Create("melronor.artifact.get");
            var getArgs = new JsonObject();
            getArgs["name"] = JsonValue.Create("ds_studio_views.html");
            getArgs["sourceSha256"] = JsonValue.Create(srcSha);
            getCall["arguments"] = getArgs;
            metadata["mcpGetCall"] = getCall;

            // Populate build metadata (sha256 + bytes) only when eager-generate is on
            // or the caller asked to inline the HTML.
            if (eagerGenerate || includeInlineHtml)
            {
                FSharpOption<Tuple<string, string, string, string>> built =
                    this.getOrBuildStudioViewsHtml(normalizedSourceSha, FSharpOption<string>.Some(src));
                // If the build fails, sha256, bytes and html are simply left out, and the metadata
                // is still returned.
                if (built != null)
                {
                    string itemSha = built.Value.Item3;
                    string htmlContent = built.Value.Item4;
                    metadata["sha256"] = JsonValue.Create(itemSha);
                    // Counts UTF-8 bytes, not characters, so "é" counts as 2.
                    metadata["bytes"] = JsonValue.Create(Encoding.UTF8.GetByteCount(htmlContent));
                    if (includeInlineHtml)
                    {
                        metadata["html"] = JsonValue.Create(htmlContent);
                    }
                }
            }

            return new Tuple<JsonObject, string, string>(metadata, previewUrl, downloadUrl);
        }

        /// <summary>
        /// The repository copy wins, and the fallback is wwwroot under the app base directory. Both
        /// slash styles are mapped to the platform separator, so "js/app.js" becomes "js\app.js" on
        /// Windows. The result is None when neither file exists.
        /// </summary>
        internal FSharpOption<string> resolveStudioBundleAssetPath(string repoRelPath, string wwwrootRelPath)
        {
            string repoAbs = this.resolveRepoAssetPath(repoRelPath);
            if (File.Exists(repoAbs))
            {
                return FSharpOption<string>.Some(repoAbs);
            }

            string normalized = wwwrootRelPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            string baseDir = AppContext.BaseDirectory;
            string wwwrootAbs = Path.Combine(baseDir, "wwwroot", normalized);
            if (File.Exists(wwwrootAbs))
            {
                return FSharpOption<string>.Some(wwwrootAbs);
            }

            return null;
        }

        internal string generatePublicLinkId()
        {
            // 16 bytes from the cryptographic random generator become 32 lowercase hex characters,
            // giving a 36-character id such as "lnk-" followed by the hex.
            return "lnk-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        /// <summary>
        /// Tries a stored long, then a stored int, then a JsonElement number, which is the case for
        /// values parsed from text. Objects, arrays, strings, null and numbers without an exact
        /// Int64 form, such as 1.5 parsed from JSON, give None.
        /// </summary>
        internal FSharpOption<long> tryReadJsonInt64(JsonNode node)
        {
            if (node is JsonValue value)
            {
                long intValue = 0L;
                int uintValue = 0;
                JsonElement element = default(JsonElement);
                if (value.TryGetValue<long>(out intValue))
                {
                    return FSharpOption<long>.Some(intValue);
                }

                // Covers values created from an int, which are widened to long.
                if (value.TryGetValue<int>(out uintValue))
                {
                    return FSharpOption<long>.Some((long)uintValue);
                }

                if (value.TryGetValue<JsonElement>(out element)
                    && element.ValueKind == JsonValueKind.Number
                    && element.TryGetInt64(out intValue))
                {
                    return FSharpOption<long>.Some(intValue);
                }

                return null;
            }

            return null;
        }
    }
}
