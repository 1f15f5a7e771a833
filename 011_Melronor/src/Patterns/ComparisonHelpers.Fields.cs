using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Melronor.PlcReverse;
using Melronor.PlcReverse.Mapper;
using Microsoft.FSharp.Core;

namespace Patterns
{
    /// <summary>
    /// Field-order comparison, equality and hashing for the PlcReverse records and unions that
    /// hand their structural members on to this helper: union cases order by tag first, then
    /// every instance field in declaration order through the F# generic comparer/equality.
    /// A "chained" compare gets the result of the fields its caller already compared; a
    /// non-zero result is passed on unchanged.
    /// </summary>
    internal static partial class ComparisonHelpers
    {
        private static FieldInfo[] RecordFields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
             .Where(f => f.Name != "_tag").OrderBy(f => f.MetadataToken).ToArray();

        private static int TagOf(object o)
        {
            PropertyInfo tag = o.GetType().GetProperty("Tag", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return tag != null && tag.PropertyType == typeof(int) ? (int)tag.GetValue(o) : 0;
        }

        internal static int FieldwiseCompare(IComparer comp, object a, object b)
        {
            if (ReferenceEquals(a, b)) return 0;
            if (a == null) return -1;
            if (b == null) return 1;
            int c = TagOf(a) - TagOf(b);
            if (c != 0) return c;
            foreach (FieldInfo f in RecordFields(a.GetType()))
            {
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp ?? LanguagePrimitives.GenericComparer, f.GetValue(a), f.GetValue(b));
                if (c != 0) return c;
            }
            return 0;
        }

        internal static bool FieldwiseEquals(IEqualityComparer comp, object a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null || a.GetType() != b.GetType()) return false;
            return RecordFields(a.GetType()).All(f => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp ?? LanguagePrimitives.GenericEqualityComparer, f.GetValue(a), f.GetValue(b)));
        }

        internal static int FieldwiseHash(IEqualityComparer comp, object a)
        {
            if (a == null) return 0;
            int num = TagOf(a);
            foreach (FieldInfo f in RecordFields(a.GetType()).Reverse())
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp ?? LanguagePrimitives.GenericEqualityComparer, f.GetValue(a)) + ((num << 6) + (num >> 2)));
            return num;
        }

        internal static int CompareExtractionStatus(ExtractionState a, ExtractionState b, Unit unitVar) => FieldwiseCompare(null, a, b);
        internal static int CompareExtractionStatusWithComparer(ExtractionState a, ExtractionState b, Unit unitVar) => FieldwiseCompare(null, a, b);
        internal static int GetExtractionStatusHash(ExtractionState a, Unit unitVar) => FieldwiseHash(null, a);

        internal static int CompareStepDefinition(StepSpec a, StepSpec b, int n, Unit unitVar) => n != 0 ? n : FieldwiseCompare(null, a, b);
        internal static int CompareStepDefinitionWithComparer(IComparer comp, StepSpec a, StepSpec b, int n, Unit unitVar) => n != 0 ? n : FieldwiseCompare(comp, a, b);
        internal static int GetStepDefinitionHash(IEqualityComparer comp, StepSpec a, Unit unitVar) => FieldwiseHash(comp, a);
        internal static int CompareSiteNaming(SiteConvention a, SiteConvention b, Unit unitVar) => FieldwiseCompare(null, a, b);
        internal static int CompareSiteNamingWithComparer(IComparer comp, SiteConvention a, SiteConvention b, Unit unitVar) => FieldwiseCompare(comp, a, b);

        internal static int CompareCoActivationStats(CoActivationStat a, CoActivationStat b, Unit unitVar) => FieldwiseCompare(null, a, b);
        internal static int CompareCoActivationStatsWithComparer(IComparer comp, CoActivationStat a, CoActivationStat b, Unit unitVar) => FieldwiseCompare(comp, a, b);
        internal static bool CoActivationStatsEquals(CoActivationStat a, CoActivationStat b, Unit unitVar) => FieldwiseEquals(null, a, b);
        internal static int CompareDurationStatsChained(DurationStat a, DurationStat b, int n, Unit unitVar) => n != 0 ? n : FieldwiseCompare(null, a, b);
        internal static int CompareDurationStatsWithComparerChained(IComparer comp, DurationStat a, DurationStat b, int n, Unit unitVar) => n != 0 ? n : FieldwiseCompare(comp, a, b);
        internal static bool DurationStatsEquals(DurationStat a, DurationStat b, Unit unitVar) => FieldwiseEquals(null, a, b);

        internal static int CompareLogIngestOutcome(LogIngestResult a, LogIngestResult b, Unit unitVar) => FieldwiseCompare(null, a, b);
        internal static int CompareLogIngestOutcomeWithComparer(IComparer comp, LogIngestResult a, LogIngestResult b, Unit unitVar) => FieldwiseCompare(comp, a, b);
        internal static int CompareStationDefinition(StationSpec a, StationSpec b, int n, Unit unitVar) => n != 0 ? n : FieldwiseCompare(null, a, b);
        internal static int CompareStationDefinitionWithComparer(IComparer comp, StationSpec a, StationSpec b, int n, Unit unitVar) => n != 0 ? n : FieldwiseCompare(comp, a, b);
        internal static int GetStationDefinitionHash(IEqualityComparer comp, StationSpec a, Unit unitVar) => FieldwiseHash(comp, a);
    }

    internal static partial class RungLogicStatics
    {
        internal static int CompareCoilWriteSites(CoilWriteSite a, CoilWriteSite b, Unit unitVar) => ComparisonHelpers.FieldwiseCompare(null, a, b);
        internal static int CompareCoilWriteSitesWithComparer(IComparer comp, CoilWriteSite a, CoilWriteSite b, Unit unitVar) => ComparisonHelpers.FieldwiseCompare(comp, a, b);
    }
}
