/*
 * Turns a parsed multipart form into an F# async result for PLC ingestion. The result is either a
 * payload of uploaded files plus form-value lookup functions, or an error triple of status code,
 * error code and message. The upload handler picks the outcome from its captured state: a recorded
 * error, the collected file list, or pasted source text in the form. The small wrapper classes let
 * that choice run as the continuation of an earlier unit-returning async step. The form handler
 * keeps the HttpContext the form belongs to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ingestion;
using UploadPayload = System.Tuple<System.Collections.Generic.List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpOption<string>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<bool, bool>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, int>>>>>;
using UploadResult = Microsoft.FSharp.Core.FSharpResult<System.Tuple<System.Collections.Generic.List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpOption<string>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<bool, bool>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, int>>>>>, System.Tuple<int, string, string>>;

namespace Melronor.Host;

public static partial class HostProgram
{
    internal sealed partial class MultipartUploadHandler : FSharpFunc<Unit, FSharpAsync<UploadResult>>
    {
        /// <summary>
        /// Checks three cases in a fixed order and stops at the first that applies. A recorded
        /// error wins even when files were collected, and pasted text is used only when no file
        /// arrived.
        /// </summary>
        public override FSharpAsync<UploadResult> Invoke(Unit unitVar)
        {
            // errOpt is a reference cell, so reading contents here sees whatever was stored before
            // this call; a null option means no error.
            FSharpOption<Tuple<int, string, string>> pendingError = errOpt.contents;
            UploadResult result;
            if (pendingError != null)
            {
                result = UploadResult.NewError(pendingError.Value);
                return AsyncPrimitives.MakeAsync<UploadResult>(new AsyncSuccessAdapterOne(result));
            }

            if (uploaded.Count != 0)
            {
                // The payload pairs the files with formStr, formBool and formInt, curried lookups
                // that each take a list of form keys first.
                result = UploadResult.NewOk(new UploadPayload(uploaded, formStr, formBool, formInt));
                return AsyncPrimitives.MakeAsync<UploadResult>(new AsyncSuccessAdapterFour(result));
            }

            // contentText fallback
            var tc = TryGetFormValue(form,
                FSharpList<string>.Cons("contentText",
                    FSharpList<string>.Cons("plcSource",
                        FSharpList<string>.Cons("source", FSharpList<string>.Empty))));
            if (tc != null)
            {
                // Falls back to plc_input.xgwx when neither fileName nor filename is present.
                // Path.GetFileName then drops any directory part, so 'dir/a.xgwx' becomes
                // 'a.xgwx'.
                var name = Operators.DefaultArg(
                    TryGetFormValue(form,
                        FSharpList<string>.Cons("fileName",
                            FSharpList<string>.Cons("filename", FSharpList<string>.Empty))),
                    "plc_input.xgwx");
                // The text is stored as UTF-8 bytes so it reaches the ingestor in the same shape
                // as an uploaded file.
                var bytes = Encoding.UTF8.GetBytes(tc.Value);
                var up = new UnifiedPlcIngestor.UploadedPlcFile(Path.GetFileName(name), bytes);
                // The list was empty on this path, so the Ok result carries exactly this one
                // entry.
                uploaded.Add(up);
                result = UploadResult.NewOk(new UploadPayload(uploaded, formStr, formBool, formInt));
                return AsyncPrimitives.MakeAsync<UploadResult>(new AsyncSuccessAdapterTwo(result));
            }

            // Reached only when there is no error, no file and no text under contentText,
            // plcSource or source.
            result = UploadResult.NewError(new Tuple<int, string, string>(400, "PLC-E400_NO_FILES", "Multipart upload must contain at least one PLC file or 'contentText'."));
            return AsyncPrimitives.MakeAsync<UploadResult>(new AsyncSuccessAdapterThree(result));
        }
    }

    [Serializable]
    internal sealed class ComputationWrapper : FSharpFunc<Unit, FSharpAsync<UploadResult>>
    {
        public FSharpAsync<UploadResult> computation2;

        internal ComputationWrapper(FSharpAsync<UploadResult> computation2)
        {
            this.computation2 = computation2;
        }

        /// <summary>
        /// Ignores its argument and hands back the same stored computation on every call.
        /// </summary>
        public override FSharpAsync<UploadResult> Invoke(Unit unitVar0)
        {
            return computation2;
        }
    }

    [Serializable]
    internal sealed class SequencedAsyncStep : FSharpFunc<AsyncActivation<UploadResult>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation1;
        public FSharpFunc<Unit, FSharpAsync<UploadResult>> part2;

        internal SequencedAsyncStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<UploadResult>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        /// <summary>
        /// Runs computation1 in the given activation and, once it completes, calls part2 to obtain
        /// the result computation, so part2 never starts before computation1 finishes.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<UploadResult> ctxt)
        {
            return AsyncPrimitives.Bind<UploadResult, Unit>(ctxt, computation1, part2);
        }
    }

    [Serializable]
    internal sealed partial class FormCollectionHandler : FSharpFunc<IFormCollection, FSharpAsync<UploadResult>>
    {
        /// <summary>
        /// Request context kept for when the form collection is handled.
        /// </summary>
        public HttpContext ctx;

        internal FormCollectionHandler(HttpContext ctx)
        {
            this.ctx = ctx;
        }
    }
}
