/*
 * Provides the small function objects that the equipment lifecycle submodel code hands to F# list
 * and map operations. They include key mappers, field selectors and per-step JSON builders, plus
 * two chains of wrappers that feed a curried formatting function its arguments one at a time. Data
 * flows from IR works, IO bindings, traced product passports and their evaluated genealogy steps
 * into tuples, plain values or JSON objects. Objects that hold no state are reused through a
 * static Instance, while the others keep the values they were built with in public fields and read
 * them on every call.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using static Melronor.Codegen.QualityDppCorrelation;

namespace Melronor.Aas
{
  public static partial class EquipmentLifecycleSubmodels
  {
    /// <summary>
    /// Wraps a curried int -&gt; int -&gt; string -&gt; string function. Invoking it with the first
    /// int applies Inner and wraps what remains in IntPartialStringFunc, so each later argument is
    /// applied by its own wrapper and the final string is returned unchanged. It is the third link
    /// of the chain that starts at StringStringArgPartialFunc.
    /// </summary>
    [Serializable] internal sealed class IntArgPartialFunc : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> { public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner; [DebuggerNonUserCode] internal IntArgPartialFunc(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner) { this.Inner = inner; } public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg30) { FSharpFunc<int, FSharpFunc<string, string>> next = this.Inner.Invoke(arg30); return new IntPartialStringFunc(next); } }
    /// <summary>
    /// Second link of a five-argument chain (string, string, int, int, string). It applies the
    /// second string to Inner and hands the remaining int -&gt; int -&gt; string -&gt; string
    /// function to IntArgPartialFunc.
    /// </summary>
    [Serializable] internal sealed class StringArgPartialFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> { public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner; [DebuggerNonUserCode] internal StringArgPartialFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner) { this.Inner = inner; } public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg20) { FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> next = this.Inner.Invoke(arg20); return new IntArgPartialFunc(next); } }
    /// <summary>
    /// Entry point of the first chain. Applying the first string yields StringArgPartialFunc, then
    /// IntArgPartialFunc, IntPartialStringFunc and StringToStringFunc. Each step applies one
    /// argument, so the result of the last one equals calling the wrapped function with all five
    /// arguments.
    /// </summary>
    [Serializable] internal sealed class StringStringArgPartialFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> { public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner; [DebuggerNonUserCode] internal StringStringArgPartialFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> inner) { this.Inner = inner; } public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg10) { FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg10); return new StringArgPartialFunc(next); } }
    /// <summary>
    /// Last link of both chains. It forwards the final string argument to Inner and returns that
    /// function's result without changing it.
    /// </summary>
    [Serializable] internal sealed class StringToStringFunc : FSharpFunc<string, string> { public FSharpFunc<string, string> Inner; [DebuggerNonUserCode] internal StringToStringFunc(FSharpFunc<string, string> inner) { this.Inner = inner; } public override string Invoke(string arg50) { return this.Inner.Invoke(arg50); } }
    /// <summary>
    /// Applies the second int of either chain and wraps the remaining string -&gt; string function
    /// in StringToStringFunc. Both IntArgPartialFunc and IntIntPartialFunc end here.
    /// </summary>
    [Serializable] internal sealed class IntPartialStringFunc : FSharpFunc<int, FSharpFunc<string, string>> { public FSharpFunc<int, FSharpFunc<string, string>> Inner; [DebuggerNonUserCode] internal IntPartialStringFunc(FSharpFunc<int, FSharpFunc<string, string>> inner) { this.Inner = inner; } public override FSharpFunc<string, string> Invoke(int arg40) { FSharpFunc<string, string> next = this.Inner.Invoke(arg40); return new StringToStringFunc(next); } }
    /// <summary>
    /// Same shape and behaviour as IntArgPartialFunc, used as the int step of the chain that starts
    /// at TwoStringPartialFunc.
    /// </summary>
    [Serializable] internal sealed class IntIntPartialFunc : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> { public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner; [DebuggerNonUserCode] internal IntIntPartialFunc(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner) { this.Inner = inner; } public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg30) { FSharpFunc<int, FSharpFunc<string, string>> next = this.Inner.Invoke(arg30); return new IntPartialStringFunc(next); } }
    /// <summary>
    /// Second link of the chain that starts at TwoStringPartialFunc. It applies a string and passes
    /// the result on to IntIntPartialFunc.
    /// </summary>
    [Serializable] internal sealed class StringPartialIntFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> { public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner; [DebuggerNonUserCode] internal StringPartialIntFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner) { this.Inner = inner; } public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg20) { FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> next = this.Inner.Invoke(arg20); return new IntIntPartialFunc(next); } }
    /// <summary>
    /// Entry point of the second five-argument chain. It follows the same steps as
    /// StringStringArgPartialFunc but moves through StringPartialIntFunc and IntIntPartialFunc
    /// instead.
    /// </summary>
    [Serializable] internal sealed class TwoStringPartialFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> { public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner; [DebuggerNonUserCode] internal TwoStringPartialFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> inner) { this.Inner = inner; } public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg10) { FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg10); return new StringPartialIntFunc(next); } }
    /// <summary>
    /// Maps an IO binding to a triple of "Channel_" plus the sanitized WorkId, the binding's
    /// QualifiedId, and a constant 1. For example, if sanitizeIdShortPart returns "W1", the first
    /// item is "Channel_W1". Two bindings whose WorkIds sanitize to the same text produce the same
    /// first item.
    /// </summary>
    [Serializable] internal sealed class IoBindingChannelKeyMapper : FSharpFunc<IoBindingEntry, Tuple<string, string, int>> { [DebuggerNonUserCode] internal IoBindingChannelKeyMapper() { } public override Tuple<string, string, int> Invoke(IoBindingEntry b) { return new Tuple<string, string, int>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Channel_%s")).Invoke(sanitizeIdShortPart(b.WorkId)), b.QualifiedId, 1); } internal static readonly IoBindingChannelKeyMapper Instance = new IoBindingChannelKeyMapper(); }
    /// <summary>
    /// Maps a work to ("ActuatorSensorSet_" plus its sanitized Id, its QualifiedId, 1). It has the
    /// same shape as the channel key mapper, so the triples from both can be handled in the same
    /// way.
    /// </summary>
    [Serializable] internal sealed class WorkSensorSetKeyMapper : FSharpFunc<IrWork, Tuple<string, string, int>> { [DebuggerNonUserCode] internal WorkSensorSetKeyMapper() { } public override Tuple<string, string, int> Invoke(IrWork w) { return new Tuple<string, string, int>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("ActuatorSensorSet_%s")).Invoke(sanitizeIdShortPart(w.Id)), w.QualifiedId, 1); } internal static readonly WorkSensorSetKeyMapper Instance = new WorkSensorSetKeyMapper(); }
    /// <summary>
    /// Two-argument function called with a zero-based index and a custom step input. It adds one to
    /// the index to get the step number, so index 0 becomes step 1, and passes the step's titles,
    /// descriptions, target work, LOTO flag and estimated minutes to BuildMaintenanceStepJson.
    /// Every step uses the same seqControlSmIdOpt, which is fixed when this object is built.
    /// </summary>
    [Serializable] internal sealed class MaintenanceStepJsonBuilder : OptimizedClosures.FSharpFunc<int, CustomMaintenanceStepInput, JsonObject> { public FSharpOption<string> seqControlSmIdOpt; [DebuggerNonUserCode] internal MaintenanceStepJsonBuilder(FSharpOption<string> seqControlSmIdOpt) { this.seqControlSmIdOpt = seqControlSmIdOpt; } public override JsonObject Invoke(int idx, CustomMaintenanceStepInput st) { return BuildMaintenanceStepJson(this.seqControlSmIdOpt, idx + 1, st.TitleEn, st.TitleKo, st.DescriptionEn, st.DescriptionKo, st.TargetWorkIdOpt, st.LotoRequired, st.EstimatedMinutes); } }
    /// <summary>
    /// Final link of a string -&gt; int -&gt; string chain. It forwards the int to Inner and
    /// returns its string result unchanged.
    /// </summary>
    [Serializable] internal sealed class IntStringForwarder : FSharpFunc<int, string> { public FSharpFunc<int, string> Inner; [DebuggerNonUserCode] internal IntStringForwarder(FSharpFunc<int, string> inner) { this.Inner = inner; } public override string Invoke(int arg20) { return this.Inner.Invoke(arg20); } }
    /// <summary>
    /// Applies the string argument of a string -&gt; int -&gt; string function and wraps the
    /// remaining int -&gt; string function in IntStringForwarder.
    /// </summary>
    [Serializable] internal sealed class StringIntStringPartialFunc : FSharpFunc<string, FSharpFunc<int, string>> { public FSharpFunc<string, FSharpFunc<int, string>> Inner; [DebuggerNonUserCode] internal StringIntStringPartialFunc(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; } public override FSharpFunc<int, string> Invoke(string arg10) { FSharpFunc<int, string> next = this.Inner.Invoke(arg10); return new IntStringForwarder(next); } }
    /// <summary>
    /// Keeps only the int of an (int, double) pair. For the pairs made by StepCycleDurationSelector
    /// this is the cycle index, so (3, 120.5) gives 3.
    /// </summary>
    [Serializable] internal sealed class FirstItemSelector : FSharpFunc<Tuple<int, double>, int> { [DebuggerNonUserCode] internal FirstItemSelector() { } public override int Invoke(Tuple<int, double> tupledArg) { return tupledArg.Item1; } internal static readonly FirstItemSelector Instance = new FirstItemSelector(); }
    /// <summary>
    /// Builds one ConditionIndicator collection per work, with an empty idShort and the
    /// PredictiveMaintenance ConditionIndicator semantic ID. It holds five elements in a fixed
    /// order: WorkId, QualifiedWorkId, NominalDurationMs taken from DurationMs, a ConditionLevel
    /// set to NOT_RUN, and a RecommendedMaintenanceAction with English and Korean texts. No
    /// observed data is read here, so every work gets the same level and action text.
    /// </summary>
    [Serializable] internal sealed class ConditionIndicatorSubmodelBuilder : FSharpFunc<IrWork, JsonObject> { [DebuggerNonUserCode] internal ConditionIndicatorSubmodelBuilder() { } public override JsonObject Invoke(IrWork w) { return rawSmc("", null, "https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicator/1/0", FSharpList<JsonObject>.Cons(arbProp("WorkId", "xs:string", w.Id), FSharpList<JsonObject>.Cons(arbProp("QualifiedWorkId", "xs:string", w.QualifiedId), FSharpList<JsonObject>.Cons(msProp("NominalDurationMs", w.DurationMs), FSharpList<JsonObject>.Cons(rawProp("ConditionLevel", FSharpOption<string>.Some("Condition Level"), "https://admin-shell.io/idta/PredictiveMaintenance/ConditionLevel/1/0", "xs:string", "NOT_RUN"), FSharpList<JsonObject>.Cons(rawMlp("RecommendedMaintenanceAction", FSharpOption<string>.Some("Recommended Maintenance Action"), "https://admin-shell.io/idta/PredictiveMaintenance/RecommendedMaintenanceAction/1/0", FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", "Collect measured shop-floor cycle observations to enable Soft-Omega and RUC screening."), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("ko", "소프트 오메가 및 잔여수명(RUC) 진단을 활성화하려면 현장 실측 사이클 데이터를 수집하십시오."), FSharpList<Tuple<string, string>>.Empty))), FSharpList<JsonObject>.Empty)))))); } internal static readonly ConditionIndicatorSubmodelBuilder Instance = new ConditionIndicatorSubmodelBuilder(); }
    /// <summary>
    /// Pairs each work with its Id as the key, giving (Id, work) tuples.
    /// </summary>
    [Serializable] internal sealed class WorkIdKeyPairer : FSharpFunc<IrWork, Tuple<string, IrWork>> { [DebuggerNonUserCode] internal WorkIdKeyPairer() { } public override Tuple<string, IrWork> Invoke(IrWork w) { return new Tuple<string, IrWork>(w.Id, w); } internal static readonly WorkIdKeyPairer Instance = new WorkIdKeyPairer(); }
    /// <summary>
    /// Reads the WorkId of an evaluated genealogy step.
    /// </summary>
    [Serializable] internal sealed class GenealogyStepWorkIdSelector : FSharpFunc<EvaluatedGenealogyStep, string> { [DebuggerNonUserCode] internal GenealogyStepWorkIdSelector() { } public override string Invoke(EvaluatedGenealogyStep s) { return s.WorkId; } internal static readonly GenealogyStepWorkIdSelector Instance = new GenealogyStepWorkIdSelector(); }
    /// <summary>
    /// Returns the step list of a traced product passport, so the steps of many passports can be
    /// collected into one sequence.
    /// </summary>
    [Serializable] internal sealed class PassportStepsSelector : FSharpFunc<TracedProductPassport, FSharpList<EvaluatedGenealogyStep>> { [DebuggerNonUserCode] internal PassportStepsSelector() { } public override FSharpList<EvaluatedGenealogyStep> Invoke(TracedProductPassport p) { return p.Steps; } internal static readonly PassportStepsSelector Instance = new PassportStepsSelector(); }
    /// <summary>
    /// Turns a step into a (CycleIndex, ObservedDurationMs) pair, keeping each observed duration
    /// together with the cycle it came from.
    /// </summary>
    [Serializable] internal sealed class StepCycleDurationSelector : FSharpFunc<EvaluatedGenealogyStep, Tuple<int, double>> { [DebuggerNonUserCode] internal StepCycleDurationSelector() { } public override Tuple<int, double> Invoke(EvaluatedGenealogyStep s) { return new Tuple<int, double>(s.CycleIndex, s.ObservedDurationMs); } internal static readonly StepCycleDurationSelector Instance = new StepCycleDurationSelector(); }
    /// <summary>
    /// Reads the SoftOmegaIntegrity value of a step as a double.
    /// </summary>
    [Serializable] internal sealed class StepSoftOmegaSelector : FSharpFunc<EvaluatedGenealogyStep, double> { [DebuggerNonUserCode] internal StepSoftOmegaSelector() { } public override double Invoke(EvaluatedGenealogyStep s) { return s.SoftOmegaIntegrity; } internal static readonly StepSoftOmegaSelector Instance = new StepSoftOmegaSelector(); }
    [Serializable] internal sealed partial class CulpritRankScorer : FSharpFunc<CulpritWorkRank, Tuple<CulpritWorkRank, double, double, double, double, FSharpOption<double>, string>> { public PredictiveMaintenanceOptions opts; public FSharpMap<string, IrWork> workById; public FSharpMap<string, FSharpList<EvaluatedGenealogyStep>> samplesByWork; [DebuggerNonUserCode] internal CulpritRankScorer(PredictiveMaintenanceOptions opts, FSharpMap<string, IrWork> workById, FSharpMap<string, FSharpList<EvaluatedGenealogyStep>> samplesByWork) { this.opts = opts; this.workById = workById; this.samplesByWork = samplesByWork; } }
  }
}
