/*
 * Turns an edit-request JSON payload and a model document into proposed changes. The payload
 * readers each try a fixed list of alternate key spellings and return None when nothing usable is
 * found. synthesizeOptimizedSdf sums every work duration, works out a cycle-time baseline and
 * rebuilds each system with durations scaled by ScaleWorkToTarget. ApplyCausalEdit and
 * IsMutexBetween add or remove one relation in the causal-link or mutex lists. ApplyInterlockEdit
 * writes the edited systems out as ds2 text and parses them again, so an edit is accepted only if
 * the core parser and analyzer pass it. computeUnifiedDiff renders a before/after text view of the
 * model.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using Melronor.Core;

namespace Melronor.Host;

[AutoOpen]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class HostProposeEngine {
  /// <summary>
  /// Keys are checked in priority order: expected_revision, then expectedRevision, then
  /// expected_base_revision. The first key that is present and not JSON null wins, even if its
  /// trimmed value is empty. GetValue&lt;string&gt; is not guarded, so a non-string value throws to
  /// the caller.
  /// </summary>
  public static FSharpOption<string> getExpectedRevision(FSharpOption<JsonObject> payloadOpt) {
    if (payloadOpt != null) {
      var payload = payloadOpt.Value;
      if (payload.ContainsKey("expected_revision") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["expected_revision"], null)) {
        return FSharpOption<string>.Some(((payload)["expected_revision"].GetValue<string>()).Trim());
      } else if (payload.ContainsKey("expectedRevision") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["expectedRevision"], null)) {
        return FSharpOption<string>.Some(((payload)["expectedRevision"].GetValue<string>()).Trim());
      } else if (payload.ContainsKey("expected_base_revision") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["expected_base_revision"], null)) {
        return FSharpOption<string>.Some(((payload)["expected_base_revision"].GetValue<string>()).Trim());
      } else {
        return null;
      }
    } else {
      return null;
    }
  }

  /// <summary>
  /// Same lookup pattern with two spellings, snake_case before camelCase. A blank value comes back
  /// as Some(""), not None.
  /// </summary>
  public static FSharpOption<string> getIdempotencyKey(FSharpOption<JsonObject> payloadOpt) {
    if (payloadOpt != null) {
      var payload = payloadOpt.Value;
      if (payload.ContainsKey("idempotency_key") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["idempotency_key"], null)) {
        return FSharpOption<string>.Some(((payload)["idempotency_key"].GetValue<string>()).Trim());
      } else if (payload.ContainsKey("idempotencyKey") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["idempotencyKey"], null)) {
        return FSharpOption<string>.Some(((payload)["idempotencyKey"].GetValue<string>()).Trim());
      } else {
        return null;
      }
    } else {
      return null;
    }
  }

  /// <summary>
  /// A top-level sealDigest takes precedence over evidence.sealDigest. If the top-level key is
  /// present but blank after trimming, the result is None and the nested evidence object is not
  /// consulted.
  /// </summary>
  public static FSharpOption<string> getProvidedSealDigest(FSharpOption<JsonObject> payloadOpt) {
    if (payloadOpt != null) {
      var payload = payloadOpt.Value;
      if (payload.ContainsKey("sealDigest") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["sealDigest"], null)) {
        var value = ((payload)["sealDigest"].GetValue<string>()).Trim();
        if (string.IsNullOrEmpty(value)) {
          return null;
        } else {
          return FSharpOption<string>.Some(value);
        }
      } else if (payload.ContainsKey("evidence") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["evidence"], null) && (object)(payload)["evidence"] is JsonObject) {
        var evidence = (payload)["evidence"].AsObject();
        if (evidence.ContainsKey("sealDigest") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((evidence)["sealDigest"], null)) {
          var nested = ((evidence)["sealDigest"].GetValue<string>()).Trim();
          if (string.IsNullOrEmpty(nested)) {
            return null;
          } else {
            return FSharpOption<string>.Some(nested);
          }
        } else {
          return null;
        }
      } else {
        return null;
      }
    } else {
      return null;
    }
  }

  /// <summary>
  /// If targetCtMs is present but fails GetValue&lt;int&gt; (for example 12.5 or "500"), the catch
  /// returns None and taktMs is not tried as a fallback.
  /// </summary>
  public static FSharpOption<int> getTargetCtMs(FSharpOption<JsonObject> payloadOpt) {
    if (payloadOpt != null) {
      var payload = payloadOpt.Value;
      if (payload.ContainsKey("targetCtMs") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["targetCtMs"], null)) {
        try {
          return FSharpOption<int>.Some(((payload)["targetCtMs"].GetValue<int>()));
        } catch (Exception) {
          return null;
        }
      } else if (payload.ContainsKey("taktMs") && !HashCompare.GenericEqualityIntrinsic<JsonNode>((payload)["taktMs"], null)) {
        try {
          return FSharpOption<int>.Some(((payload)["taktMs"].GetValue<int>()));
        } catch (Exception) {
          return null;
        }
      } else {
        return null;
      }
    } else {
      return null;
    }
  }

  /// <summary>
  /// Lines are compared by position, not by longest common subsequence. Old "a\nb" against new
  /// "a\nc\nd" yields " a", "-b", "+c", "+d". An inserted line therefore shows every later line as
  /// changed, and no @@ hunk headers are written.
  /// </summary>
  public static string computeUnifiedDiff(string oldText, string newText) {
    // CRLF is folded to LF before splitting so Windows and Unix inputs compare equal. A trailing
    // newline leaves a final empty element, which is diffed like any other line.
    var oldLines = oldText.Replace("\r\n", "\n").Split(new [] {'\n'}, StringSplitOptions.None);
    var newLines = newText.Replace("\r\n", "\n").Split(new [] {'\n'}, StringSplitOptions.None);
    var buffer = new StringBuilder();
    var _ = buffer.AppendLine("--- a/model.ds2");
    _ = buffer.AppendLine("+++ b/model.ds2");
    var maxLen = Math.Max(oldLines.Length, newLines.Length);
    for (int index = 0, loopTo = maxLen - 1; index <= loopTo; index++) {
      FSharpOption<string> oldLine;
      if (index < oldLines.Length) {
        oldLine = FSharpOption<string>.Some(oldLines[index]);
      } else {
        oldLine = null;
      }
      FSharpOption<string> newLine;
      if (index < newLines.Length) {
        newLine = FSharpOption<string>.Some(newLines[index]);
      } else {
        newLine = null;
      }
      // Past the end of the shorter text, only one side has a line, so it is emitted as a pure
      // addition or removal.
      if (oldLine == null) {
        if (newLine != null) {
          var line = newLine.Value;
          _ = buffer.AppendLine("+" + line);
        }
      } else if (newLine == null) {
        var line = oldLine.Value;
        _ = buffer.AppendLine("-" + line);
      } else {
        var newValue = newLine;
        var oldValue = oldLine;
        string line;
        string text;
        if (string.Equals(oldValue.Value, newValue.Value)) {
          text = oldValue.Value;
          _ = buffer.AppendLine(" " + text);
        } else {
          line = newValue.Value;
          text = oldValue.Value;
          _ = buffer.AppendLine("-" + text);
          _ = buffer.AppendLine("+" + line);
        }
      }
    }
    // AppendLine uses Environment.NewLine, so the output is normalized back to LF to stay platform
    // independent.
    return buffer.ToString().Replace("\r\n", "\n");
  }

  /// <summary>
  /// A work is scaled toward the target only when the target is positive and the baseline exceeds
  /// it. In that case every work is scaled proportionally. Example: target 500, overhead 20, three
  /// positive works, currentSum 800, DurationMs 300 gives derived 480, floor(300*480/800)=180, and
  /// 180 stays after rounding down to a multiple of 10.
  /// </summary>
  internal static WorkDecl ScaleWorkToTarget(FSharpOption<int> targetCtOpt, string bottleneckId, int currentSum, int positiveCount, int overhead, int effectiveBaseline, WorkDecl w, Unit unitVar) {
    int nextDurationMs;
    if (targetCtOpt != null && targetCtOpt.Value > 0 && effectiveBaseline > targetCtOpt.Value) {
      // The floor of positiveCount*10 keeps the budget at 10 ms or more per positive work, even
      // when the overhead consumes most of the target.
      var derived = Math.Max(positiveCount * 10, targetCtOpt.Value - overhead);
      var weightedDuration = (int)(Math.Floor(((double) w.DurationMs) * derived / Math.Max(1, currentSum)));
      nextDurationMs = Math.Max(10, (weightedDuration / 10) * 10);
    } else if (string.Equals(w.Name, bottleneckId) || bottleneckId.EndsWith("." + w.Name)) {
      // The bottleneck is cut by 20% and rounded down to 10 ms with a 10 ms floor: 255 becomes
      // 204, then 200.
      nextDurationMs = Math.Max(10, ((int)(Math.Floor(((double) w.DurationMs) * 0.8)) / 10) * 10);
    } else {
      nextDurationMs = w.DurationMs;
    }
    int normalizedDuration = nextDurationMs;
    ActionPolicy nextAction;
    var currentAction = w.Action;
    // A pulse action longer than the new duration is clamped to it, so the pulse never outlasts
    // its work. Shorter pulses and other action kinds are kept unchanged.
    if (currentAction is ActionPolicy.ActionPulse) {
      var ap = (ActionPolicy.ActionPulse) currentAction;
      if (ap.durationMs > normalizedDuration) {
        nextAction = ActionPolicy.NewActionPulse(normalizedDuration);
      } else {
        nextAction = currentAction;
      }
    } else {
      nextAction = currentAction;
    }
    var nextDuration = nextAction;
    // The duration text is rebuilt as "<n>ms" to stay in step with normalizedDuration. All other
    // WorkDecl fields are copied across.
    return new WorkDecl(w.Uid, w.Name, w.DeclarationOrder, w.Dimensions, w.InitialFinished, normalizedDuration, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(normalizedDuration), nextDuration, w.Sensing, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr, w.Interlocks, w.TokenOps, w.Calls, w.IoSpecs, w.CallSpecs, w.CallBindings, w.RequiredCapability, w.CandidatePool, w.MintedIds);
  }

  public static SdfDocument synthesizeOptimizedSdf(SdfDocument sdf, FSharpOption<int> targetCtOpt, string bottleneckId, int beforeScanQuantizedCtMs, int scanOverheadMs) {
    // Works are gathered from all systems only to compute the totals below. The edit itself is
    // applied per system further down.
    var currentWorks = ListModule.Collect<SystemDecl, WorkDecl>(HostProposeEngine.SystemWorksCollector.Instance, sdf.Project.Systems);
    int currentSum;
    if (currentWorks.TailOrNull != null) {
      currentSum = 0;
      var list = currentWorks;
      var tailOrNull = list.TailOrNull;
      while (tailOrNull != null) {
        var d = list.HeadOrDefault;
        // Negative durations count as 0. The checked addition throws OverflowException instead of
        // wrapping on a huge total.
        currentSum = checked(currentSum + Math.Max(0, d.DurationMs));
        list = tailOrNull;
        tailOrNull = list.TailOrNull;
      }
    } else {
      currentSum = 0;
    }
    int positiveCount = ListModule.Filter<WorkDecl>(HostProposeEngine.PositiveDurationFilter.Instance, currentWorks).Length;
    // The overhead used for the budget is floored at 20 ms, while the baseline below adds the raw
    // scanOverheadMs.
    var overhead = Math.Max(20, scanOverheadMs);
    // Example: sum 800, scan overhead 15, previous quantized cycle 830 gives baseline max(815,
    // 830) = 830. Scaling toward a target runs only when this exceeds the target.
    var effectiveBaseline = Math.Max(currentSum + scanOverheadMs, beforeScanQuantizedCtMs);
    FSharpFunc<WorkDecl, WorkDecl> func = new HostProposeEngine.BottleneckWorkScaler(targetCtOpt, bottleneckId, currentSum, positiveCount, overhead, effectiveBaseline);
    // Each system is rebuilt through SystemDurationScaler with the per-work scaler. The returned
    // SdfDocument is newly constructed and reuses every other project field.
    var nextSystems = ListModule.Map<SystemDecl, SystemDecl>(new HostProposeEngine.SystemDurationScaler(func), sdf.Project.Systems);
    return new SdfDocument(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion, new ProjectDecl(sdf.Project.Uid, sdf.Project.Name, sdf.Project.ActiveSystems, sdf.Project.Products, nextSystems), sdf.Minted4IdRegistry);
  }

  /// <summary>
  /// Going through sdfToDs2Text and then parseAndAnalyzeDs2 validates the edit with the same parser
  /// that reads model files. On success the result holds the re-parsed document, not nextSdf, plus
  /// a summary string built from targetName, rawExpr and a label chosen by remove.
  /// </summary>
  internal static FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>> ApplyInterlockEdit(SdfDocument sdf, string targetName, string rawExpr, bool remove, FSharpList<SystemDecl> systems, Unit unitVar) {
    try {
      var nextSdf = new SdfDocument(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion, new ProjectDecl(sdf.Project.Uid, sdf.Project.Name, sdf.Project.ActiveSystems, sdf.Project.Products, systems), sdf.Minted4IdRegistry);
      var parsed = CoreEngine.parseAndAnalyzeDs2(CoreEngine.sdfToDs2Text(nextSdf));
      var nextDoc = parsed.Item1;
      var diags = parsed.Item2;
      var invalid = ListModule.Filter<Diagnostic>(HostProposeEngine.DiagnosticFilter.Instance, diags);
      // Any diagnostic kept by DiagnosticFilter rejects the whole edit. Its code and message texts
      // are joined with "; " under HOST-E422_INVALID_RELATION_EDIT.
      if (invalid.TailOrNull != null) {
        return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_INVALID_RELATION_EDIT", StringModule.Concat("; ", ListModule.Map<Diagnostic, string>(HostProposeEngine.DiagnosticCodeMessageFormatter.Instance, invalid))));
      } else {
        return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewOk(FSharpOption<Tuple<SdfDocument, string>>.Some(new Tuple<SdfDocument, string>(nextDoc, FSharpFunc<string, string>.InvokeFast<string, string>(new HostProposeEngine.CurriedStringPairAdapter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s interlock %s %s"))), targetName, rawExpr, remove ? "삭제" : "추가"))));
      }
    } catch (Exception ex) {
      // A non-Exception object thrown from other code arrives wrapped in RuntimeWrappedException,
      // so it is unwrapped before the type tests.
      object wrapped = ex is RuntimeWrappedException rwe ? rwe.WrappedException : ex;
      Exception e = (Exception) wrapped;
      if (e is Ds2StaticValidationException ds) {
        var invalid = ds.diagnostics;
        return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_INVALID_RELATION_EDIT", StringModule.Concat("; ", ListModule.Map<Diagnostic, string>(HostProposeEngine.DiagnosticTextFormatter.Instance, invalid))));
      } else if (e is Ds2SyntaxException se) {
        // A syntax error is passed on with its own code and message, not the E422 code.
        return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(new Tuple<string, string>(se.code, se.message));
      } else {
        // Exceptions of any other kind are rethrown with their original stack.
        throw;
      }
    }
  }

  internal static FSharpList<Tuple<string, FSharpOption<string>, string>> FilterEntriesByName(SdfDocument sdf, FSharpList<Tuple<string, FSharpOption<string>, string>> entries, string name) {
    return ListModule.Filter<Tuple<string, FSharpOption<string>, string>>(new HostProposeEngine.EntryNameFilter(sdf, name), entries);
  }

  /// <summary>
  /// The match ignores order, so a mutex stored as (first, second) or (second, first) counts as
  /// between the two names.
  /// </summary>
  internal static bool IsMutexBetween(string secondName, string firstName, MutexPair m) {
    if (string.Equals(m.Left, firstName) && string.Equals(m.Right, secondName)) {
      return true;
    } else if (string.Equals(m.Left, secondName)) {
      return string.Equals(m.Right, firstName);
    } else {
      return false;
    }
  }

  /// <summary>
  /// Linear scan that stops at the first element for which LinksMatch holds. An empty list gives
  /// false.
  /// </summary>
  internal static bool ContainsLinkRelation<TElement>(CausalLink relation, TElement element, FSharpList<CausalLink> xs1) {
    while (true) {
      FSharpList<CausalLink> xs = xs1;
      if (xs.TailOrNull == null) {
        return false;
      }
      var _ = xs;
      var tl = _.TailOrNull;
      var hd = _.HeadOrDefault;
      if (HostProposeEngine.LinksMatch(relation, hd)) {
        return true;
      }
      xs1 = tl;
    }
  }

  /// <summary>
  /// existed is an out-style reference: it is overwritten with whether the relation was already
  /// present. Only the list the operator belongs to is changed; the other is returned as given.
  /// </summary>
  internal static Tuple<FSharpList<CausalLink>, FSharpList<MutexPair>> ApplyCausalEdit(string secondName, string firstName, FSharpRef<bool> existed, FSharpRef<string> op, FSharpRef<bool> remove, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes) {
    if (string.Equals(op.contents, "<|>")) {
      FSharpFunc<MutexPair, bool> predicate = new HostProposeEngine.MutexPairMatcher(secondName, firstName);
      existed.contents = ListModule.Exists<MutexPair>(predicate, mutexes);
      var nextCausalLinks = links;
      FSharpList<MutexPair> nextMutexes;
      if (remove.contents) {
        nextMutexes = ListModule.Filter<MutexPair>(new HostProposeEngine.MutexPairMismatcher(secondName, firstName), mutexes);
      } else if (existed.contents) {
        nextMutexes = mutexes;
      } else {
        var lhs = mutexes;
        // A new mutex is appended at the end as (firstName, secondName), keeping the order of
        // existing entries.
        nextMutexes = Operators.op_Append<MutexPair>(lhs, FSharpList<MutexPair>.Cons(new MutexPair(firstName, secondName), FSharpList<MutexPair>.Empty));
      }
      return new Tuple<FSharpList<CausalLink>, FSharpList<MutexPair>>(nextCausalLinks, nextMutexes);
    } else {
      CausalOp causalOp;
      if (string.Equals(op.contents, ">")) {
        causalOp = CausalOp.PureStart;
      } else if (string.Equals(op.contents, "=>")) {
        causalOp = CausalOp.TokenStart;
      } else if (string.Equals(op.contents, "|>")) {
        causalOp = CausalOp.ExplicitReset;
      } else {
        // Any operator other than "<|>", ">", "=>" or "|>" falls through to TokenReset.
        causalOp = CausalOp.TokenReset;
      }
      var op2 = causalOp;
      // The link runs from firstName to secondName, each a single endpoint with the normal role.
      var relation = new CausalLink(op2, Endpoint.NewSingleEndpoint(new EndpointItem(firstName, EndpointRole.NormalRole)), Endpoint.NewSingleEndpoint(new EndpointItem(secondName, EndpointRole.NormalRole)));
      var relation1 = relation;
      var t = existed;
      t.contents = HostProposeEngine.ContainsLinkRelation<CausalLink>(relation1, relation1, links);
      FSharpList<CausalLink> nextCausalLinks;
      if (remove.contents) {
        // Removal drops every entry unequal to the relation test as given by CausalLinkInequality.
        // It applies whether or not the relation existed, so removing a missing link returns an
        // equivalent list.
        nextCausalLinks = ListModule.Filter<CausalLink>(new HostProposeEngine.CausalLinkInequality(relation), links);
      } else if (existed.contents) {
        nextCausalLinks = links;
      } else {
        var lhs = links;
        nextCausalLinks = Operators.op_Append<CausalLink>(lhs, FSharpList<CausalLink>.Cons(relation, FSharpList<CausalLink>.Empty));
      }
      return new Tuple<FSharpList<CausalLink>, FSharpList<MutexPair>>(nextCausalLinks, mutexes);
    }
  }
}
