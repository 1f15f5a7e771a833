/*
 * Summarizes one work's matched passport and genealogy-step pairs into a single record of counts,
 * integrity averages, a count-weighted quality score, an optional correlation and the most
 * frequent defect code. The pairs are grouped and reduced to per-group summaries for the weighted
 * score, while several filters over the same matched list feed the counts and averages. The result
 * is always Some, with its last six values nested in an inner tuple.
 */
using System;
using System.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
    internal static FSharpOption<Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>> BuildSummary(IrWork w, FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> matched, Unit unitVar)
    {
        var groups = ListModule.GroupBy(GroupKeySelector.Instance, matched);
        var groupSummaries = ListModule.Choose(GroupSummaryChooser.Instance, groups);
        // Item2 of each group summary is its weight; with a zero total the quality stays 0.0
        // instead of dividing by zero.
        int totalCount = groupSummaries.Sum(g => g.Item2);

        double weightedQuality = 0.0;
        if (totalCount > 0)
        {
            double weighted = 0.0;
            foreach (var g in groupSummaries)
            {
                // Example: summaries (3, 0.9) and (1, 0.5) give 0.75*0.9 + 0.25*0.5 = 0.8, which
                // is stored as 80.0 after scaling by 100, clamping at zero and rounding to four
                // places.
                weighted += (double)g.Item2 / (double)totalCount * g.Item3;
            }
            weightedQuality = Math.Round(Math.Max(0.0, weighted * 100.0), 4);
        }

        var nonConforming = ListModule.Filter(NonConformingPairCheck.Instance, matched);
        var conforming = ListModule.Filter(FlaggedStepFilter.ConformingOkValue, matched);
        var accepted = ListModule.Filter(OtherStepFilter.PassportAcceptanceValue, matched);

        // An empty conforming set counts as full integrity 1.0, and an empty non-conforming set
        // copies the conforming value, so the two figures stay comparable.
        double conformingIntegrity = conforming.IsEmpty
            ? 1.0
            : Math.Round(conforming.Average(p => p.Item2.SoftOmegaIntegrity2), 6);
        double nonConformingIntegrity = nonConforming.IsEmpty
            ? conformingIntegrity
            : Math.Round(nonConforming.Average(p => p.Item2.SoftOmegaIntegrity2), 6);

        var ranges = ListModule.Choose(MaxValueRangeSelector.MaxValueRangeValue, ListModule.Filter(NotExcludedStepPredicate.NotExcludedStepValue, matched));
        // Fewer than three ranged pairs give no correlation, returned as None.
        FSharpOption<double> correlation = ranges.Length >= 3
            ? ComputeCorrelation(ListModule.ToArray(ListModule.Map(FirstOfPairSelector.FirstOfPairValue, ranges)), ListModule.ToArray(ListModule.Map(SecondOfPairSelector.SecondOfPairValue, ranges)), null)
            : null;

        // When no pair is non-conforming, defect codes are taken from every matched pair instead.
        var defectSource = nonConforming.IsEmpty ? matched : nonConforming;
        var defectSteps = ListModule.Filter(HasDefectCodePredicate.HasDefectCodeValue, ListModule.Map(StepOfPairSelector.StepOfPairValue, defectSource));
        string topDefectCode = "NONE";
        if (!defectSteps.IsEmpty)
        {
            var counts = ListModule.CountBy(DefectCodeSelector.DefectCodeSelectorValue, defectSteps);
            var top = counts.Head;
            foreach (var c in counts.Tail)
            {
                // The strict comparison keeps the earliest code when counts tie.
                if (c.Item2 > top.Item2)
                {
                    top = c;
                }
            }
            topDefectCode = top.Item1;
        }

        int excludedCount = ListModule.Filter(IsExcludedStepPredicate.IsExcludedStepValue, matched).Length;
        int positiveCount = ListModule.Filter(HasPositiveCountPredicate.HasPositiveCountValue, matched).Length;

        // groups.Length counts every group, including any that the chooser dropped from the
        // weighted score.
        return FSharpOption<Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>>.Some(
            new Tuple<IrWork, int, int, int, int, int, double, Tuple<double, double, FSharpOption<double>, int, int, string>>(
                w,
                matched.Length,
                nonConforming.Length,
                conforming.Length,
                accepted.Length,
                groups.Length,
                conformingIntegrity,
                new Tuple<double, double, FSharpOption<double>, int, int, string>(nonConformingIntegrity, weightedQuality, correlation, excludedCount, positiveCount, topDefectCode)));
    }
}
