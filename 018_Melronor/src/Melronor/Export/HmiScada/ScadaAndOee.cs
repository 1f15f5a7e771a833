/*
 * Defines two immutable record types: ScadaAndOeePackage bundles one service's timing figures,
 * bottleneck data, optional availability, performance, quality and OEE percentages, CPM schedule
 * rows, two lists of ECRS/TOC items and an OPC UA node set XML string, while KpiNodeSpec describes
 * one KPI node with its unit, formula, status, optional value and descriptive text. Values are set
 * only by the constructors and read through get-only properties over internal fields. Both types
 * give structural equality and hashing over every field, in a comparer-taking form for F#
 * structural collections and a plain form for IEquatable. KpiNodeSpec also has a field-by-field
 * ordering, and both render themselves with F# structured formatting in ToString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

/// <summary>
/// Record of one package's results. Optional figures are nullable doubles, and the rest are plain
/// values. It implements equality but no comparison interfaces, so instances can be hashed and
/// compared for equality but not sorted.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScadaAndOeePackage : IEquatable<ScadaAndOeePackage>, IStructuralEquatable {
    /// <summary>
    /// Backing fields are internal and hidden from the debugger, which shows the matching
    /// properties instead. Nothing in this type writes them after the constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string serviceId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int criticalPathT0Ms;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int bottleneckCycleTimeMs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string bottleneckWorkId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double? throughputPerHour;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double criticalWipW0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double lineBalanceEfficiencyPct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double? availabilityPct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double? performancePct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double? qualityPct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double? oeePct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string taktTime;

    /// <summary>
    /// F# lists are immutable, and the empty list is a real object rather than null, so HashOf
    /// hashes an empty list through the comparer instead of returning 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CpmScheduleRow> cpmTable;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<EcrsTocItem> recommendations;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<EcrsTocItem> rejected;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string opcUaNodeSetXml;

    /// <summary>
    /// The field index gives each property's position in the record. F# reflection and the %+A
    /// printer follow this order, which matches the constructor's parameter order, so any
    /// reordering must keep indexes and parameters in step.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ServiceId {
        [DebuggerNonUserCode]
        get {
            return serviceId;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int CriticalPathT0Ms {
        [DebuggerNonUserCode]
        get {
            return criticalPathT0Ms;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int BottleneckCycleTimeMs {
        [DebuggerNonUserCode]
        get {
            return bottleneckCycleTimeMs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string BottleneckWorkId {
        [DebuggerNonUserCode]
        get {
            return bottleneckWorkId;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double? ThroughputPerHour {
        [DebuggerNonUserCode]
        get {
            return throughputPerHour;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public double CriticalWipW0 {
        [DebuggerNonUserCode]
        get {
            return criticalWipW0;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public double LineBalanceEfficiencyPct {
        [DebuggerNonUserCode]
        get {
            return lineBalanceEfficiencyPct;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public double? AvailabilityPct {
        [DebuggerNonUserCode]
        get {
            return availabilityPct;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public double? PerformancePct {
        [DebuggerNonUserCode]
        get {
            return performancePct;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public double? QualityPct {
        [DebuggerNonUserCode]
        get {
            return qualityPct;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public double? OeePct {
        [DebuggerNonUserCode]
        get {
            return oeePct;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string TaktTime {
        [DebuggerNonUserCode]
        get {
            return taktTime;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FSharpList<CpmScheduleRow> CpmTable {
        [DebuggerNonUserCode]
        get {
            return cpmTable;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public FSharpList<EcrsTocItem> Recommendations {
        [DebuggerNonUserCode]
        get {
            return recommendations;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public FSharpList<EcrsTocItem> Rejected {
        [DebuggerNonUserCode]
        get {
            return rejected;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public string OpcUaNodeSetXml {
        [DebuggerNonUserCode]
        get {
            return opcUaNodeSetXml;
        }
    }

    /// <summary>
    /// DynamicDependency makes the trimmer keep every field and property, which the
    /// reflection-based ToString reads at run time. The constructor stores each argument as given,
    /// with no null or range checks, so null strings or lists are accepted and later handled by
    /// HashOf and string.Equals.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScadaAndOeePackage))]
    public ScadaAndOeePackage(
        string serviceId,
        int criticalPathT0Ms,
        int bottleneckCycleTimeMs,
        string bottleneckWorkId,
        double? throughputPerHour,
        double criticalWipW0,
        double lineBalanceEfficiencyPct,
        double? availabilityPct,
        double? performancePct,
        double? qualityPct,
        double? oeePct,
        string taktTime,
        FSharpList<CpmScheduleRow> cpmTable,
        FSharpList<EcrsTocItem> recommendations,
        FSharpList<EcrsTocItem> rejected,
        string opcUaNodeSetXml
    ) {
        this.serviceId = serviceId;
        this.criticalPathT0Ms = criticalPathT0Ms;
        this.bottleneckCycleTimeMs = bottleneckCycleTimeMs;
        this.bottleneckWorkId = bottleneckWorkId;
        this.throughputPerHour = throughputPerHour;
        this.criticalWipW0 = criticalWipW0;
        this.lineBalanceEfficiencyPct = lineBalanceEfficiencyPct;
        this.availabilityPct = availabilityPct;
        this.performancePct = performancePct;
        this.qualityPct = qualityPct;
        this.oeePct = oeePct;
        this.taktTime = taktTime;
        this.cpmTable = cpmTable;
        this.recommendations = recommendations;
        this.rejected = rejected;
        this.opcUaNodeSetXml = opcUaNodeSetXml;
    }

    /// <summary>
    /// %+A prints the record with its field names and nested values, including whole lists and the
    /// full XML string.
    /// </summary>
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ScadaAndOeePackage, string>, Unit, string, string, ScadaAndOeePackage>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Mixes one value into a running hash with unchecked int arithmetic, so overflow wraps
    /// silently and the right shift keeps the sign. For example, hash 0 and value 5 give
    /// -1640531527 + 5 = -1640531522. The result depends on the order of the calls.
    /// </summary>
    private static int Combine(int hash, int value) {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Returns 0 for null, so null strings, null lists and empty nullables still hash without
    /// throwing.
    /// </summary>
    private static int HashOf(IEqualityComparer comp, object value) {
        return value == null ? 0 : comp.GetHashCode(value);
    }

    /// <summary>
    /// Equality in which NaN equals NaN, so the plain Equals stays reflexive for doubles. Two NaN
    /// values compare false with ==, but here they return true.
    /// </summary>
    private static bool ErEquals(double a, double b) {
        return a == b || (double.IsNaN(a) && double.IsNaN(b));
    }

    /// <summary>
    /// Fields are mixed from the last one declared back to the first. The two int fields go in as
    /// their raw values, and every other field is hashed through comp. Two packages that differ
    /// only in the order of items in a list get different hashes, because F# list hashing follows
    /// element order.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        int hash = 0;
        hash = Combine(hash, HashOf(comp, opcUaNodeSetXml));
        hash = Combine(hash, HashOf(comp, rejected));
        hash = Combine(hash, HashOf(comp, recommendations));
        hash = Combine(hash, HashOf(comp, cpmTable));
        hash = Combine(hash, HashOf(comp, taktTime));
        hash = Combine(hash, HashOf(comp, oeePct));
        hash = Combine(hash, HashOf(comp, qualityPct));
        hash = Combine(hash, HashOf(comp, performancePct));
        hash = Combine(hash, HashOf(comp, availabilityPct));
        hash = Combine(hash, HashOf(comp, lineBalanceEfficiencyPct));
        hash = Combine(hash, HashOf(comp, criticalWipW0));
        hash = Combine(hash, HashOf(comp, throughputPerHour));
        hash = Combine(hash, HashOf(comp, bottleneckWorkId));
        hash = Combine(hash, bottleneckCycleTimeMs);
        hash = Combine(hash, criticalPathT0Ms);
        hash = Combine(hash, HashOf(comp, serviceId));
        return hash;
    }

    /// <summary>
    /// Used by Dictionary and HashSet. It hashes with the F# generic equality comparer, which
    /// hashes lists and nullables structurally.
    /// </summary>
    public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The checks stop at the first mismatch, in declaration order. Strings are always compared
    /// ordinally with string.Equals, whatever comp is, while the double, nullable and list fields
    /// go through comp. Whether NaN equals NaN here therefore depends on the comparer the caller
    /// passes in.
    /// </summary>
    public bool Equals(ScadaAndOeePackage obj, IEqualityComparer comp) {
        if (obj == null) {
            return false;
        }
        return string.Equals(serviceId, obj.serviceId)
            && criticalPathT0Ms == obj.criticalPathT0Ms
            && bottleneckCycleTimeMs == obj.bottleneckCycleTimeMs
            && string.Equals(bottleneckWorkId, obj.bottleneckWorkId)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, throughputPerHour, obj.throughputPerHour)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, criticalWipW0, obj.criticalWipW0)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, lineBalanceEfficiencyPct, obj.lineBalanceEfficiencyPct)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, availabilityPct, obj.availabilityPct)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, performancePct, obj.performancePct)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, qualityPct, obj.qualityPct)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, oeePct, obj.oeePct)
            && string.Equals(taktTime, obj.taktTime)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, cpmTable, obj.cpmTable)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, recommendations, obj.recommendations)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, rejected, obj.rejected)
            && string.Equals(opcUaNodeSetXml, obj.opcUaNodeSetXml);
    }

    /// <summary>
    /// Returns false for null or any other type, because the as cast yields null in both cases.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
        ScadaAndOeePackage other = obj as ScadaAndOeePackage;
        if (other != null) {
            return Equals(other, comp);
        }
        return false;
    }

    /// <summary>
    /// Uses equivalence-relation semantics throughout. If both criticalWipW0 values are NaN,
    /// ErEquals returns true and the check goes on to the next field. Two null nullables are equal,
    /// and a null and 0.0 are not. Lists are compared element by element under the same rule.
    /// </summary>
    public bool Equals(ScadaAndOeePackage obj) {
        if (obj == null) {
            return false;
        }
        return string.Equals(serviceId, obj.serviceId)
            && criticalPathT0Ms == obj.criticalPathT0Ms
            && bottleneckCycleTimeMs == obj.bottleneckCycleTimeMs
            && string.Equals(bottleneckWorkId, obj.bottleneckWorkId)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(throughputPerHour, obj.throughputPerHour)
            && ErEquals(criticalWipW0, obj.criticalWipW0)
            && ErEquals(lineBalanceEfficiencyPct, obj.lineBalanceEfficiencyPct)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(availabilityPct, obj.availabilityPct)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(performancePct, obj.performancePct)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(qualityPct, obj.qualityPct)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(oeePct, obj.oeePct)
            && string.Equals(taktTime, obj.taktTime)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(cpmTable, obj.cpmTable)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(recommendations, obj.recommendations)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rejected, obj.rejected)
            && string.Equals(opcUaNodeSetXml, obj.opcUaNodeSetXml);
    }

    /// <summary>
    /// Routes to the typed Equals, so a null argument or an argument of another type gives false.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return Equals(
            obj as ScadaAndOeePackage);
    }
}

/// <summary>
/// Record describing a single KPI node. Besides equality, it implements generic, non-generic and
/// structural comparison, so instances can be sorted or used as keys in ordered F# collections.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class KpiNodeSpec : IEquatable<KpiNodeSpec>, IStructuralEquatable, IComparable<KpiNodeSpec>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string unit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string formula;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string status;

    /// <summary>
    /// F# represents None as null at run time. HashOf therefore gives 0 for a missing value, and
    /// comparison and equality must handle a null option.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<double> valueOpt;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string provenance;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string computationMethod;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string boundary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sample;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name {
        [DebuggerNonUserCode]
        get {
            return name;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Unit {
        [DebuggerNonUserCode]
        get {
            return unit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Formula {
        [DebuggerNonUserCode]
        get {
            return formula;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Status {
        [DebuggerNonUserCode]
        get {
            return status;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<double> ValueOpt {
        [DebuggerNonUserCode]
        get {
            return valueOpt;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Provenance {
        [DebuggerNonUserCode]
        get {
            return provenance;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string ComputationMethod {
        [DebuggerNonUserCode]
        get {
            return computationMethod;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string Boundary {
        [DebuggerNonUserCode]
        get {
            return boundary;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string Sample {
        [DebuggerNonUserCode]
        get {
            return sample;
        }
    }

    /// <summary>
    /// DynamicDependency keeps fields and properties for the reflection-based formatter. Arguments
    /// are stored as given, and null strings and None are allowed.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(KpiNodeSpec))]
    public KpiNodeSpec(string name, string unit, string formula, string status, FSharpOption<double> valueOpt, string provenance, string computationMethod, string boundary, string sample) {
        this.name = name;
        this.unit = unit;
        this.formula = formula;
        this.status = status;
        this.valueOpt = valueOpt;
        this.provenance = provenance;
        this.computationMethod = computationMethod;
        this.boundary = boundary;
        this.sample = sample;
    }

    /// <summary>
    /// %+A renders the record with named fields, showing the option as None or Some with its value.
    /// </summary>
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<KpiNodeSpec, string>, Microsoft.FSharp.Core.Unit, string, string, KpiNodeSpec>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Same mixing step as in ScadaAndOeePackage: unchecked and order-dependent. For example, hash
    /// 0 and value 5 give -1640531522.
    /// </summary>
    private static int Combine(int hash, int value) {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    private static int HashOf(IEqualityComparer comp, object value) {
        return value == null ? 0 : comp.GetHashCode(value);
    }

    /// <summary>
    /// Lexicographic ordering: fields are compared in declaration order, and the first nonzero
    /// result wins. Strings compare ordinally by character code, so "Zone" sorts before "area"
    /// because 'Z' (90) is less than 'a' (97), and a null string sorts before any non-null one.
    /// Only valueOpt goes through the supplied comparer.
    /// </summary>
    private int CompareFields(KpiNodeSpec other, IComparer comp) {
        int result = string.CompareOrdinal(name, other.name);
        if (result != 0) {
            return result;
        }
        result = string.CompareOrdinal(unit, other.unit);
        if (result != 0) {
            return result;
        }
        result = string.CompareOrdinal(formula, other.formula);
        if (result != 0) {
            return result;
        }
        result = string.CompareOrdinal(status, other.status);
        if (result != 0) {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, valueOpt, other.valueOpt);
        if (result != 0) {
            return result;
        }
        result = string.CompareOrdinal(provenance, other.provenance);
        if (result != 0) {
            return result;
        }
        result = string.CompareOrdinal(computationMethod, other.computationMethod);
        if (result != 0) {
            return result;
        }
        result = string.CompareOrdinal(boundary, other.boundary);
        if (result != 0) {
            return result;
        }
        return string.CompareOrdinal(sample, other.sample);
    }

    /// <summary>
    /// A null argument returns 1, so every instance sorts after null. Otherwise the fields are
    /// compared with the F# generic comparer.
    /// </summary>
    public int CompareTo(KpiNodeSpec obj) {
        if (obj == null) {
            return 1;
        }
        return CompareFields(obj, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// The direct cast throws InvalidCastException when the argument is another type, while null
    /// passes through the cast and returns 1.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((KpiNodeSpec)obj);
    }

    /// <summary>
    /// Same null and cast rules as the non-generic CompareTo. The supplied comparer reaches only
    /// the valueOpt comparison, and the strings stay ordinal.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        KpiNodeSpec other = (KpiNodeSpec)obj;
        if (other == null) {
            return 1;
        }
        return CompareFields(other, comp);
    }

    /// <summary>
    /// Fields are mixed from last to first, each through HashOf, so nulls and None contribute 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        int hash = 0;
        hash = Combine(hash, HashOf(comp, sample));
        hash = Combine(hash, HashOf(comp, boundary));
        hash = Combine(hash, HashOf(comp, computationMethod));
        hash = Combine(hash, HashOf(comp, provenance));
        hash = Combine(hash, HashOf(comp, valueOpt));
        hash = Combine(hash, HashOf(comp, status));
        hash = Combine(hash, HashOf(comp, formula));
        hash = Combine(hash, HashOf(comp, unit));
        hash = Combine(hash, HashOf(comp, name));
        return hash;
    }

    /// <summary>
    /// Hashes with the F# generic equality comparer for use by hashed collections.
    /// </summary>
    public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Strings use ordinal string.Equals, and only valueOpt is compared through comp. Whether
    /// Some(NaN) equals Some(NaN) here therefore depends on the comparer passed in.
    /// </summary>
    public bool Equals(KpiNodeSpec obj, IEqualityComparer comp) {
        if (obj == null) {
            return false;
        }
        return string.Equals(name, obj.name)
            && string.Equals(unit, obj.unit)
            && string.Equals(formula, obj.formula)
            && string.Equals(status, obj.status)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, valueOpt, obj.valueOpt)
            && string.Equals(provenance, obj.provenance)
            && string.Equals(computationMethod, obj.computationMethod)
            && string.Equals(boundary, obj.boundary)
            && string.Equals(sample, obj.sample);
    }

    public bool Equals(object obj, IEqualityComparer comp) {
        KpiNodeSpec other = obj as KpiNodeSpec;
        if (other != null) {
            return Equals(other, comp);
        }
        return false;
    }

    /// <summary>
    /// Equivalence-relation equality: Some(NaN) equals Some(NaN), None equals None, and None never
    /// equals Some of any value.
    /// </summary>
    public bool Equals(KpiNodeSpec obj) {
        if (obj == null) {
            return false;
        }
        return string.Equals(name, obj.name)
            && string.Equals(unit, obj.unit)
            && string.Equals(formula, obj.formula)
            && string.Equals(status, obj.status)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(valueOpt, obj.valueOpt)
            && string.Equals(provenance, obj.provenance)
            && string.Equals(computationMethod, obj.computationMethod)
            && string.Equals(boundary, obj.boundary)
            && string.Equals(sample, obj.sample);
    }

    /// <summary>
    /// Delegates to the typed Equals, so a null argument or an argument of another type gives
    /// false.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return Equals(
            obj as KpiNodeSpec);
    }
}
