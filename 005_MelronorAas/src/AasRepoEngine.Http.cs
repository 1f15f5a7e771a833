using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// The AAS Part 2 backend of an outside repository server: the shell repository base, the
        /// submodel repository base (the same server unless configured apart), an optional auth
        /// header, and the resolved API prefixes, cached after the first probe.
        /// </summary>
        internal partial class HttpPart2Backend
        {
            internal readonly string aasBase;
            internal readonly string smBase;
            internal readonly FSharpOption<Tuple<string, string>> authHeaderOpt;
            internal FSharpOption<string> resolvedAasPrefixOpt;
            internal FSharpOption<string> resolvedSmPrefixOpt;

            internal HttpPart2Backend(string aasBase, string smBase, FSharpOption<Tuple<string, string>> authHeaderOpt)
            {
                this.aasBase = (aasBase ?? "").TrimEnd('/');
                this.smBase = (smBase ?? "").TrimEnd('/');
                this.authHeaderOpt = authHeaderOpt;
            }

            private HttpRequestMessage buildRequest(HttpMethod method, string fullUrl, FSharpOption<string> ifMatchOpt, FSharpList<Tuple<string, string>> headers)
            {
                var req = new HttpRequestMessage(method, fullUrl);
                if (authHeaderOpt != null)
                {
                    req.Headers.TryAddWithoutValidation(authHeaderOpt.Value.Item1, authHeaderOpt.Value.Item2);
                }
                if (ifMatchOpt != null && !string.IsNullOrWhiteSpace(ifMatchOpt.Value))
                {
                    req.Headers.TryAddWithoutValidation("If-Match", ifMatchOpt.Value);
                }
                foreach (Tuple<string, string> h in headers)
                {
                    req.Headers.TryAddWithoutValidation(h.Item1, h.Item2);
                }
                return req;
            }

            private static Tuple<int, string, string> transportError(Exception ex, string fullUrl) =>
                ex is TaskCanceledException
                    ? new Tuple<int, string, string>(504, "AAS-REPO-E504_TIMEOUT", "외부 AAS Repository 응답 시간이 초과되었습니다 (" + fullUrl + ").")
                    : new Tuple<int, string, string>(502, "AAS-REPO-E502_UNREACHABLE", "외부 AAS Repository에 연결하지 못했습니다 (" + fullUrl + "): " + ex.Message);

            /// <summary>
            /// Sends one request and gives (HTTP status, ETag, body text). Only a transport failure
            /// is an error; every HTTP status is handed back for the caller to judge.
            /// </summary>
            [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
            internal FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>> sendReqWithHeaders(HttpMethod method, string fullUrl, FSharpOption<string> jsonBodyOpt, FSharpOption<string> ifMatchOpt, FSharpList<Tuple<string, string>> headers)
            {
                try
                {
                    using HttpRequestMessage req = buildRequest(method, fullUrl, ifMatchOpt, headers);
                    if (jsonBodyOpt != null)
                    {
                        req.Content = new StringContent(jsonBodyOpt.Value, new UTF8Encoding(false), "application/json");
                    }
                    using HttpResponseMessage resp = sharedHttpClient.Send(req);
                    string body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    FSharpOption<string> etag = resp.Headers.ETag != null ? FSharpOption<string>.Some(resp.Headers.ETag.ToString()) : null;
                    return FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>>.NewOk(new Tuple<int, FSharpOption<string>, string>((int)resp.StatusCode, etag, body));
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is InvalidOperationException)
                {
                    return FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>>.NewError(transportError(ex, fullUrl));
                }
            }

            /// <summary>
            /// One page of a collection: a bare JSON array, or an object with the IDTA "result"
            /// array (or the legacy key) and paging_metadata.cursor.
            /// </summary>
            [CompilationArgumentCounts(new int[] { 1, 1 })]
            internal FSharpResult<Tuple<FSharpList<JsonObject>, FSharpOption<string>>, Tuple<int, string, string>> parseCollectionPage(string body, string legacyKey)
            {
                JsonNode root;
                try
                {
                    root = JsonNode.Parse(body);
                }
                catch (Exception)
                {
                    root = null;
                }
                JsonArray items = root as JsonArray;
                FSharpOption<string> cursor = null;
                if (root is JsonObject o)
                {
                    items = o["result"] as JsonArray ?? o[legacyKey] as JsonArray;
                    if (o["paging_metadata"] is JsonObject pm && pm["cursor"] is JsonValue cv && cv.TryGetValue(out string c) && !string.IsNullOrEmpty(c))
                    {
                        cursor = FSharpOption<string>.Some(c);
                    }
                }
                if (items == null)
                {
                    return FSharpResult<Tuple<FSharpList<JsonObject>, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_INVALID_COLLECTION_JSON", "외부 AAS Repository 목록 응답을 해석하지 못했습니다."));
                }
                return FSharpResult<Tuple<FSharpList<JsonObject>, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<FSharpList<JsonObject>, FSharpOption<string>>(ListModule.OfSeq(items.OfType<JsonObject>()), cursor));
            }

            /// <summary>
            /// The bytes of a File element's attachment; None when the prefix cannot be resolved,
            /// the server answers with anything but 2xx, or the request fails.
            /// </summary>
            FSharpOption<byte[]> IAasPart2Backend.TryReadAttachment(string submodelId, string path)
            {
                FSharpResult<string, Tuple<int, string, string>> prefix = resolvePrefix(true, "/submodels");
                if (prefix.IsError || string.IsNullOrWhiteSpace(submodelId) || string.IsNullOrWhiteSpace(path))
                {
                    return null;
                }
                string url = prefix.ResultValue + "/submodels/" + encodeIdtaBase64Url(submodelId) + "/submodel-elements/" + EscapePathSegments(path) + "/attachment";
                try
                {
                    using HttpRequestMessage req = buildRequest(HttpMethod.Get, url, null, FSharpList<Tuple<string, string>>.Empty);
                    using HttpResponseMessage resp = sharedHttpClient.Send(req);
                    if ((int)resp.StatusCode < 200 || (int)resp.StatusCode >= 300)
                    {
                        return null;
                    }
                    return FSharpOption<byte[]>.Some(resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is InvalidOperationException)
                {
                    return null;
                }
            }

            /// <summary>Uploads one attachment as multipart form data (field "file").</summary>
            internal FSharpResult<int, Tuple<int, string, string>> putAttachment(string url, string fileName, string contentType, byte[] bytes)
            {
                try
                {
                    using HttpRequestMessage req = buildRequest(HttpMethod.Put, url, null, FSharpList<Tuple<string, string>>.Cons(Tuple.Create("X-MELRONOR-Compiler-Write", "1"), FSharpList<Tuple<string, string>>.Empty));
                    var form = new MultipartFormDataContent();
                    var file = new ByteArrayContent(bytes);
                    file.Headers.ContentType = MediaTypeHeaderValue.Parse(string.IsNullOrWhiteSpace(contentType) ? "application/octet-stream" : contentType);
                    form.Add(file, "file", fileName);
                    req.Content = form;
                    using HttpResponseMessage resp = sharedHttpClient.Send(req);
                    return FSharpResult<int, Tuple<int, string, string>>.NewOk((int)resp.StatusCode);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is InvalidOperationException)
                {
                    return FSharpResult<int, Tuple<int, string, string>>.NewError(transportError(ex, url));
                }
            }
        }

        /// <summary>
        /// Uploads each (element path, file name, content type, bytes) attachment of a submodel;
        /// the first failure ends the upload.
        /// </summary>
        internal static FSharpResult<Unit, Tuple<int, string, string>> UploadAttachments(HttpPart2Backend backend, string resolved, string encSm, FSharpList<Tuple<string, string, string, byte[]>> items)
        {
            foreach (Tuple<string, string, string, byte[]> item in items)
            {
                string url = resolved + "/submodels/" + encSm + "/submodel-elements/" + EscapePathSegments(item.Item1) + "/attachment";
                FSharpResult<int, Tuple<int, string, string>> r = backend.putAttachment(url, item.Item2, item.Item3, item.Item4);
                if (r.IsError)
                {
                    return FSharpResult<Unit, Tuple<int, string, string>>.NewError(r.ErrorValue);
                }
                if (r.ResultValue < 200 || r.ResultValue >= 300)
                {
                    return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_UPLOAD_ATTACHMENT_FAILED", "외부 AAS Repository 첨부 파일 업로드 실패 (HTTP " + r.ResultValue + ", " + item.Item1 + ")."));
                }
            }
            return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
        }
    }
}
