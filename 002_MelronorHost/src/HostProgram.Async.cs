using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using UploadOutcome = Microsoft.FSharp.Core.FSharpResult<
    System.Tuple<
        System.Collections.Generic.List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>,
        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpOption<string>>,
        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<bool, bool>>,
        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, int>>>>>,
    System.Tuple<int, string, string>>;
using ProxyResult = Microsoft.FSharp.Core.FSharpResult<System.Tuple<int, string, string>, System.Tuple<int, string, string>>;

namespace Melronor.Host
{
    // The async steps and bounded readers of the PLC upload, request body and LLM proxy paths
    // (HostProgram.25-28, Program.9) that no file held (002-start).
    public static partial class HostProgram
    {
        internal sealed partial class AsyncBindUnit
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal AsyncBindUnit(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }
        }

        internal sealed partial class JsonObjectHandler2
        {
            public override Task Invoke(JsonObject value) => this.Handler.Invoke(value);
        }

        /// <summary>Runs the upload parse, then hands its outcome to the conversion.</summary>
        internal sealed class BindIngestOutcome : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<UploadOutcome> computation;
            public FSharpFunc<UploadOutcome, FSharpAsync<Unit>> binder;

            internal BindIngestOutcome(FSharpAsync<UploadOutcome> computation, FSharpFunc<UploadOutcome, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) =>
                AsyncPrimitives.Bind<Unit, UploadOutcome>(ctxt, this.computation, this.binder);
        }

        /// <summary>The uploaded-files outcome of a form request, converted and answered.</summary>
        internal sealed class PlcIngestOutcomeHandler : FSharpFunc<UploadOutcome, FSharpAsync<Unit>>
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public HttpContext ctx;

            internal PlcIngestOutcomeHandler(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.ctx = ctx;
            }

            public override FSharpAsync<Unit> Invoke(UploadOutcome outcome) =>
                RunUploadedConversionAsync(defaultChannel, state, ctx, outcome, null);
        }

        /// <summary>
        /// A failed upload parse as an Error outcome: an oversized body is 413
        /// PLC-E413_PAYLOAD_TOO_LARGE, any other failure 400 PLC-E400_INVALID_UPLOAD.
        /// </summary>
        internal static FSharpAsync<UploadOutcome> UploadExceptionToResult(Exception ex)
        {
            bool tooLarge = ex is BadHttpRequestException bad && bad.StatusCode == 413;
            UploadOutcome outcome = UploadOutcome.NewError(tooLarge
                ? Tuple.Create(413, "PLC-E413_PAYLOAD_TOO_LARGE", ex.Message)
                : Tuple.Create(400, "PLC-E400_INVALID_UPLOAD", ex.Message));
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(outcome);
        }

        /// <summary>
        /// The text of a stream, read to its end; more than maxChars characters gives an Error
        /// naming the limit.
        /// </summary>
        internal static async Task<FSharpResult<string, string>> ReadLimitedTextAsync(Stream stream, int maxChars, CancellationToken ct)
        {
            using var reader = new StreamReader(stream, new UTF8Encoding(false), true, 8192, leaveOpen: true);
            var sb = new StringBuilder();
            char[] buffer = new char[8192];
            int read;
            while ((read = await reader.ReadAsync(buffer.AsMemory(0, buffer.Length), ct)) > 0)
            {
                if (sb.Length + read > maxChars)
                {
                    return FSharpResult<string, string>.NewError($"Payload exceeds maximum limit ({maxChars} characters).");
                }
                sb.Append(buffer, 0, read);
            }
            return FSharpResult<string, string>.NewOk(sb.ToString());
        }

        /// <summary>The request body as text, at most maxChars characters.</summary>
        internal static Task<FSharpResult<string, string>> ReadRequestTextAsync(HttpContext ctx, int maxChars, CancellationToken ct) =>
            ReadLimitedTextAsync(ctx.Request.Body, maxChars, ct);

        /// <summary>The raw request body as bytes.</summary>
        internal static async Task<byte[]> ReadRequestBytesAsync(HttpContext ctx)
        {
            using var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms, ctx.RequestAborted);
            return ms.ToArray();
        }

        /// <summary>The bytes of one uploaded form file.</summary>
        internal static async Task<byte[]> ReadUploadBytesAsync(IFormFile file, CancellationToken ct)
        {
            using var stream = file.OpenReadStream();
            using var ms = new MemoryStream();
            await stream.CopyToAsync(ms, ct);
            return ms.ToArray();
        }

        /// <summary>
        /// A failed LLM proxy call as an Error result: a cancelled or timed-out call is 504
        /// LOCAL_AGENT_LLM_TIMEOUT, any other failure 502 LOCAL_AGENT_LLM_UPSTREAM_UNAVAILABLE.
        /// </summary>
        internal static FSharpAsync<ProxyResult> MapLlmProxyException(CancellationToken ct, Exception ex)
        {
            ProxyResult result = ex is OperationCanceledException || ct.IsCancellationRequested
                ? ProxyResult.NewError(Tuple.Create(504, "LOCAL_AGENT_LLM_TIMEOUT", "The local LLM upstream did not answer in time."))
                : ProxyResult.NewError(Tuple.Create(502, "LOCAL_AGENT_LLM_UPSTREAM_UNAVAILABLE", ex.Message));
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(result);
        }
    }
}
