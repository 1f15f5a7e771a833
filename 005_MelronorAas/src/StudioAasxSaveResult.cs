using System;
using System.Collections;
using Microsoft.FSharp.Core;
using AasRepositoryHelpers;

namespace Melronor.Aas;

/// <summary>
/// Result of a studio save: the package bytes with their prefixed sha256, the package profile, the
/// project name, the number of supplementary entries and the number of submodels.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StudioAasxSaveResult : IEquatable<StudioAasxSaveResult>, IStructuralEquatable, IComparable<StudioAasxSaveResult>, IComparable, IStructuralComparable
{
    internal byte[] aasxBytes;
    internal string aasxSha256;
    internal string packageProfile;
    internal string projectName;
    internal int supplementaryCount;
    internal int submodelCount;

    public StudioAasxSaveResult(byte[] aasxBytes, string aasxSha256, string packageProfile, string projectName, int supplementaryCount, int submodelCount)
    {
        this.aasxBytes = aasxBytes;
        this.aasxSha256 = aasxSha256;
        this.packageProfile = packageProfile;
        this.projectName = projectName;
        this.supplementaryCount = supplementaryCount;
        this.submodelCount = submodelCount;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)] public byte[] AasxBytes => aasxBytes;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string AasxSha256 => aasxSha256;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public string PackageProfile => packageProfile;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public string ProjectName => projectName;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public int SupplementaryCount => supplementaryCount;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public int SubmodelCount => submodelCount;

    public int CompareTo(StudioAasxSaveResult obj)
    {
        if (obj == null) return 1;
        int n = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, aasxBytes, obj.aasxBytes);
        return n != 0 ? n : AasSharedData.CompareStudioSaveResultOrdinal(this, obj, null);
    }

    public int CompareTo(object obj) => CompareTo((StudioAasxSaveResult)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (StudioAasxSaveResult)obj;
        if (other == null) return 1;
        int n = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, aasxBytes, other.aasxBytes);
        if (n == 0) n = string.CompareOrdinal(aasxSha256, other.aasxSha256);
        return n < 0 ? n : AasSharedData.CompareStudioSaveResult(this, other, n, null);
    }

    public int GetHashCode(IEqualityComparer comp) => AasSharedData.HashStudioSaveResult(comp, this, null);
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(object obj, IEqualityComparer comp) => obj is StudioAasxSaveResult other && Equals(other);
    public bool Equals(StudioAasxSaveResult obj) =>
        obj != null
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(aasxBytes, obj.aasxBytes)
        && string.Equals(aasxSha256, obj.aasxSha256)
        && string.Equals(packageProfile, obj.packageProfile)
        && string.Equals(projectName, obj.projectName)
        && supplementaryCount == obj.supplementaryCount
        && submodelCount == obj.submodelCount;
    public override bool Equals(object obj) => obj is StudioAasxSaveResult other && Equals(other);
}
