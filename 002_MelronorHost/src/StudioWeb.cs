/*
 * Shared helpers for the studio web host: building and reading JSON payloads, classifying provider
 * errors and matching model names, validating wiki slugs and languages before loading wiki
 * markdown, checking attachment MIME types and fields, setting response headers, vetting endpoint
 * and engine URLs, and checking 3D display payloads. The JSON helpers `str`, `boolean`, `obj` and
 * `text` are reused by the error payload, the provider error check and the source manifest.
 * Environment reads go through `env`, so unset variables become empty strings. Extension and
 * progress-route sets come from `Serialization.ReferenceLists`.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class StudioWeb
    {
        /// <summary>
        /// Delegates to the comparer-taking overload with the F# generic comparer.
        /// </summary>
        internal static int CompareAttachments(Attachment @this, Attachment obj, Unit unitVar)
        {
            return CompareAttachmentsUsing(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// Fields are compared in a fixed order and the first difference decides, so "a.txt" sorts
        /// before "b.txt" whatever their sizes. The four string fields use ordinal comparison, and
        /// only `rawBytes2` uses `comp`.
        /// </summary>
        internal static int CompareAttachmentsUsing(IComparer comp, Attachment @this, Attachment objTemp, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.fileName, objTemp.fileName);
            if (result != 0)
                return result;

            result = string.CompareOrdinal(@this.mimeType, objTemp.mimeType);
            if (result != 0)
                return result;

            result = @this.byteSize.CompareTo(objTemp.byteSize);
            if (result != 0)
                return result;

            result = string.CompareOrdinal(@this.base64Data, objTemp.base64Data);
            if (result != 0)
                return result;

            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.rawBytes2, objTemp.rawBytes2);
        }

        internal static string env(string name)
        {
            // An unset variable yields null, and null becomes "" here, so callers such as
            // `parseLoopbackEngineUri` can parse the result without a null check.
            string value = Environment.GetEnvironmentVariable(name);
            return (value ?? "").Trim();
        }

        internal static JsonNode str(string s) => JsonValue.Create(s);

        internal static JsonNode boolean(bool v) => JsonValue.Create(v);

        /// <summary>
        /// Fields are added in list order through the indexer, so a later duplicate key replaces
        /// the earlier value.
        /// </summary>
        internal static JsonObject obj(FSharpList<Tuple<string, JsonNode>> fields)
        {
            var o = new JsonObject();
            foreach (var field in fields)
                o[field.Item1] = field.Item2;
            return o;
        }

        internal static string text(JsonNode node, string key)
        {
            // A null node, a missing key or a JSON null all read as "". A non-string value makes
            // `GetValue` throw, and `IsWorkspaceHeaderRequiredError` catches that.
            if (node == null || node[key] == null)
                return "";
            return node[key].GetValue<string>();
        }

        internal static FSharpOption<Uri> absoluteHttp(string value)
        {
            if (Uri.TryCreate(value, UriKind.Absolute, out Uri uri)
                && (string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.Ordinal)
                    || string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.Ordinal))
                && string.IsNullOrEmpty(uri.UserInfo))
            {
                return FSharpOption<Uri>.Some(uri);
            }
            return FSharpOption<Uri>.None;
        }

        /// Error payload: a machine `code` and an English `message` under `error`.
        internal static JsonObject error(string code, string message)
        {
            // Produces {"error":{"code":code,"message":message}}.
            return obj(ListModule.OfArray(new[]
            {
                Tuple.Create("error", (JsonNode)obj(ListModule.OfArray(new[]
                {
                    Tuple.Create("code", str(code)),
                    Tuple.Create("message", str(message))
                })))
            }));
        }

        internal static string flattenMessagesForCli(JsonArray messages)
        {
            // Each message is formatted on its own, and the results are joined with a blank line
            // between them. An empty array gives "".
            return string.Join("\n\n", messages.Select(message => ChatMessageFormatter.Instance.Invoke(message)));
        }

        // Escalate only a structured `invalid_request_error` whose message names
        // the workspace header and says it is required or missing.
        internal static bool IsWorkspaceHeaderRequiredError(string body, Unit unitVar)
        {
            try
            {
                // A body of "null" gives a null root, so indexing it throws
                // NullReferenceException. A non-object root throws InvalidOperationException. The
                // filter below turns both into false.
                JsonNode root = JsonNode.Parse(body);
                JsonNode err = root["error"];
                string kind = text(err, "type");
                // The message is lowercased so the checks below ignore case.
                string msg = text(err, "message").ToLowerInvariant();
                if (string.Equals(kind, "invalid_request_error", StringComparison.Ordinal))
                {
                    // For example, "anthropic-workspace-id header is required" matches on the
                    // header name and "required". "workspace header is invalid" names the header
                    // but has no requirement term, so it gives false.
                    bool workspaceInMessage =
                        msg.Contains("anthropic-workspace-id")
                        || (msg.Contains("workspace") && msg.Contains("header"));
                    if (workspaceInMessage)
                    {
                        return new[] { "required", "requires", "missing", "must provide", "must include", "must specify" }
                            .Any(term => msg.Contains(term));
                    }
                }
                return false;
            }
            catch (Exception ex) when (ex is JsonException
                                       || ex is InvalidOperationException
                                       || ex is NullReferenceException
                                       || ex is ArgumentException)
            {
                return false;
            }
        }

        public static bool isAnthropicWorkspaceRequired(Uri endpoint, int status, string body)
        {
            // Only a 400 from the official Anthropic endpoint is considered. Bodies over 65536
            // UTF-8 bytes are not parsed at all.
            if (status != 400
                || !StudioProvider.isOfficialAnthropicEndpoint(endpoint)
                || body == null
                || Encoding.UTF8.GetByteCount(body) > 65536)
            {
                return false;
            }
            return IsWorkspaceHeaderRequiredError(body, null);
        }

        internal static bool sameProviderModel(string requested, string actual)
        {
            // An exact match counts, and so does the requested name followed by "-" and a date
            // suffix.
            if (string.Equals(actual, requested, StringComparison.Ordinal))
                return true;
            if (actual.StartsWith(requested + "-", StringComparison.Ordinal))
            {
                string suffix = actual.Substring(requested.Length + 1);
                // The suffix must parse as a real calendar day in yyyy-MM-dd or yyyyMMdd form.
                // "m-latest" does not match "m", and a suffix with month 13 also fails.
                return DateTime.TryParseExact(
                    suffix,
                    new[] { "yyyy-MM-dd", "yyyyMMdd" },
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out _);
            }
            return false;
        }

        /// A wiki slug is a single safe path segment; an empty slug may default to home.
        public static FSharpOption<string> tryValidateWikiSlug(bool allowEmptyDefaultHome, string rawSlug)
        {
            // When `allowEmptyDefaultHome` is set, blank input becomes "home". Otherwise blank
            // input gives None.
            if (rawSlug == null || string.IsNullOrWhiteSpace(rawSlug))
                return allowEmptyDefaultHome ? FSharpOption<string>.Some("home") : FSharpOption<string>.None;

            // Surrounding whitespace is trimmed, so " guide " validates as "guide".
            string slug = rawSlug.Trim();
            if (slug.Contains('/') || slug.Contains('\\') || slug.StartsWith("_", StringComparison.Ordinal))
                return FSharpOption<string>.None;

            // The slug must start with a letter or digit and be at most 64 characters long. Dots
            // are not allowed, so "." and ".." never pass.
            if (Regex.IsMatch(slug, "^[a-zA-Z0-9][a-zA-Z0-9_-]{0,63}$", RegexOptions.CultureInvariant))
                return FSharpOption<string>.Some(slug);
            return FSharpOption<string>.None;
        }

        public static string normalizeWikiLang(string rawLang)
        {
            // Blank and unrecognised values both map to "ko". For example, "EN-us " gives "en",
            // while "fr" gives "ko".
            if (rawLang == null || string.IsNullOrWhiteSpace(rawLang))
                return "ko";

            string normalized = rawLang.Trim().ToLowerInvariant();
            if (normalized == "en" || normalized == "en-us" || normalized == "en-gb")
                return "en";
            if (normalized == "de" || normalized == "de-de" || normalized == "de-at" || normalized == "de-ch")
                return "de";
            if (normalized == "ja" || normalized == "jp" || normalized == "ja-jp")
                return "ja";
            return "ko";
        }

        public static FSharpOption<Tuple<string, string>> resolveWikiMarkdownWithActualLangForRepo(string repoRoot, string rawLang, string slug)
        {
            // Only blank slugs and slugs with a leading underscore are rejected here. Separator
            // and character checks live in `tryValidateWikiSlug`.
            if (string.IsNullOrWhiteSpace(slug) || slug.StartsWith("_", StringComparison.Ordinal))
                return FSharpOption<Tuple<string, string>>.None;

            string wikiDir = Path.Combine(repoRoot, "wiki");
            string lang = normalizeWikiLang(rawLang);
            // Korean pages sit directly in wiki/, and other languages in wiki/<lang>/. For "ko",
            // both paths are the same file.
            string langPath = lang == "ko"
                ? Path.Combine(wikiDir, slug + ".md")
                : Path.Combine(wikiDir, lang, slug + ".md");
            string legacyPath = Path.Combine(wikiDir, slug + ".md");

            if (File.Exists(langPath))
                return FSharpOption<Tuple<string, string>>.Some(Tuple.Create(lang, File.ReadAllText(langPath, Encoding.UTF8)));
            // The fallback reports "ko" as the actual language. For lang "de", if wiki/de/page.md
            // is missing and wiki/page.md exists, the result is ("ko", its text).
            if (File.Exists(legacyPath))
                return FSharpOption<Tuple<string, string>>.Some(Tuple.Create("ko", File.ReadAllText(legacyPath, Encoding.UTF8)));
            return FSharpOption<Tuple<string, string>>.None;
        }

        /// Native text-MIME derivation set (no external MIME library).
        internal static FSharpSet<string> textExtensions => global::Serialization.ReferenceLists.TextExtensions;

        /// A declared MIME type is validated; an empty or octet-stream type
        /// falls back to the extension table.
        internal static string attachmentMime(string name, string raw)
        {
            // A raw value over 127 characters, or one with leading or trailing whitespace, is
            // reported through `invalidAttachment`.
            if (raw.Length > 127 || !string.Equals(raw, raw.Trim(), StringComparison.Ordinal))
                invalidAttachment<Unit>();

            string lower = raw.ToLowerInvariant();
            // A non-empty value must have the form type/subtype, each part starting with a letter
            // or digit and using only the listed token characters.
            if (!string.Equals(lower, "", StringComparison.Ordinal)
                && !Regex.IsMatch(
                    lower,
                    "^[a-z0-9][a-z0-9!#$&^_.+-]*/[a-z0-9][a-z0-9!#$&^_.+-]*$",
                    RegexOptions.CultureInvariant))
            {
                invalidAttachment<Unit>();
            }

            // A valid, specific type is returned lowercased, so "image/PNG" becomes "image/png".
            if (!string.Equals(lower, "", StringComparison.Ordinal)
                && !string.Equals(lower, "application/octet-stream", StringComparison.Ordinal))
            {
                return lower;
            }

            // For example, "photo.JPG" declared as "" becomes "image/jpeg".
            string ext = Path.GetExtension(name).ToLowerInvariant();
            if (string.Equals(ext, ".png", StringComparison.Ordinal)) return "image/png";
            if (string.Equals(ext, ".jpg", StringComparison.Ordinal)
                || string.Equals(ext, ".jpeg", StringComparison.Ordinal)) return "image/jpeg";
            if (string.Equals(ext, ".webp", StringComparison.Ordinal)) return "image/webp";
            if (string.Equals(ext, ".gif", StringComparison.Ordinal)) return "image/gif";
            if (string.Equals(ext, ".pdf", StringComparison.Ordinal)) return "application/pdf";
            if (textExtensions.Contains(ext)) return "text/plain";
            // An unknown extension leaves "application/octet-stream" either way: it is set here
            // when nothing was declared, and the declared octet-stream value is returned
            // otherwise.
            if (string.Equals(lower, "", StringComparison.Ordinal)) return "application/octet-stream";
            return lower;
        }

        /// Required metadata field lookup; wrongly-typed harvest input fails at
        /// the validation boundary instead of escaping as an unstructured runtime
        /// exception.
        internal static string RequireAttachmentField(JsonObject fields, string key)
        {
            // A missing key and a JSON null are treated the same way.
            if (fields[key] == null)
                invalidAttachment<Unit>();
            try
            {
                // A number or object under the key makes `GetValue` throw, and that is reported as
                // an invalid attachment.
                return fields[key].GetValue<string>();
            }
            catch (Exception)
            {
                return invalidAttachment<string>();
            }
        }

        /// Routes that emit progress when their Accept includes `application/x-ndjson`.
        internal static FSharpSet<string> progressPaths => global::Serialization.ReferenceLists.ApiPaths;

        internal static bool progressEnabled(HttpContext ctx)
        {
            // The request path must match a set entry exactly. The Accept check is a
            // case-insensitive substring search, so "Application/X-NDJSON;q=1" also matches.
            return progressPaths.Contains(ctx.Request.Path.Value)
                && ctx.Request.Headers.Accept.ToString().Contains("application/x-ndjson", StringComparison.OrdinalIgnoreCase);
        }

        internal static void responseHeaders(HttpContext ctx, int status, string contentType)
        {
            // Headers can be sent only once; a started response is left as it is.
            if (!ctx.Response.HasStarted)
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = contentType;
                ctx.Response.Headers["Cache-Control"] = "no-store";
                ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
                if (progressEnabled(ctx))
                    ctx.Response.Headers["X-Accel-Buffering"] = "no";
            }
        }

        internal static FSharpFunc<string, string> MakeNodeTextMapper(JsonNode node)
        {
            // Wraps the node as an F# string-to-string function.
            return new JsonNodeStringLookup(node);
        }

        internal static bool supportsAuthoringStream(Uri endpoint)
        {
            return string.Equals(endpoint.Scheme, Uri.UriSchemeHttps, StringComparison.Ordinal)
                && string.Equals(endpoint.AbsolutePath.TrimEnd('/'), "/v1/chat/completions", StringComparison.Ordinal)
                && (endpoint.DnsSafeHost.Equals("api.openai.com", StringComparison.OrdinalIgnoreCase)
                    || endpoint.DnsSafeHost.Equals("api.anthropic.com", StringComparison.OrdinalIgnoreCase));
        }

        /// The loopback http(s) root URL of the 3D engine, if configured.
        public static FSharpOption<Uri> parseLoopbackEngineUri()
        {
            string raw = env("MELRONOR_3D_ENGINE_URL");
            if (Uri.TryCreate(raw, UriKind.Absolute, out Uri parsed)
                && (string.Equals(parsed.Scheme, Uri.UriSchemeHttp, StringComparison.Ordinal)
                    || string.Equals(parsed.Scheme, Uri.UriSchemeHttps, StringComparison.Ordinal))
                && parsed.IsLoopback
                && string.IsNullOrEmpty(parsed.UserInfo)
                && string.Equals(parsed.AbsolutePath, "/", StringComparison.Ordinal)
                && string.Equals(parsed.Query, "", StringComparison.Ordinal)
                && string.Equals(parsed.Fragment, "", StringComparison.Ordinal))
            {
                return FSharpOption<Uri>.Some(parsed);
            }
            return FSharpOption<Uri>.None;
        }

        internal static bool IsDisplayPreviewScope(JsonNode n)
        {
            if (n == null || n["scope"] == null)
                return false;
            try
            {
                // The comparison is exact and case-sensitive. A non-string scope throws, and the
                // catch turns that into false.
                return string.Equals(n["scope"].GetValue<string>(), "DISPLAY_PREVIEW", StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static bool HasNonBlankField(JsonObject io, string k)
        {
            // A missing key or a JSON null counts as true. Only a present string must be
            // non-blank, and any other value type gives false.
            if (!io.ContainsKey(k) || io[k] == null)
                return true;
            try
            {
                return !string.IsNullOrWhiteSpace(io[k].GetValue<string>());
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static bool AreArrayItemsValid(JsonNode arrNode)
        {
            // Every element must pass `ReleaseManifestFilter`, so an empty array is valid. A
            // missing or non-array value also counts as valid.
            if (arrNode is JsonArray items)
                return items.All(item => ReleaseManifestFilter.Instance.Invoke(item));
            return true;
        }

        internal static bool HasValidItemsAndProviders(JsonNode n)
        {
            // A non-object node fails, even when its scope is correct.
            if (n is JsonObject o)
                return AreArrayItemsValid(o["items"]) && AreArrayItemsValid(o["providers"]);
            return false;
        }

        public static bool hasValid3dDisplayContract(string path, JsonNode node)
        {
            if (node == null)
                return false;

            bool scopeOk;
            // The scope may sit at the top level, or, for "layout" and "api/layout" only, under
            // "plan". The items and providers are still checked on the top-level node.
            if (IsDisplayPreviewScope(node))
                scopeOk = true;
            else if (string.Equals(path, "layout", StringComparison.Ordinal)
                     || string.Equals(path, "api/layout", StringComparison.Ordinal))
                scopeOk = IsDisplayPreviewScope(node["plan"]);
            else
                scopeOk = false;

            return scopeOk && HasValidItemsAndProviders(node);
        }

        internal static Tuple<string, string, string> generationGuidanceFor(string repoRoot, string languageVersion)
        {
            string grammarName, languageGuidanceName;
            // Only the exact value "ds2/v1" selects the v1 files. Any other value, including null,
            // selects v2.
            if (string.Equals(languageVersion, "ds2/v1", StringComparison.Ordinal))
            {
                grammarName = "grammar/ds2-v1.ebnf";
                languageGuidanceName = "docs/06_AI_DSL_생성지침.md";
            }
            else
            {
                grammarName = "grammar/ds2-v2.ebnf";
                languageGuidanceName = "docs/AI-ST-EXPRESSION-GUIDE.md";
            }

            // Returns grammar, language guidance and normalization guidance, in that order.
            return Tuple.Create(
                ReadRepoFile(repoRoot, grammarName),
                ReadRepoFile(repoRoot, languageGuidanceName),
                ReadRepoFile(repoRoot, ParametricNormalizationGuidance.sourcePath));
        }

        internal static JsonObject BuildSourceManifest(string path, string content)
        {
            // Blank content gets an empty digest and `available` false. Otherwise the digest is
            // "sha256:" followed by 64 lowercase hex characters computed from the UTF-8 bytes of
            // the content.
            string digest = string.IsNullOrWhiteSpace(content)
                ? ""
                : "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(content))).ToLowerInvariant();
            return obj(ListModule.OfArray(new[]
            {
                Tuple.Create("sourcePath", str(path)),
                Tuple.Create("available", boolean(!string.IsNullOrWhiteSpace(content))),
                Tuple.Create("sha256", str(digest))
            }));
        }
    }
}
