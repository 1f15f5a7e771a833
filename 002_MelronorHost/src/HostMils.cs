/*
 * Turns authored control source into a prepared MILS session and serializes simulation frames to
 * JSON. prepareSession analyses and lowers the source, binds authoring works to runtime works and
 * keeps only edges that pass its filter and the active-system matcher. It then builds the call
 * list, observe targets, wall durations and edge-index lookup on which frameToJson and later
 * session steps depend. Checkpoints go into a process-wide cache through remember, capped at 1000
 * entries. Feed helpers check numeric options and render schedule labels, and report bad input as
 * Unsupported errors with a wire code.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostMils
{
    /// <summary>
    /// Each authoring work can yield zero or more calls; they are flattened into one list in the
    /// order of analysis.works.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    internal static FSharpList<MilsCall> buildCalls(AuthoringResult analysis, FSharpMap<string, IrWork> byAuthoringId) {
        return ArrayModule.ToList<MilsCall>(ArrayModule.Collect<AuthoringWork, MilsCall>(new MapAuthoringCalls(byAuthoringId), analysis.works));
    }

    /// <summary>
    /// Returns the id of the single work that an observe points at, or None when none or several
    /// match.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static FSharpOption<string> resolvePassiveObserveWorkId(string projectName, ControlProjectIr ir, IrScopedObserve observation) {
        // An alias only counts when its target belongs to a passive system; otherwise resolution
        // falls back to the source expression.
        var byAlias = ClosedInitialGuard.aliasTarget(ir, observation);
        if ((byAlias != null) && object.Equals(byAlias.Value.SystemKind, SystemKind.PassiveSystem)) {
            var value = byAlias.Value;
            return FSharpOption<string>.Some(value.Id);
        }
        var sourceExpr = observation.Declaration.SourceExprOpt;
        if (sourceExpr != null) {
            var item = sourceExpr.Value;
            var refOption = Melronor.Core.GuardExpressions.tryParseQualifiedReference(item);
            // Variable-keyword references are never mapped to a work.
            if (refOption != null && Melronor.Core.GuardExpressions.isVariableKeywordReference(refOption.Value)) {
                return null;
            }
            // Unparsed text is cleaned before it is qualified, e.g. " Run; " becomes "Run", and
            // with project "P" and system "S" the qualified form is "P.S.Run".
            var item5 = refOption == null ? item.Trim().TrimEnd(new[] { ';' }).Trim() : Melronor.Core.GuardExpressions.referenceText(refOption.Value);
            var qualified = projectName + "." + observation.SystemName + "." + item5;
            var matches = ListModule.Filter<IrWork>(new PassiveObserveWorkMatcher(projectName, observation, item5, qualified), ir.Works);
            // This test holds only for a list of exactly one element, so ambiguous matches return
            // None instead of picking one.
            if ((matches.TailOrNull != null) && (!(matches.TailOrNull.TailOrNull != null))) {
                var value = matches.HeadOrDefault;
                return FSharpOption<string>.Some(value.Id);
            }
        }
        return null;
    }

    /// <summary>
    /// Scans the declared observes followed by instance observes and keeps only those that resolve;
    /// when two share a key, the later pair wins in Map.ofList.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    internal static FSharpMap<string, string> observeTargetsOf(AuthoringResult analysis, ControlProjectIr ir) {
        return MapModule.OfList<string, string>(ListModule.Choose<IrScopedObserve, Tuple<string, string>>(new ResolvePassiveObservation(ir, analysis), Operators.op_Append<IrScopedObserve>(ir.Observes, IrInputBindings.instanceObserves(ir))));
    }

    /// <summary>
    /// Maps each edge group of the scoped IR to its index and displayed edge ids; frameToJson uses
    /// it to turn fired indices into ids.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static FSharpMap<int, FSharpList<string>> edgesByIndexOf(AuthoringResult analysis, ControlProjectIr scopedIr, FSharpMap<string, string> displayedId) {
        return MapModule.OfList<int, FSharpList<string>>(ListModule.Map<IrEdgeGroup, Tuple<int, FSharpList<string>>>(new EdgeIndexMapper(analysis, displayedId), scopedIr.Edges));
    }

    /// <summary>
    /// Fired edge indices are expanded to ids and de-duplicated in first-seen order, so indices
    /// [2,5] mapping to ["a","b"] and ["b"] give ["a","b"].
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    public static JsonObject frameToJson(FSharpMap<string, string> displayedId, FSharpMap<int, FSharpList<string>> edgesByIndex, MilsFrame frame) {
        return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("scan", JsonValue.Create(frame.Scan, default)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("timeMs", JsonValue.Create(frame.TimeMs, default)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("full", JsonValue.Create(frame.Full, default)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("works", (JsonNode)array<JsonObject>(ListModule.Map<MilsWorkState, JsonObject>(new MilsWorkStateJsonSerializer(displayedId), frame.Works))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("calls", (JsonNode)array<JsonObject>(ListModule.Map<MilsCallState, JsonObject>(new CallStateJsonMapper(displayedId), frame.Calls))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("firedEdgeIds", (JsonNode)new JsonArray(ListModule.ToArray<JsonNode>(ListModule.Map<string, JsonNode>((FSharpFunc<string, JsonNode>)JsonStringNodeConverter.Instance, ListModule.Distinct<string>(ListModule.Collect<int, string>(new EdgesByIndexLookup(edgesByIndex), frame.FiredEdgeIndices)))))), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
    }

    /// <summary>
    /// Returns Ok with every table a session needs, or Error(code, message) for Unsupported and
    /// guard-input failures; other exceptions propagate.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    public static FSharpResult<MilsSessionPreparation, Tuple<string, string>> prepareSession(string source, string systemId, int period) {
        try {
            MilsSessionPreparation value;
            var sourceText = source ?? "";
            var analysisSourcePeriod = analyzeAndLower(sourceText, period);
            var lowered = analysisSourcePeriod.Item2;
            var ir = analysisSourcePeriod.Item3;
            var analysis = analysisSourcePeriod.Item1;
            requirePolicy(true, analysis, lowered, ir);
            var runtimeWorksDisplayedId = bindWorks(analysis, ir);
            var displayedId = runtimeWorksDisplayedId.Item2;
            var runtimeWorks = runtimeWorksDisplayedId.Item1;
            FSharpFunc<IrEdgeGroup, bool> unresolvedAnalysis;
            // Both branches yield the edge predicate: v2 sources use a fixed check against the IR,
            // other versions get it from requirePassiveSteps.
            if (string.Equals(ir.LanguageVersion, "ds2/v2")) {
                unresolvedAnalysis = new EdgeSourcesInWorksPredicate(ir);
            } else {
                unresolvedAnalysis = requirePassiveSteps(analysis, lowered, ir, runtimeWorks);
            }
            var activeSystem = ArrayModule.Filter<AuthoringSystem>(new ActiveSystemMatcher(systemId), analysis.systems);
            // An unknown system id gives an empty filter result and is reported with the same
            // error as a system without works.
            if (activeSystem != null && activeSystem.Length == 0) {
                throw new Unsupported("MILS-EENTRY", "Select an Active system with declared Works.");
            }
            var playingSystemId = activeSystem[0].id;
            // Authoring work ids are turned into runtime ids through the map from bindWorks, so
            // entry ids match those in the IR.
            var entryWorkIds = SetModule.OfArray<string>(ArrayModule.Filter<AuthoringWork>(new SystemIdMatcher(playingSystemId), analysis.works).Select(work => runtimeWorks[work.id].Id).ToArray());
            if (entryWorkIds.IsEmpty) {
                throw new Unsupported("MILS-EENTRY", "Select an Active system with declared Works.");
            }
            // The scoped IR is a copy of the full IR with only the edges kept here; observe
            // targets are still resolved against the full IR below.
            var fieldsEdges = ListModule.Filter<IrEdgeGroup>(new FilteredEdgeMatcher(unresolvedAnalysis, playingSystemId), ir.Edges);
            var scopedIr = new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs, ir.Works, fieldsEdges, ir.Mutexes, ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, ir.ProjectedEffectiveInterlocks);
            var commands = buildCalls(analysis, runtimeWorks);
            // Per-work durations are keyed by runtime id, not authoring id.
            var wallMs = MapModule.OfArray<string, int>(analysis.works.Select(work => { var runtimeWork = runtimeWorks[work.id]; return new Tuple<string, int>(runtimeWork.Id, ClosedInitialGuard.effectiveClosedDurationMs(runtimeWork)); }).ToArray());
            // API command works in the active scope take priority; declared entry works are used
            // only when none of them qualify.
            var initialCommandIds = ListModule.Filter<string>(new ActiveScopeContainsFilter(entryWorkIds), ir.ApiCommandWorkIds);
            var initialWorkIds = initialCommandIds.IsEmpty
                                    ? ListModule.Filter<string>(new ActiveScopeMatchFilter(entryWorkIds), ir.EntryWorkIds)
                                    : initialCommandIds;
            value = new MilsSessionPreparation(analysis, lowered, scopedIr, period, commands, observeTargetsOf(analysis, ir), wallMs, runtimeWorks, displayedId, edgesByIndexOf(analysis, scopedIr, displayedId), playingSystemId, entryWorkIds, initialWorkIds);
            return FSharpResult<MilsSessionPreparation, Tuple<string, string>>.NewOk(value);
        }
        catch (Exception error)
        {
            // Unsupported carries its own wire code and message, which are passed through as the
            // error pair.
            if (error is Unsupported unsupported)
            {
                var wireError = unsupported.Data0;
                var message = unsupported.Data1;
                return FSharpResult<MilsSessionPreparation, Tuple<string, string>>.NewError(new Tuple<string, string>(wireError, message));
            }
            else if (error is GuardInputUnavailableException guardError)
            {
                return FSharpResult<MilsSessionPreparation, Tuple<string, string>>.NewError(new Tuple<string, string>("GUARD-E422_UNSUPPORTED_OR_UNMEASURED", guardError.Message));
            }
            else
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Shared cache of checkpoints by key; remember and checkpointOrder must change together to
    /// keep eviction in order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.Value)]
    internal static ConcurrentDictionary<string, MilsCheckpoint> checkpoints {
        get {
            return Serialization.ProjectCaches.Checkpoints;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.Value)]
    internal static ConcurrentQueue<string> checkpointOrder {
        get {
            return Serialization.ProjectCaches.CheckpointOrder;
        }
    }

    /// <summary>
    /// Adds a checkpoint once and evicts the oldest keys in insertion order while more than 1000
    /// remain, so the 1001st new key drops the first one remembered.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    internal static void remember(string key, MilsCheckpoint checkpoint) {
        // A duplicate key keeps the existing checkpoint and is not queued again, so the order
        // queue holds each key once.
        if (!checkpoints.TryAdd(key, checkpoint)) {
            return;
        }
        checkpointOrder.Enqueue(key);
        while (checkpoints.Count > 1000)
        {
            string item = null;
            if (checkpointOrder.TryDequeue(out item)) {
                MilsCheckpoint removed = null;
                checkpoints.TryRemove(item, out removed);
            }
        }
    }

    /// <summary>
    /// Joins command labels and then auto-feed labels kept for this scan with ";"; an empty plan
    /// gives an empty string.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    internal static string schedulePrefix(MilsFeedPlan plan, int scan) {
        FSharpList<string> commandLabels = ListModule.Map<MilsFeedCommand, string>((FSharpFunc<MilsFeedCommand, string>)CommandLabelFormatter.Instance, ListModule.Filter<MilsFeedCommand>(new CommandScanBeforeFilter(scan), plan.Commands));
        FSharpList<string> autoLabels = ListModule.Map<MilsFeedAuto, string>(new AutoFeedLabelFormatter(scan), ListModule.Filter<MilsFeedAuto>(new AutoFromScanFilter(scan), plan.Auto));
        return string.Join(";", (IEnumerable<string>)Operators.op_Append<string>(commandLabels, autoLabels));
    }

    /// <summary>
    /// Reads a bounded non-negative feed option; a JsonValue that is out of range or cannot be read
    /// as an int gets the range message, while objects, arrays and null get the type message.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static int readFeedInt(JsonNode item, string name, int maximum) {
        var value = item as JsonValue;
        if (value != null) {
            if (value.TryGetValue<int>(out int number) && number >= 0 && number <= maximum) {
                return number;
            }
            var rangeMessage = $"feed {name} must be an integer from 0 to {maximum}.";
            throw new Unsupported("MILS-EOPTION", rangeMessage);
        }
        var typeMessage = $"feed {name} must be an integer.";
        throw new Unsupported("MILS-EOPTION", typeMessage);
    }

    /// <summary>
    /// True only for v2 IR when the system has a recorded role that is upper-caller or
    /// disconnected-external; a missing role gives false.
    /// </summary>
    internal static bool HasAnchoredRole(ControlProjectIr ir, bool isV2, string sysName) {
        if (isV2) {
            var role = MapModule.TryFind<string, RelativeSystemRole>(sysName, ir.SystemRoles);
            if (role != null) {
                return role.Value.IsUpperCaller || role.Value.IsDisconnectedExternal;
            }
        }
        return false;
    }
}
