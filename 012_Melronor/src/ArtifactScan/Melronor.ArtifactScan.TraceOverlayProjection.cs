/*
 * Checks that an instruction trace and its context agree on artifact and source-map hashes before
 * handing off to record projection, and turns the resulting overlay into a JSON document. Every
 * hash is first brought to one "sha256:" lowercase form by normalizeSha, so the comparisons and
 * the emitted JSON both use that form. When a check fails, the projectors return a blocked result
 * with a blocker code, no records and the trace's dropped counts summed. The small nested
 * FSharpFunc classes are function objects that F# collection functions can call directly; most
 * hold no state and share one static Instance.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
  /// <summary>Real trace correlation: overlay preparation from instruction trace + source-map context.</summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class ArtifactTraceProjector {
    /// <summary>
    /// Puts a hash in one comparable form: blank input gives "", a "sha256:" prefix in any case is
    /// replaced by the lowercase prefix, and the rest is lowercased. For example "SHA256:ABC" and
    /// "AbC" both give "sha256:abc".
    /// </summary>
    internal static string normalizeSha(string raw) {
      if (string.IsNullOrWhiteSpace(raw)) return "";
      if (raw.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase)) {
        return "sha256:" + raw.Substring(7).ToLowerInvariant();
      }
      return "sha256:" + raw.ToLowerInvariant();
    }

    /// <summary>
    /// Projects a trace onto the given context after checking its hashes. The trace's source hash,
    /// the context's loaded artifact hash and its expected artifact hash must all match after
    /// normalization.
    /// </summary>
    public static CanonicalTraceOverlayResult projectOverlay(
        ArtifactTraceContext ctx, FSharpList<int> expectedIndices, ArtifactInstructionTrace trace) {
      string tSha = normalizeSha(trace.sourceHash);
      string ctxSha = normalizeSha(ctx.loadedArtifactSha256);
      string loadedSha = normalizeSha(ctx.expectedArtifactSha256);
      string ctxMap = normalizeSha(ctx.sourceMapSha256);
      string traceMap = normalizeSha(ctx.expectedSourceMapSha256);

      // An empty loaded or expected artifact hash blocks the overlay here, so two blank hashes
      // never pass as equal.
      if (string.Equals(ctxSha, "") || string.Equals(loadedSha, "")
          || !string.Equals(tSha, ctxSha) || !string.Equals(ctxSha, loadedSha)) {
        // A blocked result carries no records and reports droppedRecords plus droppedReads as its
        // dropped total.
        return new CanonicalTraceOverlayResult(
            false, FSharpOption<string>.Some("TRACE_ARTIFACT_HASH_MISMATCH"), FSharpList<CanonicalInstructionObservationRecord>.Empty, 0L, trace.droppedRecords + trace.droppedReads);
      }
      // Source-map hashes are compared only after both pass through normalizeSha.
      if (!string.Equals(ctxMap, traceMap)) {
        return new CanonicalTraceOverlayResult(
            false, FSharpOption<string>.Some("TRACE_SOURCEMAP_HASH_MISMATCH"), FSharpList<CanonicalInstructionObservationRecord>.Empty, 0L, trace.droppedRecords + trace.droppedReads);
      }
      // Record building gets the already normalized artifact and map hashes, so it does not
      // normalize them again.
      return projectOverlayRecords(ctx, expectedIndices, trace, ctxSha, ctxMap, null);
    }

    /// <summary>
    /// Program-wide variant of projectOverlay that works from an expected network count and
    /// optional requested indices. It performs the same artifact hash checks.
    /// </summary>
    internal static CanonicalTraceOverlayResult projectProgramOverlayCore(
        ArtifactTraceContext ctx, int expectedNetworkCount, FSharpOption<int[]> requestedIndicesOpt, ArtifactInstructionTrace trace) {
      string tSha = normalizeSha(trace.sourceHash);
      string ctxSha = normalizeSha(ctx.loadedArtifactSha256);
      string loadedSha = normalizeSha(ctx.expectedArtifactSha256);
      string mapSha = normalizeSha(ctx.sourceMapSha256);
      string traceMap = normalizeSha(ctx.expectedSourceMapSha256);

      if (string.Equals(ctxSha, "") || string.Equals(loadedSha, "")
          || !string.Equals(tSha, ctxSha) || !string.Equals(ctxSha, loadedSha)) {
        return new CanonicalTraceOverlayResult(
            false, FSharpOption<string>.Some("TRACE_ARTIFACT_HASH_MISMATCH"), FSharpList<CanonicalInstructionObservationRecord>.Empty, 0L, trace.droppedRecords + trace.droppedReads);
      }
      // Here both source-map hashes must also be non-empty, in addition to being equal.
      if (string.Equals(mapSha, "") || string.Equals(traceMap, "") || !string.Equals(mapSha, traceMap)) {
        return new CanonicalTraceOverlayResult(
            false, FSharpOption<string>.Some("TRACE_SOURCEMAP_HASH_MISMATCH"), FSharpList<CanonicalInstructionObservationRecord>.Empty, 0L, trace.droppedRecords + trace.droppedReads);
      }
      return projectProgramOverlayRecords(ctx, expectedNetworkCount, requestedIndicesOpt, trace, ctxSha, mapSha, null);
    }

    /// <summary>
    /// Maps an optional scalar to a JSON node. A missing value, or a tag not handled below, gives a
    /// C# null, which is written as JSON null.
    /// </summary>
    internal static JsonNode scalarToJsonNode(FSharpOption<ScalarValue> svOpt) {
      if (svOpt == null) return null;
      var sv = svOpt.Value;
      switch (sv.Tag) {
        case ScalarValue.Tags.BooleanValue:
          return JsonValue.Create(((ScalarValue.BooleanValue)sv).Item);
        case ScalarValue.Tags.IntegerValue:
          return JsonValue.Create(((ScalarValue.IntegerValue)sv).Item);
        // A REAL is widened to double before it is written. For example 0.1f is emitted as
        // 0.10000000149011612, not 0.1.
        case ScalarValue.Tags.RealValue: {
          float x = ((ScalarValue.RealValue)sv).Item;
          // JSON has no number literal for NaN or infinities, so non-finite values become
          // invariant-culture strings such as "NaN" or "Infinity".
          if (float.IsFinite(x)) return JsonValue.Create((double)x);
          return JsonValue.Create(x.ToString(CultureInfo.InvariantCulture));
        }
        case ScalarValue.Tags.LRealValue: {
          double x = ((ScalarValue.LRealValue)sv).Item;
          if (double.IsFinite(x)) return JsonValue.Create(x);
          return JsonValue.Create(x.ToString(CultureInfo.InvariantCulture));
        }
        case ScalarValue.Tags.StringValue:
          return JsonValue.Create(((ScalarValue.StringValue)sv).Item);
        default:
          return null;
      }
    }

    /// <summary>
    /// Builds the overlay JSON in a fixed shape. The header holds identity and normalized hashes,
    /// then the allowed flag, blocker code, watermark and dropped total, then one object per record
    /// in list order.
    /// </summary>
    public static JsonObject overlayToJsonObject(
        string targetLayer, string projectionMode, string runId, long stateScan,
        string loadedArtifactSha256, string stSha256, FSharpOption<string> plcopenSha256Opt,
        string sourceMapSha256, CanonicalTraceOverlayResult overlay) {
      var root = new JsonObject();
      root["schema"] = JsonValue.Create("melronor-instruction-observation-overlay/1.0");
      root["targetLayer"] = JsonValue.Create(targetLayer);
      root["projectionMode"] = JsonValue.Create(projectionMode);
      root["runId"] = JsonValue.Create(runId);
      root["stateScan"] = JsonValue.Create(stateScan);
      root["loadedArtifactSha256"] = JsonValue.Create(normalizeSha(loadedArtifactSha256));
      root["stSha256"] = JsonValue.Create(normalizeSha(stSha256));
      // The PLCopen hash is left out entirely when it is absent or blank, rather than written as
      // null or "".
      if (plcopenSha256Opt != null && !string.IsNullOrWhiteSpace(plcopenSha256Opt.Value)) {
        root["plcopenSha256"] = JsonValue.Create(normalizeSha(plcopenSha256Opt.Value));
      }
      root["sourceMapSha256"] = JsonValue.Create(normalizeSha(sourceMapSha256));
      root["overlayAllowed"] = JsonValue.Create(overlay.OverlayAllowedFlag);
      // A missing blocker code is written as an explicit JSON null, so the key is always present.
      root["blockerCode"] = overlay.BlockerCode == null ? null : JsonValue.Create(overlay.BlockerCode.Value);
      root["traceWatermark"] = JsonValue.Create(overlay.Watermark);
      root["totalDroppedCount"] = JsonValue.Create(overlay.DroppedCount);
      var recordsArr = new JsonArray();
      var rs = overlay.RecordList;
      // An F# list ends at the empty node, whose TailOrNull is null. The loop therefore handles
      // every real element and stops at that end node.
      while (rs.TailOrNull != null) {
        var r = rs.HeadOrDefault;
        var o = new JsonObject();
        o["instructionId"] = JsonValue.Create(r.InstructionIdValue);
        o["instructionIndex"] = JsonValue.Create(r.InstructionIndexValue);
        o["executionStatus"] = JsonValue.Create(r.ExecutionStatusValue);
        o["enabled"] = r.EnabledValue == null ? null : JsonValue.Create(r.EnabledValue.Value);
        o["evaluatedResult"] = scalarToJsonNode(r.EvaluatedResultValue);
        o["target"] = JsonValue.Create(r.TargetValue);
        o["targetBefore"] = scalarToJsonNode(r.TargetBeforeValue);
        o["targetAfter"] = scalarToJsonNode(r.TargetAfterValue);
        o["writeApplied"] = JsonValue.Create(r.WriteAppliedValue);
        var ssp = r.SourceSpanValue;
        // The source span is written as a two-element array and left out when absent.
        if (ssp != null) {
          var sp1 = new JsonArray();
          sp1.Add(JsonValue.Create(ssp.Value.Item1));
          sp1.Add(JsonValue.Create(ssp.Value.Item2));
          o["sourceSpan"] = sp1;
        }
        var reads = new JsonArray();
        var paths = new JsonArray();
        var operandVals = new JsonArray();
        int nn = r.ExpressionPathValue.Length;
        int nn2 = r.OperandValuesBeforeValue.Length;
        // Paths and operand values are paired by position, up to the shorter of the two lists. For
        // example, 3 paths and 2 operand values give 2 entries in each of reads, expressionPath
        // and operandValuesBefore.
        int pn = nn < nn2 ? nn : nn2;
        var ptA = Microsoft.FSharp.Collections.ListModule.ToArray(r.ExpressionPathValue);
        var osA = Microsoft.FSharp.Collections.ListModule.ToArray(r.OperandValuesBeforeValue);
        for (int qi = 0; qi < pn; qi++) {
          var pr = ptA[qi];
          var path = pr.Item2;
          var ovb = osA[qi];
          // Each paired read is written three ways: a reads object with root, path, symbol and
          // value, a [root, path] pair, and a [symbol, value] pair.
          var entry = new JsonObject();
          entry["root"] = JsonValue.Create(pr.Item1);
          var pArr = new JsonArray();
          var pp = path;
          while (pp.TailOrNull != null) {
            pArr.Add(JsonValue.Create(pp.HeadOrDefault));
            pp = pp.TailOrNull;
          }
          entry["path"] = pArr;
          entry["symbol"] = JsonValue.Create(ovb.Item1);
          var vnode = scalarToJsonNode(FSharpOption<ScalarValue>.Some(ovb.Item2));
          entry["value"] = vnode;
          reads.Add(entry);
          // The path is rebuilt into a second array because a System.Text.Json node can belong to
          // only one parent. Reusing pArr here would throw.
          var pr2 = new JsonArray();
          var p2 = path;
          while (p2.TailOrNull != null) {
            pr2.Add(JsonValue.Create(p2.HeadOrDefault));
            p2 = p2.TailOrNull;
          }
          var pathItem = new JsonArray();
          pathItem.Add(JsonValue.Create(pr.Item1));
          pathItem.Add(pr2);
          paths.Add(pathItem);
          var opItem = new JsonArray();
          opItem.Add(JsonValue.Create(ovb.Item1));
          // The value node already belongs to the reads entry, so a deep clone is added here for
          // the same single-parent reason.
          opItem.Add(vnode != null ? vnode.DeepClone() : null);
          operandVals.Add(opItem);
        }
        o["reads"] = reads;
        o["expressionPath"] = paths;
        o["operandValuesBefore"] = operandVals;
        recordsArr.Add(o);
        rs = rs.TailOrNull;
      }
      root["records"] = recordsArr;
      return root;
    }

    /// <summary>
    /// Pairs an observation with its instructionOrdinal, giving key-value tuples keyed by ordinal.
    /// </summary>
    internal sealed class IndexedObservationPairer : FSharpFunc<ArtifactInstructionObservation, Tuple<int, ArtifactInstructionObservation>> {
      internal static readonly IndexedObservationPairer Instance = new IndexedObservationPairer();
      internal IndexedObservationPairer() { }
      public override Tuple<int, ArtifactInstructionObservation> Invoke(ArtifactInstructionObservation r) {
        return new Tuple<int, ArtifactInstructionObservation>(r.instructionOrdinal, r);
      }
    }

    /// <summary>
    /// Keeps only observations whose targetSynthetic flag is false.
    /// </summary>
    internal sealed class NotSkippedObservationFilter : FSharpFunc<ArtifactInstructionObservation, bool> {
      internal static readonly NotSkippedObservationFilter Instance = new NotSkippedObservationFilter();
      internal NotSkippedObservationFilter() { }
      public override bool Invoke(ArtifactInstructionObservation r) {
        return !r.targetSynthetic;
      }
    }

    /// <summary>
    /// Picks out an observation's instructionOrdinal.
    /// </summary>
    internal sealed class ObservationIndexSelector : FSharpFunc<ArtifactInstructionObservation, int> {
      internal static readonly ObservationIndexSelector Instance = new ObservationIndexSelector();
      internal ObservationIndexSelector() { }
      public override int Invoke(ArtifactInstructionObservation r) {
        return r.instructionOrdinal;
      }
    }

    /// <summary>
    /// Returns true only for observations whose targetSynthetic flag is false.
    /// </summary>
    internal sealed class NotSkippedObservationTest : FSharpFunc<ArtifactInstructionObservation, bool> {
      internal static readonly NotSkippedObservationTest Instance = new NotSkippedObservationTest();
      internal NotSkippedObservationTest() { }
      public override bool Invoke(ArtifactInstructionObservation r) {
        return !r.targetSynthetic;
      }
    }

    /// <summary>
    /// Takes from an operand read its expression root and path as a pair.
    /// </summary>
    internal sealed class OperandReadPathSelector : FSharpFunc<ArtifactOperandRead, Tuple<string, FSharpList<int>>> {
      internal static readonly OperandReadPathSelector Instance = new OperandReadPathSelector();
      internal OperandReadPathSelector() { }
      public override Tuple<string, FSharpList<int>> Invoke(ArtifactOperandRead rd) {
        return new Tuple<string, FSharpList<int>>(rd.expressionRoot, rd.expressionPath);
      }
    }

    /// <summary>
    /// Takes from an operand read its symbol and the value that was read, as a pair.
    /// </summary>
    internal sealed class OperandReadValueSelector : FSharpFunc<ArtifactOperandRead, Tuple<string, ScalarValue>> {
      internal static readonly OperandReadValueSelector Instance = new OperandReadValueSelector();
      internal OperandReadValueSelector() { }
      public override Tuple<string, ScalarValue> Invoke(ArtifactOperandRead rd) {
        return new Tuple<string, ScalarValue>(rd.symbol, rd.value);
      }
    }

    internal sealed partial class InstructionRecordFactory : FSharpFunc<int, CanonicalInstructionObservationRecord> {
      public ArtifactTraceContext ctx;
      public ArtifactInstructionTrace trace;
      public string loadedSha;
      public string mapSha;
      /// <summary>
      /// Observations looked up by instruction index.
      /// </summary>
      public FSharpMap<int, ArtifactInstructionObservation> byIndex;
      public string nsPrefix;
      public string logicalNs;
      public int totalDropped;
      /// <summary>
      /// A shared mutable reference cell, so a change to the counter made through this factory is
      /// seen by every other holder of the same cell.
      /// </summary>
      public FSharpRef<int> seqNo;

      /// <summary>
      /// Holds the context, the normalized hashes, the index map, the namespaces and the shared
      /// counter for later calls.
      /// </summary>
      internal InstructionRecordFactory(
          ArtifactTraceContext ctx, ArtifactInstructionTrace trace, string loadedSha, string mapSha,
          FSharpMap<int, ArtifactInstructionObservation> byIndex, string nsPrefix, string logicalNs,
          int totalDropped, FSharpRef<int> seqNo) {
        this.ctx = ctx;
        this.trace = trace;
        this.loadedSha = loadedSha;
        this.mapSha = mapSha;
        this.byIndex = byIndex;
        this.nsPrefix = nsPrefix;
        this.logicalNs = logicalNs;
        this.totalDropped = totalDropped;
        this.seqNo = seqNo;
        this.totalDropped = totalDropped;
        this.seqNo = seqNo;
      }
    }

    /// <summary>
    /// Nests a flat (index, observation, byTarget) triple into (index, (observation, byTarget)).
    /// That is the key and value shape NetRecordFactory.byNetIndex uses.
    /// </summary>
    internal sealed class ObservationTupleRegrouper : FSharpFunc<
        Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>,
        Tuple<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>>> {
      internal static readonly ObservationTupleRegrouper Instance = new ObservationTupleRegrouper();
      internal ObservationTupleRegrouper() { }
      public override Tuple<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> Invoke(
          Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>> tupledArg) {
        int index = tupledArg.Item1;
        ArtifactInstructionObservation observation = tupledArg.Item2;
        FSharpMap<string, ArtifactInstructionObservation> byTarget = tupledArg.Item3;
        return new Tuple<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>>(
            index, new Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>(observation, byTarget));
      }
    }

    /// <summary>
    /// Two-argument max for a fold or reduce, built on OptimizedClosures so both arguments go in
    /// one call. For example (3, 7) gives 7; on a tie the first argument is returned.
    /// </summary>
    internal sealed class IntMaxReducer : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, int, int> {
      internal static readonly IntMaxReducer Instance = new IntMaxReducer();
      internal IntMaxReducer() { }
      public override int Invoke(int e1, int e2) {
        if (e1 < e2) return e2;
        return e1;
      }
    }

    /// <summary>
    /// Pulls the index out of an (index, observation, byTarget) triple.
    /// </summary>
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>, int> {
      internal static readonly FirstItemSelector Instance = new FirstItemSelector();
      internal FirstItemSelector() { }
      public override int Invoke(Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>> tupledArg) {
        return tupledArg.Item1;
      }
    }

    /// <summary>
    /// Tests whether a network index lies in the 1-based range 1..totalNets.
    /// </summary>
    internal sealed class NetIndexRangeCheck : FSharpFunc<int, bool> {
      public int totalNets;

      internal NetIndexRangeCheck(int totalNets) {
        this.totalNets = totalNets;
      }

      /// <summary>
      /// With totalNets = 4, indices 1 to 4 pass while 0 and 5 fail. With totalNets = 0 or below,
      /// no index passes.
      /// </summary>
      public override bool Invoke(int idx) {
        if (idx >= 1) return idx <= totalNets;
        return false;
      }
    }

    /// <summary>
    /// Keeps the (root, path) part of a (root, path, symbol, value) tuple.
    /// </summary>
    internal sealed class PathKeyProjector : FSharpFunc<Tuple<string, FSharpList<int>, string, ScalarValue>, Tuple<string, FSharpList<int>>> {
      internal static readonly PathKeyProjector Instance = new PathKeyProjector();
      internal PathKeyProjector() { }
      public override Tuple<string, FSharpList<int>> Invoke(Tuple<string, FSharpList<int>, string, ScalarValue> tupledArg) {
        return new Tuple<string, FSharpList<int>>(tupledArg.Item1, tupledArg.Item2);
      }
    }

    /// <summary>
    /// Keeps the (symbol, value) part of a (root, path, symbol, value) tuple.
    /// </summary>
    internal sealed class SymbolValueProjector : FSharpFunc<Tuple<string, FSharpList<int>, string, ScalarValue>, Tuple<string, ScalarValue>> {
      internal static readonly SymbolValueProjector Instance = new SymbolValueProjector();
      internal SymbolValueProjector() { }
      public override Tuple<string, ScalarValue> Invoke(Tuple<string, FSharpList<int>, string, ScalarValue> tupledArg) {
        return new Tuple<string, ScalarValue>(tupledArg.Item3, tupledArg.Item4);
      }
    }

    internal sealed partial class NetRecordFactory : FSharpFunc<int, CanonicalInstructionObservationRecord> {
      public ArtifactTraceContext ctx;
      public ArtifactInstructionTrace trace;
      public string loadedSha;
      public string mapSha;
      /// <summary>
      /// Each network index maps to its observation together with a map of observations keyed by
      /// string.
      /// </summary>
      public FSharpMap<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> byNetIndex;
      public string logicalNs;
      public int totalDropped;
      /// <summary>
      /// Shared mutable reference cell; a change to the counter made through this factory is seen
      /// by every other holder of the same cell.
      /// </summary>
      public FSharpRef<int> seqNo;

      /// <summary>
      /// Holds the per-network lookup and shared state that are used when records are produced for
      /// each network index.
      /// </summary>
      internal NetRecordFactory(
          ArtifactTraceContext ctx, ArtifactInstructionTrace trace, string loadedSha, string mapSha,
          FSharpMap<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> byNetIndex,
          string logicalNs, int totalDropped, FSharpRef<int> seqNo) {
        this.ctx = ctx;
        this.trace = trace;
        this.loadedSha = loadedSha;
        this.mapSha = mapSha;
        this.byNetIndex = byNetIndex;
        this.logicalNs = logicalNs;
        this.totalDropped = totalDropped;
        this.seqNo = seqNo;
      }
    }
  }
}
