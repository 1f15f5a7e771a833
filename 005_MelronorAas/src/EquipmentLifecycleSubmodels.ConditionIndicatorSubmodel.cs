/*
 * Builds the JSON for a predictive-maintenance condition-indicator collection from a work rank
 * plus measured durations, drift, integrity and condition level, and picks sequence-control ids
 * out of JSON nodes. ConditionIndicatorSubmodelBuilder2 takes all of its inputs as one seven-item
 * tuple, appends property objects in a fixed order, and wraps them with rawSmc. The four format
 * closures form a curried chain: each takes one argument, applies its Inner function and wraps the
 * partial result in the next smaller closure, until a bool yields the final string.
 * SequenceControlIdSelector holds no state and is shared through its Instance field.
 */
using Melronor.Codegen;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Text.Json.Nodes;

namespace Melronor.Aas
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class EquipmentLifecycleSubmodels
  {
    [Serializable]
    internal sealed class ConditionIndicatorSubmodelBuilder2 : FSharpFunc<Tuple<QualityDppCorrelation.CulpritWorkRank, double, double, double, double, FSharpOption<double>, string>, JsonObject>
    {
      /// <summary>
      /// The builder holds no fields, so one shared instance serves every call.
      /// </summary>
      internal static readonly ConditionIndicatorSubmodelBuilder2 Instance = new ConditionIndicatorSubmodelBuilder2();

      /// <summary>
      /// Unpacks the tuple in order (rank, nominal mean, observed mean, integrity, drift, optional
      /// remaining-cycle estimate, level) and emits each value as a typed property, with numbers
      /// turned into text by fmtDouble or fmtInt.
      /// </summary>
      public override JsonObject Invoke(Tuple<QualityDppCorrelation.CulpritWorkRank, double, double, double, double, FSharpOption<double>, string> tupledArg) {
        QualityDppCorrelation.CulpritWorkRank rank = tupledArg.Item1;
        double nominalDurationMs = tupledArg.Item2;
        double observedMeanDurationMs = tupledArg.Item3;
        double softOmegaIntegrity = tupledArg.Item4;
        double olsDriftMsPerCycle = tupledArg.Item5;
        FSharpOption<double> estimatedRucCycles = tupledArg.Item6;
        string conditionLevel = tupledArg.Item7;
        string idShort = "";
        string semanticId = "https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicator/1/0";
        // Add appends and Close returns the items in insertion order, so the order of the Add
        // calls is the order of the properties in the output.
        ListCollector<JsonObject> elements = default;
        elements.Add(arbProp("WorkId", "xs:string", rank.WorkId));
        elements.Add(arbProp("QualifiedWorkId", "xs:string", rank.QualifiedWorkId));
        elements.Add(msProp("NominalDurationMs", nominalDurationMs));
        elements.Add(msProp("ObservedMeanDurationMs", observedMeanDurationMs));
        elements.Add(arbProp("OlsDriftMsPerCycle", "xs:double", fmtDouble(olsDriftMsPerCycle)));
        // A None option is null, so EstimatedRucCycles is left out entirely when there is no
        // estimate rather than written as an empty value.
        if (estimatedRucCycles != null) {
          elements.Add(arbProp("EstimatedRucCycles", "xs:double", fmtDouble(estimatedRucCycles.Value)));
        }
        elements.Add(arbProp("SoftOmegaIntegrity", "xs:double", fmtDouble(softOmegaIntegrity)));
        elements.Add(arbProp("QualityNgImpactIndex", "xs:double", fmtDouble(rank.StratifiedQualityNgImpactIndex)));
        FSharpOption<double> spcZScoreCorrelation = rank.SpcZScoreCorrelationOpt;
        // The same rule applies to the rank's correlation: the property appears only when the
        // option holds a value.
        if (spcZScoreCorrelation != null) {
          elements.Add(arbProp("SpcZScoreCorrelation", "xs:double", fmtDouble(spcZScoreCorrelation.Value)));
        }
        elements.Add(arbProp("MicroStopCount", "xs:int", fmtInt(rank.MicroStopCount)));
        elements.Add(arbProp("FaultCount", "xs:int", fmtInt(rank.FaultCount)));
        elements.Add(arbProp("DominantEntropyComponent", "xs:string", rank.DominantEntropyComponent));
        // Unlike the other properties, ConditionLevel gets an explicit display name and its own
        // semantic id, and its string is written without formatting.
        elements.Add(rawProp("ConditionLevel", FSharpOption<string>.Some("Condition Level"), "https://admin-shell.io/idta/PredictiveMaintenance/ConditionLevel/1/0", "xs:string", conditionLevel));
        // The format has three %s slots, filled in order with the condition level, the work id and
        // the recommended action, so level L, work W and action A give L in the brackets, then W,
        // then A in parentheses.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> koreanFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("[%s] %s 점검 권고 (%s)"));
        string koreanText = FSharpFunc<string, string>.InvokeFast<string, string>(new MaintenanceTextFormatter(koreanFormat), conditionLevel, rank.WorkId, rank.RecommendedMaintenanceAction);
        // The recommended action becomes a two-entry multi-language value: the "en" entry is the
        // rank's action text unchanged, and the "ko" entry is the formatted text built above.
        FSharpList<Tuple<string, string>> texts = FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", rank.RecommendedMaintenanceAction), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("ko", koreanText), FSharpList<Tuple<string, string>>.Empty));
        elements.Add(rawMlp("RecommendedMaintenanceAction", FSharpOption<string>.Some("Recommended Maintenance Action"), "https://admin-shell.io/idta/PredictiveMaintenance/RecommendedMaintenanceAction/1/0", texts));
        return rawSmc(idShort, null, semanticId, elements.Close());
      }
    }

    /// <summary>
    /// Last link of the curried chain: applying the bool yields the finished string.
    /// </summary>
    [Serializable]
    internal sealed class BoolFormatClosure : FSharpFunc<bool, string>
    {
      public FSharpFunc<bool, string> Inner;

      internal BoolFormatClosure(FSharpFunc<bool, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(bool value) {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class IntBoolFormatClosure : FSharpFunc<int, FSharpFunc<bool, string>>
    {
      public FSharpFunc<int, FSharpFunc<bool, string>> Inner;

      internal IntBoolFormatClosure(FSharpFunc<int, FSharpFunc<bool, string>> inner) {
        this.Inner = inner;
      }

      /// <summary>
      /// Applying the int returns a closure that still waits for the bool, so no text is produced
      /// until every argument has been given.
      /// </summary>
      public override FSharpFunc<bool, string> Invoke(int value) {
        return new BoolFormatClosure(Inner.Invoke(value));
      }
    }

    [Serializable]
    internal sealed class StringIntBoolFormatClosure : FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> Inner;

      internal StringIntBoolFormatClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<bool, string>> Invoke(string value) {
        return new IntBoolFormatClosure(Inner.Invoke(value));
      }
    }

    [Serializable]
    internal sealed class StringStringIntBoolFormatClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> Inner;

      internal StringStringIntBoolFormatClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> inner) {
        this.Inner = inner;
      }

      /// <summary>
      /// The outermost link takes the first string, then the following closures take another
      /// string, an int and a bool, in that order.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> Invoke(string value) {
        return new StringIntBoolFormatClosure(Inner.Invoke(value));
      }
    }

    [Serializable]
    internal sealed class SequenceControlIdSelector : FSharpFunc<JsonNode, FSharpOption<string>>
    {
      internal static readonly SequenceControlIdSelector Instance = new SequenceControlIdSelector();

      internal SequenceControlIdSelector() {
      }

      public override FSharpOption<string> Invoke(JsonNode n) {
        // Arrays and plain values never match, so they fall through to None.
        if (n is JsonObject obj) {
          // A missing or null idShort cannot equal the expected name, so such objects yield None.
          string idShort = obj.ContainsKey("idShort") && obj["idShort"] != null ? obj["idShort"].GetValue<string>() : "";
          // The id is read only when idShort matches exactly (an ordinal, case-sensitive
          // comparison) and id is present and not null; GetValue<string> throws if id is not a
          // string value.
          if (string.Equals(idShort, "SequenceControlData") && obj.ContainsKey("id") && obj["id"] != null) {
            return FSharpOption<string>.Some(obj["id"].GetValue<string>());
          }
          return FSharpOption<string>.None;
        }
        return FSharpOption<string>.None;
      }
    }
  }
}
