using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor;

namespace Melronor.Host
{
    // The halves of HostProgram closures whose other piece holds only the fields or only the
    // Invoke, and the origin check of the local agent and public routes (002-start).
    public static partial class HostProgram
    {
        internal sealed partial class ChannelStateHandler
        {
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal ChannelStateHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }
        }

        internal sealed partial class CurriedStringFunction2
        {
            public override FSharpFunc<string, string> Invoke(string value) => new ForwardStringFunction(Inner.Invoke(value));
        }

        internal sealed partial class CurriedStringFunction3
        {
            public override FSharpFunc<string, string> Invoke(string value) => new ChainedStringFunction(FirstStage.Invoke(value));
        }

        internal sealed partial class CompletedResult
        {
            public override AsyncReturn Invoke(AsyncActivation<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>> ctxt) =>
                AsyncActivation<FSharpResult<Tuple<List<UploadedPlcFile>, FSharpFunc<FSharpList<string>, FSharpOption<string>>, FSharpFunc<FSharpList<string>, FSharpFunc<bool, bool>>, FSharpFunc<FSharpList<string>, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, int>>>>>, Tuple<int, string, string>>>.Success(ctxt, value);
        }

        /// <summary>The MCP endpoint of one channel: JSON-RPC over POST, answered by ServeMcpPost.</summary>
        internal sealed partial class ChannelRouteClosure
        {
            public override Task Invoke(HttpContext ctx) => ServeMcpPost(state, ch, ctx);
        }

        /// <summary>
        /// Whether a browser Origin may call: the public origin, one of the explicitly configured
        /// origins, or a loopback/own-domain host (as the production API allows). Compared without
        /// case and without a trailing slash.
        /// </summary>
        internal static bool IsAllowedOrigin(string publicOrigin, FSharpList<string> explicitOrigins, string origin)
        {
            string norm = (origin ?? "").Trim().TrimEnd('/');
            if (norm.Length == 0) return false;
            if (string.Equals(norm, (publicOrigin ?? "").Trim().TrimEnd('/'), StringComparison.OrdinalIgnoreCase)) return true;
            if (ListModule.Exists(new ExplicitOriginPredicate(norm), ListModule.Map(TrimmedOrigin.Instance, explicitOrigins))) return true;
            return Uri.TryCreate(norm, UriKind.Absolute, out Uri uri) && HostProduction.isAllowedCorsOriginHost(uri.Host);
        }

        internal sealed class TrimmedOrigin : FSharpFunc<string, string>
        {
            internal static readonly TrimmedOrigin Instance = new TrimmedOrigin();
            public override string Invoke(string o) => (o ?? "").Trim().TrimEnd('/');
        }
    }
}
