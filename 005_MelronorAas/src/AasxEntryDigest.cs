/*
 * Immutable record describing one entry of an AASX zip by its path, content type, byte count,
 * SHA-256 string and submodel binding. Equality compares all five fields, and hashing folds the
 * same five fields through Mix. Ordering is handed to AasSharedData helpers. A new field therefore
 * has to be added to FieldsEqual, GetHashCode and those helpers together, or equal records could
 * hash or sort differently.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using AasRepositoryHelpers;

namespace Melronor.Aas;

/// An entry in the AASX zip.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class AasxEntryDigest : IEquatable<AasxEntryDigest>, IStructuralEquatable, IComparable<AasxEntryDigest>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Set once in the constructor and exposed through read-only properties; FieldsEqual and
    /// GetHashCode read these fields directly rather than through the properties.
    /// </summary>
    internal string path;
    internal string contentType;
    internal int bytes;
    internal string sha256;
    internal string submodelBinding;

    public AasxEntryDigest(string path, string contentType, int bytes, string sha256, string submodelBinding)
    {
        this.path = path;
        this.contentType = contentType;
        this.bytes = bytes;
        this.sha256 = sha256;
        this.submodelBinding = submodelBinding;
    }

    public string Path => path;
    public string ContentType => contentType;
    public int Bytes => bytes;
    public string Sha256 => sha256;
    public string SubmodelBinding => submodelBinding;

    public override string ToString()
    {
        // "%+A" is the F# structured format, which prints the record with its field names and
        // values.
        var format = new PrintfFormat<FSharpFunc<AasxEntryDigest, string>, Unit, string, string, AasxEntryDigest>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString(format).Invoke(this);
    }

    public int CompareTo(AasxEntryDigest obj)
    {
        // A null argument ranks below any instance, so nulls sort first.
        if (obj == null)
        {
            return 1;
        }
        return AasSharedData.CompareAasxEntryDigest(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        // A non-null argument of another type fails the cast with InvalidCastException, while null
        // passes through to the null check in the typed overload.
        return CompareTo((AasxEntryDigest)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (AasxEntryDigest)obj;
        if (other == null)
        {
            return 1;
        }
        return AasSharedData.CompareAasxEntryDigestOrdinal(this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Fields are folded in reverse declaration order starting from 0, and null strings
        // contribute 0; for example, a first value of 5 gives -1640531527 + 5 = -1640531522.
        int hash = 0;
        hash = Mix(hash, StringHash(submodelBinding));
        hash = Mix(hash, StringHash(sha256));
        hash = Mix(hash, bytes);
        hash = Mix(hash, StringHash(contentType));
        hash = Mix(hash, StringHash(path));
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(AasxEntryDigest obj, IEqualityComparer comp)
    {
        return FieldsEqual(obj);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is AasxEntryDigest other && Equals(other, comp);
    }

    public bool Equals(AasxEntryDigest obj)
    {
        return FieldsEqual(obj);
    }

    public override bool Equals(object obj)
    {
        return obj is AasxEntryDigest other && Equals(other);
    }

    private bool FieldsEqual(AasxEntryDigest obj)
    {
        return obj != null
            && string.Equals(path, obj.path)
            && string.Equals(contentType, obj.contentType)
            && bytes == obj.bytes
            && string.Equals(sha256, obj.sha256)
            && string.Equals(submodelBinding, obj.submodelBinding);
    }

    private static int StringHash(string value)
    {
        return value == null ? 0 : value.GetHashCode();
    }

    private static int Mix(int hash, int value)
    {
        // Adds the value and a constant to the old hash shifted left by 6 and right by 2; in C#'s
        // default unchecked context, overflow wraps instead of throwing.
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }
}
