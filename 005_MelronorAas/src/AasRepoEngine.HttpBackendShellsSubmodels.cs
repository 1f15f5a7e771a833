/*
 * Implements the shell and submodel operations of IAasPart2Backend by sending HTTP requests to an
 * external AAS repository. Every operation first asks resolvePrefix for a base path (flag false
 * with "/shells", flag true with "/submodels") and returns its error unchanged if that fails. The
 * request then goes through sendReq or sendReqWithHeaders, and its (status, optional string, body)
 * result is turned into the interface's result. Errors are (status, code, message) triples:
 * transport errors pass through, while other statuses and unparsable JSON become 502. Reads map
 * 404 to an empty option, deletes map it to false, and upserts look up the item first unless told
 * it is new.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        internal partial class HttpPart2Backend : global::Melronor.Aas.AasRepoEngine.IAasPart2Backend
        {
            /// <summary>
            /// Builds a description object for the repository and fails only when the shell prefix
            /// cannot be resolved; an unreachable or malformed description endpoint still yields Ok
            /// with defaults filled in.
            /// </summary>
            FSharpResult<JsonObject, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.Describe()
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(false, "/shells");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    // The shell prefix is the only hard dependency here, so its error is returned
                    // as is, before any request is sent.
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var shellsPath = resultOfBind;
                // Neither body nor the fourth argument is passed, so this is a plain GET of
                // "{shellsPath}/description".
                var sendResult = _this.sendReq(HttpMethod.Get, $"{shellsPath}/description", null, null);
                JsonObject desc;
                // Only a successful reply with a non-blank body is parsed; a transport error, a
                // 404, a 500 or an empty 200 all fall through to an empty object instead of an
                // error.
                if (sendResult.IsOk
                    && sendResult.ResultValue.Item1 >= 200
                    && sendResult.ResultValue.Item1 < 300
                    && !string.IsNullOrWhiteSpace(sendResult.ResultValue.Item3))
                {
                    try
                    {
                        // AsObject throws when the body is valid JSON but not an object (for
                        // example "[]" or "null"), and the catch below turns that into an empty
                        // object as well.
                        desc = JsonNode.Parse(sendResult.ResultValue.Item3, default(JsonNodeOptions?), default(JsonDocumentOptions)).AsObject();
                    }
                    catch (global::System.Exception)
                    {
                        // Any parse failure is swallowed so the defaults below are still applied.
                        desc = new JsonObject();
                    }
                }
                else
                {
                    desc = new JsonObject();
                }

                // A profiles value sent by the repository is kept untouched; the single default
                // entry is added only when the key is missing.
                if (!desc.ContainsKey("profiles"))
                {
                    var arr = new JsonArray();
                    arr.Add(JsonValue.Create("IDTA-01002-3-0"));
                    desc["profiles"] = arr;
                }

                // Always overwrites any value the repository sent, so callers see the prefix this
                // backend actually resolved.
                desc["resolvedAasEndpoint"] = JsonValue.Create(shellsPath);
                // A failed submodel prefix is not an error here; the resolvedSubmodelEndpoint key
                // is simply left out of the result.
                var submodelsPrefix = _this.resolvePrefix(true, "/submodels");
                if (submodelsPrefix.IsOk)
                {
                    var submodelsPath = submodelsPrefix.ResultValue;
                    desc["resolvedSubmodelEndpoint"] = JsonValue.Create(submodelsPath);
                }

                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(desc);
            }

            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.ListShells()
            {
                var _this = this;
                // Paging is done entirely by fetchAllPages; this passes the shell flag and path
                // that resolvePrefix uses here, plus the "shells" argument.
                return _this.fetchAllPages(false, "/shells", "shells");
            }

            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.ListSubmodels()
            {
                var _this = this;
                // Same as ListShells, but with the submodel flag, path and "submodels" argument.
                return _this.fetchAllPages(true, "/submodels", "submodels");
            }

            /// <summary>
            /// Returns Ok(None) for a missing shell and Ok(Some(object, optional string)) for a
            /// found one, so callers can tell "absent" apart from a failed request.
            /// </summary>
            FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.TryGetShell(string shellId)
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(false, "/shells");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var shellsPath = resultOfBind;
                // The shell id is encoded with encodeIdtaBase64Url before it becomes a path
                // segment under "{shellsPath}/shells/".
                var url = $"{shellsPath}/shells/{AasRepoEngine.encodeIdtaBase64Url(shellId)}";
                var sendResult = _this.sendReq(HttpMethod.Get, url, null, null);
                if (sendResult.IsOk)
                {
                    switch (sendResult.ResultValue.Item1)
                    {
                        // Null is the F# None value, so a 404 means "no such shell" rather than an
                        // error; it is checked before the 2xx range.
                        case 404: {
                            return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(null);
                        }
                        default: {
                            var tuple = sendResult.ResultValue;
                            // Only 200–299 counts as found; redirects, 4xx other than 404, and 5xx
                            // all go to the failure branch.
                            if ((tuple.Item1 >= 200) && (tuple.Item1 < 300))
                            {
                                var response = sendResult.ResultValue;
                                // Pairs the body with the optional string from the response's
                                // second slot, which is returned next to the parsed object
                                // unchanged.
                                var tupleClosed = new Tuple<global::System.String, FSharpOption<global::System.String>>(response.Item3, response.Item2);
                                try
                                {
                                    var obj = JsonNode.Parse(tupleClosed.Item1, default(JsonNodeOptions?), default(JsonDocumentOptions));
                                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(FSharpOption<Tuple<JsonObject, FSharpOption<string>>>.Some(new Tuple<JsonObject, FSharpOption<string>>(obj.AsObject(), tupleClosed.Item2)));
                                }
                                catch(global::System.Exception)
                                {
                                    // Covers both malformed JSON and JSON that is not an object,
                                    // since AsObject throws in the latter case too.
                                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_INVALID_SHELL_JSON", "외부 AAS Repository의 Shell JSON을 해석하지 못했습니다."));
                                }
                            }
                            else {
                                var status = sendResult.ResultValue;
                                // Builds an int-to-string function from the "%d" format and
                                // applies it to the status; for example, a 500 reply gives a 502
                                // error whose message contains "(HTTP 500)".
                                var formatFailure = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("외부 AAS Repository Shell 조회 실패 (HTTP %d)."));
                                return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_GET_SHELL_FAILED", formatFailure.Invoke(status.Item1)));
                            }
                        }
                    }
                }
                else {
                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(sendResult.ErrorValue);
                }
            }

            /// <summary>
            /// Mirrors TryGetShell for submodels: same status mapping, with the submodel prefix and
            /// submodel error codes.
            /// </summary>
            FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.TryGetSubmodel(string smId)
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(true, "/submodels");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var smPath = resultOfBind;
                // The encoded submodel id is placed under "{smPath}/submodels/"; this lookup sends
                // no extra headers, unlike the submodel writes below.
                var url = $"{smPath}/submodels/{AasRepoEngine.encodeIdtaBase64Url(smId)}";
                var sendResult = _this.sendReq(HttpMethod.Get, url, null, null);
                if (sendResult.IsOk)
                {
                    // 404 gives Ok(None), 2xx gives the parsed object, and any other status gives
                    // a 502 with the status in the message.
                    switch (sendResult.ResultValue.Item1)
                    {
                        case 404: {
                            return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(null);
                        }
                        default: {
                            var tuple = sendResult.ResultValue;
                            if ((tuple.Item1 >= 200) && (tuple.Item1 < 300))
                            {
                                var response = sendResult.ResultValue;
                                var tupleClosed = new Tuple<global::System.String, FSharpOption<global::System.String>>(response.Item3, response.Item2);
                                try
                                {
                                    var obj = JsonNode.Parse(tupleClosed.Item1, default(JsonNodeOptions?), default(JsonDocumentOptions));
                                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(FSharpOption<Tuple<JsonObject, FSharpOption<string>>>.Some(new Tuple<JsonObject, FSharpOption<string>>(obj.AsObject(), tupleClosed.Item2)));
                                }
                                catch(global::System.Exception)
                                {
                                    // Malformed JSON and non-object JSON both end up in this 502
                                    // error.
                                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_INVALID_SUBMODEL_JSON", "외부 AAS Repository의 Submodel JSON을 해석하지 못했습니다."));
                                }
                            }
                            else {
                                var status = sendResult.ResultValue;
                                var formatFailure = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("외부 AAS Repository Submodel 조회 실패 (HTTP %d)."));
                                return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_GET_SUBMODEL_FAILED", formatFailure.Invoke(status.Item1)));
                            }
                        }
                    }
                }
                else {
                    return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewError(sendResult.ErrorValue);
                }
            }

            /// <summary>
            /// Creates or replaces a shell. The isCreateHint flag skips the lookup, and ifMatchOpt
            /// is handed unchanged to whichever write helper is chosen.
            /// </summary>
            FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.UpsertShell(JsonObject shObj, bool isCreateHint, FSharpOption<string> ifMatchOpt)
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(false, "/shells");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var shellsPath = resultOfBind;
                var aasId = AasRepoEngine.jStr(shObj, "id");
                // The body is serialized once with compactJsonOpts and shared by both write paths.
                var bodyJson = shObj.ToJsonString(AasRepoEngine.compactJsonOpts);
                if (isCreateHint)
                {
                    // With the hint set, no lookup is made and the shell is posted directly, using
                    // the id read from the "id" field.
                    return AasRepoEngine.PostShell(_this, shObj, ifMatchOpt, shellsPath, aasId, bodyJson, null);
                }
                else {
                    // The cast is needed because TryGetShell is an explicit interface
                    // implementation and cannot be called on the class directly. Any lookup error,
                    // including a 502 for malformed JSON, aborts the upsert.
                    var existingResult = ((global::Melronor.Aas.AasRepoEngine.IAasPart2Backend)_this).TryGetShell(aasId);
                    FSharpOption<Tuple<JsonObject, FSharpOption<string>>> resultOfBind_1;
                    if (existingResult.IsOk)
                    {
                        resultOfBind_1 = existingResult.ResultValue;
                    }
                    else
                    {
                        return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(existingResult.ErrorValue);
                    }

                    var existing = resultOfBind_1;
                    // Only whether the shell exists matters; the looked-up object and its optional
                    // string are not passed on.
                    if (existing == null)
                    {
                        return AasRepoEngine.PostShell(_this, shObj, ifMatchOpt, shellsPath, aasId, bodyJson, null);
                    }
                    else {
                        // An existing shell is replaced through PutShell, with the same body and
                        // ifMatchOpt that a create would have used.
                        return AasRepoEngine.PutShell(_this, shObj, ifMatchOpt, shellsPath, aasId, bodyJson, null);
                    }
                }
            }

            /// <summary>
            /// Returns Ok(true) when the repository deleted the shell and Ok(false) when it
            /// reported 404, so deleting an absent shell is not an error.
            /// </summary>
            FSharpResult<bool, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.DeleteShell(string shellId, FSharpOption<string> ifMatchOpt)
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(false, "/shells");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var shellsPath = resultOfBind;
                var url = $"{shellsPath}/shells/{AasRepoEngine.encodeIdtaBase64Url(shellId)}";
                // ifMatchOpt is passed as sendReq's fourth argument; the repository's 412 reply to
                // it is handled below.
                var sendResult = _this.sendReq(HttpMethod.Delete, url, null, ifMatchOpt);
                if (sendResult.IsOk)
                {
                    switch (sendResult.ResultValue.Item1)
                    {
                        case 404: {
                            return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                        }
                        case 412: {
                            // A 412 keeps its own status and the shared ETag-mismatch code instead
                            // of being folded into 502, so callers can report a concurrent change.
                            return FSharpResult<bool, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(412, "AAS-E412_ETAG_MISMATCH", "다른 사용자가 먼저 이 Shell을 변경했습니다 (HTTP 412)."));
                        }
                        default: {
                            var tuple = sendResult.ResultValue;
                            // Any 2xx, including 204 with no body, counts as deleted; the body is
                            // never read.
                            if ((tuple.Item1 >= 200) && (tuple.Item1 < 300))
                            {
                                return FSharpResult<bool, Tuple<int, string, string>>.NewOk(true);
                            }
                            else {
                                var status = sendResult.ResultValue;
                                var formatFailure = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("외부 AAS Repository Shell 삭제 실패 (HTTP %d)."));
                                // Statuses outside 404, 412 and 2xx become a 502 carrying the
                                // original status; for example, a 403 reply gives "(HTTP 403)" in
                                // the message.
                                return FSharpResult<bool, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_DELETE_SHELL_FAILED", formatFailure.Invoke(status.Item1)));
                            }
                        }
                    }
                }
                else {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewError(sendResult.ErrorValue);
                }
            }

            /// <summary>
            /// Same create-or-replace flow as UpsertShell, but every submodel write also carries an
            /// extra request header.
            /// </summary>
            FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.UpsertSubmodel(JsonObject smObj, bool isCreateHint, FSharpOption<string> ifMatchOpt)
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(true, "/submodels");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var smPath = resultOfBind;
                var smId = AasRepoEngine.jStr(smObj, "id");
                var bodyJson = smObj.ToJsonString(AasRepoEngine.compactJsonOpts);
                // One-element F# list holding the header "X-MELRONOR-Compiler-Write: 1", which is
                // passed to both CreateSubmodel and PutSubmodel.
                var compilerWriteHeaders = ListModule.OfArray<Tuple<string, string>>(new[]
                {
                    Tuple.Create<string, string>("X-MELRONOR-Compiler-Write", "1"),
                });
                if (isCreateHint)
                {
                    // With the hint set, the submodel is created without a lookup, using the id
                    // taken from the "id" field.
                    return AasRepoEngine.CreateSubmodel(_this, smObj, ifMatchOpt, smPath, smId, bodyJson, compilerWriteHeaders, null);
                }
                else {
                    // The existence check goes through the interface (explicit implementation),
                    // and any error it returns ends the upsert.
                    var existingResult = ((global::Melronor.Aas.AasRepoEngine.IAasPart2Backend)_this).TryGetSubmodel(smId);
                    FSharpOption<Tuple<JsonObject, FSharpOption<string>>> resultOfBind_1;
                    if (existingResult.IsOk)
                    {
                        resultOfBind_1 = existingResult.ResultValue;
                    }
                    else
                    {
                        return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(existingResult.ErrorValue);
                    }

                    var existing = resultOfBind_1;
                    if (existing == null)
                    {
                        return AasRepoEngine.CreateSubmodel(_this, smObj, ifMatchOpt, smPath, smId, bodyJson, compilerWriteHeaders, null);
                    }
                    else {
                        // An existing submodel is replaced through PutSubmodel with the same body,
                        // ifMatchOpt and header list.
                        return AasRepoEngine.PutSubmodel(_this, smObj, ifMatchOpt, smPath, smId, bodyJson, compilerWriteHeaders, null);
                    }
                }
            }

            /// <summary>
            /// Same status mapping as DeleteShell: 404 gives false, 412 stays 412, 2xx gives true,
            /// anything else gives 502.
            /// </summary>
            FSharpResult<bool, Tuple<int, string, string>> global::Melronor.Aas.AasRepoEngine.IAasPart2Backend.DeleteSubmodel(string smId, FSharpOption<string> ifMatchOpt)
            {
                var _this = this;
                var prefixResult = _this.resolvePrefix(true, "/submodels");
                string resultOfBind;
                if (prefixResult.IsOk)
                {
                    resultOfBind = prefixResult.ResultValue;
                }
                else
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewError(prefixResult.ErrorValue);
                }

                var smPath = resultOfBind;
                var url = $"{smPath}/submodels/{AasRepoEngine.encodeIdtaBase64Url(smId)}";
                // Unlike DeleteShell, this uses sendReqWithHeaders so the delete carries the same
                // write header as the submodel upserts; ifMatchOpt is forwarded alongside it.
                var sendResult = _this.sendReqWithHeaders(HttpMethod.Delete, url, null, ifMatchOpt, ListModule.OfArray<Tuple<string, string>>(new[]
                {
                    Tuple.Create<string, string>("X-MELRONOR-Compiler-Write", "1"),
                }));
                if (sendResult.IsOk)
                {
                    switch (sendResult.ResultValue.Item1)
                    {
                        case 404: {
                            // An already-missing submodel is reported as Ok(false), not as an
                            // error.
                            return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                        }
                        case 412: {
                            // Uses the same ETag-mismatch code as DeleteShell but a
                            // submodel-specific message, keeping status 412 for the caller.
                            return FSharpResult<bool, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(412, "AAS-E412_ETAG_MISMATCH", "다른 도구가 먼저 이 Submodel을 변경했습니다 (HTTP 412)."));
                        }
                        default: {
                            var tuple = sendResult.ResultValue;
                            if ((tuple.Item1 >= 200) && (tuple.Item1 < 300))
                            {
                                return FSharpResult<bool, Tuple<int, string, string>>.NewOk(true);
                            }
                            else {
                                var status = sendResult.ResultValue;
                                var formatFailure = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("외부 AAS Repository Submodel 삭제 실패 (HTTP %d)."));
                                // For example, a 500 reply gives (502,
                                // "AAS-REPO-E502_DELETE_SUBMODEL_FAILED", a message ending in
                                // "(HTTP 500).").
                                return FSharpResult<bool, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_DELETE_SUBMODEL_FAILED", formatFailure.Invoke(status.Item1)));
                            }
                        }
                    }
                }
                else {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewError(sendResult.ErrorValue);
                }
            }
        }
    }
}
