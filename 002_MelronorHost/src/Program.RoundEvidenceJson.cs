/*
 * Function objects that the host state code hands to F# list, map, set and option functions to
 * sort round records and build the round-evidence JSON report. Each stateless closure exposes one
 * shared static instance, while closures that capture a round, a key set, an IR option or a
 * summary are built per use. The JSON-node closures test raw round records for a completed scan,
 * an api name and a SELF_RESTART origin. ComputeRoundEvidence turns each IR API round into a
 * five-item tuple; later closures filter those tuples, and ApiRoundJson writes them out as JSON
 * objects.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host {

public static partial class HostStateModule {
internal sealed partial class NodePredicate : FSharpFunc<JsonNode, bool> {
  /// <summary>
  /// Shared instance, so callers reuse one predicate object instead of allocating one per call.
  /// </summary>
  internal static readonly NodePredicate NodePredicateInstance = new NodePredicate();
}
/// <summary>
/// Returns its argument unchanged; the single static instance is reused wherever a string-to-string
/// function is required.
/// </summary>
internal sealed class IdentityString : FSharpFunc<string, string> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal IdentityString() { }
  public override string Invoke(string x) => x;
  internal static readonly IdentityString IdentityStringInstance = new IdentityString();
}

internal sealed class TryGetApiName : FSharpFunc<JsonNode, FSharpOption<string>> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal TryGetApiName() { }
  /// <summary>
  /// Yields the api name only when both the completedScan and api properties are non-null; a record
  /// lacking either gives None, which F# represents as a null option. GetValue&lt;string&gt;
  /// expects api to hold a string value.
  /// </summary>
  public override FSharpOption<string> Invoke(JsonNode r) {
    if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(r["completedScan"], null)
        && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(r["api"], null))
      return FSharpOption<string>.Some(r["api"].GetValue<string>());

    return null;
  }
  internal static readonly TryGetApiName TryGetApiNameInstance = new TryGetApiName();
}

internal sealed class IdentityText : FSharpFunc<string, string> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal IdentityText() { }
  public override string Invoke(string x) => x;
  internal static readonly IdentityText IdentityTextInstance = new IdentityText();
}

internal sealed class TryGetApiNameUnlessSelfRestart : FSharpFunc<JsonNode, FSharpOption<string>> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal TryGetApiNameUnlessSelfRestart() { }
  /// <summary>
  /// Same two checks as TryGetApiName, plus a third: the origin read through
  /// ReadOptionalStringProperty must not equal SELF_RESTART. Restart-originated records are
  /// therefore excluded even when they carry a completed scan and an api.
  /// </summary>
  public override FSharpOption<string> Invoke(JsonNode r) {
    if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(r["completedScan"], null)
        && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(r["api"], null)
        && !string.Equals(HostStateModule.ReadOptionalStringProperty(r, "origin"), "SELF_RESTART"))
      return FSharpOption<string>.Some(r["api"].GetValue<string>());

    return null;
  }
  internal static readonly TryGetApiNameUnlessSelfRestart TryGetApiNameUnlessSelfRestartInstance = new TryGetApiNameUnlessSelfRestart();
}

internal sealed class IsNotSelfRestartWithoutScan : FSharpFunc<JsonNode, bool> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal IsNotSelfRestartWithoutScan() { }
  /// <summary>
  /// True only for records without completedScan whose origin is not SELF_RESTART; any record that
  /// has completedScan yields false whatever its origin.
  /// </summary>
  public override bool Invoke(JsonNode r) {
    if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(r["completedScan"], null))
      return !string.Equals(HostStateModule.ReadOptionalStringProperty(r, "origin"), "SELF_RESTART");

    return false;
  }
  internal static readonly IsNotSelfRestartWithoutScan IsNotSelfRestartWithoutScanInstance = new IsNotSelfRestartWithoutScan();
}

internal sealed class IsSelfRestart : FSharpFunc<JsonNode, bool> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal IsSelfRestart() { }
  /// <summary>
  /// string.Equals is ordinal and null-tolerant, so an origin that reads as null simply compares
  /// unequal and the record is not treated as a self-restart.
  /// </summary>
  public override bool Invoke(JsonNode r) => string.Equals(HostStateModule.ReadOptionalStringProperty(r, "origin"), "SELF_RESTART");
  internal static readonly IsSelfRestart IsSelfRestartInstance = new IsSelfRestart();
}

internal sealed class GetApiName : FSharpFunc<Melronor.Ir.IrApiRound, string> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal GetApiName() { }
  public override string Invoke(Melronor.Ir.IrApiRound r) => r.ApiName;
  internal static readonly GetApiName GetApiNameInstance = new GetApiName();
}

/// <summary>
/// Builds the (SystemName, ApiName) pair; Tuple equality is structural, so it matches the keys used
/// for the productBoundApiKeys and apiProductMap lookups.
/// </summary>
internal sealed class ToSystemApiKey : FSharpFunc<Melronor.Ir.IrApiRound, Tuple<string, string>> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal ToSystemApiKey() { }
  public override Tuple<string, string> Invoke(Melronor.Ir.IrApiRound r) => new Tuple<string, string>(r.SystemName, r.ApiName);
  internal static readonly ToSystemApiKey ToSystemApiKeyInstance = new ToSystemApiKey();
}

/// <summary>
/// Captures one round and matches rounds that share its ObserveWorkId using ordinal string
/// equality; two null ids also count as equal.
/// </summary>
internal sealed class SameObserveWorkId : FSharpFunc<Melronor.Ir.IrApiRound, bool> {
  public Melronor.Ir.IrApiRound Round;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal SameObserveWorkId(Melronor.Ir.IrApiRound round) {
    this.Round = round;
  }
  public override bool Invoke(Melronor.Ir.IrApiRound pr) => string.Equals(pr.ObserveWorkId, Round.ObserveWorkId);
}

/// <summary>
/// Evidence calculation for a single round. The constructor captures every lookup table once, so
/// one closure instance can be mapped over all rounds without passing the tables again.
/// </summary>
internal sealed class ComputeRoundEvidence : FSharpFunc<Melronor.Ir.IrApiRound, Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool>> {
  public FSharpList<Melronor.Ir.IrApiRound> productRounds;
  public FSharpOption<FSharpMap<Tuple<string, string>, int>> attributedObsOpt;
  public FSharpOption<FSharpMap<Tuple<string, string, FSharpOption<string>>, int>> attributedObsBySpecOpt;
  public FSharpMap<string, int> normalCompletions;
  public FSharpMap<string, int> executionStarts;
  public FSharpMap<Tuple<string, string, string>, int> vrApiRoundObsMap;
  public FSharpMap<string, int> completedByApi;
  public FSharpSet<Tuple<string, string>> productBoundApiKeys;
  public FSharpMap<string, FSharpList<string>> conflictingCmdWorks;
  public FSharpMap<Tuple<string, string>, string> apiProductMap;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal ComputeRoundEvidence(FSharpList<Melronor.Ir.IrApiRound> productRounds, FSharpOption<FSharpMap<Tuple<string, string>, int>> attributedObsOpt, FSharpOption<FSharpMap<Tuple<string, string, FSharpOption<string>>, int>> attributedObsBySpecOpt, FSharpMap<string, int> normalCompletions, FSharpMap<string, int> executionStarts, FSharpMap<Tuple<string, string, string>, int> vrApiRoundObsMap, FSharpMap<string, int> completedByApi, FSharpSet<Tuple<string, string>> productBoundApiKeys, FSharpMap<string, FSharpList<string>> conflictingCmdWorks, FSharpMap<Tuple<string, string>, string> apiProductMap) {
    this.productRounds = productRounds;
    this.attributedObsOpt = attributedObsOpt;
    this.attributedObsBySpecOpt = attributedObsBySpecOpt;
    this.normalCompletions = normalCompletions;
    this.executionStarts = executionStarts;
    this.vrApiRoundObsMap = vrApiRoundObsMap;
    this.completedByApi = completedByApi;
    this.productBoundApiKeys = productBoundApiKeys;
    this.conflictingCmdWorks = conflictingCmdWorks;
    this.apiProductMap = apiProductMap;
  }
  public override Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool> Invoke(Melronor.Ir.IrApiRound r) {
    // A command work id absent from executionStarts counts as zero starts.
    FSharpOption<int> startsOpt = MapModule.TryFind<string, int>(r.CommandWorkId, executionStarts);
    int starts = startsOpt != null ? startsOpt.Value : 0;
    // An empty executionStarts map treats every round as started; otherwise the command work needs
    // at least one recorded start.
    bool started = executionStarts.IsEmpty || starts > 0;

    // Completions are keyed by api name alone, so all rounds of the same api share one count; a
    // missing entry defaults to zero.
    FSharpOption<int> completedOpt = MapModule.TryFind<string, int>(r.ApiName, completedByApi);
    int completed = completedOpt != null ? completedOpt.Value : 0;

    // Normal completions are looked up by the observe work id rather than the command work id,
    // defaulting to zero.
    FSharpOption<int> normalOpt = MapModule.TryFind<string, int>(r.ObserveWorkId, normalCompletions);
    int observeNormal = normalOpt != null ? normalOpt.Value : 0;

    bool observeIsCommand = string.Equals(r.ObserveWorkId, r.CommandWorkId);
    bool productBound = productBoundApiKeys.Contains(new Tuple<string, string>(r.SystemName, r.ApiName));
    // A conflict applies only to product-bound rounds whose command work id is a key in
    // conflictingCmdWorks.
    bool conflicting = productBound && MapModule.ContainsKey<string, FSharpList<string>>(r.CommandWorkId, conflictingCmdWorks);
    FSharpOption<string> product = MapModule.TryFind<Tuple<string, string>, string>(new Tuple<string, string>(r.SystemName, r.ApiName), apiProductMap);

    // Unbound rounds use the observe work's normal completions directly; conflicting bound rounds
    // are forced to zero; other bound rounds defer to ResolveObservationCount, passing the start
    // count, normal count and the product found for the key, with None as the last argument.
    int observations;
    if (!productBound)
      observations = observeNormal;
    else if (conflicting)
      observations = 0;
    else
      observations = HostStateModule.ResolveObservationCount(productRounds, attributedObsOpt, attributedObsBySpecOpt, executionStarts, vrApiRoundObsMap, r, starts, observeNormal, product, null);

    // Example: a bound, non-conflicting round with starts 1, completed 0 and observations 3 gives
    // true; the same numbers on an unbound round give false, because unbound rounds ignore
    // observations. A conflicting round is always false.
    bool evidence;
    if (conflicting)
      evidence = false;
    else if (productBound)
      evidence = started && (completed > 0 || observations > 0);
    else
      evidence = started && completed > 0;

    // Tuple order is (round, completed, observations, observeIsCommand, evidence); the closures
    // below read the items by these positions.
    return new Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool>(r, completed, observations, observeIsCommand, evidence);
  }
}

internal sealed class HasPositiveCount : OptimizedClosures.FSharpFunc<string, int, bool> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal HasPositiveCount() { }
  /// <summary>
  /// Ignores the key and keeps entries whose count is above zero.
  /// </summary>
  public override bool Invoke(string _arg1, int n) => n > 0;
  internal static readonly HasPositiveCount HasPositiveCountInstance = new HasPositiveCount();
}

internal sealed class GetEndpointRef : FSharpFunc<Melronor.Core.EndpointItem, string> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal GetEndpointRef() { }
  public override string Invoke(Melronor.Core.EndpointItem t) { return t.Ref; }
  internal static readonly GetEndpointRef GetEndpointRefInstance = new GetEndpointRef();
}

internal sealed class IsNotExitRole : FSharpFunc<Melronor.Core.EndpointItem, bool> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal IsNotExitRole() { }
  public override bool Invoke(Melronor.Core.EndpointItem t) {
    Melronor.Core.EndpointRole role = t.Role;
    Melronor.Core.EndpointRole exitRole = Melronor.Core.EndpointRole.ExitRole;
    // Compares the role with ExitRole using F# generic equality; the result is then negated.
    bool isExit = role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
    return !isExit;
  }
  internal static readonly IsNotExitRole IsNotExitRoleInstance = new IsNotExitRole();
}

internal sealed class GetNonExitTargetRefs : FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpList<string>> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal GetNonExitTargetRefs() { }
  /// <summary>
  /// Drops targets with the exit role and maps the rest to their Ref strings, keeping target order.
  /// </summary>
  public override FSharpList<string> Invoke(Melronor.Ir.IrEdgeGroup e) => ListModule.Map<Melronor.Core.EndpointItem, string>(GetEndpointRef.GetEndpointRefInstance, ListModule.Filter<Melronor.Core.EndpointItem>(IsNotExitRole.IsNotExitRoleInstance, e.Targets));
  internal static readonly GetNonExitTargetRefs GetNonExitTargetRefsInstance = new GetNonExitTargetRefs();
}

internal sealed class MatchesCommandWorkId : FSharpFunc<Melronor.Core.EndpointItem, bool> {
  public Melronor.Ir.IrApiRound Round;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal MatchesCommandWorkId(Melronor.Ir.IrApiRound round) {
    this.Round = round;
  }
  /// <summary>
  /// Ordinal comparison of the endpoint Ref with the captured round's command work id.
  /// </summary>
  public override bool Invoke(Melronor.Core.EndpointItem s) => string.Equals(s.Ref, Round.CommandWorkId);
}

internal sealed class HasMatchingSource : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool> {
  public Melronor.Ir.IrApiRound Round;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal HasMatchingSource(Melronor.Ir.IrApiRound round) {
    this.Round = round;
  }
  /// <summary>
  /// Explicit-reset edge groups never match; any other group matches when at least one source
  /// endpoint refers to the captured round's command work.
  /// </summary>
  public override bool Invoke(Melronor.Ir.IrEdgeGroup e) {
    if (e.IsExplicitReset)
      return false;

    return ListModule.Exists<Melronor.Core.EndpointItem>(new MatchesCommandWorkId(Round), e.Sources);
  }
}

internal sealed class GetProductBoundFlag : FSharpFunc<Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool>, bool> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal GetProductBoundFlag() { }
  /// <summary>
  /// Returns the fifth tuple item, which ComputeRoundEvidence fills with the evidence flag.
  /// </summary>
  public override bool Invoke(Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg) => tupledArg.Item5;
  internal static readonly GetProductBoundFlag GetProductBoundFlagInstance = new GetProductBoundFlag();
}

internal sealed class SelectProductBound : FSharpFunc<Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool>, FSharpOption<Tuple<Melronor.Ir.IrApiRound, int>>> {
  public FSharpSet<Tuple<string, string>> productBoundApiKeys;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal SelectProductBound(FSharpSet<Tuple<string, string>> productBoundApiKeys) {
    this.productBoundApiKeys = productBoundApiKeys;
  }
  /// <summary>
  /// Keeps only rounds whose (SystemName, ApiName) key is in the captured set, shrinking the tuple
  /// to (round, observations); every other round yields None.
  /// </summary>
  public override FSharpOption<Tuple<Melronor.Ir.IrApiRound, int>> Invoke(Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg) {
    Melronor.Ir.IrApiRound round = tupledArg.Item1;
    int observations = tupledArg.Item3;

    if (productBoundApiKeys.Contains(new Tuple<string, string>(round.SystemName, round.ApiName)))
      return FSharpOption<Tuple<Melronor.Ir.IrApiRound, int>>.Some(new Tuple<Melronor.Ir.IrApiRound, int>(round, observations));

    return null;
  }
}

internal sealed class GetObserveWorkId : FSharpFunc<Tuple<Melronor.Ir.IrApiRound, int>, string> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal GetObserveWorkId() { }
  public override string Invoke(Tuple<Melronor.Ir.IrApiRound, int> tupledArg) => tupledArg.Item1.ObserveWorkId;
  internal static readonly GetObserveWorkId GetObserveWorkIdInstance = new GetObserveWorkId();
}

internal sealed class LacksProductTransferPath : FSharpFunc<Tuple<Melronor.Ir.IrApiRound, int>, bool> {
  public FSharpOption<Melronor.Ir.ControlProjectIr> irOpt;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal LacksProductTransferPath(FSharpOption<Melronor.Ir.ControlProjectIr> irOpt) {
    this.irOpt = irOpt;
  }
  /// <summary>
  /// With no IR the round is never reported as lacking a path; otherwise the result negates
  /// hasProductTransferPath for the round's command and observe work ids.
  /// </summary>
  public override bool Invoke(Tuple<Melronor.Ir.IrApiRound, int> tupledArg) {
    Melronor.Ir.IrApiRound round = tupledArg.Item1;

    if (irOpt == null)
      return false;

    Melronor.Ir.ControlProjectIr ir = irOpt.Value;
    return !HostSerializers.hasProductTransferPath(ir, round.CommandWorkId, round.ObserveWorkId);
  }
}

internal sealed class GetFirstItem : FSharpFunc<Tuple<string, int>, string> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal GetFirstItem() { }
  /// <summary>
  /// Projects the string from a (string, count) pair.
  /// </summary>
  public override string Invoke(Tuple<string, int> tupledArg) => tupledArg.Item1;
  internal static readonly GetFirstItem GetFirstItemInstance = new GetFirstItem();
}

internal sealed class IsZeroCount : FSharpFunc<Tuple<string, int>, bool> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal IsZeroCount() { }
  /// <summary>
  /// Matches only pairs whose count is exactly zero; negative counts do not match.
  /// </summary>
  public override bool Invoke(Tuple<string, int> tupledArg) => tupledArg.Item2 == 0;
  internal static readonly IsZeroCount IsZeroCountInstance = new IsZeroCount();
}

internal sealed class CreateJsonString : FSharpFunc<string, JsonNode> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal CreateJsonString() { }
  /// <summary>
  /// Wraps the string as a JSON string value with default node options.
  /// </summary>
  public override JsonNode Invoke(string w) {
    JsonNodeOptions? options = null;
    return JsonValue.Create(w, options);
  }
  internal static readonly CreateJsonString CreateJsonStringInstance = new CreateJsonString();
}

/// <summary>
/// Serialises one evidence tuple into a JSON object, using the captured summary for the
/// product-bound lookup.
/// </summary>
internal sealed class ApiRoundJson : FSharpFunc<Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool>, JsonNode> {
  public HostStateModule.RoundEvidenceSummary summary;
  [System.Diagnostics.DebuggerNonUserCode()]
  internal ApiRoundJson(HostStateModule.RoundEvidenceSummary summary) {
    this.summary = summary;
  }
  public override JsonNode Invoke(Tuple<Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg) {
    Melronor.Ir.IrApiRound round = tupledArg.Item1;
    var json = new JsonObject();
    json["api"] = JsonValue.Create(round.ApiName);
    json["commandWorkId"] = JsonValue.Create(round.CommandWorkId);
    json["observeWorkId"] = JsonValue.Create(round.ObserveWorkId);
    // roundsCompleted takes the per-api completion count from the second tuple item.
    json["roundsCompleted"] = JsonValue.Create(tupledArg.Item2);
    // observeNormalCompletions carries the third tuple item, the observation count chosen by
    // ComputeRoundEvidence, which for bound rounds can differ from the raw normal-completion
    // count.
    json["observeNormalCompletions"] = JsonValue.Create(tupledArg.Item3);
    json["observeIsCommand"] = JsonValue.Create(tupledArg.Item4);
    // productBound is recomputed against the summary's key set rather than read from the tuple,
    // which holds no such flag.
    json["productBound"] = JsonValue.Create(summary.productBoundApiKeysValue.Contains(new Tuple<string, string>(round.SystemName, round.ApiName)));
    // roundEvidence is the fifth tuple item, the evidence flag.
    json["roundEvidence"] = JsonValue.Create(tupledArg.Item5);
    return json;
  }
}

internal sealed class OverlappedRoundJson : FSharpFunc<Tuple<string, string, int, int>, JsonNode> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal OverlappedRoundJson() { }
  /// <summary>
  /// Writes an (api, work, work normal completions, rounds counted) tuple as an object with those
  /// four fields in that order.
  /// </summary>
  public override JsonNode Invoke(Tuple<string, string, int, int> tupledArg) {
    var json = new JsonObject();
    json["api"] = JsonValue.Create(tupledArg.Item1);
    json["work"] = JsonValue.Create(tupledArg.Item2);
    json["workNormalCompletions"] = JsonValue.Create(tupledArg.Item3);
    json["roundsCounted"] = JsonValue.Create(tupledArg.Item4);
    return json;
  }
  internal static readonly OverlappedRoundJson SerializeWorkCompletionsInstance = new OverlappedRoundJson();
}

internal sealed class UnresolvableApiJson : FSharpFunc<string, JsonNode> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal UnresolvableApiJson() { }
  /// <summary>
  /// Wraps the text as a JSON string value with default node options, the same conversion
  /// CreateJsonString performs.
  /// </summary>
  public override JsonNode Invoke(string text) {
    JsonNodeOptions? options = null;
    return JsonValue.Create(text, options);
  }
  internal static readonly UnresolvableApiJson WrapStringAsJsonInstance = new UnresolvableApiJson();
}

internal sealed class WrapTextAsJson : FSharpFunc<string, JsonNode> {
  [System.Diagnostics.DebuggerNonUserCode()]
  internal WrapTextAsJson() { }
  /// <summary>
  /// Wraps the string as a JSON string value with default node options, the same conversion as the
  /// two closures above.
  /// </summary>
  public override JsonNode Invoke(string p) {
    JsonNodeOptions? options = null;
    return JsonValue.Create(p, options);
  }
  internal static readonly WrapTextAsJson WrapTextAsJsonInstance = new WrapTextAsJson();
}
}
}
