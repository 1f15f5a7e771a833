/*
 * Holds ready-made F# Result values and passes them to the F# async machinery, and defines a
 * closure class that captures the form data and helpers for a multipart upload step. Each of the
 * four adapter classes stores one Result. Its Ok case carries the uploaded PLC file list plus
 * three curried form-reading functions, and its Error case carries an int and two strings. When an
 * adapter is invoked with an AsyncActivation, it hands that stored value straight to Success, so
 * the async step finishes without awaiting anything. MultipartUploadHandler is typed as a function
 * from unit to an async of that same Result, and its constructor captures the form, the three
 * readers, the shared upload list and a mutable error cell.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ingestion;

namespace Melronor.Host;

public static partial class HostProgram
{
    internal sealed partial class AsyncSuccessAdapterOne : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>, AsyncReturn>
    {
        /// <summary>
        /// The debugger steps over this constructor. The Result passed in is kept as is and becomes
        /// the value every later Invoke delivers.
        /// </summary>
        [DebuggerNonUserCode()]
        internal AsyncSuccessAdapterOne(FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value)
        {
            // Nothing else assigns this value, so invoking the adapter more than once yields the
            // same Result each time, whether Ok or Error.
            this.value = value;
        }

        /// <summary>
        /// The F# async runtime calls Invoke with the activation of the running computation.
        /// Success passes value to that activation's success continuation, so the async completes
        /// at once with the stored Result instead of running further work.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> ctxt)
            => AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>.Success(ctxt, value);
    }

    /// <summary>
    /// Behaves exactly like AsyncSuccessAdapterOne: a function value that completes an async step
    /// with a Result fixed at construction. It is marked Serializable.
    /// </summary>
    [Serializable]
    internal sealed class AsyncSuccessAdapterTwo : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>, AsyncReturn>
    {
        /// <summary>
        /// This field is public but hidden from the debugger's variable views. It holds either Ok
        /// with the upload list and three readers, or Error with an int and two strings.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value;

        /// <summary>
        /// The debugger skips this constructor. It only records the Result that Invoke returns
        /// later.
        /// </summary>
        [DebuggerNonUserCode()]
        internal AsyncSuccessAdapterTwo(FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value)
        {
            this.value = value;
        }

        /// <summary>
        /// Delivers the stored Result through the activation's success continuation. No Error case
        /// is turned into an exception here: an Error value also travels down the success path.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> ctxt)
            => AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>.Success(ctxt, value);
    }

    /// <summary>
    /// A third adapter with the same shape and behaviour as the two above.
    /// </summary>
    [Serializable]
    internal sealed class AsyncSuccessAdapterThree : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>, AsyncReturn>
    {
        /// <summary>
        /// Holds the Result that Invoke returns, in the same form as the other adapters' fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value;

        [DebuggerNonUserCode()]
        internal AsyncSuccessAdapterThree(FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value)
        {
            this.value = value;
        }

        /// <summary>
        /// Completes the async immediately with the stored Result, exactly as the other adapters
        /// do.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> ctxt)
            => AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>.Success(ctxt, value);
    }

    /// <summary>
    /// A fourth adapter, identical in behaviour. It completes an async step with the Result it was
    /// built with.
    /// </summary>
    [Serializable]
    internal sealed class AsyncSuccessAdapterFour : FSharpFunc<AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value;

        [DebuggerNonUserCode()]
        internal AsyncSuccessAdapterFour(FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>> value)
        {
            this.value = value;
        }

        /// <summary>
        /// Passes the stored value to Success on the given activation and returns that call's
        /// AsyncReturn.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> ctxt)
            => AsyncActivation<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>.Success(ctxt, value);
    }

    [Serializable]
    internal sealed partial class MultipartUploadHandler : FSharpFunc<Unit, FSharpAsync<FSharpResult<Tuple<List<UnifiedPlcIngestor.UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>>
    {
        /// <summary>
        /// The request's parsed multipart form collection, kept so the handler's body can read its
        /// fields and files.
        /// </summary>
        public IFormCollection form;

        /// <summary>
        /// Maps a list of strings to an F# option of string, so a missing result is None rather
        /// than null. The same function object becomes the second element of an Ok result.
        /// </summary>
        public FSharpFunc<FSharpList<string>, FSharpOption<string>> formStr;

        /// <summary>
        /// Curried function: it takes a string list, then a bool, and yields a bool. Both arguments
        /// can be applied one at a time as FSharpFunc invocations.
        /// </summary>
        public FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>> formBool;

        /// <summary>
        /// Curried function over a string list and three ints that yields an int. Partial
        /// application returns nested FSharpFunc values, one per remaining int.
        /// </summary>
        public FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>> formInt;

        /// <summary>
        /// The List reference is shared with whoever built the handler, so files added here are
        /// visible there as well. It also becomes the first element of an Ok result.
        /// </summary>
        public List<UnifiedPlcIngestor.UploadedPlcFile> uploaded;

        /// <summary>
        /// A mutable F# ref cell shared by reference: storing Some (int, string, string) in it is
        /// seen by every holder of the same cell. Its triple has the same shape as the Error case
        /// of the Result.
        /// </summary>
        public FSharpRef<FSharpOption<Tuple<int, string, string>>> errOpt;

        /// <summary>
        /// The debugger skips this constructor. It stores all six captures exactly as given, with
        /// no null or validity checks.
        /// </summary>
        [DebuggerNonUserCode()]
        internal MultipartUploadHandler(IFormCollection form, FSharpFunc<FSharpList<string>, FSharpOption<string>> formStr, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>> formBool, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>> formInt, List<UnifiedPlcIngestor.UploadedPlcFile> uploaded, FSharpRef<FSharpOption<Tuple<int, string, string>>> errOpt)
        {
            this.form = form;
            this.formStr = formStr;
            this.formBool = formBool;
            this.formInt = formInt;
            // Only the reference is copied, not the list's items, so later additions to the
            // caller's list show up here too.
            this.uploaded = uploaded;
            // The ref cell itself is stored rather than its current contents, so a later
            // assignment through either reference updates the one shared value.
            this.errOpt = errOpt;
        }
    }
}
