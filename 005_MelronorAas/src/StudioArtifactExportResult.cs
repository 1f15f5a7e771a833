using System;
using System.Collections;
using Microsoft.FSharp.Core;
using AasRepositoryHelpers;

namespace Melronor.Aas;

/// <summary>
/// One exported studio artifact: its format, file name, media type, bytes and prefixed sha256.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StudioArtifactExportResult : IEquatable<StudioArtifactExportResult>, IStructuralEquatable, IComparable<StudioArtifactExportResult>, IComparable, IStructuralComparable
{
    internal string kind;
    internal string path;
    internal string mediaType;
    internal byte[] bytes;
    internal string sha256;

    public StudioArtifactExportResult(string kind, string path, string mediaType, byte[] bytes, string sha256)
    {
        this.kind = kind;
        this.path = path;
        this.mediaType = mediaType;
        this.bytes = bytes;
        this.sha256 = sha256;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string Format => kind;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string FileName => path;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public string MimeType => mediaType;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public byte[] Bytes => bytes;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public string Sha256 => sha256;

    public int CompareTo(StudioArtifactExportResult obj) => obj == null ? 1 : AasSharedData.CompareArtifactExportResult(this, obj, null);
    public int CompareTo(object obj) => CompareTo((StudioArtifactExportResult)obj);
    public int CompareTo(object obj, IComparer comp) =>
        obj == null ? 1 : AasSharedData.CompareArtifactExportResultWith(comp, this, (StudioArtifactExportResult)obj, null);

    public int GetHashCode(IEqualityComparer comp) =>
        HashCode.Combine(kind, path, mediaType, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, bytes), sha256);
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(object obj, IEqualityComparer comp) => obj is StudioArtifactExportResult other && Equals(other);
    public bool Equals(StudioArtifactExportResult obj) =>
        obj != null
        && string.Equals(kind, obj.kind)
        && string.Equals(path, obj.path)
        && string.Equals(mediaType, obj.mediaType)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(bytes, obj.bytes)
        && string.Equals(sha256, obj.sha256);
    public override bool Equals(object obj) => obj is StudioArtifactExportResult other && Equals(other);
}
