/*
 * Builds the JSON intake result for submitted source by chaining stages, where each stage runs
 * only if the earlier ones passed. respondSource checks the sheet, reads the run result, then runs
 * audit and behavior, merges their findings, trims them to the profile caps and records each cut
 * in ts. Those cuts then feed report and fitToCap. respondKitWithSource wraps respond with source
 * calls, and decorateProbeArgument narrows the JSON schema of the probe tool's arguments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Host;

public static partial class HostIntake
{
    public static SourceOutcome respondSource(IntakeRules r, string profile,
        FSharpOption<FSharpList<string>> kinds, SheetInput input, JsonObject payload,
        JsonObject result, FSharpOption<AuditInput> auditInput, NoRoundCause cause)
    {
        var caps = capsFor(r, profile);
        var chk = check(r, input, true);
        var sheet = chk.model;
        var rv = runView(result);

        FSharpOption<AuditResult> auditOpt = null;
        // Audit needs a successful compile, no IntakeS1 error from the check and an audit input;
        // if audit throws, auditOpt stays null and the response carries on without it.
        if (rv.CompileOk2 && !ListModule.Exists(IntakeS1ErrorPredicate.Instance, chk.findings2) && auditInput != null)
        {
            var ai = auditInput.Value;
            try { auditOpt = FSharpOption<AuditResult>.Some(audit(r, sheet, ai)); }
            catch (Exception) { auditOpt = null; }
        }
        FSharpOption<BehaviorResult> behavior = null;
        // Behavior needs an exact "OK" verify status and a present, error-free audit, so a failed
        // or thrown audit also leaves behavior null.
        if (string.Equals(rv.VerifyStatus2, "OK") && rv.CompileOk2
            && !ListModule.Exists(ErrorFindingPredicateSecond.Instance, chk.findings2)
            && auditOpt != null && !ListModule.Exists(ErrorFindingPredicateThird.Instance, auditOpt.Value.FindingList)
            && auditInput != null)
        {
            var ai = auditInput.Value;
            try { behavior = FSharpOption<BehaviorResult>.Some(behaviorOf(r, sheet, ai.Project, rv, cause, snapshotOf(payload))); }
            catch (Exception) { behavior = null; }
        }
        // Findings are joined as check, then audit, then behavior, and sortFindings sets the final
        // order.
        var all = ListModule.Append(chk.findings2,
            ListModule.Append(auditOpt == null ? ListModule.Empty<Finding>() : auditOpt.Value.FindingList,
                               behavior == null ? ListModule.Empty<Finding>() : behavior.Value.Findings2));
        var sorted = sortFindings(all);

        FSharpOption<Coverage> cov = chk.detail.coverage;
        var project = auditInput == null ? null : FSharpOption<ControlProjectIr>.Some(auditInput.Value.Project);
        var src = decideSource(chk, auditOpt, behavior, rv, cause, project, payload, profile);
        var obj = new JsonObject();
        // Every key in resultKeys is set to null first, so any key not filled below is still
        // written as an explicit null.
        foreach (var k in resultKeys) obj[k] = null;
        obj["schema"] = "melronor-intake-result/1";
        obj["serverPerception"] = "NONE";
        obj["rulesVersion"] = r.version;
        obj["rulesSha256"] = r.sha256;
        // An explicit kinds list wins; otherwise kinds come from the sheet's source rows, minus
        // those NonUserKindPredicate matches, with duplicates removed.
        var kindPass = kinds != null ? kinds.Value : ListModule.Distinct(ListModule.Filter(NonUserKindPredicate.Instance,
            ListModule.Map(RowKindSelector.Instance, sheet.Sources3)));
        obj["kinds"] = jarray(ListModule.Map(StringToJsonNodeConverter.Instance, kindPass));
        obj["profile"] = profile;
        var ss = sheetSummary(sheet);
        obj["sheet"] = ss;
        obj["fidelity"] = src.Item1;
        obj["nextAction"] = src.Item2;

        var ts = new List<Tuple<string, int>>();
        // Audit findings that match HasKindPredicate, capped at capFour, become the guidance items
        // mapped at return.
        var fallbackInfo = auditOpt == null ? null : ListModule.Truncate(caps.capFour, ListModule.Filter(HasKindPredicate.Instance, auditOpt.Value.FindingList));
        var fbItems = fallbackInfo ?? ListModule.Empty<Finding>();
        // The compact profile hides findings already covered by guidance. For example, with 10
        // sorted findings, 3 guided and capThree 5, visContract has 7 and pv has 5, so
        // findingsOmitted is 5 and ts gets 3 and 2.
        var visContract = string.Equals(profile, "compact") ? ListModule.Filter(new NotGuidedPredicate(fbItems), sorted) : sorted;
        var pv = ListModule.Truncate(caps.capThree, visContract);
        obj["findings"] = jarray(ListModule.Map(FindingToJsonNodeConverter.Instance, pv));
        var totals = new JsonObject();
        foreach (var sev in new[] { "error", "warning", "info" })
            totals[sev] = ListModule.Filter(new SeverityPredicate(sev), sorted).Length;
        obj["findingsTotal"] = totals;
        obj["findingsOmitted"] = sorted.Length - pv.Length;
        if (sorted.Length > visContract.Length) recordOmitted(ts, "findings(fixGuidance)", sorted.Length - visContract.Length);
        if (visContract.Length > pv.Length) recordOmitted(ts, "findings", visContract.Length - pv.Length);

        if (cov != null)
        {
            var co = cov.Value;
            var uasc = new JsonObject { ["tokens"] = co.tokenCount, ["bound"] = co.boundCount, ["used"] = co.usedCount, ["ignored"] = co.ignoredCount };
            var us = ListModule.Truncate(caps.capSix, co.unusedList);
            // The coverage unused list is cut to capSix, and the count of dropped entries goes
            // into ts.
            if (co.unusedList.Length > us.Length) recordOmitted(ts, "coverage.unused", co.unusedList.Length - us.Length);
            uasc["unused"] = jarray(ListModule.Map(new RuleTupleToJsonNodeConverter(r), us));
            obj["coverage"] = uasc;
        }
        if (auditOpt != null)
        {
            var a = auditOpt.Value;
            obj["audit"] = new JsonObject { ["facts"] = a.FactCount, ["realized"] = a.RealizedCount,
                ["assumedMarked"] = a.AssumedMarkedCount, ["unmarked"] = a.UnmarkedCount, ["notInSheet"] = a.NotInSheetCount };
        }
        // The behavior summary is written only for an "OK" verify status, and behavior may still
        // be null at that point.
        if (string.Equals(rv.VerifyStatus2, "OK")) WriteBehaviorSummary(result, caps, rv, behavior, obj, null);
        obj["questions"] = jarray(ListModule.Map(TextValueConverter.Instance, src.Item3));

        // ts already holds every omission made above, so report can list them.
        var rep = report(r, caps, sheet, ((JsonObject)ss)["sha256"].GetValue<string>(), ts);
        // ((JsonObject)ss)["sha256"].GetValue<string>() is the sheet-level sha returned by sheetSummary above.
        var prem = new JsonObject();
        var snapshot = snapshotOf(payload);
        prem["inputSnapshot"] = snapshot == null ? null : snapshot.Value.DeepClone();
        prem["assumedInputs"] = jarray(ListModule.Map(TextNodeConverter.Instance, rv.AssumedInputs2));
        rep["premises"] = prem;
        // A missing source is hashed as empty text; the hash is lowercase hex with a "sha256:"
        // prefix.
        var srcText2 = payload["source"] != null ? nodeString(payload["source"]) : "";
        var hash = "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(srcText2))).ToLowerInvariant();
        rep["sourceSha256"] = hash;
        obj["report"] = rep;

        // fitToCap runs last so the capTwo limit applies to the finished object, report included,
        // and it is given the same ts list.
        fitToCap(r, obj, caps.capTwo, ts);

        // CRLF is normalized before splitting so the guidance mapper sees one entry per line; a
        // lone CR is not split.
        var lines = srcText2.Replace("\r\n", "\n").Split('\n');

        return new SourceOutcome(obj, src.Item2, src.Item4,
            ListModule.Map(new FindingGuidanceMapper(r, lines), fbItems));
    }

    public static IntakeOutcome respondKitWithSource(IntakeRules r, string profile,
        FSharpList<string> kinds, JsonObject payload, Lazy<JsonObject> syntaxTemplates)
    {
        var o = respond(r, profile, FSharpOption<FSharpList<string>>.Some(kinds), null, syntaxTemplates);
        // The intake JSON and next action come from respond, and only the calls list is replaced
        // by sourceCalls with fixed text arguments and no extra pairs.
        return new IntakeOutcome(o.intakeJson, o.nextActionText, sourceCalls(profile, payload, "<동일 원문 전체>", "<관찰표 객체 전체>", ListModule.Empty<Tuple<string, JsonNode>>()));
    }

    public static void decorateProbeArgument(string toolName, string argName, JsonObject property)
    {
        // Arguments of any other tool are left as they are.
        if (!string.Equals(toolName, "melronor.ai.probe")) return;
        if (string.Equals(argName, "intake")){
            // Intake items are limited to the rule kinds, and one to four of them are required.
            var evItems = new JsonObject { ["type"] = "string", ["enum"] = jarray(ListModule.Map(TextJsonConverter.Instance, rules.Value.kinds)) };
            property["items"] = evItems;
            property["minItems"] = 1; property["maxItems"] = 4;
        } else if (string.Equals(argName, "intakeSheet")) {
            // This replaces any existing properties and required entries with a single required
            // schema constant.
            var ps = new JsonObject { ["type"] = "string", ["const"] = "melronor-intake/1" };
            property["properties"] = new JsonObject { ["schema"] = ps };
            property["required"] = jarray(ListModule.OfArray(new[] { (JsonNode)"schema" }));
        }
    }

    /// <summary>F# "key exists with a non-null value"</summary>
    internal static bool present(JsonObject payload, string key)
        => payload.ContainsKey(key) && payload[key] != null;
}
