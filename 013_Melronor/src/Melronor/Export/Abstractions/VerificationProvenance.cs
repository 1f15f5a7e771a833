/*
 * Holds four verification facts that the constructor sets and read-only properties expose, with
 * value equality, hashing and ordering over all four. Ordering and equality walk the fields in
 * declaration order. They hand the two union-typed fields to those types' own structural methods
 * and compare the two strings ordinally, while the hash folds the fields in reverse order.
 */
using System;
using System.Collections;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

/// <summary>
/// Verifiable provenance assembled from the four orthogonal facts (no single forgeable
/// “truth” value).
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class VerificationProvenance : IEquatable<VerificationProvenance>, IStructuralEquatable, IComparable<VerificationProvenance>, IComparable, IStructuralComparable
{
    internal OfflineValidationState offlineValidation;
    internal string artifactScanEquivalence;
    internal VendorImportState vendorIdeImport;
    internal string physicalAcceptance;

    /// <summary>
    /// No argument is checked. Comparison and hashing call methods on offlineValidation and
    /// vendorIdeImport directly, so those two must not be null, whereas null strings are accepted
    /// and hash as 0.
    /// </summary>
    public VerificationProvenance(
        OfflineValidationState offlineValidation,
        string artifactScanEquivalence,
        VendorImportState vendorIdeImport,
        string physicalAcceptance)
    {
        this.offlineValidation = offlineValidation;
        this.artifactScanEquivalence = artifactScanEquivalence;
        this.vendorIdeImport = vendorIdeImport;
        this.physicalAcceptance = physicalAcceptance;
    }

    public OfflineValidationState OfflineValidation => offlineValidation;

    public string ArtifactScanEquivalence => artifactScanEquivalence;

    public VendorImportState VendorIdeImport => vendorIdeImport;

    public string PhysicalAcceptance => physicalAcceptance;

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VerificationProvenance, string>>(
            new PrintfFormat<FSharpFunc<VerificationProvenance, string>, Unit, string, string, VerificationProvenance>("%+A")).Invoke(this);
    }

    public int CompareTo(VerificationProvenance obj)
    {
        return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((VerificationProvenance)obj);
    }

    /// <summary>
    /// Fields are compared in declaration order and the first nonzero result decides, so offline
    /// validation outweighs everything after it. The comparer reaches only the two union fields,
    /// and VendorImportState ignores it. A null argument sorts below this value, and an argument of
    /// any other type throws InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (VerificationProvenance)obj;
        if (other == null)
        {
            return 1;
        }

        int result = offlineValidation.CompareTo(other.offlineValidation, comp);
        if (result != 0)
        {
            return result;
        }

        // Ordinal, so string order follows character codes rather than culture.
        result = string.CompareOrdinal(artifactScanEquivalence, other.artifactScanEquivalence);
        if (result != 0)
        {
            return result;
        }

        result = vendorIdeImport.CompareTo(other.vendorIdeImport, comp);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(physicalAcceptance, other.physicalAcceptance);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // Each step adds the field's hash and a shifted mix of the running hash to the constant
        // -1640531527. Starting from 0, this first step yields -1640531527 plus the
        // physicalAcceptance hash, or just the constant when that string is null.
        hash = -1640531527 + ((physicalAcceptance?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (vendorIdeImport.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((artifactScanEquivalence?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (offlineValidation.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(VerificationProvenance obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }

        // The comparer is forwarded only to the two union fields, while the strings always use
        // ordinal string.Equals. The two Equals overloads therefore differ only in what those
        // union fields do with the comparer.
        return offlineValidation.Equals(obj.offlineValidation, comp)
            && string.Equals(artifactScanEquivalence, obj.artifactScanEquivalence)
            && vendorIdeImport.Equals(obj.vendorIdeImport, comp)
            && string.Equals(physicalAcceptance, obj.physicalAcceptance);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is VerificationProvenance other && Equals(other, comp);
    }

    public bool Equals(VerificationProvenance obj)
    {
        if (obj == null)
        {
            return false;
        }

        return offlineValidation.Equals(obj.offlineValidation)
            && string.Equals(artifactScanEquivalence, obj.artifactScanEquivalence)
            && vendorIdeImport.Equals(obj.vendorIdeImport)
            && string.Equals(physicalAcceptance, obj.physicalAcceptance);
    }

    public sealed override bool Equals(object obj)
    {
        return obj is VerificationProvenance other && Equals(other);
    }
}
