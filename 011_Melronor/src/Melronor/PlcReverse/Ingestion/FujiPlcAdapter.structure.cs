/*
 * Builds the Fuji async entry point from small function objects and exposes it through
 * IPlcAdapter. parseProjectAsync wraps a ParseProjectAsyncFunc in a delayed async. When that async
 * is started, it runs parseProject on a thread-pool Task through ParseProjectInvoker and awaits
 * the task, so the caller's thread is not blocked. Each object captures the path string it was
 * built with. FujiAdapter reports the vendor name "Fuji" and routes ParseAsync to the same path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class FujiPlcAdapter
    {
        internal sealed class ParseProjectAsyncFunc : FSharpFunc<Unit, FSharpAsync<FSharpResult<LsplcParseResult, string>>>
        {
            public string path;

            internal ParseProjectAsyncFunc(string path)
            {
                this.path = path;
            }

            /// <summary>
            /// Each start of the delayed async starts a new Task, so running the same async twice
            /// parses the path twice.
            /// </summary>
            public override FSharpAsync<FSharpResult<LsplcParseResult, string>> Invoke(Unit unitVar) =>
                FSharpAsync.AwaitTask(Task.Run(
                    new Func<FSharpResult<LsplcParseResult, string>>(new ParseProjectInvoker(path).Invoke)));
        }

        internal sealed class ParseProjectInvoker
        {
            public string path;

            public ParseProjectInvoker(string path)
            {
                this.path = path;
            }

            internal FSharpResult<LsplcParseResult, string> Invoke()
            {
                return FujiPlcAdapter.parseProject(path);
            }
        }

        internal sealed class DirectoryExistsPredicate : FSharpFunc<string, bool>
        {
            internal DirectoryExistsPredicate()
            {
            }

            public override bool Invoke(string path)
            {
                return Directory.Exists(path);
            }

            /// <summary>
            /// One shared instance is enough because the predicate holds no state.
            /// </summary>
            internal static readonly DirectoryExistsPredicate Instance = new();
        }

        internal sealed class FujiAdapter : IPlcAdapter
        {
            string IPlcAdapter.Vendor => "Fuji";

            /// <summary>
            /// The empty entry matches paths that have no extension at all.
            /// </summary>
            string[] IPlcAdapter.SupportedExtensions => new string[] { "", ".prj" };

            FSharpAsync<FSharpResult<LsplcParseResult, string>> IPlcAdapter.ParseAsync(string path) =>
                FujiPlcAdapter.parseProjectAsync(path);
        }
    }
}
