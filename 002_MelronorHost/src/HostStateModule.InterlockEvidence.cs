/*
 * Turns a work's interlocks, a verification run and a critical-path calculation into JSON evidence
 * fields and summary tuples for host results. PopulateVerificationResult calls
 * ResolveVerificationContext, which resolves the request IR, applies the payload's input snapshot,
 * resolves run inputs, picks a scan budget and runs verification. The resulting reports are
 * condensed into an evidence status and a coarse verdict and written into resultObj.
 * WriteInterlockEvidence adds declared and effective interlocks and delegates call bindings.
 * ComputeCriticalPathSummary reports two cycle errors as a failed summary tuple instead of
 * throwing.
 */
using System;
using System.Threading;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Runtime;

namespace Melronor.Host {
public static partial class HostStateModule {
  /// <summary>
  /// An F# list's TailOrNull is null only for the empty list, so "interlocks" is written only when
  /// the work declares at least one interlock; with none the key is left unset rather than set to
  /// an empty array.
  /// </summary>
  internal static void WriteInterlockEvidence(JsonObject resultObj, ControlProjectIr ir, IrWork w, Unit unitVar) {
    JsonArray jsonArray;
    if (!(w.Interlocks.TailOrNull is null)) {
      jsonArray = new JsonArray();
      FSharpList<IrInterlockSpec> fSharpList = w.Interlocks;
      FSharpList<IrInterlockSpec> tailOrNull = fSharpList.TailOrNull;
      // Walks the cons cells: the current node supplies the head, then the loop advances to its
      // tail until it reaches the empty-list node.
      while (tailOrNull is not null) {
        IrInterlockSpec headOrDefault = fSharpList.HeadOrDefault;
        JsonObject jsonObject = new JsonObject();
        JsonObject jsonObject2 = jsonObject;
        string propertyName = "expr";
        string sourceExpr = headOrDefault.SourceExpr;
        JsonNodeOptions? options = default(JsonNodeOptions?);
        jsonObject2[propertyName] = JsonValue.Create(sourceExpr, options);
        JsonObject jsonObject3 = jsonObject;
        string propertyName2 = "reason";
        if (!(headOrDefault.ReasonOpt is null)) {
          options = default(JsonNodeOptions?);
          jsonObject3[propertyName2] = JsonValue.Create(headOrDefault.ReasonOpt.Value, options);
        } else {
          // The "reason" key is still written, as JSON null, when ReasonOpt is None, so every
          // entry has the same keys.
          jsonObject3[propertyName2] = null;
        }
        jsonArray.Add(jsonObject);
        fSharpList = tailOrNull;
        tailOrNull = fSharpList.TailOrNull;
      }
      resultObj["interlocks"] = jsonArray;
    }
    // Each pair names the work that owns the interlock; its Id goes into "ownerWorkId", and both
    // the source text and the executable Expr are emitted.
    FSharpList<Tuple<IrWork, IrInterlockSpec>> fSharpList2 = IrSafetyInterlock.effectiveWorkInterlocks(ir, w);
    if (!(fSharpList2.TailOrNull is null)) {
      jsonArray = new JsonArray();
      FSharpList<Tuple<IrWork, IrInterlockSpec>> fSharpList3 = fSharpList2;
      FSharpList<Tuple<IrWork, IrInterlockSpec>> tailOrNull2 = fSharpList3.TailOrNull;
      while (tailOrNull2 is not null) {
        Tuple<IrWork, IrInterlockSpec> headOrDefault2 = fSharpList3.HeadOrDefault;
        IrWork item = headOrDefault2.Item1;
        IrInterlockSpec item2 = headOrDefault2.Item2;
        JsonObject jsonObject4 = new JsonObject();
        JsonObject jsonObject5 = jsonObject4;
        string propertyName3 = "ownerWorkId";
        string id = item.Id;
        JsonNodeOptions? options = default(JsonNodeOptions?);
        jsonObject5[propertyName3] = JsonValue.Create(id, options);
        JsonObject jsonObject6 = jsonObject4;
        string propertyName4 = "expr";
        string sourceExpr2 = item2.SourceExpr;
        options = default(JsonNodeOptions?);
        jsonObject6[propertyName4] = JsonValue.Create(sourceExpr2, options);
        JsonObject jsonObject7 = jsonObject4;
        string propertyName5 = "executionExpr";
        string expr = item2.Expr;
        options = default(JsonNodeOptions?);
        jsonObject7[propertyName5] = JsonValue.Create(expr, options);
        JsonObject jsonObject8 = jsonObject4;
        string propertyName6 = "reason";
        if (!(item2.ReasonOpt is null)) {
          options = default(JsonNodeOptions?);
          jsonObject8[propertyName6] = JsonValue.Create(item2.ReasonOpt.Value, options);
        } else {
          jsonObject8[propertyName6] = null;
        }
        jsonArray.Add(jsonObject4);
        fSharpList3 = tailOrNull2;
        tailOrNull2 = fSharpList3.TailOrNull;
      }
      resultObj["effectiveInterlocks"] = jsonArray;
    }
    // Call bindings are written only when the work has at least one.
    if (!(w.CallBindings.TailOrNull is null)) {
      HostStateModule.WriteCallBindings(resultObj, w, null);
    }
  }

  /// <summary>
  /// True when any element of the edge's array under key satisfies EndpointRefMatcher4 for w;
  /// edge[key] must exist and be a JSON array for AsArray to succeed.
  /// </summary>
  internal static bool EdgeArrayHasMatch(IrWork w, JsonNode edge, string key) {
    return SeqModule.Exists<JsonNode>(new HostStateModule.EndpointRefMatcher4(w), edge[key].AsArray());
  }

  /// <summary>
  /// The returned tuple holds the request's first resolved item, its SDF document, the
  /// snapshot-applied IR, the stimulus map from run inputs, and the two reports from verification.
  /// </summary>
  internal static System.Tuple<string, SdfDocument, ControlProjectIr, FSharpMap<int, FSharpSet<string>>, VerificationReport, ApiAdmissionReport> ResolveVerificationContext(HostStateModule.HostState @this, FSharpOption<JsonObject> payloadOpt, bool useVerifyHorizon) {
    System.Tuple<string, SdfDocument, ControlProjectIr> tuple = @this.resolveRequestIr(payloadOpt, false);
    string item = tuple.Item1;
    SdfDocument item2 = tuple.Item2;
    ControlProjectIr item3 = tuple.Item3;
    // Run inputs and verification both use this snapshot-applied IR, not the raw IR from the
    // request.
    ControlProjectIr controlProjectIr = @this.applyInputSnapshot(payloadOpt, item3);
    Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>, FSharpMap<string, int>, FSharpList<string>> tuple2 = @this.resolveRunInputs(payloadOpt, controlProjectIr);
    FSharpMap<string, int> item4 = tuple2.Item3;
    FSharpMap<int, FSharpSet<string>> item5 = tuple2.Item1;
    int? num = null;
    FSharpOption<JsonObject> fSharpOption = payloadOpt;
    int? num2 = null;
    if (fSharpOption is not null) {
      JsonObject value = fSharpOption.Value;
      // A "scans" key holding JSON null counts as absent; GetValue<int> throws if the value is not
      // an integer.
      bool hasScans = value.ContainsKey("scans") && value["scans"] != null;
      if (hasScans) {
        value = fSharpOption.Value;
        // Clamped to 1..100000: 0 becomes 1, and 250000 becomes 100000.
        num2 = new int?(Math.Max(1, Math.Min(100000, value["scans"].GetValue<int>())));
      }
    }
    num = num2;
    // A default repeat round is used only when the payload gives no scan count and the stimulus
    // map is empty.
    FSharpOption<IrApiRound> fSharpOption2 = (((num is not null) || !item5.IsEmpty) ? null : RuntimeEngine.defaultRepeatRound(controlProjectIr));
    // Budget precedence: explicit scans first, then 20 when the verify horizon is off, otherwise a
    // budget derived from the IR and the repeat round.
    int num4 = num ?? ((!useVerifyHorizon) ? 20 : HostStateModule.defaultVerificationScanBudget(controlProjectIr, fSharpOption2));
    // Verification runs without cancellation; the flag after the scan budget is true exactly when
    // a default repeat round was chosen.
    Tuple<VerificationReport, ApiAdmissionReport> tuple3 = RuntimeEngine.verifyWithApiAdmissionAndSdf(FSharpOption<SdfDocument>.Some(item2), controlProjectIr, num4, fSharpOption2 != null, useVerifyHorizon, item4, item5, false, CancellationToken.None, HostStateModule.ProgressCallbacks.Instance);
    return new Tuple<string, SdfDocument, ControlProjectIr, FSharpMap<int, FSharpSet<string>>, VerificationReport, ApiAdmissionReport>(item, item2, controlProjectIr, item5, tuple3.Item1, tuple3.Item2);
  }

  internal static void PopulateVerificationResult(HostStateModule.HostState @this, FSharpOption<JsonObject> payloadOpt, JsonObject resultObj, Unit unitVar) {
    // Always resolves with the verify horizon on.
    System.Tuple<string, SdfDocument, ControlProjectIr, FSharpMap<int, FSharpSet<string>>, VerificationReport, ApiAdmissionReport> tuple = HostStateModule.ResolveVerificationContext(@this, payloadOpt, true);
    VerificationReport item = tuple.Item5;
    SdfDocument item2 = tuple.Item2;
    ControlProjectIr item3 = tuple.Item3;
    FSharpMap<int, FSharpSet<string>> item4 = tuple.Item4;
    ApiAdmissionReport item5 = tuple.Item6;
    Tuple<string, JsonObject, JsonObject, HostStateModule.RoundEvidenceSummary, FSharpList<Tuple<string, int, int>>, FSharpList<Tuple<string, int, int, int>>, FSharpList<string>, Tuple<bool, int>> tuple2 = HostStateModule.computeEffectiveRefEvidenceStatusWithStimulus(FSharpOption<SdfDocument>.Some(item2), item3, item4, item, item5);
    FSharpList<string> item6 = tuple2.Item7;
    JsonObject item7 = tuple2.Item2;
    FSharpList<Tuple<string, int, int, int>> item8 = tuple2.Item6;
    HostStateModule.RoundEvidenceSummary item9 = tuple2.Item4;
    string item10 = tuple2.Item1;
    FSharpList<Tuple<string, int, int>> item11 = tuple2.Item5;
    bool item12 = tuple2.Rest.Item1;
    JsonObject item13 = tuple2.Item3;
    // The evidence status used from here on is the one returned after guard-input overrides, not
    // the one computed from the trace.
    Tuple<JsonObject, int, string> tuple3 = HostSerializers.serializeGuardInputsAndApplyOverride(item3, item10);
    JsonObject item14 = tuple3.Item1;
    string text = tuple3.Item3;
    string text2;
    // Order matters: an exact VERIFIED_PASS is PASS; a VERIFIED_FAIL prefix is FAIL even when the
    // text also contains UNSUPPORTED; any other status containing UNSUPPORTED is UNSUPPORTED, so
    // "INCONCLUSIVE_UNSUPPORTED" maps there rather than to INCONCLUSIVE; unmatched statuses become
    // NOT_RUN.
    if (string.Equals(text, "VERIFIED_PASS")) {
      text2 = "PASS";
    } else if (text.StartsWith("VERIFIED_FAIL", global::System.StringComparison.Ordinal)) {
      text2 = "FAIL";
    } else if (text.Contains("UNSUPPORTED")) {
      text2 = "UNSUPPORTED";
    } else if (string.Equals(text, "VERIFIED_UNMEASURED_WORK_INPUT") || text.StartsWith("VERIFIED_INCONCLUSIVE", global::System.StringComparison.Ordinal) || text.StartsWith("INCONCLUSIVE", global::System.StringComparison.Ordinal)) {
      text2 = "INCONCLUSIVE";
    } else {
      text2 = "NOT_RUN";
    }
    string text3 = text2;
    // The round summary node gets shortfall metadata attached before it is stored under
    // "roundSummary".
    JsonObject jsonObject = HostStateModule.roundSummaryNode(item9, item12);
    HostStateModule.attachRoundShortfallMetadata(jsonObject, item11, item8, item6);
    // These three scope fields are fixed values written whatever the verdict.
    resultObj["planStatus"] = JsonValue.Create("PLANNED");
    resultObj["executionScope"] = JsonValue.Create("SILS_SANDBOX");
    resultObj["physicalExecution"] = JsonValue.Create("NOT_RUN");
    resultObj["projectName"] = JsonValue.Create(item3.ProjectName);
    resultObj["projectUid"] = JsonValue.Create(item3.ProjectUid);
    resultObj["verdict"] = JsonValue.Create(text3);
    resultObj["evidenceStatus"] = JsonValue.Create(text);
    resultObj["guardInputs"] = item14;
    resultObj["scansVerified"] = JsonValue.Create(item.ScansVerified);
    resultObj["traceSummary"] = item7;
    resultObj["apiAdmission"] = item13;
    resultObj["roundSummary"] = jsonObject;
    // The IR trace summary is added only when the verification trace is non-empty.
    if (!(item.IrTrace.TailOrNull is null)) {
      HostStateModule.WriteIrTraceSummary(payloadOpt, resultObj, item.IrTrace);
    }
    // The request source is resolved and analyzed a second time here; only its third item feeds
    // the diagnostic summary.
    HostStateModule.AddDiagnosticSummary(@this.resolveRequestSourceAndAnalyze(payloadOpt, false).Item3, resultObj, item, item9, tuple2.Rest.Item2, text, text3, null);
  }

  /// <summary>
  /// With no filter the same map is returned unchanged; otherwise entries are kept by
  /// WatchedKeyFilter built from the work-id set.
  /// </summary>
  internal static FSharpMap<string, T> FilterMapByWorkIds<T>(FSharpOption<FSharpSet<string>> workFilterOpt, FSharpMap<string, T> m) {
    if (workFilterOpt is null) {
      return m;
    }
    FSharpOption<FSharpSet<string>> fSharpOption = workFilterOpt;
    FSharpSet<string> value = fSharpOption.Value;
    return MapModule.Filter<string, T>(new HostStateModule.WatchedKeyFilter<T>(value), m);
  }

  /// <summary>
  /// With no filter the map is returned as is; otherwise MapModule.Filter applies KeyInSetPredicate
  /// built from the set.
  /// </summary>
  internal static FSharpMap<string, T> FilterMapExcludingWorkIds<T>(FSharpOption<FSharpSet<string>> workFilterOpt, FSharpMap<string, T> m) {
    if (workFilterOpt is null) {
      return m;
    }
    FSharpOption<FSharpSet<string>> fSharpOption = workFilterOpt;
    FSharpSet<string> value = fSharpOption.Value;
    return MapModule.Filter<string, T>(new HostStateModule.KeyInSetPredicate<T>(value), m);
  }

  /// <summary>
  /// Linear scan using ordinal string equality; returns false for an empty list. The e argument
  /// plays no part in the result.
  /// </summary>
  internal static bool ListContainsString<T>(string value, T e, FSharpList<string> xs1) {
    while (xs1.TailOrNull is not null) {
      FSharpList<string> fSharpList = xs1;
      FSharpList<string> tailOrNull = fSharpList.TailOrNull;
      string headOrDefault = fSharpList.HeadOrDefault;
      if (string.Equals(value, headOrDefault)) {
        return true;
      }
      xs1 = tailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Tuple layout: top row's duration, top row's work id, critical path length, error message,
  /// success flag.
  /// </summary>
  internal static Tuple<int, string, int, string, bool> ComputeCriticalPathSummary(ControlProjectIr projectIr) {
    Tuple<int, string, int, string, bool> tuple;
    try {
      SharedCpmResult item = SharedCpmEngine.calculateCpm(projectIr, MapModule.Empty<string, double>());
      // Rows are filtered with CpmRowFilter, sorted with CpmRowComparer, and only the first
      // survivor is kept, or none if the filter removes every row.
      FSharpOption<SharedCpmRow> fSharpOption = ListModule.TryHead<SharedCpmRow>(ListModule.SortWith<SharedCpmRow>(HostStateModule.CpmRowComparer.Instance, ListModule.Filter<SharedCpmRow>(new HostStateModule.CpmRowFilter(item), item.Rows)));
      // Millisecond values are rounded up, so a 12.2 ms path reports 13.
      int item2 = (int)Math.Ceiling(item.CriticalPathMs);
      int item3;
      string item4;
      // With no surviving row the summary still succeeds, with duration 0 and an empty work id.
      if (fSharpOption is null) {
        item3 = 0;
        item4 = "";
      } else {
        FSharpOption<SharedCpmRow> fSharpOption2 = fSharpOption;
        SharedCpmRow value = fSharpOption2.Value;
        item3 = (int)Math.Ceiling(value.DurationMs);
        FSharpOption<SharedCpmRow> fSharpOption3 = fSharpOption;
        SharedCpmRow value2 = fSharpOption3.Value;
        item4 = value2.WorkId;
      }
      tuple = new Tuple<int, string, int, string, bool>(item3, item4, item2, "", true);
    } catch (global::System.Exception ex) {
      ArgumentException ex3 = ex as ArgumentException;
      if (ex3 != null) {
        bool isCycle;
        // Only ArgumentExceptions whose ParamName is one of the two cycle markers are turned into
        // a failed tuple carrying the exception message.
        if (!string.Equals(ex3.ParamName, "ENGINEERING_CPM_CYCLE")) {
          isCycle = string.Equals(ex3.ParamName, "ENGINEERING_CALL_CYCLE");
        } else {
          isCycle = true;
        }
        if (isCycle) {
          ArgumentException ex4 = ex3;
          return new Tuple<int, string, int, string, bool>(0, "", 0, ex4.Message, false);
        }
      }
      // Every other exception is rethrown with its original stack trace.
      throw;
    }

    return tuple;
  }
}
}
