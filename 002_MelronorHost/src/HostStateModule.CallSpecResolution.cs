/*
 * Function objects that HostStateModule uses to resolve each work's call specs into API names and
 * to test API-round rows, edge groups and input tuples against a JSON completion record. The
 * API-round predicates take a (IrApiRound, normals, skips, counted, body) row tuple, and each
 * reads only some of its items. Completion facts come from ReadTraceCount, keyed by a counter name
 * such as "workNormalCompletions" or "workFinishScans" plus a work reference. Stateless objects
 * are shared through a static Instance; capturing objects hold their inputs in fields that the
 * constructor sets. Several predicates build inner matchers on every call, and the curried
 * wrappers each take one argument and hand the rest to the next wrapper in a chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Aas;
using Melronor.Runtime;
using Melronor.Export.Abstractions;
using Melronor.Export.Registry;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
  public static partial class HostStateModule {
    /// <summary>
    /// Curried two-int function. Applying the first int to Inner gives a one-argument function,
    /// which is wrapped in an IntToStringTailInvoker so the second int can be supplied later.
    /// PartialIntTripleWrapper uses this as the second link of its chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialIntPairWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      /// <summary>
      /// The full two-argument function; within this code it is assigned only in the constructor.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  PartialIntPairWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg) {
        // Partial application only: no string exists yet, and the returned wrapper must still
        // receive the second int.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.IntToStringTailInvoker(applied);
      }
      }

    /// <summary>
    /// Entry point of a three-int chain in which each Invoke takes one int and returns the next
    /// wrapper. For f 1 2 3, Inner(1) runs first, then PartialIntPairWrapper over that result takes
    /// 2, and then the IntToStringTailInvoker it builds takes 3.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialIntTripleWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  PartialIntTripleWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.PartialIntPairWrapper(applied);
      }
      }

    /// <summary>
    /// Plain forwarder that passes the int to Inner unchanged and returns its string; it is the
    /// last link of the StringIntPairWrapper chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringForwarder2 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  IntToStringForwarder2(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int arg) {
        return this.Inner.Invoke(arg);
      }
      }

    /// <summary>
    /// Middle link of the StringIntPairWrapper chain: it applies one int to Inner and wraps the
    /// remaining int-to-string function in IntToStringForwarder2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialIntPairForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  PartialIntPairForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.IntToStringForwarder2(applied);
      }
      }

    /// <summary>
    /// Curried function taking a string, then an int, then an int, and returning a string.
    /// Invoke(s) applies s to Inner, PartialIntPairForwarder then takes the first int, and
    /// IntToStringForwarder2 takes the second. Each intermediate object keeps its partially applied
    /// function, so a caller can store one and finish it later.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntPairWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  StringIntPairWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.PartialIntPairForwarder(applied);
      }
      }

    /// <summary>
    /// Projects a key/value pair, as enumerated from a JsonObject, to its key. The JsonNode value,
    /// which may be null, is never touched.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonEntryKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, string> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  JsonEntryKeySelector() {
        }
      /// <summary>
      /// Shared singleton: the selector holds no state, so one instance serves every caller. The
      /// other Instance fields in this file follow the same pattern.
      /// </summary>
      internal static readonly global::Melronor.Host.HostStateModule.JsonEntryKeySelector Instance = new HostStateModule.JsonEntryKeySelector();

      public override string Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv) {
        return kv.Key;
      }
      }

    /// <summary>
    /// Reads the optional "api" string of a JSON node. It returns None when the node itself is null
    /// or when it has no non-null "api" value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonApiNameReader : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  JsonApiNameReader() {
        }
      internal static readonly global::Melronor.Host.HostStateModule.JsonApiNameReader Instance = new HostStateModule.JsonApiNameReader();

      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Text.Json.Nodes.JsonNode r) {
        // The null test comes first because indexing a null node would throw. Indexing by property
        // name also assumes r is a JsonObject. A JSON null stored under "api" reads back as a null
        // JsonNode, so it also yields None.
        if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::System.Text.Json.Nodes.JsonNode>(r, null)) {
          global::System.Text.Json.Nodes.JsonNode api = r["api"];
          if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::System.Text.Json.Nodes.JsonNode>(api, null)) {
            // The property is indexed a second time instead of reusing api. GetValue<string>
            // succeeds only for a string value, so a number or an object here throws instead of
            // producing None.
            return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(r["api"].GetValue<string>());
          }
        }
        // F# represents None as null, so callers get a null reference for the missing case.
        return null;
      }
      }

    /// <summary>
    /// Projection over the (IrCallSpec, API name, round ids) tuples that
    /// CodegenEngine.resolveCallSpecs returns. It returns only the second item, the API name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSpecTupleStringSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>, string> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  CallSpecTupleStringSelector() {
        }
      internal static readonly global::Melronor.Host.HostStateModule.CallSpecTupleStringSelector Instance = new HostStateModule.CallSpecTupleStringSelector();

      public override string Invoke(global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>> tupledArg) {
        global::Melronor.Ir.IrCallSpec spec = tupledArg.Item1;
        string apiName = tupledArg.Item2;
        global::Microsoft.FSharp.Collections.FSharpList<int> roundIds = tupledArg.Item3;
        return apiName;
      }
      }

    /// <summary>
    /// Maps one IrWork to the API names of its resolved call specs, in the order resolveCallSpecs
    /// returns them. The project IR is captured once, so the same mapper can be applied to every
    /// work in a list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResolveCallSpecsMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Microsoft.FSharp.Collections.FSharpList<string>> {
      /// <summary>
      /// Project IR passed to every resolveCallSpecs call; within this code it is assigned only by
      /// the constructor.
      /// </summary>
      public global::Melronor.Ir.ControlProjectIr ir;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  ResolveCallSpecsMapper(global::Melronor.Ir.ControlProjectIr ir) {
        this.ir = ir;
      }
      public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(global::Melronor.Ir.IrWork w) {
        global::Microsoft.FSharp.Collections.FSharpList<string> result;
        // Both the resolution and the mapping sit inside the try block. A failure in either one
        // leaves this work with no API names and does not propagate to the caller that is mapping
        // over the other works.
        try {
          result = global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>, string>(global::Melronor.Host.HostStateModule.CallSpecTupleStringSelector.Instance, global::Melronor.Codegen.CodegenEngine.resolveCallSpecs(this.ir, w));
        }
        catch (global::System.Exception ex) {
          object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
          global::System.Exception _ = (global::System.Exception)wrapped;
          // The exception is swallowed without logging, and the work is treated as having no call
          // specs.
          result = global::Microsoft.FSharp.Collections.FSharpList<string>.Empty;
        }
        return result;
      }
      }

    /// <summary>
    /// Keeps an API-round row when its API is a receipt API, or otherwise when the work that issued
    /// the command is not among the called targets. Example: with receiptApis {"A"} and
    /// calledTargets {"W1"}, the row (api "B", work "W1") is dropped, while (api "A", work "W1")
    /// and (api "B", work "W2") are both kept. Only the evidence item of the tuple is read.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReceiptOrTargetFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>, bool> {
      /// <summary>
      /// F# sets compare strings ordinally, so API names and work ids must match exactly, including
      /// case.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpSet<string> receiptApis;
      public global::Microsoft.FSharp.Collections.FSharpSet<string> calledTargets;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  ReceiptOrTargetFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> receiptApis, global::Microsoft.FSharp.Collections.FSharpSet<string> calledTargets) {
        this.receiptApis = receiptApis;
        this.calledTargets = calledTargets;
      }
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg) {
        global::Melronor.Ir.IrApiRound evidence = tupledArg.Item1;
        int normals = tupledArg.Item2;
        int skips = tupledArg.Item3;
        bool counted = tupledArg.Item4;
        bool body = tupledArg.Item5;
        if (!this.receiptApis.Contains(evidence.ApiName)) {
          return !this.calledTargets.Contains(evidence.CommandWorkId);
        }
        return true;
      }
      }

    /// <summary>
    /// Selects rows that are counted, have zero normals and have at least one skip. For example,
    /// (counted true, normals 0, skips 2) passes, but normals 1, skips 0 or counted false each
    /// fail. The evidence record and the body flag are not consulted.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DirectRoundFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  DirectRoundFilter() {
        }
      internal static readonly global::Melronor.Host.HostStateModule.DirectRoundFilter Instance = new HostStateModule.DirectRoundFilter();

      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg) {
        global::Melronor.Ir.IrApiRound evidence = tupledArg.Item1;
        int normals = tupledArg.Item2;
        int skips = tupledArg.Item3;
        bool counted = tupledArg.Item4;
        bool body = tupledArg.Item5;
        if (counted && normals == 0) {
          return skips > 0;
        }
        return false;
      }
      }

    /// <summary>
    /// Turns a work into an (Id, work) pair keyed by its Id. If such pairs are fed to Map.ofList, a
    /// later work with a duplicate Id replaces an earlier one.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdPairMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Melronor.Ir.IrWork>> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  WorkIdPairMapper() {
        }
      internal static readonly global::Melronor.Host.HostStateModule.WorkIdPairMapper Instance = new HostStateModule.WorkIdPairMapper();

      public override global::System.Tuple<string, global::Melronor.Ir.IrWork> Invoke(global::Melronor.Ir.IrWork w) {
        return new global::System.Tuple<string, global::Melronor.Ir.IrWork>(w.Id, w);
      }
      }

    /// <summary>
    /// Tests whether an endpoint refers to the captured work id, using an ordinal, case-sensitive
    /// comparison. String.Equals also treats two nulls as equal, so a null Ref matches a null
    /// WorkId.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointRefMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public string WorkId;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  EndpointRefMatcher2(string workId) {
        this.WorkId = workId;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem t) {
        return global::System.String.Equals(t.Ref, this.WorkId);
      }
      }

    /// <summary>
    /// True when the endpoint's referenced work has a "workNormalCompletions" count above 0 in the
    /// captured completion record. A count of 0 or less fails.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointCompletionMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Text.Json.Nodes.JsonObject CompletionRecord;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  EndpointCompletionMatcher(global::System.Text.Json.Nodes.JsonObject completionRecord) {
        this.CompletionRecord = completionRecord;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem s) {
        return global::Melronor.Host.HostStateModule.ReadTraceCount(this.CompletionRecord, "workNormalCompletions", s.Ref) > 0L;
      }
      }

    /// <summary>
    /// Decides whether an edge group fires toward the captured work. The group must not be an
    /// explicit reset, it must list the work among its targets, and at least one of its sources
    /// must show a positive normal-completion count in the record. Example: a non-reset group with
    /// targets [W2] and sources [W1, W3] matches work W2 if W1 or W3 has a count above 0.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeGroupTriggerMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Text.Json.Nodes.JsonObject CompletionRecord;
      public string WorkId;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  EdgeGroupTriggerMatcher(global::System.Text.Json.Nodes.JsonObject completionRecord, string workId) {
        this.CompletionRecord = completionRecord;
        this.WorkId = workId;
      }
      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup e) {
        // The cheap checks run first. The reset flag and the target scan short-circuit before any
        // counts are read from the JSON record. New matcher objects are allocated on every call.
        if (!e.IsExplicitReset && global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.EndpointItem>(new global::Melronor.Host.HostStateModule.EndpointRefMatcher2(this.WorkId), e.Targets)) {
          return global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.EndpointItem>(new global::Melronor.Host.HostStateModule.EndpointCompletionMatcher(this.CompletionRecord), e.Sources);
        }
        return false;
      }
      }

    /// <summary>
    /// Matches a row whose evidence names both the given API and the captured command work,
    /// compared ordinally and case-sensitively. Both must agree, so the same API issued by another
    /// work does not count.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApiRoundMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>, bool> {
      public string WorkId;
      public string api;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  ApiRoundMatcher(string workId, string api) {
        this.WorkId = workId;
        this.api = api;
      }
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg) {
        global::Melronor.Ir.IrApiRound evidence = tupledArg.Item1;
        int normals = tupledArg.Item2;
        int skips = tupledArg.Item3;
        bool counted = tupledArg.Item4;
        bool body = tupledArg.Item5;
        if (global::System.String.Equals(evidence.ApiName, this.api)) {
          return global::System.String.Equals(evidence.CommandWorkId, this.WorkId);
        }
        return false;
      }
      }

    [global::System.Serializable]
    internal sealed class ApiExistsChecker : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      /// <summary>
      /// Rows scanned in full for each queried API name; an empty list makes every query return
      /// false.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>> apiRoundRows;
      public string WorkId;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  ApiExistsChecker(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>> apiRoundRows, string workId) {
        this.apiRoundRows = apiRoundRows;
        this.WorkId = workId;
      }
      /// <summary>
      /// For an API name, reports whether any API-round row records that API as commanded by the
      /// captured work.
      /// </summary>
      public override bool Invoke(string api) {
        // A fresh ApiRoundMatcher binds the API for each query. The checker can therefore be
        // reused across many API names, at the cost of a linear scan of the rows each time.
        return global::Microsoft.FSharp.Collections.ListModule.Exists<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>>(new global::Melronor.Host.HostStateModule.ApiRoundMatcher(this.WorkId, api), this.apiRoundRows);
      }
      }

    /// <summary>
    /// Extracts the third item, the work id, from a three-string input tuple; the first two items
    /// are ignored.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InputNameSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string>, string> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  InputNameSelector() {
        }
      internal static readonly global::Melronor.Host.HostStateModule.InputNameSelector Instance = new HostStateModule.InputNameSelector();

      public override string Invoke(global::System.Tuple<string, string, string> tupledArg) {
        string source = tupledArg.Item1;
        string _ = tupledArg.Item2;
        string workId = tupledArg.Item3;
        return workId;
      }
      }

    /// <summary>
    /// Keeps input tuples whose second item is exactly "WORK_FINISH" (ordinal comparison). The
    /// variable bound to that item is named _, yet it is the only item tested.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InputTupleFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string>, bool> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  InputTupleFilter() {
        }
      internal static readonly global::Melronor.Host.HostStateModule.InputTupleFilter Instance = new HostStateModule.InputTupleFilter();

      public override bool Invoke(global::System.Tuple<string, string, string> tupledArg) {
        string source = tupledArg.Item1;
        string _ = tupledArg.Item2;
        string workId = tupledArg.Item3;
        return global::System.String.Equals(_, "WORK_FINISH");
      }
      }

    /// <summary>
    /// Reports a target work as unsatisfied when the completion record shows zero "workFinishScans"
    /// for it and the work is not marked InitialFinished. Example: target W5 with 0 scans and
    /// InitialFinished false gives true, and with InitialFinished true it gives false. Any nonzero
    /// scan count gives false regardless of the flag.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InputSatisfiedCheck : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Text.Json.Nodes.JsonObject CompletionRecord;
      /// <summary>
      /// Works looked up by id; only the InitialFinished flag of the found work is read.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> byId;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  InputSatisfiedCheck(global::System.Text.Json.Nodes.JsonObject completionRecord, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> byId) {
        this.CompletionRecord = completionRecord;
        this.byId = byId;
      }
      public override bool Invoke(string target) {
        if (global::Melronor.Host.HostStateModule.ReadTraceCount(this.CompletionRecord, "workFinishScans", target) == 0L) {
          // A target missing from byId counts as not initially finished, so an unknown id with
          // zero scans still returns true. None is null, which is why the next line tests the
          // reference.
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> opt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(target, this.byId);
          bool initiallyFinished = (object)opt != null && opt.Value.InitialFinished;
          return !initiallyFinished;
        }
        return false;
      }
      }

    /// <summary>
    /// Applies a captured regular-expression replacement to each input string through the static
    /// Regex.Replace, which caches parsed patterns. A null input or an invalid pattern throws when
    /// Invoke is called, not at construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RegexReplacer : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      public string pattern;
      public string replacement;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  RegexReplacer(string pattern, string replacement) {
        this.pattern = pattern;
        this.replacement = replacement;
      }
      public override string Invoke(string input) {
        return global::System.Text.RegularExpressions.Regex.Replace(input, this.pattern, this.replacement);
      }
      }

    /// <summary>
    /// Last link of the FinishScanWarningFormat chain: it hands the final int to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringLambdaWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  IntToStringLambdaWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int arg) {
        return this.Inner.Invoke(arg);
      }
      }

    /// <summary>
    /// Applies a string to Inner and wraps the resulting int-to-string function in
    /// IntToStringLambdaWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntPairWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  StringIntPairWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.IntToStringLambdaWrapper(applied);
      }
      }

    /// <summary>
    /// Applies one string and passes on the remaining string-then-int function to
    /// StringIntPairWrapper2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairCurryWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  StringPairCurryWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.StringIntPairWrapper2(applied);
      }
      }

    /// <summary>
    /// Head of a four-argument curried chain taking string, string, string, then int. Each Invoke
    /// takes one argument and hands the rest through StringPairCurryWrapper, StringIntPairWrapper2
    /// and IntToStringLambdaWrapper. Every wrapper keeps its partially applied function, so an
    /// intermediate result can be stored and completed later.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FinishScanWarningFormat : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  FinishScanWarningFormat(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.StringPairCurryWrapper(applied);
      }
      }

    /// <summary>
    /// Forwards the last string to Inner; this is the final link of the
    /// FinishWithoutCompletionFormat chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToStringForwarder2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  StringToStringForwarder2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg) {
        return this.Inner.Invoke(arg);
      }
      }

    /// <summary>
    /// Applies one string and wraps the remaining string-to-string function in
    /// StringToStringForwarder2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  StringStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.StringToStringForwarder2(applied);
      }
      }

    /// <summary>
    /// Head of a three-string curried chain. For f a b c, Inner(a) runs first, StringStringWrapper
    /// then applies b, and StringToStringForwarder2 passes c and returns the final string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FinishWithoutCompletionFormat : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  FinishWithoutCompletionFormat(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.StringStringWrapper(applied);
      }
      }

    /// <summary>
    /// Last link of the IntIntFormat chain; it forwards the final int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringForwarder22 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  IntToStringForwarder22(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int arg) {
        return this.Inner.Invoke(arg);
      }
      }

    /// <summary>
    /// Applies the first of two ints and wraps the remaining function in IntToStringForwarder22.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntIntFormat : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal  IntIntFormat(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> applied = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostStateModule.IntToStringForwarder22(applied);
      }
      }

    [global::System.Serializable]
    internal sealed partial class PartialIntIntFormat : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> {
      /// <summary>
      /// Curried string-then-int-then-int function. The string is taken here, IntIntFormat takes
      /// the first int, and IntToStringForwarder22 takes the last.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      /// <summary>
      /// Each string argument produces a new IntIntFormat, so partial applications for different
      /// strings stay independent.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg) {
        return new global::Melronor.Host.HostStateModule.IntIntFormat(this.Inner.Invoke(arg));
      }
      }
  }
}
