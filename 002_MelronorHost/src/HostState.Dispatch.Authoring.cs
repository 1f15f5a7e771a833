using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The authoring tools that DispatchOperationUnsafe names: the workspace patch,
    // commit and reset over the revision map, the proposals of HostProposeEngine kept as
    // candidates, the agent plan and apply, and the work and flow views of a compiled source.
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>The staged patch of melronor.project.patch: (source, pending revision, base revision); null when none.</summary>
            internal Tuple<string, string, string> pendingPatch;

            /// <summary>The active revisions that commits replaced, newest last; melronor.project.reset returns to the last.</summary>
            internal readonly List<string> committedRevisionHistory = new List<string>();

            /// <summary>The answers of the workspace mutations by "operation|idempotency key": (canonical payload hash, result).</summary>
            internal readonly System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<string, JsonObject>> workspaceReceipts =
                new System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<string, JsonObject>>(StringComparer.Ordinal);

            /// <summary>The revision id of a compiled source: "rev-" and the first 8 hex digits of its canonical DS2 digest.</summary>
            internal static string revisionIdOf(string source, SdfDocument sdf, ControlProjectIr ir)
            {
                var enriched = CoreEngine.buildEnrichedSdfMetadata(source, sdf, ir.ScanPeriodMs);
                return "rev-" + enriched.Seal.CanonicalDs2Sha256.Replace("sha256:", "").Substring(0, 8);
            }

            private Tuple<string, SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr> analyzeText(string source, bool mutateActive) =>
                this.resolveRequestSourceAndAnalyze(FSharpOption<JsonObject>.Some(new JsonObject { ["source"] = source }), mutateActive);

            private static bool hasExplicitSourceArg(FSharpOption<JsonObject> payloadOpt) =>
                payloadOpt != null && payloadOpt.Value["source"] is JsonValue v && v.TryGetValue<string>(out string s) && !string.IsNullOrWhiteSpace(s);

            /// <summary>
            /// Runs a workspace mutation once per idempotency key: the same key and payload give
            /// the stored answer again, the same key with another payload is refused.
            /// </summary>
            private FSharpResult<JsonObject, Tuple<string, string>> onceByIdempotencyKey(string op, FSharpOption<JsonObject> payloadOpt, Func<FSharpResult<JsonObject, Tuple<string, string>>> run)
            {
                FSharpOption<string> keyOpt = HostProposeEngine.getIdempotencyKey(payloadOpt);
                if (keyOpt == null || keyOpt.Value.Length == 0) return run();
                string receiptKey = op + "|" + keyOpt.Value;
                string hash = this.computeCanonicalPayloadHash(op, payloadOpt);
                if (this.workspaceReceipts.TryGetValue(receiptKey, out var stored))
                {
                    if (!string.Equals(stored.Item1, hash, StringComparison.Ordinal))
                        return Fail("HOST-E409_IDEMPOTENCY_CONFLICT", $"idempotency_key '{keyOpt.Value}' was already used for {op} with another payload.");
                    JsonObject replay = stored.Item2.DeepClone().AsObject();
                    replay["idempotentReplay"] = JsonValue.Create(true);
                    return Ok(replay);
                }
                var result = run();
                if (result.IsOk) this.workspaceReceipts[receiptKey] = Tuple.Create(hash, result.ResultValue.DeepClone().AsObject());
                return result;
            }

            /// <summary>The CAS check of a workspace tool as an error result; null when the request may proceed.</summary>
            private FSharpResult<JsonObject, Tuple<string, string>>? casRefusal(FSharpOption<JsonObject> payloadOpt)
            {
                var cas = this.evaluateCasPrecondition(payloadOpt, new JsonObject());
                if (cas == null) return null;
                return Fail(cas.Value.Item2, cas.Value.Item3);
            }

            /// <summary>A sealDigest argument that differs from the given source's platform seal, as an error result; null when none is given or it matches.</summary>
            private static FSharpResult<JsonObject, Tuple<string, string>>? sealRefusal(FSharpOption<JsonObject> payloadOpt, string source, SdfDocument sdf, ControlProjectIr ir)
            {
                FSharpOption<string> given = HostProposeEngine.getProvidedSealDigest(payloadOpt);
                if (given == null) return null;
                string actual = CoreEngine.buildEnrichedSdfMetadata(source, sdf, ir.ScanPeriodMs).Seal.SealDigest;
                if (string.Equals(given.Value, actual, StringComparison.OrdinalIgnoreCase)) return null;
                return Fail("HOST-E409_SEAL_DIGEST_MISMATCH", $"sealDigest '{given.Value}' does not match platformSeal.sealDigest '{actual}' of the source.");
            }

            /// <summary>The base of a patch: the modelRevision's source when one is named, else the active source.</summary>
            private Tuple<string, string> patchBase(FSharpOption<JsonObject> payloadOpt)
            {
                string modelRevision = firstPayloadString(payloadOpt, "modelRevision");
                if (modelRevision.Length > 0 && !string.Equals(modelRevision, this.revision, StringComparison.Ordinal))
                {
                    var resolved = this.tryResolveRevisionSource(modelRevision);
                    if (resolved == null)
                        throw new Ds2SyntaxException("HOST-E404_REVISION_NOT_FOUND", $"Model revision '{modelRevision}' is unavailable; the active project was not substituted.");
                    return Tuple.Create(resolved.Value.Item2, modelRevision);
                }
                return Tuple.Create(this.activeSource, this.revision);
            }

            /// <summary>
            /// melronor.project.patch / model.adopt: the new source (explicit source, a stored
            /// candidate, or text edits on the base) is compiled and staged as the pending
            /// revision with its diff; the active revision stays until melronor.project.commit.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> projectPatchResult(string op, FSharpOption<JsonObject> payloadOpt) =>
                onceByIdempotencyKey(op, payloadOpt, () =>
                {
                    var refused = casRefusal(payloadOpt);
                    if (refused != null) return refused.Value;
                    var basePair = patchBase(payloadOpt);
                    string baseText = basePair.Item1, baseRevision = basePair.Item2;
                    if (!string.Equals(baseText, this.activeSource, StringComparison.Ordinal) || HostProposeEngine.getProvidedSealDigest(payloadOpt) != null)
                    {
                        var based = analyzeText(baseText, false);
                        refused = sealRefusal(payloadOpt, based.Item1, based.Item2, based.Item5);
                        if (refused != null) return refused.Value;
                    }
                    string candidateId = firstPayloadString(payloadOpt, "candidateId");
                    if (candidateId.Length > 0 && !this.candidateProposals.ContainsKey(candidateId) && !hasExplicitSourceArg(payloadOpt))
                        return Fail("HOST-E422_MISSING_ARGUMENT", $"Candidate '{candidateId}' is unknown; propose it with melronor.model.propose.");
                    bool hasTextEdits = payloadOpt != null && payloadOpt.Value["textEdits"] is JsonArray edits && edits.Count > 0;
                    string newText = ResolveSourceText(this, payloadOpt, candidateId.Length > 0 ? FSharpOption<string>.Some(candidateId) : null,
                        hasExplicitSourceArg(payloadOpt), hasTextEdits, baseText);
                    var analyzed = analyzeText(newText, false);
                    string pendingRevision = revisionIdOf(analyzed.Item1, analyzed.Item2, analyzed.Item5);
                    this.pendingPatch = Tuple.Create(newText, pendingRevision, baseRevision);
                    var result = new JsonObject();
                    result["activeRevision"] = JsonValue.Create(this.revision);
                    result["baseRevision"] = JsonValue.Create(baseRevision);
                    result["pendingRevision"] = JsonValue.Create(pendingRevision);
                    if (candidateId.Length > 0 && this.candidateProposals.ContainsKey(candidateId)) result["candidateId"] = JsonValue.Create(candidateId);
                    result["changed"] = JsonValue.Create(!string.Equals(baseText, newText, StringComparison.Ordinal));
                    result["diff"] = JsonValue.Create(HostProposeEngine.computeUnifiedDiff(baseText, newText));
                    result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(newText));
                    result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                    result["nextOperation"] = JsonValue.Create("melronor.project.commit");
                    addViewSections(result, payloadOpt, newText, pendingRevision, baseRevision, analyzed.Item2, analyzed.Item5);
                    return Ok(result);
                });

            /// <summary>Adds the view's sections: delta (against the base revision) unless summary, source and SDF in full.</summary>
            private void addViewSections(JsonObject result, FSharpOption<JsonObject> payloadOpt, string source, string targetRevision, string baseRevision, SdfDocument sdf, ControlProjectIr ir)
            {
                string view = this.getViewMode(payloadOpt, "full");
                if (string.Equals(view, "summary", StringComparison.Ordinal)) return;
                AddDeltaSection(result, source, targetRevision,
                    FSharpOption<Tuple<string, FSharpOption<Tuple<string, string, bool, bool>>>>.Some(Tuple.Create(baseRevision, this.tryResolveRevisionSource(baseRevision))), ir, null);
                if (string.Equals(view, "delta", StringComparison.Ordinal)) return;
                result["source"] = JsonValue.Create(source);
                result["sdf"] = HostSerializers.sdfToEnrichedJsonNode(source, sdf, ir);
            }

            /// <summary>Makes a source the active revision; the one it replaces is kept for melronor.project.reset.</summary>
            private JsonObject activateSource(string source)
            {
                string previous = this.revision;
                var analyzed = analyzeText(source, true);
                if (!string.Equals(previous, this.revision, StringComparison.Ordinal)) this.committedRevisionHistory.Add(previous);
                this.pendingPatch = null;
                var result = new JsonObject();
                result["revision"] = JsonValue.Create(this.revision);
                result["previousRevision"] = JsonValue.Create(previous);
                result["changed"] = JsonValue.Create(!string.Equals(previous, this.revision, StringComparison.Ordinal));
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(analyzed.Item1));
                result["workCount"] = JsonValue.Create(analyzed.Item5.Works.Length);
                return result;
            }

            /// <summary>
            /// melronor.project.commit / model.accept: the pending patch (or the given source)
            /// becomes the active revision, after the expected-revision check.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> projectCommitResult(string op, FSharpOption<JsonObject> payloadOpt) =>
                onceByIdempotencyKey(op, payloadOpt, () =>
                {
                    var refused = casRefusal(payloadOpt);
                    if (refused != null) return refused.Value;
                    string source = hasExplicitSourceArg(payloadOpt) ? payloadOpt.Value["source"].GetValue<string>()
                        : this.pendingPatch != null ? this.pendingPatch.Item1 : this.activeSource;
                    var analyzed = analyzeText(source, false);
                    refused = sealRefusal(payloadOpt, analyzed.Item1, analyzed.Item2, analyzed.Item5);
                    if (refused != null) return refused.Value;
                    JsonObject result = activateSource(source);
                    result["committed"] = JsonValue.Create(true);
                    string message = firstPayloadString(payloadOpt, "message");
                    if (message.Length > 0) result["message"] = JsonValue.Create(message);
                    return Ok(result);
                });

            /// <summary>
            /// melronor.project.reset: drops the pending patch and returns the workspace to the
            /// revision the last commit replaced.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> projectResetResult(FSharpOption<JsonObject> payloadOpt)
            {
                var result = new JsonObject();
                if (this.pendingPatch != null) result["discardedPendingRevision"] = JsonValue.Create(this.pendingPatch.Item2);
                this.pendingPatch = null;
                string from = this.revision;
                int last = this.committedRevisionHistory.Count - 1;
                var restore = last >= 0 ? this.tryResolveRevisionSource(this.committedRevisionHistory[last]) : null;
                if (restore != null)
                {
                    this.committedRevisionHistory.RemoveAt(last);
                    this.analyzeText(restore.Value.Item2, true);
                }
                result["revision"] = JsonValue.Create(this.revision);
                result["resetFrom"] = JsonValue.Create(from);
                result["reset"] = JsonValue.Create(!string.Equals(from, this.revision, StringComparison.Ordinal));
                string reason = firstPayloadString(payloadOpt, "reason");
                if (reason.Length > 0) result["reason"] = JsonValue.Create(reason);
                return Ok(result);
            }

            /// <summary>
            /// The proposal of HostProposeEngine for a goal over a document: a relation or
            /// interlock statement, explicit work durations, or (an optimisation goal, a
            /// targetCtMs, or no goal) the Healer scaling of the bottleneck Work. Gives
            /// (proposed document, strategy, changes).
            /// </summary>
            private static FSharpResult<Tuple<SdfDocument, string, JsonNode>, Tuple<string, string>> proposeForDocument(SdfDocument sdf, ControlProjectIr ir, FSharpOption<JsonObject> payloadOpt)
            {
                string goal = firstPayloadString(payloadOpt, "goal");
                if (goal.Length > 0)
                {
                    var relation = HostProposeEngine.tryApplyRelationGoal(sdf, FSharpOption<string>.Some(goal));
                    if (relation.IsError) return FSharpResult<Tuple<SdfDocument, string, JsonNode>, Tuple<string, string>>.NewError(relation.ErrorValue);
                    if (relation.ResultValue != null)
                        return FSharpResult<Tuple<SdfDocument, string, JsonNode>, Tuple<string, string>>.NewOk(Tuple.Create(relation.ResultValue.Value.Item1, "relation-goal", (JsonNode)JsonValue.Create(relation.ResultValue.Value.Item2)));
                    bool negative = System.Text.RegularExpressions.Regex.IsMatch(goal, "[-−]\\s*\\d+(?:\\.\\d+)?\\s*(ms|밀리초|sec|초|s(?![a-zA-Z]))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    var durations = HostProposeEngine.ProposeForGoal(sdf, goal, negative, null);
                    if (durations.IsError) return FSharpResult<Tuple<SdfDocument, string, JsonNode>, Tuple<string, string>>.NewError(durations.ErrorValue);
                    if (durations.ResultValue != null)
                    {
                        var changes = new JsonArray();
                        foreach (var t in durations.ResultValue.Value.Item2)
                            changes.Add(new JsonObject { ["work"] = t.Item1, ["label"] = t.Item2, ["fromMs"] = t.Item3, ["toMs"] = t.Item4 });
                        return FSharpResult<Tuple<SdfDocument, string, JsonNode>, Tuple<string, string>>.NewOk(Tuple.Create(durations.ResultValue.Value.Item1, "duration-goal", (JsonNode)changes));
                    }
                }
                IrWork bottleneck = ir.Works.OrderByDescending(w => w.DurationMs).FirstOrDefault();
                int sum = ir.Works.Sum(w => Math.Max(0, w.DurationMs));
                SdfDocument optimized = HostProposeEngine.synthesizeOptimizedSdf(sdf, HostProposeEngine.getTargetCtMs(payloadOpt),
                    bottleneck == null ? "" : bottleneck.QualifiedId, sum, ir.ScanPeriodMs * ir.Works.Length);
                var info = new JsonObject { ["bottleneckWork"] = bottleneck == null ? null : bottleneck.QualifiedId, ["beforeDurationSumMs"] = sum };
                FSharpOption<int> target = HostProposeEngine.getTargetCtMs(payloadOpt);
                if (target != null) info["targetCtMs"] = target.Value;
                return FSharpResult<Tuple<SdfDocument, string, JsonNode>, Tuple<string, string>>.NewOk(Tuple.Create(optimized, "optimize", (JsonNode)info));
            }

            /// <summary>Stores a proposed source as a candidate of its base revision and describes it.</summary>
            private JsonObject candidateResult(string baseText, string baseRevision, string proposedText, string strategy, JsonNode changes)
            {
                var analyzed = analyzeText(proposedText, false);
                string proposedRevision = revisionIdOf(analyzed.Item1, analyzed.Item2, analyzed.Item5);
                string candidateId = "cand-" + HostSerializers.computeSha256Hex(baseRevision + "|" + proposedText).Replace("sha256:", "").Substring(0, 12);
                this.candidateProposals[candidateId] = Tuple.Create(proposedText, baseRevision);
                var result = new JsonObject();
                result["candidateId"] = JsonValue.Create(candidateId);
                result["baseRevision"] = JsonValue.Create(baseRevision);
                result["proposedRevision"] = JsonValue.Create(proposedRevision);
                result["strategy"] = JsonValue.Create(strategy);
                if (changes != null) result["changes"] = changes;
                result["changed"] = JsonValue.Create(!string.Equals(baseText, proposedText, StringComparison.Ordinal));
                result["diff"] = JsonValue.Create(HostProposeEngine.computeUnifiedDiff(baseText, proposedText));
                result["proposedSource"] = JsonValue.Create(proposedText);
                result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                return result;
            }

            /// <summary>
            /// melronor.propose / agent.plan: the proposal for the goal (or targetCtMs) over the
            /// given source or the active one, kept as a candidate; the active project is not
            /// changed.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> proposeResult(string op, FSharpOption<JsonObject> payloadOpt)
            {
                var refused = casRefusal(payloadOpt);
                if (refused != null) return refused.Value;
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                var proposal = proposeForDocument(analyzed.Item2, analyzed.Item5, payloadOpt);
                if (proposal.IsError) return Fail(proposal.ErrorValue.Item1, proposal.ErrorValue.Item2);
                string baseText = CoreEngine.sdfToDs2Text(analyzed.Item2);
                string baseRevision = hasExplicitSourceArg(payloadOpt) ? revisionIdOf(analyzed.Item1, analyzed.Item2, analyzed.Item5) : this.revision;
                JsonObject result = candidateResult(baseText, baseRevision, CoreEngine.sdfToDs2Text(proposal.ResultValue.Item1), proposal.ResultValue.Item2, proposal.ResultValue.Item3);
                string goal = firstPayloadString(payloadOpt, "goal");
                if (goal.Length > 0) result["goal"] = JsonValue.Create(goal);
                result["nextOperation"] = JsonValue.Create(string.Equals(op, "melronor.agent.plan", StringComparison.Ordinal) ? "melronor.agent.apply" : "melronor.model.adopt");
                return Ok(result);
            }

            /// <summary>
            /// melronor.model.propose: a candidate from a goal (the engine's proposal over the
            /// base) or from the source, stored candidate or text edits on the base; adopt stages
            /// it at once as melronor.project.patch would.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> modelProposeResult(string op, FSharpOption<JsonObject> payloadOpt) =>
                onceByIdempotencyKey(op, payloadOpt, () =>
                {
                    var refused = casRefusal(payloadOpt);
                    if (refused != null) return refused.Value;
                    var basePair = patchBase(payloadOpt);
                    string baseText = basePair.Item1, baseRevision = basePair.Item2;
                    JsonObject result;
                    if (firstPayloadString(payloadOpt, "goal").Length > 0 || HostProposeEngine.getTargetCtMs(payloadOpt) != null)
                    {
                        var based = analyzeText(baseText, false);
                        var proposal = proposeForDocument(based.Item2, based.Item5, payloadOpt);
                        if (proposal.IsError) return Fail(proposal.ErrorValue.Item1, proposal.ErrorValue.Item2);
                        result = candidateResult(CoreEngine.sdfToDs2Text(based.Item2), baseRevision, CoreEngine.sdfToDs2Text(proposal.ResultValue.Item1), proposal.ResultValue.Item2, proposal.ResultValue.Item3);
                    }
                    else
                    {
                        string candidateId = firstPayloadString(payloadOpt, "candidateId");
                        bool hasTextEdits = payloadOpt != null && payloadOpt.Value["textEdits"] is JsonArray edits && edits.Count > 0;
                        string proposed = ResolveSourceText(this, payloadOpt, candidateId.Length > 0 ? FSharpOption<string>.Some(candidateId) : null,
                            hasExplicitSourceArg(payloadOpt), hasTextEdits, baseText);
                        result = candidateResult(baseText, baseRevision, proposed, "edit", null);
                    }
                    if (payloadBool(payloadOpt, "adopt", false))
                    {
                        var adopted = projectPatchResult("melronor.model.adopt", FSharpOption<JsonObject>.Some(new JsonObject { ["candidateId"] = result["candidateId"].GetValue<string>() }));
                        if (adopted.IsError) return adopted;
                        result["pendingRevision"] = adopted.ResultValue["pendingRevision"].DeepClone();
                    }
                    result["nextOperation"] = JsonValue.Create(result.ContainsKey("pendingRevision") ? "melronor.model.accept" : "melronor.model.adopt");
                    return Ok(result);
                });

            /// <summary>
            /// melronor.agent.apply: the planned edit (candidateId of melronor.agent.plan, or a
            /// source) becomes the active revision, after the expected-revision check.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> agentApplyResult(string op, FSharpOption<JsonObject> payloadOpt) =>
                onceByIdempotencyKey(op, payloadOpt, () =>
                {
                    string candidateId = firstPayloadString(payloadOpt, "candidateId");
                    bool known = candidateId.Length > 0 && this.candidateProposals.ContainsKey(candidateId);
                    if (!known && !hasExplicitSourceArg(payloadOpt))
                        return Fail("HOST-E422_MISSING_ARGUMENT", candidateId.Length > 0
                            ? $"Candidate '{candidateId}' is unknown; plan it with melronor.agent.plan."
                            : "melronor.agent.apply requires candidateId (from melronor.agent.plan) or source.");
                    var refused = casRefusal(payloadOpt);
                    if (refused != null) return refused.Value;
                    string source = ResolveSourceText(this, payloadOpt, known ? FSharpOption<string>.Some(candidateId) : null, hasExplicitSourceArg(payloadOpt), false, this.activeSource);
                    JsonObject result = activateSource(source);
                    if (known) result["candidateId"] = JsonValue.Create(candidateId);
                    result["applied"] = JsonValue.Create(true);
                    return Ok(result);
                });

            /// <summary>The IR work a workId names (id, qualified id, or its name or Flow.Name ending); the first declared when none is named.</summary>
            private static IrWork findWork(ControlProjectIr ir, string workId)
            {
                if (workId.Length == 0) return ir.Works.OrderBy(w => w.DeclarationOrder).FirstOrDefault();
                return ir.Works.FirstOrDefault(w => string.Equals(w.QualifiedId, workId, StringComparison.Ordinal) || string.Equals(w.Id, workId, StringComparison.Ordinal))
                    ?? ir.Works.FirstOrDefault(w => string.Equals(w.SourceName, workId, StringComparison.Ordinal) || w.QualifiedId.EndsWith("." + workId, StringComparison.Ordinal));
            }

            private static bool isRefOf(IrWork w, string reference) =>
                string.Equals(reference, w.Id, StringComparison.Ordinal) || string.Equals(reference, w.QualifiedId, StringComparison.Ordinal);

            /// <summary>melronor.work.inspect / model.inspect: one Work of the compiled source, its timing, guards and neighbours.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> workInspectResult(FSharpOption<JsonObject> payloadOpt)
            {
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                ControlProjectIr ir = analyzed.Item5;
                string workId = firstPayloadString(payloadOpt, "workId");
                IrWork work = findWork(ir, workId);
                if (work == null)
                    return Fail("HOST-E404_WORK_NOT_FOUND", workId.Length == 0 ? "The source declares no Work." : $"Work '{workId}' is not declared; known Works: {string.Join(", ", ir.Works.Select(w => w.QualifiedId))}.");
                var predecessors = new JsonArray();
                var successors = new JsonArray();
                foreach (IrEdgeGroup e in ir.Edges)
                {
                    bool from = e.Sources.Any(s => isRefOf(work, s.Ref)), to = e.Targets.Any(t => isRefOf(work, t.Ref));
                    if (to) foreach (var s in e.Sources) predecessors.Add(new JsonObject { ["work"] = s.Ref, ["op"] = e.Op.ToString(), ["reset"] = e.IsReset });
                    if (from) foreach (var t in e.Targets) successors.Add(new JsonObject { ["work"] = t.Ref, ["op"] = e.Op.ToString(), ["reset"] = e.IsReset });
                }
                var result = new JsonObject();
                result["workId"] = JsonValue.Create(work.Id);
                result["qualifiedId"] = JsonValue.Create(work.QualifiedId);
                result["name"] = JsonValue.Create(work.SourceName);
                result["system"] = JsonValue.Create(work.SystemName);
                result["flow"] = JsonValue.Create(work.FlowName);
                result["isOriginWork"] = JsonValue.Create(work.IsOriginWork);
                result["initialFinished"] = JsonValue.Create(work.InitialFinished);
                result["durationMs"] = JsonValue.Create(work.DurationMs);
                result["sensingMs"] = JsonValue.Create(work.SensingMs);
                result["watchdogMs"] = JsonValue.Create(work.ResolvedWatchdogMs);
                if (work.WhenExpr != null) result["when"] = JsonValue.Create(work.WhenExpr.Value);
                if (work.SkipWhenExpr != null) result["skipWhen"] = JsonValue.Create(work.SkipWhenExpr.Value);
                if (work.WhileExpr != null) result["while"] = JsonValue.Create(work.WhileExpr.Value);
                result["interlockCount"] = JsonValue.Create(work.Interlocks.Length);
                result["calls"] = new JsonArray(work.Calls.Select(c => (JsonNode)JsonValue.Create(c)).ToArray());
                result["predecessors"] = predecessors;
                result["successors"] = successors;
                result["entryWork"] = JsonValue.Create(ir.EntryWorkIds.Any(id => isRefOf(work, id)));
                result["workCount"] = JsonValue.Create(ir.Works.Length);
                return Ok(result);
            }

            /// <summary>
            /// melronor.flow.layout: each flow (or the named one) of the compiled source laid out
            /// in columns: a Work's column is its longest path of non-reset links from the flow's
            /// first Works, its row its place in that column by declaration.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> flowLayoutResult(FSharpOption<JsonObject> payloadOpt)
            {
                const int columnWidth = 200, rowHeight = 100;
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                ControlProjectIr ir = analyzed.Item5;
                string flowName = firstPayloadString(payloadOpt, "flowName");
                var flows = new JsonArray();
                foreach (var group in ir.Works.GroupBy(w => Tuple.Create(w.SystemName, w.FlowName)))
                {
                    if (flowName.Length > 0 && !string.Equals(group.Key.Item2, flowName, StringComparison.Ordinal)
                        && !string.Equals(group.Key.Item1 + "." + group.Key.Item2, flowName, StringComparison.Ordinal)) continue;
                    var works = group.OrderBy(w => w.DeclarationOrder).ToList();
                    var links = new List<Tuple<int, int, IrEdgeGroup>>();
                    foreach (IrEdgeGroup e in ir.Edges)
                        foreach (var s in e.Sources)
                            foreach (var t in e.Targets)
                            {
                                int si = works.FindIndex(w => isRefOf(w, s.Ref)), ti = works.FindIndex(w => isRefOf(w, t.Ref));
                                if (si >= 0 && ti >= 0) links.Add(Tuple.Create(si, ti, e));
                            }
                    // Longest path by relaxation, at most one pass per Work, so a cycle stops.
                    var column = new int[works.Count];
                    for (int pass = 0; pass < works.Count; pass++)
                    {
                        bool moved = false;
                        foreach (var l in links)
                        {
                            if (l.Item3.IsReset || l.Item1 == l.Item2 || column[l.Item2] >= column[l.Item1] + 1) continue;
                            column[l.Item2] = column[l.Item1] + 1;
                            moved = true;
                        }
                        if (!moved) break;
                    }
                    var rows = new Dictionary<int, int>();
                    var nodes = new JsonArray();
                    for (int i = 0; i < works.Count; i++)
                    {
                        rows.TryGetValue(column[i], out int row);
                        rows[column[i]] = row + 1;
                        nodes.Add(new JsonObject
                        {
                            ["workId"] = works[i].QualifiedId, ["name"] = works[i].SourceName, ["column"] = column[i], ["row"] = row,
                            ["x"] = column[i] * columnWidth, ["y"] = row * rowHeight, ["durationMs"] = works[i].DurationMs,
                        });
                    }
                    var edges = new JsonArray();
                    foreach (var l in links)
                        edges.Add(new JsonObject { ["from"] = works[l.Item1].QualifiedId, ["to"] = works[l.Item2].QualifiedId, ["op"] = l.Item3.Op.ToString(), ["reset"] = l.Item3.IsReset });
                    flows.Add(new JsonObject
                    {
                        ["system"] = group.Key.Item1, ["flow"] = group.Key.Item2, ["columns"] = column.Length == 0 ? 0 : column.Max() + 1,
                        ["width"] = (column.Length == 0 ? 0 : column.Max() + 1) * columnWidth, ["height"] = (rows.Count == 0 ? 0 : rows.Values.Max()) * rowHeight,
                        ["nodes"] = nodes, ["edges"] = edges,
                    });
                }
                if (flowName.Length > 0 && flows.Count == 0)
                    return Fail("HOST-E404_FLOW_NOT_FOUND", $"Flow '{flowName}' is not declared; known flows: {string.Join(", ", ir.Works.Select(w => w.FlowName).Distinct())}.");
                var result = new JsonObject();
                result["projectName"] = JsonValue.Create(ir.ProjectName);
                result["flows"] = flows;
                return Ok(result);
            }
        }
    }
}
