/*
 * These classes are F# function values, written as FSharpFunc subclasses, that F# collection code
 * calls to pull optional fields from SPC outcomes, equipment step observations and evaluated
 * genealogy steps, to test outcomes for NG or SPC alarm, and to filter steps. The stateless ones
 * expose a shared Instance, so callers reuse one object instead of allocating per call. Two
 * predicates capture one setting passed to their constructor. JoinRvelteriaClosure captures the
 * settings and lookup maps used to map a string to a TracedProductPassport.
 */
using System;
using System.Text.Json;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {
  public static partial class QualityDppCorrelation {
    internal sealed partial class EquipmentStepValueSelector : FSharpFunc<EquipmentStepObservation, FSharpOption<string>> {
      internal static readonly EquipmentStepValueSelector Instance = new EquipmentStepValueSelector();
    }

    [Serializable]
    internal sealed class SpcOutcomeValueSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<string>> {
      internal SpcOutcomeValueSelector() {
      }

      /// <summary>
      /// Returns the option unchanged; F# represents None as null, so an outcome without a lot id
      /// yields null here.
      /// </summary>
      public override FSharpOption<string> Invoke(QualitySpcOutcome q) {
        return q.lotIdOpt;
      }

      internal static readonly SpcOutcomeValueSelector Instance = new SpcOutcomeValueSelector();
    }

    [Serializable]
    internal sealed class StepObservationValueSelector : FSharpFunc<EquipmentStepObservation, FSharpOption<string>> {
      internal StepObservationValueSelector() {
      }

      public override FSharpOption<string> Invoke(EquipmentStepObservation s) {
        return s.carrierIdOpt;
      }

      internal static readonly StepObservationValueSelector Instance = new StepObservationValueSelector();
    }

    [Serializable]
    internal sealed class SpcOutcomeSecondValueSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<string>> {
      internal SpcOutcomeSecondValueSelector() {
      }

      public override FSharpOption<string> Invoke(QualitySpcOutcome q) {
        return q.carrierIdOpt;
      }

      internal static readonly SpcOutcomeSecondValueSelector Instance = new SpcOutcomeSecondValueSelector();
    }

    [Serializable]
    internal sealed class StepObservationSecondValueSelector : FSharpFunc<EquipmentStepObservation, FSharpOption<string>> {
      internal StepObservationSecondValueSelector() {
      }

      public override FSharpOption<string> Invoke(EquipmentStepObservation s) {
        return s.timeBucketOpt;
      }

      internal static readonly StepObservationSecondValueSelector Instance = new StepObservationSecondValueSelector();
    }

    [Serializable]
    internal sealed class SpcOutcomeThirdValueSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<string>> {
      internal SpcOutcomeThirdValueSelector() {
      }

      public override FSharpOption<string> Invoke(QualitySpcOutcome q) {
        return q.timeBucketOpt;
      }

      internal static readonly SpcOutcomeThirdValueSelector Instance = new SpcOutcomeThirdValueSelector();
    }

    [Serializable]
    internal sealed class SpcOutcomeCountSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<int>> {
      internal SpcOutcomeCountSelector() {
      }

      public override FSharpOption<int> Invoke(QualitySpcOutcome q) {
        // Same pass-through as the string selectors, but over the integer cycle option.
        return q.cycleOpt;
      }

      internal static readonly SpcOutcomeCountSelector Instance = new SpcOutcomeCountSelector();
    }

    [Serializable]
    internal sealed class IsNgOutcome : FSharpFunc<QualitySpcOutcome, bool> {
      internal IsNgOutcome() {
      }

      /// <summary>
      /// Matching ignores case, so "ng" and "Ng" count as NG. The verdict must be non-null, because
      /// Equals is called on it as an instance.
      /// </summary>
      public override bool Invoke(QualitySpcOutcome q) {
        return q.verdict.Equals("NG", StringComparison.OrdinalIgnoreCase);
      }

      internal static readonly IsNgOutcome Instance = new IsNgOutcome();
    }

    [Serializable]
    internal sealed class IsSpcAlarmOutcome : FSharpFunc<QualitySpcOutcome, bool> {
      internal IsSpcAlarmOutcome() {
      }

      /// <summary>
      /// Any one of four checks, tried in order, flags an alarm: a SPC_WARN verdict, a rule
      /// violation, a z-score whose magnitude is at least 2, or a Cpk below 1.33. For example, a
      /// z-score of -2.1 gives an absolute value of 2.1, which is at least 2, so the result is
      /// true. A Cpk of exactly 1.33 does not trigger.
      /// </summary>
      public override bool Invoke(QualitySpcOutcome q) {
        if (q.verdict.Equals("SPC_WARN", StringComparison.OrdinalIgnoreCase)) {
          return true;
        }
        // A blank value or "NONE" in any case means no rule was violated; any other text counts as
        // a violation.
        if (!string.IsNullOrWhiteSpace(q.spcRuleViolation) && !q.spcRuleViolation.Equals("NONE", StringComparison.OrdinalIgnoreCase)) {
          return true;
        }
        // A null option is None, so a missing z-score or Cpk simply skips that check instead of
        // failing.
        FSharpOption<double> zScore = q.spcZScoreOpt;
        if (zScore != null && Math.Abs(zScore.Value) >= 2d) {
          return true;
        }
        FSharpOption<double> cpk = q.spcCpkOpt;
        return cpk != null && cpk.Value < 1.33;
      }

      internal static readonly IsSpcAlarmOutcome Instance = new IsSpcAlarmOutcome();
    }

    [Serializable]
    internal sealed class ExcludeGaugeWorkPredicate : FSharpFunc<EvaluatedGenealogyStep, bool> {
      /// <summary>
      /// Captured once at construction; None means IsExcludedGaugeWork decides with no excluded id.
      /// </summary>
      public FSharpOption<string> excludedGaugeWorkIdOpt;

      internal ExcludeGaugeWorkPredicate(FSharpOption<string> excludedGaugeWorkIdOpt) {
        this.excludedGaugeWorkIdOpt = excludedGaugeWorkIdOpt;
      }

      /// <summary>
      /// Returns true to keep the step, so a step whose WorkId2 IsExcludedGaugeWork reports as
      /// excluded is dropped by a filter using this predicate.
      /// </summary>
      public override bool Invoke(EvaluatedGenealogyStep s) {
        return !IsExcludedGaugeWork(excludedGaugeWorkIdOpt, s.WorkId2);
      }
    }

    [Serializable]
    internal sealed class EvaluatedStepOptionalValueSelector : FSharpFunc<EvaluatedGenealogyStep, FSharpOption<string>> {
      internal EvaluatedStepOptionalValueSelector() {
      }

      public override FSharpOption<string> Invoke(EvaluatedGenealogyStep s) {
        return s.StepHoldReasonValue;
      }

      internal static readonly EvaluatedStepOptionalValueSelector Instance = new EvaluatedStepOptionalValueSelector();
    }

    [Serializable]
    internal sealed class OutcomeReasonCodeSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<string>> {
      internal OutcomeReasonCodeSelector() {
      }

      /// <summary>
      /// NG takes precedence over any SPC rule text. An NG outcome with a blank defect code and
      /// characteristic "Bore" yields "QUALITY_NG_Bore". With defect code "D12" it yields
      /// "DEFECT_D12". A non-NG outcome with rule "WE1" yields "SPC_WE1". Anything else yields
      /// null, which is None.
      /// </summary>
      public override FSharpOption<string> Invoke(QualitySpcOutcome q) {
        if (q.verdict.Equals("NG", StringComparison.OrdinalIgnoreCase)) {
          string reason;
          if (string.IsNullOrWhiteSpace(q.defectCode)) {
            reason = "QUALITY_NG_" + q.characteristicName;
          } else {
            reason = "DEFECT_" + q.defectCode;
          }
          return FSharpOption<string>.Some(reason);
        }
        if (!string.IsNullOrWhiteSpace(q.spcRuleViolation) && !q.spcRuleViolation.Equals("NONE", StringComparison.OrdinalIgnoreCase)) {
          return FSharpOption<string>.Some("SPC_" + q.spcRuleViolation);
        }
        return null;
      }

      internal static readonly OutcomeReasonCodeSelector Instance = new OutcomeReasonCodeSelector();
    }

    [Serializable]
    internal sealed class EvaluatedStepDriftRatioSelector : FSharpFunc<EvaluatedGenealogyStep, double> {
      internal EvaluatedStepDriftRatioSelector() {
      }

      public override double Invoke(EvaluatedGenealogyStep s) {
        // Passes SoftOmegaIntegrity2 through unchanged as the selected number.
        return s.SoftOmegaIntegrity2;
      }

      internal static readonly EvaluatedStepDriftRatioSelector Instance = new EvaluatedStepDriftRatioSelector();
    }

    [Serializable]
    internal sealed class EvaluatedStepGaugeWorkIdSelector : FSharpFunc<EvaluatedGenealogyStep, string> {
      internal EvaluatedStepGaugeWorkIdSelector() {
      }

      public override string Invoke(EvaluatedGenealogyStep s) {
        return s.WorkId2;
      }

      internal static readonly EvaluatedStepGaugeWorkIdSelector Instance = new EvaluatedStepGaugeWorkIdSelector();
    }

    [Serializable]
    internal sealed class DriftExceedsThresholdPredicate : FSharpFunc<EvaluatedGenealogyStep, bool> {
      /// <summary>
      /// Allowed drop below 1.0 before a step counts as drifted; it is set by the constructor.
      /// </summary>
      public double driftThreshold;

      internal DriftExceedsThresholdPredicate(double driftThreshold) {
        this.driftThreshold = driftThreshold;
      }

      /// <summary>
      /// A step already marked as a suspect hold is flagged regardless of its integrity value.
      /// Otherwise, with a threshold of 0.1 the cutoff is 0.9: a value of 0.85 returns true, and
      /// 0.9 returns false because the comparison is strict.
      /// </summary>
      public override bool Invoke(EvaluatedGenealogyStep s) {
        if (s.StepSuspectHold2) {
          return true;
        }
        return s.SoftOmegaIntegrity2 < 1d - driftThreshold;
      }
    }

    [Serializable]
    internal sealed class ComposedStringFunction : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal ComposedStringFunction(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards directly to Inner with no extra work, so the result and any exception come from
      /// the wrapped function.
      /// </summary>
      public override string Invoke(string value) {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class CurriedStringFunction : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      internal CurriedStringFunction(FSharpFunc<string, FSharpFunc<string, string>> outer) {
        this.Outer = outer;
      }

      /// <summary>
      /// Applies Outer to the first argument and wraps the resulting one-argument function. A call
      /// like Invoke("a").Invoke("b") therefore evaluates Outer("a")("b").
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value) {
        FSharpFunc<string, string> applied = Outer.Invoke(value);
        return new ComposedStringFunction(applied);
      }
    }

    [Serializable]
    internal sealed partial class JoinRvelteriaClosure : FSharpFunc<string, TracedProductPassport> {
      /// <summary>
      /// State captured for the string-to-passport mapping: the project IR, the mode and
      /// gauge-exclusion settings, the drift and pre-fault ratios, and maps keyed by string for
      /// works, work order, join modes, observations, outcomes and child join links.
      /// </summary>
      public ControlProjectIr ir;
      public string requestedRvelteriaMode;
      public FSharpOption<string> excludedGaugeWorkIdOpt;
      public double driftThreshold;
      public double preFaultRatio;
      public FSharpMap<string, IrWork> workMap;
      public FSharpMap<string, int> workOrderMap;
      public JoinMode inferredJoinMode;
      public FSharpMap<string, JoinMode> joinModes;
      public FSharpMap<string, FSharpList<EquipmentStepObservation>> obsByKey;
      public FSharpMap<string, FSharpList<QualitySpcOutcome>> outByKey;
      public FSharpMap<string, FSharpList<ComponentJoinLink>> joinsByParent;

      /// <summary>
      /// Stores each argument in the public field of the same name without checks, so a null map or
      /// IR is only noticed when that field is used. The F# maps are immutable, so holding the
      /// caller's instances is enough.
      /// </summary>
      internal JoinRvelteriaClosure(ControlProjectIr ir, string requestedRvelteriaMode, FSharpOption<string> excludedGaugeWorkIdOpt, double driftThreshold, double preFaultRatio, FSharpMap<string, IrWork> workMap, FSharpMap<string, int> workOrderMap, JoinMode inferredJoinMode, FSharpMap<string, JoinMode> joinModes, FSharpMap<string, FSharpList<EquipmentStepObservation>> obsByKey, FSharpMap<string, FSharpList<QualitySpcOutcome>> outByKey, FSharpMap<string, FSharpList<ComponentJoinLink>> joinsByParent) {
        this.ir = ir;
        this.requestedRvelteriaMode = requestedRvelteriaMode;
        this.excludedGaugeWorkIdOpt = excludedGaugeWorkIdOpt;
        this.driftThreshold = driftThreshold;
        this.preFaultRatio = preFaultRatio;
        this.workMap = workMap;
        this.workOrderMap = workOrderMap;
        this.inferredJoinMode = inferredJoinMode;
        this.joinModes = joinModes;
        this.obsByKey = obsByKey;
        this.outByKey = outByKey;
        this.joinsByParent = joinsByParent;
      }
    }
  }
}
