using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

// The two HostState members the studio views bundle (buildStudioViewsMetadataNode,
// getOrBuildStudioViewsHtml) calls and no file held (002-start).
public static partial class HostStateModule
{
    public partial class HostState
    {
        /// <summary>Compiled sources by their normalized sha256 hex, for building views later.</summary>
        internal readonly ConcurrentDictionary<string, string> compiledSourcesBySha =
            new ConcurrentDictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Remembers the source under its sha256 (64 lower-case hex digits when srcSha is a
        /// digest, else srcSha as given) and returns that key.
        /// </summary>
        internal string recordCompiledSource(string srcSha, string src)
        {
            FSharpOption<string> hexOpt = tryNormalizeArtifactSha(srcSha);
            string key = hexOpt != null ? hexOpt.Value : (srcSha ?? "").Trim();
            if (!HostPrivacy.isZeroRetentionActive())
            {
                this.compiledSourcesBySha[key] = src;
            }
            return key;
        }

        /// <summary>
        /// The studio views page of a compiled source as (name, kind, sha256, html): the cached
        /// page when its build key matches, else built from the given or recorded source and
        /// stored. The owner builds directly; any other caller builds inside one of the public
        /// execution slots. Errors carry (status, code, message, retryable).
        /// </summary>
        internal FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>> tryGetOrBuildStudioViewsForCaller(string normShaHex, FSharpOption<string> srcOpt, bool isOwner, string peer)
        {
            FSharpOption<Tuple<string, string, string, string>> cached = this.tryReadCachedStudioViewsHtml(normShaHex);
            if (cached != null)
            {
                return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewOk(cached.Value);
            }
            string src = srcOpt != null ? srcOpt.Value : null;
            if (src == null && !this.compiledSourcesBySha.TryGetValue(normShaHex, out src))
            {
                return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewError(
                    Tuple.Create(404, "HOST-E404_ARTIFACT_NOT_FOUND", $"Artifact 'ds_studio_views.html' for sourceSha256 '{normShaHex}' not found in host cache.", false));
            }
            var builder = new StudioViewsHtmlBuilder { @this = this, src = src };
            string html;
            if (isOwner)
            {
                html = builder.Invoke();
            }
            else
            {
                PublicSlotResult slot = this.publicExecutions.TryEnter(peer);
                if (!slot.IsSlotAdmitted)
                {
                    return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewError(
                        Tuple.Create(429, "HOST-E429_PUBLIC_EXECUTION_BUSY", this.publicBusyMessage(slot), true));
                }
                Task<string> run = Task.Run(new Func<string>(builder.Invoke));
                run.ContinueWith(new Action<Task<string>>(new PublicExecutionExitHandler { @this = this, peerKey = peer }.Invoke));
                html = run.GetAwaiter().GetResult();
            }
            string sha = HostSerializers.computeSha256Hex(html);
            this.persistStudioViewsHtml(normShaHex, html, sha);
            return FSharpResult<Tuple<string, string, string, string>, Tuple<int, string, string, bool>>.NewOk(
                new Tuple<string, string, string, string>("ds_studio_views.html", "hmi", sha, html));
        }
    }
}
