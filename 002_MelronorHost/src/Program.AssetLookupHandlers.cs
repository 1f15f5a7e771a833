/*
 * Serves a set of HTTP endpoints over one shared HostState. Each handler stores the state and a
 * channel name when it is built, then reads them on every request. The health handler builds a
 * JSON status object with spec versions and tool counts, then passes it to the per-context channel
 * JSON writer. The route handlers either call CreateChannelHandler for a fixed or default channel,
 * or write the service description. The asset lookup path runs like this: AssetRequestHandler
 * parses the paging options and the comma-separated assetIds query, and HandleAssetLookup keeps
 * each shell whose asset information matches every requested pair, then returns a paged result or
 * a 400 error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Rt;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.IO;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Options;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// A curried function of context, then channel, then JSON payload; applying the context
        /// returns a function bound to that context and this state.
        /// </summary>
        [Serializable]
        internal sealed class ContextHandlerClosure : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            /// <summary>
            /// The shared host state, passed unchanged to CreateChannelJsonHandler on every call.
            /// </summary>
            public HostStateModule.HostState state;

            [DebuggerNonUserCode]
            internal ContextHandlerClosure(HostStateModule.HostState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Each call creates a new channel JSON handler for this one HttpContext, so no request
            /// data is kept between calls.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext arg00) =>
                new JsonStringToTaskFunc(CreateChannelJsonHandler(state, arg00));
        }

        /// <summary>
        /// Answers a health request for one channel by building a status object and handing it to
        /// ContextHandlerClosure together with that channel.
        /// </summary>
        [Serializable]
        internal sealed class ChannelRequestHandler : FSharpFunc<HttpContext, Task>
        {
            public HostStateModule.HostState state;

            /// <summary>
            /// The channel name, written into the body and also passed as the channel argument to
            /// the JSON writer.
            /// </summary>
            public string Channel;

            [DebuggerNonUserCode]
            internal ChannelRequestHandler(HostStateModule.HostState state, string ch)
            {
                this.state = state;

                this.Channel = ch;
            }

            public override Task Invoke(HttpContext ctx)
            {
                // All three counts are computed on each request, not cached, so they follow the
                // current spec lists.
                int num = ((HostMcpSpecs.canonical28Operations).Length);

                // Item2 of the auth-token check is passed as the second flag, so this count can
                // differ between a caller with a valid configured token and one without.
                int num2 = ((HostMcpSpecs.visibleMcpToolSpecs(true, HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2)).Length);

                // This count always uses the fixed flags (true, false), so unlike num2 it does not
                // depend on the caller.
                int num3 = ((HostMcpSpecs.visibleMcpToolSpecsBaseline(true, false)).Length);

                // A fresh object is built per request; keys appear in insertion order in the
                // serialized output.
                var jsonNode = new JsonObject();
                jsonNode["ok"] = JsonValue.Create(true);

                jsonNode["status"] = JsonValue.Create("healthy");

                jsonNode["service"] = JsonValue.Create("Melronor.Host");

                jsonNode["version"] = JsonValue.Create(state.hostProductVersion);

                jsonNode["specVersion"] = JsonValue.Create("DS2-SPEC-V2.0");

                jsonNode["supportedSpecVersions"] = new JsonArray(
                            JsonValue.Create("DS2-SPEC-V1.1"),
                            JsonValue.Create("DS2-SPEC-V2.0")
                            );

                jsonNode["channel"] = JsonValue.Create(Channel);

                jsonNode["architecture"] = JsonValue.Create("MELRONOR-HYBRID-FSHARP-1");

                jsonNode["fsharpCoreSpine"] = JsonValue.Create("Melronor.sln (.NET 9.0)");

                jsonNode["rtKernel"] = JsonValue.Create("Melronor.Rt (MELRONOR-RT-ZEROALLOC-1 · NativeAOT Ready · 0-Alloc Scan Kernel)");

                jsonNode["pythonSidecar"] = JsonValue.Create("Melronor.Evdaza/1.1");

                jsonNode["protocol"] = JsonValue.Create("MELRONOR-MCP/1.0");

                jsonNode["languageVersion"] = JsonValue.Create("ds2/v2");

                jsonNode["supportedLanguageVersions"] = new JsonArray(
                            JsonValue.Create("ds2/v1"),
                            JsonValue.Create("ds2/v2")
                            );
                jsonNode["operationsCount"] = JsonValue.Create(num);
                jsonNode["exposedMcpToolsCount"] = JsonValue.Create(num2);
                // The environment variable is read again on each request, so this field reports
                // the process environment at the moment of the call.
                jsonNode["remotePrivacyMode"] = JsonValue.Create(HostPrivacy.modeName(HostPrivacy.parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE"))));

                jsonNode["publicWebMcpToolsCount"] = JsonValue.Create(num3);

                // A null option means None, and then the buildCommit key is left out entirely
                // instead of being written as null.
                var buildCommitOptInner = state.buildCommitOpt;
                if (buildCommitOptInner != null)
                {
                    string value = buildCommitOptInner.Value;

                    jsonNode["buildCommit"] = JsonValue.Create(value);
                }
                // InvokeFast applies the curried closure to ctx, Channel and jsonNode in one call;
                // the returned Task completes when the response has been written.
                return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(
                        new HostProgram.ContextHandlerClosure(state), ctx, Channel, jsonNode
                        );

            }
        }

        /// <summary>
        /// Holds a default channel and the state for a route; every request builds a new channel
        /// handler through CreateChannelHandler and runs it.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DefaultChannelRouteHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public DefaultChannelRouteHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;

                this.state = state;
            }

            /// <summary>
            /// Because the handler is built inside Invoke, each request gets one made from the
            /// current state object.
            /// </summary>
            internal Task Invoke(HttpContext delegateArg0) =>
                CreateChannelHandler(state, defaultChannel).Invoke(delegateArg0);
        }

        /// <summary>
        /// Same fields and behaviour as DefaultChannelRouteHandler: it delegates to
        /// CreateChannelHandler with the captured default channel.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DefaultChannelRouteHandler2
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public DefaultChannelRouteHandler2(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;

                this.state = state;
            }

            internal Task Invoke(HttpContext delegateArg0) =>
                CreateChannelHandler(state, defaultChannel).Invoke(delegateArg0);
        }

        /// <summary>
        /// Same fields and behaviour as DefaultChannelRouteHandler: it delegates to
        /// CreateChannelHandler with the captured default channel.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DefaultChannelRouteHandler3
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public DefaultChannelRouteHandler3(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;

                this.state = state;
            }

            internal Task Invoke(HttpContext delegateArg0) =>
                CreateChannelHandler(state, defaultChannel).Invoke(delegateArg0);
        }

        /// <summary>
        /// Like the default-channel handlers, except that the channel is always the literal
        /// "experimental" and only the state is captured.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ExperimentalChannelHandler
        {
            public HostStateModule.HostState state;

            public ExperimentalChannelHandler(HostStateModule.HostState state)
            {
                this.state = state;
            }

            internal Task Invoke(HttpContext delegateArg0) =>
                CreateChannelHandler(state, "experimental").Invoke(delegateArg0);
        }

        /// <summary>
        /// Writes the state's service description as a 200 JSON response, serialized with the
        /// shared HostSerializers options.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ServiceDescriptionHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public ServiceDescriptionHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;

                this.state = state;
            }

            /// <summary>
            /// The description is fetched from the state on each call, so the response reflects the
            /// state at request time.
            /// </summary>
            internal Task Invoke(HttpContext ctx) =>
                WriteJsonResponse(defaultChannel, state, 200, state.GetPart2ServiceDescriptionJson().ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// Same behaviour as ServiceDescriptionHandler: a 200 response with the service
        /// description.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ServiceDescriptionHandler2
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public ServiceDescriptionHandler2(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;

                this.state = state;
            }

            internal Task Invoke(HttpContext ctx) =>
                WriteJsonResponse(defaultChannel, state, 200, state.GetPart2ServiceDescriptionJson().ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// Forwards each int argument to the wrapped function and returns its string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringClosure : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntToStringClosure(FSharpFunc<int, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(int arg20) => Inner.Invoke(arg20);
        }

        /// <summary>
        /// Wraps a two-argument curried function; applying the string wraps the partial result in
        /// IntToStringClosure, so both stages are forwarding wrappers.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntStringClosure : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal StringToIntStringClosure(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<int, string> Invoke(string arg10) =>
                new HostProgram.IntToStringClosure(Inner.Invoke(arg10));
        }

        /// <summary>
        /// Forwards each string to the wrapped function and returns its result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringMapClosure : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringMapClosure(FSharpFunc<string, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(string arg20) => Inner.Invoke(arg20);
        }

        /// <summary>
        /// Two-stage wrapper for string to string to string; the partial result after the first
        /// argument is wrapped in StringMapClosure.
        /// </summary>
        [Serializable]
        internal sealed class StringPairMapClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringPairMapClosure(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10) =>
                new HostProgram.StringMapClosure(Inner.Invoke(arg10));
        }

        /// <summary>
        /// Stateless predicate, true only for strings with at least one character. In this file it
        /// receives TrimmingFunction output, which is never null.
        /// </summary>
        [Serializable]
        internal sealed class NonEmptyStringPredicate : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal NonEmptyStringPredicate()
            {
            }

            public override bool Invoke(string s) => s.Length > 0;

            /// <summary>
            /// One shared instance is enough because the predicate holds no fields.
            /// </summary>
            internal static readonly HostProgram.NonEmptyStringPredicate Instance = new HostProgram.NonEmptyStringPredicate();
        }

        [Serializable]
        internal sealed class TrimmingFunction : FSharpFunc<string, string>
        {
            [DebuggerNonUserCode]
            internal TrimmingFunction()
            {
            }

            /// <summary>
            /// Removes leading and trailing whitespace, so " abc " becomes "abc" and "  " becomes
            /// empty, which the non-empty filter then drops.
            /// </summary>
            public override string Invoke(string s) => s.Trim();

            internal static readonly HostProgram.TrimmingFunction Instance = new HostProgram.TrimmingFunction();
        }

        [Serializable]
        internal sealed class CommaSplitFunction : FSharpFunc<string, IEnumerable<string>>
        {
            [DebuggerNonUserCode]
            internal CommaSplitFunction()
            {
            }

            /// <summary>
            /// A null query value gives an empty sequence. RemoveEmptyEntries turns "a,,b" into
            /// ["a","b"], but "a, ,b" keeps " ", and the later trim and filter remove it.
            /// </summary>
            public override IEnumerable<string> Invoke(string r) =>
                r == null ?
                SeqModule.Empty<string>() :
                r.Split(',', StringSplitOptions.RemoveEmptyEntries);

            internal static readonly HostProgram.CommaSplitFunction Instance = new HostProgram.CommaSplitFunction();
        }

        /// <summary>
        /// Matches one element of a specificAssetIds array: true only for a JSON object whose
        /// "name" equals fName and whose "value" equals fVal, compared ordinally and
        /// case-sensitively.
        /// </summary>
        [Serializable]
        internal sealed class NameValueMatcher : FSharpFunc<JsonNode, bool>
        {
            public string fName;

            public string fVal;

            [DebuggerNonUserCode]
            internal NameValueMatcher(string fName, string fVal)
            {
                this.fName = fName;

                this.fVal = fVal;
            }

            /// <summary>
            /// Null and non-object elements give false, and "value" is compared only after "name"
            /// has matched.
            /// </summary>
            public override bool Invoke(JsonNode? sn) =>
                sn != null && sn is JsonObject && string.Equals(HostProgram.GetStringValue(sn.AsObject(), "name"), fName) ?
                string.Equals(HostProgram.GetStringValue(sn.AsObject(), "value"), fVal) : false;
        }

        /// <summary>
        /// Tests one requested (name, value) asset id against a shell's assetInformation;
        /// HandleAssetLookup requires this to hold for every requested pair.
        /// </summary>
        [Serializable]
        internal sealed class AssetIdMatcher : FSharpFunc<Tuple<string, string>, bool>
        {
            public FSharpOption<JsonObject> aiOpt;

            [DebuggerNonUserCode]
            internal AssetIdMatcher(FSharpOption<JsonObject> aiOpt)
            {
                this.aiOpt = aiOpt;
            }

            public override bool Invoke(Tuple<string, string> tupledArg)
            {
                string name = tupledArg.Item1;
                string value = tupledArg.Item2;
                // A shell without an assetInformation object matches no pair, so it is listed only
                // when no asset ids were requested.
                if (aiOpt == null)
                {
                    return false;
                }

                JsonObject assetInformation = aiOpt.Value;
                // The name "globalAssetId" is first checked against the assetInformation property
                // of that name.
                if (string.Equals(name, "globalAssetId") && string.Equals(GetStringValue(assetInformation, "globalAssetId"), value))
                {
                    return true;
                }

                // When that check fails, including for "globalAssetId" with a different value, the
                // pair is looked for among specificAssetIds; one matching element is enough.
                if (assetInformation.ContainsKey("specificAssetIds") && assetInformation["specificAssetIds"] is JsonArray)
                {
                    JsonArray specificAssetIds = assetInformation["specificAssetIds"].AsArray();
                    return SeqModule.Exists<JsonNode>(new HostProgram.NameValueMatcher(name, value), specificAssetIds);
                }

                // A missing or non-array specificAssetIds gives no match.
                return false;
            }
        }

        /// <summary>
        /// GET shells (or their references): the registered shells whose asset information
        /// matches every requested (name, value) asset id, paged by limit and cursor.
        /// </summary>
        internal static Task HandleAssetLookup(string defaultChannel, HostStateModule.HostState state, bool isReferenceOnly, HttpContext ctx, FSharpOption<int> limitOpt, FSharpOption<string> cursorOpt, FSharpResult<FSharpList<Tuple<string, string>>, Tuple<string, string>> assetIds, Unit unitVar)
        {
            // Collects matches before paging, so limit and cursor apply only to shells that passed
            // the filter.
            var items = new List<JsonNode>();
            // Shells come from the "result" array of the state's shell listing; entries that are
            // not objects are skipped.
            foreach (JsonNode shellNode in state.GetPart2ShellsJson()["result"].AsArray())
            {
                if (shellNode is not JsonObject shell)
                {
                    continue;
                }
                // A missing or non-object assetInformation becomes None, and AssetIdMatcher then
                // rejects every pair.
                var aiOpt = shell["assetInformation"] is JsonObject ai ? FSharpOption<JsonObject>.Some(ai) : null;
                // ForAll is an AND over the pairs, and an empty list accepts every shell. Example:
                // [(globalAssetId, X), (serial, 7)] keeps only shells whose globalAssetId is X and
                // that also have a specificAssetId named serial with value 7.
                if (ListModule.ForAll(new AssetIdMatcher(aiOpt), assetIds.ResultValue))
                {
                    // Reference mode returns a model reference built from the shell id. Otherwise
                    // the shell is deep-cloned, because a System.Text.Json node can have only one
                    // parent and the original still belongs to the state's array.
                    items.Add(isReferenceOnly ? BuildModelReference("AssetAdministrationShell", GetStringValue(shell, "id")) : shell.DeepClone());
                }
            }
            JsonObject page = BuildPagedResult(limitOpt, cursorOpt, ListModule.OfSeq(items));
            // The status is 200 even when no shell matches; the page is then just empty.
            return WriteJsonResponse(defaultChannel, state, 200, page.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// The request entry point for asset lookup. It stores the channel, the state and whether
        /// to return references instead of full shells.
        /// </summary>
        [Serializable]
        internal sealed class AssetRequestHandler : FSharpFunc<HttpContext, Task>
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public bool isReferenceOnly;

            [DebuggerNonUserCode]
            internal AssetRequestHandler(string defaultChannel, HostStateModule.HostState state, bool isReferenceOnly)
            {
                this.defaultChannel = defaultChannel;

                this.state = state;

                this.isReferenceOnly = isReferenceOnly;
            }

            public override Task Invoke(HttpContext ctx)
            {
                // Parses the paging query options with both flags false; only the limit and cursor
                // from the result tuple are used here.
                FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>> fSharpResult = ParseQueryOptions(state, ctx, false, false);
                if (fSharpResult.IsOk)
                {
                    FSharpOption<int> item = fSharpResult.ResultValue.Item1;
                    FSharpOption<string> item2 = fSharpResult.ResultValue.Item2;
                    FSharpResult<FSharpList<Tuple<string, string>>, Tuple<string, string>> fSharpResult2;
                    // Without an assetIds parameter the filter list is empty, so every shell is
                    // returned.
                    if (!ctx.Request.Query.ContainsKey("assetIds"))
                    {
                        fSharpResult2 = FSharpResult<FSharpList<Tuple<string, string>>, Tuple<string, string>>.NewOk(FSharpList<Tuple<string, string>>.Empty);
                    }
                    else
                    {
                        // Every assetIds value, including repeated keys, is split on commas,
                        // trimmed and stripped of empties before ParseAssetIds. Example:
                        // ?assetIds=a, b&assetIds=c gives ["a","b","c"].
                        fSharpResult2 = ParseAssetIds(state, FSharpList<Tuple<string, string>>.Empty, SeqModule.ToList(SeqModule.Filter(HostProgram.NonEmptyStringPredicate.Instance, SeqModule.Map(HostProgram.TrimmingFunction.Instance, SeqModule.Collect<string, IEnumerable<string>, string>(HostProgram.CommaSplitFunction.Instance, ctx.Request.Query["assetIds"])))));
                    }

                    if (fSharpResult2.IsOk)
                    {
                        return HandleAssetLookup(defaultChannel, state, isReferenceOnly, ctx, item, item2, fSharpResult2, null);
                    }

                    // Error Item1 and Item2 are passed to BuildErrorResponse in that order and
                    // sent with status 400.
                    string item3 = fSharpResult2.ErrorValue.Item1;
                    string item4 = fSharpResult2.ErrorValue.Item2;
                    JsonObject val = BuildErrorResponse(item3, item4);
                    return WriteJsonResponse(defaultChannel, state, 400, val.ToJsonString(HostSerializers.jsonOptions), ctx);
                }

                // Reading Item2 first makes no difference: BuildErrorResponse still receives Item1
                // then Item2, the same as the assetIds error path.
                string item5 = fSharpResult.ErrorValue.Item2;
                string item6 = fSharpResult.ErrorValue.Item1;
                JsonObject val2 = BuildErrorResponse(item6, item5);
                return WriteJsonResponse(defaultChannel, state, 400, val2.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        /// <summary>
        /// Selects the trimmed "value" of an object whose "type" equals qualType, ignoring case;
        /// anything else returns None.
        /// </summary>
        [Serializable]
        internal sealed class QualifiedTypeValueSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string qualType;

            [DebuggerNonUserCode]
            internal QualifiedTypeValueSelector(string qualType)
            {
                this.qualType = qualType;
            }

            public override FSharpOption<string> Invoke(JsonNode? qn)
            {
                if (qn != null && qn is JsonObject jsonObject)
                {
                    string someString_ = GetStringValue(jsonObject, "type");
                    if (string.Equals(someString_, qualType, StringComparison.OrdinalIgnoreCase))
                    {
                        string text = GetStringValue(jsonObject, "value").Trim();
                        // A value that is empty after trimming counts as no match, so a
                        // whitespace-only value gives None rather than an empty string.
                        if (!string.IsNullOrEmpty(text))
                        {
                            return FSharpOption<string>.Some(text);
                        }
                    }
                }
                return null;
            }
        }

        [Serializable]
        internal sealed partial class BpnHeaderMatcher : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// Stores the HttpContext passed at construction, so each instance is bound to that one
            /// request.
            /// </summary>
            public HttpContext ctx;

            [DebuggerNonUserCode]
            internal BpnHeaderMatcher(HttpContext ctx)
            {
                this.ctx = ctx;
            }
        }
    }
}
