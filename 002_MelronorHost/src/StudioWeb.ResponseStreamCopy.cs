/*
 * Relays an upstream HttpResponseMessage to an ASP.NET Core response, built from small
 * resumable-code steps that run on one shared F# task state machine. ProxyResponseFunc is where it
 * starts. For a successful non-HEAD response whose upstream path matches one of three API paths,
 * it reads the content as a stream and passes it to StreamForwardFunc. Otherwise it sets the
 * status code, loops over four header names inside a try/finally, and then runs the code from
 * ErrorResponseFunc. The other classes hold captured context, tasks and continuations, and each
 * Invoke returns true when its step finished without suspending.
 */
namespace Melronor.Host;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class StudioWeb {
  /// <summary>
  /// Runs body under a try/finally. The given compensation is wrapped in a CompensationStep6 first,
  /// so the finally part is that wrapper and not the raw compensation. ProxyResponseFunc uses it
  /// around the header loop.
  /// </summary>
  [Serializable]
  internal sealed class TryFinallyStep3 {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResumableCode<TaskStateMachineData<Unit>, Unit> body;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResumableCode<TaskStateMachineData<Unit>, Unit> compensation;

    public TryFinallyStep3(ResumableCode<TaskStateMachineData<Unit>, Unit> body, ResumableCode<TaskStateMachineData<Unit>, Unit> compensation) {
      this.body = body;
      this.compensation = compensation;
    }

    /// <summary>
    /// TryFinallyAsyncDynamic runs the compensation after body whether body completes or throws.
    /// The returned bool tells whether the whole step finished without suspending.
    /// </summary>
    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return ResumableCode.TryFinallyAsyncDynamic(
        ref sm, 
        this.body, 
        new ResumableCode<TaskStateMachineData<Unit>, Unit>(new CompensationStep6(this.compensation).Invoke));
    }
  }

  /// <summary>
  /// Does no work. Returning true tells the state machine the step completed at once.
  /// </summary>
  [Serializable]
  internal static class AlwaysDoneStep {
    internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return true;
    }
  }

  [Serializable]
  internal sealed partial class ReturnDoneFunc : FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> {
    [DebuggerNonUserCode]
    internal ReturnDoneFunc() { }

    /// <summary>
    /// A single shared instance is enough because the function captures nothing. ResponseCopyFunc
    /// uses it as the continuation once its copy is done.
    /// </summary>
    internal static readonly ReturnDoneFunc Instance = new ReturnDoneFunc();
  }

  /// <summary>
  /// Resumes after an awaited Task. The awaiter sits in an FSharpRef cell so the step that starts
  /// the await and this resume step share the same awaiter.
  /// </summary>
  [Serializable]
  internal sealed class AwaitTaskContinuation {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<TaskAwaiter> awaiter;

    public AwaitTaskContinuation(FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation, FSharpRef<TaskAwaiter> awaiter) {
      this.continuation = continuation;
      this.awaiter = awaiter;
    }

    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      // GetResult rethrows the awaited task's exception or cancellation, so a failed task surfaces
      // here before the continuation runs.
      this.awaiter.Value.GetResult();
      // The continuation gets null, which is how Unit is passed. The code it returns runs on the
      // same state machine, so its true/false result becomes this step's result.
      return this.continuation.Invoke(null).Invoke(ref sm);
    }
  }

  [Serializable]
  internal sealed partial class WaitTaskStep {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Task task;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation;

    public WaitTaskStep(Task task, FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation) {
      this.task = task;
      this.continuation = continuation;
    }
  }

  /// <summary>
  /// Given a stream, builds the code that copies it into the client's response body, cancelled if
  /// the client aborts the request.
  /// </summary>
  [Serializable]
  internal sealed class ResponseCopyFunc : FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> {
    [DebuggerNonUserCode]
    internal ResponseCopyFunc(HttpContext ctx) {
      this.ctx = ctx;
    }

    public HttpContext ctx;

    public override ResumableCode<TaskStateMachineData<Unit>, Unit> Invoke(Stream stream) {
      // The copy starts as soon as Invoke is called, not when the returned code later runs.
      // RequestAborted cancels it if the client disconnects.
      Task task = stream.CopyToAsync(this.ctx.Response.Body, this.ctx.RequestAborted);
      // Nothing is left to do after the copy, so the continuation is the shared ReturnDoneFunc.
      FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> k = ReturnDoneFunc.Instance;

      return new ResumableCode<TaskStateMachineData<Unit>, Unit>(new WaitTaskStep(task, k).Invoke);
    }
  }

  /// <summary>
  /// Applies body to the stream only when the step runs. Through ResponseCopyFunc this means
  /// CopyToAsync starts only when the state machine reaches this step, not when StreamCopyFunc
  /// builds it.
  /// </summary>
  [Serializable]
  internal sealed class StreamBodyStep {
    public Stream stream;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> body;

    public StreamBodyStep(Stream stream, FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> body) {
      this.stream = stream;
      this.body = body;
    }

    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return this.body.Invoke(this.stream).Invoke(ref sm);
    }
  }

  [Serializable]
  internal sealed partial class ValueAwaiterHolder {
    /// <summary>
    /// A reference cell, so one ValueTaskAwaiter can be reached by the steps on both sides of a
    /// suspension.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<ValueTaskAwaiter> awaiter;

    public ValueAwaiterHolder(FSharpRef<ValueTaskAwaiter> awaiter) {
      this.awaiter = awaiter;
    }
  }

  [Serializable]
  internal sealed partial class StreamHolder {
    public Stream stream;

    public StreamHolder(Stream stream) {
      this.stream = stream;
    }
  }

  /// <summary>
  /// Same try/finally as TryFinallyStep3, except that compensation is passed on unwrapped.
  /// </summary>
  [Serializable]
  internal sealed class TryFinallyDynamicStep {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResumableCode<TaskStateMachineData<Unit>, Unit> body;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResumableCode<TaskStateMachineData<Unit>, Unit> compensation;

    public TryFinallyDynamicStep(ResumableCode<TaskStateMachineData<Unit>, Unit> body, ResumableCode<TaskStateMachineData<Unit>, Unit> compensation) {
      this.body = body;
      this.compensation = compensation;
    }

    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return ResumableCode.TryFinallyAsyncDynamic(ref sm, this.body, this.compensation);
    }
  }

  /// <summary>
  /// Builds the code that copies the given stream into ctx's response body inside a try/finally.
  /// The finally part is the StreamHolder step for the same stream, so it runs whether the copy
  /// succeeds, fails or is cancelled.
  /// </summary>
  [Serializable]
  internal sealed class StreamCopyFunc : FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> {
    [DebuggerNonUserCode]
    internal StreamCopyFunc(HttpContext ctx) {
      this.ctx = ctx;
    }

    public HttpContext ctx;

    public override ResumableCode<TaskStateMachineData<Unit>, Unit> Invoke(Stream stream) {
      FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> body = new ResponseCopyFunc(this.ctx);
      ResumableCode<TaskStateMachineData<Unit>, Unit> t = new ResumableCode<TaskStateMachineData<Unit>, Unit>(new StreamBodyStep(stream, body).Invoke);
      // The copy step and the finally step capture the same stream instance.
      ResumableCode<TaskStateMachineData<Unit>, Unit> x = new ResumableCode<TaskStateMachineData<Unit>, Unit>(new StreamHolder(stream).Invoke);

      return new ResumableCode<TaskStateMachineData<Unit>, Unit>(new TryFinallyDynamicStep(t, x).Invoke);
    }
  }

  /// <summary>
  /// Hands the pending Task&lt;Stream&gt; and a continuation, typed to take a Stream, to
  /// StudioWeb.BindTaskDynamic.
  /// </summary>
  [Serializable]
  internal sealed class AwaitStreamStep {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Task<Stream> task;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation;

    public AwaitStreamStep(Task<Stream> task, FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation) {
      this.task = task;
      this.continuation = continuation;
    }

    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return StudioWeb.BindTaskDynamic(ref sm, this.task, this.continuation);
    }
  }

  /// <summary>
  /// No work to do; returning true completes the step at once.
  /// </summary>
  [Serializable]
  internal static class DoneStep3 {
    internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return true;
    }
  }

  [Serializable]
  internal sealed partial class ErrorResponseFunc : FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> {
    [DebuggerNonUserCode]
    internal ErrorResponseFunc(HttpContext ctx, HttpResponseMessage response) {
      this.ctx = ctx;
      this.response = response;
    }

    /// <summary>
    /// Captured so the code that runs after the header loop can still reach the request and the
    /// upstream response.
    /// </summary>
    public HttpContext ctx;
    public HttpResponseMessage response;
  }

  /// <summary>
  /// Calls generator only when this step is reached. In ProxyResponseFunc this means
  /// ErrorResponseFunc's code is built after the header loop, not when the combination is put
  /// together.
  /// </summary>
  [Serializable]
  internal sealed class GeneratorStep4 {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> generator;

    public GeneratorStep4(FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> generator) {
      this.generator = generator;
    }

    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return this.generator.Invoke(null).Invoke(ref sm);
    }
  }

  /// <summary>
  /// CombineDynamic runs task1 and, once it has finished (possibly after a suspension), task2. If
  /// task1 throws, task2 never runs.
  /// </summary>
  [Serializable]
  internal sealed class CombineStep2 {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResumableCode<TaskStateMachineData<Unit>, Unit> task1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResumableCode<TaskStateMachineData<Unit>, Unit> task2;

    public CombineStep2(ResumableCode<TaskStateMachineData<Unit>, Unit> task1, ResumableCode<TaskStateMachineData<Unit>, Unit> task2) {
      this.task1 = task1;
      this.task2 = task2;
    }

    internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<Unit>> sm) {
      return ResumableCode.CombineDynamic(ref sm, this.task1, this.task2);
    }
  }

  /// <summary>
  /// Chooses between streaming the upstream content and copying the status and selected headers,
  /// based on success, request method and upstream path.
  /// </summary>
  [Serializable]
  internal sealed class ProxyResponseFunc : FSharpFunc<HttpResponseMessage, ResumableCode<TaskStateMachineData<Unit>, Unit>> {
    [DebuggerNonUserCode]
    internal ProxyResponseFunc(string upstreamPath, HttpContext ctx) {
      this.upstreamPath = upstreamPath;
      this.ctx = ctx;
    }

    public string upstreamPath;
    public HttpContext ctx;

    public override ResumableCode<TaskStateMachineData<Unit>, Unit> Invoke(HttpResponseMessage response) {
      // The ternary means success and method not "HEAD", compared by exact ordinal equality. A 200
      // GET goes on to the path check; a 200 HEAD or any 404 falls through to the status and
      // header code.
      if (!response.IsSuccessStatusCode.Equals(false) ? !string.Equals(this.ctx.Request.Method, "HEAD") : false) {
        // ContainsUpstreamPath checks these three API paths against upstreamPath, which is passed
        // as both of its first arguments.
        FSharpList<string> path = FSharpList<string>.Cons(
          "api/catalog", 
          FSharpList<string>.Cons(
            "api/layout", 
            FSharpList<string>.Cons("api/preview", FSharpList<string>.Empty)));

        if (StudioWeb.ContainsUpstreamPath(this.upstreamPath, this.upstreamPath, path)) {
          // Reading the content honours RequestAborted. StreamForwardFunc receives the resulting
          // stream along with the path, context and response.
          Task<Stream> task = response.Content.ReadAsStreamAsync(this.ctx.RequestAborted);
          FSharpFunc<Stream, ResumableCode<TaskStateMachineData<Unit>, Unit>> k = new StreamForwardFunc(upstreamPath, ctx, response);

          // Returns at once, so on this branch the status and header code below is skipped.
          return new ResumableCode<TaskStateMachineData<Unit>, Unit>(new AwaitStreamStep(task, k).Invoke);
        }
      }

      // Set before any header or body is written, because ASP.NET Core rejects a status change
      // once the response has started. For example, HttpStatusCode.NotFound becomes 404. This also
      // runs for successful responses whose path did not match.
      ctx.Response.StatusCode = (int)response.StatusCode;

      // The header loop visits only these four names, in this order.
      IEnumerable<string> source = Microsoft.FSharp.Collections.FSharpList<string>.Cons(
        "Content-Type", 
        Microsoft.FSharp.Collections.FSharpList<string>.Cons(
          "Cache-Control", 
          Microsoft.FSharp.Collections.FSharpList<string>.Cons(
            "ETag", 
            Microsoft.FSharp.Collections.FSharpList<string>.Cons(
              "X-Content-Type-Options", 
              Microsoft.FSharp.Collections.FSharpList<string>.Empty))));

      FSharpFunc<string, ResumableCode<TaskStateMachineData<Unit>, Unit>> body = new HeaderCopyFunc(ctx, response);
      // The enumerator is created now, before the loop code runs. The finally step receives this
      // same instance.
      IEnumerator<string> enumerator = source.GetEnumerator();

      FSharpFunc<IEnumerator<string>, ResumableCode<TaskStateMachineData<Unit>, Unit>> body2 = new EnumeratorLoopBuilder(body);
      ResumableCode<TaskStateMachineData<Unit>, Unit> task1 = new ResumableCode<TaskStateMachineData<Unit>, Unit>(new HeaderLoopStep(enumerator, body2).Invoke);
      ResumableCode<TaskStateMachineData<Unit>, Unit> task2 = new ResumableCode<TaskStateMachineData<Unit>, Unit>(new HeaderDisposeStep(enumerator).Invoke);
      // The try/finally makes the HeaderDisposeStep for this enumerator run even if copying a
      // header throws.
      ResumableCode<TaskStateMachineData<Unit>, Unit> task1_2 = new ResumableCode<TaskStateMachineData<Unit>, Unit>(new TryFinallyStep3(task1, task2).Invoke);

      FSharpFunc<Unit, ResumableCode<TaskStateMachineData<Unit>, Unit>> continuation = new ErrorResponseFunc(this.ctx, response);
      ResumableCode<TaskStateMachineData<Unit>, Unit> task2_2 = new ResumableCode<TaskStateMachineData<Unit>, Unit>(new GeneratorStep4(continuation).Invoke);

      // Runs the header loop first, then the code produced by ErrorResponseFunc.
      return new ResumableCode<TaskStateMachineData<Unit>, Unit>(new CombineStep2(task1_2, task2_2).Invoke);
    }
  }
}
