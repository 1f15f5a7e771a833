/*
 * Defines two immutable record types whose values are fixed at construction and exposed through
 * read-only properties. The shadow diagnostics report gathers identification strings, sample
 * metadata, pass/fail flags, two aggregate doubles and a list of per-work diagnostics. The pulse
 * binding joins an input name to a pulse name and an edge string. Each type supplies its own
 * ordering, equality and hashing, so instances can be sorted, compared and used as keys. The
 * binding type does all of this field by field in the order inputName, pulseName, edge. The report
 * compares its leading identity strings ordinally and then hands the rest to ComparisonHelpers.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime;

/// <summary>Top-level shadow diagnostics report.</summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ShadowDiagnosticsReport : IEquatable<ShadowDiagnosticsReport>,
    System.Collections.IStructuralEquatable, IComparable<ShadowDiagnosticsReport>,
    IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Report state lives in internal fields that the constructor sets once and nothing in this
    /// type writes afterwards, so every public property below returns the matching constructor
    /// argument.
    /// </summary>
    internal string    officialEngineName;
    internal string    specId;
    internal string    scope;
    internal string    diagnosticScope;
    internal string    dataSource;
    internal int       sampleCount;
    internal bool      isSynthetic;
    internal bool      durationFloorApplied;
    internal string    durationFloorNote;
    internal string    systemName;
    internal bool      bGate4Pass;
    internal double    omegaGroupMean;
    internal double    phiCirculationGlobal;
    internal bool      chargeConservationPass;
    internal bool      diagonalIdentityMatrixPass;
    internal bool      dynamicWeightDominancePass;
    /// <summary>
    /// Per-work diagnostics are held as an F# list, which is immutable, so the report cannot change
    /// the sequence it was given.
    /// </summary>
    internal FSharpList<WorkShadowDiag> works;
    internal string    calibratedDs2Patch;

    public string    OfficialEngineName  => officialEngineName;
    public string    SpecId              => specId;
    public string    Scope               => scope;
    public string    DiagnosticScope     => diagnosticScope;
    public string    DataSource          => dataSource;
    public int       SampleCount         => sampleCount;
    public bool      IsSynthetic         => isSynthetic;
    public bool      DurationFloorApplied=> durationFloorApplied;
    public string    DurationFloorNote   => durationFloorNote;
    public string    SystemName          => systemName;
    public bool      BGate4Pass          => bGate4Pass;
    public double    OmegaGroupMean      => omegaGroupMean;
    public double    PhiCirculationGlobal=> phiCirculationGlobal;
    public bool      ChargeConservationPass => chargeConservationPass;
    public bool      DiagonalIdentityMatrixPass => diagonalIdentityMatrixPass;
    public bool      DynamicWeightDominancePass => dynamicWeightDominancePass;
    public FSharpList<WorkShadowDiag> Works => works;
    public string    CalibratedDs2Patch  => calibratedDs2Patch;

    /// <summary>
    /// DynamicDependency keeps this type's public and non-public fields and properties when the
    /// assembly is trimmed, so reflection-based formatting such as the %+A in ToString can still
    /// find them.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(
        System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(ShadowDiagnosticsReport))]
    public ShadowDiagnosticsReport(
        string officialEngineName, string specId, string scope, string diagnosticScope,
        string dataSource, int sampleCount, bool isSynthetic, bool durationFloorApplied,
        string durationFloorNote, string systemName, bool bGate4Pass,
        double omegaGroupMean, double phiCirculationGlobal,
        bool chargeConservationPass, bool diagonalIdentityMatrixPass,
        bool dynamicWeightDominancePass, FSharpList<WorkShadowDiag> works,
        string calibratedDs2Patch)
    {
        // Each argument is stored as given, with no null or range checks; a null string or list is
        // accepted here and is later compared as null.
        this.officialEngineName          = officialEngineName;
        this.specId                      = specId;
        this.scope                       = scope;
        this.diagnosticScope             = diagnosticScope;
        this.dataSource                  = dataSource;
        this.sampleCount                 = sampleCount;
        this.isSynthetic                 = isSynthetic;
        this.durationFloorApplied        = durationFloorApplied;
        this.durationFloorNote           = durationFloorNote;
        this.systemName                  = systemName;
        this.bGate4Pass                  = bGate4Pass;
        this.omegaGroupMean              = omegaGroupMean;
        this.phiCirculationGlobal        = phiCirculationGlobal;
        this.chargeConservationPass      = chargeConservationPass;
        this.diagonalIdentityMatrixPass  = diagonalIdentityMatrixPass;
        this.dynamicWeightDominancePass  = dynamicWeightDominancePass;
        this.works                       = works;
        this.calibratedDs2Patch          = calibratedDs2Patch;
    }

    /// <summary>
    /// Formats the whole record with F#'s %+A specifier, which prints each field by name; the
    /// format object is built anew on each call.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ShadowDiagnosticsReport, string>>(
            new PrintfFormat<FSharpFunc<ShadowDiagnosticsReport, string>, Unit, string, string, ShadowDiagnosticsReport>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders reports ordinally by officialEngineName, then specId, then scope, and returns at the
    /// first field that differs; a null report sorts before any non-null one, and two nulls compare
    /// equal.
    /// </summary>
    public int CompareTo(ShadowDiagnosticsReport obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // CompareOrdinal compares raw UTF-16 code units, ignoring culture, and sorts a
                // null string before any non-null one; for example "Ab" comes before "ab" because
                // 'A' is 65 and 'a' is 97.
                int num = string.CompareOrdinal(officialEngineName, obj.officialEngineName);
                if (num < 0) { return num; }
                if (num > 0) { return num; }
                int num2 = string.CompareOrdinal(specId, obj.specId);
                if (num2 < 0) { return num2; }
                if (num2 > 0) { return num2; }
                int num3 = string.CompareOrdinal(scope, obj.scope);
                if (num3 < 0) { return num3; }
                // When scope is not less, that comparison result is passed with both reports to
                // ComparisonHelpers.CompareReportIdentity, which produces the final value.
                return ComparisonHelpers.CompareReportIdentity(this, obj, num3, null);
            }
            // A non-null report is greater than a null argument.
            return 1;
        }
        if (obj != null) { return -1; }
        return 0;
    }

    /// <summary>
    /// Casts directly, so an argument of another type throws InvalidCastException, while null
    /// becomes a null report and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((ShadowDiagnosticsReport)obj);
    }

    /// <summary>
    /// This comparer-aware overload compares only officialEngineName and specId itself. It then
    /// passes comp, both reports and the specId result to
    /// ComparisonHelpers.CompareReportIdentityOrdered. The cast throws on an argument that is not a
    /// report.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        ShadowDiagnosticsReport obj2 = (ShadowDiagnosticsReport)obj;
        if (this != null)
        {
            if (obj2 != null)
            {
                int num = string.CompareOrdinal(officialEngineName, obj2.officialEngineName);
                if (num < 0) { return num; }
                if (num > 0) { return num; }
                int num2 = string.CompareOrdinal(specId, obj2.specId);
                if (num2 < 0) { return num2; }
                return ComparisonHelpers.CompareReportIdentityOrdered(comp, this, obj2, num2, null);
            }
            return 1;
        }
        if (obj2 != null) { return -1; }
        return 0;
    }

    /// <summary>
    /// The structural hash is computed by ComparisonHelpers using the supplied comparer.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            return ComparisonHelpers.ShadowDiagnosticsReportHash(comp, this, null);
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Uses F#'s generic equality comparer, so it gives the same value as the structural
        // overload called with that comparer.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A non-null report never equals null; for two non-null reports,
    /// ComparisonHelpers.ReportHeadEquals compares the fields using comp.
    /// </summary>
    public bool Equals(ShadowDiagnosticsReport obj, System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return ComparisonHelpers.ReportHeadEquals(this, obj, comp, null);
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// An argument that is null or not a report gives false rather than throwing.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        ShadowDiagnosticsReport b = this;
        ShadowDiagnosticsReport a = obj as ShadowDiagnosticsReport;
        if (a != null)
        {
            return b.Equals(a, comp);
        }
        return false;
    }

    /// <summary>
    /// Checks officialEngineName and then specId with ordinal string equality, returning false at
    /// the first mismatch; only when both match does
    /// ComparisonHelpers.ShadowDiagnosticsReportEquals decide the result.
    /// </summary>
    public bool Equals(ShadowDiagnosticsReport obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(officialEngineName, obj.officialEngineName))
                {
                    if (string.Equals(specId, obj.specId))
                    {
                        return ComparisonHelpers.ShadowDiagnosticsReportEquals(this, obj, null);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// Used by object-based collections; a null or non-report argument is unequal, and otherwise
    /// the typed Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        ShadowDiagnosticsReport a = obj as ShadowDiagnosticsReport;
        if (a != null)
        {
            return Equals(a);
        }
        return false;
    }
}

/// <summary>Named pulse binding: input name → pulse name.</summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class NamedPulseBinding : IEquatable<NamedPulseBinding>,
    System.Collections.IStructuralEquatable, IComparable<NamedPulseBinding>,
    IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// These three strings make up the whole identity of a binding: every comparison, equality
    /// check and hash below uses exactly these fields.
    /// </summary>
    internal string inputName;
    internal string pulseName;
    internal string edge;

    public string InputName  => inputName;
    public string PulseName  => pulseName;
    public string Edge       => edge;

    [System.Diagnostics.CodeAnalysis.DynamicDependency(
        System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(NamedPulseBinding))]
    public NamedPulseBinding(string inputName, string pulseName, string edge)
    {
        // Arguments are stored unchecked, so any of the three may be null.
        this.inputName = inputName; this.pulseName = pulseName; this.edge = edge;
    }

    /// <summary>
    /// Renders the binding through F#'s %+A formatting, which shows all three fields by name.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NamedPulseBinding, string>>(
            new PrintfFormat<FSharpFunc<NamedPulseBinding, string>, Unit, string, string, NamedPulseBinding>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by inputName, then pulseName, then edge, each compared ordinally. For example, (a, p,
    /// rising) and (a, q, falling) are decided at pulseName because p precedes q, and edge is never
    /// examined.
    /// </summary>
    public int CompareTo(NamedPulseBinding obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num = string.CompareOrdinal(inputName, obj.inputName);
                if (num < 0) { return num; }
                if (num > 0) { return num; }
                int num2 = string.CompareOrdinal(pulseName, obj.pulseName);
                if (num2 < 0) { return num2; }
                if (num2 > 0) { return num2; }
                // Edge breaks the tie only when inputName and pulseName both match ordinally.
                return string.CompareOrdinal(edge, obj.edge);
            }
            return 1;
        }
        if (obj != null) { return -1; }
        return 0;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((NamedPulseBinding)obj);
    }

    /// <summary>
    /// Gives the same ordering as the typed CompareTo; comp is not consulted because every field is
    /// a string compared ordinally.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        NamedPulseBinding obj2 = (NamedPulseBinding)obj;
        if (this != null)
        {
            if (obj2 != null)
            {
                int num = string.CompareOrdinal(inputName, obj2.inputName);
                if (num < 0) { return num; }
                if (num > 0) { return num; }
                int num2 = string.CompareOrdinal(pulseName, obj2.pulseName);
                if (num2 < 0) { return num2; }
                if (num2 > 0) { return num2; }
                return string.CompareOrdinal(edge, obj2.edge);
            }
            return 1;
        }
        if (obj2 != null) { return -1; }
        return 0;
    }

    /// <summary>
    /// Mixes the field hashes in the order edge, pulseName, inputName. Each step adds the constant,
    /// the field's string hash (0 for null), and the running value shifted left by 6 plus shifted
    /// right by 2. With a null edge the first step gives num = -1640531527. String hashes are
    /// randomized per process on modern .NET, so these values should not be persisted.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + ((edge == null) ? 0 : edge.GetHashCode()) + ((num << 6) + (num >> 2));
            num = -1640531527 + ((pulseName == null) ? 0 : pulseName.GetHashCode()) + ((num << 6) + (num >> 2));
            // Because Equals uses the same three fields, equal bindings always produce the same
            // hash.
            return -1640531527 + ((inputName == null) ? 0 : inputName.GetHashCode()) + ((num << 6) + (num >> 2));
        }
        return 0;
    }

    /// <summary>
    /// The result equals the structural overload's for any comparer, since that overload never uses
    /// its comp argument.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares the three fields with ordinal string equality and stops at the first mismatch; two
    /// null bindings are equal, and a null binding never equals a non-null one.
    /// </summary>
    public bool Equals(NamedPulseBinding obj, System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(inputName, obj.inputName))
                {
                    if (string.Equals(pulseName, obj.pulseName))
                    {
                        return string.Equals(edge, obj.edge);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// Returns false for a null or non-binding argument instead of throwing.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        NamedPulseBinding b = this;
        NamedPulseBinding a = obj as NamedPulseBinding;
        if (a != null)
        {
            return b.Equals(a, comp);
        }
        return false;
    }

    /// <summary>
    /// Performs the same field-by-field check as the structural overload, so both Equals overloads
    /// and CompareTo agree: CompareTo returns 0 exactly when Equals is true.
    /// </summary>
    public bool Equals(NamedPulseBinding obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(inputName, obj.inputName))
                {
                    if (string.Equals(pulseName, obj.pulseName))
                    {
                        return string.Equals(edge, obj.edge);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// Routes a binding argument to the typed Equals and returns false for anything else.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        NamedPulseBinding a = obj as NamedPulseBinding;
        if (a != null)
        {
            return Equals(a);
        }
        return false;
    }
}
