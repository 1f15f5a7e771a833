/*
 * Builds the HTTP responses for documents and stored artifacts. Each writer sets the status, the
 * content type, no-cache and a channel header, calls SetBuildCommitHeader, and skips the body on
 * HEAD requests. ServeArtifact and ServePublicArtifactLink pick a path by file extension: binary
 * artifacts go to WriteBinaryContent, and other artifacts go to a per-caller text lookup whose
 * result is written by WriteSandboxedContent. Failures become JSON bodies with ok=false, built in
 * WriteErrorResponse and written by the same JsonHandlerFactory call that WriteDocumentResponse
 * uses for successful documents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Attaches an exampleDetails array to resObj, or leaves resObj unchanged when expansion is
        /// off. The document id from the body is preferred over the docId argument when the body
        /// carries one.
        /// </summary>
        internal static void AddExampleDetails(HostStateModule.HostState state, string docId, bool incExSrc, Microsoft.FSharp.Core.FSharpOption<string> exIdOpt, Microsoft.FSharp.Core.FSharpOption<bool> incExOpt, JsonObject resObj, Microsoft.FSharp.Core.Unit unitVar) {
            // A document_id that is missing, or that is not a JsonValue (an object or an array),
            // falls back to the docId argument.
            string targetDocId = (resObj["document_id"] is JsonValue docIdValue ? docIdValue.GetValue<string>() : docId);
            bool shouldExpand;
            // Asking for example sources, or naming one example, always forces expansion.
            // Otherwise an explicit incExOpt wins, and without one the per-document default from
            // HostDocsEngine decides.
            if ((!incExSrc) && exIdOpt == null) {
                Microsoft.FSharp.Core.FSharpOption<bool> matchValue = incExOpt;
                if (matchValue == null) {
                    shouldExpand = HostDocsEngine.attachesPresetExamplesByDefault(targetDocId);
                }
                else {
                    bool flag = matchValue.Value;
                    shouldExpand = flag;
                }
            }
            else {
                shouldExpand = true;
            }
            if (shouldExpand) {
                var exConv = new JsonArray();
                // The candidate examples form a fixed list of three. The output array keeps this
                // order for whichever of them match and load.
                Microsoft.FSharp.Collections.FSharpList<string> exKeys = (Microsoft.FSharp.Collections.FSharpList<string>.Cons("examples/st-expression/st-conditions-v2.ds2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("examples/st-expression/fractal-cell-v2.ds2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("examples/st-expression/array-hoist-v2.ds2", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
                while (!Microsoft.FSharp.Collections.ListModule.IsEmpty(exKeys)) {
                    string exRel = exKeys.Head;
                    string exBase = Path.GetFileName(exRel);
                    bool exMatches;
                    // With no exIdOpt every key matches. With one, it may equal either the full
                    // relative key or only its file name. For example, "fractal-cell-v2.ds2"
                    // selects only the second entry, and an id that matches nothing yields an
                    // empty array.
                    if (exIdOpt != null) {
                        string matchValue_1 = exIdOpt.Value;
                        if (matchValue_1 == exRel) {
                            exMatches = true;
                        }
                        else {
                            string matchValue_2 = exIdOpt.Value;
                            if (matchValue_2 == exBase) {
                                exMatches = true;
                            }
                            else {
                                exMatches = false;
                            }
                        }
                    }
                    else {
                        exMatches = true;
                    }
                    if (exMatches) {
                        // Each example is read under the ds2/v2 scope, whatever scope the
                        // requested document had.
                        Microsoft.FSharp.Core.FSharpResult<JsonObject, System.Tuple<string, string>> exResult = state.ReadDocJsonForScope(true, exRel, "", "ds2/v2");
                        // A failed read is skipped without notice, so the array can hold fewer
                        // entries than matched.
                        if (exResult.IsOk) {
                            JsonObject exBody = exResult.ResultValue;
                            // The clone is added instead of the returned object, so the array does
                            // not share a node with the object the read returned.
                            JsonNode exClone = exBody.DeepClone();
                            exConv.Add(exClone);
                        }
                    }
                    exKeys = exKeys.Tail;
                }
                // The array is assigned even when it is empty, and it replaces any exampleDetails
                // already in the body.
                resObj["exampleDetails"] = exConv;
            }
        }

        /// <summary>
        /// Only the Ok value of matchValue is read, so callers pass this method a successful
        /// lookup. In raw mode the stored markdown is sent as is; otherwise the JSON body is
        /// enriched and written through JsonHandlerFactory.
        /// </summary>
        internal static Task WriteDocumentResponse(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, string docId, string viewQ, bool incExSrc, Microsoft.FSharp.Core.FSharpOption<string> exIdOpt, Microsoft.FSharp.Core.FSharpOption<bool> incExOpt, bool wantsRaw, Microsoft.FSharp.Core.FSharpResult<JsonObject, System.Tuple<string, string>> matchValue, Microsoft.FSharp.Core.Unit unitVar) {
            var bodyRae = matchValue.ResultValue;
            if (wantsRaw) {
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "text/markdown; charset=utf-8";
                ctx.Response.Headers["Cache-Control"] = "no-cache";
                SetBuildCommitHeader(state, ctx);
                // The raw reply is the string in the body's content field, sent as markdown with
                // no JSON wrapper and no ok flag.
                return ctx.Response.WriteAsync(bodyRae["content"].GetValue<string>(), default(CancellationToken));
            }
            else {
                // The ok flag is added to the lookup's own object, so the enrichments below change
                // that object in place.
                bodyRae["ok"] = JsonValue.Create(true, new System.Nullable<JsonNodeOptions>());
                bool hasLangV2;
                JsonNode matchValue_1 = bodyRae["languageVersion"];
                if (matchValue_1 != null) {
                    string matchValue_2 = matchValue_1.GetValue<string>();
                    // Only an exact ds2/v2 languageVersion uses AddExampleDetails; a missing or
                    // different version takes the other branch.
                    hasLangV2 = string.Equals(matchValue_2, "ds2/v2");
                }
                else {
                    hasLangV2 = false;
                }
                if (hasLangV2) {
                    AddExampleDetails(state, docId, incExSrc, exIdOpt, incExOpt, bodyRae, null);
                }
                else {
                    // Documents that are not ds2/v2 always get a minimal starter example. Their
                    // examples come from state.examplesMap instead of the three fixed ds2 files.
                    bodyRae["minimalStarterExample"] = HostSerializers.buildMinimalStarterObj();
                    JsonObject partialArg = bodyRae;
                    string partialArg_1 = "exampleDetails";
                    Dictionary<string, string> partialArg_2 = state.examplesMap;
                    bool flag = incExSrc;
                    // On this branch incExOpt is not consulted: sources are included when incExSrc
                    // is set or an example id was given, and exIdOpt is passed on for filtering.
                    partialArg[partialArg_1] = HostSerializers.buildExampleDetailsArray(partialArg_2, flag ? true : (exIdOpt != null), exIdOpt);
                }
                // The view query is echoed into the body only when it has non-whitespace content.
                if (!string.IsNullOrWhiteSpace(viewQ)) {
                    bodyRae["view"] = JsonValue.Create(viewQ, new System.Nullable<JsonNodeOptions>());
                }
                // The body, the context and the default channel go to the handler that
                // JsonHandlerFactory builds for this state.
                return Microsoft.FSharp.Core.FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(new JsonHandlerFactory(state), ctx, defaultChannel, bodyRae);
            }
        }

        /// <summary>
        /// Writes text artifact content with a content type and Content-Security-Policy derived
        /// from the file name's extension. Names are matched without regard to case.
        /// </summary>
        internal static Task WriteSandboxedContent(string defaultChannel, HostStateModule.HostState state, bool isDownload, string safeName, string content, HttpContext ctx) {
            bool isSvg = safeName.EndsWith(".svg", StringComparison.OrdinalIgnoreCase);
            bool isHtml = (safeName.EndsWith(".html", StringComparison.OrdinalIgnoreCase) || (safeName.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) || safeName.EndsWith(".xhtml", StringComparison.OrdinalIgnoreCase)));
            // The first matching extension wins. For example, "report.HTML" becomes text/html,
            // ".xgwx" is served as XML, and any unlisted extension falls back to text/plain.
            string contentType = (isSvg ? "image/svg+xml; charset=utf-8" : (isHtml ? "text/html; charset=utf-8" : (safeName.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "application/json; charset=utf-8" : (safeName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) || safeName.EndsWith(".xgwx", StringComparison.OrdinalIgnoreCase) ? "application/xml; charset=utf-8" : (safeName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) ? "text/csv; charset=utf-8" : "text/plain; charset=utf-8")))));
            // HTML gets a sandbox that permits inline scripts, downloads and modals but blocks
            // network connections, forms and plugins. SVG gets a sandbox with no scripts and only
            // inline styles and data images. Every other type gets a fully sandboxed policy with
            // nothing allowed.
            string csp = (isHtml ? ("sandbox allow-scripts allow-downloads allow-modals; default-src 'none'; script-src 'unsafe-inline' blob:; style-src 'unsafe-inline'; img-src data: blob:; media-src data: blob:; font-src data:; worker-src blob:; frame-src 'self' blob: data:; connect-src 'none'; object-src 'none'; base-uri 'none'; form-action 'none'") : (isSvg ? ("sandbox; default-src 'none'; style-src 'unsafe-inline'; img-src data:; script-src 'none'; object-src 'none'; base-uri 'none'; form-action 'none'") : ("sandbox; default-src 'none'; script-src 'none'; object-src 'none'; base-uri 'none'; form-action 'none'")));
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = contentType;
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            // nosniff makes browsers honor the declared type instead of guessing one from the
            // content.
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            ctx.Response.Headers["Referrer-Policy"] = "no-referrer";
            ctx.Response.Headers["Content-Security-Policy"] = csp;
            ctx.Response.Headers["X-Melronor-Channel"] = defaultChannel;
            if (isDownload) {
                // Only the final path segment is kept, and double quotes are removed so the name
                // fits inside the quoted header value. For example, dir/a"b.txt becomes ab.txt.
                string cleanName = Path.GetFileName(safeName).Replace("\"", "");
                ctx.Response.Headers["Content-Disposition"] = $"attachment; filename=\"{cleanName}\"";
            }
            SetBuildCommitHeader(state, ctx);
            // HEAD requests receive every header above but no body.
            if (HttpMethods.IsHead(ctx.Request.Method)) {
                return Task.CompletedTask;
            }
            else {
                return ctx.Response.WriteAsync(content, default(CancellationToken));
            }
        }

        /// <summary>
        /// Writes artifact bytes with a caller-supplied content type and an exact Content-Length.
        /// Unlike the text path, it sends no Content-Security-Policy or Referrer-Policy.
        /// </summary>
        internal static Task WriteBinaryContent(string defaultChannel, HostStateModule.HostState state, bool isDownload, string safeName, string contentType, byte[] bytes, HttpContext ctx) {
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength = bytes.Length;
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            ctx.Response.Headers["X-Melronor-Channel"] = defaultChannel;
            if (isDownload) {
                // The attachment name is reduced the same way as in WriteSandboxedContent.
                string cleanName = Path.GetFileName(safeName).Replace("\"", "");
                ctx.Response.Headers["Content-Disposition"] = $"attachment; filename=\"{cleanName}\"";
            }
            SetBuildCommitHeader(state, ctx);
            if (HttpMethods.IsHead(ctx.Request.Method)) {
                return Task.CompletedTask;
            }
            else {
                // The byte array is written straight to the body stream, matching the
                // Content-Length set above.
                return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Writes an already-serialized JSON string with the caller's status code.
        /// </summary>
        internal static Task WriteJsonResponse(string defaultChannel, HostStateModule.HostState state, int statusCode, string rawJson, HttpContext ctx) {
            // Content-Length is taken from the UTF-8 byte count, not from the string length. For
            // example, "é" counts as 2 bytes, so non-ASCII text is not cut short.
            byte[] bytes = Encoding.UTF8.GetBytes(rawJson);
            ctx.Response.StatusCode = statusCode;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength = bytes.Length;
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            ctx.Response.Headers["X-Melronor-Channel"] = defaultChannel;
            SetBuildCommitHeader(state, ctx);
            if (HttpMethods.IsHead(ctx.Request.Method)) {
                return Task.CompletedTask;
            }
            else {
                return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Chooses the content type for .aasx files from the Accept header. The match is a
        /// case-insensitive substring test, so q-values are ignored.
        /// </summary>
        internal static string ResolveAasContentType(HttpContext ctx) {
            string accept = (ctx.Request.Headers.ContainsKey("Accept") ? ctx.Request.Headers["Accept"].ToString() : "");
            // The package type is returned only when it is requested and application/aas+zip is
            // not. An Accept header that lists both, or a missing header (read as ""), yields
            // application/aas+zip.
            if ((accept.IndexOf("application/asset-administration-shell-package", StringComparison.OrdinalIgnoreCase) >= 0) && (accept.IndexOf("application/aas+zip", StringComparison.OrdinalIgnoreCase) < 0)) {
                return "application/asset-administration-shell-package";
            }
            else {
                return "application/aas+zip";
            }
        }

        internal static bool HasArtifactExtension(string name) {
            // These five extensions mark artifacts that are served as bytes. How a name is tested
            // against them is left to ArtifactExtensionMatcher.
            Microsoft.FSharp.Collections.FSharpList<string> binaryExts = (Microsoft.FSharp.Collections.FSharpList<string>.Cons(".aasx", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".sdf", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".pdf", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".xlsx", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zip", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));
            return Microsoft.FSharp.Collections.ListModule.Exists<string>(new ArtifactExtensionMatcher(name), binaryExts);
        }

        /// <summary>
        /// The extension is lowercased first, so ".PDF" matches. Only .aasx, .pdf and .xlsx get
        /// specific types; .sdf, .zip and any other extension are served as application/zip.
        /// </summary>
        internal static string ResolveContentType(HttpContext ctx, string name) {
            string lowerName = Path.GetExtension(name).ToLowerInvariant();
            if (string.Equals(lowerName, ".aasx", StringComparison.Ordinal)) {
                return ResolveAasContentType(ctx);
            }
            else if (string.Equals(lowerName, ".pdf", StringComparison.Ordinal)) {
                return "application/pdf";
            }
            else if (string.Equals(lowerName, ".xlsx", StringComparison.Ordinal)) {
                return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            }
            else {
                return "application/zip";
            }
        }

        /// <summary>
        /// Produces the per-caller key passed to the artifact lookups. A non-blank string stored in
        /// ctx.Items under melronor.mcp.peer takes precedence over the socket address.
        /// </summary>
        internal static string GetCallerPeer(HttpContext ctx) {
            if (ctx.Items.TryGetValue("melronor.mcp.peer", out var value) && value is string peerStr && !string.IsNullOrWhiteSpace(peerStr)) {
                return peerStr;
            }
            var peerIp = ctx.Connection.RemoteIpAddress;
            // Without a remote address every such caller shares the single key "unknown-peer".
            if (peerIp == null) {
                return "unknown-peer";
            }
            else if (peerIp.IsIPv4MappedToIPv6) {
                return peerIp.MapToIPv4().ToString();
            }
            else {
                return peerIp.ToString();
            }
        }

        /// <summary>
        /// Builds the JSON error body and writes it with statusCode. A 429 status also carries
        /// Retry-After of 2 seconds.
        /// </summary>
        internal static Task WriteErrorResponse(string defaultChannel, HostStateModule.HostState state, int statusCode, string code, string msg, Microsoft.FSharp.Core.FSharpOption<bool> retryableOpt, HttpContext ctx) {
            ctx.Response.StatusCode = statusCode;
            if (statusCode == 429) {
                ctx.Response.Headers["Retry-After"] = "2";
            }
            var err = new JsonObject(new System.Nullable<JsonNodeOptions>());
            err["ok"] = JsonValue.Create(false, new System.Nullable<JsonNodeOptions>());
            // The same code value is written under both code and specCode.
            err["code"] = JsonValue.Create(code, new System.Nullable<JsonNodeOptions>());
            err["specCode"] = JsonValue.Create(code, new System.Nullable<JsonNodeOptions>());
            err["message"] = JsonValue.Create(msg, new System.Nullable<JsonNodeOptions>());
            // When a retryable value is given, three fields are added together: sourceDefect is
            // always false, preserveSource is always true, and retryable carries the given value.
            // With no value, all three are left out.
            if (retryableOpt != null) {
                bool retryableVal = retryableOpt.Value;
                err["sourceDefect"] = JsonValue.Create(false, new System.Nullable<JsonNodeOptions>());
                err["preserveSource"] = JsonValue.Create(true, new System.Nullable<JsonNodeOptions>());
                err["retryable"] = JsonValue.Create(retryableVal, new System.Nullable<JsonNodeOptions>());
            }
            return Microsoft.FSharp.Core.FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(new JsonHandlerFactory(state), ctx, defaultChannel, err);
        }

        /// <summary>
        /// Serves an artifact that is not binary through the per-caller lookup keyed by
        /// GetCallerPeer. From an Ok tuple only the name (first element) and the content (fourth
        /// element) are used.
        /// </summary>
        internal static Task ServeArtifactForCaller(string defaultChannel, HostStateModule.HostState state, bool isDownload, HttpContext ctx, string shaParam, string nameParam, bool isOwner, Microsoft.FSharp.Core.Unit unitVar) {
            string peerKey = GetCallerPeer(ctx);
            Microsoft.FSharp.Core.FSharpResult<System.Tuple<string, string, string, string>, System.Tuple<int, string, string, bool>> artStatus = state.TryGetArtifactForCaller(shaParam, nameParam, isOwner, peerKey);
            if (artStatus.IsOk) {
                return WriteSandboxedContent(defaultChannel, state, isDownload, artStatus.ResultValue.Item1, artStatus.ResultValue.Item4, ctx);
            }
            else {
                int statusCode;
                bool retryableVal;
                string appMsg;
                string code;
                // Statuses 408, 413 and 429 keep the error's retryable flag. For example, (429,
                // code, msg, true) produces a 429 with Retry-After and retryable true.
                if (artStatus.ErrorValue.Item1 == 408) {
                    int status = artStatus.ErrorValue.Item1;
                    bool retry = artStatus.ErrorValue.Item4;
                    string msg = artStatus.ErrorValue.Item3;
                    string c = artStatus.ErrorValue.Item2;
                    appMsg = msg;
                    retryableVal = retry;
                    statusCode = status;
                    code = c;
                }
                else if (artStatus.ErrorValue.Item1 == 413) {
                    int status_1 = artStatus.ErrorValue.Item1;
                    bool retry_1 = artStatus.ErrorValue.Item4;
                    string msg_1 = artStatus.ErrorValue.Item3;
                    string c_1 = artStatus.ErrorValue.Item2;
                    appMsg = msg_1;
                    retryableVal = retry_1;
                    statusCode = status_1;
                    code = c_1;
                }
                else if (artStatus.ErrorValue.Item1 == 429) {
                    int status_2 = artStatus.ErrorValue.Item1;
                    bool retry_2 = artStatus.ErrorValue.Item4;
                    string msg_2 = artStatus.ErrorValue.Item3;
                    string c_2 = artStatus.ErrorValue.Item2;
                    appMsg = msg_2;
                    retryableVal = retry_2;
                    statusCode = status_2;
                    code = c_2;
                }
                else {
                    // Any other status is written without the retryable fields, and the flag in
                    // the fourth tuple element is dropped.
                    int status_3 = artStatus.ErrorValue.Item1;
                    string c_3 = artStatus.ErrorValue.Item2;
                    string msg_3 = artStatus.ErrorValue.Item3;
                    return WriteErrorResponse(defaultChannel, state, status_3, c_3, msg_3, null, ctx);
                }
                return WriteErrorResponse(defaultChannel, state, statusCode, code, appMsg, Microsoft.FSharp.Core.FSharpOption<bool>.Some(retryableVal), ctx);
            }
        }

        /// <summary>
        /// The order of checks matters. A revoked link returns 410 even if the artifact or an SMT
        /// violation still exists. A violation returns 422 before any lookup. Only after both does
        /// the extension (of the name an alias resolves to) choose the binary path or the per-caller text path;
        /// both give internal compiler representations to the owner only.
        /// </summary>
        internal static Task ServeArtifact(string defaultChannel, HostStateModule.HostState state, bool isDownload, HttpContext ctx, string shaParam, string nameParam, bool isOwner, Microsoft.FSharp.Core.Unit unitVar) {
            if (state.IsArtifactRevoked(shaParam, nameParam)) {
                return WriteErrorResponse(defaultChannel, state, 410, "HOST-E410_ARTIFACT_LINK_REVOKED", $"Published artifact link for '{nameParam}' has been revoked.", null, ctx);
            }
            else {
                Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string>> smtViolation = state.TryGetSmtViolationError(shaParam, nameParam);
                if (smtViolation != null) {
                    var smtVio = smtViolation.Value;
                    return WriteErrorResponse(defaultChannel, state, 422, smtVio.Item1, smtVio.Item2, null, ctx);
                }
                else if (HasArtifactExtension(state.resolveArtifactAlias(nameParam))) {
                    // The owner-only check tests the canonical name built from the sha and the
                    // name, not the raw name parameter.
                    if (!isOwner && HostMcpSpecs.isInternalCompilerArtifactName(state.canonicalArtifactName(shaParam, nameParam)))
                        return WriteErrorResponse(defaultChannel, state, 403, "HOST-E403_SDF_READONLY_SEALED", "Internal compiler representations are available to the owner only.", null, ctx);
                    // The binary lookup uses the raw sha and name parameters; only the extension
                    // test above used the resolved alias.
                    Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string, string, byte[]>> artBin = state.TryGetArtifactBinaryByShaAndName(shaParam, nameParam);
                    if (artBin != null) {
                        var art = artBin.Value;
                        // The third tuple element is set as X-Content-SHA256 before the shared
                        // writer runs, so HEAD responses carry it too.
                        ctx.Response.Headers["X-Content-SHA256"] = art.Item3;
                        return WriteBinaryContent(defaultChannel, state, isDownload, art.Item1, ResolveContentType(ctx, art.Item1), art.Item4, ctx);
                    }
                    else {
                        return WriteErrorResponse(defaultChannel, state, 404, "HOST-E404_ARTIFACT_NOT_FOUND", $"Artifact '{nameParam}' for sourceSha256 '{shaParam}' not found in host cache.", null, ctx);
                    }
                }
                else {
                    return ServeArtifactForCaller(defaultChannel, state, isDownload, ctx, shaParam, nameParam, isOwner, null);
                }
            }
        }

        /// <summary>
        /// Returns a DownloadHandler holding the channel, the state and the download flag, for use
        /// as a route handler.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<HttpContext, Task> CreateDownloadHandler(string defaultChannel, HostStateModule.HostState state, bool isDownload) {
            return new DownloadHandler(defaultChannel, state, isDownload);
        }

        /// <summary>
        /// Public-link variant of ServeArtifactForCaller, keyed by link id and caller peer. Text
        /// served this way is always inline, never an attachment, and errors are mapped the same
        /// way.
        /// </summary>
        internal static Task ServePublicArtifact(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, string linkIdParam, string nameParam, Microsoft.FSharp.Core.Unit unitVar) {
            string peerKey = GetCallerPeer(ctx);
            Microsoft.FSharp.Core.FSharpResult<System.Tuple<string, string, string, string>, System.Tuple<int, string, string, bool>> artStatus = state.TryGetPublicArtifactByLinkForCaller(linkIdParam, nameParam, peerKey);
            if (artStatus.IsOk) {
                return WriteSandboxedContent(defaultChannel, state, false, artStatus.ResultValue.Item1, artStatus.ResultValue.Item4, ctx);
            }
            else {
                int statusCode;
                bool retryableVal;
                string appMsg;
                string code;
                if (artStatus.ErrorValue.Item1 == 408) {
                    int status = artStatus.ErrorValue.Item1;
                    bool retry = artStatus.ErrorValue.Item4;
                    string msg = artStatus.ErrorValue.Item3;
                    string c = artStatus.ErrorValue.Item2;
                    appMsg = msg;
                    retryableVal = retry;
                    statusCode = status;
                    code = c;
                }
                else if (artStatus.ErrorValue.Item1 == 413) {
                    int status_1 = artStatus.ErrorValue.Item1;
                    bool retry_1 = artStatus.ErrorValue.Item4;
                    string msg_1 = artStatus.ErrorValue.Item3;
                    string c_1 = artStatus.ErrorValue.Item2;
                    appMsg = msg_1;
                    retryableVal = retry_1;
                    statusCode = status_1;
                    code = c_1;
                }
                else if (artStatus.ErrorValue.Item1 == 429) {
                    int status_2 = artStatus.ErrorValue.Item1;
                    bool retry_2 = artStatus.ErrorValue.Item4;
                    string msg_2 = artStatus.ErrorValue.Item3;
                    string c_2 = artStatus.ErrorValue.Item2;
                    appMsg = msg_2;
                    retryableVal = retry_2;
                    statusCode = status_2;
                    code = c_2;
                }
                else {
                    int status_3 = artStatus.ErrorValue.Item1;
                    string c_3 = artStatus.ErrorValue.Item2;
                    string msg_3 = artStatus.ErrorValue.Item3;
                    return WriteErrorResponse(defaultChannel, state, status_3, c_3, msg_3, null, ctx);
                }
                return WriteErrorResponse(defaultChannel, state, statusCode, code, appMsg, Microsoft.FSharp.Core.FSharpOption<bool>.Some(retryableVal), ctx);
            }
        }

        internal static Task ServePublicArtifactLink(string defaultChannel, HostStateModule.HostState state, HttpContext ctx) {
            // A missing or null route value becomes an empty string, which is passed to the
            // lookups as is.
            string linkIdParam = (ctx.Request.RouteValues.TryGetValue("linkId", out object linkIdValue) && linkIdValue != null ? linkIdValue.ToString() : "");
            string nameParam = (ctx.Request.RouteValues.TryGetValue("name", out object nameValue) && nameValue != null ? nameValue.ToString() : "");
            // Internal compiler names are refused on public links before any lookup, with no owner
            // exception, and the check uses the raw route name.
            if (HostMcpSpecs.isInternalCompilerArtifactName(nameParam)) {
                return WriteErrorResponse(defaultChannel, state, 403, "HOST-E403_SDF_READONLY_SEALED", "Internal compiler representations cannot be exposed through public artifact links.", null, ctx);
            }
            else if (HasArtifactExtension(nameParam)) {
                Microsoft.FSharp.Core.FSharpResult<System.Tuple<string, string, string, byte[]>, System.Tuple<int, string, string>> artStatus = state.TryGetPublicArtifactBinaryByLink(linkIdParam, nameParam);
                if (artStatus.IsOk) {
                    ctx.Response.Headers["X-Content-SHA256"] = artStatus.ResultValue.Item3;
                    // Binary artifacts served through public links are always sent as attachments.
                    return WriteBinaryContent(defaultChannel, state, true, artStatus.ResultValue.Item1, ResolveContentType(ctx, artStatus.ResultValue.Item1), artStatus.ResultValue.Item4, ctx);
                }
                else {
                    // Public binary failures carry no retryable flag, so the retry fields never
                    // appear on this path.
                    return WriteErrorResponse(defaultChannel, state, artStatus.ErrorValue.Item1, artStatus.ErrorValue.Item2, artStatus.ErrorValue.Item3, null, ctx);
                }
            }
            else {
                return ServePublicArtifact(defaultChannel, state, ctx, linkIdParam, nameParam, null);
            }
        }

        /// <summary>
        /// Each call returns a new ChannelRequestHandler bound to the given state and channel.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<HttpContext, Task> CreateChannelHandler(HostStateModule.HostState state, string ch) {
            return new ChannelRequestHandler(state, ch);
        }

    }
}
