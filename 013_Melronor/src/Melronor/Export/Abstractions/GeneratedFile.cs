/*
 * Describes one generated export file, holding its name, relative path, content type, raw bytes, a
 * SHA-256 string and verification provenance, and gives it structural equality, ordering and
 * hashing over all six fields. Ordering and equality walk the fields in declaration order,
 * comparing strings ordinally, bytes by content and provenance last through its own methods, and
 * stop at the first difference. The hash folds the same fields in reverse order. The overloads
 * taking a comparer differ from the plain ones only in which comparer reaches the bytes and the
 * provenance.
 */
namespace Melronor.Export.Abstractions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.FSharp.Core;

    /// <summary>Generated export file with verification provenance.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class GeneratedFile : IEquatable<GeneratedFile>, IStructuralEquatable, IComparable<GeneratedFile>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string fileNameValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string relativePathValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string contentTypeValue;
        /// <summary>
        /// The array is held by reference and Bytes hands out that same array, so writing into it
        /// changes this file's equality, ordering and hash code; Sha256 is not recomputed. Mutating
        /// a file already used as a dictionary key or set member would make it unfindable.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly byte[] bytesValue;
        /// <summary>
        /// Stored as given: the constructor never hashes bytes itself, and Sha256 takes part in
        /// equality, ordering and hashing as a separate field from Bytes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sha256Value;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly VerificationProvenance provenanceValue;

        /// <summary>File name.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string FileName => fileNameValue;

        /// <summary>Relative path.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string RelativePath => relativePathValue;

        /// <summary>MIME-like content type.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string ContentType => contentTypeValue;

        /// <summary>File bytes.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public byte[] Bytes => bytesValue;

        /// <summary>SHA-256 of <see cref="Bytes"/>.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string Sha256 => sha256Value;

        /// <summary>Verification provenance.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public VerificationProvenance Provenance => provenanceValue;

        /// <summary>Creates a generated file.</summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields |
            DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties |
            DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(GeneratedFile))]
        public GeneratedFile(string fileName, string relativePath, string contentType, byte[] bytes, string sha256, VerificationProvenance provenance)
        {
            // Assigns every argument unchanged, with no null checks and no copy of the byte array.
            this.fileNameValue = fileName;
            this.relativePathValue = relativePath;
            this.contentTypeValue = contentType;
            this.bytesValue = bytes;
            this.sha256Value = sha256;
            this.provenanceValue = provenance;
        }

        /// <inheritdoc/>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GeneratedFile, string>, Unit, string, string, GeneratedFile>("%+A")).Invoke(this);

        /// <inheritdoc/>
        public int CompareTo(GeneratedFile obj)
        {
            // A non-null file sorts after null: this versus null gives 1, null versus a file gives
            // -1, and two nulls give 0.
            if (this != null)
            {
                if (obj != null)
                {
                    int result;
                    // Ordinal comparison goes by UTF-16 code unit, so "Main.st" sorts before
                    // "main.st" because 'M' (77) is below 'm' (109); once a field differs, later
                    // fields are never looked at.
                    result = string.CompareOrdinal(this.fileNameValue, obj.fileNameValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    result = string.CompareOrdinal(this.relativePathValue, obj.relativePathValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    result = string.CompareOrdinal(this.contentTypeValue, obj.contentTypeValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    // The byte arrays are compared by content through F# generic comparison, not
                    // by reference, and only when name, path and content type all match.
                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.GenericComparer, this.bytesValue, obj.bytesValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    // Sha256 is compared after the bytes, so two files with equal bytes but
                    // differently cased digest strings still order apart.
                    result = string.CompareOrdinal(this.sha256Value, obj.sha256Value);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    // Provenance is the final tie-breaker, reached only when all five earlier
                    // fields are equal, and is compared with the generic F# comparer.
                    IComparer comparer;
                    comparer = LanguagePrimitives.GenericComparer;
                    VerificationProvenance provenance;
                    provenance = this.provenanceValue;
                    VerificationProvenance otherProvenance;
                    otherProvenance = obj.provenanceValue;
                    return provenance.CompareTo((object)otherProvenance, comparer);
                }
                // this is non-null and obj is null, so this file sorts after it.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <inheritdoc/>
        public int CompareTo(object obj) => this.CompareTo((GeneratedFile)obj);

        /// <inheritdoc/>
        public int CompareTo(object obj, IComparer comp)
        {
            // The explicit cast throws InvalidCastException for any object that is not a
            // GeneratedFile, while null passes through and yields 1 below.
            GeneratedFile other;
            other = (GeneratedFile)obj;
            if (this != null)
            {
                if (other != null)
                {
                    int result;
                    result = string.CompareOrdinal(this.fileNameValue, other.fileNameValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    result = string.CompareOrdinal(this.relativePathValue, other.relativePathValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    result = string.CompareOrdinal(this.contentTypeValue, other.contentTypeValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    // The caller's comparer is applied to the bytes here and to provenance below;
                    // the string fields stay ordinal whatever comparer is passed.
                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this.bytesValue, other.bytesValue);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    result = string.CompareOrdinal(this.sha256Value, other.sha256Value);
                    if (result < 0)
                    {
                        return result;
                    }
                    if (result > 0)
                    {
                        return result;
                    }
                    VerificationProvenance provenance;
                    provenance = this.provenanceValue;
                    VerificationProvenance otherProvenance;
                    otherProvenance = other.provenanceValue;
                    return provenance.CompareTo((object)otherProvenance, comp);
                }
                return 1;
            }
            if (other != null)
            {
                return -1;
            }
            return 0;
        }

        /// <inheritdoc/>
        public int GetHashCode(IEqualityComparer comp)
        {
            // Each step sets hash to the constant -1640531527 plus the field hash plus hash
            // shifted left 6 and right 2, wrapping on int overflow. Starting from 0, both shifts
            // are 0, so after the first step hash is just -1640531527 plus the provenance hash.
            if (this != null)
            {
                int hash;
                hash = 0;
                hash = -1640531527 + (this.provenanceValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // Null strings add 0. string.GetHashCode is randomized per process on modern .NET,
                // so these hash codes should not be stored or compared across runs.
                hash = -1640531527 + ((this.sha256Value == null ? 0 : this.sha256Value.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                // The bytes are hashed through the supplied comparer, matching the comparer-based
                // equality below so equal files hash alike.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.bytesValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this.contentTypeValue == null ? 0 : this.contentTypeValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this.relativePathValue == null ? 0 : this.relativePathValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                // fileName is folded last, the reverse of the comparison order; the order matters
                // because each step shifts the previous total.
                hash = -1640531527 + ((this.fileNameValue == null ? 0 : this.fileNameValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <inheritdoc/>
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <inheritdoc/>
        public bool Equals(GeneratedFile obj, IEqualityComparer comp)
        {
            // Strings use ordinal string.Equals, while the byte arrays and provenance are checked
            // with the supplied comparer, keeping this consistent with GetHashCode(comp).
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.fileNameValue, obj.fileNameValue))
                    {
                        if (string.Equals(this.relativePathValue, obj.relativePathValue))
                        {
                            if (string.Equals(this.contentTypeValue, obj.contentTypeValue))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.bytesValue, obj.bytesValue))
                                {
                                    if (string.Equals(this.sha256Value, obj.sha256Value))
                                    {
                                        return this.provenanceValue.Equals(obj.provenanceValue, comp);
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
            // Reached only when this is null, so it returns true just when obj is null as well.
            return !(obj != null);
        }

        /// <inheritdoc/>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null or an object of another type becomes null through the as-cast, giving false
            // with no comparer call.
            GeneratedFile other;
            other = obj as GeneratedFile;
            if (other != null)
            {
                return this.Equals(other, comp);
            }
            return false;
        }

        /// <inheritdoc/>
        public bool Equals(GeneratedFile obj)
        {
            // Checks the same six fields in the same order as CompareTo, so two files are equal
            // here exactly when every field would compare as equal.
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.fileNameValue, obj.fileNameValue))
                    {
                        if (string.Equals(this.relativePathValue, obj.relativePathValue))
                        {
                            if (string.Equals(this.contentTypeValue, obj.contentTypeValue))
                            {
                                // The arrays are compared element by element rather than by
                                // reference, so two distinct arrays holding the same bytes are
                                // equal.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(this.bytesValue, obj.bytesValue))
                                {
                                    if (string.Equals(this.sha256Value, obj.sha256Value))
                                    {
                                        return this.provenanceValue.Equals(obj.provenanceValue);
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
            return !(obj != null);
        }

        /// <inheritdoc/>
        public sealed override bool Equals(object obj)
        {
            // Unlike CompareTo(object), a wrong type yields false here instead of an exception,
            // because it uses an as-cast.
            GeneratedFile other;
            other = obj as GeneratedFile;
            if (other != null)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
