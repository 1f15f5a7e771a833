/*
 * Builds the curried handler that writes the local agent's status JSON, and the asynchronous chain
 * that turns an upstream LLM HTTP response into a proxy result. Status requests pass through
 * ContextBinder, ChannelHandlerFactory and JsonClosure, taking the context, then a channel, then a
 * JSON object, and ending in the handler from CreateChannelJsonHandler. On the proxy side the
 * nested binders run in a fixed order: await the response, scope it for disposal, open its content
 * stream, scope the stream, read at most 8 MiB of text, then map that text to a result. Both Ok
 * and Error carry a tuple of status code and two strings.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using ProxyResult = Microsoft.FSharp.Core.FSharpResult<System.Tuple<int, string, string>, System.Tuple<int, string, string>>;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        internal sealed partial class JsonClosure : FSharpFunc<JsonObject, Task>
        {
            /// <summary>
            /// Adapts a handler that takes any JsonNode so it can be given a JsonObject.
            /// </summary>
            internal JsonClosure(FSharpFunc<JsonNode, Task> nextHandler)
            {
                NextHandler = nextHandler;
            }

            public override Task Invoke(JsonObject payload)
            {
                // A JsonObject is a JsonNode, so the payload is passed on unchanged.
                return NextHandler.Invoke(payload);
            }
        }

        internal sealed class ChannelHandlerFactory : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
        {
            public FSharpFunc<string, FSharpFunc<JsonNode, Task>> NextFactory;

            internal ChannelHandlerFactory(FSharpFunc<string, FSharpFunc<JsonNode, Task>> nextFactory)
            {
                NextFactory = nextFactory;
            }

            /// <summary>
            /// Applies the channel to the wrapped factory and re-wraps the result so callers can
            /// pass a JsonObject.
            /// </summary>
            public override FSharpFunc<JsonObject, Task> Invoke(string channel)
            {
                return new JsonClosure(NextFactory.Invoke(channel));
            }
        }

        internal sealed class ContextBinder : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            public HostStateModule.HostState state;

            internal ContextBinder(HostStateModule.HostState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Each context gets its own channel handler, built from the shared host state and that
            /// request's context.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext ctx)
            {
                return new ChannelHandlerFactory(CreateChannelJsonHandler(state, ctx));
            }
        }

        internal sealed class StatusEndpoint2
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string localAgentExpectedToken;

            public StatusEndpoint2(string defaultChannel, HostStateModule.HostState state, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            /// <summary>
            /// Reports the agent's mode and whether the caller's token matches; the status body is
            /// written whether or not the caller is authenticated.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                // A null or empty expected token turns token checking off, so every caller counts
                // as authenticated.
                bool tokenRequired = !string.IsNullOrEmpty(localAgentExpectedToken);
                // Trimming keeps leading or trailing whitespace in the header from failing the
                // comparison.
                string providedToken = ctx.Request.Headers["X-Melronor-Agent-Token"].ToString().Trim();
                // The fixed-time comparison only runs when a token is required; otherwise the
                // check short-circuits to true.
                bool authenticated = !tokenRequired || HostPrivacy.fixedTimeEqualsAscii(localAgentExpectedToken, providedToken);

                var payload = new JsonObject();
                payload["ok"] = true;
                payload["mode"] = "local-agent";
                payload["loopbackOnly"] = true;
                payload["zeroExposure"] = true;
                payload["tokenRequired"] = tokenRequired;
                payload["authenticated"] = authenticated;

                // An F# option of None is null at runtime, so the null check tells whether a build
                // commit is known.
                FSharpOption<string> buildCommit = state.buildCommitOpt;
                if (buildCommit != null)
                {
                    payload["buildCommit"] = buildCommit.Value;
                }

                // Applies context, default channel and payload in one call. ContextBinder returns
                // a ChannelHandlerFactory, the channel gives a JsonClosure, and the payload gives
                // the Task.
                return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(new ContextBinder(state), ctx, defaultChannel, payload);
            }
        }

        /// <summary>
        /// Copies one name/value pair onto the outgoing request and finishes at once with an empty
        /// async.
        /// </summary>
        internal sealed class HeaderCopier : FSharpFunc<Tuple<string, string>, FSharpAsync<Unit>>
        {
            public HttpRequestMessage reqMsg;

            internal HeaderCopier(HttpRequestMessage reqMsg)
            {
                this.reqMsg = reqMsg;
            }

            public override FSharpAsync<Unit> Invoke(Tuple<string, string> header)
            {
                // TryAddWithoutValidation skips header format checks and returns false instead of
                // throwing; that return value is ignored here.
                reqMsg.Headers.TryAddWithoutValidation(header.Item1, header.Item2);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Async body that completes right away with a prebuilt result and does no other work.
        /// </summary>
        internal sealed class SuccessReturner : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
        {
            public ProxyResult value;

            internal SuccessReturner(ProxyResult value)
            {
                this.value = value;
            }

            public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
            {
                return AsyncActivation<ProxyResult>.Success(ctxt, value);
            }
        }

        /// <summary>
        /// Same immediate completion as SuccessReturner; it is used for the Ok path of the mapper.
        /// </summary>
        internal sealed class SuccessReturnerAlt : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
        {
            public ProxyResult value;

            internal SuccessReturnerAlt(ProxyResult value)
            {
                this.value = value;
            }

            public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
            {
                return AsyncActivation<ProxyResult>.Success(ctxt, value);
            }
        }

        internal sealed class UpstreamResponseMapper : FSharpFunc<FSharpResult<string, string>, FSharpAsync<ProxyResult>>
        {
            public HttpResponseMessage upstreamResp;

            internal UpstreamResponseMapper(HttpResponseMessage upstreamResp)
            {
                this.upstreamResp = upstreamResp;
            }

            /// <summary>
            /// Converts the capped-read outcome into a proxy result once the body has been read.
            /// </summary>
            public override FSharpAsync<ProxyResult> Invoke(FSharpResult<string, string> respTextRes)
            {
                // Any read error is reported as an oversize upstream body with status 502, and the
                // reader's error text is kept as the message.
                if (respTextRes.IsError)
                {
                    ProxyResult tooLarge = ProxyResult.NewError(
                        Tuple.Create(502, "LOCAL_AGENT_LLM_UPSTREAM_TOO_LARGE", respTextRes.ErrorValue));
                    return AsyncPrimitives.MakeAsync<ProxyResult>(new SuccessReturner(tooLarge));
                }

                // Without an upstream Content-Type, the body is labelled as UTF-8 JSON.
                var contentTypeHeader = upstreamResp.Content.Headers.ContentType;
                string contentType = contentTypeHeader != null
                    ? contentTypeHeader.ToString()
                    : "application/json; charset=utf-8";
                // The upstream status code goes through unchanged, so an upstream 404 with a body
                // that fit the limit still comes back as Ok with 404.
                ProxyResult ok = ProxyResult.NewOk(
                    Tuple.Create((int)upstreamResp.StatusCode, contentType, respTextRes.ResultValue));
                return AsyncPrimitives.MakeAsync<ProxyResult>(new SuccessReturnerAlt(ok));
            }
        }

        /// <summary>
        /// Runs the text-read computation and hands its result to the mapper in the same async
        /// context.
        /// </summary>
        internal sealed class AsyncResultBinder : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
        {
            public FSharpAsync<FSharpResult<string, string>> computation;
            public FSharpFunc<FSharpResult<string, string>, FSharpAsync<ProxyResult>> binder;

            internal AsyncResultBinder(FSharpAsync<FSharpResult<string, string>> computation, FSharpFunc<FSharpResult<string, string>, FSharpAsync<ProxyResult>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
            {
                // Bind passes cancellation and exceptions along through the activation rather than
                // calling the binder.
                return AsyncPrimitives.Bind<ProxyResult, FSharpResult<string, string>>(ctxt, computation, binder);
            }
        }

        internal sealed class UpstreamBodyReader : FSharpFunc<Stream, FSharpAsync<ProxyResult>>
        {
            public CancellationToken ct;
            public HttpResponseMessage upstreamResp;

            internal UpstreamBodyReader(CancellationToken ct, HttpResponseMessage upstreamResp)
            {
                this.ct = ct;
                this.upstreamResp = upstreamResp;
            }

            /// <summary>
            /// Reads the stream as text under a size cap, then maps the outcome using the captured
            /// response for status and headers.
            /// </summary>
            public override FSharpAsync<ProxyResult> Invoke(Stream upstreamStream)
            {
                FSharpAsync<FSharpResult<string, string>> readText =
                    FSharpAsync.AwaitTask(ReadLimitedTextAsync(upstreamStream, 8 * 1024 * 1024, ct));
                return AsyncPrimitives.MakeAsync<ProxyResult>(
                    new AsyncResultBinder(readText, new UpstreamResponseMapper(upstreamResp)));
            }
        }

        internal sealed class UpstreamStreamScope : FSharpFunc<Stream, FSharpAsync<ProxyResult>>
        {
            public CancellationToken ct;
            public HttpResponseMessage upstreamResp;

            internal UpstreamStreamScope(CancellationToken ct, HttpResponseMessage upstreamResp)
            {
                this.ct = ct;
                this.upstreamResp = upstreamResp;
            }

            /// <summary>
            /// Disposes the content stream after the body reader's async finishes or fails, not
            /// when this method returns.
            /// </summary>
            public override FSharpAsync<ProxyResult> Invoke(Stream upstreamStream)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Stream, ProxyResult>(
                    upstreamStream, new UpstreamBodyReader(ct, upstreamResp));
            }
        }

        internal sealed class AsyncStreamBinder : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
        {
            public FSharpAsync<Stream> computation;
            public FSharpFunc<Stream, FSharpAsync<ProxyResult>> binder;

            internal AsyncStreamBinder(FSharpAsync<Stream> computation, FSharpFunc<Stream, FSharpAsync<ProxyResult>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
            {
                // Waits for the content stream to open, then passes it to the disposal scope.
                return AsyncPrimitives.Bind<ProxyResult, Stream>(ctxt, computation, binder);
            }
        }

        internal sealed class ResponseStreamReader : FSharpFunc<HttpResponseMessage, FSharpAsync<ProxyResult>>
        {
            public CancellationToken ct;

            internal ResponseStreamReader(CancellationToken ct)
            {
                this.ct = ct;
            }

            /// <summary>
            /// Opens the response content as a stream, observing the token, and chains the stream
            /// scope that reads it.
            /// </summary>
            public override FSharpAsync<ProxyResult> Invoke(HttpResponseMessage upstreamResp)
            {
                FSharpAsync<Stream> openStream = FSharpAsync.AwaitTask(upstreamResp.Content.ReadAsStreamAsync(ct));
                return AsyncPrimitives.MakeAsync<ProxyResult>(
                    new AsyncStreamBinder(openStream, new UpstreamStreamScope(ct, upstreamResp)));
            }
        }

        internal sealed class ResponseScope : FSharpFunc<HttpResponseMessage, FSharpAsync<ProxyResult>>
        {
            public CancellationToken ct;

            internal ResponseScope(CancellationToken ct)
            {
                this.ct = ct;
            }

            /// <summary>
            /// Ties the response's disposal to the whole read, so the response stays alive until
            /// the body has been read and mapped.
            /// </summary>
            public override FSharpAsync<ProxyResult> Invoke(HttpResponseMessage upstreamResp)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<HttpResponseMessage, ProxyResult>(
                    upstreamResp, new ResponseStreamReader(ct));
            }
        }

        internal sealed class AsyncResponseBinder : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
        {
            public FSharpAsync<HttpResponseMessage> computation;
            public FSharpFunc<HttpResponseMessage, FSharpAsync<ProxyResult>> binder;

            internal AsyncResponseBinder(FSharpAsync<HttpResponseMessage> computation, FSharpFunc<HttpResponseMessage, FSharpAsync<ProxyResult>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
            {
                // Waits for the upstream response, then passes it to the response scope; this is
                // the outermost step of the read chain.
                return AsyncPrimitives.Bind<ProxyResult, HttpResponseMessage>(ctxt, computation, binder);
            }
        }

        internal sealed partial class LlmProxyCall : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
        {
            /// <summary>
            /// Client, token and request message captured for one upstream call; the token is the
            /// one passed on to the response reading steps.
            /// </summary>
            public HttpClient llmProxyClient;
            public CancellationToken ct;
            public HttpRequestMessage reqMsg;

            internal LlmProxyCall(HttpClient llmProxyClient, CancellationToken ct, HttpRequestMessage reqMsg)
            {
                this.llmProxyClient = llmProxyClient;
                this.ct = ct;
                this.reqMsg = reqMsg;
            }
        }
    }
}
