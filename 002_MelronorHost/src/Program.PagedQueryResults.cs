/*
 * Helpers for the API request path. They build a single-message error object, parse and check the
 * limit, cursor, level and extent query options, cut one page out of a list of JSON nodes with
 * paging metadata, strip value fields from submodel element JSON, build a one-key ModelReference,
 * and decode route identifiers. Failures from ParseQueryOptions and GetDecodedRouteId come back as
 * (code, message) tuples, matching the two arguments of BuildErrorResponse. BuildPagedResult takes
 * the limit and decoded cursor text from ParseQueryOptions. The next cursor it emits is the
 * Base64URL form of "offset:N", which its own cursor parsing accepts once decoded.
 * GetDecodedRouteId uses IsStrictIdRequest to choose between the strict and lenient decoders, and
 * ToValueOnlyElement uses GetStringValue to read modelType.
 */
using System;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;


namespace Melronor.Host
{
    public static partial class HostProgram
    {
        // Create Part 3 Result object with single error message
        internal static JsonObject BuildErrorResponse(string code, string message)
        {
            var obj = new JsonObject();
            var msgs = new JsonArray();
            // A null, empty or whitespace code falls back to AAS-E400_BAD_REQUEST, and a code
            // longer than 32 characters keeps only its first 32. The timestamp is the current UTC
            // time in round-trip ("o") format.
            var msg = new JsonObject
            {
                ["messageType"] = JsonValue.Create("Error"),
                ["code"] = JsonValue.Create(string.IsNullOrWhiteSpace(code) ? "AAS-E400_BAD_REQUEST" : code.Length > 32 ? code.Substring(0, 32) : code),
                ["text"] = JsonValue.Create(message),
                ["timestamp"] = JsonValue.Create(DateTime.UtcNow.ToString("o"))
            };
            msgs.Add(msg);
            obj["messages"] = msgs;
            return obj;
        }

        // True for requests whose route identifiers must be decoded strictly:
        // the /api/v3.0 surface, JSON GET/HEAD requests, and python-requests callers.
        internal static bool IsStrictIdRequest(HttpContext ctx)
        {
            // A request without a path is treated as an empty path, so the v3.0 prefix test below
            // is simply false.
            var path = ctx.Request.Path.HasValue ? ctx.Request.Path.Value! : "";
            var contentType = ctx.Request.ContentType ?? "";
            var userAgent = ctx.Request.Headers.ContainsKey("User-Agent") ? ctx.Request.Headers["User-Agent"].ToString() : "";

            var normativeApi = path.StartsWith("/api/v3.0", StringComparison.OrdinalIgnoreCase);
            // The prefix and content-type tests ignore case, and the content type only has to
            // contain application/json somewhere. A JSON POST or PUT is therefore strict only
            // through the path or the user agent, not through this clause.
            if (normativeApi || ((HttpMethods.IsGet(ctx.Request.Method) || HttpMethods.IsHead(ctx.Request.Method)) &&
                contentType.IndexOf("application/json", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return true;
            }

            // For non-API, non-JSON-GET requests, the User-Agent header alone decides; a missing
            // header gives an empty string and so false.
            return userAgent.IndexOf("python-requests", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // Safe JSON string property read (avoids InvalidCastException on non-string JSON shapes).
        internal static string GetStringValue(JsonObject? o, string k)
        {
            // A missing object, a missing key and a JSON null all give an empty string without
            // reaching GetValue.
            if (o != null && o.ContainsKey(k) && o[k] != null)
            {
                try
                {
                    // GetValue<string> throws for numbers, booleans, objects and arrays, and the
                    // catch turns those into an empty string too. Callers therefore cannot tell a
                    // non-string value from an absent one.
                    return o[k]!.GetValue<string>() ?? "";
                }
                catch (Exception ex)
                {
                    _ = ex;
                    return "";
                }
            }
            return "";
        }

        // API 3.0 query parser: limit >= 1 Int32, cursor = Base64URL UTF-8,
        // level ∈ {deep, core}; extent ∈ {withBlobValue, withoutBlobValue}. Parse does NOT apply level/extent.
        // Malformed → (code, message) error.
        internal static FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>> ParseQueryOptions(
            HostStateModule.HostState state,
            HttpContext ctx,
            bool allowLevel,
            bool allowExtent)
        {
            // All four options are parsed before any error is checked, and each query value is
            // trimmed first. A repeated key is joined with commas by StringValues.ToString, so
            // limit=5&limit=6 becomes "5,6" and fails.
            FSharpResult<FSharpOption<int>, Tuple<string, string>> limRes;
            if (ctx.Request.Query.ContainsKey("limit"))
            {
                var sLim = ctx.Request.Query["limit"].ToString().Trim();
                // int.TryParse rejects values outside the Int32 range, so "0", "-3" and
                // "99999999999" all give AAS-E400_INVALID_LIMIT. A missing limit gives Ok(null),
                // which is F# None and means no page size.
                if (int.TryParse(sLim, out int li) && li >= 1)
                    limRes = FSharpResult<FSharpOption<int>, Tuple<string, string>>.NewOk(FSharpOption<int>.Some(li));
                else
                    limRes = FSharpResult<FSharpOption<int>, Tuple<string, string>>.NewError(
                        Tuple.Create(
                            "AAS-E400_INVALID_LIMIT",
                            $"Invalid limit '{sLim}' (must be integer >= 1)."));
            }
            else
                limRes = FSharpResult<FSharpOption<int>, Tuple<string, string>>.NewOk(null);

            FSharpResult<FSharpOption<string>, Tuple<string, string>> cursorRes;
            if (ctx.Request.Query.ContainsKey("cursor"))
            {
                var sCur = ctx.Request.Query["cursor"].ToString().Trim();
                // The cursor is decoded here, and the decoded text, not the raw token, is what the
                // result carries on to BuildPagedResult. A None from the decoder fails the type
                // pattern because None is null, which produces INVALID_CURSOR.
                var decodedC = state.tryDecodeBase64UrlUtf8(sCur);
                if (decodedC is FSharpOption<string> okC)
                    cursorRes = FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewOk(FSharpOption<string>.Some(okC.Value));
                else
                    cursorRes = FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewError(
                        Tuple.Create(
                            "AAS-E400_INVALID_CURSOR",
                            $"Invalid cursor '{sCur}' (must be Base64URL-encoded UTF-8)."));
            }
            else
                cursorRes = FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewOk(null);

            FSharpResult<string, Tuple<string, string>> levRes;
            if (ctx.Request.Query.ContainsKey("level"))
            {
                var sLev = ctx.Request.Query["level"].ToString().Trim();
                // The comparison is ordinal and case-sensitive, so "Deep" is rejected. When
                // allowLevel is false, even a valid level gives INVALID_LEVEL, while a missing
                // level defaults to "deep".
                if (allowLevel && (string.Equals(sLev, "deep") || string.Equals(sLev, "core")))
                    levRes = FSharpResult<string, Tuple<string, string>>.NewOk(sLev);
                else
                    levRes = FSharpResult<string, Tuple<string, string>>.NewError(
                        Tuple.Create(
                            "AAS-E400_INVALID_LEVEL",
                            $"Invalid level '{sLev}' (expected 'deep' or 'core')."));
            }
            else
                levRes = FSharpResult<string, Tuple<string, string>>.NewOk("deep");

            FSharpResult<string, Tuple<string, string>> extRes;
            if (ctx.Request.Query.ContainsKey("extent"))
            {
                var sExt = ctx.Request.Query["extent"].ToString().Trim();
                // Same rules as level: case-sensitive, rejected outright when allowExtent is
                // false, and "withBlobValue" when absent.
                if (allowExtent && (string.Equals(sExt, "withBlobValue") || string.Equals(sExt, "withoutBlobValue")))
                    extRes = FSharpResult<string, Tuple<string, string>>.NewOk(sExt);
                else
                    extRes = FSharpResult<string, Tuple<string, string>>.NewError(
                        Tuple.Create(
                            "AAS-E400_INVALID_EXTENT",
                            $"Invalid extent '{sExt}' (expected 'withBlobValue' or 'withoutBlobValue')."));
            }
            else
                extRes = FSharpResult<string, Tuple<string, string>>.NewOk("withBlobValue");

            // Only the first failure is reported, in the fixed order limit, cursor, level, extent.
            // With limit=0 and level=x, the caller sees INVALID_LIMIT.
            if (limRes.IsError)
                return FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>>.NewError(limRes.ErrorValue);
            if (cursorRes.IsError)
                return FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>>.NewError(cursorRes.ErrorValue);
            if (levRes.IsError)
                return FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>>.NewError(levRes.ErrorValue);
            if (extRes.IsError)
                return FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>>.NewError(extRes.ErrorValue);

            var levelStr = levRes.ResultValue;
            var limitOpt = limRes.ResultValue;
            var extentStr = extRes.ResultValue;
            var cursorOpt = cursorRes.ResultValue;

            // Tuple order is (limit, cursor, level, extent); limit and cursor are null when they
            // were not supplied.
            var paging = Tuple.Create(limitOpt, cursorOpt, levelStr, extentStr);
            return FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>>.NewOk(paging);
        }

        // Build paging_metadata and extract the requested slice (API 3.0)
        // Cursor is offset-based; non-numeric cursors are treated as offset 0.
        internal static JsonObject BuildPagedResult(
            FSharpOption<int> limitOpt,
            FSharpOption<string> cursorOpt,
            FSharpList<JsonNode> items)
        {
            // The cursor text arrives already decoded. "offset:12" and "12" both give 12, while
            // "abc", "offset:-1" and an absent cursor all fall back to offset 0 rather than an
            // error.
            var effectiveCursor = 0;
            if (cursorOpt is FSharpOption<string> cu)
            {
                var cs = cu.Value;
                if (cs.StartsWith("offset:", StringComparison.Ordinal) &&
                    int.TryParse(cs.Substring(7), out int fromPrefix) &&
                    fromPrefix >= 0)
                    effectiveCursor = fromPrefix;
                else if (int.TryParse(cs, out int digits) && digits >= 0)
                    effectiveCursor = digits;
            }

            // An offset past the end is clamped to the list length. For example, cursor 50 on 10
            // items gives start 10, an empty page and no next cursor.
            var start = Math.Min(effectiveCursor, items.Length);

            FSharpList<JsonNode> page;
            // For example, 25 items with cursor 0 and limit 10 give items 0–9. Without a limit,
            // everything from start onward is returned in one page.
            if (limitOpt is FSharpOption<int> lim)
                // API 3.0 paging: limit is max page size; short page implies final page / end-of-results
                page = ListModule.Truncate(lim.Value, ListModule.Skip(start, items));
            else
                page = ListModule.Skip(start, items);

            var md = new JsonObject();
            // A next cursor is written only when a limit was given and items remain after this
            // page. With 25 items, start 20 and limit 10, the page holds 5 items and 20 + 5 is not
            // less than 25, so paging_metadata stays an empty object.
            if (limitOpt is FSharpOption<int> && start + page.Length < items.Length)
            {
                var nextIdx = start + page.Length;
                // The next offset is the index just past this page, 10 in the example above. It is
                // wrapped as "offset:10", then Base64-encoded with padding removed and '+' and '/'
                // replaced, giving the URL-safe alphabet.
                var nextPayload = $"offset:{nextIdx}";
                var nextUtf8 = Encoding.UTF8.GetBytes(nextPayload);
                var nextBase64Url = Convert.ToBase64String(nextUtf8)
                    .TrimEnd('=')
                    .Replace('+', '-')
                    .Replace('/', '_');
                md["cursor"] = JsonValue.Create(nextBase64Url);
            }

            var wrapper = new JsonObject();
            wrapper["paging_metadata"] = md;
            var arr = new JsonArray();
            var p = page;
            // The empty F# list is the only node whose TailOrNull is null, so the loop stops after
            // the last element. Each node is deep-cloned because a JsonNode can have only one
            // parent, and adding one still attached to its source would throw.
            while (true)
            {
                var t = p.TailOrNull;
                if (t == null)
                    break;
                arr.Add(p.HeadOrDefault?.DeepClone());
                p = t;
            }

            // The response shape is {"paging_metadata": {...}, "result": [...]}.
            wrapper["result"] = arr;
            return wrapper;
        }

        // Copy of a submodel element with the value-carrying fields of its modelType removed.
        internal static JsonObject ToValueOnlyElement(JsonObject elObj)
        {
            // The caller's element is cloned, so it stays untouched by the removals below.
            var clone = (JsonObject)elObj.DeepClone();
            // A missing or non-string modelType reads as "" and lands in the final else branch, as
            // does any unlisted or differently-cased name such as "property".
            var mt = GetStringValue(clone, "modelType");
            FSharpList<string> keys;
            // Each branch lists the fields removed for that model type; for example, Range loses
            // min and max, and Entity loses statements, globalAssetId and specificAssetIds. The
            // final else removes the union of all 15 listed fields.
            if (string.Equals(mt, "SubmodelElementCollection") ||
                string.Equals(mt, "SubmodelElementList") ||
                string.Equals(mt, "ReferenceElement"))
                keys = FSharpList<string>.Cons("value", FSharpList<string>.Empty);
            else if (string.Equals(mt, "Property") || string.Equals(mt, "MultiLanguageProperty"))
                keys = FSharpList<string>.Cons("value", FSharpList<string>.Cons("valueId", FSharpList<string>.Empty));
            else if (string.Equals(mt, "Range"))
                keys = FSharpList<string>.Cons("min", FSharpList<string>.Cons("max", FSharpList<string>.Empty));
            else if (string.Equals(mt, "Blob") || string.Equals(mt, "File"))
                keys = FSharpList<string>.Cons("value", FSharpList<string>.Cons("contentType", FSharpList<string>.Empty));
            else if (string.Equals(mt, "RelationshipElement"))
                keys = FSharpList<string>.Cons("first", FSharpList<string>.Cons("second", FSharpList<string>.Empty));
            else if (string.Equals(mt, "AnnotatedRelationshipElement"))
                keys = FSharpList<string>.Cons("first", FSharpList<string>.Cons("second", FSharpList<string>.Cons("annotations", FSharpList<string>.Empty)));
            else if (string.Equals(mt, "Entity"))
                keys = FSharpList<string>.Cons(
                    "statements",
                    FSharpList<string>.Cons("globalAssetId", FSharpList<string>.Cons("specificAssetIds", FSharpList<string>.Empty)));
            else if (string.Equals(mt, "BasicEventElement"))
                keys = FSharpList<string>.Cons("observed", FSharpList<string>.Empty);
            else if (string.Equals(mt, "Operation"))
                // Strip all operation variables
                keys = FSharpList<string>.Cons(
                    "inputVariables",
                    FSharpList<string>.Cons("outputVariables", FSharpList<string>.Cons("inoutputVariables", FSharpList<string>.Empty)));
            else if (string.Equals(mt, "Capability"))
                // Capability carries no value fields
                keys = FSharpList<string>.Empty;
            else
                keys = FSharpList<string>.Cons(
                    "value",
                    FSharpList<string>.Cons(
                        "valueId",
                        FSharpList<string>.Cons(
                            "min",
                            FSharpList<string>.Cons(
                                "max",
                                FSharpList<string>.Cons(
                                    "contentType",
                                    FSharpList<string>.Cons(
                                        "first",
                                        FSharpList<string>.Cons(
                                            "second",
                                            FSharpList<string>.Cons(
                                                "annotations",
                                                FSharpList<string>.Cons(
                                                    "statements",
                                                    FSharpList<string>.Cons(
                                                        "globalAssetId",
                                                        FSharpList<string>.Cons("specificAssetIds", FSharpList<string>.Cons("observed", FSharpList<string>.Cons("inputVariables", FSharpList<string>.Cons("outputVariables", FSharpList<string>.Cons("inoutputVariables", FSharpList<string>.Empty)))))
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                    )
                );

            // Remove all specified fields from the cloned object
            FSharpList<string> keysToRemove = keys;
            // The walk ends at the empty list. Remove returns false for a key the element lacks,
            // which is ignored, so partial elements pass through; Capability's empty list yields a
            // plain copy.
            while (keysToRemove.TailOrNull != null)
            {
                var key = keysToRemove.HeadOrDefault!;
                var removed = clone.Remove(key);
                keysToRemove = keysToRemove.TailOrNull;
            }

            return clone;
        }

        // ModelReference with a single key of the given type and value.
        internal static JsonObject BuildModelReference(string keyType, string idVal)
        {
            // The result is {"type":"ModelReference","keys":[{"type":keyType,"value":idVal}]}, and
            // keyType is written as given without any check.
            var a = new JsonObject
            {
                ["type"] = JsonValue.Create("ModelReference")
            };
            var keys = new JsonArray();
            var k = new JsonObject
            {
                ["type"] = JsonValue.Create(keyType),
                ["value"] = JsonValue.Create(idVal)
            };
            keys.Add(k);
            a["keys"] = keys;
            return a;
        }

        // Route identifiers are Base64URL(identifier UTF-8). Strict requests reject malformed ones
        // (AAS-E400_INVALID_ID); other requests use the lenient decoder.
        internal static FSharpResult<string, Tuple<string, string>> GetDecodedRouteId(
            HostStateModule.HostState state,
            string routeKey,
            HttpContext ctx)
        {
            // A missing or null route value becomes an empty string, which is still passed to the
            // decoder.
            var rawEsc = ctx.Request.RouteValues.TryGetValue(routeKey, out var pv) && pv != null
                ? pv.ToString()!
                : "";

            if (IsStrictIdRequest(ctx))
            {
                // The strict decoder's error text becomes the message under the fixed code
                // AAS-E400_INVALID_ID.
                var strict = state.tryDecodeIdtaIdentifierStrict(rawEsc);
                return strict.IsError
                    ? FSharpResult<string, Tuple<string, string>>.NewError(
                        Tuple.Create("AAS-E400_INVALID_ID", strict.ErrorValue))
                    : FSharpResult<string, Tuple<string, string>>.NewOk(strict.ResultValue);
            }

            // Non-strict requests always get Ok here, carrying whatever the lenient
            // decodeIdtaIdentifier returns.
            return FSharpResult<string, Tuple<string, string>>.NewOk(state.decodeIdtaIdentifier(rawEsc));
        }
    }
}
