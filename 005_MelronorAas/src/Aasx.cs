/*
 * Defines two immutable record types: a summary of a package (hashes, size, project and shell
 * identifiers, profile and entry count) and the outcome of ingesting one (transaction id, status,
 * staging path, parsed shell and submodel documents). Each type receives all of its values through
 * its constructor and exposes them through read-only properties over internal fields; no code here
 * writes a field after construction. The summary orders and compares itself by an ordinal
 * comparison of its package SHA-256 first, then hands the remaining work to AasSharedData helpers.
 * The ingest result has no ordering and does all of its equality and hashing inline, field by
 * field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

/// <summary>
/// Marks the record for .NET serialization, which works on the internal fields declared below.
/// Renaming or retyping one of them therefore changes the serialized shape.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class AasxPackageSummary : global::System.IEquatable<global::Melronor.Aas.AasxPackageSummary>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Aas.AasxPackageSummary>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// Backing value of AasxSha256 and the first key tested by CompareTo and Equals. Both use
    /// ordinal string rules, so "AB" and "ab" count as different hashes.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string packageSha256;

    /// <summary>
    /// Plain int with no range check, so a negative value or a size above int.MaxValue cannot come
    /// from this type's own logic. It stores whatever the caller passed.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int byteCount;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string projectTitle;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string projectGuid;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string shellIdentifier;

    /// <summary>
    /// Backing value of SourceSha256. It is stored as given and is never validated here.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string sourceDigest;

    /// <summary>
    /// Backing value of TwinBindingSha256. Like the other digests, it is an opaque string to this
    /// type.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string twinDigest;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string sealHash;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string targetProfileName;

    /// <summary>
    /// Backing value of EntryCount. The constructor accepts zero or negative numbers unchanged.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int entryTotal;

    /// <summary>
    /// The Field index gives this property's position in the record, 0 through 9 in
    /// constructor-parameter order. F# reflection and the %+A printer list fields in this order, so
    /// a new field needs the next index and a matching constructor slot.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string AasxSha256
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return packageSha256;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int Bytes
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return byteCount;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string ProjectName
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return projectTitle;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string ProjectUid
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return projectGuid;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string ShellId
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return shellIdentifier;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public string SourceSha256
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return sourceDigest;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string TwinBindingSha256
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return twinDigest;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public string SealDigest
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return sealHash;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public string TargetProfile
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return targetProfileName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public int EntryCount
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return entryTotal;
        }
    }

    /// <summary>
    /// Keeps all fields and properties of this type when the assembly is trimmed, so
    /// reflection-based printing and serialization still find them. The constructor copies each
    /// argument straight into its field, with no null, empty or range checks.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Aas.AasxPackageSummary))]
    public AasxPackageSummary(string aasxSha256, int bytes, string projectName, string projectUid, string shellId, string sourceSha256, string twinBindingSha256, string sealDigest, string targetProfile, int entryCount)
    {
            // Assignment order does not matter; every field is set exactly once before the object
            // is visible to callers.
            this.packageSha256 = aasxSha256;
            this.byteCount = bytes;
            this.projectTitle = projectName;
            this.projectGuid = projectUid;
            this.shellIdentifier = shellId;
            this.sourceDigest = sourceSha256;
            this.twinDigest = twinBindingSha256;
            this.sealHash = sealDigest;
            this.targetProfileName = targetProfile;
            this.entryTotal = entryCount;
    }

    public override string ToString()
    {
        // Formats through F# sprintf with the %+A structured format, so the text is produced from
        // the record's fields by the F# printer rather than by hand-written code here.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasxPackageSummary, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasxPackageSummary, string>, Unit, string, string, global::Melronor.Aas.AasxPackageSummary>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders summaries by package hash, then by whatever
    /// AasSharedData.CompareAasxPackageSummaryFull decides for equal hashes. A null argument sorts
    /// before any instance.
    /// </summary>
    public int CompareTo(global::Melronor.Aas.AasxPackageSummary obj)
    {
        // The else branch covers a null receiver. It returns 0 against null and -1 against an
        // instance.
        if (this != null)
        {
            if (obj != null)
            {
                { int num1;
                    // CompareOrdinal compares UTF-16 code units one by one. For example, "a1"
                    // against "b2" is negative because 'a' comes before 'b'. The result can be any
                    // magnitude, so callers must test only its sign. A null hash sorts before any
                    // non-null hash.
                    num1 = string.CompareOrdinal(this.packageSha256, obj.packageSha256);
                    if (num1 < 0)
                    {
                        return num1;
                    }
                    else if (num1 > 0)
                    {
                        return num1;
                    }
                    else
                    {
                        // Only reached when both hashes are ordinally equal. Ties are then settled
                        // by the shared helper, with no comparer passed.
                        return global::AasRepositoryHelpers.AasSharedData.CompareAasxPackageSummaryFull(this, obj, null);
                    }
                }
            }
            else
            {
                // A non-null instance always ranks above a null argument.
                return 1;
            }
        }
        else
        {
            if (obj != null)
            {
                return -1;
            }
            else
            {
                // Two nulls compare as equal.
                return 0;
            }
        }
    }

    public int CompareTo(object obj)
    {
        // Uses a direct cast, so an object of another type throws InvalidCastException, while null
        // casts cleanly and takes the null branch of CompareTo.
        return this.CompareTo((global::Melronor.Aas.AasxPackageSummary)obj);
    }

    /// <summary>
    /// Structural comparison entry point. The comp argument is not forwarded; ordering here is the
    /// same whatever comparer the caller supplies.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        // Unlike the typed overload, a foreign type fails here with InvalidCastException before
        // any comparison is made.
        global::Melronor.Aas.AasxPackageSummary obj2 = (global::Melronor.Aas.AasxPackageSummary)obj;
        if (this != null)
        {
            if ((global::Melronor.Aas.AasxPackageSummary)obj != null)
            {
                { int num2;
                    // Same ordinal first-key test as the typed CompareTo.
                    num2 = string.CompareOrdinal(this.packageSha256, obj2.packageSha256);
                    if (num2 < 0)
                    {
                        // A negative result is final; the helper is not consulted.
                        return num2;
                    }
                    else
                    {
                        // Both the zero and the positive case go to the helper, together with
                        // num2, so the helper receives the first-key result and produces the final
                        // answer.
                        return global::AasRepositoryHelpers.AasSharedData.CompareAasxPackageSummaryFrom(this, obj2, num2, null);
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if ((global::Melronor.Aas.AasxPackageSummary)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Hashing is delegated to AasSharedData.HashAasxPackageSummary with a null comparer, so comp
    /// does not affect the value. For Equals to keep working in hashed collections, that helper
    /// must give equal hashes for any two summaries the equality helpers call equal.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            return global::AasRepositoryHelpers.AasSharedData.HashAasxPackageSummary(this, null);
        }
        else
        {
            // A null receiver hashes to 0.
            return 0;
        }
    }

    public sealed override int GetHashCode()
    {
        // The parameterless override routes through the structural overload with F#'s generic
        // equality comparer. Since that overload ignores its comparer, both give the same number.
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality. It rejects early on differing package hashes before calling the shared
    /// helper for the remaining fields.
    /// </summary>
    public bool Equals(global::Melronor.Aas.AasxPackageSummary obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // The static string.Equals is ordinal and null-safe: two null hashes count as
                // equal, and null against a value does not.
                if (string.Equals(this.packageSha256, obj.packageSha256))
                {
                    return global::AasRepositoryHelpers.AasSharedData.AasxPackageSummaryEquals(this, obj, null);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A null receiver equals only a null argument.
            return !(obj != null);
        }
    }

    public bool Equals(global::System.Object obj, global::System.Collections.IEqualityComparer comp)
    {
        // An "as" cast, so null or an object of another type simply yields false instead of
        // throwing.
        global::Melronor.Aas.AasxPackageSummary source1 = obj as global::Melronor.Aas.AasxPackageSummary;
        if (source1 != null)
        {
            return this.Equals(source1, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Typed equality skips the package-hash pre-check and goes straight to the full helper. It and
    /// the structural overload above must agree for the same pair, or dictionaries and F# equality
    /// would disagree.
    /// </summary>
    public bool Equals(global::Melronor.Aas.AasxPackageSummary obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return global::AasRepositoryHelpers.AasSharedData.AasxPackageSummaryEqualsFull(this, obj, null);
            }
            else
            {
                return false;
            }
        }
        else
        {
            // Same rule as above: null equals only null.
            return !(obj != null);
        }
    }

    public sealed override bool Equals(object obj)
    {
        // Non-summary objects and null return false here, so Equals(object) never throws on a type
        // mismatch.
        global::Melronor.Aas.AasxPackageSummary source1 = obj as global::Melronor.Aas.AasxPackageSummary;
        if (source1 != null)
        {
            return this.Equals(source1);
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// Carries the outcome of ingesting one package. It supports equality and hashing but not ordering,
/// so it cannot be sorted by its own comparison.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class AasxIngestResult : global::System.IEquatable<global::Melronor.Aas.AasxIngestResult>, global::System.Collections.IStructuralEquatable
{
    /// <summary>
    /// Backing value of TxId. It is the first field compared by both Equals overloads and the last
    /// one mixed into the hash.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string transactionKey;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string packageHash;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string shellKey;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string stagingLocation;

    /// <summary>
    /// Backing value of Status. Free text, compared ordinally and case-sensitively.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string statusText;

    /// <summary>
    /// Backing value of ColdStorePersisted. In the hash it contributes 1 for true and 0 for false.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool coldStoreFlag;

    /// <summary>
    /// Compared and hashed through its own Equals and GetHashCode methods. Unlike the string
    /// fields, it gets no null check here before those calls.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Melronor.Aas.AasShellDoc primaryShellDoc;

    /// <summary>
    /// Immutable F# list; equality compares elements pairwise in order, so the same shells in a
    /// different order make two results unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.AasShellDoc> childShellList;

    /// <summary>
    /// Same order-sensitive, element-wise comparison as the child shell list.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.AasSubmodelDoc> submodelList;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int entryTotalCount;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int byteSize;

    /// <summary>
    /// Field indexes 0 through 10 follow the constructor's parameter order and drive F# reflection
    /// and %+A printing of this record.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string TxId
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return transactionKey;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string AasxSha256
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return packageHash;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string ShellId
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return shellKey;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string StagingPath
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return stagingLocation;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string Status
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return statusText;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public bool ColdStorePersisted
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return coldStoreFlag;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public global::Melronor.Aas.AasShellDoc PrimaryShell
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return primaryShellDoc;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.AasShellDoc> ChildShells
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return childShellList;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.AasSubmodelDoc> Submodels
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return submodelList;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public int EntryCount
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return entryTotalCount;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public int Bytes
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return byteSize;
        }
    }

    /// <summary>
    /// Keeps members reachable for reflection after trimming. The constructor stores every argument
    /// as given, including null strings, lists or documents and any int values.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Aas.AasxIngestResult))]
    public AasxIngestResult(string txId, string aasxSha256, string shellId, string stagingPath, string status, bool coldStorePersisted, global::Melronor.Aas.AasShellDoc primaryShell, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.AasShellDoc> childShells, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.AasSubmodelDoc> submodels, int entryCount, int bytes)
    {
            this.transactionKey = txId;
            this.packageHash = aasxSha256;
            this.shellKey = shellId;
            this.stagingLocation = stagingPath;
            this.statusText = status;
            this.coldStoreFlag = coldStorePersisted;
            this.primaryShellDoc = primaryShell;
            this.childShellList = childShells;
            this.submodelList = submodels;
            this.entryTotalCount = entryCount;
            this.byteSize = bytes;
    }

    public override string ToString()
    {
        // Text comes from the F# %+A printer, so nested shell and submodel documents are printed
        // recursively inside the result.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasxIngestResult, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasxIngestResult, string>, Unit, string, string, global::Melronor.Aas.AasxIngestResult>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Folds every field into one int, starting from 0 and processing fields in reverse declaration
    /// order: byteSize first, transactionKey last. Reordering these lines changes every hash value.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            var structuralHashCode = 0;
            // Each step shifts the running value left 6 and right 2, adds the field's hash, then
            // adds the constant. With byteSize = 100 the first step gives 0 + 100 + (-1640531527)
            // = -1640531427. The right shift of an int keeps the sign, and in the default
            // unchecked context the additions and left shift wrap instead of throwing.
            structuralHashCode = -1640531527 + (this.byteSize + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (this.entryTotalCount + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            // List hashes are computed with the supplied comparer, so comp does affect this type's
            // hash, unlike the summary's.
            structuralHashCode = -1640531527 + (this.submodelList.GetHashCode(comp) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (this.childShellList.GetHashCode(comp) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (this.primaryShellDoc.GetHashCode(comp) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + ((this.coldStoreFlag ? 1 : 0) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            // A null string contributes 0, so a null status and an empty one can still differ only
            // through string.GetHashCode of the empty string.
            structuralHashCode = -1640531527 + (((object)this.statusText != null ? ((object)this.statusText).GetHashCode() : 0) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (((object)this.stagingLocation != null ? ((object)this.stagingLocation).GetHashCode() : 0) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (((object)this.shellKey != null ? ((object)this.shellKey).GetHashCode() : 0) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (((object)this.packageHash != null ? ((object)this.packageHash).GetHashCode() : 0) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            structuralHashCode = -1640531527 + (((object)this.transactionKey != null ? ((object)this.transactionKey).GetHashCode() : 0) + ((structuralHashCode << 6) + (structuralHashCode >> 2)));
            // Equal results always produce equal values here, because every field compared by
            // Equals is also mixed in.
            return structuralHashCode;
        }
        else
        {
            return 0;
        }
    }

    public sealed override int GetHashCode()
    {
        // Default hashing uses F#'s generic equality comparer for the nested lists and documents.
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality. It compares strings first, then the flag, the primary document, both
    /// lists and finally the two counts, stopping at the first difference.
    /// </summary>
    public bool Equals(global::Melronor.Aas.AasxIngestResult obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Ordinal, null-safe string comparison: two nulls are equal.
                if (string.Equals(this.transactionKey, obj.transactionKey))
                {
                    if (string.Equals(this.packageHash, obj.packageHash))
                    {
                        if (string.Equals(this.shellKey, obj.shellKey))
                        {
                            if (string.Equals(this.stagingLocation, obj.stagingLocation))
                            {
                                if (string.Equals(this.statusText, obj.statusText))
                                {
                                    if (this.coldStoreFlag == obj.coldStoreFlag)
                                    {
                                        // The comparer is passed down into the primary shell
                                        // document's own equality.
                                        if (this.primaryShellDoc.Equals(obj.primaryShellDoc, comp))
                                        {
                                            // Lists are compared as objects with the comparer,
                                            // which checks length and each element pair in order.
                                            if (this.childShellList.Equals((object)obj.childShellList, comp))
                                            {
                                                if (this.submodelList.Equals((object)obj.submodelList, comp))
                                                {
                                                    if (this.entryTotalCount == obj.entryTotalCount)
                                                    {
                                                        // The last field decides the result once everything
                                                        // before it matched.
                                                        return this.byteSize == obj.byteSize;
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A null receiver equals only null.
            return !(obj != null);
        }
    }

    public bool Equals(global::System.Object obj, global::System.Collections.IEqualityComparer comp)
    {
        // A mismatched type or null gives false rather than an exception.
        global::Melronor.Aas.AasxIngestResult source1 = obj as global::Melronor.Aas.AasxIngestResult;
        if (source1 != null)
        {
            return this.Equals(source1, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same field order as the structural overload, but the nested document and lists use F#
    /// default equality instead of a caller-supplied comparer.
    /// </summary>
    public bool Equals(global::Melronor.Aas.AasxIngestResult obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.transactionKey, obj.transactionKey))
                {
                    if (string.Equals(this.packageHash, obj.packageHash))
                    {
                        if (string.Equals(this.shellKey, obj.shellKey))
                        {
                            if (string.Equals(this.stagingLocation, obj.stagingLocation))
                            {
                                if (string.Equals(this.statusText, obj.statusText))
                                {
                                    if (this.coldStoreFlag == obj.coldStoreFlag)
                                    {
                                        // Uses the document's typed Equals rather than the
                                        // comparer-taking form.
                                        if (this.primaryShellDoc.Equals(obj.primaryShellDoc))
                                        {
                                            // GenericEqualityERIntrinsic is F#'s
                                            // equivalence-relation form of generic equality,
                                            // applied element by element to the list.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasShellDoc>>(this.childShellList, obj.childShellList))
                                            {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasSubmodelDoc>>(this.submodelList, obj.submodelList))
                                                {
                                                    if (this.entryTotalCount == obj.entryTotalCount)
                                                    {
                                                        return this.byteSize == obj.byteSize;
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // Null receiver rule as above.
            return !(obj != null);
        }
    }

    public sealed override bool Equals(object obj)
    {
        // Only another AasxIngestResult can compare equal; anything else, including null, returns
        // false.
        global::Melronor.Aas.AasxIngestResult source1 = obj as global::Melronor.Aas.AasxIngestResult;
        if (source1 != null)
        {
            return this.Equals(source1);
        }
        else
        {
            return false;
        }
    }
}
