/*
 * Holds the result of a verification run as an immutable record: an evidence status, an optional
 * first divergence, scan and mutant counts, a kill rate, the mutant results, and two per-scan
 * snapshot traces. The constructor stores each argument unchanged, and properties expose them
 * read-only. Ordering, equality and hashing compare EvidenceStatus and FirstDivergence in this
 * class, then pass the other fields to ComparisonHelpers. The overloads that take a comparer pass
 * it on to those steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class VerificationReport : IEquatable<VerificationReport>, IComparable<VerificationReport>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
        internal string evidenceStatus;
        /// <summary>
        /// None means there is no divergence record. F# stores None as null, and generic comparison
        /// treats it as less than any Some.
        /// </summary>
        internal FSharpOption<DivergenceRecord> firstDivergence;
        internal int scansVerified;
        internal int scanPeriodMs;
        internal int totalMutants;
        internal int killedMutants;
        /// <summary>
        /// Stored exactly as passed in; this type does not compute it from totalMutants and
        /// killedMutants.
        /// </summary>
        internal double killRate;
        internal FSharpList<MutantResult> mutants;
        /// <summary>
        /// The IR and ST traces are kept side by side, with no check here that their lengths match
        /// each other or scansVerified.
        /// </summary>
        internal FSharpList<ScanSnapshot> irTrace;
        internal FSharpList<ScanSnapshot> stTrace;

        public string EvidenceStatus => evidenceStatus;
        public FSharpOption<DivergenceRecord> FirstDivergence => firstDivergence;
        public int ScansVerified => scansVerified;
        public int ScanPeriodMs => scanPeriodMs;
        public int TotalMutants => totalMutants;
        public int KilledMutants => killedMutants;
        public double KillRate => killRate;
        public FSharpList<MutantResult> Mutants => mutants;
        public FSharpList<ScanSnapshot> IrTrace => irTrace;
        public FSharpList<ScanSnapshot> StTrace => stTrace;

        [DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VerificationReport))]
        public VerificationReport(
            string evidenceStatus,
            FSharpOption<DivergenceRecord> firstDivergence,
            int scansVerified,
            int scanPeriodMs,
            int totalMutants,
            int killedMutants,
            double killRate,
            FSharpList<MutantResult> mutants,
            FSharpList<ScanSnapshot> irTrace,
            FSharpList<ScanSnapshot> stTrace)
        {
            this.evidenceStatus = evidenceStatus;
            this.firstDivergence = firstDivergence;
            this.scansVerified = scansVerified;
            this.scanPeriodMs = scanPeriodMs;
            this.totalMutants = totalMutants;
            this.killedMutants = killedMutants;
            this.killRate = killRate;
            this.mutants = mutants;
            this.irTrace = irTrace;
            this.stTrace = stTrace;
        }

        public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<VerificationReport, string>, Unit, string, string>("%+A")).Invoke(this!);

        public int CompareTo(VerificationReport obj)
        {
            if (this == null) return obj is null ? 0 : -1;
            if (obj is null) return 1;
            // Ordinal comparison orders by UTF-16 code unit, so "Z" sorts before "a", and a null
            // status sorts before any non-null one.
            int c = string.CompareOrdinal(EvidenceStatus, obj.EvidenceStatus);
            if (c != 0) return c;
            // Under F# generic comparison, None sorts before any Some, and two Some values compare
            // by their DivergenceRecord contents. This overload always uses
            // LanguagePrimitives.GenericComparer.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, FirstDivergence, obj.FirstDivergence);
            if (c != 0) return c;
            // Reached only when status and first divergence tie; the helper orders by what
            // remains.
            return ComparisonHelpers.CompareVerificationCounts(this, obj, null);
        }
        
        public int CompareTo(object obj) => CompareTo((( VerificationReport )obj));
        
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            VerificationReport objTyped = (VerificationReport)obj;
            if (this == null) return objTyped is null ? 0 : -1;
            if (objTyped is null) return 1;
            int c = string.CompareOrdinal(EvidenceStatus, objTyped.EvidenceStatus);
            if (c != 0) return c;
            // Unlike the typed CompareTo, the supplied comp drives the option comparison and is
            // also passed to the helper.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, FirstDivergence, objTyped.FirstDivergence);
            if (c != 0) return c;
            return ComparisonHelpers.CompareVerificationCountsWithComparer(comp, this, objTyped, null);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null) return 0;
            // Forwards the caller's comp, so the hash follows the same comparer as the structural
            // Equals overload.
            return ComparisonHelpers.HashVerificationReport(comp, this, null);
        }

        /// <summary>
        /// Sends the plain hash through the comparer overload, using F#'s default generic equality
        /// comparer.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(VerificationReport obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null) return obj is null;
            if (obj is null) return false;
            if (!string.Equals(EvidenceStatus, obj.EvidenceStatus)) return false;
            // Option equality here is decided by comp, and None matches only None.
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FirstDivergence, obj.FirstDivergence)) return false;
            return ComparisonHelpers.EqualVerificationReportsWithComparer(this, obj, comp, null);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is VerificationReport objTyped ? Equals(objTyped, comp) : false;
        
        public bool Equals(VerificationReport obj)
        {
            if (this == null) return obj is null;
            if (obj is null) return false;
            if (!string.Equals(EvidenceStatus, obj.EvidenceStatus)) return false;
            // ER equality counts a NaN as equal to itself, so a report still equals itself when
            // its divergence record holds NaN.
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(FirstDivergence, obj.FirstDivergence)) return false;
            // The helper compares the remaining fields, and no comparer is passed.
            return ComparisonHelpers.EqualVerificationReportsStructural(this, obj, null);
        }

        /// <summary>
        /// Returns false for null or for any other type instead of throwing.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is VerificationReport objTyped ? Equals(objTyped) : false;

        }
}
