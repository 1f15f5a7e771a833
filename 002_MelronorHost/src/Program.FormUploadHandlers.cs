/*
 * Serves the formats listing, reads form fields, and collects uploaded form files for the host. A
 * group of F# function values (FSharpFunc subclasses) adapts per-request channel handlers that
 * take JsonNode into curried handlers that take JsonObject. Small lookups read form fields as
 * trimmed strings, as booleans, or as clamped integers. FileUploadHandler and ChunkReceiver share
 * three things by reference: a list of uploaded files, a running byte total and an error cell.
 * Each file is checked against a 104857600-byte (100 MiB) total, once from its declared length
 * before reading and once from the bytes actually read. Once the error cell holds a (status, code,
 * message) triple, the upload path reads no more files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.PlcReverse.Ingestion;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProgram
{
    internal sealed partial class HostRouteHandler : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
    {
        /// <summary>
        /// Keeps the host state so that each request can build its channel JSON handler from it.
        /// </summary>
        [DebuggerNonUserCode]
        internal HostRouteHandler(HostStateModule.HostState state)
        {
            this.state = state;
        }

        /// <summary>
        /// Builds the request's channel handler from the state and the context, then wraps it in
        /// WebhookStringHandlerAdapter. The result is the next curried stage, which takes the
        /// channel string.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext arg00)
        {
            FSharpFunc<string, FSharpFunc<JsonNode, Task>> a = CreateChannelJsonHandler(state, arg00);
            return new WebhookStringHandlerAdapter(a);
        }
    }

    /// <summary>
    /// Narrows a handler that takes JsonNode so it can be used where a JsonObject handler is
    /// expected. JsonObject derives from JsonNode, so the argument is passed through unchanged.
    /// </summary>
    [Serializable]
    internal sealed class JsonObjectHandler : FSharpFunc<JsonObject, Task>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<JsonNode, Task> NodeHandler;

        [DebuggerNonUserCode]
        internal JsonObjectHandler(FSharpFunc<JsonNode, Task> nodeHandler)
        {
            this.NodeHandler = nodeHandler;
        }

        public override Task Invoke(JsonObject arg20)
        {
            return NodeHandler.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried adapter. It applies the string key to the inner handler and wraps the resulting
    /// JsonNode handler in JsonObjectHandler. This turns string → JsonNode → Task into string →
    /// JsonObject → Task.
    /// </summary>
    [Serializable]
    internal sealed class KeyedJsonHandler : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<JsonNode, Task>> KeyHandler;

        [DebuggerNonUserCode]
        internal KeyedJsonHandler(FSharpFunc<string, FSharpFunc<JsonNode, Task>> keyHandler)
        {
            this.KeyHandler = keyHandler;
        }

        public override FSharpFunc<JsonObject, Task> Invoke(string arg10)
        {
            FSharpFunc<JsonNode, Task> a = KeyHandler.Invoke(arg10);
            return new JsonObjectHandler(a);
        }
    }

    /// <summary>
    /// Does the same job as HostRouteHandler but adapts through KeyedJsonHandler. FormatsEndpoint
    /// creates a new one for each request that writes a body.
    /// </summary>
    [Serializable]
    internal sealed class ChannelRouteHandler3 : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
    {
        public HostStateModule.HostState state;

        [DebuggerNonUserCode]
        internal ChannelRouteHandler3(HostStateModule.HostState state)
        {
            this.state = state;
        }

        public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext arg00)
        {
            FSharpFunc<string, FSharpFunc<JsonNode, Task>> a = CreateChannelJsonHandler(state, arg00);
            return new KeyedJsonHandler(a);
        }
    }

    /// <summary>
    /// Per-endpoint state for the formats route: the channel name to report and the host state used
    /// for headers and handler creation.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class FormatsEndpoint
    {
        public string defaultChannel;

        public HostStateModule.HostState state;

        public FormatsEndpoint(string defaultChannel, HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        /// <summary>
        /// An FSharpOption None is null, so each ?? chain yields the first key that returns Some.
        /// For example, ?vendorHint=x&amp;filter=y gives vendor Some "x", and ?ext=st gives
        /// extension Some "st".
        /// </summary>
        internal Task Invoke(HttpContext ctx)
        {
            FSharpOption<string> vendor = TryGetQueryValue(ctx, "vendor")
                                          ?? TryGetQueryValue(ctx, "vendorHint")
                                          ?? TryGetQueryValue(ctx, "filter");
            FSharpOption<string> extension = TryGetQueryValue(ctx, "extension")
                                             ?? TryGetQueryValue(ctx, "ext");
            JsonObject body = HostPlcReverse.buildFormatsJson(vendor, extension);
            // For HEAD, headers are set and no body is written. Content-Length is the UTF-8 byte
            // count of the body serialized with HostSerializers.jsonOptions.
            if (HttpMethods.IsHead(ctx.Request.Method))
            {
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.Headers["X-Melronor-Channel"] = new StringValues(defaultChannel);
                SetBuildCommitHeader(state, ctx);
                ctx.Response.ContentLength = Encoding.UTF8.GetByteCount(body.ToJsonString(HostSerializers.jsonOptions));
                return Task.CompletedTask;
            }

            // Any other method goes through ChannelRouteHandler3. InvokeFast applies the context,
            // the default channel and the body to the curried handler in a single call.
            return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(
                new ChannelRouteHandler3(state), ctx, defaultChannel, body);
        }
    }

    /// <summary>
    /// Looks up a single form key. The result is Some of the trimmed value only when the key is
    /// present and not blank. StringValues.ToString joins multiple values with commas, so a
    /// repeated field is returned as one joined string. A field of only spaces gives None.
    /// </summary>
    [Serializable]
    internal sealed class FormFieldLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public IFormCollection form;

        [DebuggerNonUserCode]
        internal FormFieldLookup(IFormCollection form)
        {
            this.form = form;
        }

        public override FSharpOption<string> Invoke(string k)
        {
            if (form.ContainsKey(k))
            {
                StringValues a = form[k];
                string a2 = a.ToString().Trim();
                if (string.IsNullOrWhiteSpace(a2))
                {
                    return FSharpOption<string>.None;
                }

                return FSharpOption<string>.Some(a2);
            }

            return FSharpOption<string>.None;
        }
    }

    /// <summary>
    /// Exposes TryGetFormValue over this form as a function from a list of candidate keys to an
    /// optional value.
    /// </summary>
    [Serializable]
    internal sealed class FormKeysLookup : FSharpFunc<FSharpList<string>, FSharpOption<string>>
    {
        public IFormCollection form;

        [DebuggerNonUserCode]
        internal FormKeysLookup(IFormCollection form)
        {
            this.form = form;
        }

        public override FSharpOption<string> Invoke(FSharpList<string> keys)
        {
            return TryGetFormValue(form, keys);
        }
    }

    /// <summary>
    /// Maps a form value to a boolean, ignoring case. "true", "1", "yes" and "on" give true;
    /// "false", "0", "no" and "off" give false. Any other text, or no value, gives defVal. For
    /// example, "ON" gives true and "maybe" gives defVal.
    /// </summary>
    [Serializable]
    internal sealed class FormBoolLookup : OptimizedClosures.FSharpFunc<FSharpList<string>, bool, bool>
    {
        public IFormCollection form;

        [DebuggerNonUserCode]
        internal FormBoolLookup(IFormCollection form)
        {
            this.form = form;
        }

        public override bool Invoke(FSharpList<string> keys, bool defVal)
        {
            FSharpOption<string> fSharpOption = TryGetFormValue(form, keys);
            if (fSharpOption != null)
            {
                FSharpOption<string> fSharpOption2 = fSharpOption;
                string value = fSharpOption2.Value;
                string a = value.ToLowerInvariant();
                if (string.Equals(a, "true") || string.Equals(a, "1") || string.Equals(a, "yes") ||
                    string.Equals(a, "on"))
                {
                    return true;
                }

                if (string.Equals(a, "false") || string.Equals(a, "0") || string.Equals(a, "no") ||
                    string.Equals(a, "off"))
                {
                    return false;
                }

                return defVal;
            }

            return defVal;
        }
    }

    /// <summary>
    /// Reads an integer from the first matching key and clamps it to [minV, maxV]. Text that
    /// int.TryParse rejects, including values that overflow int, gives defVal, as does a missing
    /// value.
    /// </summary>
    [Serializable]
    internal sealed class FormIntClamp : OptimizedClosures.FSharpFunc<FSharpList<string>, int, int, int, int>
    {
        public IFormCollection form;

        [DebuggerNonUserCode]
        internal FormIntClamp(IFormCollection form)
        {
            this.form = form;
        }

        public override int Invoke(FSharpList<string> keys, int defVal, int minV, int maxV)
        {
            FSharpOption<string> fSharpOption = TryGetFormValue(form, keys);
            if (fSharpOption != null)
            {
                FSharpOption<string> fSharpOption2 = fSharpOption;
                string value = fSharpOption2.Value;
                int num;
                if (int.TryParse(value, out var value2))
                {
                    int num2 = value2;
                    // The upper bound is applied first and the lower bound last, so minV wins when
                    // minV > maxV. With min 1 and max 100: 500 gives 100 and -3 gives 1. With min
                    // 10 and max 5, a value of 7 becomes 5 and then 10.
                    int num3 = ((maxV < num2) ? maxV : num2);
                    num = ((minV >= num3) ? minV : num3);
                    return num;
                }

                return defVal;
            }

            return defVal;
        }
    }

    /// <summary>
    /// Wraps an int → string formatter as its own function value. The index is passed straight to
    /// the wrapped formatter.
    /// </summary>
    [Serializable]
    internal sealed class IndexToLabel : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Formatter;

        [DebuggerNonUserCode]
        internal IndexToLabel(FSharpFunc<int, string> formatter)
        {
            this.Formatter = formatter;
        }

        public override string Invoke(int arg20)
        {
            return Formatter.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried adapter. It applies the first int to the factory and wraps the resulting formatter
    /// in IndexToLabel.
    /// </summary>
    [Serializable]
    internal sealed class LabelFormatterFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> FormatterFactory;

        [DebuggerNonUserCode]
        internal LabelFormatterFactory(FSharpFunc<int, FSharpFunc<int, string>> formatterFactory)
        {
            this.FormatterFactory = formatterFactory;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> a = FormatterFactory.Invoke(arg10);
            return new IndexToLabel(a);
        }
    }

    /// <summary>
    /// An async step that completes at once with the stored result through AsyncActivation.Success.
    /// Ok carries the uploaded files plus the string, boolean and clamped-integer form lookups.
    /// Error carries a (status, code, message) triple.
    /// </summary>
    [Serializable]
    internal sealed class UploadResultContinuation :
        FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>,
            FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>
        >, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
            Tuple<int, string, string>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<
            Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>,
                FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>,
                FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
            Tuple<int, string, string>> value;

        [DebuggerNonUserCode]
        internal UploadResultContinuation(FSharpResult<
            Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>,
                FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>,
                FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
            Tuple<int, string, string>> value)
        {
            this.value = value;
        }

        public override AsyncReturn Invoke(
            AsyncActivation<FSharpResult<
                Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>,
                    FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>,
                    FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
                Tuple<int, string, string>>> ctxt)
        {
            return AsyncActivation<FSharpResult<
                Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>,
                    FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>,
                    FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
                Tuple<int, string, string>>>.Success(ctxt, value);
        }
    }

    /// <summary>
    /// Continuation run after one file's bytes are read. It counts those bytes toward the shared
    /// total and either records a 413 error or appends the file to the shared list.
    /// </summary>
    [Serializable]
    internal sealed class ChunkReceiver : FSharpFunc<byte[], FSharpAsync<Unit>>
    {
        public List<UnifiedPlcIngestor.UploadedPlcFile> uploaded;

        public FSharpRef<long> totalBytes;

        public FSharpRef<FSharpOption<Tuple<int, string, string>>> errOpt;

        public IFormFile File;

        [DebuggerNonUserCode]
        internal ChunkReceiver(List<UnifiedPlcIngestor.UploadedPlcFile> uploaded, FSharpRef<long> totalBytes,
            FSharpRef<FSharpOption<Tuple<int, string, string>>> errOpt, IFormFile file)
        {
            this.uploaded = uploaded;
            this.totalBytes = totalBytes;
            this.errOpt = errOpt;
            this.File = file;
        }

        public override FSharpAsync<Unit> Invoke(byte[] bytes)
        {
            // The actual byte count is added here; the earlier check in FileUploadHandler only
            // used the declared length. The total stays raised even when the limit is exceeded, so
            // later checks also fail.
            totalBytes.contents += bytes.Length;
            if (totalBytes.contents > 104857600L)
            {
                // A file that crosses the limit is not added. The %d format yields "Total uploaded
                // bytes exceed limit (104857600 bytes)."
                errOpt.contents = FSharpOption<Tuple<int, string, string>>.Some(
                    new Tuple<int, string, string>(413, "PLC-E413_PAYLOAD_TOO_LARGE", PrintfModule
                        .PrintFormatToStringThen(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>(
                            "Total uploaded bytes exceed limit (%d bytes).")).Invoke(104857600L)));
                // Zero is an async that completes with unit, so the caller's sequence continues
                // normally.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            // A blank name becomes "upload.bin". Otherwise backslashes become slashes and leading
            // slashes are removed, so \dir\a.plc becomes dir/a.plc.
            string fileName = (string.IsNullOrWhiteSpace(File.FileName)
                ? "upload.bin"
                : File.FileName.Replace('\\', '/').TrimStart('/'));
            UnifiedPlcIngestor.UploadedPlcFile item = new UnifiedPlcIngestor.UploadedPlcFile(fileName, bytes);
            uploaded.Add(item);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }

    /// <summary>
    /// Async bind step: it runs computation, passes the byte array to binder, and continues on
    /// ctxt. This is the same as let! bytes = computation in binder bytes.
    /// </summary>
    [Serializable]
    internal sealed class AsyncBindClosure : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<byte[]> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<byte[], FSharpAsync<Unit>> binder;

        [DebuggerNonUserCode]
        internal AsyncBindClosure(FSharpAsync<byte[]> computation, FSharpFunc<byte[], FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Handles one form file. It skips the file once an error is recorded, checks the declared
    /// size, and otherwise reads the file and hands the bytes to ChunkReceiver. This handler never
    /// changes totalBytes; only ChunkReceiver adds to it.
    /// </summary>
    [Serializable]
    internal sealed class FileUploadHandler : FSharpFunc<IFormFile, FSharpAsync<Unit>>
    {
        public HttpContext ctx;

        public List<UnifiedPlcIngestor.UploadedPlcFile> uploaded;

        public FSharpRef<long> totalBytes;

        public FSharpRef<FSharpOption<Tuple<int, string, string>>> errOpt;

        [DebuggerNonUserCode]
        internal FileUploadHandler(HttpContext ctx, List<UnifiedPlcIngestor.UploadedPlcFile> uploaded, FSharpRef<long> totalBytes,
            FSharpRef<FSharpOption<Tuple<int, string, string>>> errOpt)
        {
            this.ctx = ctx;
            this.uploaded = uploaded;
            this.totalBytes = totalBytes;
            this.errOpt = errOpt;
        }

        public override FSharpAsync<Unit> Invoke(IFormFile file)
        {
            // Null is None here, meaning no error has been recorded yet.
            if (errOpt.contents == null)
            {
                // A negative declared length is rejected, as is any length that would push the
                // total past the limit. For example, a total of 100,000,000 plus a 5,000,000-byte
                // file gives 105,000,000 > 104,857,600, so the request gets a 413 without reading
                // the file.
                if (file.Length < 0 || totalBytes.contents + file.Length > 104857600L)
                {
                    errOpt.contents = FSharpOption<Tuple<int, string, string>>.Some(
                        new Tuple<int, string, string>(413, "PLC-E413_PAYLOAD_TOO_LARGE", PrintfModule
                            .PrintFormatToStringThen(
                                new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>(
                                    "Total uploaded bytes exceed limit (%d bytes).")).Invoke(104857600L)));
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                // Reading is tied to RequestAborted, so a disconnected client cancels the read.
                FSharpAsync<byte[]> computation =
                    FSharpAsync.AwaitTask(ReadUploadBytesAsync(file, ctx.RequestAborted));
                FSharpFunc<byte[], FSharpAsync<Unit>> binder = new ChunkReceiver(uploaded, totalBytes, errOpt, file);
                // MakeAsync wraps the bind in a deferred async. ReadUploadBytesAsync is called
                // here, but its bytes reach ChunkReceiver only when the returned async runs.
                return AsyncPrimitives.MakeAsync(new AsyncBindClosure(computation, binder));
            }

            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }

    [Serializable]
    internal sealed partial class AsyncSuccessAdapterOne : FSharpFunc<AsyncActivation<FSharpResult<
        Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>,
            FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>,
            FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
        Tuple<int, string, string>>>, AsyncReturn>
    {
        /// <summary>
        /// Holds an upload-parsing result of the same shape as UploadResultContinuation.value: the
        /// files and form lookups on Ok, or the (status, code, message) triple on Error.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<
            Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>,
                FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>,
                FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>,
            Tuple<int, string, string>> value;
    }
}
