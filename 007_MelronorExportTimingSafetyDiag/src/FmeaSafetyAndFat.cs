/*
 * Three immutable, serializable record types hold failure-mode risk rows, titled checklist stages,
 * and a package that bundles lists of both with summary figures. None of them computes anything:
 * each stores its constructor values and adds structural equality, ordering, hashing and text
 * formatting. The package holds FSharpList values of the other two types, so its comparison,
 * equality and hashing go into those lists and then into each element's own members. Every type
 * compares its fields in declaration order and hashes them in reverse order through the same
 * mixing step, and the parameterless overloads route into the comparer-taking ones.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag
{
    /// <summary>
    /// Severity, occurrence and detection scores for one failure mode, before and after mitigation,
    /// plus the two RPNs and the reduction percentage. The constructor stores every value as passed
    /// and checks no range, nor does it recompute initialRpn, residualRpn or rpnReductionPct from
    /// the other fields, so callers must supply consistent numbers.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class FmeaRow : IEquatable<FmeaRow>, IStructuralEquatable, IComparable<FmeaRow>, IComparable, IStructuralComparable
    {
        internal string failureModeId;
        internal string hazardCategory;
        internal string ds2Construct;
        internal int severity;
        internal int initialOccurrence;
        internal int initialDetection;
        internal int initialRpn;
        internal string mitigationMechanism;
        internal int residualOccurrence;
        internal int residualDetection;
        internal int residualRpn;
        /// <summary>
        /// Being a double, this field is compared, equated and hashed through the supplied
        /// comparer, while the integer fields use plain operators.
        /// </summary>
        internal double rpnReductionPct;

        public string FailureModeId => failureModeId;
        public string HazardCategory => hazardCategory;
        public string Ds2Construct => ds2Construct;
        public int Severity => severity;
        public int InitialOccurrence => initialOccurrence;
        public int InitialDetection => initialDetection;
        public int InitialRpn => initialRpn;
        public string MitigationMechanism => mitigationMechanism;
        public int ResidualOccurrence => residualOccurrence;
        public int ResidualDetection => residualDetection;
        public int ResidualRpn => residualRpn;
        public double RpnReductionPct => rpnReductionPct;

        public FmeaRow(string failureModeId, string hazardCategory, string ds2Construct, int severity, int initialOccurrence, int initialDetection, int initialRpn, string mitigationMechanism, int residualOccurrence, int residualDetection, int residualRpn, double rpnReductionPct)
        {
            this.failureModeId = failureModeId;
            this.hazardCategory = hazardCategory;
            this.ds2Construct = ds2Construct;
            this.severity = severity;
            this.initialOccurrence = initialOccurrence;
            this.initialDetection = initialDetection;
            this.initialRpn = initialRpn;
            this.mitigationMechanism = mitigationMechanism;
            this.residualOccurrence = residualOccurrence;
            this.residualDetection = residualDetection;
            this.residualRpn = residualRpn;
            this.rpnReductionPct = rpnReductionPct;
        }

        /// <summary>
        /// Formats the record with F#'s structured "%+A" printer, which writes each field by name.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FmeaRow, string>>(
                new PrintfFormat<FSharpFunc<FmeaRow, string>, Unit, string, string, FmeaRow>("%+A")).Invoke(this);

        /// <summary>
        /// A null argument yields 1, so any row orders after null.
        /// </summary>
        public int CompareTo(FmeaRow obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        /// <summary>
        /// The cast throws InvalidCastException for a non-FmeaRow argument, while null passes
        /// through and yields 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((FmeaRow)obj);

        /// <summary>
        /// Compares lexicographically: the first field that differs decides the result, so rows
        /// sort by failureModeId first and rpnReductionPct only breaks full ties.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (FmeaRow)obj;
            if (other == null) return 1;
            // Ordinal comparison goes by character codes with null before any string, so "Zeta"
            // sorts before "alpha" because 'Z' (90) is less than 'a' (97).
            int c = string.CompareOrdinal(failureModeId, other.failureModeId);
            if (c != 0) return c;
            c = string.CompareOrdinal(hazardCategory, other.hazardCategory);
            if (c != 0) return c;
            c = string.CompareOrdinal(ds2Construct, other.ds2Construct);
            if (c != 0) return c;
            c = severity.CompareTo(other.severity);
            if (c != 0) return c;
            c = initialOccurrence.CompareTo(other.initialOccurrence);
            if (c != 0) return c;
            c = initialDetection.CompareTo(other.initialDetection);
            if (c != 0) return c;
            c = initialRpn.CompareTo(other.initialRpn);
            if (c != 0) return c;
            c = string.CompareOrdinal(mitigationMechanism, other.mitigationMechanism);
            if (c != 0) return c;
            c = residualOccurrence.CompareTo(other.residualOccurrence);
            if (c != 0) return c;
            c = residualDetection.CompareTo(other.residualDetection);
            if (c != 0) return c;
            c = residualRpn.CompareTo(other.residualRpn);
            if (c != 0) return c;
            return comp.Compare(rpnReductionPct, other.rpnReductionPct);
        }

        /// <summary>
        /// Folds one value into the running hash in unchecked int arithmetic, which wraps on
        /// overflow, and the right shift keeps the sign of a negative accumulator. From acc 0 and
        /// value 5 the result is -1640531527 + 5 = -1640531522.
        /// </summary>
        private static int Mix(int acc, int value) => -1640531527 + (value + ((acc << 6) + (acc >> 2)));

        /// <summary>
        /// A null string hashes to 0. String hashes ignore the supplied comparer, which matches the
        /// ordinal string.Equals used for equality.
        /// </summary>
        private static int HashOf(string value) => value == null ? 0 : value.GetHashCode();

        /// <summary>
        /// Fields are folded from last to first, and every field that Equals checks goes into the
        /// hash, so equal rows always hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int h = 0;
            h = Mix(h, comp.GetHashCode(rpnReductionPct));
            h = Mix(h, residualRpn);
            h = Mix(h, residualDetection);
            h = Mix(h, residualOccurrence);
            h = Mix(h, HashOf(mitigationMechanism));
            h = Mix(h, initialRpn);
            h = Mix(h, initialDetection);
            h = Mix(h, initialOccurrence);
            h = Mix(h, severity);
            h = Mix(h, HashOf(ds2Construct));
            h = Mix(h, HashOf(hazardCategory));
            h = Mix(h, HashOf(failureModeId));
            return h;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer as the default for hashing.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// string.Equals is ordinal and treats two nulls as equal, so a row whose strings are all
        /// null can still equal another.
        /// </summary>
        public bool Equals(FmeaRow obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return string.Equals(failureModeId, obj.failureModeId)
                && string.Equals(hazardCategory, obj.hazardCategory)
                && string.Equals(ds2Construct, obj.ds2Construct)
                && severity == obj.severity
                && initialOccurrence == obj.initialOccurrence
                && initialDetection == obj.initialDetection
                && initialRpn == obj.initialRpn
                && string.Equals(mitigationMechanism, obj.mitigationMechanism)
                && residualOccurrence == obj.residualOccurrence
                && residualDetection == obj.residualDetection
                && residualRpn == obj.residualRpn
                && comp.Equals(rpnReductionPct, obj.rpnReductionPct);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is FmeaRow other && Equals(other, comp);

        /// <summary>
        /// Uses F#'s equivalence-relation comparer, under which a NaN rpnReductionPct equals
        /// itself, so such rows still equal themselves in collections.
        /// </summary>
        public bool Equals(FmeaRow obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        /// <summary>
        /// Returns false for null or for an object of another type, never throwing.
        /// </summary>
        public override bool Equals(object obj) => obj is FmeaRow other && Equals(other);
    }

    /// <summary>
    /// A named checklist stage with its ordered item texts.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class FatSatStage : IEquatable<FatSatStage>, IStructuralEquatable, IComparable<FatSatStage>, IComparable, IStructuralComparable
    {
        internal string stageId;
        internal string title;
        /// <summary>
        /// Comparison, equality and hashing all call members on this list, so it must not be null;
        /// an empty list is fine.
        /// </summary>
        internal FSharpList<string> items;

        public string StageId => stageId;
        public string Title => title;
        public FSharpList<string> Items => items;

        public FatSatStage(string stageId, string title, FSharpList<string> items)
        {
            this.stageId = stageId;
            this.title = title;
            this.items = items;
        }

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FatSatStage, string>>(
                new PrintfFormat<FSharpFunc<FatSatStage, string>, Unit, string, string, FatSatStage>("%+A")).Invoke(this);

        public int CompareTo(FatSatStage obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((FatSatStage)obj);

        /// <summary>
        /// Orders by stageId, then title, then the item list.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (FatSatStage)obj;
            if (other == null) return 1;
            int c = string.CompareOrdinal(stageId, other.stageId);
            if (c != 0) return c;
            c = string.CompareOrdinal(title, other.title);
            if (c != 0) return c;
            // Lists compare element by element under the given comparer, and a list that is a
            // prefix of the other orders first.
            return items.CompareTo(other.items, comp);
        }

        private static int Mix(int acc, int value) => -1640531527 + (value + ((acc << 6) + (acc >> 2)));

        private static int HashOf(string value) => value == null ? 0 : value.GetHashCode();

        /// <summary>
        /// Folds items first and stageId last, the reverse of the comparison order.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int h = 0;
            h = Mix(h, items.GetHashCode(comp));
            h = Mix(h, HashOf(title));
            h = Mix(h, HashOf(stageId));
            return h;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Two stages are equal only when the ids, titles and every item match in the same order.
        /// </summary>
        public bool Equals(FatSatStage obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return string.Equals(stageId, obj.stageId)
                && string.Equals(title, obj.title)
                && items.Equals(obj.items, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is FatSatStage other && Equals(other, comp);

        public bool Equals(FatSatStage obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => obj is FatSatStage other && Equals(other);
    }

    /// <summary>
    /// Summary figures for one service, with its FMEA rows, open-loop warnings and checklist
    /// stages. The maximum, average and assessment values are stored as given and are not derived
    /// from fmeaRows here.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SafetyFmeaAndFatPackage : IEquatable<SafetyFmeaAndFatPackage>, IStructuralEquatable, IComparable<SafetyFmeaAndFatPackage>, IComparable, IStructuralComparable
    {
        internal string serviceId;
        internal string standard;
        internal int maxInitialRpn;
        internal int maxResidualRpn;
        internal double averageRpnReductionPct;
        internal string silAssessment;
        /// <summary>
        /// The three lists must be non-null, because comparison, equality and hashing call members
        /// on each of them.
        /// </summary>
        internal FSharpList<FmeaRow> fmeaRows;
        internal FSharpList<string> unmitigatedOpenLoopWarnings;
        internal FSharpList<FatSatStage> fatSatChecklist;

        public string ServiceId => serviceId;
        public string Standard => standard;
        public int MaxInitialRpn => maxInitialRpn;
        public int MaxResidualRpn => maxResidualRpn;
        public double AverageRpnReductionPct => averageRpnReductionPct;
        public string SilAssessment => silAssessment;
        public FSharpList<FmeaRow> FmeaRows => fmeaRows;
        public FSharpList<string> UnmitigatedOpenLoopWarnings => unmitigatedOpenLoopWarnings;
        public FSharpList<FatSatStage> FatSatChecklist => fatSatChecklist;

        public SafetyFmeaAndFatPackage(string serviceId, string standard, int maxInitialRpn, int maxResidualRpn, double averageRpnReductionPct, string silAssessment, FSharpList<FmeaRow> fmeaRows, FSharpList<string> unmitigatedOpenLoopWarnings, FSharpList<FatSatStage> fatSatChecklist)
        {
            this.serviceId = serviceId;
            this.standard = standard;
            this.maxInitialRpn = maxInitialRpn;
            this.maxResidualRpn = maxResidualRpn;
            this.averageRpnReductionPct = averageRpnReductionPct;
            this.silAssessment = silAssessment;
            this.fmeaRows = fmeaRows;
            this.unmitigatedOpenLoopWarnings = unmitigatedOpenLoopWarnings;
            this.fatSatChecklist = fatSatChecklist;
        }

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SafetyFmeaAndFatPackage, string>>(
                new PrintfFormat<FSharpFunc<SafetyFmeaAndFatPackage, string>, Unit, string, string, SafetyFmeaAndFatPackage>("%+A")).Invoke(this);

        public int CompareTo(SafetyFmeaAndFatPackage obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((SafetyFmeaAndFatPackage)obj);

        /// <summary>
        /// Scalar summary fields decide first, and the lists are reached only when all of them tie;
        /// within fmeaRows each element uses FmeaRow's own comparison.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (SafetyFmeaAndFatPackage)obj;
            if (other == null) return 1;
            int c = string.CompareOrdinal(serviceId, other.serviceId);
            if (c != 0) return c;
            c = string.CompareOrdinal(standard, other.standard);
            if (c != 0) return c;
            c = maxInitialRpn.CompareTo(other.maxInitialRpn);
            if (c != 0) return c;
            c = maxResidualRpn.CompareTo(other.maxResidualRpn);
            if (c != 0) return c;
            // The average is a double, so it goes through the supplied comparer like the row-level
            // percentage.
            c = comp.Compare(averageRpnReductionPct, other.averageRpnReductionPct);
            if (c != 0) return c;
            c = string.CompareOrdinal(silAssessment, other.silAssessment);
            if (c != 0) return c;
            c = fmeaRows.CompareTo(other.fmeaRows, comp);
            if (c != 0) return c;
            c = unmitigatedOpenLoopWarnings.CompareTo(other.unmitigatedOpenLoopWarnings, comp);
            if (c != 0) return c;
            return fatSatChecklist.CompareTo(other.fatSatChecklist, comp);
        }

        private static int Mix(int acc, int value) => -1640531527 + (value + ((acc << 6) + (acc >> 2)));

        private static int HashOf(string value) => value == null ? 0 : value.GetHashCode();

        /// <summary>
        /// Hashes the three lists first, each via its element hashes, then the scalars from last to
        /// first.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int h = 0;
            h = Mix(h, fatSatChecklist.GetHashCode(comp));
            h = Mix(h, unmitigatedOpenLoopWarnings.GetHashCode(comp));
            h = Mix(h, fmeaRows.GetHashCode(comp));
            h = Mix(h, HashOf(silAssessment));
            h = Mix(h, comp.GetHashCode(averageRpnReductionPct));
            h = Mix(h, maxResidualRpn);
            h = Mix(h, maxInitialRpn);
            h = Mix(h, HashOf(standard));
            h = Mix(h, HashOf(serviceId));
            return h;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Checks the cheap scalar fields before walking the three lists, and the &amp;&amp; chain
        /// stops at the first mismatch.
        /// </summary>
        public bool Equals(SafetyFmeaAndFatPackage obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return string.Equals(serviceId, obj.serviceId)
                && string.Equals(standard, obj.standard)
                && maxInitialRpn == obj.maxInitialRpn
                && maxResidualRpn == obj.maxResidualRpn
                && comp.Equals(averageRpnReductionPct, obj.averageRpnReductionPct)
                && string.Equals(silAssessment, obj.silAssessment)
                && fmeaRows.Equals(obj.fmeaRows, comp)
                && unmitigatedOpenLoopWarnings.Equals(obj.unmitigatedOpenLoopWarnings, comp)
                && fatSatChecklist.Equals(obj.fatSatChecklist, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is SafetyFmeaAndFatPackage other && Equals(other, comp);

        /// <summary>
        /// Uses the equivalence-relation comparer, so a NaN average or row percentage still equals
        /// itself here.
        /// </summary>
        public bool Equals(SafetyFmeaAndFatPackage obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => obj is SafetyFmeaAndFatPackage other && Equals(other);
    }
}
