/*
 * Defines an eleven-field quality rule record and a set of small F# function objects that filter,
 * project, compare and build values for culprit ranking over passport and genealogy-step pairs,
 * SPC outcomes, gauge works and JSON rows. Stateless function objects are created once and kept in
 * static readonly fields, while the candidate builder, gauge filter and row check capture a
 * passport list, an optional work id or a JsonObject per instance. CulpritRankCandidateBuilder
 * produces the thirteen-field summary tuple type that CulpritComparer orders and
 * CulpritRankFactory turns into a CulpritWorkRank with a 1-based rank. Throughout, an F# option
 * value of null means None.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class QualityRuleConfig : IEquatable<QualityRuleConfig>, IStructuralEquatable, IComparable<QualityRuleConfig>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from debugger views, so the debugger shows the eleven
        /// read-only properties below instead. Nothing shown writes them after the constructor, so
        /// a config does not change once it is built.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Melronor.Ir.IrWork Work;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Key;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Description;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double LowerLimit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double UpperLimit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double upperSpecLimit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double sigma;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double spcWarnZ;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string defectCodeLow;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string defectCodeHigh;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool excludeGaugeFromCulprits;

        /// <summary>
        /// CompilationMapping indexes 0 to 10 fix the record's field order for F# reflection and %A
        /// printing. They follow the constructor's parameter order, so adding a field means
        /// renumbering the ones after it.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal Melronor.Ir.IrWork GaugeWork => Work;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal string CharacteristicName => Key;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal string StageName => Description;

        /// <summary>
        /// TargetValue reads the field named LowerLimit, and LowerSpecLimit reads UpperLimit. The
        /// constructor fills them in this same pairing, so a value passed as targetValue comes back
        /// from TargetValue.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal double TargetValue => LowerLimit;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal double LowerSpecLimit => UpperLimit;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal double UpperSpecLimit => upperSpecLimit;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        internal double Sigma => sigma;

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        internal double SpcWarnZ => spcWarnZ;

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        internal string DefectCodeLow => defectCodeLow;

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        internal string DefectCodeHigh => defectCodeHigh;

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        internal bool ExcludeGaugeFromCulprits => excludeGaugeFromCulprits;

        /// <summary>
        /// DynamicDependency tells the trimmer to keep every public and non-public field and
        /// property of this type, which the reflection-based printing in ToString relies on to find
        /// them.
        /// </summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields
            | DynamicallyAccessedMemberTypes.NonPublicFields
            | DynamicallyAccessedMemberTypes.PublicProperties
            | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QualityRuleConfig))]
        internal QualityRuleConfig(Melronor.Ir.IrWork gaugeWork, string characteristicName, string stageName, double targetValue, double lowerSpecLimit, double upperSpecLimit, double sigma, double spcWarnZ, string defectCodeLow, string defectCodeHigh, bool excludeGaugeFromCulprits)
        {
            this.Work = gaugeWork;
            this.Key = characteristicName;
            this.Description = stageName;
            // These two assignments must keep the same field pairing that TargetValue and
            // LowerSpecLimit read; swapping only one side would return the spec limit as the
            // target.
            this.LowerLimit = targetValue;
            this.UpperLimit = lowerSpecLimit;
            this.upperSpecLimit = upperSpecLimit;
            this.sigma = sigma;
            this.spcWarnZ = spcWarnZ;
            this.defectCodeLow = defectCodeLow;
            this.defectCodeHigh = defectCodeHigh;
            this.excludeGaugeFromCulprits = excludeGaugeFromCulprits;
        }

        public override string ToString()
        {
            // "%+A" prints the record structurally with each property's name and value. A new
            // format object is built on every call, so this is meant for diagnostics rather than
            // hot paths.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<QualityRuleConfig, string>>(new PrintfFormat<FSharpFunc<QualityRuleConfig, string>, Unit, string, string, QualityRuleConfig>("%+A")).Invoke(this);
        }
    }

    internal sealed partial class FlaggedStepFilter : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool>
    {
        /// <summary>
        /// Keeps a pair only when the passport's conformity status is exactly "CONFORMING_OK"
        /// (ordinal comparison). The step is ignored, so every step of an accepted passport passes.
        /// </summary>
        public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            TracedProductPassport p = tupledArg.Item1;
            EvaluatedGenealogyStep step = tupledArg.Item2;
            return string.Equals(p.conformityStatusValue, "CONFORMING_OK");
        }

        internal static readonly FlaggedStepFilter ConformingOkValue = new FlaggedStepFilter();
    }

    [Serializable]
    internal sealed class OtherStepFilter : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool>
    {
        [DebuggerNonUserCode]
        internal OtherStepFilter()
        {
        }

        public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            TracedProductPassport p = tupledArg.Item1;
            EvaluatedGenealogyStep step = tupledArg.Item2;
            // The decision rests entirely on HasQualityFlag for the passport, and the step half of
            // the pair plays no part.
            return HasQualityFlag(p);
        }

        internal static readonly OtherStepFilter PassportAcceptanceValue = new OtherStepFilter();
    }

    [Serializable]
    internal sealed class AbsoluteSpcValueSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<double>>
    {
        [DebuggerNonUserCode]
        internal AbsoluteSpcValueSelector()
        {
        }

        /// <summary>
        /// Maps an SPC outcome to the magnitude of its z-score, so a z of -2.5 and one of 2.5 both
        /// give Some 2.5. A missing score stays None, which lets ListModule.Choose drop that
        /// outcome.
        /// </summary>
        public override FSharpOption<double> Invoke(QualitySpcOutcome q)
        {
            FSharpOption<double> fSharpOption = q.spcZScoreOpt;
            if (fSharpOption != null)
            {
            }
            else
            {
                return null;
            }

            FSharpOption<double> fSharpOption2 = fSharpOption;
            double num = fSharpOption2.Value;
            return FSharpOption<double>.Some(Math.Abs(num));
        }

        internal static readonly AbsoluteSpcValueSelector AbsoluteSpcValue = new AbsoluteSpcValueSelector();
    }

    [Serializable]
    internal sealed class MaxValueRangeSelector : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, FSharpOption<Tuple<double, double>>>
    {
        [DebuggerNonUserCode]
        internal MaxValueRangeSelector()
        {
        }

        /// <summary>
        /// Returns None when no inspection on the passport has a z-score. Otherwise it returns the
        /// pair (1 - SoftOmegaIntegrity2, largest absolute z).
        /// </summary>
        public override FSharpOption<Tuple<double, double>> Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            TracedProductPassport p = tupledArg.Item1;
            EvaluatedGenealogyStep step = tupledArg.Item2;
            // Choose keeps only inspections that have a score, already turned into absolute
            // values, so the maximum below is the largest deviation in either direction.
            FSharpList<double> values = ListModule.Choose(AbsoluteSpcValueSelector.AbsoluteSpcValue, p.inspectionList);
            if (values.IsEmpty)
            {
                return null;
            }

            double maxValue = values.Head;
            // This is a linear scan seeded with the head. For |z| values [1.2, 3.4, 0.5] and
            // SoftOmegaIntegrity2 0.8, the result is about (0.2, 3.4). A NaN after the head never
            // wins because `>` with NaN is false.
            foreach (double value in values.Tail)
            {
                if (value > maxValue)
                {
                    maxValue = value;
                }
            }

            return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(1.0 - step.SoftOmegaIntegrity2, maxValue));
        }

        internal static readonly MaxValueRangeSelector MaxValueRangeValue = new MaxValueRangeSelector();
    }

    [Serializable]
    internal sealed class NotExcludedStepPredicate : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool>
    {
        [DebuggerNonUserCode]
        internal NotExcludedStepPredicate()
        {
        }

        public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            TracedProductPassport p = tupledArg.Item1;
            EvaluatedGenealogyStep step = tupledArg.Item2;
            // True for steps whose MicroStopRetry2 flag is clear. IsExcludedStepPredicate below is
            // its exact complement, so together they split a pair list into two disjoint parts.
            return !step.MicroStopRetry2;
        }

        internal static readonly NotExcludedStepPredicate NotExcludedStepValue = new NotExcludedStepPredicate();
    }

    [Serializable]
    internal sealed class FirstOfPairSelector : FSharpFunc<Tuple<double, double>, double>
    {
        [DebuggerNonUserCode]
        internal FirstOfPairSelector()
        {
        }

        /// <summary>
        /// Projects the first component of a double pair. SecondOfPairSelector projects the second,
        /// so a list of pairs can be reduced one axis at a time.
        /// </summary>
        public override double Invoke(Tuple<double, double> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly FirstOfPairSelector FirstOfPairValue = new FirstOfPairSelector();
    }

    [Serializable]
    internal sealed class SecondOfPairSelector : FSharpFunc<Tuple<double, double>, double>
    {
        [DebuggerNonUserCode]
        internal SecondOfPairSelector()
        {
        }

        public override double Invoke(Tuple<double, double> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly SecondOfPairSelector SecondOfPairValue = new SecondOfPairSelector();
    }

    [Serializable]
    internal sealed class HasDefectCodePredicate : FSharpFunc<EvaluatedGenealogyStep, bool>
    {
        [DebuggerNonUserCode]
        internal HasDefectCodePredicate()
        {
        }

        public override bool Invoke(EvaluatedGenealogyStep s)
        {
            // A step counts as having a defect code unless DominantComponent2 is exactly "NONE". A
            // null component compares unequal and therefore also counts as having a code.
            return !string.Equals(s.DominantComponent2, "NONE");
        }

        internal static readonly HasDefectCodePredicate HasDefectCodeValue = new HasDefectCodePredicate();
    }

    [Serializable]
    internal sealed class StepOfPairSelector : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, EvaluatedGenealogyStep>
    {
        [DebuggerNonUserCode]
        internal StepOfPairSelector()
        {
        }

        public override EvaluatedGenealogyStep Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly StepOfPairSelector StepOfPairValue = new StepOfPairSelector();
    }

    [Serializable]
    internal sealed class DefectCodeSelector : FSharpFunc<EvaluatedGenealogyStep, string>
    {
        [DebuggerNonUserCode]
        internal DefectCodeSelector()
        {
        }

        public override string Invoke(EvaluatedGenealogyStep s)
        {
            // Returns the component string as stored, null included, so callers that group or
            // count by it see null as its own value.
            return s.DominantComponent2;
        }

        internal static readonly DefectCodeSelector DefectCodeSelectorValue = new DefectCodeSelector();
    }

    [Serializable]
    internal sealed class IsExcludedStepPredicate : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool>
    {
        [DebuggerNonUserCode]
        internal IsExcludedStepPredicate()
        {
        }

        public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            TracedProductPassport p = tupledArg.Item1;
            EvaluatedGenealogyStep step = tupledArg.Item2;
            // True for steps flagged with MicroStopRetry2, the opposite of
            // NotExcludedStepPredicate.
            return step.MicroStopRetry2;
        }

        internal static readonly IsExcludedStepPredicate IsExcludedStepValue = new IsExcludedStepPredicate();
    }

    [Serializable]
    internal sealed class HasPositiveCountPredicate : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool>
    {
        [DebuggerNonUserCode]
        internal HasPositiveCountPredicate()
        {
        }

        public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg)
        {
            TracedProductPassport p = tupledArg.Item1;
            EvaluatedGenealogyStep step = tupledArg.Item2;
            // A step qualifies only when FaultCode2 is strictly positive, so zero and negative
            // codes are both left out.
            return step.FaultCode2 > 0;
        }

        internal static readonly HasPositiveCountPredicate HasPositiveCountValue = new HasPositiveCountPredicate();
    }

    [Serializable]
    internal sealed class CulpritRankCandidateBuilder : FSharpFunc<IrWork, FSharpOption<Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>>>
    {
        /// <summary>
        /// The passport list is captured once per builder and reused for every work it is invoked
        /// with.
        /// </summary>
        public FSharpList<TracedProductPassport> passports;

        [DebuggerNonUserCode]
        internal CulpritRankCandidateBuilder(FSharpList<TracedProductPassport> passports)
        {
            this.passports = passports;
        }

        /// <summary>
        /// For one work, LowestScoreStepSelector picks at most one step per passport. An empty
        /// result yields None, so a work with no matching steps produces no ranking row.
        /// </summary>
        public override FSharpOption<Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>> Invoke(IrWork w)
        {
            FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> fSharpList = ListModule.Choose(new LowestScoreStepSelector(w), passports);
            // An empty F# list is the only list whose TailOrNull is null, so this check is an
            // emptiness test that does not walk the list.
            if (fSharpList.TailOrNull == null)
            {
                return null;
            }

            // Only works with at least one selected step reach BuildSummary, which gets the work,
            // its selected pairs and null as the third argument.
            return BuildSummary(w, fSharpList, null);
        }
    }

    [Serializable]
    internal sealed class ExcludedGaugeFilter : FSharpFunc<IrWork, bool>
    {
        public FSharpOption<string> excludedGaugeWorkIdOpt;

        [DebuggerNonUserCode]
        internal ExcludedGaugeFilter(FSharpOption<string> excludedGaugeWorkIdOpt)
        {
            this.excludedGaugeWorkIdOpt = excludedGaugeWorkIdOpt;
        }

        /// <summary>
        /// With no excluded id (None), every work is kept. With Some id, only the work whose Id
        /// matches it exactly (ordinal, case-sensitive) is removed.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (excludedGaugeWorkIdOpt == null)
            {
            }
            else
            {
                FSharpOption<string> fSharpOption = excludedGaugeWorkIdOpt;
                return !string.Equals(w.Id, fSharpOption.Value);
            }

            return true;
        }
    }

    [Serializable]
    internal sealed class CulpritRankFactory : OptimizedClosures.FSharpFunc<int, Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>, CulpritWorkRank>
    {
        [DebuggerNonUserCode]
        internal CulpritRankFactory()
        {
        }

        /// <summary>
        /// Takes a zero-based position and a summary tuple and builds a CulpritWorkRank with rank i
        /// + 1, so position 0 becomes rank 1. Maintenance guidance is derived from the last tuple
        /// field, the component.
        /// </summary>
        public override CulpritWorkRank Invoke(int i, Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>> tupledArg)
        {
            IrWork work = tupledArg.Item1;
            int firstCount = tupledArg.Item2;
            int secondCount = tupledArg.Item3;
            int thirdCount = tupledArg.Item4;
            int fourthCount = tupledArg.Item5;
            int fifthCount = tupledArg.Item6;
            double firstScore = tupledArg.Item7;
            // System.Tuple carries at most seven items directly, so the remaining six values are
            // read from the nested Rest tuple.
            double secondScore = tupledArg.Rest.Item1;
            double thirdScore = tupledArg.Rest.Item2;
            FSharpOption<double> optionalScore = tupledArg.Rest.Item3;
            int sixthCount = tupledArg.Rest.Item4;
            int seventhCount = tupledArg.Rest.Item5;
            string component = tupledArg.Rest.Item6;
            return new CulpritWorkRank(i + 1, work.Id, work.QualifiedId, firstCount, secondCount, thirdCount, fourthCount, fifthCount, firstScore, secondScore, thirdScore, optionalScore, sixthCount, seventhCount, component, maintenanceGuidanceForComponent(component));
        }

        internal static readonly CulpritRankFactory CulpritRankFactoryValue = new CulpritRankFactory();
    }

    [Serializable]
    internal sealed class CulpritComparer : OptimizedClosures.FSharpFunc<Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>, Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>, int>
    {
        [DebuggerNonUserCode]
        internal CulpritComparer()
        {
        }

        /// <summary>
        /// Orders rows by the key that sortKeyForRow derives from each row. Every comparison puts b
        /// before a, so the sort is descending on both doubles, then on the count, then on the
        /// name. For example, a first key of 3.0 against 2.0 returns -1 and places that row first.
        /// </summary>
        public override int Invoke(Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>> a, Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>> b)
        {
            Tuple<double, double, int, string> keyB = sortKeyForRow(b.Item1, b.Item2, b.Item3, b.Item4, b.Item5, b.Item6, b.Item7, b.Rest.Item1, b.Rest.Item2, b.Rest.Item3, b.Rest.Item4, b.Rest.Item5, b.Rest.Item6);
            Tuple<double, double, int, string> keyA = sortKeyForRow(a.Item1, a.Item2, a.Item3, a.Item4, a.Item5, a.Item6, a.Item7, a.Rest.Item1, a.Rest.Item2, a.Rest.Item3, a.Rest.Item4, a.Rest.Item5, a.Rest.Item6);
            double bFirst = keyB.Item1;
            double bSecond = keyB.Item2;
            int bCount = keyB.Item3;
            string bName = keyB.Item4;
            double aFirst = keyA.Item1;
            double aSecond = keyA.Item2;
            int aCount = keyA.Item3;
            string aName = keyA.Item4;
            int firstOrder;
            // When neither value is less than, greater than or equal to the other, at least one is
            // NaN. Only then is F# generic comparison used to give a definite answer.
            if (bFirst < aFirst)
            {
                firstOrder = -1;
            }
            else if (bFirst > aFirst)
            {
                firstOrder = 1;
            }
            else if (bFirst == aFirst)
            {
                firstOrder = 0;
            }
            else
            {
                firstOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(LanguagePrimitives.GenericComparer, bFirst, aFirst);
            }

            // The first key decides alone whenever it differs. Later keys only break ties.
            if (firstOrder != 0)
            {
                return firstOrder;
            }

            int secondOrder;
            if (bSecond < aSecond)
            {
                secondOrder = -1;
            }
            else if (bSecond > aSecond)
            {
                secondOrder = 1;
            }
            else if (bSecond == aSecond)
            {
                secondOrder = 0;
            }
            else
            {
                secondOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(LanguagePrimitives.GenericComparer, bSecond, aSecond);
            }

            if (secondOrder != 0)
            {
                return secondOrder;
            }

            // This yields 1, 0 or -1 without subtracting the counts, so extreme int values cannot
            // overflow. Comparing b with a keeps the order descending.
            int countOrder = ((bCount > aCount) ? 1 : 0) - ((bCount < aCount) ? 1 : 0);
            if (countOrder != 0)
            {
                return countOrder;
            }

            // The final tie-break on names is ordinal and also reversed. Two rows with equal keys
            // and equal names compare as 0.
            return string.CompareOrdinal(bName, aName);
        }

        internal static readonly CulpritComparer CulpritWorkComparerValue = new CulpritComparer();
    }

    [Serializable]
    internal sealed class IsNonConformingNgPredicate : FSharpFunc<TracedProductPassport, bool>
    {
        [DebuggerNonUserCode]
        internal IsNonConformingNgPredicate()
        {
        }

        public override bool Invoke(TracedProductPassport p)
        {
            // True only when the conformity status is exactly "NON_CONFORMING_NG". Any other
            // value, null included, is false.
            return string.Equals(p.conformityStatusValue, "NON_CONFORMING_NG");
        }

        internal static readonly IsNonConformingNgPredicate IsNonConformingNgValue = new IsNonConformingNgPredicate();
    }

    [Serializable]
    internal sealed class DriftCounter : FSharpFunc<TracedProductPassport, bool>
    {
        [DebuggerNonUserCode]
        internal DriftCounter()
        {
        }

        public override bool Invoke(TracedProductPassport p)
        {
            // Reports the passport's qualityHoldFlag. HasFlaggedPassportPredicate below returns
            // the same flag.
            return p.qualityHoldFlag;
        }

        internal static readonly DriftCounter IsFlaggedPassportValue = new DriftCounter();
    }

    [Serializable]
    internal sealed class HasFlaggedPassportPredicate : FSharpFunc<TracedProductPassport, bool>
    {
        [DebuggerNonUserCode]
        internal HasFlaggedPassportPredicate()
        {
        }

        public override bool Invoke(TracedProductPassport x)
        {
            return x.qualityHoldFlag;
        }

        internal static readonly HasFlaggedPassportPredicate HasFlaggedPassportValue = new HasFlaggedPassportPredicate();
    }

    [Serializable]
    internal sealed class RowFieldPresenceCheck : FSharpFunc<string, bool>
    {
        public JsonObject row;

        [DebuggerNonUserCode]
        internal RowFieldPresenceCheck(JsonObject row)
        {
            this.row = row;
        }

        /// <summary>
        /// A field counts as present only if the key exists and its value is not null. A key
        /// holding JSON null is stored as a null node, so it counts as absent just like a missing
        /// key.
        /// </summary>
        public override bool Invoke(string k)
        {
            if (row.ContainsKey(k))
            {
                JsonNode jsonNode = row[k];
                int num;
                // The 0/1 flag is inverted on return: a non-null node sets 0, which makes the
                // result true.
                if (jsonNode != null)
                {
                    num = 0;
                }
                else
                {
                    num = 1;
                }

                return num == 0;
            }

            return false;
        }
    }

    [Serializable]
    internal sealed class ObservationPredicates : FSharpFunc<JsonNode, bool>
    {
        [DebuggerNonUserCode]
        internal ObservationPredicates()
        {
        }

        /// <summary>
        /// Only JSON objects can qualify. Arrays, plain values and a null item are false. An object
        /// qualifies when at least one of the ten listed observation fields has a non-null value.
        /// </summary>
        public override bool Invoke(JsonNode item)
        {
            if (item is JsonObject row)
            {
                // Exists stops at the first present field, so "tokenId" is checked first. The
                // ten-name list is rebuilt on every call.
                return ListModule.Exists(new RowFieldPresenceCheck(row), FSharpList<string>.Cons("tokenId", FSharpList<string>.Cons("lotId", FSharpList<string>.Cons("carrierId", FSharpList<string>.Cons("timeBucket", FSharpList<string>.Cons("regime", FSharpList<string>.Cons("offDelayMs", FSharpList<string>.Cons("moveMs", FSharpList<string>.Cons("sensorSkewMs", FSharpList<string>.Cons("chatterCount", FSharpList<string>.Cons("microStopRetry", FSharpList<string>.Empty)))))))))));
            }

            return false;
        }

        internal static readonly ObservationPredicates AnyListedFieldPresentValue = new ObservationPredicates();
    }
}
