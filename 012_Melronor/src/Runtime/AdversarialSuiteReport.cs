/*
 * Holds the result of an adversarial scenario suite as an F# record: a suite status, a scope, a
 * synthetic flag, three scenario counts and the list of per-scenario results. The constructor
 * stores each argument as given, and every property only reads its backing field, so nothing here
 * derives a count or checks it against the list. Ordering ranks reports by SuiteStatus, then
 * Scope, then IsSynthetic, and passes ties to PlantFeatures.ComparisonHelpers, which also computes
 * the hash. Both typed Equals forms check all seven fields in declaration order and stop at the
 * first mismatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// The RecordType mapping lets F# reflection and %A printing treat this class as a record. The
    /// five interfaces let it be ordered in sorted collections and used in structural comparison or
    /// equality with a comparer the caller supplies.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AdversarialSuiteReport : IEquatable<AdversarialSuiteReport>, global::System.Collections.IStructuralEquatable, global::System.IComparable<AdversarialSuiteReport>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal and hidden from the debugger, which then shows only the
        /// read-only properties. The constructor is the only place in this class that assigns them.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string SuiteStatusValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string ScopeValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsSyntheticValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int TotalScenariosValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int PassedScenariosValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int ApplicableScenarioCountValue;
        /// <summary>
        /// Exposed as Scenarios. Equals(obj, comp) calls Equals on this list, so the list must not
        /// be null when that overload runs.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<AdversarialScenarioResult> ScenarioResultsValue;

        /// <summary>
        /// Keeps every field and property of this type from being trimmed, because the %A
        /// formatting in ToString reaches them by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AdversarialSuiteReport))]
        public AdversarialSuiteReport(string suiteStatus, string scope, bool isSynthetic, int totalScenarios, int passedScenarios, int applicableScenarioCount, FSharpList<AdversarialScenarioResult> scenarios)
        {
            // Arguments are stored unchanged: the three counts may disagree with each other or
            // with the list length, and null strings are accepted.
            this.SuiteStatusValue = suiteStatus;
            this.ScopeValue = scope;
            this.IsSyntheticValue = isSynthetic;
            this.TotalScenariosValue = totalScenarios;
            this.PassedScenariosValue = passedScenarios;
            this.ApplicableScenarioCountValue = applicableScenarioCount;
            this.ScenarioResultsValue = scenarios;
        }

        /// <summary>
        /// The Field index gives each property its place in the record, 0 through 6. F# reflection
        /// and %A use that place to order fields, so it has to follow the constructor's parameter
        /// order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string SuiteStatus
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SuiteStatusValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Scope
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ScopeValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public bool IsSynthetic
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.IsSyntheticValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int TotalScenarios
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.TotalScenariosValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public int PassedScenarios
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.PassedScenariosValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public int ApplicableScenarioCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ApplicableScenarioCountValue;
            }
        }

        /// <summary>
        /// Reads ScenarioResultsValue under the name Scenarios, matching the constructor's
        /// scenarios parameter rather than the field name.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public FSharpList<AdversarialScenarioResult> Scenarios
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ScenarioResultsValue;
            }
        }

        public override string ToString()
        {
            // The %+A format prints the record in F# structured layout, field by field with names,
            // including the nested result list.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AdversarialSuiteReport, string>>(new PrintfFormat<FSharpFunc<AdversarialSuiteReport, string>, Unit, string, string, AdversarialSuiteReport>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Returns the first nonzero step of status, scope and flag. A later key is examined only
        /// when every earlier one ties.
        /// </summary>
        public int CompareTo(AdversarialSuiteReport obj)
        {
            // A null receiver yields (obj != null).GetHashCode() negated. True hashes to 1 and
            // false to 0, so the result is -1 against a report and 0 against null.
            if (this == null)
            {
                object obj2 = obj;
                return (obj2 != null).GetHashCode() * -1;
            }
            if (obj != null)
            {
                int num;
                // Ordinal comparison works on UTF-16 code units, so culture and case folding play
                // no part and "B" sorts before "a". The raw value is returned, and only its sign
                // matters.
                num = string.CompareOrdinal(this.SuiteStatusValue, obj.SuiteStatusValue);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(this.ScopeValue, obj.ScopeValue);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3;
                bool flag = this.IsSyntheticValue;
                bool flag2 = obj.IsSyntheticValue;
                // Booleans become 0 or 1 before the subtraction. False against true gives 0 - 1 =
                // -1, so a non-synthetic report sorts before a synthetic one with the same status
                // and scope.
                num3 = (flag ? 1 : 0) - (flag2 ? 1 : 0);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                // Once status, scope and flag tie, CompareReportOrder decides the order, and its
                // result is returned as is.
                return PlantFeatures.ComparisonHelpers.CompareReportOrder(this, obj, null);
            }
            // A null argument sorts first: any report compares greater than null.
            return 1;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type. Null casts to
            // null and so returns 1.
            return this.CompareTo((AdversarialSuiteReport)obj);
        }

        /// <summary>
        /// Uses the same three keys and rules as the typed CompareTo. Only the tie-break helper
        /// receives comp, so comp cannot change how status, scope or the flag are ordered.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast runs before the null test. A null obj reaches the final return 1, while an
            // object of another type throws here.
            AdversarialSuiteReport adversarialSuiteReport = (AdversarialSuiteReport)obj;
            if (this == null)
            {
                object obj2 = obj;
                return (obj2 != null).GetHashCode() * -1;
            }
            if (obj != null)
            {
                int num = string.CompareOrdinal(this.SuiteStatusValue, adversarialSuiteReport.SuiteStatusValue);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(this.ScopeValue, adversarialSuiteReport.ScopeValue);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3;
                bool flag = this.IsSyntheticValue;
                bool flag2 = adversarialSuiteReport.IsSyntheticValue;
                num3 = (flag ? 1 : 0) - (flag2 ? 1 : 0);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                return PlantFeatures.ComparisonHelpers.CompareReportOrderWithComparer(comp, this, adversarialSuiteReport, null);
            }
            return 1;
        }

        /// <summary>
        /// Hashing is left entirely to GetReportHashCode with the given comparer.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            return PlantFeatures.ComparisonHelpers.GetReportHashCode(comp, this, null);
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so the plain hash and the structural hash come
        /// from the same helper.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and returns false at the first difference. Only the
        /// scenario list is compared through comp.
        /// </summary>
        public bool Equals(AdversarialSuiteReport obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                object obj2 = obj;
                return obj2 == null;
            }
            if (obj != null)
            {
                // The static string.Equals is ordinal. It treats two null strings as equal and a
                // single null as unequal.
                if (string.Equals(this.SuiteStatusValue, obj.SuiteStatusValue))
                {
                    if (string.Equals(this.ScopeValue, obj.ScopeValue))
                    {
                        if (this.IsSyntheticValue == obj.IsSyntheticValue)
                        {
                            if (this.TotalScenariosValue == obj.TotalScenariosValue)
                            {
                                if (this.PassedScenariosValue == obj.PassedScenariosValue)
                                {
                                    if (this.ApplicableScenarioCountValue == obj.ApplicableScenarioCountValue)
                                    {
                                        // The list's structural Equals walks its elements with
                                        // comp, so the caller's comparer decides how each scenario
                                        // result matches.
                                        return this.ScenarioResultsValue.Equals((object)obj.ScenarioResultsValue, comp);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The as cast makes null, or an object of another type, return false instead of throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            AdversarialSuiteReport adversarialSuiteReport = this;
            global::Melronor.Runtime.AdversarialSuiteReport adversarialSuiteReport2 = obj as global::Melronor.Runtime.AdversarialSuiteReport;
            if (adversarialSuiteReport2 != null)
            {
                return adversarialSuiteReport.Equals(adversarialSuiteReport2, comp);
            }
            return false;
        }

        /// <summary>
        /// Follows the same field chain as the comparer overload, but compares the list with F#
        /// generic equality in its equivalence-relation mode.
        /// </summary>
        public bool Equals(AdversarialSuiteReport obj)
        {
            if (this == null)
            {
                object obj2 = obj;
                return obj2 == null;
            }
            if (obj != null)
            {
                if (string.Equals(this.SuiteStatusValue, obj.SuiteStatusValue))
                {
                    if (string.Equals(this.ScopeValue, obj.ScopeValue))
                    {
                        if (this.IsSyntheticValue == obj.IsSyntheticValue)
                        {
                            if (this.TotalScenariosValue == obj.TotalScenariosValue)
                            {
                                if (this.PassedScenariosValue == obj.PassedScenariosValue)
                                {
                                    if (this.ApplicableScenarioCountValue == obj.ApplicableScenarioCountValue)
                                    {
                                        // In this mode NaN compares equal to itself, so NaN values
                                        // inside the results do not make a report unequal to
                                        // itself.
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AdversarialScenarioResult>>(this.ScenarioResultsValue, obj.ScenarioResultsValue);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Routes any object through the typed Equals. A non-report or null gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            AdversarialSuiteReport adversarialSuiteReport = obj as global::Melronor.Runtime.AdversarialSuiteReport;
            if (adversarialSuiteReport != null)
            {
                return this.Equals(adversarialSuiteReport);
            }
            return false;
        }
    }
}
