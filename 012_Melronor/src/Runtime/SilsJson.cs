/*
 * Turns SILS machine state into System.Text.Json nodes: single command receipts, a call-ledger
 * report and a production report. Each builder pairs field names with nodes in an F# list and
 * hands the list to record, while lists of items go through array after mapping each element. Both
 * reports open with the same header read from the machine's frame: schema, runId, attemptId,
 * manifestSha256, documentKey, stateScan, logicalTimeNs and profile. Scan numbers are written as
 * decimal strings, and absent optional state becomes a null node, an empty array or all-zero
 * counts.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Runtime {
  public static partial class SilsJson {
    /// <summary>
    /// Builds a five-field object for a command receipt: id, generation, kind and status are
    /// serialized as they are, and appliedScan holds the optional scan.
    /// </summary>
    public static JsonObject receipt(SilsCommandReceipt r) {
      var e = new Tuple<String, JsonNode>("id", JsonSerializer.SerializeToNode(r.receiptId));
      var f = new Tuple<String, JsonNode>("generation", JsonSerializer.SerializeToNode(r.receiptGeneration));
      var g = new Tuple<String, JsonNode>("kind", JsonSerializer.SerializeToNode(r.receiptKind));
      var h = new Tuple<String, JsonNode>("status", JsonSerializer.SerializeToNode(r.receiptStatus));
      var i = "appliedScan";
      // An F# None is null at runtime, so the type test fails for None and appliedScan gets a null
      // node; Some 42 becomes the JSON string "42", formatted with the invariant culture so the
      // digits never depend on locale.
      var a = ((r.receiptAppliedScan is FSharpOption<long> b) ? FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode(b.Value.ToString(CultureInfo.InvariantCulture))) : null);
      JsonNode l;
      if (a is FSharpOption<JsonNode> j) {
        l = j.Value;
      } else {
        l = null;
      };
      var k = new Tuple<String, JsonNode>(i, l);
      // The cons chain fixes the order of the name/node pairs given to record: id, generation,
      // kind, status, appliedScan.
      return SilsJson.@record(FSharpList<Tuple<String, JsonNode>>.Cons(e, FSharpList<Tuple<String, JsonNode>>.Cons(f, FSharpList<Tuple<String, JsonNode>>.Cons(g, FSharpList<Tuple<String, JsonNode>>.Cons(h, FSharpList<Tuple<String, JsonNode>>.Cons(k, FSharpList<Tuple<String, JsonNode>>.Empty))))));
    }

    /// <summary>
    /// Same shape as receipt but for a call-lifecycle receipt, with callExecId and code instead of
    /// generation and kind, and acceptedScan as the optional scan.
    /// </summary>
    public static JsonObject callCommandReceipt(SilsCallLifecycle.CommandReceipt r) {
      var e = new Tuple<String, JsonNode>("id", JsonSerializer.SerializeToNode(r.receiptId));
      var f = new Tuple<String, JsonNode>("callExecId", JsonSerializer.SerializeToNode(r.receiptCallExecId));
      var g = new Tuple<String, JsonNode>("status", JsonSerializer.SerializeToNode(r.receiptStatus));
      var h = new Tuple<String, JsonNode>("code", JsonSerializer.SerializeToNode(r.receiptCode));
      var i = "acceptedScan";
      // acceptedScan follows the same rule as appliedScan: a decimal string when present, a null
      // node when the option is None.
      var a = ((r.receiptAcceptedScan is FSharpOption<long> b) ? FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode(b.Value.ToString(CultureInfo.InvariantCulture))) : null);
      JsonNode l;
      if (a is FSharpOption<JsonNode> j) {
        l = j.Value;
      } else {
        l = null;
      };
      var k = new Tuple<String, JsonNode>(i, l);
      return SilsJson.@record(FSharpList<Tuple<String, JsonNode>>.Cons(e, FSharpList<Tuple<String, JsonNode>>.Cons(f, FSharpList<Tuple<String, JsonNode>>.Cons(g, FSharpList<Tuple<String, JsonNode>>.Cons(h, FSharpList<Tuple<String, JsonNode>>.Cons(k, FSharpList<Tuple<String, JsonNode>>.Empty))))));
    }

    /// <summary>
    /// Builds the "melronor-sils-call-ledger/1" report. Command receipts are read separately through
    /// ReadCallCommandResults.
    /// </summary>
    public static JsonObject calls(SilsRuntime.Machine machine) {
      // One ReadCalls result supplies both the frame header fields and the lifecycle state, so
      // every field in the report comes from the same read.
      var result = machine.ReadCalls();
      var policy = machine.program.CallLifecycle;
      var a = result.frameControl.LifecycleState;
      FSharpList<SilsCallLifecycle.Entry> entries;
      // When lifecycle state exists, the entries map is turned into a list of key/value pairs in
      // ascending key order (the F# Map order), and EntryPairMapper turns each pair into an Entry.
      var c = ((a is FSharpOption<SilsCallLifecycle.State> b) ? FSharpOption<FSharpList<SilsCallLifecycle.Entry>>.Some(ListModule.Map<Tuple<String, SilsCallLifecycle.Entry>, SilsCallLifecycle.Entry>(SilsJson.EntryPairMapper.Instance, MapModule.ToList<String, SilsCallLifecycle.Entry>(b.Value.entries))) : null);
      FSharpList<SilsCallLifecycle.Entry> d;
      if (c is FSharpOption<FSharpList<SilsCallLifecycle.Entry>> e) {
        d = e.Value;
      } else {
        // With no lifecycle state the report still has an entries field, holding an empty array.
        d = FSharpList<SilsCallLifecycle.Entry>.Empty;
      };
      entries = d;
      var f = new Tuple<String, JsonNode>("schema", JsonSerializer.SerializeToNode("melronor-sils-call-ledger/1"));
      var g = new Tuple<String, JsonNode>("runId", JsonSerializer.SerializeToNode(result.frameRunId));
      var h = new Tuple<String, JsonNode>("attemptId", JsonSerializer.SerializeToNode(result.frameAttemptId));
      var i = new Tuple<String, JsonNode>("manifestSha256", JsonSerializer.SerializeToNode(result.frameManifestSha256));
      var j = new Tuple<String, JsonNode>("documentKey", JsonSerializer.SerializeToNode(result.frameDocumentKey));
      var k = "stateScan";
      var l = result.frameStateScan;
      var m = new Tuple<String, JsonNode>(k, JsonSerializer.SerializeToNode(l.ToString(CultureInfo.InvariantCulture)));
      var n = "logicalTimeNs";
      // logicalTimeNs is the state scan times 10,000,000, written as a string like stateScan; a
      // scan of 3 gives "30000000".
      l = ((result.frameStateScan * 10000000L));
      var o = new Tuple<String, JsonNode>(n, JsonSerializer.SerializeToNode(l.ToString(CultureInfo.InvariantCulture)));
      var p = "profile";
      // profile, ackMode and maxPendingPerDevice are each taken from the program's CallLifecycle
      // policy as an option, None when the program has none, and that option is what gets
      // serialized.
      var q = ((policy is FSharpOption<SilsLifecyclePolicy> r) ? FSharpOption<String>.Some(r.Value.Profile) : null);
      var s = new Tuple<String, JsonNode>(p, JsonSerializer.SerializeToNode(q));
      var t = "ackMode";
      var u = ((policy is FSharpOption<SilsLifecyclePolicy> v) ? FSharpOption<String>.Some(v.Value.AckMode) : null);
      var w = new Tuple<String, JsonNode>(t, JsonSerializer.SerializeToNode(u));
      var x = "maxPendingPerDevice";
      var y = ((policy is FSharpOption<SilsLifecyclePolicy> z) ? FSharpOption<int>.Some(z.Value.MaxPendingPerDevice) : null);
      var aa = new Tuple<String, JsonNode>(x, JsonSerializer.SerializeToNode(y));
      // Entries are serialized in the key order produced above, one object per entry via
      // CallEntryToJson.
      var ab = new Tuple<String, JsonNode>("entries", SilsJson.array(ListModule.Map<SilsCallLifecycle.Entry, JsonObject>(SilsJson.CallEntryToJson.Instance, entries)));
      var ac = "admissionRejections";
      var ad = result.frameControl.LifecycleState;
      FSharpList<JsonObject> ah;
      // Admission rejections are a string-to-string map; each key/value pair goes to
      // CallFailureToJson, and a missing lifecycle state gives an empty array.
      var af = ((ad is FSharpOption<SilsCallLifecycle.State> ae) ? FSharpOption<FSharpList<JsonObject>>.Some(ListModule.Map<Tuple<String, String>, JsonObject>(SilsJson.CallFailureToJson.Instance, MapModule.ToList<String, String>(ae.Value.admissionRejections))) : null);
      FSharpList<JsonObject> ag;
      if (af is FSharpOption<FSharpList<JsonObject>> ai) {
        ag = ai.Value;
      } else {
        ag = FSharpList<JsonObject>.Empty;
      };
      ah = ag;
      var aj = new Tuple<String, JsonNode>(ac, SilsJson.array(ah));
      // Command receipts come from a separate machine read, ReadCallCommandResults, not from the
      // lifecycle state used for the other arrays.
      var ak = new Tuple<String, JsonNode>("commandReceipts", SilsJson.array(ListModule.Map<SilsCallLifecycle.CommandReceipt, JsonObject>(SilsJson.CommandReceiptJsonMapper.Instance, machine.ReadCallCommandResults())));
      return SilsJson.@record(FSharpList<Tuple<String, JsonNode>>.Cons(f, FSharpList<Tuple<String, JsonNode>>.Cons(g, FSharpList<Tuple<String, JsonNode>>.Cons(h, FSharpList<Tuple<String, JsonNode>>.Cons(i, FSharpList<Tuple<String, JsonNode>>.Cons(j, FSharpList<Tuple<String, JsonNode>>.Cons(m, FSharpList<Tuple<String, JsonNode>>.Cons(o, FSharpList<Tuple<String, JsonNode>>.Cons(s, FSharpList<Tuple<String, JsonNode>>.Cons(w, FSharpList<Tuple<String, JsonNode>>.Cons(aa, FSharpList<Tuple<String, JsonNode>>.Cons(ab, FSharpList<Tuple<String, JsonNode>>.Cons(aj, FSharpList<Tuple<String, JsonNode>>.Cons(ak, FSharpList<Tuple<String, JsonNode>>.Empty))))))))))))));
    }

    /// <summary>
    /// Maps an optional long to a JSON string of its invariant-culture decimal form, or to null for
    /// None; for example Some -7 gives "-7".
    /// </summary>
    internal static JsonNode OptionalLongToNode(FSharpOption<long> value) {
      FSharpOption<JsonNode> a;
      if (value is FSharpOption<long> b) {
        var c = b.Value;
        a = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode(c.ToString(CultureInfo.InvariantCulture)));
      } else {
        a = null;
      };
      if (a is FSharpOption<JsonNode> d) {
        return d.Value;
      } else {
        return null;
      };
    }

    /// <summary>
    /// The int version matches OptionalLongToNode: the value is widened to long before formatting,
    /// so the output is a decimal string in the same format.
    /// </summary>
    internal static JsonNode OptionalIntToNode(FSharpOption<int> value) {
      FSharpOption<JsonNode> a;
      if (value is FSharpOption<int> b) {
        var c = b.Value;
        // Widening an int to long is lossless, so every int formats with the same digits it would
        // have as an int.
        long d = c;
        a = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode(d.ToString(CultureInfo.InvariantCulture)));
      } else {
        a = null;
      };
      if (a is FSharpOption<JsonNode> e) {
        return e.Value;
      } else {
        return null;
      };
    }

    /// <summary>
    /// Builds the "melronor-sils-production/1" report. Field order follows the cons order below.
    /// </summary>
    internal static JsonObject ProductionLedgerToJson(SilsRuntime.Machine machine, Unit unitVar) {
      // ReadProduction returns a pair: Item1 is the frame used for the header, Item2 is the
      // optional production state.
      var production = machine.ReadProduction();
      var a = production.Item2;
      var frame = production.Item1;
      var c = a;
      FSharpList<SilsProductionItem> products;
      // Production items are read from the state's items map in ascending key order; missing state
      // gives an empty product list.
      var e = ((c is FSharpOption<SilsProductionState> d) ? FSharpOption<FSharpList<SilsProductionItem>>.Some(ListModule.Map<Tuple<String, SilsProductionItem>, SilsProductionItem>(SilsJson.ProductionItemPairMapper.Instance, MapModule.ToList<String, SilsProductionItem>(d.Value.items))) : null);
      FSharpList<SilsProductionItem> f;
      if (e is FSharpOption<FSharpList<SilsProductionItem>> g) {
        f = g.Value;
      } else {
        f = FSharpList<SilsProductionItem>.Empty;
      };
      products = f;
      var i = a;
      // Counts come from SilsProduction.counts when state exists; otherwise every counter is zero.
      var j = ((i is FSharpOption<SilsProductionState> h) ? FSharpOption<SilsProductionCounts>.Some(SilsProduction.counts(h.Value)) : null);
      SilsProductionCounts k;
      if (j is FSharpOption<SilsProductionCounts> l) {
        k = l.Value;
      } else {
        // With all-zero counts both conservation checks below hold, because 0 == 0 + 0 and 0 == 0
        // + 0 + 0.
        k = new SilsProductionCounts(0, 0, 0, 0, 0, 0);
      };
      var counts = k;
      var m = new Tuple<String, JsonNode>("schema", JsonSerializer.SerializeToNode("melronor-sils-production/1"));
      var n = new Tuple<String, JsonNode>("runId", JsonSerializer.SerializeToNode(frame.frameRunId));
      var o = new Tuple<String, JsonNode>("attemptId", JsonSerializer.SerializeToNode(frame.frameAttemptId));
      var p = new Tuple<String, JsonNode>("manifestSha256", JsonSerializer.SerializeToNode(frame.frameManifestSha256));
      var q = new Tuple<String, JsonNode>("documentKey", JsonSerializer.SerializeToNode(frame.frameDocumentKey));
      var r = "stateScan";
      var s = frame.frameStateScan;
      var t = new Tuple<String, JsonNode>(r, JsonSerializer.SerializeToNode(s.ToString(CultureInfo.InvariantCulture)));
      var u = "logicalTimeNs";
      s = ((frame.frameStateScan * 10000000L));
      var v = new Tuple<String, JsonNode>(u, JsonSerializer.SerializeToNode(s.ToString(CultureInfo.InvariantCulture)));
      var w = "profile";
      var x = machine.program.Production;
      var y = ((x is FSharpOption<SilsProductionPolicy> z) ? FSharpOption<String>.Some(z.Value.Profile) : null);
      var aa = new Tuple<String, JsonNode>(w, JsonSerializer.SerializeToNode(y));
      // scope is the same fixed string constant in every production report, whatever the counts.
      var ab = new Tuple<String, JsonNode>("scope", JsonSerializer.SerializeToNode("SILS_PRODUCTION_NOT_CORE_EXIT_COUNT"));
      // The six counters are serialized directly, not as strings, in the order planned, staged,
      // admitted, wip, exited, scrapped.
      var ac = new Tuple<String, JsonNode>("counts", SilsJson.@record(FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("planned", JsonSerializer.SerializeToNode(counts.planned)), FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("staged", JsonSerializer.SerializeToNode(counts.staged)), FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("admitted", JsonSerializer.SerializeToNode(counts.admitted)), FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("wip", JsonSerializer.SerializeToNode(counts.wip)), FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("exited", JsonSerializer.SerializeToNode(counts.exited)), FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("scrapped", JsonSerializer.SerializeToNode(counts.scrapped)), FSharpList<Tuple<String, JsonNode>>.Empty))))))));
      // plannedBalanced checks planned == staged + admitted and admittedBalanced checks admitted
      // == wip + exited + scrapped; with planned 10, staged 4, admitted 6, wip 2, exited 3 and
      // scrapped 1 both are true, and with staged 5 plannedBalanced would be false.
      var ad = new Tuple<String, JsonNode>("conservation", SilsJson.@record(FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("plannedBalanced", JsonSerializer.SerializeToNode(counts.planned == counts.staged + counts.admitted)), FSharpList<Tuple<String, JsonNode>>.Cons(new Tuple<String, JsonNode>("admittedBalanced", JsonSerializer.SerializeToNode(counts.admitted == counts.wip + counts.exited + counts.scrapped)), FSharpList<Tuple<String, JsonNode>>.Empty))));
      // A fresh ProductionItemJsonMapper is built with the frame, so the mapper gets that frame
      // along with each product it converts.
      var ae = new Tuple<String, JsonNode>("products", SilsJson.array(ListModule.Map<SilsProductionItem, JsonObject>(new SilsJson.ProductionItemJsonMapper(frame), products)));
      return SilsJson.@record(FSharpList<Tuple<String, JsonNode>>.Cons(m, FSharpList<Tuple<String, JsonNode>>.Cons(n, FSharpList<Tuple<String, JsonNode>>.Cons(o, FSharpList<Tuple<String, JsonNode>>.Cons(p, FSharpList<Tuple<String, JsonNode>>.Cons(q, FSharpList<Tuple<String, JsonNode>>.Cons(t, FSharpList<Tuple<String, JsonNode>>.Cons(v, FSharpList<Tuple<String, JsonNode>>.Cons(aa, FSharpList<Tuple<String, JsonNode>>.Cons(ab, FSharpList<Tuple<String, JsonNode>>.Cons(ac, FSharpList<Tuple<String, JsonNode>>.Cons(ad, FSharpList<Tuple<String, JsonNode>>.Cons(ae, FSharpList<Tuple<String, JsonNode>>.Empty)))))))))))));
    }
  }
}
