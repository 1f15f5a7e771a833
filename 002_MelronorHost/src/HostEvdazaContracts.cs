/*
 * Builds the input and output JSON schemas for the recovery tools out of one contract document.
 * load reads the contract under a repository root, or else a default found by walking up from the
 * working or binary folder, which is parsed once through a shared Lazy. inputSchema clones the
 * tool's "…Arguments" definition, attaches copies of the $defs it reaches directly or
 * transitively, and lifts oneOf variant properties into its own properties. outputSchema cuts
 * ToolSuccess's oneOf down to the variant for the tool's family and wraps it in a fixed response
 * envelope. The FSharpFunc subclasses are the predicates and loaders handed to the F# list, seq,
 * array and lazy helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serialization;

namespace Melronor.Host;

public static partial class HostEvdazaContracts {
    public static FSharpList<string> families => ContractDefaults.FamilyList;

    /// <summary>
    /// True only for an exact "melronor.evdaza." plus family name, e.g. "melronor.evdaza.run";
    /// "melronor.evdaza.Run" is false.
    /// </summary>
    public static bool isRecoveryTool(string name) => ListModule.Exists(new FamilyNameMatcher(name), families);

    internal static string definitionName(string name) {
        // Expects a "melronor.evdaza." prefix; "melronor.evdaza.run" gives "RunArguments". A shorter name
        // throws, and an empty suffix throws on rest[0].
        var rest = name.Substring("melronor.evdaza.".Length);
        return char.ToUpperInvariant(rest[0]) + rest.Substring(1) + "Arguments";
    }

    /// <summary>
    /// Replaces schema's $defs with only the entries of document's $defs that schema reaches, and
    /// returns the same, mutated schema object; a document without $defs throws.
    /// </summary>
    internal static JsonObject withDefinitions(JsonObject document, JsonObject schema) {
        var defs = document["$defs"]!.AsObject();
        var copied = new JsonObject();
        var copiedDefs = new HashSet<string>(StringComparer.Ordinal);
        copyDefinition(defs, copied, copiedDefs, schema);
        schema["$defs"] = copied;
        return schema;
    }

    // Name of a local "#/$defs/Name" reference; None for any other reference.
    internal static FSharpOption<string> LocalDefName(JsonNode? refNode) =>
        refNode is JsonValue v && v.TryGetValue<string>(out var r) && r.StartsWith("#/$defs/", StringComparison.Ordinal)
            ? FSharpOption<string>.Some(r.Substring("#/$defs/".Length))
            : null!;

    /// <summary>
    /// Walks node and copies every definition it references, and those the copies reference in
    /// turn, from defs into copied, each once.
    /// </summary>
    internal static void copyDefinition(JsonObject defs, JsonObject copied, HashSet<string> copiedDefs, JsonNode? node) {
        if (node is JsonObject obj) {
            var name = LocalDefName(obj["$ref"]);
            // The name is recorded before the lookup and the recursion, so a definition that
            // refers to itself or to an earlier one stops here instead of looping, and a name
            // missing from defs is tried only once.
            if (name is not null && copiedDefs.Add(name.Value) && defs[name.Value] is JsonNode def) {
                var copy = def.DeepClone();
                copied[name.Value] = copy;
                // Recursing into the copy picks up the definitions that it refers to in turn.
                copyDefinition(defs, copied, copiedDefs, copy);
            }
            foreach (var child in obj)
                if (!string.Equals(child.Key, "$ref")) copyDefinition(defs, copied, copiedDefs, child.Value);
        } else if (node is JsonArray arr) {
            foreach (var child in arr) copyDefinition(defs, copied, copiedDefs, child);
        }
    }

    // Inlines the referenced definition into target: its keys are copied where target has none,
    // and the $ref is dropped.
    internal static void InlineRef(JsonObject defs, JsonObject target, JsonValue refNode) {
        var name = LocalDefName(refNode);
        // An unresolved or non-object reference leaves target and its $ref unchanged.
        if (name is null || defs[name.Value] is not JsonObject def) return;
        target.Remove("$ref");
        foreach (var kv in def)
            if (!target.ContainsKey(kv.Key)) target[kv.Key] = kv.Value?.DeepClone();
    }

    internal static void copyPropertyRef(JsonObject defs, JsonObject prop, JsonValue refNode, Unit unitVar) =>
        InlineRef(defs, prop, refNode);

    internal static void copyItemsRef(JsonObject defs, JsonObject items, JsonValue itemsRef, Unit unitVar) =>
        InlineRef(defs, items, itemsRef);

    /// <summary>
    /// Lists the properties of every oneOf variant (a variant may be a $ref) under the schema's
    /// own properties, normalized; a property already listed keeps its first schema.
    /// </summary>
    internal static void mergeOneOfProperties(JsonObject defs, JsonObject schema, Unit unitVar) {
        // A missing or non-object properties value is replaced by an empty object before merging.
        if (schema["properties"] is not JsonObject) schema["properties"] = new JsonObject();
        var props = schema["properties"]!.AsObject();
        foreach (var variantNode in schema["oneOf"]!.AsArray()) {
            var variant = variantNode as JsonObject;
            var name = variant is null ? null : LocalDefName(variant["$ref"]);
            // A $ref variant is swapped for its definition; an unresolved one becomes null and is
            // skipped on the next line.
            if (name is not null) variant = defs[name.Value] as JsonObject;
            if (variant?["properties"] is not JsonObject vprops) continue;
            foreach (var kv in vprops)
                if (!props.ContainsKey(kv.Key)) props[kv.Key] = NormalizePropertySchema(defs, kv.Value);
        }
    }

    // A root without the contract falls back to the one found near the working folder or the binaries.
    public static JsonObject load(string repoRoot) {
        var path = Path.Combine(repoRoot, "contracts", "evdaza-recovery.design.schema.json");
        // The default is forced only when the file is missing; if both are absent, the read of the
        // missing path throws.
        return File.Exists(path) || defaultDocOpt.Value is null ? JsonNode.Parse(File.ReadAllText(path))!.AsObject() : defaultDocOpt.Value.Value;
    }

    internal static JsonObject NormalizePropertySchema(JsonObject defs, JsonNode? propNode) {
        // A clone is edited so that the source definition is left as it is; a non-object property
        // schema becomes an empty object.
        var prop = (propNode is JsonObject obj ? obj.DeepClone() : new JsonObject()).AsObject();
        // The $ref is inlined first so that a type or items taken from the definition counts in
        // the checks below.
        if (prop["$ref"] is JsonValue refNode) {
            copyPropertyRef(defs, prop, refNode, null);
        }
        if (prop.ContainsKey("type") && prop["type"] is not null && string.Equals(prop["type"]!.GetValue<string>(), "array") && !prop.ContainsKey("items")) {
            // An array property with no items gets string items, e.g. {"type":"array"} becomes
            // {"type":"array","items":{"type":"string"}}.
            prop["items"] = new JsonObject() { ["type"] = "string" };
        }
        if (prop.ContainsKey("items") && prop["items"] is JsonObject items && items["$ref"] is JsonValue itemsRef) {
            copyItemsRef(defs, items, itemsRef, null);
        }
        // A missing type is inferred: a const gives "string" and properties give "object"; with
        // neither, type stays absent.
        if (!prop.ContainsKey("type")) {
            if (prop.ContainsKey("const"))
                prop["type"] = "string";
            else if (prop.ContainsKey("properties"))
                prop["type"] = "object";
        }
        return prop;
    }

    public static JsonObject inputSchema(JsonObject document, string name) {
        var defs = document["$defs"]!.AsObject();
        // Maps the tool name to its definition, e.g. "melronor.evdaza.run" to RunArguments; a
        // missing definition throws.
        var def = defs[definitionName(name)]!.DeepClone().AsObject();
        def["type"] = "object";
        var schema = withDefinitions(document, def);

        // mergeOneOfProperties reads the variants from defs, not from the copied $defs, so it runs
        // after withDefinitions without depending on it.
        if (schema.ContainsKey("oneOf") && schema["oneOf"] is JsonArray) {
            mergeOneOfProperties(defs, schema, null);
        }

        return schema;
    }

    /// <summary>
    /// All callers share one Lazy, so the contract search and parse run at most once per process.
    /// </summary>
    internal static Lazy<FSharpOption<JsonObject>> defaultDocOpt => ContractDefaults.DefaultDocLazy;

    public static JsonObject outputSchema(JsonObject document, string name) {
        // The clone keeps the caller's document unchanged when ToolSuccess is overwritten below.
        var schema = document.DeepClone().AsObject();
        var rest = name.Substring("melronor.evdaza.".Length);
        var oneOf = schema["$defs"]!["ToolSuccess"]!["oneOf"]!.AsArray();
        // Seq.find throws when no variant's family const equals the tool suffix.
        var item = SeqModule.Find(new ToolFamilyMatcher(rest), oneOf);
        schema["$defs"]!.AsObject()["ToolSuccess"] = item!.DeepClone();
        // The envelope fixes protocol, operation, status OK or REJECTED, and a result of
        // ToolSuccess or ToolError; withDefinitions then copies the narrowed ToolSuccess,
        // ToolError and what they refer to.
        return withDefinitions(schema, JsonNode.Parse("{\"type\":\"object\",\"properties\":{\"protocol\":{\"const\":\"MELRONOR-MCP/1.0\"},\"operation\":{\"type\":\"string\"},\"status\":{\"type\":\"string\",\"enum\":[\"OK\",\"REJECTED\"],\"description\":\"OK | REJECTED\"},\"result\":{\"oneOf\":[{\"$ref\":\"#/$defs/ToolSuccess\"},{\"$ref\":\"#/$defs/ToolError\"}]}},\"required\":[\"protocol\",\"operation\",\"status\",\"result\"]}")!.AsObject());
    }

    internal sealed class FamilyNameMatcher : FSharpFunc<string, bool> {
        public string name;

        internal FamilyNameMatcher(string name) {
            this.name = name;
        }

        /// <summary>
        /// Compares the full tool name against "melronor.evdaza." plus the family, ordinal and
        /// case-sensitive.
        /// </summary>
        public override bool Invoke(string f) => string.Equals(name, "melronor.evdaza." + f);
    }

    internal sealed class SchemaFileFinder : FSharpFunc<string, FSharpOption<string>> {
        internal static readonly SchemaFileFinder Instance = new SchemaFileFinder();

        internal SchemaFileFinder() {
        }

        /// <summary>
        /// Walks up from startDir through at most six folders, the start included, and stops at the
        /// first one holding contracts/evdaza-recovery.design.schema.json.
        /// </summary>
        public override FSharpOption<string> Invoke(string startDir) {
            var dirInfo = new DirectoryInfo(startDir);
            var depth = 0;
            FSharpOption<string>? candidate = null;
            // The depth limit counts the start folder, so from a/b/c/d/e/f/g the search covers g
            // up to b and never a.
            while (dirInfo is not null && depth < 6 && candidate is null) {
                var path = Path.Combine(dirInfo.FullName, "contracts", "evdaza-recovery.design.schema.json");
                if (File.Exists(path))
                    candidate = FSharpOption<string>.Some(path);
                // Parent is null at the filesystem root, which also ends the loop.
                dirInfo = dirInfo.Parent;
                depth++;
            }
            // A null result is None, which lets TryPick go on to the next start folder.
            return candidate!;
        }
    }

    internal sealed class DefaultDocumentLoader : FSharpFunc<Unit, FSharpOption<JsonObject>> {
        internal static readonly DefaultDocumentLoader Instance = new DefaultDocumentLoader();

        internal DefaultDocumentLoader() {
        }

        public override FSharpOption<JsonObject> Invoke(Unit unitVar) {
            // The working folder is tried before the binary folder, and the first match wins.
            var startDirs = new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
            var found = ArrayModule.TryPick(SchemaFileFinder.Instance, startDirs);
            if (found is null)
                return null!;
            var path = found.Value;
            return FSharpOption<JsonObject>.Some(JsonNode.Parse(File.ReadAllText(path))!.AsObject());
        }
    }

    internal sealed class ToolFamilyMatcher : FSharpFunc<JsonNode, bool> {
        public string family;

        internal ToolFamilyMatcher(string family) {
            this.family = family;
        }

        /// <summary>
        /// An item without a properties.family.const path throws instead of being skipped.
        /// </summary>
        public override bool Invoke(JsonNode item) =>
            string.Equals(item["properties"]!["family"]!["const"]!.GetValue<string>(), family);
    }
}
