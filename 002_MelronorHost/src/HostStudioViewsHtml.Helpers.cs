using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Melronor.Host;

public static partial class HostStudioViewsHtml
{
    /// <summary>Path of a studio UI file: ui/ under the repository, else ui/ beside the application.</summary>
    internal static string resolveUiAssetPath(string repoRoot, string relative)
    {
        string inRepo = Path.Combine(repoRoot, "ui", relative);
        if (File.Exists(inRepo)) return inRepo;
        return Path.Combine(AppContext.BaseDirectory, "ui", relative);
    }

    /// <summary>The UTF-8 text of a studio UI file; a missing file stops the bundle with its name.</summary>
    internal static string lrx(string repoRoot, string relative)
    {
        string path = resolveUiAssetPath(repoRoot, relative);
        if (!File.Exists(path)) throw new FileNotFoundException("Studio UI file is missing: ui/" + relative, path);
        return File.ReadAllText(path, Encoding.UTF8);
    }

    /// <summary>UTF-8 text gzip-compressed and Base64-encoded.</summary>
    internal static string compressGzipBase64(string text)
    {
        using var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionLevel.Optimal, leaveOpen: true))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            gzip.Write(bytes, 0, bytes.Length);
        }
        return Convert.ToBase64String(output.ToArray());
    }

    /// <summary>Text for an HTML text position.</summary>
    internal static string lsa(string text) => HostSeo.htmlEnc(text);
}

public static partial class StudioScadaSvg
{
    internal static JsonArray arr<T>(IEnumerable<T> items) where T : JsonNode => new JsonArray(items.Select(item => (JsonNode)item).ToArray());
}
