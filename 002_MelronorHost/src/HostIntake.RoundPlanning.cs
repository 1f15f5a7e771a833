/*
 * Plans the next step of an intake round and packages it as tool calls. decideSource is the entry
 * point: it takes the check, audit and behavior results plus the run view. It returns a tuple of
 * fidelity label, next-action code, announcement list and JSON call array, falling through to
 * DecideNoRound and then DecideBranchRound as earlier gates fail to match. Every non-empty call
 * array comes from sourceCalls, which wraps a "melronor.ai.probe" call whose arguments copy
 * selected payload fields and then apply overrides such as scans, runVerify or a rebuilt
 * inputSnapshot. PlanIntakeRequest separately narrows a lane group to one simulation target before
 * handing off to kjg.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Returns None unless exactly one system can be chosen and chains has an entry for it. The
    /// group must be non-empty, since the first lane's axis supplies the time scale.
    /// </summary>
    internal static FSharpOption<JsonObject> PlanIntakeRequest(IntakeRules r, Sheet sheet, ControlProjectIr ir, RunView run, FSharpFunc<string, string> e, List<Finding> found, Dictionary<string, IrWork> byId, FSharpSet<Tuple<string, string>> sheetWorks, Dictionary<string, FSharpSet<string>> chains, FSharpList<Lane> group, Unit unitVar) {
        FSharpOption<decimal> msPerUnitOpt = group.Head.Axis.msPerUnit;
        // A lane axis without msPerUnit falls back to a scale of 1.
        decimal msPerUnit = msPerUnitOpt != null ? msPerUnitOpt.Value : 1M;
        var boundaries = ListModule.Map<Lane, Boundary>(LaneBoundarySelector.Instance, group);
        // earliest and latest are built from different lane selectors, so the lowest and highest
        // Point can come from differently derived boundaries.
        Boundary earliest = ListModule.MinBy<Boundary, decimal>(FSharpFunc<Boundary, decimal>.FromConverter(boundary => boundary.Point), boundaries);
        boundaries = ListModule.Map<Lane, Boundary>(LaneBoundaryOrDefault.Instance, group);
        Boundary latest = ListModule.MaxBy<Boundary, decimal>(FSharpFunc<Boundary, decimal>.FromConverter(boundary => boundary.Point), boundaries);
        FSharpList<Row> workFacts = facts(sheet, "works");
        // liveMembers gathers, across all lanes, the call targets resolved against the sheet's
        // "works" fact rows; here it only feeds the ApiRunMatcher filter below.
        var liveMembers = new FSharpSet<string>(ListModule.Collect<Lane, string>(new LaneCallTargetResolver(workFacts), group));
        FSharpList<string> systems = ListModule.Distinct<string>(ListModule.Map<Tuple<string, int>, string>(TupleFirstSelector2.Instance, run.RoundTimes2));
        // The test "tail is non-null and its own tail is null" means exactly one element, so a
        // single distinct system is taken as is without matching. With zero or several systems,
        // ApiRunMatcher filters them. For example, round times ("A",1) and ("A",2) give systems
        // [A] and skip the filter.
        FSharpList<string> simulationTargets = systems.TailOrNull != null && systems.TailOrNull.TailOrNull == null
            ? systems
            : ListModule.Filter<string>(new ApiRunMatcher(ir, run, byId, liveMembers), systems);
        // Several matched systems are treated like none: no request is planned.
        if (simulationTargets.TailOrNull != null
         && simulationTargets.TailOrNull.TailOrNull == null
         && chains.ContainsKey(simulationTargets.HeadOrDefault)) {
            var simulationTarget = simulationTargets.HeadOrDefault;
            return kjg(r, ir, run, e, found, byId, sheetWorks, chains, group, msPerUnit, earliest, latest, simulationTarget, null);
        }
        return null;
    }

    /// <summary>
    /// extra is applied after the payload fields, so an entry with the same key, such as "scans",
    /// replaces the copied payload value.
    /// </summary>
    internal static JsonArray sourceCalls(string profile, JsonObject payload, string source, string sheetText, FSharpList<Tuple<string, JsonNode>> extra) {
        var obj = new JsonObject();
        _ = (obj["name"] = "melronor.ai.probe");
        var arguments = new JsonObject();
        _ = (arguments["source"] = source);
        _ = (arguments["intakeSheet"] = sheetText);
        _ = (arguments["guidanceProfile"] = profile);
        FSharpList<string> scan = FSharpList<string>.Cons("scans",
        FSharpList<string>.Cons("initialTokens",
        FSharpList<string>.Cons("externalStimulus", FSharpList<string>.Cons("inputSnapshot",
        FSharpList<string>.Empty))));
        // Walks the four fixed keys; keys absent from payload are left out rather than written as
        // null.
        for (; ; )
            if (scan.TailOrNull != null)
            {
                string name = scan.HeadOrDefault;
                JsonNode value = payload[name];
                if (value != null)
                _ = (arguments[name] = value.DeepClone());
                scan = scan.TailOrNull;
                continue;
            }
            else break;
        FSharpList<Tuple<string, JsonNode>> scan1 = extra;
        for (; ; )
            if (scan1.TailOrNull != null)
            {
                Tuple<string, JsonNode> value1 = scan1.HeadOrDefault;
                // Assigning through the indexer overwrites any earlier value stored under the same
                // key.
                _ = (arguments[value1.Item1] = value1.Item2);
                scan1 = scan1.TailOrNull;
                continue;
            }
            else break;
        _ = (obj["arguments"] = arguments);
        // The result is always a one-element array holding a single "melronor.ai.probe" call.
        return jarray(FSharpList<JsonNode>.Cons(obj, FSharpList<JsonNode>.Empty));
    }
    /// <summary>
    /// The two placeholder texts are sent as the source argument in place of source text.
    /// SameSourceCalls and FixedSourceCalls differ in which placeholder they send and in
    /// FixedSourceCalls taking no extra arguments.
    /// </summary>
    public static string sameSourcePlaceholderText => "<동일 원문 전체>";
    public static string fixedSourcePlaceholderText => "<fixGuidance대로 고친 전체 원문>";
    internal static JsonArray SameSourceCalls(JsonObject payload, string profile, FSharpList<Tuple<string, JsonNode>> extra) => sourceCalls(profile, payload, sameSourcePlaceholderText, "<같은 관찰표 객체>", extra);
    internal static JsonArray FixedSourceCalls(JsonObject payload, string profile, Unit unitVar0) => sourceCalls(profile, payload, fixedSourcePlaceholderText, "<같은 관찰표 객체>", FSharpList<Tuple<string, JsonNode>>.Empty);
    /// <summary>
    /// Uses the first "cycle" fact row matching system and reads its "mode"; returns None when no
    /// row matches.
    /// </summary>
    internal static FSharpOption<string> CycleMode(CheckResult result, string system) {
        var cycleOpt = ListModule.TryFind<Row>(new RowSystemPredicate2(system), facts(result.model, "cycle"));
        if (cycleOpt != null)
        {
            var cycle1 = cycleOpt.Value;
            return FSharpOption<string>.Some(ReadString(cycle1, "mode"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Keeps only the entries accepted by the predicate built from request; when none are accepted
    /// the result is empty.
    /// </summary>
    internal static FSharpList<Tuple<string, JsonNode>> FilterEntries(FSharpOption<JsonObject> request, FSharpList<Tuple<string, JsonNode>> entries) => ListModule.Filter<Tuple<string, JsonNode>>(new RequestValueMissingPredicate(request), entries);
    /// <summary>
    /// T only types the empty announcement list; the calls resend the same source with
    /// inputSnapshot rebuilt from request plus entries.
    /// </summary>
    internal static Tuple<string, string, FSharpList<T>, JsonArray> RerunWithInputs<T>(JsonObject payload, string profile, FSharpOption<JsonObject> request, string fidelity, FSharpList<Tuple<string, JsonNode>> entries) => new(
        fidelity, "RERUN_WITH_INPUTS", FSharpList<T>.Empty,
        SameSourceCalls(payload, profile, FSharpList<Tuple<string, JsonNode>>.Cons(
        new Tuple<string, JsonNode>("inputSnapshot", (JsonNode)withEntries(request, entries)),
         FSharpList<Tuple<string, JsonNode>>.Empty)));
    /// <summary>
    /// Order matters: remaining derived inputs win over any branch decision, so even a passing
    /// behavior result yields RERUN_WITH_INPUTS while filtered entries remain.
    /// </summary>
    internal static Tuple<string, string, FSharpList<string>, JsonArray> DecideBranchRound(CheckResult result, FSharpOption<BehaviorResult> behavior, RunView run, FSharpOption<ControlProjectIr> irOpt, JsonObject payload, string profile, FSharpOption<JsonObject> request, string fidelity, Unit unitVar) {
        // Without an IR nothing is derived and the branch checks run directly.
        FSharpOption<FSharpList<Tuple<string, JsonNode>>> options = irOpt != null
            ? deriveInputs(result.model, irOpt.Value, run)
            : null;
        FSharpOption<FSharpList<Tuple<string, JsonNode>>> matchValue1 = options != null
            ? FSharpOption<FSharpList<Tuple<string, JsonNode>>>.Some(FilterEntries(request, options.Value))
            : null;
        // Only a non-empty filtered list counts; an empty one falls through as if nothing was
        // derived.
        if (matchValue1 != null && matchValue1.Value.TailOrNull != null)
        {
            var entries1 = matchValue1.Value;
            return RerunWithInputs<string>(payload, profile, request, fidelity, entries1);
        }
        // A missing behavior result counts as not passed, which leads to REPORT_UNVERIFIED below.
        bool passed = behavior != null && behavior.Value.Passed;
        BranchPosition position = branchPosition(result.model, request);
        if (position is BranchPosition.Located located)
        {
            // At a located branch with no next one, a pass with index >= 0 reports; a negative
            // index or a failed behavior falls to REPORT_UNVERIFIED.
            if (located.next == null)
            {
                if (passed && located.index >= 0)
                    return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "REPORT", FSharpList<string>.Empty, new JsonArray());
            }
            else if (passed)
            {
                // With a further branch and a pass, that branch's entries are merged into
                // inputSnapshot and the same source is run again.
                var entries = located.next.Value;
                return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "RUN_BRANCHES", FSharpList<string>.Empty,
                 SameSourceCalls(payload, profile, FSharpList<Tuple<string, JsonNode>>.Cons(
                new Tuple<string, JsonNode>("inputSnapshot", (JsonNode)withEntries(request, entries)),
                 FSharpList<Tuple<string, JsonNode>>.Empty)));
            }
        }
        // Any other BranchPosition case, or a Located one not matched above, ends here.
        return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "REPORT_UNVERIFIED", FSharpList<string>.Empty, new JsonArray());
    }
    internal static Tuple<string, string, FSharpList<string>, JsonArray> DecideNoRound(CheckResult result, FSharpOption<BehaviorResult> behavior, RunView run, NoRoundCause cause, FSharpOption<ControlProjectIr> irOpt, JsonObject payload, string profile, FSharpOption<JsonObject> request, bool behaviorErrors, bool continuousOnly, string fidelity, bool semanticInconclusiveRound, Unit unitVar) {
        // This block applies only to runs without a round that are not purely continuous. If its
        // semantic test fails, control drops to the general checks below rather than returning.
        if (noRound(run) && !continuousOnly) {
            if (string.Equals(run.Semantic2, "PASS") || semanticInconclusiveRound) {
                string causeText = cause.causeText;
                FSharpOption<int> scanLimit = cause.recommendedScanLimit;
                // A short-scan cause without a recommended limit is not rerun here. With causeText
                // SCANS_SHORT and a limit of 500, the RERUN call carries scans = 500 in place of
                // the payload's scans.
                if (string.Equals(causeText, "SCANS_SHORT") && scanLimit != null) {
                    return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "RERUN", FSharpList<string>.Empty,
                     SameSourceCalls(payload, profile, FSharpList<Tuple<string, JsonNode>>.Cons(
                    new Tuple<string, JsonNode>("scans", (JsonNode)JsonValue.Create(scanLimit.Value)),
                     FSharpList<Tuple<string, JsonNode>>.Empty)));
                }
                // Behavior errors outrank branch exploration here, just as in the general path
                // below.
                if (string.Equals(causeText, "SELF_OBSERVE_SHORTCUT") || behaviorErrors) {
                    return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "FIX_SOURCE", FSharpList<string>.Empty, FixedSourceCalls(payload, profile, null));
                }
                return DecideBranchRound(result, behavior, run, irOpt, payload, profile, request, fidelity, null);
            }
        }
        // Outside the first block, an inconclusive semantic is accepted only for continuous-only
        // runs; anything else but PASS ends unverified.
        if (!(string.Equals(run.Semantic2, "PASS") || (continuousOnly && semanticInconclusiveRound))) {
            return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "REPORT_UNVERIFIED", FSharpList<string>.Empty, new JsonArray());
        }
        if (behaviorErrors) {
            return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "FIX_SOURCE", FSharpList<string>.Empty, FixedSourceCalls(payload, profile, null));
        }
        // nextBranch is used here rather than branchPosition, so no pass check or index test
        // applies before RUN_BRANCHES.
        FSharpOption<FSharpList<Tuple<string, JsonNode>>> matchValue = nextBranch(result.model, request);
        if (matchValue != null)
        {
            var entries = matchValue.Value;
            return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "RUN_BRANCHES", FSharpList<string>.Empty,
             SameSourceCalls(payload, profile, FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("inputSnapshot", (JsonNode)withEntries(request, entries)),
             FSharpList<Tuple<string, JsonNode>>.Empty)));
        }
        return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "REPORT", FSharpList<string>.Empty, new JsonArray());
    }
    /// <summary>
    /// Gates run in a fixed order and the first match wins: sheet fix, direct report or question,
    /// compile failure, audit errors, verify not requested, then DecideNoRound.
    /// </summary>
    internal static Tuple<string, string, FSharpList<string>, JsonArray> decideSource(CheckResult result, FSharpOption<AuditResult> auditOpt, FSharpOption<BehaviorResult> behavior, RunView run, NoRoundCause cause, FSharpOption<ControlProjectIr> irOpt, JsonObject payload, string profile) {
        var request = snapshotOf(payload);
        // decide yields fidelity, next action and announcements; the announcements are carried
        // through only in the first two returns below.
        Tuple<string, string, FSharpList<string>> decision = decide(result);
        string fidelity = decision.Item1;
        string next = decision.Item2;
        FSharpList<string> announce = decision.Item3;
        bool behaviorErrors = behavior != null && ListModule.Exists<Finding>(ErrorFindingPredicate.Instance, behavior.Value.Findings2);
        // continuousOnly needs an IR and at least one API round, because ForAll is true on an
        // empty list.
        bool continuousOnly = irOpt != null && run.ApiRounds2.TailOrNull != null
            && ListModule.ForAll<ApiRound>(new AutoRoundLabelPredicate(result, irOpt.Value), run.ApiRounds2);
        // The sheet fix keeps the same-source placeholder but passes a different sheet placeholder
        // from the one SameSourceCalls uses.
        if (string.Equals(next, "FIX_SHEET"))
            return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, "FIX_SHEET", announce, sourceCalls(profile, payload, sameSourcePlaceholderText,
             "<관찰표 객체 전체>", FSharpList<Tuple<string, JsonNode>>.Empty));
        if ((string.Equals(next, "REPORT") || string.Equals(next, "ASK_USER")))
            return new Tuple<string, string, FSharpList<string>, JsonArray>(fidelity, next, announce, new JsonArray());
        // From here on, the fidelity slot no longer carries decide's value: it holds NOT_CHECKED,
        // GAPS or the coherence label.
        if (!run.CompileOk2) {
            return new Tuple<string, string, FSharpList<string>, JsonArray>("NOT_CHECKED", "FIX_SOURCE", FSharpList<string>.Empty, FixedSourceCalls(payload, profile, null));
        }
        // Errors in the audit force a source fix even when the compile passed.
        if (auditOpt != null && ListModule.Exists<Finding>(ErrorFindingPredicateAlt.Instance, auditOpt.Value.FindingList)) {
            return new Tuple<string, string, FSharpList<string>, JsonArray>("GAPS", "FIX_SOURCE", FSharpList<string>.Empty, FixedSourceCalls(payload, profile, null));
        }
        // With no audit the label is NOT_CHECKED; otherwise behavior errors alone decide between
        // GAPS and CONSISTENT.
        string coherence = (auditOpt == null)
        ? "NOT_CHECKED"
        : (behaviorErrors ? "GAPS" : "CONSISTENT");
        // laneInconclusive becomes DecideNoRound's semanticInconclusiveRound. It needs both an
        // INCONCLUSIVE semantic and one of the five listed evidence codes.
        bool laneInconclusive = string.Equals(run.Semantic2, "INCONCLUSIVE")
    && (string.Equals(run.Evidence2, "VERIFIED_INCONCLUSIVE_NO_ROUND")
     || string.Equals(run.Evidence2, "VERIFIED_INCONCLUSIVE_HORIZON_IN_FLIGHT")
     || string.Equals(run.Evidence2, "VERIFIED_INCONCLUSIVE_IN_FLIGHT")
     || string.Equals(run.Evidence2, "INCONCLUSIVE_NO_ROUND")
     || string.Equals(run.Evidence2, "INCONCLUSIVE"));
        // When verification was not requested, the run is repeated with runVerify set to true
        // before any round or branch decision is made.
        if (string.Equals(run.VerifyStatus2, "NOT_REQUESTED")) {
            return new Tuple<string, string, FSharpList<string>, JsonArray>(coherence, "RERUN", FSharpList<string>.Empty,
             SameSourceCalls(payload, profile, FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("runVerify", (JsonNode)JsonValue.Create(true)),
             FSharpList<Tuple<string, JsonNode>>.Empty)));
        }
        else {
            return DecideNoRound(result, behavior, run, cause, irOpt, payload, profile, request, behaviorErrors, continuousOnly, coherence,
             laneInconclusive, null);
        }
    }
}
