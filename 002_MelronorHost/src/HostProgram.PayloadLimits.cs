/*
 * Enforces request size limits on an upload endpoint, sends each request body to one of two paths,
 * and serves stored conversion artifacts. PayloadLimitHandler starts an async chain:
 * BodySizeLimitConfigurator raises the server's body-size cap, and ContentLengthCheck then rejects
 * an oversized declared length with 413. Otherwise it sends form posts to PLC upload parsing and
 * all other bodies to a text read. BodyResultHandler turns that text into JSON and hands it to the
 * channel JSON handler. Each of these steps captures the same defaultChannel, state and
 * HttpContext and passes them to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.PlcReverse.Ingestion;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Host
{
  public static partial class HostProgram
  {
    internal sealed partial class AsyncBindUnit : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      /// <summary>
      /// Runs the stored computation and then the stored binder on the same activation, so the
      /// binder sees the computation's unit result.
      /// </summary>
      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
      {
        return AsyncPrimitives.Bind<Unit, Unit>(ctxt, this.computation, this.binder);
      }
    }

    /// <summary>
    /// Continuation for the plain-text body read: maps a read failure or a JSON conversion failure
    /// to an error response, and forwards valid JSON to the channel handler.
    /// </summary>
    [Serializable]
    internal sealed class BodyResultHandler : FSharpFunc<FSharpResult<string, string>, FSharpAsync<Unit>>
    {
      public string defaultChannel;

      public HostStateModule.HostState state;

      public HttpContext ctx;

      [DebuggerNonUserCode]
      internal BodyResultHandler(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.ctx = ctx;
      }

      public override FSharpAsync<Unit> Invoke(FSharpResult<string, string> bodyRes)
      {
        // An F# Result has tag 0 for Ok and 1 for Error, so a nonzero tag is a failed read, and it
        // is always reported as 413 PLC-E413_PAYLOAD_TOO_LARGE with the read's own error text.
        if (bodyRes.Tag != 0)
        {
          string text = bodyRes.ErrorValue;
          FSharpAsync<Unit> computation = FSharpAsync.AwaitTask(HostProgram.WriteErrorResponse(defaultChannel, state, 413, "PLC-E413_PAYLOAD_TOO_LARGE", text, ctx));
          FSharpFunc<Unit, FSharpAsync<Unit>> binder = HostProgram.UnitSuccessFactory.Instance;
          return AsyncPrimitives.MakeAsync<Unit>(new AsyncBindUnit(computation, binder));
        }
        string text2 = bodyRes.ResultValue;
        // Runs only after a successful read; ConvertJsonBody either yields a JsonObject or an
        // error triple that the next branch turns into a response.
        FSharpResult<JsonObject, Tuple<int, string, string>> fSharpResult = HostProgram.ConvertJsonBody(text2);
        if (fSharpResult.Tag != 0)
        {
          // The triple is (status, reason code, message), so Item2 goes into WriteErrorResponse's
          // reason-code slot and Item3 into its message slot, matching the argument order used for
          // the fixed 413 calls.
          Tuple<int, string, string> errorValue = fSharpResult.ErrorValue;
          int item = errorValue.Item1;
          string item2 = errorValue.Item3;
          string item3 = errorValue.Item2;
          FSharpAsync<Unit> computation2 = FSharpAsync.AwaitTask(HostProgram.WriteErrorResponse(this.defaultChannel, this.state, item, item3, item2, this.ctx));
          FSharpFunc<Unit, FSharpAsync<Unit>> binder2 = HostProgram.UnitSuccessFactory.Instance;
          return AsyncPrimitives.MakeAsync<Unit>(new AsyncBindUnit(computation2, binder2));
        }
        JsonObject resultValue = fSharpResult.ResultValue;
        // InvokeFast applies the factory in three steps: ctx builds the channel handler,
        // defaultChannel picks the keyed handler, and the parsed object is the final argument that
        // produces the Task being awaited.
        FSharpAsync<Unit> computation3 = FSharpAsync.AwaitTask(FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(new JsonHandlerFactory(this.state), this.ctx, this.defaultChannel, resultValue));
        FSharpFunc<Unit, FSharpAsync<Unit>> binder3 = HostProgram.UnitSuccessFactory.Instance;
        return AsyncPrimitives.MakeAsync<Unit>(new AsyncBindUnit(computation3, binder3));
      }
    }

    /// <summary>
    /// Pairs the text-read computation with BodyResultHandler, so the handler runs only once the
    /// read has finished.
    /// </summary>
    [Serializable]
    internal sealed class ReadBodyBinder : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<FSharpResult<string, string>> computation;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<FSharpResult<string, string>, FSharpAsync<Unit>> binder;

      [DebuggerNonUserCode]
      internal ReadBodyBinder(FSharpAsync<FSharpResult<string, string>> computation, FSharpFunc<FSharpResult<string, string>, FSharpAsync<Unit>> binder)
      {
        this.computation = computation;
        this.binder = binder;
      }

      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
      {
        return AsyncPrimitives.Bind<Unit, FSharpResult<string, string>>(ctxt, this.computation, this.binder);
      }
    }

    /// <summary>
    /// Second stage of the request pipeline, which runs after the body-size cap has been set; it
    /// chooses between early rejection, form upload parsing and a plain body read.
    /// </summary>
    [Serializable]
    internal sealed class ContentLengthCheck : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      public string defaultChannel;

      public HostStateModule.HostState state;

      public HttpContext ctx;

      [DebuggerNonUserCode]
      internal ContentLengthCheck(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.ctx = ctx;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar)
      {
        long? contentLength = this.ctx.Request.ContentLength;
        long? num;
        FSharpFunc<long, FSharpFunc<long, string>> format;
        long? num2;
        FSharpAsync<Unit> part;
        FSharpFunc<Unit, FSharpAsync<Unit>> part2;
        // A missing Content-Length, as with chunked uploads, skips the early check entirely, and
        // such bodies meet only the server cap and the later read.
        if (contentLength.HasValue)
        {
          num = ctx.Request.ContentLength;
          // The comparison is strict, so exactly 104857600 bytes (100 MiB) passes; 104857601 is
          // rejected with the message "Request payload (104857601 bytes) exceeds maximum limit
          // (104857600 bytes).".
          if (num.Value > 104857600L)
          {
            string defaultChannel = this.defaultChannel;
            HostStateModule.HostState state = this.state;
            int code = 413;
            string reasonCode = "PLC-E413_PAYLOAD_TOO_LARGE";
            format = PrintfModule.PrintFormatToStringThen<FSharpFunc<long, FSharpFunc<long, string>>>((PrintfFormat<FSharpFunc<long, FSharpFunc<long, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<long, FSharpFunc<long, string>>, Unit, string, string, Tuple<long, long>>("Request payload (%d bytes) exceeds maximum limit (%d bytes)."));
            CurriedFormatter clo = new CurriedFormatter(format);
            num2 = this.ctx.Request.ContentLength;
            // The curried formatter takes the actual length first and the limit second, filling
            // the two %d placeholders in that order.
            part = FSharpAsync.AwaitTask(HostProgram.WriteErrorResponse(defaultChannel, state, code, reasonCode, FSharpFunc<long, long>.InvokeFast<string>((FSharpFunc<long, FSharpFunc<long, string>>)clo, num2.Value, 104857600L), this.ctx));
            part2 = HostProgram.UnitSuccessFactory.Instance;
            return AsyncPrimitives.MakeAsync<Unit>(new BindStep(part, part2));
          }
        }
        FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> source;
        FSharpFunc<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>, FSharpAsync<Unit>> fSharpFunc2;
        // Form content types go to ParseUploadedPlcAsync, and its Result is handed to
        // PlcIngestOutcomeHandler under the same channel, state and context.
        if (this.ctx.Request.HasFormContentType)
        {
          source = FSharpAsync.AwaitTask<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>(HostProgram.ParseUploadedPlcAsync(this.ctx));
          fSharpFunc2 = new PlcIngestOutcomeHandler(defaultChannel, state, ctx);
          return AsyncPrimitives.MakeAsync<Unit>(new BindIngestOutcome(source, fSharpFunc2));
        }
        else
        {
          // Non-form bodies are read as text with 33554432 (32 MiB) and the request-aborted token,
          // so a client disconnect can end the read early.
          FSharpAsync<FSharpResult<string, string>> computation = FSharpAsync.AwaitTask<FSharpResult<string, string>>(HostProgram.ReadRequestTextAsync(this.ctx, 33554432, this.ctx.RequestAborted));
          FSharpFunc<FSharpResult<string, string>, FSharpAsync<Unit>> binder = new BodyResultHandler(this.defaultChannel, this.state, this.ctx);
          return AsyncPrimitives.MakeAsync<Unit>(new ReadBodyBinder(computation, binder));
        }
      }
    }

    /// <summary>
    /// Ignores its unit argument and returns the already-built computation; SequenceAsync uses it
    /// as the step that follows the limit setup.
    /// </summary>
    [Serializable]
    internal sealed class DelayedComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation2;

      [DebuggerNonUserCode]
      internal DelayedComputation(FSharpAsync<Unit> computation2)
      {
        this.computation2 = computation2;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar0)
      {
        return this.computation2;
      }
    }

    /// <summary>
    /// Binds a unit computation to a unit continuation, running computation1 to completion before
    /// part2 is invoked.
    /// </summary>
    [Serializable]
    internal sealed class SequenceAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation1;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

      [DebuggerNonUserCode]
      internal SequenceAsync(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
      {
        this.computation1 = computation1;
        this.part2 = part2;
      }

      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
      {
        return AsyncPrimitives.Bind<Unit, Unit>(ctxt, this.computation1, this.part2);
      }
    }

    /// <summary>
    /// First stage of the pipeline: it tries to raise the per-request body limit before anything
    /// reads the body, then chains the content-length check.
    /// </summary>
    [Serializable]
    internal sealed class BodySizeLimitConfigurator : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      public string defaultChannel;

      public HostStateModule.HostState state;

      public HttpContext ctx;

      [DebuggerNonUserCode]
      internal BodySizeLimitConfigurator(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.ctx = ctx;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar)
      {
        Microsoft.AspNetCore.Http.Features.IHttpMaxRequestBodySizeFeature httpMaxRequestBodySizeFeature = (Microsoft.AspNetCore.Http.Features.IHttpMaxRequestBodySizeFeature)this.ctx.Features.Get<Microsoft.AspNetCore.Http.Features.IHttpMaxRequestBodySizeFeature>();
        FSharpAsync<Unit> limitStep;
        // The server exposes this feature as read-only once the body can no longer be
        // reconfigured, and a missing or read-only feature leaves the server's existing limit in
        // force with no error.
        if (httpMaxRequestBodySizeFeature != null && !httpMaxRequestBodySizeFeature.IsReadOnly)
        {
          httpMaxRequestBodySizeFeature.MaxRequestBodySize = new long?(104857600L);
          // The assignment above has already happened synchronously, so both branches continue
          // with an empty step.
          limitStep = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        else
        {
          limitStep = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        // Wrapping ContentLengthCheck in Delay means its checks run only after limitStep, not when
        // this chain is built.
        FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ContentLengthCheck(this.defaultChannel, this.state, this.ctx));
        FSharpFunc<Unit, FSharpAsync<Unit>> binder = new DelayedComputation(computation);
        return AsyncPrimitives.MakeAsync<Unit>(new SequenceAsync(limitStep, binder));
      }
    }

    /// <summary>
    /// Endpoint handler holding the channel name and host state; one instance serves every request,
    /// and each request's HttpContext is passed to Invoke.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PayloadLimitHandler
    {
      public string defaultChannel;

      public HostStateModule.HostState state;

      public PayloadLimitHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext ctx)
      {
        // Delay defers all of the configurator's work, setting the limit included, until the task
        // is started on the next line.
        FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new BodySizeLimitConfigurator(this.defaultChannel, this.state, ctx));
        // No cancellation token is given here; of the steps shown, only the text read observes
        // RequestAborted.
        return FSharpAsync.StartAsTask<Unit>(computation, null, null);
      }
    }

    /// <summary>
    /// Endpoint handler that streams a stored conversion artifact, chosen by the "id" and "kind"
    /// route values, as a file download.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ArtifactDownloadHandler
    {
      public string defaultChannel;

      public HostStateModule.HostState state;

      public ArtifactDownloadHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext ctx)
      {
        string text = HostProgram.GetRouteValue(ctx, "id");
        string text2 = HostProgram.GetRouteValue(ctx, "kind");
        // F# represents None as null, so a null result means no artifact matched; the error text
        // presents this as not found or expired.
        FSharpOption<Tuple<string, string, byte[]>> fSharpOption = HostPlcReverse.resolveArtifactDownload(text, text2);
        if (fSharpOption == null)
        {
          return HostProgram.WriteErrorResponse(defaultChannel, this.state, 404, "PLC-E404_ARTIFACT_NOT_FOUND", "PLC conversion artifact was not found or has expired (30-minute TTL).", ctx);
        }
        FSharpOption<Tuple<string, string, byte[]>> fSharpOption2 = fSharpOption;
        // The tuple holds the download file name, the content type and the full artifact bytes,
        // which are already in memory.
        string item = fSharpOption2.Value.Item1;
        string item2 = fSharpOption2.Value.Item2;
        byte[] item3 = fSharpOption2.Value.Item3;
        ctx.Response.StatusCode = 200;
        ctx.Response.ContentType = item2;
        // no-store and nosniff stop caching of the artifact and stop the browser from guessing a
        // content type other than the declared one.
        ctx.Response.Headers["Cache-Control"] = "no-store";
        ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
        ctx.Response.Headers["X-Melronor-Channel"] = defaultChannel;
        HostProgram.SetBuildCommitHeader(this.state, ctx);
        // The file name is placed inside the quotes of an attachment disposition, so browsers save
        // the artifact rather than display it.
        string text3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("attachment; filename=\"%s\"")).Invoke(item);
        ctx.Response.Headers["Content-Disposition"] = new Microsoft.Extensions.Primitives.StringValues(text3);
        // The length is set before the HEAD check, so HEAD responses report the same size as GET
        // without sending a body.
        ctx.Response.ContentLength = new long?((long)item3.Length);
        if (Microsoft.AspNetCore.Http.HttpMethods.IsHead(ctx.Request.Method))
        {
          return Task.CompletedTask;
        }
        // Writes the whole array in one call and returns that write's task as the request's
        // completion.
        return ctx.Response.Body.WriteAsync(item3, 0, item3.Length);
      }
    }

    /// <summary>
    /// Narrows a handler that takes JsonNode to one that takes JsonObject; because JsonObject
    /// derives from JsonNode, the argument is passed on unchanged.
    /// </summary>
    [Serializable]
    internal sealed class JsonNodeAdapter : FSharpFunc<JsonObject, Task>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<JsonNode, Task> NodeHandler;

      [DebuggerNonUserCode]
      internal JsonNodeAdapter(FSharpFunc<JsonNode, Task> nodeHandler)
      {
        this.NodeHandler = nodeHandler;
      }

      public override Task Invoke(JsonObject arg20)
      {
        return this.NodeHandler.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the key (the channel name in BodyResultHandler's call) to the inner handler, then
    /// wraps the result so it accepts a JsonObject.
    /// </summary>
    [Serializable]
    internal sealed class KeyedJsonHandler2 : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<JsonNode, Task>> KeyHandler;

      [DebuggerNonUserCode]
      internal KeyedJsonHandler2(FSharpFunc<string, FSharpFunc<JsonNode, Task>> keyHandler)
      {
        this.KeyHandler = keyHandler;
      }

      public override FSharpFunc<JsonObject, Task> Invoke(string arg10)
      {
        FSharpFunc<JsonNode, Task> clo = this.KeyHandler.Invoke(arg10);
        return new JsonNodeAdapter(clo);
      }
    }

    /// <summary>
    /// Built per request from the shared host state; each call with an HttpContext creates a fresh
    /// channel handler through CreateChannelJsonHandler.
    /// </summary>
    [Serializable]
    internal sealed class JsonHandlerFactory : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
    {
      public HostStateModule.HostState state;

      [DebuggerNonUserCode]
      internal JsonHandlerFactory(HostStateModule.HostState state)
      {
        this.state = state;
      }

      public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext arg00)
      {
        FSharpFunc<string, FSharpFunc<JsonNode, Task>> fSharpFunc = HostProgram.CreateChannelJsonHandler(this.state, arg00);
        return new KeyedJsonHandler2(fSharpFunc);
      }
    }

    /// <summary>
    /// Resumable task state: ResumptionPoint records where execution resumes, Data carries the task
    /// result builder, and the captured channel, state and context sit beside the awaiters for the
    /// pending steps.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal struct HandlerStateMachine : IResumableStateMachine<TaskStateMachineData<Unit>>
    {
      public TaskStateMachineData<Unit> Data;

      public int ResumptionPoint;

      public string defaultChannel;

      public HostStateModule.HostState state;

      public HttpContext ctx;

      public TaskAwaiter awaiter;

      public TaskAwaiter awaiter0;

      /// <summary>
      /// The typed awaiter holds a pending text-read Result, the same Ok/Error shape that
      /// BodyResultHandler receives.
      /// </summary>
      public TaskAwaiter<FSharpResult<string, string>> awaiter1;

      int IResumableStateMachine<TaskStateMachineData<Unit>>.ResumptionPoint
      {
        get { return this.ResumptionPoint; }
      }

      TaskStateMachineData<Unit> IResumableStateMachine<TaskStateMachineData<Unit>>.Data
      {
        get { return this.Data; }
        set { this.Data = value; }
      }
    }

    /// <summary>
    /// Holds the two values shared by every request to a route: the channel name and the host
    /// state.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class HandlerContext
    {
      public string defaultChannel;

      public HostStateModule.HostState state;

      public HandlerContext(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
    }

    [Serializable]
    internal sealed partial class JsonClosure : FSharpFunc<JsonObject, Task>
    {
      /// <summary>
      /// The next handler in the JSON chain, taking any JsonNode, to which this closure passes its
      /// JsonObject.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<JsonNode, Task> NextHandler;
    }
  }
}
