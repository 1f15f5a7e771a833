/*
 * Turns a JSON result object into a RunView record and supplies that record's hash and equality
 * helpers, along with helpers for branch signals, input snapshots and request keys. runView looks
 * up the check, verify, semantic, trace, round and plan nodes once, then reads each field through
 * child, nodeString, kindOf, intOf and singleton selector objects. A missing or wrongly shaped
 * node becomes an empty list or map, None, null or 0 rather than an error. The equality helpers
 * come in chained pairs: EqualsRoundAndPlan finishes by calling EqualsPlanAndRounds, and
 * EqualsRunViewStructuralTail finishes by calling EqualsRunViewStructural.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Folds 21 RunView fields into one accumulator in a fixed order, so reordering or adding a
    /// line changes every hash produced. Strings go through HashText, booleans count as 1 or 0, and
    /// list, map and option fields are hashed through comp.
    /// </summary>
    internal static int HashRunView(IEqualityComparer comp, RunView @this, Unit unitVar)
    {
        // Shifts the accumulator left 6 and right 2, then adds both to the value and the constant;
        // for example Mix(0, 5) = -1640531527 + 5 + 0 = -1640531522. In C#'s default unchecked
        // context, overflow wraps instead of throwing.
        static int Mix(int acc, int value) => -1640531527 + (value + ((acc << 6) + (acc >> 2)));
        // A null string hashes to 0, the same as any string whose hash is 0. string.GetHashCode is
        // randomized per process on modern .NET, so these hashes must not be stored or compared
        // across runs.
        static int HashText(string text) => text == null ? 0 : text.GetHashCode();

        int hash = 0;
        hash = Mix(hash, @this.RoundTimes2.GetHashCode(comp));
        hash = Mix(hash, @this.Unmeasured2.GetHashCode(comp));
        hash = Mix(hash, @this.GoingWorks2.GetHashCode(comp));
        // Map and option fields use the generic comparer-aware hash, so comp also decides how
        // their keys and values hash.
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.Normal2));
        hash = Mix(hash, @this.PlanExceedsCap ? 1 : 0);
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.PlannedCommands2));
        hash = Mix(hash, @this.DefaultRounds2);
        hash = Mix(hash, @this.InFlight2);
        hash = Mix(hash, @this.ApiRounds2.GetHashCode(comp));
        hash = Mix(hash, HashText(@this.Runtime));
        hash = Mix(hash, @this.AssumedValues2.GetHashCode(comp));
        hash = Mix(hash, @this.AssumedInputs2.GetHashCode(comp));
        hash = Mix(hash, @this.Unreached2.GetHashCode(comp));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.RoundEvidence2));
        hash = Mix(hash, HashText(@this.Verdict2));
        hash = Mix(hash, HashText(@this.Evidence2));
        hash = Mix(hash, HashText(@this.Semantic2));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<JsonObject>>(comp, @this.Hint2));
        hash = Mix(hash, HashText(@this.VerifyCode2));
        hash = Mix(hash, HashText(@this.VerifyStatus2));
        hash = Mix(hash, @this.CompileOk2 ? 1 : 0);
        return hash;
    }

    /// <summary>
    /// Compares the plan and round fields with &amp;&amp; short-circuiting, so the cheap int and
    /// bool checks run before the map and list comparisons. The structural comparisons go through
    /// comp.
    /// </summary>
    internal static bool EqualsPlanAndRounds(RunView @this, RunView obj, IEqualityComparer comp, Unit unitVar)
    {
        return @this.InFlight2 == obj.InFlight2
            && @this.DefaultRounds2 == obj.DefaultRounds2
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.PlannedCommands2, obj.PlannedCommands2)
            && @this.PlanExceedsCap == obj.PlanExceedsCap
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.Normal2, obj.Normal2)
            && @this.GoingWorks2.Equals(obj.GoingWorks2, comp)
            && @this.Unmeasured2.Equals(obj.Unmeasured2, comp)
            && @this.RoundTimes2.Equals(obj.RoundTimes2, comp);
    }

    /// <summary>
    /// Compares the verdict, evidence, assumption, runtime and API-round fields, then hands the
    /// plan fields to EqualsPlanAndRounds. string.Equals is ordinal and treats two nulls as equal.
    /// </summary>
    internal static bool EqualsRoundAndPlan(RunView @this, RunView obj, IEqualityComparer comp, Unit unitVar)
    {
        return string.Equals(@this.Verdict2, obj.Verdict2)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.RoundEvidence2, obj.RoundEvidence2)
            && @this.Unreached2.Equals(obj.Unreached2, comp)
            && @this.AssumedInputs2.Equals(obj.AssumedInputs2, comp)
            && @this.AssumedValues2.Equals(obj.AssumedValues2, comp)
            && string.Equals(@this.Runtime, obj.Runtime)
            && @this.ApiRounds2.Equals(obj.ApiRounds2, comp)
            && EqualsPlanAndRounds(@this, obj, comp, null);
    }

    /// <summary>
    /// Same kind of field chain as EqualsPlanAndRounds plus Runtime and ApiRounds2, but it uses the
    /// generic equality that takes no external comparer.
    /// </summary>
    internal static bool EqualsRunViewStructural(RunView @this, RunView obj, Unit unitVar)
    {
        return string.Equals(@this.Runtime, obj.Runtime)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ApiRound>>(@this.ApiRounds2, obj.ApiRounds2)
            && @this.InFlight2 == obj.InFlight2
            && @this.DefaultRounds2 == obj.DefaultRounds2
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(@this.PlannedCommands2, obj.PlannedCommands2)
            && @this.PlanExceedsCap == obj.PlanExceedsCap
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(@this.Normal2, obj.Normal2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.GoingWorks2, obj.GoingWorks2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.Unmeasured2, obj.Unmeasured2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, int>>>(@this.RoundTimes2, obj.RoundTimes2);
    }

    /// <summary>
    /// Checks the verify, hint, semantic, evidence and assumption fields first, then relies on
    /// EqualsRunViewStructural for the remaining ones.
    /// </summary>
    internal static bool EqualsRunViewStructuralTail(RunView @this, RunView obj, Unit unitVar)
    {
        return string.Equals(@this.VerifyCode2, obj.VerifyCode2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<JsonObject>>(@this.Hint2, obj.Hint2)
            && string.Equals(@this.Semantic2, obj.Semantic2)
            && string.Equals(@this.Evidence2, obj.Evidence2)
            && string.Equals(@this.Verdict2, obj.Verdict2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.RoundEvidence2, obj.RoundEvidence2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.Unreached2, obj.Unreached2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.AssumedInputs2, obj.AssumedInputs2)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, JsonNode>>>(@this.AssumedValues2, obj.AssumedValues2)
            && EqualsRunViewStructural(@this, obj, null);
    }

    /// <summary>
    /// A non-array or null node yields an empty list. Within an array, only elements for which
    /// ArrayTextSelectors produces a value are kept, in array order.
    /// </summary>
    internal static FSharpList<string> ReadUnreachedWorks(JsonNode node)
    {
        if (node is JsonArray array)
        {
            return SeqModule.ToList<string>(SeqModule.Choose<JsonNode, string>(ArrayTextSelectors.Instance, array));
        }
        return FSharpList<string>.Empty;
    }

    internal static RunView runView(JsonObject result)
    {
        // The indexer yields null for an absent key; these nodes are reused by every read below.
        JsonNode check = result["check"];
        JsonNode verify = child(check, "verify");
        JsonNode semantic = result["semanticVerification"];
        JsonNode trace = child(verify, "traceSummary");
        JsonNode rounds = result["roundSummary"];
        JsonNode plan = result["verifyPlan"];

        // True only for the exact, case-sensitive text "OK"; a missing value or any other text
        // gives false.
        bool compileOk = string.Equals(nodeString(child(check, "compile")), "OK");
        string verifyStatus = nodeString(child(verify, "status"));
        string verifyCode = nodeString(child(verify, "code"));
        // A null option is F#'s None, so a missing hint or one that is not a JSON object gives
        // None.
        FSharpOption<JsonObject> hint = child(verify, "inputSnapshotHint") is JsonObject hintObject
            ? FSharpOption<JsonObject>.Some(hintObject)
            : null;
        string semanticStatus = nodeString(child(semantic, "status"));
        string evidenceStatus = nodeString(child(semantic, "evidenceStatus"));
        string verdict = nodeString(result["verdict"]);

        FSharpOption<bool> roundEvidence;
        // Three states: JSON true or false become Some, and every other kind kindOf reports
        // becomes None, so "absent" stays distinct from "false".
        switch (kindOf(child(rounds, "roundEvidence")))
        {
            case JsonValueKind.True:
                roundEvidence = FSharpOption<bool>.Some(true);
                break;
            case JsonValueKind.False:
                roundEvidence = FSharpOption<bool>.Some(false);
                break;
            default:
                roundEvidence = null;
                break;
        }

        FSharpList<string> unreached = ReadUnreachedWorks(result["unreachedWorks"]);

        // assumedInputs and assumedValues walk the same array with different selectors, and each
        // drops elements on its own, so the two lists can differ in length.
        FSharpList<string> assumedInputs = child(semantic, "assumedInputs") is JsonArray inputArray
            ? SeqModule.ToList<string>(SeqModule.Choose<JsonNode, string>(AssumedInputSelectors.Instance, inputArray))
            : FSharpList<string>.Empty;

        FSharpList<Tuple<string, JsonNode>> assumedValues = child(semantic, "assumedInputs") is JsonArray valueArray
            ? SeqModule.ToList<Tuple<string, JsonNode>>(SeqModule.Choose<JsonNode, Tuple<string, JsonNode>>(AssumedInputPairSelectors.Instance, valueArray))
            : FSharpList<Tuple<string, JsonNode>>.Empty;

        string runtime = nodeString(child(result["runtimeMeasurement"], "status"));

        FSharpList<ApiRound> apiRounds = child(rounds, "apiRounds") is JsonArray roundArray
            ? SeqModule.ToList<ApiRound>(SeqModule.Choose<JsonNode, ApiRound>(ApiRoundParser.Instance, roundArray))
            : FSharpList<ApiRound>.Empty;

        FSharpOption<int> inFlightValue = intOf(child(rounds, "commandRoundsInFlight"));
        // A missing or non-integer count becomes 0, so "absent" cannot be told apart from an
        // explicit 0.
        int inFlight = inFlightValue != null ? inFlightValue.Value : 0;

        // A missing or non-integer defaultRounds also becomes 0.
        FSharpOption<int> defaultRoundsValue = intOf(result["defaultRounds"]);
        int defaultRounds = defaultRoundsValue != null ? defaultRoundsValue.Value : 0;

        // Names chosen by ApiNameSelector are grouped by PlannedCommandKeySelectors and counted.
        // For example, three chosen names where two map to the same key give a map with one entry
        // of 2 and one entry of 1.
        FSharpMap<string, int> plannedCommands = child(plan, "plannedCommands") is JsonArray plannedArray
            ? MapModule.OfSeq<string, int>(SeqModule.CountBy<string, string>(
                PlannedCommandKeySelectors.Instance,
                SeqModule.Choose<JsonNode, string>(ApiNameSelector.Instance, plannedArray)))
            : MapModule.Empty<string, int>();

        // Only a JSON true sets the flag; false, a missing node or the string "true" all leave it
        // false.
        bool planExceedsCap = kindOf(child(plan, "planExceedsScansCap")) == JsonValueKind.True;

        // Entries that IntEntryParser rejects are left out of the map rather than stored as 0.
        FSharpMap<string, int> normal = child(trace, "workNormalCompletions") is JsonObject normalObject
            ? MapModule.OfSeq<string, int>(SeqModule.Choose<KeyValuePair<string, JsonNode>, Tuple<string, int>>(IntEntryParser.Instance, normalObject))
            : MapModule.Empty<string, int>();

        FSharpList<string> goingWorks = child(trace, "finalPhases") is JsonObject phaseObject
            ? SeqModule.ToList<string>(SeqModule.Choose<KeyValuePair<string, JsonNode>, string>(FinalPhaseSelectors.Instance, phaseObject))
            : FSharpList<string>.Empty;

        // Two nested lookups: a missing guardInputs or unmeasuredReferencedInputs node gives an
        // empty list.
        FSharpList<string> unmeasured = child(child(verify, "guardInputs"), "unmeasuredReferencedInputs") is JsonArray unmeasuredArray
            ? SeqModule.ToList<string>(SeqModule.Choose<JsonNode, string>(NameOrStringSelector.Instance, unmeasuredArray))
            : FSharpList<string>.Empty;

        FSharpList<Tuple<string, int>> roundTimes = child(child(verify, "apiAdmission"), "rounds") is JsonArray admissionArray
            ? SeqModule.ToList<Tuple<string, int>>(SeqModule.Choose<JsonNode, Tuple<string, int>>(ApiAdmissionSelectors.Instance, admissionArray))
            : FSharpList<Tuple<string, int>>.Empty;

        // The arguments are positional, so their order has to match RunView's constructor exactly.
        return new RunView(compileOk, verifyStatus, verifyCode, hint, semanticStatus, evidenceStatus, verdict, roundEvidence,
            unreached, assumedInputs, assumedValues, runtime, apiRounds, inFlight, defaultRounds, plannedCommands,
            planExceedsCap, normal, goingWorks, unmeasured, roundTimes);
    }

    /// <summary>
    /// Drops rows that NotLampFilter rejects and turns the rest into (key, values) pairs.
    /// DistinctBy keeps the first pair for each key, then the pairs are ordered by
    /// BranchSignalOrdering.
    /// </summary>
    internal static FSharpList<Tuple<string, FSharpList<JsonNode>>> branchSignals(Sheet sheet)
    {
        FSharpList<Row> signalRows = ListModule.Filter<Row>(NotLampFilter.Instance, facts(sheet, "signals"));
        FSharpList<Tuple<string, FSharpList<JsonNode>>> pairs =
            ListModule.Choose<Row, Tuple<string, FSharpList<JsonNode>>>(RowPairSelector.Instance, signalRows);
        FSharpList<Tuple<string, FSharpList<JsonNode>>> distinct =
            ListModule.DistinctBy<Tuple<string, FSharpList<JsonNode>>, string>(BranchSignalKeySelectors.Instance, pairs);
        return ListModule.SortWith<Tuple<string, FSharpList<JsonNode>>>(BranchSignalOrdering.Instance, distinct);
    }

    /// <summary>
    /// Gives None when inputSnapshot is missing or is not a JSON object, such as an array or a
    /// string.
    /// </summary>
    internal static FSharpOption<JsonObject> snapshotOf(JsonObject payload)
    {
        if (payload["inputSnapshot"] is JsonObject snapshot)
        {
            return FSharpOption<JsonObject>.Some(snapshot);
        }
        return null;
    }

    /// <summary>
    /// Removes a middle "variable" or "observe" segment from a three-part key. "a.variable.b" and
    /// "a.observe.b" both become "a.b", while "a.other.b", "a.variable" and "a.b.variable.c" come
    /// back unchanged. key must not be null because Split is called on it.
    /// </summary>
    internal static string plainKey(string key)
    {
        string[] parts = key.Split('.', StringSplitOptions.None);
        if (parts.Length == 3 && (string.Equals(parts[1], "variable") || string.Equals(parts[1], "observe")))
        {
            return parts[0] + "." + parts[2];
        }
        return key;
    }

    /// <summary>
    /// Returns the value of the first request entry, in the object's order, that PlainKeyMatcher
    /// accepts for key. A matched entry holding JSON null gives Some(null), which differs from
    /// None.
    /// </summary>
    internal static FSharpOption<JsonNode> requestValue(FSharpOption<JsonObject> request, string key)
    {
        if (request == null)
        {
            return null;
        }
        FSharpOption<KeyValuePair<string, JsonNode>> found =
            SeqModule.TryFind<KeyValuePair<string, JsonNode>>(new PlainKeyMatcher(key), request.Value);
        if (found == null)
        {
            return null;
        }
        return FSharpOption<JsonNode>.Some(found.Value.Value);
    }

    internal static JsonNode CloneNode(JsonNode value)
    {
        // DeepClone gives a detached copy that can be attached to another parent or changed
        // without touching the source; a null value stays null.
        return value?.DeepClone();
    }

    internal static FSharpOption<FSharpList<Tuple<string, JsonNode>>> nextBranch(Sheet sheet, FSharpOption<JsonObject> request)
    {
        // Only a Located position carries a next branch; any other position yields None.
        if (branchPosition(sheet, request) is BranchPosition.Located located)
        {
            return located._next;
        }
        return null;
    }
}
