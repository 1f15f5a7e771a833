/*
 * Function objects that make up an upload request's asynchronous pipeline and a few unit-valued
 * async helpers, all deriving from FSharpFunc so F# async primitives can invoke them.
 * RequestAsyncFactory captures the HttpContext. When invoked, it delays a ReadFormStep for that
 * context and wraps it in TryWithStep, which runs it under AsyncPrimitives.TryWith with
 * ErrorFilter as the handler. ErrorFilter always answers Some, so any exception the computation
 * raises becomes the async result built by UploadExceptionToResult instead of propagating. The
 * result is either Ok with a tuple of uploaded files and three curried functions over string
 * lists, or Error with an int and two strings. The remaining classes forward curried
 * long-to-string formatting, build asyncs that finish at once with unit, and chain one unit
 * computation into a binder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.PlcReverse.Ingestion;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Host;

public static partial class HostProgram {
  /// <summary>
  /// Exception handler for the upload computation. Because it wraps every result in Some, no
  /// exception is declined and rethrown, and the replacement async comes from
  /// UploadExceptionToResult.
  /// </summary>
  [Serializable]
  internal sealed class ErrorFilter : FSharpFunc<System.Exception,FSharpOption<FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>>> {
    /// <summary>
    /// Holds no state; TryWithStep uses the shared Instance rather than constructing its own.
    /// </summary>
    [DebuggerNonUserCode()]
    internal ErrorFilter() { }
    public override FSharpOption<FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>>
      Invoke(System.Exception x) => FSharpOption<FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>>.Some(HostProgram.UploadExceptionToResult(x));
    /// <summary>
    /// One shared filter is enough because the class has no fields.
    /// </summary>
    internal static readonly ErrorFilter Instance = new ErrorFilter();
  }
  /// <summary>
  /// Async step that runs the captured computation with ErrorFilter attached, so a failed upload
  /// read still delivers a result to the same continuation.
  /// </summary>
  [Serializable]
  internal sealed class TryWithStep : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>,AsyncReturn> {
    /// <summary>
    /// The guarded computation; set once by the constructor and read on each Invoke.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>> computation;
    [DebuggerNonUserCode()]
    internal TryWithStep(FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>> computation) { this.computation = computation; }
    /// <summary>
    /// The async machinery calls this with the activation context; TryWith then continues ctxt with
    /// either the computation's own result or the one ErrorFilter supplies.
    /// </summary>
    public override AsyncReturn
      Invoke(AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>> ctxt) =>
      AsyncPrimitives.TryWith(ctxt, this.computation, (FSharpFunc<System.Exception,FSharpOption<FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>>>) ErrorFilter.Instance);
  }
  /// <summary>
  /// Builds the guarded upload async for one request, keeping the HttpContext so the form is read
  /// only when the async is started, not when the factory is created.
  /// </summary>
  [Serializable]
  internal sealed class RequestAsyncFactory : FSharpFunc<Unit,FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>> {
    /// <summary>
    /// Request whose form ReadFormStep works on; each factory serves one request.
    /// </summary>
    public HttpContext ctx;
    [DebuggerNonUserCode()]
    internal RequestAsyncFactory(HttpContext ctx) { this.ctx = ctx; }
    /// <summary>
    /// Delay defers building ReadFormStep's work until the async runs, so exceptions thrown while
    /// producing it also fall inside the TryWith that wraps it.
    /// </summary>
    public override FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>
      Invoke(Unit unitVar){ FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>> a =
      ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>,
      FSharpFunc<FSharpList<string>,FSharpOption<string>>,
      FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>,
      FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>
      ((FSharpFunc<Unit,FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>>) new ReadFormStep(ctx));
      // MakeAsync turns TryWithStep into an FSharpAsync; each call of Invoke yields a new,
      // unstarted computation.
      return AsyncPrimitives.MakeAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>
        ((FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>,FSharpOption<string>>, FSharpFunc<FSharpList<string>,FSharpFunc<bool,bool>>, FSharpFunc<FSharpList<string>,FSharpFunc<int,FSharpFunc<int,FSharpFunc<int,int>>>>>, Tuple<int,string,string>>>,
        AsyncReturn>) new TryWithStep(a)); }
  }
  /// <summary>
  /// One-argument wrapper that forwards a long to Inner and returns its string.
  /// </summary>
  [Serializable]
  internal sealed class Formatter : FSharpFunc<long,string> {
    /// <summary>
    /// Function that CurriedFormatter's Outer returned for the first argument.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<long,string> Inner;
    [DebuggerNonUserCode()]
    internal Formatter(FSharpFunc<long,string> Inner) { this.Inner = Inner; }
    public override string Invoke(long arg20) => this.Inner.Invoke(arg20);
  }
  [Serializable]
  internal sealed class CurriedFormatter : FSharpFunc<long,FSharpFunc<long,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<long,FSharpFunc<long,string>> Outer;
    [DebuggerNonUserCode()]
    internal CurriedFormatter(FSharpFunc<long,FSharpFunc<long,string>> Outer) {this.Outer = Outer;}
    /// <summary>
    /// For example, Invoke(3) calls Outer.Invoke(3) and wraps that closure, so a later Invoke(7) on
    /// the result yields Outer.Invoke(3).Invoke(7).
    /// </summary>
    public override FSharpFunc<long,string> Invoke(long arg10) {
      FSharpFunc<long,string> closure = Outer.Invoke(arg10);
      // A new Formatter is allocated for each first argument; nothing is cached.
      return new Formatter(closure);
    }
  }
  /// <summary>
  /// Async body that completes immediately by passing unit, represented as null, to the success
  /// continuation.
  /// </summary>
  [Serializable]
  internal sealed class UnitSuccess
    : FSharpFunc<AsyncActivation<Unit>,AsyncReturn>
  {
    [DebuggerNonUserCode()]
    internal UnitSuccess() { }
    public override AsyncReturn
      Invoke(AsyncActivation<Unit> ctxt)
      { return AsyncActivation<Unit>.Success(ctxt,
          null); }
    /// <summary>
    /// Shared instance; the class carries no state.
    /// </summary>
    internal static readonly UnitSuccess
      Instance =
        new UnitSuccess();
  }
  /// <summary>
  /// Produces a fresh async over UnitSuccess on each call, usable as a binder that ignores its unit
  /// input and finishes at once.
  /// </summary>
  [Serializable]
  internal sealed class UnitSuccessFactory : FSharpFunc<Unit,FSharpAsync<Unit>>
  {
    [DebuggerNonUserCode()]
    internal UnitSuccessFactory() { }
    public override FSharpAsync<Unit>
      Invoke(Unit _arg73) =>
      AsyncPrimitives.MakeAsync(((FSharpFunc<AsyncActivation<Unit>,AsyncReturn>) UnitSuccess.Instance));
    internal static readonly UnitSuccessFactory
      Instance =
        new UnitSuccessFactory();
  }
  /// <summary>
  /// Sequencing step: runs computation, hands its unit result to binder, then continues with the
  /// async the binder returns.
  /// </summary>
  [Serializable]
  internal sealed class BindStep
    : FSharpFunc<AsyncActivation<Unit>,AsyncReturn>
  {
    /// <summary>
    /// First computation; it runs before binder is called.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation;
    /// <summary>
    /// Continuation invoked with the unit result of computation.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit,FSharpAsync<Unit>> binder;
    [DebuggerNonUserCode()]
    internal BindStep(FSharpAsync<Unit> computation,
      FSharpFunc<Unit,FSharpAsync<Unit>> binder) {
      this.computation = computation;
      this.binder = binder;
    }
    /// <summary>
    /// Bind threads the caller's ctxt through both stages, so the caller's continuations receive
    /// the binder's outcome.
    /// </summary>
    public override AsyncReturn
      Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind<Unit,Unit>(ctxt, this.computation, this.binder);
  }
  /// <summary>
  /// Same behaviour as UnitSuccess: immediate success with unit.
  /// </summary>
  [Serializable]
  internal sealed class UnitSuccessB
    : FSharpFunc<AsyncActivation<Unit>,AsyncReturn>
  {
    [DebuggerNonUserCode()]
    internal UnitSuccessB() { }
    public override AsyncReturn
      Invoke(AsyncActivation<Unit> ctxt)
      { return AsyncActivation<Unit>.Success(ctxt,
          null); }
    internal static readonly UnitSuccessB
      Instance =
        new UnitSuccessB();
  }
  /// <summary>
  /// Same as UnitSuccessFactory, but each async it returns runs UnitSuccessB.
  /// </summary>
  [Serializable]
  internal sealed class UnitAsyncSource : FSharpFunc<Unit,FSharpAsync<Unit>>
  {
    [DebuggerNonUserCode()]
    internal UnitAsyncSource() { }
    public override FSharpAsync<Unit>
      Invoke(Unit _arg75) =>
      AsyncPrimitives.MakeAsync(((FSharpFunc<AsyncActivation<Unit>,AsyncReturn>) UnitSuccessB.Instance));
    internal static readonly UnitAsyncSource
      Instance =
        new UnitAsyncSource();
  }
  /// <summary>
  /// Same sequencing as BindStep: computation first, then binder with its unit result.
  /// </summary>
  [Serializable]
  internal sealed class BindStepB
    : FSharpFunc<AsyncActivation<Unit>,AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit,FSharpAsync<Unit>> binder;
    [DebuggerNonUserCode()]
    internal BindStepB(FSharpAsync<Unit> computation,
      FSharpFunc<Unit,FSharpAsync<Unit>> binder) {
      this.computation = computation;
      this.binder = binder;
    }
    public override AsyncReturn
      Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind<Unit,Unit>(ctxt, this.computation, this.binder);
  }
  /// <summary>
  /// Same behaviour as UnitSuccess: immediate success with unit.
  /// </summary>
  [Serializable]
  internal sealed class UnitSuccessC
    : FSharpFunc<AsyncActivation<Unit>,AsyncReturn>
  {
    [DebuggerNonUserCode()]
    internal UnitSuccessC() { }
    public override AsyncReturn
      Invoke(AsyncActivation<Unit> ctxt)
      { return AsyncActivation<Unit>.Success(ctxt,
          null); }
    internal static readonly UnitSuccessC
      Instance =
        new UnitSuccessC();
  }
  /// <summary>
  /// Same as UnitSuccessFactory, but each async it returns runs UnitSuccessC.
  /// </summary>
  [Serializable]
  internal sealed class UnitSuccessFactoryC : FSharpFunc<Unit,FSharpAsync<Unit>>
  {
    [DebuggerNonUserCode()]
    internal UnitSuccessFactoryC() { }
    public override FSharpAsync<Unit>
      Invoke(Unit _arg76) =>
      AsyncPrimitives.MakeAsync(((FSharpFunc<AsyncActivation<Unit>,AsyncReturn>) UnitSuccessC.Instance));
    internal static readonly UnitSuccessFactoryC
      Instance =
        new UnitSuccessFactoryC();
  }
  /// <summary>
  /// Same sequencing as BindStep: computation first, then binder with its unit result.
  /// </summary>
  [Serializable]
  internal sealed class BindStepC
    : FSharpFunc<AsyncActivation<Unit>,AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit,FSharpAsync<Unit>> binder;
    [DebuggerNonUserCode()]
    internal BindStepC(FSharpAsync<Unit> computation,
      FSharpFunc<Unit,FSharpAsync<Unit>> binder) {
      this.computation = computation;
      this.binder = binder;
    }
    public override AsyncReturn
      Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind<Unit,Unit>(ctxt, this.computation, this.binder);
  }
  [Serializable]
  internal sealed partial class JsonObjectHandler2
    : FSharpFunc<JsonObject,Task>
  {
    /// <summary>
    /// Handler taking a JsonNode; because JsonObject derives from JsonNode, a JsonObject can be
    /// passed to it unchanged.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<JsonNode,Task> Handler;
    /// <summary>
    /// Stores the given handler; the constructor sets no other state.
    /// </summary>
    [DebuggerNonUserCode()]
    internal JsonObjectHandler2(FSharpFunc<JsonNode,Task> Handler)
      { this.Handler = Handler; }
  }
}
