/*
 * Sends one HTTP request to an upstream endpoint through an HttpClient as a deferred F# async
 * computation, yielding a result whose success and error cases both carry an int and two strings.
 * ProxyRequestAsync is the entry point: it wraps the whole pipeline in a try/with that hands any
 * exception to HostProgram.MapLlmProxyException. Inside it, CreateProxyRequestStep creates the
 * HttpRequestMessage under a using scope, and BuildProxyRequestStep attaches the optional JSON
 * body. ForwardHeadersRequestStep then copies the forwarded headers onto the message before
 * LlmProxyCall sends it. Each step captures the same client, cancellation token and message.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using ProxyResult = Microsoft.FSharp.Core.FSharpResult<System.Tuple<int, string, string>, System.Tuple<int, string, string>>;

namespace Melronor.Host;

public static partial class HostProgram
{
  internal sealed partial class LlmProxyCall : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
  {
    /// <summary>
    /// Runs only after every forwarded header has been copied, so the message is sent in its final
    /// form, with the captured token passed straight to SendAsync.
    /// </summary>
    public override FSharpAsync<ProxyResult> Invoke(Unit unitVar)
    {
      // ResponseHeadersRead lets the send finish as soon as the headers arrive, leaving the body
      // unread on the response for the next step to consume.
      FSharpAsync<HttpResponseMessage> send =
        FSharpAsync.AwaitTask<HttpResponseMessage>(llmProxyClient.SendAsync(reqMsg, HttpCompletionOption.ResponseHeadersRead, ct));
      // The response handler gets the same token, so reading the body can be cancelled along with
      // the send.
      FSharpFunc<HttpResponseMessage, FSharpAsync<ProxyResult>> readResponse = new ResponseScope(ct);
      // Binds the send to the response handler; whatever result the handler produces becomes this
      // computation's result.
      return AsyncPrimitives.MakeAsync<ProxyResult>(new AsyncResponseBinder(send, readResponse));
    }
  }

  /// <summary>
  /// Continuation that ignores its unit input and returns the captured header-forwarding-then-send
  /// computation, so that computation runs after the header loop.
  /// </summary>
  [Serializable]
  internal sealed class DelayedComputationWrapper : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<ProxyResult> computation2;

    [DebuggerNonUserCode]
    internal DelayedComputationWrapper(FSharpAsync<ProxyResult> computation2)
    {
      this.computation2 = computation2;
    }

    public override FSharpAsync<ProxyResult> Invoke(Unit unitVar0)
    {
      return computation2;
    }
  }

  /// <summary>
  /// Async step that runs the header-copy loop first and then continues with the send computation,
  /// passing its activation context on so failures and cancellation flow to the outer try/with.
  /// </summary>
  [Serializable]
  internal sealed class BindProxyStep : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<ProxyResult>> part2;

    [DebuggerNonUserCode]
    internal BindProxyStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<ProxyResult>> part2)
    {
      this.computation1 = computation1;
      this.part2 = part2;
    }

    public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
    {
      return AsyncPrimitives.Bind<ProxyResult, Unit>(ctxt, computation1, part2);
    }
  }

  /// <summary>
  /// Copies the forwarded headers onto the request and then sends it, in that order, sharing the
  /// one request message between both stages.
  /// </summary>
  [Serializable]
  internal sealed class ForwardHeadersRequestStep : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
  {
    public HttpClient llmProxyClient;

    public FSharpList<Tuple<string, string>> fwdHeaders;

    public CancellationToken ct;

    public HttpRequestMessage reqMsg;

    [DebuggerNonUserCode]
    internal ForwardHeadersRequestStep(HttpClient llmProxyClient, FSharpList<Tuple<string, string>> fwdHeaders, CancellationToken ct, HttpRequestMessage reqMsg)
    {
      this.llmProxyClient = llmProxyClient;
      this.fwdHeaders = fwdHeaders;
      this.ct = ct;
      this.reqMsg = reqMsg;
    }

    public override FSharpAsync<ProxyResult> Invoke(Unit unitVar)
    {
      // Runs the header copier once per name/value pair in list order; an empty list finishes at
      // once and the request goes out with no forwarded headers.
      FSharpAsync<Unit> computation1 =
        ExtraTopLevelOperators.DefaultAsyncBuilder.For<Tuple<string, string>>(fwdHeaders, new HeaderCopier(reqMsg));
      // Delay keeps the send from starting until the header loop has completed.
      FSharpAsync<ProxyResult> computation2 =
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ProxyResult>(new LlmProxyCall(llmProxyClient, ct, reqMsg));
      FSharpFunc<Unit, FSharpAsync<ProxyResult>> part2 = new DelayedComputationWrapper(computation2);
      // The returned computation does nothing until it is started; the bind then enforces
      // headers-before-send.
      return AsyncPrimitives.MakeAsync<ProxyResult>(new BindProxyStep(computation1, part2));
    }
  }

  /// <summary>
  /// Continuation that ignores its unit input and returns the captured forwarding computation, used
  /// after the empty body step.
  /// </summary>
  [Serializable]
  internal sealed class ReturnComputationStep : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<ProxyResult> computation2;

    [DebuggerNonUserCode]
    internal ReturnComputationStep(FSharpAsync<ProxyResult> computation2)
    {
      this.computation2 = computation2;
    }

    public override FSharpAsync<ProxyResult> Invoke(Unit unitVar0)
    {
      return computation2;
    }
  }

  /// <summary>
  /// Async step that runs a unit computation and then the captured continuation, passing the
  /// activation context through.
  /// </summary>
  [Serializable]
  internal sealed class BindContinuationStep : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<ProxyResult>> part2;

    [DebuggerNonUserCode]
    internal BindContinuationStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<ProxyResult>> part2)
    {
      this.computation1 = computation1;
      this.part2 = part2;
    }

    public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
    {
      return AsyncPrimitives.Bind<ProxyResult, Unit>(ctxt, computation1, part2);
    }
  }

  /// <summary>
  /// Receives the request message owned by the using scope, sets its body, then hands the message
  /// on to header forwarding and sending.
  /// </summary>
  [Serializable]
  internal sealed class BuildProxyRequestStep : FSharpFunc<HttpRequestMessage, FSharpAsync<ProxyResult>>
  {
    public HttpClient llmProxyClient;

    public FSharpOption<string> upstreamBodyOpt;

    public FSharpList<Tuple<string, string>> fwdHeaders;

    public CancellationToken ct;

    [DebuggerNonUserCode]
    internal BuildProxyRequestStep(HttpClient llmProxyClient, FSharpOption<string> upstreamBodyOpt, FSharpList<Tuple<string, string>> fwdHeaders, CancellationToken ct)
    {
      this.llmProxyClient = llmProxyClient;
      this.upstreamBodyOpt = upstreamBodyOpt;
      this.fwdHeaders = fwdHeaders;
      this.ct = ct;
    }

    public override FSharpAsync<ProxyResult> Invoke(HttpRequestMessage reqMsg)
    {
      // An F# None option is represented as null, so a missing body leaves Content unset and the
      // request is sent without one.
      if (upstreamBodyOpt != null)
      {
        string upstreamBody = upstreamBodyOpt.Value;
        // The body is sent as UTF-8 text with a JSON media type; for example Some "{}" produces a
        // two-byte body.
        reqMsg.Content = new StringContent(upstreamBody, System.Text.Encoding.UTF8, "application/json");
      }
      // An empty unit computation that completes immediately, so the bind below goes straight on
      // to the forwarding step.
      FSharpAsync<Unit> computation1 = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      FSharpAsync<ProxyResult> computation2 =
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ProxyResult>(new ForwardHeadersRequestStep(llmProxyClient, fwdHeaders, ct, reqMsg));
      FSharpFunc<Unit, FSharpAsync<ProxyResult>> part2 = new ReturnComputationStep(computation2);
      return AsyncPrimitives.MakeAsync<ProxyResult>(new BindContinuationStep(computation1, part2));
    }
  }

  /// <summary>
  /// Creates the request message and keeps it alive for the whole send and response handling.
  /// </summary>
  [Serializable]
  internal sealed class CreateProxyRequestStep : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
  {
    public HttpClient llmProxyClient;

    public HttpMethod httpMethod;

    public Uri uri;

    public FSharpOption<string> upstreamBodyOpt;

    public FSharpList<Tuple<string, string>> fwdHeaders;

    public CancellationToken ct;

    [DebuggerNonUserCode]
    internal CreateProxyRequestStep(HttpClient llmProxyClient, HttpMethod httpMethod, Uri uri, FSharpOption<string> upstreamBodyOpt, FSharpList<Tuple<string, string>> fwdHeaders, CancellationToken ct)
    {
      this.llmProxyClient = llmProxyClient;
      this.httpMethod = httpMethod;
      this.uri = uri;
      this.upstreamBodyOpt = upstreamBodyOpt;
      this.fwdHeaders = fwdHeaders;
      this.ct = ct;
    }

    public override FSharpAsync<ProxyResult> Invoke(Unit unitVar)
    {
      // Using disposes the request message once the inner computation finishes, whether it
      // succeeds, fails or is cancelled.
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<HttpRequestMessage, ProxyResult>(
        new HttpRequestMessage(httpMethod, uri),
        new BuildProxyRequestStep(llmProxyClient, upstreamBodyOpt, fwdHeaders, ct));
    }
  }

  /// <summary>
  /// Async step that completes at once with the stored result value.
  /// </summary>
  [Serializable]
  internal sealed class SucceedWithResult : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyResult value;

    [DebuggerNonUserCode]
    internal SucceedWithResult(ProxyResult value)
    {
      this.value = value;
    }

    public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
    {
      return AsyncActivation<ProxyResult>.Success(ctxt, value);
    }
  }

  /// <summary>
  /// Async step that completes at once with its stored result value, like SucceedWithResult.
  /// </summary>
  [Serializable]
  internal sealed class SucceedWithResultCopy : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyResult value;

    [DebuggerNonUserCode]
    internal SucceedWithResultCopy(ProxyResult value)
    {
      this.value = value;
    }

    public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
    {
      return AsyncActivation<ProxyResult>.Success(ctxt, value);
    }
  }

  /// <summary>
  /// Async step that completes at once with its stored result value, like the two steps above.
  /// </summary>
  [Serializable]
  internal sealed class SucceedWithResultAgain : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyResult value;

    [DebuggerNonUserCode]
    internal SucceedWithResultAgain(ProxyResult value)
    {
      this.value = value;
    }

    public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
    {
      return AsyncActivation<ProxyResult>.Success(ctxt, value);
    }
  }

  /// <summary>
  /// Handler for the try/with around the proxy pipeline.
  /// </summary>
  [Serializable]
  internal sealed class ExceptionToOptionHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<ProxyResult>>>
  {
    public CancellationToken ct;

    [DebuggerNonUserCode]
    internal ExceptionToOptionHandler(CancellationToken ct)
    {
      this.ct = ct;
    }

    public override FSharpOption<FSharpAsync<ProxyResult>> Invoke(Exception x)
    {
      // Always returns Some, so every exception caught by the try/with is turned into a result by
      // MapLlmProxyException instead of being rethrown.
      return FSharpOption<FSharpAsync<ProxyResult>>.Some(HostProgram.MapLlmProxyException(ct, x));
    }
  }

  /// <summary>
  /// Async step that runs the proxy computation under try/with using the exception mapping handler.
  /// </summary>
  [Serializable]
  internal sealed class TryProxyRequestStep : FSharpFunc<AsyncActivation<ProxyResult>, AsyncReturn>
  {
    public CancellationToken ct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<ProxyResult> computation;

    [DebuggerNonUserCode]
    internal TryProxyRequestStep(CancellationToken ct, FSharpAsync<ProxyResult> computation)
    {
      this.ct = ct;
      this.computation = computation;
    }

    public override AsyncReturn Invoke(AsyncActivation<ProxyResult> ctxt)
    {
      return AsyncPrimitives.TryWith<ProxyResult>(ctxt, computation, new ExceptionToOptionHandler(ct));
    }
  }

  /// <summary>
  /// Entry point for the proxy call, holding every input the pipeline needs until it is started.
  /// </summary>
  [Serializable]
  internal sealed class ProxyRequestAsync : FSharpFunc<Unit, FSharpAsync<ProxyResult>>
  {
    public HttpClient llmProxyClient;

    public HttpMethod httpMethod;

    public Uri uri;

    public FSharpOption<string> upstreamBodyOpt;

    public FSharpList<Tuple<string, string>> fwdHeaders;

    public CancellationToken ct;

    [DebuggerNonUserCode]
    internal ProxyRequestAsync(HttpClient llmProxyClient, HttpMethod httpMethod, Uri uri, FSharpOption<string> upstreamBodyOpt, FSharpList<Tuple<string, string>> fwdHeaders, CancellationToken ct)
    {
      this.llmProxyClient = llmProxyClient;
      this.httpMethod = httpMethod;
      this.uri = uri;
      this.upstreamBodyOpt = upstreamBodyOpt;
      this.fwdHeaders = fwdHeaders;
      this.ct = ct;
    }

    public override FSharpAsync<ProxyResult> Invoke(Unit unitVar)
    {
      // Delay defers creating the request message until the computation is started, so each run
      // builds and disposes its own message.
      FSharpAsync<ProxyResult> computation =
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ProxyResult>(
          new CreateProxyRequestStep(llmProxyClient, httpMethod, uri, upstreamBodyOpt, fwdHeaders, ct));
      return AsyncPrimitives.MakeAsync<ProxyResult>(new TryProxyRequestStep(ct, computation));
    }
  }
}
