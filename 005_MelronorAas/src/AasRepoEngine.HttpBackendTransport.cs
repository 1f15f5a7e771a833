/*
 * Implements the HTTP side of the part-2 backend against an external AAS repository: it reads and
 * upserts concept descriptions, syncs submodel attachments and reads every page of a collection.
 * Each call that makes requests first obtains a URL prefix from resolvePrefix. That method probes
 * the server once per kind (AAS or submodel), decides between the configured base and the base
 * plus "/api/v3.0", and caches the result on the instance. Every request then goes through
 * sendReq. Failures come back as Error values holding a (status, code, message) tuple rather than
 * as exceptions, and most upstream problems are mapped to 502. The small classes at the end wrap
 * curried FSharpFunc values so that an int-then-string function can be applied one argument at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        internal partial class HttpPart2Backend : IAasPart2Backend
        {
            /// <summary>
            /// Looks up one concept description by id. A 404 gives Ok(None). Ok(Some json) is
            /// returned only when the body is a JSON object whose "id" equals cdId and whose
            /// "modelType" is "ConceptDescription". Any other non-2xx status becomes a 502 error,
            /// and prefix or transport errors pass through unchanged.
            /// </summary>
            FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>> IAasPart2Backend.TryGetConceptDescription(string cdId)
            {
                var p = this;
                {
                    // Concept descriptions are addressed under the AAS-side prefix, probed with
                    // "/shells". The first call on an instance may therefore send one or two probe
                    // GETs before the lookup, and later calls reuse the cached prefix.
                    var matchValue = p.resolvePrefix(false, "/shells");
                    if (matchValue.Tag == 1) {
                        return FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewError(matchValue.ErrorValue);
                    }
                    else {
                        var resolved = matchValue.ResultValue;
                        // The id goes into the path only in the form encodeIdtaBase64Url gives it.
                        // UpsertConceptDescription uses the same encoding for its PUT, so both
                        // address the same item URL.
                        var url = resolved + "/concept-descriptions/" + encodeIdtaBase64Url(cdId);
                        var matchValue_1 = p.sendReq(HttpMethod.Get, url, null, null);
                        if (matchValue_1.Tag == 1) {
                            return FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewError(matchValue_1.ErrorValue);
                        }
                        else if (matchValue_1.ResultValue.Item1 == 404) {
                            // The null here is the FSharpOption None, so callers see "not found"
                            // as success and not as an error.
                            return FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewOk(null);
                        }
                        else if (matchValue_1.ResultValue.Item1 < 200 || matchValue_1.ResultValue.Item1 >= 300) {
                            // Example: an upstream 500 gives Error(502,
                            // "AAS-REPO-E502_GET_CONCEPT_DESCRIPTION_FAILED", message ending
                            // "(HTTP 500)"). The original status survives only in the message
                            // text.
                            return FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_GET_CONCEPT_DESCRIPTION_FAILED", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("외부 저장소 ConceptDescription 조회 실패 (HTTP %d).")).Invoke(matchValue_1.ResultValue.Item1)));
                        }
                        else {
                            var body = matchValue_1.ResultValue.Item3;
                            try {
                                // A body of "null" makes Parse return null, and AsObject then
                                // throws. An array or malformed text also throws. All of these
                                // land in the catch below as a 502.
                                var cdJson = JsonNode.Parse(body).AsObject();
                                var id = jStr(cdJson, "id");
                                // The comparison is ordinal and case-sensitive. An id that differs
                                // in case, or a missing "id", counts as a mismatch, so a response
                                // that describes a different resource is rejected with 502.
                                var ok = string.Equals(id, cdId) && string.Equals(jStr(cdJson, "modelType"), "ConceptDescription");
                                return ok ? FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewOk(FSharpOption<JsonObject>.Some(cdJson)) : FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_INVALID_CONCEPT_DESCRIPTION_JSON", "외부 저장소의 ConceptDescription 형식 또는 식별자가 요청과 다릅니다."));
                            }
                            catch (Exception) {
                                return FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_INVALID_CONCEPT_DESCRIPTION_JSON", "외부 저장소의 ConceptDescription JSON을 해석하지 못했습니다."));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Creates or replaces a concept description: it POSTs to the collection and, on 409,
            /// retries as a PUT on the item URL. An object without a non-blank "id" is skipped with
            /// Ok and nothing is sent.
            /// </summary>
            FSharpResult<Unit, Tuple<int, string, string>> IAasPart2Backend.UpsertConceptDescription(JsonObject cdObj)
            {
                var p = this;
                {
                    var matchValue = p.resolvePrefix(false, "/shells");
                    if (matchValue.Tag == 1) {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(matchValue.ErrorValue);
                    }
                    else {
                        var resolved = matchValue.ResultValue;
                        var cdId = jStr(cdObj, "id");
                        // The blank-id check runs after prefix resolution. A skipped object can
                        // therefore still trigger the probe GETs and still return a prefix error.
                        if (string.IsNullOrWhiteSpace(cdId)) {
                            return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                        }
                        // The object is serialized once and the same text is sent by both the POST
                        // and the PUT.
                        var json = cdObj.ToJsonString(compactJsonOpts);
                        var matchValue_1 = p.sendReq(HttpMethod.Post, resolved + "/concept-descriptions", FSharpOption<string>.Some(json), null);
                        if (matchValue_1.Tag == 1) {
                            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(matchValue_1.ErrorValue);
                        }
                        var status = matchValue_1.ResultValue.Item1;
                        // Only a 409 leads to the PUT, and the PUT status then replaces the POST
                        // status for the check below. Example: POST 409 then PUT 204 gives Ok;
                        // POST 409 then PUT 500 gives a 502 error naming HTTP 500; POST 400 gives
                        // a 502 error naming HTTP 400 and no PUT is sent.
                        if (status == 409) {
                            var putMatchValue = p.sendReq(HttpMethod.Put, resolved + "/concept-descriptions/" + encodeIdtaBase64Url(cdId), FSharpOption<string>.Some(json), null);
                            if (putMatchValue.Tag == 1) {
                                return FSharpResult<Unit, Tuple<int, string, string>>.NewError(putMatchValue.ErrorValue);
                            }
                            status = putMatchValue.ResultValue.Item1;
                        }
                        if (status < 200 || status >= 300) {
                            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_UPSERT_CONCEPT_DESCRIPTION_FAILED", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("외부 저장소 ConceptDescription 저장 실패 (HTTP %d).")).Invoke(status)));
                        }
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                    }
                }
            }

            /// <summary>
            /// Uploads a submodel's attachments only when the first item's path already names a
            /// File element on the server. An empty list or a blank smId returns Ok before any
            /// request. Every other non-upload outcome also returns Ok: a lookup transport error, a
            /// non-2xx status, an empty body, unparseable JSON or another modelType. Only prefix
            /// errors and the result of UploadAttachments reach the caller.
            /// </summary>
            FSharpResult<Unit, Tuple<int, string, string>> IAasPart2Backend.SyncAttachments(string smId, FSharpList<Tuple<string, string, string, byte[]>> items)
            {
                var w = this;
                // TailOrNull is null only on the empty list node, so this is the empty-items test.
                if ((items.TailOrNull == null) || string.IsNullOrWhiteSpace(smId)) {
                    return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                }
                else {
                    // The submodel prefix is resolved and cached apart from the AAS one, and it is
                    // probed with "/submodels".
                    var matchValue = w.resolvePrefix(true, "/submodels");
                    if (matchValue.Tag == 1) {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(matchValue.ErrorValue);
                    }
                    else {
                        var resolved = matchValue.ResultValue;
                        var encSm = encodeIdtaBase64Url(smId);
                        // Only the first item is probed; UploadAttachments still receives the
                        // whole list.
                        var firstItem = items.Head;
                        var path = firstItem.Item1;
                        // Builds resolved/submodels/{encoded smId}/submodel-elements/{escaped
                        // path}. The submodel id uses encodeIdtaBase64Url, while the element path
                        // (Item1) goes through EscapePathSegments.
                        var url = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s/submodels/%s/submodel-elements/%s")).Invoke(resolved).Invoke(encSm).Invoke(EscapePathSegments(path));
                        var matchValue_1 = w.sendReq(HttpMethod.Get, url, null, null);
                        // A lookup counts as a hit only when it is sent, returns 2xx and has a
                        // non-blank body. Anything else falls through to the Ok at the end.
                        if (matchValue_1.Tag == 0 && matchValue_1.ResultValue.Item1 >= 200 && matchValue_1.ResultValue.Item1 < 300 && !string.IsNullOrWhiteSpace(matchValue_1.ResultValue.Item3)) {
                            var existsFile = false;
                            try {
                                var elem = JsonNode.Parse(matchValue_1.ResultValue.Item3).AsObject();
                                existsFile = string.Equals(jStr(elem, "modelType"), "File");
                            }
                            catch (Exception) {
                                // A parse failure or a non-object body is treated like a non-File
                                // element, so nothing is uploaded.
                                existsFile = false;
                            }
                            if (existsFile) {
                                return UploadAttachments(this, resolved, encSm, items);
                            }
                            else {
                                return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                            }
                        }
                        else {
                            return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                        }
                    }
                }
            }

            /// <summary>
            /// Forwards to sendReqWithHeaders with an empty extra-header list. An Ok result carries
            /// (status, optional string, body). Callers in this file judge the status of Ok results
            /// themselves, so a non-2xx response is not an Error at this level.
            /// </summary>
            [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
            internal FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>> sendReq(HttpMethod method, string fullUrl, FSharpOption<string> jsonBodyOpt, FSharpOption<string> ifMatchOpt)
            {
                AasRepoEngine.HttpPart2Backend _ = this;
                return _.sendReqWithHeaders(method, fullUrl, jsonBodyOpt, ifMatchOpt, FSharpList<Tuple<string, string>>.Empty);
            }

            /// <summary>
            /// Returns the prefix for AAS calls (isSubmodel false) or submodel calls (true). It
            /// chooses between the configured base and the base plus "/api/v3.0", then stores the
            /// choice in resolvedSmPrefixOpt or resolvedAasPrefixOpt so that later calls skip
            /// probing.
            /// </summary>
            [CompilationArgumentCounts(new int[] { 1, 1 })]
            internal FSharpResult<string, Tuple<int, string, string>> resolvePrefix(bool isSubmodel, string probeResource)
            {
                var i = this;
                // A cached Some returns at once; null means this kind has not been resolved yet.
                var cachedOpt = isSubmodel ? i.resolvedSmPrefixOpt : i.resolvedAasPrefixOpt;
                if (cachedOpt != null) {
                    return FSharpResult<string, Tuple<int, string, string>>.NewOk(cachedOpt.Value);
                }
                var rawBase = isSubmodel ? i.smBase : i.aasBase;
                // A transport error on the first probe returns Error without caching, so the next
                // call probes again.
                var matchValue = i.sendReq(HttpMethod.Get, rawBase + probeResource, null, null);
                if (matchValue.Tag == 1) {
                    return FSharpResult<string, Tuple<int, string, string>>.NewError(matchValue.ErrorValue);
                }
                var resolved = rawBase;
                // Only a 404 at the raw base leads to the fallback probe. Example: base B answers
                // 404 for B/shells and 200 for B/api/v3.0/shells, so the prefix becomes
                // B/api/v3.0. Any other first-probe status, 401 or 500 included, keeps B.
                if (matchValue.ResultValue.Item1 == 404) {
                    var apiBase = rawBase + "/api/v3.0";
                    var matchValue_1 = i.sendReq(HttpMethod.Get, apiBase + probeResource, null, null);
                    // If the fallback probe also returns 404 or fails to send, the raw base is
                    // kept.
                    if (matchValue_1.Tag == 0 && matchValue_1.ResultValue.Item1 != 404) {
                        resolved = apiBase;
                    }
                }
                // Caching happens on every path past the first probe, including a failed fallback,
                // so that choice is not re-examined on this instance.
                if (isSubmodel) {
                    i.resolvedSmPrefixOpt = FSharpOption<string>.Some(resolved);
                }
                else {
                    i.resolvedAasPrefixOpt = FSharpOption<string>.Some(resolved);
                }
                return FSharpResult<string, Tuple<int, string, string>>.NewOk(resolved);
            }

            /// <summary>
            /// Reads every element of a paged collection at resourcePath by following cursors, and
            /// pairs each element with None. It stops when a page has no cursor, repeats the
            /// current cursor, or a limit is reached, and a limit returns the partial list as Ok.
            /// Any error discards what was collected and returns only the error.
            /// </summary>
            [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
            internal FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> fetchAllPages(bool isSubmodel, string resourcePath, string legacyKey)
            {
                var at = this;
                {
                    // resourcePath also serves as the probe resource, but probing happens only if
                    // this kind's prefix is not cached yet.
                    var matchValue = at.resolvePrefix(isSubmodel, resourcePath);
                    if (matchValue.Tag == 1) {
                        return FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(matchValue.ErrorValue);
                    }
                    else {
                        var resolved = matchValue.ResultValue;
                        var resultList = new List<Tuple<JsonObject, FSharpOption<string>>>();
                        FSharpOption<string> currCursor = null;
                        var guard = 0;
                        var keepGoing = true;
                        FSharpOption<Tuple<int, string, string>> fatalErr = null;
                        // The 1000 check runs before each request, so the last page can push the
                        // count past 1000. Example: pages of 100 that always carry a new cursor
                        // stop after 10 requests with 1000 elements. Pages of 10 stop after 20
                        // requests with 200 elements, even though a cursor remains.
                        while (keepGoing && guard < 20 && resultList.Count < 1000) {
                            guard = guard + 1;
                            // The cursor is escaped with Uri.EscapeDataString and appended as the
                            // only query parameter.
                            var urlUrl = currCursor == null ? resolved + resourcePath : resolved + resourcePath + "?cursor=" + Uri.EscapeDataString(currCursor.Value);
                            var matchValue_1 = at.sendReq(HttpMethod.Get, urlUrl, null, null);
                            string bodyContent;
                            if (matchValue_1.Tag == 0) {
                                if (matchValue_1.ResultValue.Item1 >= 200 && matchValue_1.ResultValue.Item1 < 300) {
                                    bodyContent = matchValue_1.ResultValue.Item3;
                                    // legacyKey is passed through to parseCollectionPage, which
                                    // returns the page's elements and an optional next cursor, or
                                    // an error that ends the loop.
                                    var matchValue_2 = at.parseCollectionPage(bodyContent, legacyKey);
                                    if (matchValue_2.Tag == 1) {
                                        var ex = matchValue_2.ErrorValue;
                                        fatalErr = FSharpOption<Tuple<int, string, string>>.Some(ex);
                                        keepGoing = false;
                                    }
                                    else {
                                        var elements = matchValue_2.ResultValue.Item1;
                                        var outCursor = matchValue_2.ResultValue.Item2;
                                        // Walks the list node by node and ends at the empty
                                        // terminal node, whose tail is null. Every element is
                                        // added in order.
                                        FSharpList<JsonObject> elt = elements;
                                        FSharpList<JsonObject> elt_1 = elt.TailOrNull;
                                        while (elt_1 != null) {
                                            var ele = elt.HeadOrDefault;
                                            resultList.Add(new Tuple<JsonObject, FSharpOption<string>>(ele, null));
                                            elt = elt_1;
                                            elt_1 = elt.TailOrNull;
                                        }
                                        // A new cursor is compared with the current one, or with
                                        // an empty default on the first page. A server that keeps
                                        // returning the same cursor therefore ends the loop
                                        // instead of repeating the same request.
                                        if (outCursor != null && !string.Equals(outCursor.Value, Operators.DefaultArg(currCursor, ""))) {
                                            var cVal = outCursor.Value;
                                            currCursor = FSharpOption<string>.Some(cVal);
                                        }
                                        else {
                                            keepGoing = false;
                                        }
                                    }
                                }
                                else if (matchValue_1.ResultValue.Item1 == 401) {
                                    fatalErr = FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(401, "AAS-REPO-E401_UNAUTHORIZED", "외부 AAS Repository 인증에 실패했습니다 (HTTP 401). 인증 헤더를 확인해 주세요."));
                                    keepGoing = false;
                                }
                                else if (matchValue_1.ResultValue.Item1 == 403) {
                                    fatalErr = FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "AAS-REPO-E403_FORBIDDEN", "외부 AAS Repository 접근 권한이 없습니다 (HTTP 403)."));
                                    keepGoing = false;
                                }
                                else {
                                    fatalErr = FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(502, "AAS-REPO-E502_UPSTREAM_STATUS", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("외부 AAS Repository 조회 실패 (HTTP %d, %s).")).Invoke(matchValue_1.ResultValue.Item1).Invoke(urlUrl)));
                                    keepGoing = false;
                                }
                            }
                            else {
                                // A transport error from sendReq is kept as it is and ends paging.
                                var ex = matchValue_1.ErrorValue;
                                fatalErr = FSharpOption<Tuple<int, string, string>>.Some(ex);
                                keepGoing = false;
                            }
                        }
                        // Even when earlier pages succeeded, an error returns only the error.
                        if (fatalErr != null) {
                            var fe = fatalErr;
                            return FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(fe.Value);
                        }
                        else {
                            // Copies the accumulated elements into an F# list in page order.
                            return FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(SeqModule.ToList<Tuple<JsonObject, FSharpOption<string>>>(resultList));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a FSharpFunc&lt;string, string&gt; and passes each Invoke call straight to it.
        /// CurriedIntStringFunc returns one of these after applying its int argument.
        /// </summary>
        [Serializable]
        internal sealed class ForwardingStringFunc : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerStringFunc;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ForwardingStringFunc(FSharpFunc<string, string> innerStringFunc)
            {
                this.InnerStringFunc = innerStringFunc;
            }

            public override string Invoke(string value)
            {
                return this.InnerStringFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Adapts a curried int-then-string function. Invoke(number) applies the int to the wrapped
        /// function and returns the partial result wrapped in ForwardingStringFunc. Example:
        /// wrapper.Invoke(3).Invoke("x") gives the same string as inner.Invoke(3).Invoke("x").
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntStringFunc : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerIntStringFunc;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedIntStringFunc(FSharpFunc<int, FSharpFunc<string, string>> innerIntStringFunc)
            {
                this.InnerIntStringFunc = innerIntStringFunc;
            }

            public override FSharpFunc<string, string> Invoke(int number)
            {
                var applied = this.InnerIntStringFunc.Invoke(number);
                return new AasRepoEngine.ForwardingStringFunc(applied);
            }
        }

        /// <summary>
        /// Forwards Invoke to the wrapped string function, like ForwardingStringFunc;
        /// CurriedIntStringFuncAlt creates these.
        /// </summary>
        [Serializable]
        internal sealed class ForwardingStringFuncAlt : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerStringFuncAlt;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ForwardingStringFuncAlt(FSharpFunc<string, string> innerStringFuncAlt)
            {
                this.InnerStringFuncAlt = innerStringFuncAlt;
            }

            public override string Invoke(string value)
            {
                return this.InnerStringFuncAlt.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the int to the wrapped curried function, like CurriedIntStringFunc, but wraps
        /// the partial result in ForwardingStringFuncAlt.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntStringFuncAlt : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerIntStringFuncAlt;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedIntStringFuncAlt(FSharpFunc<int, FSharpFunc<string, string>> innerIntStringFuncAlt)
            {
                this.InnerIntStringFuncAlt = innerIntStringFuncAlt;
            }

            public override FSharpFunc<string, string> Invoke(int number)
            {
                var applied = this.InnerIntStringFuncAlt.Invoke(number);
                return new AasRepoEngine.ForwardingStringFuncAlt(applied);
            }
        }

        /// <summary>
        /// Forwards Invoke to the wrapped string function; CurriedIntStringFuncB creates these.
        /// </summary>
        [Serializable]
        internal sealed class ForwardingStringFuncB : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerStringFuncB;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ForwardingStringFuncB(FSharpFunc<string, string> innerStringFuncB)
            {
                this.InnerStringFuncB = innerStringFuncB;
            }

            public override string Invoke(string value)
            {
                return this.InnerStringFuncB.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the int to the wrapped curried function and wraps the partial result in
        /// ForwardingStringFuncB, so the string argument is applied by a second Invoke.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntStringFuncB : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerIntStringFuncB;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedIntStringFuncB(FSharpFunc<int, FSharpFunc<string, string>> innerIntStringFuncB)
            {
                this.InnerIntStringFuncB = innerIntStringFuncB;
            }

            public override FSharpFunc<string, string> Invoke(int number)
            {
                var applied = this.InnerIntStringFuncB.Invoke(number);
                return new AasRepoEngine.ForwardingStringFuncB(applied);
            }
        }

        [Serializable]
        internal sealed partial class ForwardingStringFuncC : FSharpFunc<string, string>
        {
            /// <summary>
            /// Holds the wrapped string function for this class.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
        }
    }
}
