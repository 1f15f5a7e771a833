/*
 * Applies submodel access rules and answers IEC 61406 identification-link requests for the host.
 * ParseAssetIds turns Base64URL-encoded JSON objects into name/value pairs and stops at the first
 * bad entry. CheckAccessPolicy reads a submodel's Policy/AccessTier qualifier and lets a request
 * through if the tier is PUBLIC or delegated read authorization succeeds. If neither holds and no
 * delegated token is configured, a BPN header from the submodel's Policy/AllowedBpn list is also
 * accepted. HandleIdentificationLink takes the last three path segments, re-encodes them to find a
 * registered shell, and then writes either a shell descriptor from BuildShellDescriptor or a JSON
 * error.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AssetIdResult = Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>, System.Tuple<string, string>>;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Recurses over rem and builds acc in reverse, then reverses it once at the end. For
        /// example, ["a","b"] gives acc [A], then [B;A], and returns [A;B]. Any failing entry
        /// returns Error and throws away the pairs parsed so far.
        /// </summary>
        internal static AssetIdResult ParseAssetIds(HostStateModule.HostState state, FSharpList<Tuple<string, string>> acc, FSharpList<string> rem)
        {
            // A null TailOrNull marks the empty F# list, so this is the end of the input.
            if (rem.TailOrNull == null)
            {
                return AssetIdResult.NewOk(ListModule.Reverse<Tuple<string, string>>(acc));
            }
            string head = rem.HeadOrDefault;
            FSharpList<string> tail = rem.TailOrNull;
            // A null (None) result means the segment could not be decoded, and that is reported
            // with the raw segment text.
            FSharpOption<string> decoded = state.tryDecodeBase64UrlUtf8(head);
            if (decoded == null)
            {
                string message = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid Base64URL assetIds parameter '%s'.")).Invoke(head);
                return AssetIdResult.NewError(new Tuple<string, string>("AAS-E400_INVALID_ASSET_IDS", message));
            }
            try
            {
                // Malformed JSON makes Parse throw, and the catch below turns that into the error
                // message. Valid JSON that is not an object, such as an array or string, gets the
                // "must decode" error.
                if (JsonNode.Parse(decoded.Value) is JsonObject obj)
                {
                    string name = GetStringValue(obj, "name");
                    string value = GetStringValue(obj, "value");
                    // Missing or empty name or value rejects the whole assetIds parameter, not
                    // just this entry.
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
                    {
                        return AssetIdResult.NewError(new Tuple<string, string>("AAS-E400_INVALID_ASSET_IDS", "assetIds JSON object must contain non-empty 'name' and 'value'."));
                    }
                    return ParseAssetIds(state, FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>(name, value), acc), tail);
                }
                return AssetIdResult.NewError(new Tuple<string, string>("AAS-E400_INVALID_ASSET_IDS", "assetIds must decode to a JSON object."));
            }
            catch (Exception err)
            {
                return AssetIdResult.NewError(new Tuple<string, string>("AAS-E400_INVALID_ASSET_IDS", err.Message));
            }
        }

        /// <summary>
        /// The returned handler object keeps the channel, state and isReferenceOnly flag for every
        /// request it serves.
        /// </summary>
        internal static FSharpFunc<HttpContext, Task> CreateHandler(string defaultChannel, HostStateModule.HostState state, bool isReferenceOnly)
        {
            return new AssetRequestHandler(defaultChannel, state, isReferenceOnly);
        }

        /// <summary>
        /// Returns the first value QualifiedTypeValueSelector picks from the qualifiers array.
        /// Returns null (None) when smObj is null or qualifiers is missing or not an array.
        /// </summary>
        internal static FSharpOption<string> TryGetQualifierValue(JsonObject smObj, string qualType)
        {
            if (smObj != null && smObj.ContainsKey("qualifiers") && smObj["qualifiers"] is JsonArray qualifiers)
            {
                return SeqModule.TryPick<JsonNode, string>(new QualifiedTypeValueSelector(qualType), qualifiers);
            }
            return null;
        }

        internal static FSharpOption<string> TryGetBpnHeader(HttpContext ctx)
        {
            // Header names are tried in this order, and the first one the matcher accepts wins, so
            // X-BPN takes precedence over BPN.
            return ListModule.TryPick<string, string>(new BpnHeaderMatcher(ctx), ListModule.OfArray(new[] { "X-BPN", "X-Consumer-BPN", "Edc-Bpn", "BPN" }));
        }

        /// <summary>
        /// The configured auth token check comes first. Only if it fails is the bearer token
        /// compared with the delegated-read environment token.
        /// </summary>
        internal static bool IsDelegatedReadAuthorized(HttpContext ctx)
        {
            if (HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2)
            {
                return true;
            }
            string envTok = Environment.GetEnvironmentVariable("MELRONOR_DELEGATED_READ_TOKEN");
            FSharpOption<string> token = HostSils.ReadBearerToken(ctx);
            if (token != null && !string.IsNullOrWhiteSpace(envTok))
            {
                // The expected token is trimmed but the provided one is not, so extra whitespace
                // in the bearer value makes the check fail.
                byte[] expected = Encoding.UTF8.GetBytes(envTok.Trim());
                byte[] provided = Encoding.UTF8.GetBytes(token.Value);
                // FixedTimeEquals compares all bytes without stopping early. The length test
                // settles mismatched lengths first.
                return expected.Length == provided.Length && CryptographicOperations.FixedTimeEquals(expected, provided);
            }
            return false;
        }

        internal static FSharpOption<Tuple<int, string, string>> BuildPolicyDenial(JsonObject smObj, HttpContext ctx, string accessTier, Unit unitVar)
        {
            // When a delegated token is configured, the BPN allowlist is skipped, so this method
            // always returns a denial.
            bool hasDelegated = !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MELRONOR_DELEGATED_READ_TOKEN"));
            FSharpOption<string> allowedRaw = TryGetQualifierValue(smObj, "Policy/AllowedBpn");
            // Example: "BPNL1; BPNL2 ,," splits on ',' and ';', drops empty pieces, trims, and
            // filters to [BPNL1; BPNL2].
            FSharpList<string> allowedBpns = allowedRaw != null
                ? ArrayModule.ToList<string>(ArrayModule.Filter<string>(NonEmptyStringTest.Instance, allowedRaw.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select((string x) => x.Trim()).ToArray()))
                : FSharpList<string>.Empty;
            // A non-null tail means the allowlist has at least one entry. An empty list skips
            // straight to the denial.
            if (!hasDelegated && allowedBpns.TailOrNull != null)
            {
                FSharpOption<string> bpn = TryGetBpnHeader(ctx);
                // A null result here means the header matched an allowed partner and the request
                // may proceed.
                if (bpn != null && ListModule.Exists<string>(new BpnMatchPredicate(bpn.Value), allowedBpns))
                {
                    return null;
                }
            }
            // The message names the submodel's idShort and the upper-cased tier. It is returned as
            // a 403 with the policy-denied code.
            string message = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Submodel '%s' enforces Policy/AccessTier=%s; provide authorized Bearer credentials or a permitted partner BPN header.")), GetStringValue(smObj, "idShort"), accessTier);
            return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "AAS-E403_POLICY_DENIED", message));
        }

        internal static FSharpOption<Tuple<int, string, string>> CheckAccessPolicy(JsonObject smObj, HttpContext ctx)
        {
            FSharpOption<string> raw = TryGetQualifierValue(smObj, "Policy/AccessTier");
            // A missing qualifier counts as PUBLIC. Upper-casing means "public" is also open,
            // while "restricted" becomes "RESTRICTED" and needs authorization.
            string accessTier = raw != null ? raw.Value.ToUpperInvariant() : "PUBLIC";
            // Null means access is allowed. Some carries status, error code and message for the
            // caller to send.
            return string.Equals(accessTier, "PUBLIC") ? null : IsDelegatedReadAuthorized(ctx) ? null : BuildPolicyDenial(smObj, ctx, accessTier, null);
        }

        internal static Task BuildShellDescriptor(string defaultChannel, HostStateModule.HostState state, string publicOrigin, HttpContext ctx, string suffixSlash, FSharpOption<JsonObject> matchedShellOpt, Unit unitVar)
        {
            // The caller must pass Some. Calling Value on None throws.
            JsonObject shell = matchedShellOpt.Value;
            // Scheme and host from the request take priority, and publicOrigin is used only when
            // the host is absent or the scheme is blank.
            string origin = ((Func<string>)(() => { if (ctx.Request.Host.HasValue && !string.IsNullOrWhiteSpace(ctx.Request.Scheme)) { string path1 = $"{ctx.Request.Scheme}://{ctx.Request.Host.Value}"; return path1; } return publicOrigin; }))();
            string shellId = GetStringValue(shell, "id");
            // Produces unpadded Base64URL by swapping '+' for '-' and '/' for '_'. For example,
            // "ab+/cd==" becomes "ab-_cd".
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(shellId)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            JsonObject ai = shell.ContainsKey("assetInformation") && shell["assetInformation"] is JsonObject ? shell["assetInformation"].AsObject() : new JsonObject();
            string globalAssetId = GetStringValue(ai, "globalAssetId");
            // The array is cloned because a System.Text.Json node can have only one parent, so
            // attaching the original to the response would throw.
            JsonNode sai = ai.ContainsKey("specificAssetIds") && ai["specificAssetIds"] is JsonArray ? ai["specificAssetIds"].DeepClone() : new JsonArray();
            JsonArray subModels = new JsonArray();
            if (shell.ContainsKey("submodels") && shell["submodels"] is JsonArray)
            {
                // The subModels array is passed in to receive entries built from the shell's
                // submodel references and the chosen origin.
                AddIdentificationSubmodels(state, ctx, shell, origin, subModels, null);
            }
            // The fallback rebuilds the path from suffixSlash, which the caller sets to the
            // canonical link, giving "/api/id/p/r/k".
            string identificationEndpoint = ctx.Request.Path.HasValue ? ctx.Request.Path.Value : "/api/id" + suffixSlash;
            JsonObject response = new JsonObject();
            response["ok"] = JsonValue.Create(true);
            response["standard"] = JsonValue.Create("IEC-61406 / IDTA-02006-3-0 / IDTA-02099-1-0");
            response["identificationLink"] = JsonValue.Create(origin + identificationEndpoint);
            response["shellId"] = JsonValue.Create(shellId);
            response["shellIdBase64Url"] = JsonValue.Create(b64);
            response["shellEndpoint"] = JsonValue.Create(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s/api/v3.0/shells/%s")), origin, b64));
            response["globalAssetId"] = JsonValue.Create(globalAssetId);
            response["specificAssetIds"] = sai;
            response["submodels"] = subModels;
            return WriteJsonResponse(defaultChannel, state, 200, response.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        internal static Task HandleIdentificationLink(string defaultChannel, HostStateModule.HostState state, string publicOrigin, HttpContext ctx)
        {
            // RawTarget keeps each segment as it was sent, so the per-segment unescaping below
            // works on the request's own encoding. The query string is cut off first.
            string rawPathStr = ctx.Features[typeof(IHttpRequestFeature)] is IHttpRequestFeature feat && !string.IsNullOrEmpty(feat.RawTarget)
                ? feat.RawTarget.Split('?', StringSplitOptions.None)[0]
                : ctx.Request.Path.Value;
            string[] parts = rawPathStr.Split('/', StringSplitOptions.None);
            string project = "";
            string regime = "";
            string productKey = "";
            // Example: "/api/id/p/r/k" splits into ["", "api", "id", "p", "r", "k"], and the last
            // three become project, regime and productKey. A trailing slash leaves productKey
            // empty and leads to the 400 response.
            if (parts.Length >= 4)
            {
                int count = parts.Length;
                project = Uri.UnescapeDataString(parts[count - 3]);
                regime = Uri.UnescapeDataString(parts[count - 2]);
                productKey = Uri.UnescapeDataString(parts[count - 1]);
            }
            if (string.IsNullOrEmpty(project) || string.IsNullOrEmpty(regime) || string.IsNullOrEmpty(productKey))
            {
                JsonObject err0 = BuildErrorResponse("AAS-E400_INVALID_ASSET_LINK", "IEC 61406 Identification Link requires non-empty project, regime, and productKey segments.");
                return WriteJsonResponse(defaultChannel, state, 400, err0.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            // The unescaped form is used in error messages and as the descriptor path suffix.
            string canonicalLink = FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("/%s/%s/%s")), project, regime, productKey);
            // EscapeDataString leaves "~" untouched, so it is replaced with %7E. For example, "a
            // b~c" becomes "a%20b%7Ec".
            string encodedProject = Uri.EscapeDataString(project).Replace("~", "%7E");
            string encodedRegime = Uri.EscapeDataString(regime).Replace("~", "%7E");
            string encodedProductKey = Uri.EscapeDataString(productKey).Replace("~", "%7E");
            string discoveryLink = FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("/%s/%s/%s")), encodedProject, encodedRegime, encodedProductKey);
            JsonArray shells = state.GetPart2ShellsJson()["result"].AsArray();
            // Takes the first shell the filter accepts for the re-encoded discovery link, in
            // registry order.
            FSharpOption<JsonObject> matchedShell = SeqModule.TryPick<JsonNode, JsonObject>(new AssetIdSuffixFilter(discoveryLink), shells);
            if (matchedShell == null)
            {
                // A 404 whose message quotes the decoded link as the client would read it.
                string err10 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("No registered AssetAdministrationShell matches Identification Link '%s'.")).Invoke(canonicalLink);
                JsonObject errObj = BuildErrorResponse("AAS-E404_ASSET_LINK_NOT_FOUND", err10);
                return WriteJsonResponse(defaultChannel, state, 404, errObj.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            return BuildShellDescriptor(defaultChannel, state, publicOrigin, ctx, canonicalLink, matchedShell, null);
        }

        /// <summary>
        /// Null or blank keys are never sensitive. Others are trimmed and lower-cased, so " AssetId
        /// " is looked up as "assetid", and the set only matches lower-case entries.
        /// </summary>
        internal static bool IsSensitiveAasSourceKey(FSharpSet<string> sensitiveAasSourceKeysLower, string key) { return key != null && !string.IsNullOrWhiteSpace(key) ? sensitiveAasSourceKeysLower.Contains(key.Trim().ToLowerInvariant()) : false; }

        /// <summary>
        /// True only when refNode is an object with a keys array and SemanticKeyMatcher accepts at
        /// least one of its keys.
        /// </summary>
        internal static bool ContainsSemanticKey(string expSem, JsonNode refNode)
        {
            if (refNode != null && refNode is JsonObject)
            {
                JsonObject refObj = refNode.AsObject();
                if (refObj.ContainsKey("keys") && refObj["keys"] is JsonArray keys)
                {
                    return SeqModule.Exists<JsonNode>(new SemanticKeyMatcher(expSem), keys);
                }
                return false;
            }
            return false;
        }
    }
}
