/*
 * Builds and checks sealed export manifests. seal rejects duplicate families and duplicate file
 * paths, assembles a JSON object of snapshot headers, family ids, per-family reports and artifact
 * entries, then stamps it with a SHA-256 digest of its canonical text. verify repeats the schema
 * and NOT_RUN checks and recomputes that digest, so a change to any other field makes it fail.
 * toBytes gives the indented, LF-terminated UTF-8 form.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Registry;

public static partial class ManifestSealer
{
    internal static System.Text.UTF8Encoding Utf8Encoding => ArtifactCatalog.JsonOptionsHolder.Utf8NoBom;

    internal static System.Text.Json.JsonSerializerOptions jsonOptions => ArtifactCatalog.JsonOptionsHolder.RelaxedJsonOptions;

    internal static System.Text.Json.JsonSerializerOptions RelaxedJsonOptions => ArtifactCatalog.JsonOptionsHolder.IndentedJsonOptions;

    /// <summary>
    /// The setter replaces only MutableJsonOptions; jsonOptions, used by toBytes, keeps the
    /// instance created in the static constructor.
    /// </summary>
    internal static System.Text.Json.JsonSerializerOptions IndentedJsonOptions
    {
        get => ArtifactCatalog.JsonOptionsHolder.MutableJsonOptions;
        set => ArtifactCatalog.JsonOptionsHolder.MutableJsonOptions = value;
    }

    public static System.Text.Json.Nodes.JsonObject fileEntry(string familyId, Abstractions.GeneratedFile file)
    {
        System.Text.Json.Nodes.JsonObject obj = Abstractions.GeneratedFiles.manifestEntry(familyId, file);
        System.Text.Json.Nodes.JsonNodeOptions? nodeOptions = default;
        // Adds canonicalName, the file's FileName, to the entry from manifestEntry, overwriting
        // any canonicalName it already holds.
        obj["canonicalName"] = System.Text.Json.Nodes.JsonValue.Create(file.FileName, nodeOptions);
        return obj;
    }

    public static System.Text.Json.Nodes.JsonObject seal(Abstractions.ExportSnapshot snapshot, Microsoft.FSharp.Collections.FSharpList<Abstractions.ExportFamilyOutput> outputs)
    {
        // This first pass validates everything before any JSON is built, so bad input throws
        // without producing a partial manifest. Comparisons are ordinal, so "Film" and "film"
        // count as different families.
        var seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
        var pathSeen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
        foreach (Abstractions.ExportFamilyOutput output in outputs)
        {
            if (!seen.Add(output.FamilyId))
            {
                throw new System.InvalidOperationException($"EXPORT-E500_MANIFEST_DUPLICATE_FAMILY: {output.FamilyId}");
            }

            foreach (Abstractions.GeneratedFile file in output.Files)
            {
                // The key is prefixed by the family id, so the same RelativePath may appear in two
                // families: "film:out/a.csv" twice in one family throws, while "film:out/a.csv"
                // and "timing:out/a.csv" pass.
                string path = $"{output.FamilyId}:{file.RelativePath}";
                if (!pathSeen.Add(path))
                {
                    throw new System.InvalidOperationException($"EXPORT-E500_MANIFEST_DUPLICATE_PATH: {path}");
                }
            }
        }

        System.Text.Json.Nodes.JsonNodeOptions? nodeOptions = default;
        var root = new System.Text.Json.Nodes.JsonObject(nodeOptions);
        root["schema"] = System.Text.Json.Nodes.JsonValue.Create("melronor-export-manifest/1", nodeOptions);
        root["sourceSha256"] = System.Text.Json.Nodes.JsonValue.Create(snapshot.ExactRequestSha256, nodeOptions);
        root["sourceHash"] = System.Text.Json.Nodes.JsonValue.Create(snapshot.NormalizedSourceHash, nodeOptions);
        root["sourceSha"] = System.Text.Json.Nodes.JsonValue.Create(snapshot.SourceCommitSha, nodeOptions);
        root["buildCommit"] = System.Text.Json.Nodes.JsonValue.Create(snapshot.BuildCommit, nodeOptions);
        root["sealDigest"] = System.Text.Json.Nodes.JsonValue.Create(snapshot.SealDigest, nodeOptions);
        root["documentStem"] = System.Text.Json.Nodes.JsonValue.Create(snapshot.DocumentStem, nodeOptions);
        // Header pairs are set after the fixed fields, so a pair with the same key replaces the
        // earlier value.
        foreach (Tuple<string, string> pair in Abstractions.SnapshotBuilder.projectionHeaderPairs(snapshot, "melronor-export-manifest/1"))
        {
            root[pair.Item1] = System.Text.Json.Nodes.JsonValue.Create(pair.Item2, nodeOptions);
        }

        var families = new System.Text.Json.Nodes.JsonArray(nodeOptions);
        var reports = new System.Text.Json.Nodes.JsonObject(nodeOptions);
        var artifacts = new System.Text.Json.Nodes.JsonArray(nodeOptions);
        foreach (Abstractions.ExportFamilyOutput output in outputs)
        {
            families.Add(System.Text.Json.Nodes.JsonValue.Create(output.FamilyId, nodeOptions));
            // An F# None option is null and fails the type test, so a family without a report gets
            // a JSON null entry; a present report is deep-cloned because a JsonNode can belong to
            // only one parent.
            reports[output.FamilyId] = output.ReportJson is Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> report ? report.Value.DeepClone() : null;
            foreach (Abstractions.GeneratedFile file in output.Files)
            {
                // artifacts is one flat array across all families, in output order and then file
                // order.
                artifacts.Add(fileEntry(output.FamilyId, file));
            }
        }

        root["families"] = families;
        root["reports"] = reports;
        root["artifacts"] = artifacts;
        // These markers are fixed at NOT_RUN here, and verify rejects any other value.
        root["vendorIdeImport"] = System.Text.Json.Nodes.JsonValue.Create("NOT_RUN", nodeOptions);
        root["physicalAcceptance"] = System.Text.Json.Nodes.JsonValue.Create("NOT_RUN", nodeOptions);
        // The digest covers every field set above; canonicalText drops manifestDigest, so adding
        // it afterwards doesn't change what is hashed. The result is "sha256:" plus 64 lowercase
        // hex digits.
        string canonical = canonicalText(root);
        byte[] bytes = Utf8Encoding.GetBytes(canonical);
        string digest = "sha256:" + System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant();
        root["manifestDigest"] = System.Text.Json.Nodes.JsonValue.Create(digest, nodeOptions);
        return root;
    }

    /// <summary>
    /// Returns "" when the key is missing, holds JSON null, or holds a non-string value such as a
    /// number, so callers compare against "" rather than null.
    /// </summary>
    internal static string ReadString(System.Text.Json.Nodes.JsonObject root, string k)
    {
        System.Text.Json.Nodes.JsonNode n = root[k];
        return n is System.Text.Json.Nodes.JsonValue && n.GetValueKind() == System.Text.Json.JsonValueKind.String ? n.GetValue<string>() : "";
    }

    public static Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string> verify(System.Text.Json.Nodes.JsonObject root)
    {
        if (root == null)
        {
            return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewError("manifest is null");
        }

        // Checks run in order and the first failure is returned; string.Equals here is ordinal and
        // case-sensitive.
        if (!string.Equals(ReadString(root, "schema"), "melronor-export-manifest/1"))
        {
            return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewError("unexpected manifest schema: " + ReadString(root, "schema"));
        }

        if (!string.Equals(ReadString(root, "vendorIdeImport"), "NOT_RUN"))
        {
            return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewError("vendorIdeImport must remain NOT_RUN");
        }

        if (!string.Equals(ReadString(root, "physicalAcceptance"), "NOT_RUN"))
        {
            return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewError("physicalAcceptance must remain NOT_RUN");
        }

        string recorded = ReadString(root, "manifestDigest");
        string digest;
        // Recomputes over the same canonical text that seal hashed, which ignores key order and
        // whitespace, so only content changes alter the digest.
        byte[] bytes = Utf8Encoding.GetBytes(canonicalText(root));
        digest = "sha256:" + System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant();
        // A blank or missing digest is reported as missing rather than as a mismatch; the
        // comparison is ordinal, so an uppercase hex digest fails.
        return string.IsNullOrWhiteSpace(recorded)
            ? Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewError("missing manifestDigest")
            : string.Equals(recorded, digest)
            ? Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewOk(null!)
            : Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, string>.NewError(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("manifestDigest mismatch: recorded %s <> computed %s")).Invoke(recorded).Invoke(digest));
    }

    public static byte[] toBytes(System.Text.Json.Nodes.JsonObject root)
    {
        // Writes with jsonOptions (indented, relaxed escaping), turns CRLF line breaks into LF and
        // adds a final newline, so the output is the same whatever the platform's newline; the
        // encoding adds no BOM.
        return Utf8Encoding.GetBytes(root.ToJsonString(jsonOptions).Replace("\r\n", "\n") + "\n");
    }

    /// <summary>
    /// Compact JSON with every object's keys in ordinal order and the top-level manifestDigest
    /// left out, so seal and verify hash the same text whatever the key order.
    /// </summary>
    internal static string canonicalText(System.Text.Json.Nodes.JsonObject root)
    {
        // canonicalNode returns a fresh copy, so removing manifestDigest here leaves the caller's
        // object untouched.
        var canonical = (System.Text.Json.Nodes.JsonObject)canonicalNode(root);
        canonical.Remove("manifestDigest");
        return canonical.ToJsonString();
    }

    /// <summary>
    /// Rebuilds the tree: objects get their keys in ordinal order, arrays keep their element order,
    /// and scalars are deep-cloned because existing nodes already have a parent. Null stays null.
    /// For example, {"b":1,"a":{"d":2,"c":3}} becomes {"a":{"c":3,"d":2},"b":1}.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonNode canonicalNode(System.Text.Json.Nodes.JsonNode node)
    {
        if (node is System.Text.Json.Nodes.JsonObject obj)
        {
            var sorted = new System.Text.Json.Nodes.JsonObject();
            // Ordinal order puts uppercase before lowercase, so "Zeta" sorts before "alpha".
            var keys = Microsoft.FSharp.Collections.ListModule.SortWith<string>(OrdinalStringComparer.Instance, Microsoft.FSharp.Collections.ListModule.Map<System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, string>(KeyOfEntry.Instance, Microsoft.FSharp.Collections.ListModule.OfSeq(obj)));
            foreach (string key in keys)
            {
                sorted[key] = canonicalNode(obj[key]);
            }

            return sorted;
        }

        if (node is System.Text.Json.Nodes.JsonArray array)
        {
            var items = new System.Text.Json.Nodes.JsonArray();
            foreach (System.Text.Json.Nodes.JsonNode item in array)
            {
                items.Add(canonicalNode(item));
            }

            return items;
        }

        return node?.DeepClone();
    }

    [Serializable]
    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();

        internal OrdinalStringComparer()
        {
        }

        public override int Invoke(string left, string right)
        {
            return System.StringComparer.Ordinal.Compare(left, right);
        }
    }

    [Serializable]
    internal sealed class KeyOfEntry : FSharpFunc<System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, string>
    {
        internal static readonly KeyOfEntry Instance = new KeyOfEntry();

        internal KeyOfEntry()
        {
        }

        public override string Invoke(System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode> entry)
        {
            return entry.Key;
        }
    }
}
