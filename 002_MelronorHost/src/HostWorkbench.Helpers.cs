using System;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Aas;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostWorkbench
{
    /// <summary>Rejects a malformed workbench request as 400 STUDIO_INPUT_INVALID; typed so it can stand in any expression.</summary>
    internal static T invalid<T>(string message)
    {
        throw new InputError(400, "STUDIO_INPUT_INVALID", message, null);
    }

    /// <summary>Optional scanPeriodMs setting: 1..60000 ms, 10 ms when absent.</summary>
    internal static int readOptionalScanPeriodMs(JsonObject settings)
        => readOptionalIntRangeSetting(settings, "scanPeriodMs", 1, 60000, 10);

    /// <summary>A trimmed string property; absent, non-string or blank gives None.</summary>
    internal static FSharpOption<string> ReadOptionalTrimmedString(JsonObject o, string key)
    {
        if (o[key] is JsonValue v && v.TryGetValue<string>(out string s) && !string.IsNullOrWhiteSpace(s))
            return FSharpOption<string>.Some(s.Trim());
        return null;
    }

    /// <summary>Loopback, including an IPv4 loopback carried as an IPv4-mapped IPv6 address.</summary>
    internal static bool addressIsLoopback(IPAddress ip)
    {
        if (ip == null) return false;
        return IPAddress.IsLoopback(ip) || (ip.IsIPv4MappedToIPv6 && IPAddress.IsLoopback(ip.MapToIPv4()));
    }

    /// <summary>Serves one file under the repository's allowed asset roots; HTML goes out rewritten by prepareAssetResponse, anything missing is 404.</summary>
    internal static Task serveAsset(string repoRoot, string relative, HttpContext ctx)
    {
        FSharpOption<string> path = assetPath(repoRoot, relative);
        if (path == null)
        {
            ctx.Response.StatusCode = 404;
            return Task.CompletedTask;
        }
        FSharpOption<string> html = prepareAssetResponse(path.Value, ctx);
        return html != null ? ctx.Response.WriteAsync(html.Value) : ctx.Response.SendFileAsync(path.Value);
    }

    /// <summary>The exported file of one artifactExport call, with its content as base64.</summary>
    internal static JsonNode BuildArtifactExportJson(string source, int scanPeriodMs, FSharpResult<StudioArtifactExportResult, Tuple<string, string>> exportResult, Unit unitVar)
    {
        StudioArtifactExportResult file = exportResult.ResultValue;
        return BuildJsonObject(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode>("status", JsonValue.Create("OK")),
            Tuple.Create<string, JsonNode>("format", JsonValue.Create(file.Format)),
            Tuple.Create<string, JsonNode>("fileName", JsonValue.Create(file.FileName)),
            Tuple.Create<string, JsonNode>("mimeType", JsonValue.Create(file.MimeType)),
            Tuple.Create<string, JsonNode>("sha256", JsonValue.Create(file.Sha256)),
            Tuple.Create<string, JsonNode>("sizeBytes", JsonValue.Create(file.Bytes.Length)),
            Tuple.Create<string, JsonNode>("scanPeriodMs", JsonValue.Create(scanPeriodMs)),
            Tuple.Create<string, JsonNode>("sourceSha256", JsonValue.Create(HostSerializers.computeSha256Hex(source ?? ""))),
            Tuple.Create<string, JsonNode>("contentBase64", JsonValue.Create(Convert.ToBase64String(file.Bytes)))
        }));
    }

    internal sealed partial class CapabilitiesHandler
    {
        public string repoRoot;
        public FSharpOption<string> buildCommit;

        internal CapabilitiesHandler(string repoRoot, FSharpOption<string> buildCommit)
        {
            this.repoRoot = repoRoot;
            this.buildCommit = buildCommit;
        }
    }

    internal sealed partial class RootedSessionRequestHandler
    {
        public string repoRoot;
        public TimeSpan virtualIdleTtl;
        public object virtualGate;
        public System.Collections.Generic.Dictionary<string, VirtualSessionEntry> virtualSessions;
        public System.Collections.Generic.List<string> virtualOrder;
        public System.Collections.Generic.Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
        public System.Collections.Generic.List<string> virtualReceiptOrder;
    }
}

public static partial class HostWorkbench
{
    /// <summary>One virtual-kit session in the workbench table: the session, the principal that started it, and when it was last used (for the idle TTL).</summary>
    internal sealed class VirtualSessionEntry
    {
        internal Melronor.Runtime.DsRealControlRuntime.RealControlSession Session;
        internal string Principal;
        internal DateTime LastUsedUtc;

        internal VirtualSessionEntry(Melronor.Runtime.DsRealControlRuntime.RealControlSession session, string principal, DateTime lastUsedUtc)
        {
            Session = session;
            Principal = principal;
            LastUsedUtc = lastUsedUtc;
        }
    }
}

public static partial class HostWorkbench
{
    static FSharpList<FSharpList<string>> Dirs(params string[] dirs) => ListModule.OfSeq(System.Linq.Enumerable.Select(dirs, d => FSharpList<string>.Cons(d, FSharpList<string>.Empty)));

    /// <summary>A .ds2 sample under samples/ or examples/ of the repository.</summary>
    internal static FSharpResult<string, string> tryReadAllowedSampleDs2(string repoRoot, string rel) => tryReadAllowedDs2UnderSubDirs(Dirs("samples", "examples"), repoRoot, rel);

    /// <summary>A .ds2 SCADA document under examples/ or docs/ of the repository.</summary>
    internal static FSharpResult<string, string> tryReadAllowedScadaDocDs2(string repoRoot, string rel) => tryReadAllowedDs2UnderSubDirs(Dirs("examples", "docs"), repoRoot, rel);
}

public static partial class HostWorkbench
{
    /// <summary>
    /// Copies the read-only repository folders an isolated probe host reads (examples, grammar,
    /// docs) into its temporary root; folders that are absent are skipped, and links are not
    /// followed.
    /// </summary>
    internal static void copyProbeAssets(string repoRoot, string tempRoot)
    {
        foreach (string folder in new[] { "examples", "grammar", "docs" })
        {
            var source = new System.IO.DirectoryInfo(System.IO.Path.Combine(repoRoot, folder));
            if (!source.Exists || source.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint)) continue;
            CopyTree(source, System.IO.Path.Combine(tempRoot, folder));
        }

        static void CopyTree(System.IO.DirectoryInfo dir, string target)
        {
            System.IO.Directory.CreateDirectory(target);
            foreach (System.IO.FileInfo file in dir.GetFiles())
                if (!file.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint))
                    file.CopyTo(System.IO.Path.Combine(target, file.Name), false);
            foreach (System.IO.DirectoryInfo sub in dir.GetDirectories())
                if (!sub.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint))
                    CopyTree(sub, System.IO.Path.Combine(target, sub.Name));
        }
    }
}
