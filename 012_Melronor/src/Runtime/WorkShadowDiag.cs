/*
 * Holds the timing diagnostics of one work item as an F# record of nineteen values. These are the
 * id; declared, nominal, watchdog and observed durations; floor and synthetic flags; a
 * multiplicity; raw and corrected omega; a charge integral; soft entropy and deviation figures; an
 * optional quality impact index; drift and watchdog ratios; a trend slope; remaining useful
 * cycles; and a health grade. The constructor stores each argument unchanged and the properties
 * read them back, so every figure arrives already computed. Ordering uses WorkId, then
 * RawDeclaredDurationMs, and passes ties to PlantFeatures.ComparisonHelpers. That class also
 * hashes the record and, in both typed Equals forms, checks the fields after WorkId.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// The RecordType mapping lets F# reflection and %A printing treat the class as a record. The
    /// interfaces make it usable in sorted collections and with comparers the caller supplies.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class WorkShadowDiag : IEquatable<WorkShadowDiag>, global::System.Collections.IStructuralEquatable, global::System.IComparable<WorkShadowDiag>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal and hidden from the debugger. This class assigns them only
        /// in the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string WorkIdValue;
        /// <summary>
        /// RawDeclaredDurationMs, NominalDurationMs and DurationFloorApplied are separate inputs.
        /// Nothing here derives the nominal value from the raw one or sets the flag from them, so a
        /// caller can pass values that disagree.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int RawDeclaredDurationMsValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int NominalDurationMsValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool DurationFloorAppliedValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int WatchdogMsValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int ObservedDurationMsValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsSyntheticValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int MultiplicityKValue;
        /// <summary>
        /// The omega, entropy, deviation, ratio and slope fields are doubles and may hold NaN.
        /// CompareTo itself reads only WorkId and RawDeclaredDurationMs before handing both whole
        /// records to the helper.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double OmegaRawValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double OmegaCorrectedValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int ChargeIntegralValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double SoftOmegaEntropyValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double SoftDeviationPctValue;
        /// <summary>
        /// An F# option in which None is represented by null, so a null here means there is no
        /// index.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<double> QualityNgImpactIndexValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double DriftRatioValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double WatchdogRatioValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double TrendSlopeMsPerCycleValue;
        /// <summary>
        /// A plain int with no lower bound enforced here; zero and negative counts are stored as
        /// given.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int RemainingUsefulCyclesValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string HealthGradeValue;

        /// <summary>
        /// Keeps every field and property from being trimmed, because %A in ToString reads them by
        /// reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkShadowDiag))]
        public WorkShadowDiag(string workId, int rawDeclaredDurationMs, int nominalDurationMs, bool durationFloorApplied, int watchdogMs, int observedDurationMs, bool isSynthetic, int multiplicityK, double omegaRaw, double omegaCorrected, int chargeIntegral, double softOmegaEntropy, double softDeviationPct, FSharpOption<double> qualityNgImpactIndex, double driftRatio, double watchdogRatio, double trendSlopeMsPerCycle, int remainingUsefulCycles, string healthGrade)
        {
            // All nineteen arguments are stored as given, with no range checks. Negative
            // durations, NaN ratios and a null WorkId are all accepted.
            this.WorkIdValue = workId;
            this.RawDeclaredDurationMsValue = rawDeclaredDurationMs;
            this.NominalDurationMsValue = nominalDurationMs;
            this.DurationFloorAppliedValue = durationFloorApplied;
            this.WatchdogMsValue = watchdogMs;
            this.ObservedDurationMsValue = observedDurationMs;
            this.IsSyntheticValue = isSynthetic;
            this.MultiplicityKValue = multiplicityK;
            this.OmegaRawValue = omegaRaw;
            this.OmegaCorrectedValue = omegaCorrected;
            this.ChargeIntegralValue = chargeIntegral;
            this.SoftOmegaEntropyValue = softOmegaEntropy;
            this.SoftDeviationPctValue = softDeviationPct;
            this.QualityNgImpactIndexValue = qualityNgImpactIndex;
            this.DriftRatioValue = driftRatio;
            this.WatchdogRatioValue = watchdogRatio;
            this.TrendSlopeMsPerCycleValue = trendSlopeMsPerCycle;
            this.RemainingUsefulCyclesValue = remainingUsefulCycles;
            this.HealthGradeValue = healthGrade;
        }

        /// <summary>
        /// Field indices 0 through 18 fix each property's place in the record for F# reflection and
        /// %A. They have to follow the constructor's parameter order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string WorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.WorkIdValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public int RawDeclaredDurationMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.RawDeclaredDurationMsValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public int NominalDurationMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.NominalDurationMsValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public bool DurationFloorApplied
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.DurationFloorAppliedValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public int WatchdogMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.WatchdogMsValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public int ObservedDurationMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ObservedDurationMsValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public bool IsSynthetic
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.IsSyntheticValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public int MultiplicityK
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.MultiplicityKValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public double OmegaRaw
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.OmegaRawValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public double OmegaCorrected
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.OmegaCorrectedValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public int ChargeIntegral
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ChargeIntegralValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public double SoftOmegaEntropy
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SoftOmegaEntropyValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
        public double SoftDeviationPct
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SoftDeviationPctValue;
            }
        }

        /// <summary>
        /// Returns the option itself. Because None is null, check it for null before reading Value;
        /// reading Value through a null reference throws.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
        public FSharpOption<double> QualityNgImpactIndex
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.QualityNgImpactIndexValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
        public double DriftRatio
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.DriftRatioValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
        public double WatchdogRatio
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.WatchdogRatioValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
        public double TrendSlopeMsPerCycle
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.TrendSlopeMsPerCycleValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
        public int RemainingUsefulCycles
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.RemainingUsefulCyclesValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
        public string HealthGrade
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.HealthGradeValue;
            }
        }

        public override string ToString()
        {
            // Prints through F# structured %+A formatting, so the option field shows as None or as
            // Some with its value.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkShadowDiag, string>>(new PrintfFormat<FSharpFunc<WorkShadowDiag, string>, Unit, string, string, WorkShadowDiag>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by WorkId, then RawDeclaredDurationMs, and hands any further tie to
        /// CompareDiagHead. The first nonzero step decides.
        /// </summary>
        public int CompareTo(WorkShadowDiag obj)
        {
            // A null receiver gives -1 against a non-null diag and 0 against null, because
            // true.GetHashCode() is 1 and false.GetHashCode() is 0.
            if (this == null)
            {
                object obj2 = obj;
                return (obj2 != null).GetHashCode() * -1;
            }
            if (obj != null)
            {
                int num;
                // Ids are compared ordinally by code unit, not by number: "A10" sorts before "A9"
                // because '1' precedes '9'.
                num = string.CompareOrdinal(this.WorkIdValue, obj.WorkIdValue);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2;
                int num3 = this.RawDeclaredDurationMsValue;
                int num4 = obj.RawDeclaredDurationMsValue;
                // A sign formula replaces subtraction. For example, 3 against 5 gives 0 - 1 = -1,
                // and the result stays correct at the extremes, where int.MinValue - 1 would wrap
                // to int.MaxValue and flip the sign.
                num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                // When id and raw declared duration are equal, CompareDiagHead's result is
                // returned unchanged.
                return PlantFeatures.ComparisonHelpers.CompareDiagHead(this, obj, null);
            }
            // A null argument sorts first: every diag compares greater than null.
            return 1;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for another type. Null casts through and yields
            // 1.
            return this.CompareTo((WorkShadowDiag)obj);
        }

        /// <summary>
        /// Uses the same first two keys as the typed CompareTo. Only CompareDiagHeadWithComparer
        /// receives comp, so comp has no say over the id or raw-duration order.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast precedes the null test: null reaches return 1, while another type throws
            // here.
            WorkShadowDiag workShadowDiag = (WorkShadowDiag)obj;
            if (this == null)
            {
                object obj2 = obj;
                return (obj2 != null).GetHashCode() * -1;
            }
            if (obj != null)
            {
                int num = string.CompareOrdinal(this.WorkIdValue, workShadowDiag.WorkIdValue);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2;
                int num3 = this.RawDeclaredDurationMsValue;
                int num4 = workShadowDiag.RawDeclaredDurationMsValue;
                // Uses the same overflow-free sign formula as the typed CompareTo, so both
                // overloads rank raw durations identically.
                num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                return PlantFeatures.ComparisonHelpers.CompareDiagHeadWithComparer(comp, this, workShadowDiag, null);
            }
            return 1;
        }

        /// <summary>
        /// The whole hash comes from WorkShadowDiagHash with the given comparer.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            return PlantFeatures.ComparisonHelpers.WorkShadowDiagHash(comp, this, null);
        }

        /// <summary>
        /// The plain hash runs through the same helper with the F# generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// WorkId is compared first with ordinal string.Equals, where two nulls count as equal.
        /// Only on a match does WorkShadowDiagEqualsLeadingFields check the rest, with comp.
        /// </summary>
        public bool Equals(WorkShadowDiag obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                object obj2 = obj;
                return obj2 == null;
            }
            if (obj != null)
            {
                if (string.Equals(this.WorkIdValue, obj.WorkIdValue))
                {
                    return PlantFeatures.ComparisonHelpers.WorkShadowDiagEqualsLeadingFields(this, obj, comp, null);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The as cast turns null or another type into false without throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            WorkShadowDiag workShadowDiag = this;
            global::Melronor.Runtime.WorkShadowDiag workShadowDiag2 = obj as global::Melronor.Runtime.WorkShadowDiag;
            if (workShadowDiag2 != null)
            {
                return workShadowDiag.Equals(workShadowDiag2, comp);
            }
            return false;
        }

        /// <summary>
        /// Unlike the comparer overload, this one hands the checks after WorkId to
        /// WorkShadowDiagEqualsOpeningFields, with no comparer. A change to which fields count
        /// toward equality therefore has to be made in both helpers.
        /// </summary>
        public bool Equals(WorkShadowDiag obj)
        {
            if (this == null)
            {
                object obj2 = obj;
                return obj2 == null;
            }
            if (obj != null)
            {
                if (string.Equals(this.WorkIdValue, obj.WorkIdValue))
                {
                    return PlantFeatures.ComparisonHelpers.WorkShadowDiagEqualsOpeningFields(this, obj, null);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Any object goes through the typed Equals. A non-diag or null gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            WorkShadowDiag workShadowDiag = obj as global::Melronor.Runtime.WorkShadowDiag;
            if (workShadowDiag != null)
            {
                return this.Equals(workShadowDiag);
            }
            return false;
        }
    }
}
