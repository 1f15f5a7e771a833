using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
  public static partial class ArtifactTraceProjector {
    /// <summary>Program-level overlay over every network 1..expectedNetworkCount.</summary>
    public static CanonicalTraceOverlayResult projectProgramOverlay(ArtifactTraceContext ctx, int expectedNetworkCount, ArtifactInstructionTrace trace) {
      return projectProgramOverlayCore(ctx, expectedNetworkCount, null, trace);
    }

    /// <summary>Program-level overlay limited to the requested network numbers.</summary>
    public static CanonicalTraceOverlayResult projectFilteredProgramOverlay(ArtifactTraceContext ctx, int expectedNetworkCount, int[] requestedIndices, ArtifactInstructionTrace trace) {
      return projectProgramOverlayCore(ctx, expectedNetworkCount, FSharpOption<int[]>.Some(requestedIndices), trace);
    }

    /// <summary>
    /// One record per expected instruction index, in the order given; an index the trace did not
    /// observe gets a NOT_OBSERVED (or POU_SKIPPED) record. The watermark is the traced scan.
    /// </summary>
    internal static CanonicalTraceOverlayResult projectOverlayRecords(ArtifactTraceContext ctx, FSharpList<int> expectedIndices, ArtifactInstructionTrace trace, string loadedSha, string mapSha, Unit unitVar) {
      FSharpMap<int, ArtifactInstructionObservation> byIndex = MapModule.OfList(ListModule.Map(IndexedObservationPairer.Instance, ListModule.Filter(NotSkippedObservationFilter.Instance, trace.recordList)));
      int totalDropped = trace.droppedRecords + trace.droppedReads;
      string logicalNs = (trace.scanOrdinal * ctx.scanPeriodNs).ToString(CultureInfo.InvariantCulture);
      FSharpList<CanonicalInstructionObservationRecord> records = ListModule.Map(new InstructionRecordFactory(ctx, trace, loadedSha, mapSha, byIndex, trace.idNamespaceText + ":", logicalNs, totalDropped, new FSharpRef<int>(0)), expectedIndices);
      return new CanonicalTraceOverlayResult(true, null, records, trace.scanOrdinal, totalDropped);
    }

    /// <summary>
    /// One record per network: observations are grouped by network number (their instruction
    /// ordinal), the first one stands for the network and the reads of all its targets are joined.
    /// Requested numbers outside 1..expectedNetworkCount are dropped.
    /// </summary>
    internal static CanonicalTraceOverlayResult projectProgramOverlayRecords(ArtifactTraceContext ctx, int expectedNetworkCount, FSharpOption<int[]> requestedIndicesOpt, ArtifactInstructionTrace trace, string loadedSha, string mapSha, Unit unitVar) {
      Dictionary<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> groups = new Dictionary<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>>();
      foreach (ArtifactInstructionObservation o in ListModule.Filter(NotSkippedObservationTest.Instance, trace.recordList)) {
        int net = ObservationIndexSelector.Instance.Invoke(o);
        groups[net] = groups.TryGetValue(net, out var g)
          ? new Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>(g.Item1, g.Item2.Add(o.targetName, o))
          : new Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>(o, MapModule.Empty<string, ArtifactInstructionObservation>().Add(o.targetName, o));
      }
      List<Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> triples = new List<Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>>();
      foreach (var kv in groups) triples.Add(new Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>(kv.Key, kv.Value.Item1, kv.Value.Item2));
      FSharpList<Tuple<int, ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> tripleList = SeqModule.ToList(triples);
      FSharpMap<int, Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> byNetIndex = MapModule.OfList(ListModule.Map(ObservationTupleRegrouper.Instance, tripleList));
      int highestNet = tripleList.IsEmpty ? 0 : ListModule.Reduce(IntMaxReducer.Instance, ListModule.Map(FirstItemSelector.Instance, tripleList));
      int totalNets = expectedNetworkCount > highestNet ? expectedNetworkCount : highestNet;
      FSharpList<int> indices = requestedIndicesOpt != null
        ? ListModule.Filter(new NetIndexRangeCheck(expectedNetworkCount), ListModule.OfArray(requestedIndicesOpt.Value))
        : ListModule.Filter(new NetIndexRangeCheck(totalNets), SeqModule.ToList(System.Linq.Enumerable.Range(1, totalNets)));
      int totalDropped = trace.droppedRecords + trace.droppedReads;
      string logicalNs = (trace.scanOrdinal * ctx.scanPeriodNs).ToString(CultureInfo.InvariantCulture);
      FSharpList<CanonicalInstructionObservationRecord> records = ListModule.Map(new NetRecordFactory(ctx, trace, loadedSha, mapSha, byNetIndex, logicalNs, totalDropped, new FSharpRef<int>(0)), indices);
      return new CanonicalTraceOverlayResult(true, null, records, trace.scanOrdinal, totalDropped);
    }

    internal static CanonicalInstructionObservationRecord buildRecord(ArtifactTraceContext ctx, ArtifactInstructionTrace trace, string loadedSha, string mapSha, string logicalNs, string instructionId, int index, FSharpRef<int> seqNo, ArtifactInstructionObservation obs, FSharpList<Tuple<string, FSharpList<int>>> paths, FSharpList<Tuple<string, ScalarValue>> operands, int totalDropped) {
      int seq = seqNo.contents;
      seqNo.contents = seq + 1;
      FSharpOption<Tuple<int, int>> span = MapModule.TryFind(index, ctx.sourceSpansByIndex);
      string status = obs == null ? (ctx.pouSkipped ? "POU_SKIPPED" : "NOT_OBSERVED") : obs.executionStateText != null ? obs.executionStateText.Value : "EXECUTED";
      return new CanonicalInstructionObservationRecord("melronor-instruction-observation/1.0", ctx.runId, ctx.attemptId, ctx.manifestSha256, loadedSha, mapSha, ctx.subscriptionIdentity,
        trace.scanOrdinal, logicalNs, instructionId, index, seq, span, paths, operands,
        obs?.enabledFlag, status, obs?.evaluatedValue, obs != null ? obs.targetName : "", obs?.targetValueBefore, obs?.candidateValueAfter, obs != null && obs.candidateWriteDone,
        trace.scanOrdinal, totalDropped);
    }

    internal sealed partial class InstructionRecordFactory {
      public override CanonicalInstructionObservationRecord Invoke(int idx) {
        FSharpOption<ArtifactInstructionObservation> obs = MapModule.TryFind(idx, byIndex);
        FSharpList<ArtifactOperandRead> reads = obs != null ? obs.Value.operandReadList : FSharpList<ArtifactOperandRead>.Empty;
        return buildRecord(ctx, trace, loadedSha, mapSha, logicalNs, nsPrefix + idx.ToString(CultureInfo.InvariantCulture), idx, seqNo, obs?.Value,
          ListModule.Map(OperandReadPathSelector.Instance, reads), ListModule.Map(OperandReadValueSelector.Instance, reads), totalDropped);
      }
    }

    internal sealed partial class NetRecordFactory {
      public override CanonicalInstructionObservationRecord Invoke(int netIdx) {
        FSharpOption<Tuple<ArtifactInstructionObservation, FSharpMap<string, ArtifactInstructionObservation>>> entry = MapModule.TryFind(netIdx, byNetIndex);
        List<Tuple<string, FSharpList<int>, string, ScalarValue>> reads = new List<Tuple<string, FSharpList<int>, string, ScalarValue>>();
        if (entry != null)
          foreach (KeyValuePair<string, ArtifactInstructionObservation> kv in entry.Value.Item2)
            foreach (ArtifactOperandRead rd in kv.Value.operandReadList)
              reads.Add(new Tuple<string, FSharpList<int>, string, ScalarValue>(rd.expressionRoot, rd.expressionPath, rd.symbol, rd.value));
        FSharpList<Tuple<string, FSharpList<int>, string, ScalarValue>> readList = SeqModule.ToList(reads);
        return buildRecord(ctx, trace, loadedSha, mapSha, logicalNs, trace.idNamespaceText + ":N" + netIdx.ToString(CultureInfo.InvariantCulture), netIdx, seqNo, entry?.Value.Item1,
          ListModule.Map(PathKeyProjector.Instance, readList), ListModule.Map(SymbolValueProjector.Instance, readList), totalDropped);
      }
    }
  }
}
