/*
 * Support code for the host's PLC conversion endpoints. It stages a source into a JSON response,
 * reads query and form values, runs uploaded-file and JSON-body conversions, maps their errors to
 * HTTP responses, and builds a gate status object. For an upload, ParseUploadedPlcAsync produces
 * an outcome holding the files and lookup functions. RunUploadedConversionAsync reads its options
 * through those functions, calls HostPlcReverse.ConvertUploadedFilesToJson, and writes either the
 * payload or a 422 error. A JSON body instead goes through ConvertJsonBody, which parses, converts
 * and chooses a 400, 403 or 422 status.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Graph;
using Melronor.PlcReverse.Ingestion;
using UploadOutcome = Microsoft.FSharp.Core.FSharpResult<
    System.Tuple<
        System.Collections.Generic.List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>,
        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpOption<string>>,
        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<bool, bool>>,
        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, int>>>>>,
    System.Tuple<int, string, string>>;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        internal static JsonObject BuildStageResponse(string source, FSharpOption<int> scansOpt, FSharpList<Tuple<string, string>> kinds)
        {
            try
            {
                return HostScada.stageFromSource(source, scansOpt, kinds);
            }
            catch (Exception ex)
            {
                var rejected = new JsonObject();
                rejected["status"] = JsonValue.Create("REJECTED");
                var diagnostics = new JsonArray();
                var diagnostic = new JsonObject();
                diagnostic["code"] = JsonValue.Create("DS2-E001");
                diagnostic["message"] = JsonValue.Create(ex.Message);
                diagnostic["line"] = JsonValue.Create(0);
                diagnostics.Add(diagnostic);
                rejected["diagnostics"] = diagnostics;
                return rejected;
            }
        }

        internal static Task WriteErrorResponse(string defaultChannel, HostStateModule.HostState state, int statusCode, string code, string message, HttpContext ctx)
        {
            // The status code is set before the route handler is invoked, because that handler
            // writes the response body.
            ctx.Response.StatusCode = statusCode;
            var payload = new JsonObject();
            payload["status"] = JsonValue.Create("REJECTED");
            var error = new JsonObject();
            error["code"] = JsonValue.Create(code);
            error["message"] = JsonValue.Create(message);
            payload["error"] = error;
            // The handler is curried, and InvokeFast applies context, channel and payload in that
            // order.
            return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(new HostRouteHandler(state), ctx, defaultChannel, payload);
        }

        internal static FSharpOption<string> TryGetQueryValue(HttpContext ctx, string k)
        {
            // Missing keys and whitespace-only values both yield None (null). For a repeated key,
            // StringValues.ToString joins the values with commas before trimming.
            if (ctx.Request.Query.ContainsKey(k))
            {
                string v = ctx.Request.Query[k].ToString().Trim();
                if (string.IsNullOrWhiteSpace(v))
                {
                    return null;
                }
                return FSharpOption<string>.Some(v);
            }
            return null;
        }

        internal static FSharpOption<string> TryGetFormValue(IFormCollection form, FSharpList<string> keys)
        {
            // The keys are tried in list order, and the first one for which FormFieldLookup yields
            // Some wins.
            return ListModule.TryPick<string, string>(new FormFieldLookup(form), keys);
        }

        internal static Task<UploadOutcome> ParseUploadedPlcAsync(HttpContext ctx)
        {
            // Delay means reading the request does not begin until StartAsTask runs the
            // computation. The null arguments leave task options and cancellation at their
            // defaults.
            FSharpAsync<UploadOutcome> computation =
                ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<UploadOutcome>(new RequestAsyncFactory(ctx));
            return FSharpAsync.StartAsTask(computation, null, null);
        }

        internal static FSharpAsync<Unit> RunUploadedConversionAsync(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, UploadOutcome outcome, Unit unitVar)
        {
            // This reads ResultValue without checking Tag, so callers must pass only the Ok case
            // of the outcome.
            var files = outcome.ResultValue.Item1;
            var getQ = outcome.ResultValue.Item2;
            var clampFn = outcome.ResultValue.Item4;
            var boolFn = outcome.ResultValue.Item3;
            // Aliases are checked in order (vendorHint, then format, then vendor), and the vendor
            // hint falls back to "auto" when none is present.
            string vhint = Operators.DefaultArg(getQ.Invoke(ListModule.OfArray(new[] { "vendorHint", "format", "vendor" })), "auto");
            FSharpOption<string> abstractProjectName = getQ.Invoke(ListModule.OfArray(new[] { "projectName", "name" }));
            ExtractionMode extractionMode = HostPlcReverse.parseExtractionMode(getQ.Invoke(ListModule.OfArray(new[] { "extractionMode", "mode" })));
            FSharpOption<string> mapperConfigJson = getQ.Invoke(ListModule.OfArray(new[] { "mapperConfigJson", "mapperConfig" }));
            // splitDevices, includeDetails and includeSvg default to true when absent.
            // includeAasxBase64 defaults to false.
            bool splitDevices = FSharpFunc<FSharpList<string>, bool>.InvokeFast<bool>(boolFn, ListModule.OfArray(new[] { "splitDevices" }), true);
            // Each int option passes a default and two bounds. For maxSvgPous these are 16, 1 and
            // 64, and for maxSvgRungsPerPou they are 25, 1 and 100.
            int maxSvgPous = FSharpFunc<FSharpList<string>, int>.InvokeFast<int, int, int>(clampFn, ListModule.OfArray(new[] { "maxSvgPous" }), 16, 1, 64);
            int maxSvgRungsPerPou = FSharpFunc<FSharpList<string>, int>.InvokeFast<int, int, int>(clampFn, ListModule.OfArray(new[] { "maxSvgRungsPerPou" }), 25, 1, 100);
            bool includeDetails = FSharpFunc<FSharpList<string>, bool>.InvokeFast<bool>(boolFn, ListModule.OfArray(new[] { "includeDetails" }), true);
            bool includeSvg = FSharpFunc<FSharpList<string>, bool>.InvokeFast<bool>(boolFn, ListModule.OfArray(new[] { "includeSvg" }), true);
            bool includeAasx64 = FSharpFunc<FSharpList<string>, bool>.InvokeFast<bool>(boolFn, ListModule.OfArray(new[] { "includeAasxBase64" }), false);

            FSharpResult<JsonObject, Tuple<string, string>> result =
                HostPlcReverse.ConvertUploadedFilesToJson(
                    SeqModule.ToList<UnifiedPlcIngestor.UploadedPlcFile>(files),
                    vhint,
                    abstractProjectName,
                    extractionMode,
                    mapperConfigJson,
                    splitDevices,
                    maxSvgPous,
                    maxSvgRungsPerPou,
                    includeDetails,
                    includeSvg,
                    includeAasx64,
                    null,
                    true,
                    null);

            // Tag 0 is the Ok case of FSharpResult. Any conversion error is reported as 422 with
            // the converter's own code and detail.
            if (result.Tag != 0)
            {
                string code = result.ErrorValue.Item1;
                string detail = result.ErrorValue.Item2;
                return FSharpAsync.AwaitTask(WriteErrorResponse(defaultChannel, state, 422, code, detail, ctx));
            }

            JsonObject payload = result.ResultValue;
            // On success the payload is written through JsonHandlerFactory with the status code
            // left as already set.
            return FSharpAsync.AwaitTask(
                FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(new JsonHandlerFactory(state), ctx, defaultChannel, payload));
        }

        internal static FSharpResult<JsonObject, Tuple<int, string, string>> ParseJsonObject(string s)
        {
            try
            {
                // Malformed JSON throws, and the catch turns that into a 400 carrying the parser's
                // message. Valid JSON that is not an object, such as an array, a number or the
                // literal null, gets the fixed "must be a JSON object" message instead.
                JsonNode node = JsonNode.Parse(s);
                if (node is JsonObject jo)
                {
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(jo);
                }
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(
                    Tuple.Create(400, "PLC-E400_INVALID_JSON", "Request body must be a JSON object."));
            }
            catch (Exception ex)
            {
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(
                    Tuple.Create(400, "PLC-E400_INVALID_JSON", ex.Message));
            }
        }

        internal static FSharpResult<JsonObject, Tuple<int, string, string>> ConvertJsonBody(string rawBody)
        {
            // A parse error is passed through as the same status, code and message.
            var parsed = ParseJsonObject(rawBody);
            if (parsed.Tag != 0)
            {
                var err = parsed.ErrorValue;
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(err.Item1, err.Item2, err.Item3));
            }

            JsonObject json = parsed.ResultValue;
            // The parsed object is passed both as the payload and wrapped in Some as the second
            // JSON argument.
            FSharpResult<JsonObject, Tuple<string, string>> converted = HostPlcReverse.ConvertUploadedPayload(null, json, FSharpOption<JsonObject>.Some(json), null);
            if (converted.Tag != 0)
            {
                string code = converted.ErrorValue.Item1;
                string details = converted.ErrorValue.Item2;
                int status;
                // For example, "PLC-E403_LOCAL_PATH_FORBIDDEN_REMOTE" maps to 403. Any code
                // starting with "PLC-E400" (ordinal, case-sensitive) maps to 400, and every other
                // code maps to 422. The exact-match check runs first.
                if (string.Equals(code, "PLC-E403_LOCAL_PATH_FORBIDDEN_REMOTE"))
                {
                    status = 403;
                }
                else if (code.StartsWith("PLC-E400", StringComparison.Ordinal))
                {
                    status = 400;
                }
                else
                {
                    status = 422;
                }
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(status, code, details));
            }

            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(converted.ResultValue);
        }

        internal static string GetRouteValue(HttpContext ctx, string key)
        {
            // A missing key or a null route value both give the empty string, so callers never
            // receive null.
            if (ctx.Request.RouteValues.TryGetValue(key, out object v) && v != null)
            {
                return v.ToString();
            }
            return "";
        }

        internal static JsonObject BuildGateStatus(HostStateModule.HostState state, HttpContext ctx, bool allowed, FSharpList<string> reasons, FSharpOption<JsonObject> echoHashesOpt)
        {
            var o = new JsonObject();
            // "ok" and "allowed" both carry the same gate decision.
            o["ok"] = JsonValue.Create(allowed);
            o["allowed"] = JsonValue.Create(allowed);
            o["schema"] = JsonValue.Create("melronor-thin-gate/1");
            // The privacy mode is read from the MELRONOR_REMOTE_PRIVACY_MODE environment variable
            // on every call.
            o["privacyMode"] = JsonValue.Create(
                HostPrivacy.modeName(HostPrivacy.parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE"))));
            o["clientFirstDefault"] = JsonValue.Create(true);
            o["zeroExposureEnforced"] = JsonValue.Create(HostPrivacy.isStrictZeroExposureEnforced());
            // A per-request zero-retention opt-in forces true. Otherwise the host-wide setting
            // decides.
            o["zeroRetentionActive"] = JsonValue.Create(
                HostPrivacy.hasZeroRetentionOptIn(ctx) ? true : HostPrivacy.isZeroRetentionActive());
            o["guidanceUrl"] = JsonValue.Create("/api/studio/guidance");
            o["capabilitiesUrl"] = JsonValue.Create("/api/studio/capabilities");

            // "reasons" is left out entirely when the list is empty, rather than being written as
            // an empty array.
            if (!reasons.IsEmpty)
            {
                var arr = new JsonArray();
                foreach (string r in reasons)
                {
                    arr.Add(JsonValue.Create(r));
                }
                o["reasons"] = arr;
            }

            // echoHashes is included only when the option is Some and the object has at least one
            // property.
            if (echoHashesOpt != null && echoHashesOpt.Value.Count > 0)
            {
                o["echoHashes"] = echoHashesOpt.Value;
            }

            // buildCommit appears only when the host state carries a commit value.
            if (state.buildCommitOpt != null)
            {
                o["buildCommit"] = JsonValue.Create(state.buildCommitOpt.Value);
            }

            // The "o" format gives a round-trip ISO 8601 UTC timestamp, taken when the object is
            // built.
            o["timestampUtc"] = JsonValue.Create(DateTimeOffset.UtcNow.ToString("o"));
            return o;
        }
    }
}
