/*
 * Reads `.ds2` sample files for the host, and provides JSON helpers for checking request
 * parameters and building error replies. A caller's relative path goes through
 * tryReadAllowedDs2UnderSubDirs, which rejects malformed segments, and then through
 * ReadSampleFile. ReadSampleFile resolves the path against the allowed sample directories and
 * refuses reparse points before it reads the text. On the JSON side, ValidateParams picks the
 * permitted field names for a method, and closedFields rejects any unknown or repeated property.
 * The serializer options and the UTF-8 encoding are shared with JsonConfig, so setting one of the
 * Active properties changes it for every other user of that configuration.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serialization;

namespace Melronor.Host;

public static partial class HostWorkbench
{
    internal static JsonSerializerOptions options => JsonConfig.CamelCaseOptions;

    /// <summary>
    /// The setter replaces JsonConfig.DefaultOptions itself, so the new options apply everywhere
    /// that configuration is read, not just in this class.
    /// </summary>
    internal static JsonSerializerOptions ActiveJsonOptions
    {
        get => JsonConfig.DefaultOptions;
        set => JsonConfig.DefaultOptions = value;
    }

    internal static JsonSerializerOptions pageOptions => JsonConfig.BoundedOptions;

    /// <summary>
    /// Like ActiveJsonOptions, the setter writes through to the shared JsonConfig.ReaderOptions.
    /// </summary>
    internal static JsonSerializerOptions ActivePageJsonOptions
    {
        get => JsonConfig.ReaderOptions;
        set => JsonConfig.ReaderOptions = value;
    }

    internal static UTF8Encoding Utf8Encoding => JsonConfig.StrictUtf8;

    /// <summary>
    /// A separator is appended to the directory before the prefix test so that a sibling directory
    /// does not match. For example, with dirFull "C:\repo\samples", the target
    /// "C:\repo\samples2\a.ds2" fails because the prefix tested is "C:\repo\samples\". The
    /// comparison ignores case.
    /// </summary>
    internal static bool IsWithinDirectory(string sep, string dirFull, string targetFull) => targetFull.StartsWith(dirFull.EndsWith(sep, StringComparison.Ordinal) ? dirFull : dirFull + sep, StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Walks from dirPath up through its parents and reports true as soon as one is missing or is a
    /// reparse point such as a symlink or junction. The walk stops, returning false, on a null or
    /// empty path, on reaching rootFull, or once the path is shorter than rootFull. The root
    /// directory itself is never tested.
    /// </summary>
    internal static bool IsUnsafeDirectoryChain(string rootFull, string? dirPath)
    {
        while (true)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                return false;
            }

            // Trailing separators are trimmed so that "C:\repo\" compares equal to the trimmed
            // root "C:\repo".
            var item = dirPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.Equals(item, rootFull, StringComparison.OrdinalIgnoreCase) || item.Length < rootFull.Length)
            {
                return false;
            }

            if (!Directory.Exists(item) || File.GetAttributes(item).HasFlag(FileAttributes.ReparsePoint))
            {
                return true;
            }

            dirPath = Path.GetDirectoryName(item);
        }
    }

    /// <summary>
    /// Treats the target as unsafe if the file itself is a reparse point, or if any directory
    /// between it and rootFull is missing or a reparse point. An IOException or
    /// UnauthorizedAccessException while reading attributes also counts as unsafe. Any other
    /// exception propagates.
    /// </summary>
    internal static bool IsUnsafeTarget(string rootFull, string targetPath)
    {
        try
        {
            var attrs = File.GetAttributes(targetPath);
            if (attrs.HasFlag(FileAttributes.ReparsePoint))
            {
                return true;
            }

            return IsUnsafeDirectoryChain(rootFull, Path.GetDirectoryName(targetPath));
        }

        catch (Exception ex)
        {
            if (ex is IOException || ex is UnauthorizedAccessException)
            {
                return true;
            }

            throw;
        }
    }

    /// <summary>
    /// The segments are expected to be prevalidated by tryReadAllowedDs2UnderSubDirs. Each entry in
    /// subDirs is a list of path parts combined under the repo root, so ["samples"; "ds2"] becomes
    /// &lt;repo&gt;/samples/ds2. The file is read only if its full path lies inside one of these
    /// directories, ends in `.ds2`, exists and passes IsUnsafeTarget.
    /// </summary>
    internal static FSharpResult<string, string> ReadSampleFile(FSharpList<FSharpList<string>> subDirs, string repoRoot, string[] segments, Unit unitVar)
    {
        var repoFull = Path.GetFullPath(repoRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var sep = $"{Path.DirectorySeparatorChar}";
        var allowed = ListModule.Map(FuncConvert.FromFunc((FSharpList<string> cs) => Path.GetFullPath(Path.Combine([repoFull, .. cs]))), subDirs);
        var joined = string.Join(sep, segments);
        // GetFullPath normalizes the combined path before the containment check, so that check
        // compares the resolved location.
        var fullPath = Path.GetFullPath(Path.Combine(repoFull, joined));
        if (!ListModule.Exists(FuncConvert.FromFunc((string d) => IsWithinDirectory(sep, d, fullPath)), allowed) || !fullPath.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase) || !File.Exists(fullPath))
        {
            // The same message is returned whether the path is outside the allowed directories,
            // has the wrong extension or does not exist, so the reply does not reveal which check
            // failed.
            return FSharpResult<string, string>.NewError("Sample file not found inside allowed sample directories.");
        }

        // This runs only after File.Exists has succeeded, so GetAttributes is normally reading an
        // existing file. A reparse point here gets the same not-found message.
        if (IsUnsafeTarget(repoFull, fullPath))
        {
            return FSharpResult<string, string>.NewError("Sample file not found inside allowed sample directories.");
        }

        try
        {
            // Decodes with the shared strict UTF-8 encoding. Read and access failures become an
            // error result, and other exceptions propagate.
            return FSharpResult<string, string>.NewOk(File.ReadAllText(fullPath, Utf8Encoding));
        }

        catch (Exception ex)
        {
            if (ex is IOException || ex is UnauthorizedAccessException)
            {
                return FSharpResult<string, string>.NewError("Sample file could not be read.");
            }

            throw;
        }
    }

    /// <summary>
    /// Checks the raw relative path before any filesystem access. Splitting on both `/` and `\`
    /// means a doubled, leading or trailing separator produces an empty segment, which is rejected.
    /// For example, "a//b.ds2" gives ["a", "", "b.ds2"]. The segments "." and ".." are rejected
    /// too, so the path cannot climb out of a directory.
    /// </summary>
    internal static FSharpResult<string, string> tryReadAllowedDs2UnderSubDirs(FSharpList<FSharpList<string>> subDirs, string repoRoot, string relRaw)
    {
        if (string.IsNullOrWhiteSpace(relRaw))
        {
            return FSharpResult<string, string>.NewError("Sample file not found inside allowed sample directories.");
        }

        // Surrounding whitespace is trimmed before validation, so " x.ds2 " is treated as "x.ds2".
        var rel = relRaw.Trim();
        var segments = rel.Split(['/', '\\']);
        var badSegments = false;
        var idx = 0;
        while (!badSegments && idx < segments.Length)
        {
            var seg = segments[idx];
            badSegments = string.IsNullOrEmpty(seg) || string.Equals(seg, ".", StringComparison.Ordinal) || string.Equals(seg, "..", StringComparison.Ordinal);
            ++idx;
        }

        // A colon is refused anywhere in the path, which excludes drive letters such as "C:x.ds2"
        // as well as any other use of `:`.
        if (Path.IsPathRooted(rel) || rel.Contains(':') || rel.StartsWith("/", StringComparison.Ordinal) || rel.StartsWith("\\", StringComparison.Ordinal) || badSegments || !rel.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase))
        {
            return FSharpResult<string, string>.NewError("Sample file not found inside allowed sample directories.");
        }

        return ReadSampleFile(subDirs, repoRoot, segments, null);
    }

    internal static JsonNode JsonStringNode(string value) => JsonValue.Create(value);
    internal static JsonNode JsonBoolNode(bool value) => JsonValue.Create(value);
    /// <summary>
    /// Adds the fields in list order through the indexer. If a name appears twice, the later value
    /// replaces the earlier one.
    /// </summary>
    internal static JsonObject BuildJsonObject(FSharpList<Tuple<string, JsonNode>> fields)
    {
        var item = new JsonObject();
        foreach (var copyOfStruct in fields)
        {
            item[copyOfStruct.Item1] = copyOfStruct.Item2;
        }

        return item;
    }

    /// <summary>
    /// Produces {"id": id, "error": {"code", "reasonCode"?, "message"}}. reasonCode is included
    /// only when reasonOpt is Some and its text is not blank. An F# None arrives as null, which is
    /// why the null check comes first.
    /// </summary>
    internal static JsonObject errorWithReason(JsonNode id, string code, string message, FSharpOption<string> reasonOpt)
    {
        JsonObject value;
        if (reasonOpt != null && !string.IsNullOrWhiteSpace(reasonOpt.Value))
        {
            var someValue = reasonOpt.Value;
            var field = new Tuple<string, JsonNode>("reasonCode", JsonStringNode(someValue));
            var field_1 = new Tuple<string, JsonNode>("message", JsonStringNode(message));
            value = BuildJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("code", JsonStringNode(code)), FSharpList<Tuple<string, JsonNode>>.Cons(field, FSharpList<Tuple<string, JsonNode>>.Cons(field_1, FSharpList<Tuple<string, JsonNode>>.Empty))));
        }

        else
        {
            var field_2 = new Tuple<string, JsonNode>("message", JsonStringNode(message));
            value = BuildJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("code", JsonStringNode(code)), FSharpList<Tuple<string, JsonNode>>.Cons(field_2, FSharpList<Tuple<string, JsonNode>>.Empty)));
        }

        return BuildJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", id), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("error", value), FSharpList<Tuple<string, JsonNode>>.Empty)));
    }

    /// <summary>
    /// Requires an object whose property names all appear in names, with none repeated. JsonElement
    /// enumeration reports duplicate keys separately, so set_1 records the names already seen to
    /// catch a repeat. With an empty names list, only an empty object passes. Failures are reported
    /// through invalid.
    /// </summary>
    internal static void closedFields(JsonElement value, FSharpList<string> names)
    {
        if (value.ValueKind != JsonValueKind.Object)
        {
            invalid<Unit>("A JSON object is required.");
        }

        var set = SetModule.OfSeq(names);
        var set_1 = SetModule.Empty<string>();
        var enumerator = value.EnumerateObject().GetEnumerator();
        try

        {
            while (enumerator.MoveNext())
            {
                var copyOfStruct = enumerator.Current;
                // The membership check runs before the current name is added, so the second
                // occurrence of "a" in {"a":1,"a":2} is flagged.
                if (!set.Contains(copyOfStruct.Name) || set_1.Contains(copyOfStruct.Name))
                {
                    invalid<Unit>($"Unknown or duplicate field: {copyOfStruct.Name}");
                }

                set_1 = SetModule.Add(copyOfStruct.Name, set_1);
            }
        }

        finally
        {
            // The enumerator is disposed even when invalid is raised partway through the loop.
            enumerator.Dispose();
        }
    }
    /// <summary>
    /// Returns null, the F# representation of None, when the property is absent. TryGetProperty
    /// throws if value is not an object, so callers check the kind first.
    /// </summary>
    internal static FSharpOption<JsonElement> optional(JsonElement value, string name)
    {
        if (value.TryGetProperty(name, out var value_1))
        {
            return FSharpOption<JsonElement>.Some(value_1);
        }

        return null;
    }

    /// <summary>
    /// Accepts a numeric id only if it fits in an Int64, and keeps its raw JSON text, so 7 stays 7
    /// while 1.5 is refused. A string id must be non-blank and at most 128 characters. A missing
    /// id, or any other kind of value, reaches the final invalid call.
    /// </summary>
    internal static JsonNode requestId(JsonElement value)
    {
        if (value.ValueKind != JsonValueKind.Object)
        {
            invalid<Unit>("A JSON object is required.");
        }

        var matchValue = optional(value, "id");
        if (matchValue != null)
        {
            var item = matchValue.Value;
            if (item.ValueKind == JsonValueKind.Number)
            {
                if (item.TryGetInt64(out _))
                {
                    return JsonNode.Parse(item.GetRawText());
                }

                return invalid<JsonNode>("id must be an integer or a nonempty string.");
            }

            if (item.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(item.GetString()) && item.GetString().Length <= 128)
            {
                var someValue = item.GetString();
                return JsonValue.Create(someValue);
            }
        }

        return invalid<JsonNode>("id must be an integer or a nonempty string of at most128 characters.");
    }

    /// <summary>
    /// A missing property and a non-string value, including JSON null, both produce "&lt;name&gt;
    /// must be a string.". An empty string is accepted.
    /// </summary>
    internal static string requiredString(JsonElement value, string name)
    {
        var matchValue = optional(value, name);
        if (matchValue != null)
        {
            var item = matchValue.Value;
            if (item.ValueKind == JsonValueKind.String)
            {
                var somevalue_1 = item;
                var someValue_1 = somevalue_1.GetString();
                return someValue_1;
            }
        }

        return invalid<string>($"{name} must be a string.");
    }
    /// <summary>
    /// Iterative walk over an F# list. The empty list is the node whose TailOrNull is null, and
    /// that is where the loop returns false. Matching is ordinal and case-sensitive. e is carried
    /// through each step unchanged.
    /// </summary>
    internal static bool ContainsMethodName<TElement>(string method, TElement e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                var xs1_1 = xs1;
                var tailOrNull = xs1_1.TailOrNull;
                var item = xs1_1.HeadOrDefault;
                if (string.Equals(method, item, StringComparison.Ordinal))
                {
                    break;
                }

                (method, e, xs1) = (method, e, tailOrNull);
                continue;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Gives the parameter names each method allows. For silsCapabilities the list is empty, so any
    /// field is refused. A method not named here falls through to the includeGuide/goal list.
    /// </summary>
    internal static FSharpList<string> GetAllowedFields(string method, Unit unitVar)
    {
        if (string.Equals(method, "aasxPackage", StringComparison.Ordinal))
        {
            return FSharpList<string>.Cons("name", FSharpList<string>.Cons("twinBinding", FSharpList<string>.Cons("twinBindingJson", FSharpList<string>.Cons("uiSession", FSharpList<string>.Cons("uiSessionJson", FSharpList<string>.Cons("targetProfile", FSharpList<string>.Cons("scanPeriodMs", FSharpList<string>.Cons("baseAasxBase64", FSharpList<string>.Empty))))))));
        }

        if (string.Equals(method, "artifactExport", StringComparison.Ordinal))
        {
            return FSharpList<string>.Cons("format", FSharpList<string>.Cons("name", FSharpList<string>.Cons("scanPeriodMs", FSharpList<string>.Cons("language", FSharpList<string>.Cons("engineeringOptions", FSharpList<string>.Empty)))));
        }

        if (string.Equals(method, "silsCapabilities", StringComparison.Ordinal))
        {
            return FSharpList<string>.Empty;
        }

        if (string.Equals(method, "targetSils", StringComparison.Ordinal))
        {
            return FSharpList<string>.Cons("deploymentTarget", FSharpList<string>.Cons("vendorTarget", FSharpList<string>.Cons("sampleName", FSharpList<string>.Cons("profileText", FSharpList<string>.Cons("instanceText", FSharpList<string>.Cons("entryWorkId", FSharpList<string>.Cons("terminalWorkId", FSharpList<string>.Cons("scanPeriodMs", FSharpList<string>.Cons("maxScans", FSharpList<string>.Cons("maxSampledFrames", FSharpList<string>.Cons("verifyLdLockstep", FSharpList<string>.Cons("includeEquivalence", FSharpList<string>.Cons("externalCrossCheck", FSharpList<string>.Empty)))))))))))));
        }

        if (string.Equals(method, "productionManage", StringComparison.Ordinal))
        {
            // The production tool's own argument list (source, the production properties and the
            // idempotency key).
            return ListModule.Map(HostStateModule.TupleFirstSelector.Instance, ToolCatalog.ToolsByName["melronor.production.manage"].AllowedArgsValue);
        }

        return FSharpList<string>.Cons("includeGuide", FSharpList<string>.Cons("goal", FSharpList<string>.Empty));
    }

    /// <summary>
    /// Assumes matchValue is Some: reading Value on None fails before any check runs. Methods named
    /// here have their own field lists, and every other method uses GetAllowedFields. The object is
    /// returned unchanged, wrapped again in Some, once closedFields accepts it.
    /// </summary>
    internal static FSharpOption<JsonElement> ValidateParams(string method, FSharpOption<JsonElement> matchValue, Unit unitVar)
    {
        var value = matchValue.Value;
        var value_2 = value;
        FSharpList<string> demanded;
        if (string.Equals(method, "mils", StringComparison.Ordinal))
        {
            demanded = FSharpList<string>.Cons("entryWorkId", FSharpList<string>.Cons("systemId", FSharpList<string>.Cons("flowId", FSharpList<string>.Cons("scanPeriodMs", FSharpList<string>.Cons("maxScans", FSharpList<string>.Cons("sampleEveryScans", FSharpList<string>.Cons("feed", FSharpList<string>.Cons("fromScan", FSharpList<string>.Empty))))))));
        }

        else if (string.Equals(method, "controlIr", StringComparison.Ordinal))
        {
            demanded = FSharpList<string>.Cons("scanPeriodMs", FSharpList<string>.Cons("includeProgram", FSharpList<string>.Cons("programMode", FSharpList<string>.Cons("action", FSharpList<string>.Cons("indexHash", FSharpList<string>.Cons("networkIds", FSharpList<string>.Cons("format", FSharpList<string>.Empty)))))));
        }

        else if (string.Equals(method, "controlMonitor", StringComparison.Ordinal))
        {
            demanded = FSharpList<string>.Cons("action", FSharpList<string>.Cons("runId", FSharpList<string>.Cons("entryWorkId", FSharpList<string>.Cons("scanPeriodMs", FSharpList<string>.Cons("steps", FSharpList<string>.Cons("values", FSharpList<string>.Empty))))));
        }

        else if (string.Equals(method, "hmiDescribe", StringComparison.Ordinal))
        {
            // hmiDescribe and scadaStage take no parameters, so only an empty object is accepted
            // for them.
            demanded = FSharpList<string>.Empty;
        }

        else if (string.Equals(method, "hmiLive", StringComparison.Ordinal))
        {
            demanded = FSharpList<string>.Cons("op", FSharpList<string>.Cons("run_id", FSharpList<string>.Cons("mode", FSharpList<string>.Cons("steps", FSharpList<string>.Cons("playing", FSharpList<string>.Cons("speed", FSharpList<string>.Cons("advance", FSharpList<string>.Cons("after", FSharpList<string>.Cons("requestId", FSharpList<string>.Cons("observe_plc", FSharpList<string>.Cons("observe_network_ids", FSharpList<string>.Cons("include_plan", FSharpList<string>.Empty))))))))))));
        }

        else if (string.Equals(method, "scadaStage", StringComparison.Ordinal))
        {
            demanded = FSharpList<string>.Empty;
        }

        else
        {
            demanded = GetAllowedFields(method, null);
        }

        closedFields(value_2, demanded);
        return FSharpOption<JsonElement>.Some(value);
    }

    /// <summary>
    /// Same walk as ContainsMethodName, applied to field names: returns true on the first ordinal
    /// match and false on reaching the empty list.
    /// </summary>
    internal static bool ContainsFieldName<TElement>(string name, TElement e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                var xs1_1 = xs1;
                var tailOrNull = xs1_1.TailOrNull;
                var item = xs1_1.HeadOrDefault;
                if (string.Equals(name, item, StringComparison.Ordinal))
                {
                    break;
                }

                (name, e, xs1) = (name, e, tailOrNull);
                continue;
            }

            return false;
        }

        return true;
    }
}
