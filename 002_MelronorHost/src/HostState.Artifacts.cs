// HostState artifact serving: the lookups the HTTP artifact routes (HostProgram.2) and the AAS
// package check call, over the artifact store (artifactStoreDir/<source sha hex>/<file>) and the
// published links; no file held them (002-state).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>Published links: linkId -> (source sha hex, file name, expiry).</summary>
            internal readonly ConcurrentDictionary<string, Tuple<string, string, DateTimeOffset>> publishedArtifactLinks =
                new ConcurrentDictionary<string, Tuple<string, string, DateTimeOffset>>(StringComparer.Ordinal);

            /// <summary>Revoked published artifacts, keyed "sha hex/file name".</summary>
            internal readonly ConcurrentDictionary<string, bool> revokedArtifacts =
                new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            /// <summary>The short name an export also stored each of its files under, keyed "sha hex/file name".</summary>
            internal readonly ConcurrentDictionary<string, string> exportedArtifactShortNames =
                new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// The name an artifact is revoked and checked under: the name an alias resolves to, or,
            /// for an exported file's own name, the short name its export stored it under too.
            /// </summary>
            internal string canonicalArtifactName(string shaRaw, string nameRaw)
            {
                string name = resolveArtifactAlias((nameRaw ?? "").Trim());
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(shaRaw);
                return hexOpt != null && exportedArtifactShortNames.TryGetValue(hexOpt.Value + "/" + name, out string shortName) ? shortName : name;
            }

            /// <summary>64 lower-case hex digits of a "sha256:"-prefixed or bare digest, else None.</summary>
            private static FSharpOption<string> tryNormalizeArtifactSha(string shaRaw)
            {
                string hex = (shaRaw ?? "").Trim();
                if (hex.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase)) hex = hex.Substring(7);
                hex = hex.ToLowerInvariant();
                return Regex.IsMatch(hex, "^[0-9a-f]{64}$") ? FSharpOption<string>.Some(hex) : null;
            }

            private FSharpOption<string> tryArtifactFilePath(string hex, string name)
            {
                if (string.IsNullOrWhiteSpace(name) || !string.Equals(Path.GetFileName(name), name)) return null;
                string path = Path.Combine(artifactStoreDir, hex, name);
                return File.Exists(path) ? FSharpOption<string>.Some(path) : null;
            }

            /// <summary>
            /// A text artifact as (name, kind, sha256, content). Errors carry (status, code,
            /// message, retryable). Internal compiler representations are served to the owner only.
            /// </summary>
            internal FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>> TryGetArtifactForCaller(string shaRaw, string nameRaw, bool isOwner, string peer)
            {
                string name = resolveArtifactAlias((nameRaw ?? "").Trim());
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(shaRaw);
                if (hexOpt == null)
                    return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewError(
                        Tuple.Create(422, "HOST-E422_INVALID_ARGUMENT", $"sourceSha256 '{shaRaw}' is not a SHA-256 digest.", false));
                if (!isOwner && HostMcpSpecs.isInternalCompilerArtifactName(canonicalArtifactName(shaRaw, name)))
                    return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewError(
                        Tuple.Create(403, "HOST-E403_SDF_READONLY_SEALED", "Internal compiler representations are available to the owner only.", false));
                string hex = hexOpt.Value;
                if (string.Equals(name, "ds_studio_views.html"))
                {
                    FSharpOption<Tuple<string, string, string, string>> views = tryReadCachedStudioViewsHtml(hex);
                    if (views != null)
                        return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewOk(views.Value);
                }
                else
                {
                    FSharpOption<string> pathOpt = tryArtifactFilePath(hex, name);
                    if (pathOpt != null)
                    {
                        string text = File.ReadAllText(pathOpt.Value, Encoding.UTF8);
                        string kind = Path.GetExtension(name).TrimStart('.').ToLowerInvariant();
                        return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewOk(
                            Tuple.Create(name, kind, HostSerializers.computeSha256Hex(text), text));
                    }
                }
                return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewError(
                    Tuple.Create(404, "HOST-E404_ARTIFACT_NOT_FOUND", $"Artifact '{name}' for sourceSha256 '{shaRaw}' not found in host cache.", false));
            }

            /// <summary>The (sha hex, name) a live link names, or (status, code, message).</summary>
            private FSharpResult<Tuple<string, string>, Tuple<int, string, string>> tryResolvePublicLink(string linkIdRaw, string nameRaw)
            {
                string name = (nameRaw ?? "").Trim();
                if (HostMcpSpecs.isInternalCompilerArtifactName(name))
                    return FSharpResult<Tuple<string, string>, Tuple<int, string, string>>.NewError(
                        Tuple.Create(403, "HOST-E403_SDF_READONLY_SEALED", "Internal compiler representations cannot be exposed through public artifact links."));
                if (!publishedArtifactLinks.TryGetValue((linkIdRaw ?? "").Trim(), out Tuple<string, string, DateTimeOffset> link) ||
                    !string.Equals(link.Item2, name, StringComparison.Ordinal))
                    return FSharpResult<Tuple<string, string>, Tuple<int, string, string>>.NewError(
                        Tuple.Create(404, "HOST-E404_ARTIFACT_NOT_FOUND", $"Published artifact link for '{name}' not found."));
                if (IsArtifactRevoked(link.Item1, link.Item2) || link.Item3 <= DateTimeOffset.UtcNow)
                    return FSharpResult<Tuple<string, string>, Tuple<int, string, string>>.NewError(
                        Tuple.Create(410, "HOST-E410_ARTIFACT_LINK_REVOKED", $"Published artifact link for '{name}' has been revoked or has expired."));
                return FSharpResult<Tuple<string, string>, Tuple<int, string, string>>.NewOk(Tuple.Create(link.Item1, link.Item2));
            }

            internal FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>> TryGetPublicArtifactByLinkForCaller(string linkIdRaw, string nameRaw, string peer)
            {
                FSharpResult<Tuple<string, string>, Tuple<int, string, string>> link = tryResolvePublicLink(linkIdRaw, nameRaw);
                if (link.IsError)
                    return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewError(
                        Tuple.Create(link.ErrorValue.Item1, link.ErrorValue.Item2, link.ErrorValue.Item3, false));
                return TryGetArtifactForCaller(link.ResultValue.Item1, link.ResultValue.Item2, false, peer);
            }

            internal bool IsArtifactRevoked(string shaRaw, string nameRaw)
            {
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(shaRaw);
                return hexOpt != null && revokedArtifacts.ContainsKey(hexOpt.Value + "/" + canonicalArtifactName(shaRaw, nameRaw));
            }

            /// <summary>
            /// (code, message) of the first SMT naming violation of the source behind an explicit
            /// sha, for the AAS artifact names only; None when the name is not governed or the
            /// source is not known to this host.
            /// </summary>
            internal FSharpOption<Tuple<string, string>> TryGetSmtViolationError(string shaRaw, string nameRaw)
            {
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(shaRaw);
                if (hexOpt == null || !isSmtGovernedArtifactName(nameRaw)) return null;
                string wanted = "sha256:" + hexOpt.Value;
                SdfDocument sdf = null;
                if (string.Equals(HostSerializers.computeSha256Hex(activeSource), wanted))
                    sdf = activeSdf;
                else
                    foreach (string src in revisionSources.Values)
                        if (string.Equals(HostSerializers.computeSha256Hex(src), wanted))
                        {
                            sdf = CoreEngine.parseAndAnalyzeDs2(src).Item1;
                            break;
                        }
                if (sdf == null) return null;
                FSharpList<Tuple<string, string, string, string>> violations = computeSmtNamingViolations(sdf, null);
                if (violations.IsEmpty) return null;
                return FSharpOption<Tuple<string, string>>.Some(Tuple.Create(violations.Head.Item1,
                    $"SMT-IDENT-1 validation failed ({violations.Length} violation(s)): {violations.Head.Item3}"));
            }

            /// <summary>A binary artifact as (name, mime type, sha256, bytes).</summary>
            internal FSharpOption<Tuple<string, string, string, byte[]>> TryGetArtifactBinaryByShaAndName(string shaRaw, string nameRaw)
            {
                string name = resolveArtifactAlias((nameRaw ?? "").Trim());
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(shaRaw);
                if (hexOpt == null) return null;
                string hex = hexOpt.Value;
                byte[] bytes = null;
                FSharpOption<string> pathOpt = tryArtifactFilePath(hex, name) ?? tryArtifactFilePath(hex, digestQualifiedBinaryName(name, hex));
                if (pathOpt != null)
                    bytes = File.ReadAllBytes(pathOpt.Value);
                else if (string.Equals(name, "project.aasx", StringComparison.OrdinalIgnoreCase))
                {
                    FSharpOption<Tuple<string, byte[]>> pkg = aasRepo.TryGetPackageBytes(FSharpOption<string>.Some("sha256:" + hex));
                    if (pkg != null) bytes = pkg.Value.Item2;
                }
                if (bytes == null) return null;
                string mime = Path.GetExtension(name).ToLowerInvariant() switch
                {
                    ".aasx" => "application/aas+zip",
                    ".pdf" => "application/pdf",
                    ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    _ => "application/zip"
                };
                return FSharpOption<Tuple<string, string, string, byte[]>>.Some(Tuple.Create(name, mime, sha256BytesHexPrefixed(bytes), bytes));
            }

            internal FSharpResult<Tuple<string, string, string, byte[]>, Tuple<int, string, string>> TryGetPublicArtifactBinaryByLink(string linkIdRaw, string nameRaw)
            {
                FSharpResult<Tuple<string, string>, Tuple<int, string, string>> link = tryResolvePublicLink(linkIdRaw, nameRaw);
                if (link.IsError)
                    return FSharpResult<Tuple<string, string, string, byte[]>, Tuple<int, string, string>>.NewError(link.ErrorValue);
                FSharpOption<Tuple<string, string, string, byte[]>> bin = TryGetArtifactBinaryByShaAndName(link.ResultValue.Item1, link.ResultValue.Item2);
                if (bin == null)
                    return FSharpResult<Tuple<string, string, string, byte[]>, Tuple<int, string, string>>.NewError(
                        Tuple.Create(404, "HOST-E404_ARTIFACT_NOT_FOUND", $"Artifact '{link.ResultValue.Item2}' behind link '{linkIdRaw}' not found in host cache."));
                return FSharpResult<Tuple<string, string, string, byte[]>, Tuple<int, string, string>>.NewOk(bin.Value);
            }
        }
    }
}
