/*
 * Reads a request's multipart form under fixed size limits, then turns it into a result holding
 * the uploaded PLC files and three lookup functions over the form's fields, or an error tuple of
 * status code, error code and message. ReadFormStep starts the chain: it awaits ReadFormAsync and,
 * through FormBindStep, passes the form to FormCollectionHandler. FormCollectionHandler rejects
 * forms with too many files, then runs FileUploadHandler over each file against a shared list,
 * running size total and error slot. Once every file has been handled, MultipartUploadHandler
 * builds the final result from that shared state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Channels;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using static Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor;


namespace Melronor.Host
{
  public static partial class HostProgram
  {
    internal sealed partial class FormCollectionHandler : FSharpFunc<IFormCollection, FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>>
    {
      /// <summary>
      /// Produces the asynchronous result for one form. The three lookups are built before any
      /// check, so both the early error path and the normal path share them, although only the
      /// normal path passes them on.
      /// </summary>
      public override FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> Invoke(IFormCollection form)
      {
        // Each lookup takes a list of candidate field names: the first returns an optional string,
        // the second also takes a bool, and the third also takes three ints.
        FSharpFunc<FSharpList<string>, FSharpOption<string>> fn_opt = new FormKeysLookup(form);
        FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>> fn_bool = new FormBoolLookup(form);
        FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>> fn_int = new FormIntClamp(form);
        FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> result3;
        // The count limit is checked before any file is read, so an oversized upload does no
        // per-file work. Exactly 256 files still passes.
        if (form.Files.Count > 256)
        {
          int num = 400;
          // The format takes two ints, filled in order with the actual count and then the limit.
          FSharpFunc<int, FSharpFunc<int, string>> format_ = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string>("Uploaded file count (%d) exceeds limit (%d)."));
          // The error tuple is status code, error code and text. For example, 300 files yields
          // (400, "PLC-E400_TOO_MANY_FILES", "Uploaded file count (300) exceeds limit (256).").
          result3 = FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(num, "PLC-E400_TOO_MANY_FILES", FSharpFunc<int, int>.InvokeFast<string>(new LabelFormatterFactory(format_), form.Files.Count, 256)));
          // The error is already known here, so it is wrapped as an asynchronous value that
          // returns it without awaiting anything.
          return AsyncPrimitives.MakeAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>(new UploadResultContinuation(result3));
        }
        // Each file handler adds its accepted files to this list, and MultipartUploadHandler later
        // reads it, so both steps must get the same instance.
        List<UploadedPlcFile> acc = new List<UploadedPlcFile>();
        // A mutable cell shared by every per-file step, so a running byte total can carry across
        // files. It starts at zero for each form.
        FSharpRef<long> totalSize = new FSharpRef<long>(0L);
        // Null here is the empty option, meaning no error yet. A file step can set it, and
        // MultipartUploadHandler checks it afterwards.
        FSharpRef<FSharpOption<Tuple<int, string, string>>> error = new FSharpRef<FSharpOption<Tuple<int, string, string>>>(null);
        // Iterates form.Files one at a time as an asynchronous loop. Each iteration runs
        // FileUploadHandler against the same shared list, total and error cell.
        FSharpAsync<Unit> processAll = ExtraTopLevelOperators.DefaultAsyncBuilder.For<IFormFile>(form.Files, new FileUploadHandler(ctx, acc, totalSize, error));
        // Delay defers the building of the final result until this computation runs. Without it,
        // the result would be formed before any file had been handled, from an empty list.
        FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> collected = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>(new MultipartUploadHandler(form, fn_opt, fn_bool, fn_int, acc, error));
        FSharpFunc<Unit, FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>> j = new ComputationWrapper(collected);
        // Runs processAll to completion and then the delayed result step, which enforces the order
        // the shared state relies on.
        return AsyncPrimitives.MakeAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>(new SequencedAsyncStep(processAll, j));
      }
    }
    /// <summary>
    /// Awaits the form-reading computation, then hands the form to the binder and continues with
    /// the binder's own asynchronous result.
    /// </summary>
    [Serializable]
    internal sealed class FormBindStep : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>, AsyncReturn>
    {
      public FSharpAsync<IFormCollection> computation;
      public FSharpFunc<IFormCollection, FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>> binder;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FormBindStep(FSharpAsync<IFormCollection> computation, FSharpFunc<IFormCollection, FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>> binder)
      {
        this.computation = computation;
        this.binder = binder;
      }
      /// <summary>
      /// Bind keeps the caller's activation context, so cancellation and error continuations flow
      /// through both stages.
      /// </summary>
      public override AsyncReturn Invoke(AsyncActivation<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> ctxt)
      {
        return AsyncPrimitives.Bind<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>, IFormCollection>(ctxt, computation, binder);
      }
    }
    /// <summary>
    /// Entry step of the form chain. Invoking it with unit starts the form read for the stored
    /// request context.
    /// </summary>
    [Serializable]
    internal sealed class ReadFormStep : FSharpFunc<Unit, FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>>
    {
      public global::Microsoft.AspNetCore.Http.HttpContext ctx;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReadFormStep(global::Microsoft.AspNetCore.Http.HttpContext ctx)
      {
        this.ctx = ctx;
      }
      /// <summary>
      /// Reads the form with explicit limits rather than the server defaults, then chains into
      /// FormCollectionHandler.
      /// </summary>
      public override FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> Invoke(Unit unitVar)
      {
        FormOptions formOptions3 = new FormOptions();
        // 104857600 bytes is 100 × 1024 × 1024, so the whole multipart body and any single form
        // value are each capped at 100 MiB.
        formOptions3.MultipartBodyLengthLimit = 104857600L;
        formOptions3.ValueLengthLimit = 104857600;
        // Caps the headers of each multipart section at 32768 bytes.
        formOptions3.MultipartHeadersLengthLimit = 32768;
        FormOptions formOptions = formOptions3;
        // Passing RequestAborted lets the read stop if the client disconnects mid-upload.
        FSharpAsync<IFormCollection> computation = FSharpAsync.AwaitTask<IFormCollection>(ctx.Request.ReadFormAsync(formOptions, ctx.RequestAborted));
        // The handler gets the same context, so later per-file steps work against the request
        // being read.
        FSharpFunc<IFormCollection, FSharpAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>> binder = new FormCollectionHandler(ctx);
        return AsyncPrimitives.MakeAsync<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>(new FormBindStep(computation, binder));
      }
    }
    [Serializable]
    internal sealed partial class CompletedResult : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>, AsyncReturn>
    {
      /// <summary>
      /// The finished result, kept so it can be returned without further work.
      /// </summary>
      public FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CompletedResult(FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value)
      {
        this.value = value;
      }
    }
  }
}
