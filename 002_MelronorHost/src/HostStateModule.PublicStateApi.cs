/*
 * Serves HostState's read-side data: the AAS environment JSON, the package catalogue, HMI tag JSON
 * and package bytes. Each of these returns what aasRepo has stored if there is any, and otherwise
 * builds a package from the active source, SDF and IR. The environment and package-byte paths also
 * run the SMT-IDENT-1 naming checks and report the first violation along with a count.
 * Documentation, llms markdown and artifact lookups forward to HostDocsEngine or to HostState's
 * caller-aware methods with fixed scope defaults, while two wrappers set a context value around a
 * callback and restore it afterward.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    public partial class HostState
    {
        /// <summary>
        /// Takes one of three paths. With a stored environment it validates that text and returns
        /// it unchanged. With nothing stored it builds a package and checks the built environment.
        /// If the build fails it checks the SDF alone and, if that is clean, returns an empty
        /// environment skeleton.
        /// </summary>
        public FSharpResult<string, Tuple<string, string>> GetAasEnvironmentV3JsonChecked()
        {
            var storedOpt = aasRepo.GetEnvironmentV3Json();
            if (storedOpt != null)
            {
                var stored = storedOpt.Value;
                // Stays null unless errors survive the filter, so stored text that does not parse
                // to a JSON object, or that validates Ok, comes back as Ok(stored).
                Tuple<string, string> violation = null;
                try
                {
                    if (JsonNode.Parse(stored) is JsonObject environment)
                    {
                        var validation = Melronor.Aas.AasxPackageEngine.validateSequenceControlDataNaming(environment);
                        if (validation.IsError)
                        {
                            // Only errors that NoSequenceControlMissingFilter.Instance keeps are
                            // counted; if it drops them all, the stored JSON is still returned as
                            // Ok.
                            var errors = ListModule.Filter(NoSequenceControlMissingFilter.Instance, validation.ErrorValue);
                            if (!errors.IsEmpty)
                            {
                                var first = errors.Head;
                                // Example: three remaining errors whose first is (code, "x") give
                                // (code, "SMT-IDENT-1 validation failed (3 violation(s)): x").
                                violation = Tuple.Create(
                                    first.Item1,
                                    $"SMT-IDENT-1 validation failed ({errors.Length} violation(s)): {first.Item2}");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception thrown while parsing or validating is swallowed and treated as
                    // no violation, so the stored text is returned as Ok.
                    violation = null;
                }

                return violation != null
                    ? FSharpResult<string, Tuple<string, string>>.NewError(violation)
                    : FSharpResult<string, Tuple<string, string>>.NewOk(stored);
            }

            // Nothing is stored, so the enriched SDF JSON is serialized and passed to buildPackage
            // with the active source, twin binding, scan period and last verification report.
            var enrichedJson = HostSerializers.sdfToEnrichedJsonNode(activeSource, activeSdf, activeIr)
                .ToJsonString(HostSerializers.jsonOptions);
            var build = Melronor.Aas.AasxPackageEngine.buildPackage(
                activeSource,
                activeTwinBindingJsonOpt,
                null,
                activeIr.ScanPeriodMs,
                FSharpOption<Melronor.Runtime.VerificationReport>.Some(lastVerify),
                FSharpOption<string>.Some(enrichedJson));
            if (build.IsOk)
            {
                var built = build.ResultValue;
                // These violations are triples and the message uses Item3, whereas the stored path
                // uses Item2 of its pairs.
                var violations = computeSmtNamingViolations(activeSdf, FSharpOption<string>.Some(built.EnvironmentV3Json));
                if (!violations.IsEmpty)
                {
                    var first = violations.Head;
                    return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create(
                        first.Item1,
                        $"SMT-IDENT-1 validation failed ({violations.Length} violation(s)): {first.Item3}"));
                }
                return FSharpResult<string, Tuple<string, string>>.NewOk(built.EnvironmentV3Json);
            }

            // The build failed, so there is no environment JSON to check; naming is checked
            // against the SDF only, and this message carries no count.
            var fallbackViolations = computeSmtNamingViolations(activeSdf, null);
            if (!fallbackViolations.IsEmpty)
            {
                var first = fallbackViolations.Head;
                return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create(
                    first.Item1,
                    $"SMT-IDENT-1 validation failed: {first.Item3}"));
            }
            // Same empty-skeleton literal, trailing newline included, as the fallback in
            // GetAasEnvironmentV3Json.
            return FSharpResult<string, Tuple<string, string>>.NewOk(
                "{\"assetAdministrationShells\":[],\"submodels\":[],\"conceptDescriptions\":[]}\n");
        }

        /// <summary>
        /// Collapses every error into the empty skeleton, so a caller cannot tell a naming
        /// violation from an empty environment.
        /// </summary>
        public string GetAasEnvironmentV3Json()
        {
            var result = GetAasEnvironmentV3JsonChecked();
            if (result.IsOk) return result.ResultValue;
            return "{\"assetAdministrationShells\":[],\"submodels\":[],\"conceptDescriptions\":[]}\n";
        }

        /// <summary>
        /// Each summary from aasRepo.ListPackages becomes one entry, and packageCount equals the
        /// number of entries.
        /// </summary>
        public JsonObject GetAasPackagesJson()
        {
            var root = new JsonObject();
            root["schema"] = JsonValue.Create("melronor-aas-packages/1.0");
            var packages = new JsonArray();
            foreach (var summary in aasRepo.ListPackages())
            {
                // The prefix is stripped only for the URL; aasxSha256 keeps the original value.
                // Example: "sha256:ab12" gives downloadUrl "/api/aas/packages/ab12/project.aasx".
                var sha = summary.AasxSha256.Replace("sha256:", "");
                var entry = new JsonObject();
                entry["aasxSha256"] = JsonValue.Create(summary.AasxSha256);
                entry["bytes"] = JsonValue.Create(summary.Bytes);
                entry["projectName"] = JsonValue.Create(summary.ProjectName);
                entry["projectUid"] = JsonValue.Create(summary.ProjectUid);
                entry["shellId"] = JsonValue.Create(summary.ShellId);
                entry["sourceSha256"] = JsonValue.Create(summary.SourceSha256);
                entry["twinBindingSha256"] = JsonValue.Create(summary.TwinBindingSha256);
                entry["sealDigest"] = JsonValue.Create(summary.SealDigest);
                entry["targetProfile"] = JsonValue.Create(summary.TargetProfile);
                entry["entryCount"] = JsonValue.Create(summary.EntryCount);
                entry["downloadUrl"] = JsonValue.Create($"/api/aas/packages/{sha}/project.aasx");
                packages.Add(entry);
            }
            root["packageCount"] = JsonValue.Create(packages.Count);
            root["packages"] = packages;
            return root;
        }

        /// <summary>
        /// Stored tags are returned verbatim. Otherwise a package is built with no twin binding and
        /// its HmiTagsJson is returned, or a fixed empty tag document if the build fails. No naming
        /// check runs on this path.
        /// </summary>
        public string GetHotHmiTagsJson()
        {
            var storedOpt = aasRepo.ReadHotHmiTagsJson();
            if (storedOpt != null) return storedOpt.Value;

            var enrichedJson = HostSerializers.sdfToEnrichedJsonNode(activeSource, activeSdf, activeIr)
                .ToJsonString(HostSerializers.jsonOptions);
            var build = Melronor.Aas.AasxPackageEngine.buildPackage(
                activeSource,
                null,
                null,
                activeIr.ScanPeriodMs,
                FSharpOption<Melronor.Runtime.VerificationReport>.Some(lastVerify),
                FSharpOption<string>.Some(enrichedJson));
            if (build.IsOk) return build.ResultValue.HmiTagsJson;
            return "{\"schema\":\"melronor-hmi-tags/1.0\",\"directPhysicalOutputWriteTags\":0,\"tags\":[]}\n";
        }

        /// <summary>
        /// The checks run in order: the per-package violation lookup first, then the byte fetch,
        /// then, only when no sha is given, the SDF naming check. Any error replaces the bytes, and
        /// Ok may carry None when the repository has no matching package.
        /// </summary>
        public FSharpResult<FSharpOption<Tuple<string, byte[]>>, Tuple<string, string>> TryGetAasPackageBytesChecked(FSharpOption<string> shaOrLatestOpt)
        {
            // An F# None arrives here as null, so requests for the latest package are looked up
            // under the empty string.
            var smtErrorOpt = TryGetSmtViolationError(shaOrLatestOpt != null ? shaOrLatestOpt.Value : "", "project.aasx");
            if (smtErrorOpt != null)
                return FSharpResult<FSharpOption<Tuple<string, byte[]>>, Tuple<string, string>>.NewError(smtErrorOpt.Value);

            var bytesOpt = aasRepo.TryGetPackageBytes(shaOrLatestOpt);
            if (shaOrLatestOpt == null)
            {
                var violations = computeSmtNamingViolations(activeSdf, null);
                if (!violations.IsEmpty)
                {
                    var first = violations.Head;
                    return FSharpResult<FSharpOption<Tuple<string, byte[]>>, Tuple<string, string>>.NewError(Tuple.Create(
                        first.Item1,
                        $"SMT-IDENT-1 validation failed ({violations.Length} violation(s)): {first.Item3}"));
                }
            }
            return FSharpResult<FSharpOption<Tuple<string, byte[]>>, Tuple<string, string>>.NewOk(bytesOpt);
        }

        public JsonObject GetDocsCatalogJsonForScope(bool isPublicMcp)
        {
            return HostDocsEngine.getDocsCatalogJsonForScope(isPublicMcp, buildCommitOpt, new RepoAssetPathResolver(this));
        }

        /// <summary>
        /// Unlike the other documentation entry points, this passes a HostStateBinding rather than
        /// a RepoAssetPathResolver, and it fixes isPublicMcp to false.
        /// </summary>
        public JsonObject GetDocsCatalogJson()
        {
            return HostDocsEngine.getDocsCatalogJsonForScope(false, buildCommitOpt, new HostStateBinding(this));
        }

        public FSharpResult<JsonObject, Tuple<string, string>> SearchDocsJsonForScope(bool isPublicMcp, string queryStr, string verStr, string catFilter, int maxLimit)
        {
            return HostDocsEngine.searchDocsJsonForScope(isPublicMcp, buildCommitOpt, new RepoAssetPathResolver(this), queryStr, verStr, catFilter, maxLimit);
        }

        public FSharpResult<JsonObject, Tuple<string, string>> SearchDocsJson(string queryStr, string verStr, string catFilter, int maxLimit)
        {
            // Same as SearchDocsJsonForScope with isPublicMcp fixed to false.
            return HostDocsEngine.searchDocsJsonForScope(false, buildCommitOpt, new RepoAssetPathResolver(this), queryStr, verStr, catFilter, maxLimit);
        }

        public FSharpResult<JsonObject, Tuple<string, string>> ReadDocJsonForScope(bool isPublicMcp, string docIdRaw, string secRaw, string verStr)
        {
            return HostDocsEngine.readDocJsonForScope(isPublicMcp, buildCommitOpt, new RepoAssetPathResolver(this), examplesMap, docIdRaw, secRaw, verStr);
        }

        public FSharpResult<JsonObject, Tuple<string, string>> ReadDocJson(string docIdRaw, string secRaw, string verStr)
        {
            // Same as ReadDocJsonForScope with isPublicMcp fixed to false; examplesMap is passed
            // through to the engine.
            return HostDocsEngine.readDocJsonForScope(false, buildCommitOpt, new RepoAssetPathResolver(this), examplesMap, docIdRaw, secRaw, verStr);
        }

        public string BuildLlmsFullMarkdownForScope(bool isRemoteHttp, bool isVerifiedOwner)
        {
            return HostDocsEngine.buildLlmsFullMarkdownForScope(isRemoteHttp, isVerifiedOwner, buildCommitOpt, new RepoAssetPathResolver(this));
        }

        public string BuildLlmsFullMarkdown()
        {
            // Fixes isRemoteHttp to false and isVerifiedOwner to true.
            return HostDocsEngine.buildLlmsFullMarkdownForScope(false, true, buildCommitOpt, new RepoAssetPathResolver(this));
        }

        /// <summary>
        /// Looks up as caller "owner" with the flag set to true; every error is reduced to None,
        /// dropping its status and message.
        /// </summary>
        public FSharpOption<Tuple<string, string, string, string>> TryGetArtifactByShaAndName(string shaRaw, string nameRaw)
        {
            var result = TryGetArtifactForCaller(shaRaw, nameRaw, true, "owner");
            if (result.IsOk) return FSharpOption<Tuple<string, string, string, string>>.Some(result.ResultValue);
            return null;
        }

        /// <summary>
        /// Looks up as peer "unknown-peer". On failure it returns Choice2Of2 true only when the
        /// error's status code is 410, and false for any other error.
        /// </summary>
        public FSharpChoice<Tuple<string, string, string, string>, bool> TryGetPublicArtifactByLink(string linkIdRaw, string nameRaw)
        {
            var result = TryGetPublicArtifactByLinkForCaller(linkIdRaw, nameRaw, "unknown-peer");
            if (result.IsOk)
                return FSharpChoice<Tuple<string, string, string, string>, bool>.NewChoice1Of2(result.ResultValue);
            return FSharpChoice<Tuple<string, string, string, string>, bool>.NewChoice2Of2(result.ErrorValue.Item1 == 410);
        }

        public FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>> TryResolveSealedPlcBundle(JsonNode bundleRefNode)
        {
            // No period override is given, so rvelteria uses whatever default
            // TryResolveSealedPlcBundleWithPeriod applies for a missing period.
            return TryResolveSealedPlcBundleWithPeriod(bundleRefNode, null);
        }

        /// <summary>
        /// Both context flags are passed as false.
        /// </summary>
        public JsonObject DispatchOperation(string op, FSharpOption<JsonObject> payloadOpt, string reqId)
        {
            return DispatchOperationWithContext(op, payloadOpt, reqId, false, false);
        }

        /// <summary>
        /// The previous peer is restored in finally, even if run throws, so nested calls put back
        /// the outer peer when they unwind.
        /// </summary>
        public T WithCallerPeer<T>(string peer, FSharpFunc<Unit, T> run)
        {
            var previous = publicCallerPeer.Value;
            publicCallerPeer.Value = peer;
            try
            {
                return run.Invoke(null);
            }
            finally
            {
                publicCallerPeer.Value = previous;
            }
        }

        /// <summary>
        /// Follows the same save, set and restore pattern as WithCallerPeer, applied to
        /// httpAuthTokenContext; a None token is set as given.
        /// </summary>
        public T WithHttpAuthToken<T>(FSharpOption<string> tokenOpt, FSharpFunc<Unit, T> run)
        {
            var previous = httpAuthTokenContext.Value;
            httpAuthTokenContext.Value = tokenOpt;
            try
            {
                return run.Invoke(null);
            }
            finally
            {
                httpAuthTokenContext.Value = previous;
            }
        }
    }
}
