/*
 * Decides which MCP tools a caller is shown and whether a request needs a configured runtime
 * owner, drawing every tool list and lookup from Serialization.ToolCatalog. visibleMcpToolSpecs
 * builds on visibleMcpToolSpecsBaseline, which picks the slimmed public list, a filtered list or
 * the full catalog from the remote and owner flags. requestRequiresOwner first tests per-operation
 * exemptions read from the JSON payload, then the remote owner list, then IsOwnerGatedTool, which
 * reads the tool's effect and read-only hint and may follow an alias. The payload readers turn
 * absent or unreadable fields into "" or false, so malformed input never throws out of these
 * checks.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

// MCP tool admission (visibility, privacy, allow/deny) — the contract MCP
// clients see via tools/list, before dispatch.

public static partial class HostMcpSpecs
{
    // Canonical MCP behind a deprecated frontdoor alias; None = the name is canonical (or unknown).
    internal static FSharpOption<string> canonicalAliasOf(string opName) =>
        string.Equals(opName, "melronor.capabilities.get")
            ? FSharpOption<string>.Some("melronor.ping")
            : string.Equals(opName, "melronor.catalog.list")
                ? FSharpOption<string>.Some("melronor.catalog.lookup")
                : string.Equals(opName, "melronor.model.validate")
                    ? FSharpOption<string>.Some("melronor.lint")
                    : string.Equals(opName, "melronor.model.inspect")
                        ? FSharpOption<string>.Some("melronor.work.inspect")
                        : string.Equals(opName, "melronor.model.get")
                            ? FSharpOption<string>.Some("melronor.project.get")
                            : string.Equals(opName, "melronor.verify.status")
                                ? FSharpOption<string>.Some("melronor.verify.run")
                                : string.Equals(opName, "melronor.job.get")
                                    ? FSharpOption<string>.Some("melronor.job.status")
                                    : string.Equals(opName, "melronor.scene.inspect")
                                        ? FSharpOption<string>.Some("melronor.scene.render")
                                        : string.Equals(opName, "melronor.model.propose")
                                            ? FSharpOption<string>.Some("melronor.project.patch")
                                            : string.Equals(opName, "melronor.model.import") || string.Equals(opName, "melronor.import.lift")
                                                ? FSharpOption<string>.Some("melronor.evdaza.preselect")
                                                : string.Equals(opName, "melronor.service.run")
                                                    ? FSharpOption<string>.Some("melronor.report.generate")
                                                    : string.Equals(opName, "melronor.model.adopt")
                                                        ? FSharpOption<string>.Some("melronor.project.patch")
                                                        : string.Equals(opName, "melronor.model.accept")
                                                            ? FSharpOption<string>.Some("melronor.project.commit")
                                                            : string.Equals(opName, "melronor.run.create") || string.Equals(opName, "melronor.run.command")
                                                                ? FSharpOption<string>.Some("melronor.sim.step")
                                                                : null;

    // The materialized wire catalog.
    public static FSharpList<ToolSpec> allExposedMcpToolSpecs => Serialization.ToolCatalog.ExtraTools;

    /// <summary>
    /// Like the other catalog properties here, this reads the ToolCatalog member on each access and
    /// adds no filtering of its own.
    /// </summary>
    internal static FSharpList<ToolSpec> SlimToolSpecs => Serialization.ToolCatalog.ReadOnlyTools;

    internal static FSharpList<ToolSpec> OwnerToolSpecs => Serialization.ToolCatalog.WriteTools;

    internal static Tuple<FSharpList<ToolSpec>, FSharpList<ToolSpec>> ToolSpecPartitions => Serialization.ToolCatalog.ToolPartitions;

    internal static FSharpList<ToolSpec> ReadOnlyToolSpecs => Serialization.ToolCatalog.SearchTools;

    internal static FSharpList<ToolSpec> ProjectToolSpecs => Serialization.ToolCatalog.FileTools;

    internal static FSharpList<ToolSpec> ExtraToolSpecs => Serialization.ToolCatalog.ShellTools;

    // Whether the family occurs in the list.
    internal static bool ListContainsFamily<T>(string family, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            // An empty F# list cell has a null tail, so a null TailOrNull marks the end of the
            // list, and an empty list returns false straight away.
            if (xs1.TailOrNull == null)
            {
                return false;
            }

            var targetCell = xs1;
            var tail = targetCell.TailOrNull;
            var head = targetCell.HeadOrDefault;
            // This is an ordinal, case-sensitive match: for family "a", the list ["b"; "a"] fails
            // on the first cell and returns true on the second.
            if (string.Equals(family, head))
            {
                return true;
            }

            // Moving to the tail turns the recursive list walk into a loop, so a long list cannot
            // grow the stack.
            xs1 = tail;
        }
    }

    // Catalog projection filtered by public-web privacy; verified owners and local clients get the full catalog.
    public static FSharpList<ToolSpec> visibleMcpToolSpecsBaseline(bool isRemoteHttp, bool isVerifiedOwner)
    {
        if (HostPrivacy.shouldSlimRemoteMcpToolList(isRemoteHttp, isVerifiedOwner))
        {
            // The name map is rebuilt from the full catalog on every call; in Map.ofList a later
            // pair with the same key replaces an earlier one.
            var specsByOp = MapModule.OfList(ListModule.Map(SpecByNamePair.Instance, allExposedMcpToolSpecs));
            // Choose keeps only the names for which the picker yields Some, so the result follows
            // publicWebMcpToolOrder, not catalog order, and names without a spec are dropped.
            return ListModule.Choose(new PublicToolPicker(specsByOp), HostPrivacy.publicWebMcpToolOrder);
        }

        // This branch is reached only when slimming did not apply. A remote caller who is not a
        // verified owner still gets the catalog passed through IsNotRecoveryOrReset, while local
        // callers and verified owners get it unchanged.
        return isRemoteHttp && !isVerifiedOwner
            ? ListModule.Filter(IsNotRecoveryOrReset.Instance, allExposedMcpToolSpecs)
            : allExposedMcpToolSpecs;
    }

    // The baseline, plus the zero-retention extra tools for a slimmed caller whose flow opted
    // into Zero-Retention (tools/list and the channel health count).
    public static FSharpList<ToolSpec> visibleMcpToolSpecs(bool isRemoteHttp, bool isVerifiedOwner)
    {
        var baseline = visibleMcpToolSpecsBaseline(isRemoteHttp, isVerifiedOwner);
        // The extras are added only when the caller was slimmed and the zero-retention opt-in is
        // set; every other caller gets the baseline unchanged.
        if (!HostPrivacy.shouldSlimRemoteMcpToolList(isRemoteHttp, isVerifiedOwner) || !HostPrivacy.hasExplicitZeroRetentionOptIn())
        {
            return baseline;
        }

        var specsByOp = MapModule.OfList(ListModule.Map(SpecByNamePair.Instance, allExposedMcpToolSpecs));
        // The extras go after the baseline and keep the order of zeroRetentionMcpExtraToolOrder;
        // as with Choose above, names that yield no spec are left out.
        return ListModule.Append(baseline, ListModule.Choose(new SpecLookup(specsByOp), HostPrivacy.zeroRetentionMcpExtraToolOrder));
    }

    /// <summary>
    /// This is the name-to-spec lookup that isKnownOperation and IsOwnerGatedTool use.
    /// </summary>
    public static FSharpMap<string, ToolSpec> toolSpecMap => Serialization.ToolCatalog.ToolsByName;

    /// <summary>
    /// isKnownOperation checks this set, so preview names count as known even without an entry in
    /// toolSpecMap.
    /// </summary>
    internal static FSharpSet<string> fixturePreviewOpNames => Serialization.ToolCatalog.BlockedNames;

    internal static FSharpList<string> FixturePreviewOrder => Serialization.ToolCatalog.Prefixes;

    // Is the bare operation name known? Recovery tools and preview names count.
    public static bool isKnownOperation(string op) =>
        !string.IsNullOrWhiteSpace(op) &&
        (toolSpecMap.ContainsKey(op.Trim()) ||
         HostEvdazaContracts.isRecoveryTool(op.Trim()) ||
         fixturePreviewOpNames.Contains(op.Trim()));

    // String field from the payload, trimmed; "" when absent or unreadable.
    internal static string GetTrimmedStringOrEmpty(FSharpOption<JsonObject> payload, string key)
    {
        try
        {
            // A None payload arrives as null, and the JsonObject indexer gives null for a missing
            // key or a JSON null value; both end as "".
            var jo = payload is null ? null : payload.Value[key];
            // GetValue<string> throws when the node is not a string, for example {"action": 5},
            // and the catch below turns that into "".
            var sv = jo is null ? null : Microsoft.FSharp.Core.FSharpOption<string>.Some(jo.GetValue<string>().Trim());
            return sv is null ? "" : sv.Value;
        }
        catch (Exception)
        {
            return "";
        }
    }

    // Boolean field from the payload; false when absent or unreadable.
    internal static bool GetBoolOrFalse(FSharpOption<JsonObject> payload, string key)
    {
        try
        {
            var jo = payload is null ? null : payload.Value[key];
            // A value that cannot be read as a bool, such as the string "true", throws here and
            // falls through to false.
            var bv = jo is null ? null : Microsoft.FSharp.Core.FSharpOption<bool>.Some(jo.GetValue<bool>());
            return bv is not null && bv.Value;
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Nested boolean field (outer object, inner key) from the payload; false when absent or unreadable.
    internal static bool GetNestedBoolOrFalse(FSharpOption<JsonObject> payload, string outerKey, string innerKey)
    {
        try
        {
            var jo = payload is null ? null : payload.Value[outerKey];
            var joObj = jo as JsonObject;
            // The outer field must be a JSON object, so "options": true or "options": [] gives
            // false rather than throwing.
            if (joObj is null)
            {
                return false;
            }

            var el = joObj[innerKey];
            return (el is null ? null : Microsoft.FSharp.Core.FSharpOption<bool>.Some(el.GetValue<bool>())) is { } bv && bv.Value;
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Does this tool need a configured runtime owner? Mutating, hardware and non-read-only tools do;
    // an alias follows its target, with the seen set guarding against cycles.
    internal static bool IsOwnerGatedTool(FSharpSet<string> seen, string name)
    {
        FSharpFunc<FSharpSet<string>, FSharpFunc<string, bool>> loop = SeenNameCheck.Instance;
        // A name already in seen ends the walk with false, so an alias chain that loops back on
        // itself ends instead of recursing forever.
        if (SetModule.Contains(name, seen))
        {
            return false;
        }

        var og = MapModule.TryFind(name, toolSpecMap);
        if (og is null)
        {
            // An unknown name is not gated; requestRequiresOwner relies on
            // remoteOwnerRequiredOperations for names that are not in the catalog.
            return false;
        }

        var sp = og.Value;
        // A mutation or hardware effect gates the tool even when its read-only hint is true, and a
        // false read-only hint gates it whatever its effect.
        if (string.Equals(sp.EffectValue, "mutation") || string.Equals(sp.EffectValue, "hardware") || !sp.ReadOnlyHintValue)
        {
            return true;
        }

        var ok = sp.AliasOfValue;
        // The continuation is built with the current name added to seen before the alias is known,
        // and it is applied only when an alias target exists.
        var op = loop.Invoke(seen.Add(name));
        if (ok is null)
        {
            return false;
        }

        var inner = ok;
        return op.Invoke(inner.Value);
    }

    // Does this request need a configured runtime owner? Public exports, layout reads and
    // non-persisting production reads are exempt; otherwise the remote owner list and the tool decide.
    internal static bool requestRequiresOwner(string operation, FSharpOption<JsonObject> payload)
    {
        bool a;
        if (string.Equals(operation, "melronor.artifact.export") && !string.IsNullOrWhiteSpace(GetTrimmedStringOrEmpty(payload, "source")))
        {
            try
            {
                var fo = payload is null ? null : payload.Value["targets"];
                var joa = fo as JsonArray;
                // An export is exempt only when targets is a non-empty array and every entry
                // passes IsPublicExportTarget; a missing, empty or non-array targets value leaves
                // it gated.
                a = joa is not null && joa.Count > 0 && SeqModule.ForAll<JsonNode>(IsPublicExportTarget.Instance, joa);
            }
            catch (Exception)
            {
                a = false;
            }
        }
        else
        {
            a = false;
        }

        // The action must be exactly "get" after trimming; unlike the production check, case is
        // not folded here.
        bool b = string.Equals(operation, "melronor.scene.layout") && string.Equals(GetTrimmedStringOrEmpty(payload, "action"), "get");

        bool k;
        if (string.Equals(operation, "melronor.production.manage") || string.Equals(operation, "melronor.production.status") || string.Equals(operation, "melronor.evdaza.production"))
        {
            // The action is trimmed and then lowercased, so " Status " becomes "status" and counts
            // as a read.
            var action = GetTrimmedStringOrEmpty(payload, "action").ToLowerInvariant();
            // An empty action counts as a read, so a payload with no action field is treated like
            // a status read.
            bool readAction = string.Equals(action, "") || string.Equals(action, "status") || string.Equals(action, "ledger") ||
                              string.Equals(action, "get") || string.Equals(action, "evaluate") || string.Equals(action, "simulate") ||
                              string.Equals(action, "run") || string.Equals(action, "export_csv") || string.Equals(action, "csv");
            // Either a top-level persist or options.persist set to true makes the read persisting,
            // so it needs an owner.
            k = readAction && !GetBoolOrFalse(payload, "persist") && !GetNestedBoolOrFalse(payload, "options", "persist");
        }
        else
        {
            k = false;
        }

        // These exemptions are tested before the owner list, so an exempt request needs no owner
        // even when its operation is listed below.
        if (a || b || k)
        {
            return false;
        }

        if (remoteOwnerRequiredOperations.Contains(operation))
        {
            return true;
        }

        // The walk starts with an empty seen set, so every call gets its own cycle guard.
        return IsOwnerGatedTool(SetModule.Empty<string>(), operation);
    }
}
