/*
 * Serves the UI's index page from the repository root and defines an exception that carries an
 * integer status, a code and an optional reason code along with its message.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostWorkbench
{
    internal sealed partial class IndexPageHandler
    {
        internal Task Invoke(HttpContext ctx)
        {
            // The page path is relative to repoRoot, and serveAsset writes the response.
            return HostWorkbench.serveAsset(repoRoot, "ui/index.html", ctx);
        }
    }

    [Serializable]
    internal class InputError : Exception
    {
        internal int status;
        internal FSharpOption<string> reasonCode;
        internal string code;

        internal InputError(int status, string code, string message, FSharpOption<string> reasonCode) : base(message)
        {
            this.status = status;
            this.code = code;
            this.reasonCode = reasonCode;
        }
    }
}
