/*
 * Holds the state of one control monitor run over a compiled control project IR and renders it as
 * JSON frames. Runtime work states live in the kernel scan state, keyed by plain work id. Guard
 * expressions are looked up pre-compiled by work id and expression text, and every recorded
 * decision passes through emit, which caps the decision list. evaluateFrozen checks a guard
 * against a fixed scalar environment and records the outcome before any failure is thrown. frame
 * later reports those decisions alongside work, call, input and output records, plus an optional
 * instruction observation overlay.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using System.Text.Json.Nodes;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class Session
    {
      /// <summary>
      /// Scan period in milliseconds, reported as scanPeriodMs and also passed to the instruction
      /// observation normalization.
      /// </summary>
      internal int periodMs;

      internal object syncRoot;

      internal string sourceHash;

      /// <summary>
      /// Project IR that supplies works, edges, variables, the language version and the project
      /// name to every method here.
      /// </summary>
      internal ControlProjectIr ir;

      internal string runId;

      internal string attemptId;

      /// <summary>
      /// Optional observer; only when it is present can a committed frame gain an
      /// instructionObservation overlay.
      /// </summary>
      internal FSharpOption<PlcInstructionObserver> plcObserverOpt;

      /// <summary>
      /// Passed together with attemptId to the overlay normalization; frame does not otherwise read
      /// it.
      /// </summary>
      internal string bundleManifestSha256;

      /// <summary>
      /// Entry work id as configured, reported unchanged as entryWorkId.
      /// </summary>
      internal string entry;

      /// <summary>
      /// When true, BindingToJson marks every input binding as not editable, whatever editable
      /// says.
      /// </summary>
      internal bool hasCalls;

      /// <summary>
      /// Pre-compiled guard expressions keyed by key(work, text). evaluateFrozen throws
      /// KeyNotFoundException for an expression that was not compiled for that work.
      /// </summary>
      internal Dictionary<string, ScalarExpression> compiled;

      internal FSharpMap<string, ScalarValue> baseEnvironment;

      internal ProductionManagement.IrProductionTopology prodTopo;

      internal ProductionManagement.Tracker prodTracker;

      internal FSharpMap<string, ScalarValue> supplied;

      /// <summary>
      /// Scan kernel state: per-work runtime states keyed by plain work id, the current scanIndex,
      /// and the edge consumption record that IsEdgeConsumed reads.
      /// </summary>
      internal ScanState kernel;

      /// <summary>
      /// Scan number reported as scan. A value of 0 or less suppresses the instruction overlay even
      /// for a committed frame.
      /// </summary>
      internal int frameScan;

      /// <summary>
      /// Time reported in the frame as timeMs.
      /// </summary>
      internal int frameTime;

      /// <summary>
      /// Status text copied into the frame. The value blocked turns health into BLOCKED unless a
      /// fault or a stop takes precedence.
      /// </summary>
      internal string status;

      /// <summary>
      /// Makes health STOPPED when no fault is set.
      /// </summary>
      internal bool stopped;

      /// <summary>
      /// Some message marks the session faulted: health becomes FAULT and the message becomes the
      /// only diagnostics entry.
      /// </summary>
      internal FSharpOption<string> fault;

      internal bool requested;

      /// <summary>
      /// Reported as committed; together with frameScan above 0 it gates the instruction overlay.
      /// </summary>
      internal bool committed;

      /// <summary>
      /// Set by emit once a decision is refused; frame reports traceCoverage.complete as its
      /// negation.
      /// </summary>
      internal bool overflow;

      /// <summary>
      /// Decisions in emission order, holding at most maxDecisions entries.
      /// </summary>
      internal List<ControlRuntimeDecision> decisions;

      /// <summary>
      /// Capacity of decisions, reported as traceCoverage.capacity. With a value of 0 or less,
      /// every emit only sets overflow.
      /// </summary>
      internal int maxDecisions;

      /// <summary>
      /// Work ids tested by IsReachableEndpoint.
      /// </summary>
      internal FSharpSet<string> reachable;

      internal FSharpSet<string> terminals;

      /// <summary>
      /// Bindings listed, in this order, under inputs in every frame.
      /// </summary>
      internal FSharpList<ScalarBinding> inputBindings;

      /// <summary>
      /// Values that BindingToJson reports for inputs; frame reads this field once and hands the
      /// same map to every binding.
      /// </summary>
      internal FSharpMap<string, ScalarValue> publishedInputEnvironment;

      /// <summary>
      /// Names reported with authority EXPLICIT_MODEL_INPUT; every other input is reported as
      /// DECLARED_INITIAL_VALUE.
      /// </summary>
      internal FSharpSet<string> publishedOverrideNames;

      public string SourceHash => sourceHash;

      public ControlProjectIr Ir => ir;

      public string RunId => runId;

      /// <summary>
      /// Builds the lookup key into compiled by joining the plain work id and the expression text
      /// with a newline. W1 and x &gt; 3 give "W1\nx &gt; 3", so the same text under different
      /// works maps to different entries.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
      internal string key(IrWork w, string text)
      {
        return w.Id + "\n" + text;
      }

      /// <summary>
      /// Computes a variable's starting value for the environment, keyed by its qualified name.
      /// </summary>
      internal Tuple<string, ScalarValue> preparedVariable(IrScopedVariable v)
      {
        string defaultArg = Operators.DefaultArg<string>(v.Declaration.InitialValueOpt, "");
        // Here the attribute block is optional, so plain "5" matches with value 5. Text with an
        // unclosed brace, or anything after the closing brace, fails the match, and the field
        // already stored on the variable is used instead.
        Match val = Regex.Match(defaultArg, "^\\s*(?<value>[^{]*?)(?:\\{(?<attrs>[^}]*)\\})?\\s*$", RegexOptions.Singleline);
        // writable true is searched for in the whole initial text, not only inside the braces.
        bool flag = Regex.IsMatch(defaultArg, "\\bwritable\\s+true\\b");
        IrScalarField val2;
        if (val.Success)
        {
          // Parses again as declared type = value: type INT with "5 {writable true}" parses INT =
          // 5, and an absent initial value gives INT = with nothing after it.
          val2 = TypedInput.fieldMetadata(v.Declaration.Name, v.Declaration.TypeName + " = " + val.Groups["value"].Value.Trim());
        }
        else
        {
          val2 = v.Field;
        }
        IrScalarField val3 = val2;
        // Writable or addressed variables start as UnmeasuredValue regardless of any default.
        // Others take the parsed default, or UnmeasuredValue when the field has none.
        return new Tuple<string, ScalarValue>(v.QualifiedName, (!(flag || v.Declaration.AddressOpt != null)) ? Operators.DefaultArg<ScalarValue>(val3.DefaultValue, ScalarValue.UnmeasuredValue) : ScalarValue.UnmeasuredValue);
      }

      /// <summary>
      /// Appends a decision while the list is below maxDecisions. With capacity 2, a third call
      /// leaves two entries and sets overflow.
      /// </summary>
      internal void emit(ControlRuntimeDecision d)
      {
        if (decisions.Count < maxDecisions)
        {
          decisions.Add(d);
        }
        else
        {
          overflow = true;
        }
      }

      /// <summary>
      /// A binding is editable when its category is observe, or when some IR variable with the same
      /// qualified name has an address or declares writable true. A binding that is not observed
      /// and has no such variable is not editable.
      /// </summary>
      internal bool editable(ScalarBinding binding)
      {
        return string.Equals(binding.Category, "observe", StringComparison.Ordinal) || ListModule.Exists<IrScopedVariable>(new MatchesWritableBinding(binding), ir.Variables);
      }

      [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1 })]
      internal bool evaluateFrozen(FSharpMap<string, ScalarValue> env, IrWork w, bool fallback, FSharpOption<string> expression)
      {
        Session session = this;
        // No expression means no guard: the fallback is returned and nothing is recorded.
        if (expression == null)
        {
          return fallback;
        }
        FSharpOption<string> val = expression;
        string value = val.Value;
        // Looked up by work id and text, so an expression not compiled for this work throws
        // KeyNotFoundException.
        ScalarExpression compiled = session.compiled[session.key(w, value)];
        // Evaluated against the environment passed in, not against the session's published inputs.
        FSharpResult<bool, TypedInputError> val2 = TypedInput.evaluateExecutionGuard(ir.LanguageVersion, env, compiled);
        // Value map for the decision: each distinct name the expression references, paired with
        // its JSON text, MISSING or UNMEASURED. For x > 3 with x = 5, it records x mapped to 5.
        FSharpMap<string, string> fSharpMap = MapModule.OfList<string, string>(ListModule.Map<string, Tuple<string, string>>(new NameWithScalarText(env), ListModule.Distinct(CollectReferences(compiled))));
        Session session2 = this;
        FSharpFunc<int, FSharpFunc<int, string>> val3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("scan:%d|guard-input:%d"));
        // Decision id built from the kernel scan index and the current decision count: scan 12
        // with 40 stored decisions gives scan:12|guard-input:40.
        string fieldName = FSharpFunc<int, int>.InvokeFast<string>(new CurriedFormat(val3), kernel.scanIndex, decisions.Count);
        int scanIndex = kernel.scanIndex;
        string id = w.Id;
        string text = "CONDITION_EVALUATION";
        string text2 = "GUARD_INPUT";
        // A failed evaluation records no result and puts its error code in place of
        // FROZEN_MODEL_INPUTS.
        FSharpOption<bool> fieldValue = val2.IsError ? null : FSharpOption<bool>.Some(val2.ResultValue);
        string fieldName2;
        if (val2.IsError)
        {
          TypedInputError errorValue = val2.ErrorValue;
          fieldName2 = errorValue.Code;
        }
        else
        {
          fieldName2 = "FROZEN_MODEL_INPUTS";
        }
        // The decision is emitted before require, so an evaluation error is recorded first and
        // then surfaces as an InvalidOperationException from require.
        session2.emit(new ControlRuntimeDecision(fieldName, scanIndex, id, text, text2, fieldValue, fieldName2, FSharpOption<string>.Some(value), fSharpMap));
        return require(val2);
      }

      /// <summary>
      /// Builds one monitor frame object from the session state at the moment of the call.
      /// </summary>
      internal JsonObject frame()
      {
        FSharpMap<string, ScalarValue> publishedInputEnvironment = this.publishedInputEnvironment;
        // These sequences are lazy and are read when array materializes them inside the record
        // below, so kernel and decision state are read during this call.
        IEnumerable<JsonNode> second = SeqModule.Map<IrWork, JsonNode>(new WorkToJson(this), ir.Works);
        IEnumerable<JsonNode> second2 = SeqModule.Collect<IrWork, IEnumerable<JsonNode>, JsonNode>(new WorkCallsToJson(this), ir.Works);
        IEnumerable<JsonNode> second3 = SeqModule.Map<ScalarBinding, JsonNode>(new BindingToJson(this, publishedInputEnvironment), inputBindings);
        IEnumerable<JsonNode> second4 = SeqModule.Map<Tuple<string, WorkRuntimeState>, JsonNode>(WorkStateToJson.Instance, MapModule.ToSeq<string, WorkRuntimeState>(kernel.works));
        // events keeps only TRANSACTION decisions with result true and CALL_RESULT decisions,
        // while the decisions array below lists every stored decision.
        IEnumerable<JsonNode> first = SeqModule.Map<ControlRuntimeDecision, JsonNode>(DecisionJsonSelector.Instance, SeqModule.Filter<ControlRuntimeDecision>(IsDecisionOutput.Instance, decisions));
        string text = "schema";
        string text2 = "melronor-control-monitor-frame/1";
        // Keys appear in list order. health takes the first case that applies: a fault gives
        // FAULT, else stopped gives STOPPED, else status blocked gives BLOCKED, else OK; stopped
        // with status blocked reports STOPPED. attemptedScan and nextScan both carry
        // kernel.scanIndex, while scan carries frameScan. traceCoverage.complete turns false once
        // any decision has been refused.
        JsonObject val = ControlMonitorRuntime.@record(
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(text, (JsonNode)JsonValue.Create(text2, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("runId", (JsonNode)JsonValue.Create(runId, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sourceHash", (JsonNode)JsonValue.Create(sourceHash, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("languageVersion", (JsonNode)JsonValue.Create(ir.LanguageVersion, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("scan", (JsonNode)JsonValue.Create(frameScan, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("timeMs", (JsonNode)JsonValue.Create(frameTime, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("attemptedScan", (JsonNode)JsonValue.Create(kernel.scanIndex, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("nextScan", (JsonNode)JsonValue.Create(kernel.scanIndex, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("scanPeriodMs", (JsonNode)JsonValue.Create(periodMs, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("committed", (JsonNode)JsonValue.Create(committed, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("status", (JsonNode)JsonValue.Create(status, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("health", (JsonNode)JsonValue.Create((fault != null) ? "FAULT" : (stopped ? "STOPPED" : (string.Equals(status, "blocked", StringComparison.Ordinal) ? "BLOCKED" : "OK")), default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("entryWorkId", (JsonNode)JsonValue.Create(entry, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalExecution", (JsonNode)JsonValue.Create("NOT_RUN", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("executionConfig", (JsonNode)JsonValue.Create("MILS", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("works", (JsonNode)ControlMonitorRuntime.array(second)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("calls", (JsonNode)ControlMonitorRuntime.array(second2)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("decisions", (JsonNode)ControlMonitorRuntime.array(SeqModule.Map<ControlRuntimeDecision, JsonNode>(DecisionJsonMapper.Instance, decisions))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("inputs", (JsonNode)ControlMonitorRuntime.array(second3)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("outputs", (JsonNode)ControlMonitorRuntime.array(second4)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("events", (JsonNode)ControlMonitorRuntime.array(first)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("diagnostics", (JsonNode)ControlMonitorRuntime.array(SeqModule.Map<string, JsonNode>(FailureToJson.Instance, (fault != null) ? FSharpList<string>.Cons(fault.Value, FSharpList<string>.Empty) : FSharpList<string>.Empty))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("productionManagement", (JsonNode)ProductionManagement.summaryToJsonObject(prodTracker.GetSummary())),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("traceCoverage", (JsonNode)ControlMonitorRuntime.@record(
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("kind", (JsonNode)JsonValue.Create("ACTUAL_CANONICAL_KERNEL_DECISION_SITES", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("complete", (JsonNode)JsonValue.Create(!overflow, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("overflow", (JsonNode)JsonValue.Create(overflow, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("capacity", (JsonNode)JsonValue.Create(maxDecisions, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalIO", (JsonNode)JsonValue.Create("NOT_CONNECTED", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
            FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("intermediateExpressionValues", (JsonNode)JsonValue.Create("NOT_RECORDED", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
            FSharpList<Tuple<string, JsonNode>>.Empty)))))))),
          FSharpList<Tuple<string, JsonNode>>.Empty)))))))))))))))))))))))));
        // The overlay is attached only to a committed frame past scan 0, when an observer exists
        // and returns an overlay for frameScan.
        if (committed && frameScan > 0)
        {
          FSharpOption<PlcInstructionObserver> val2 = plcObserverOpt;
          FSharpOption<JsonObject> val3;
          if (val2 != null)
          {
            FSharpOption<PlcInstructionObserver> val4 = val2;
            PlcInstructionObserver value = val4.Value;
            int scan = frameScan;
            val3 = value.TryGetOverlayForScan(scan, null);
          }
          else
          {
            val3 = null;
          }
          FSharpOption<JsonObject> val5 = val3;
          if (val5 != null)
          {
            FSharpOption<JsonObject> val6 = val5;
            // The overlay is deep-cloned before the in-place normalization, so the observer's
            // object is neither changed nor given a second parent, which System.Text.Json nodes do
            // not allow.
            JsonObject value2 = val6.Value;
            ((JsonNode)val)["instructionObservation"] = ControlMonitorRuntime.normalizeInstructionObservationOverlayInPlace(attemptId, bundleManifestSha256, periodMs, ((JsonNode)value2).DeepClone().AsObject());
          }
        }
        return val;
      }
    }
  }
}
