/*
 * Defines three immutable F# record types that carry tag-audit results. ArcI3Violation names one
 * tag at one address in one vendor file. ArcI3FileAudit holds a vendor, a file name and three tag
 * counts for that file. ArcI3Receipt bundles a schema string, an invariant string, two tag totals,
 * two lists of tag names, the file audits and the violations. Each type takes every value through
 * one constructor and exposes it through read-only properties, with structural equality, ordering
 * and hashing over its fields in declaration order. ArcI3FileAudit hands ordering after the vendor
 * name to ReceiptComparers, and ArcI3Receipt uses that class for ordering, hashing and
 * comparer-based equality.
 */
using System;
using System.Collections;
using System.Diagnostics;
using AlarmExport;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

/// <summary>
/// Holds one flagged tag: the vendor, file, tag name and address it came from. CompilationMapping
/// marks the class as an F# record, so F# reflection and the %A printer treat it as one. Nothing
/// changes after construction, and null strings are accepted and handled by every member below.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ArcI3Violation : IEquatable<ArcI3Violation>, IStructuralEquatable, IComparable<ArcI3Violation>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Backing fields are hidden from the debugger view, which then shows only the public
    /// properties that return them unchanged.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ViolationVendorName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ViolationFileName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ViolationTagName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ViolationAddress;

    /// <summary>
    /// There are no setters, so a violation keeps the constructor's values for its whole life.
    /// </summary>
    public string Vendor
    {
        [DebuggerNonUserCode]
        get
        {
            return ViolationVendorName;
        }
    }

    public string FileName
    {
        [DebuggerNonUserCode]
        get
        {
            return ViolationFileName;
        }
    }

    public string TagName
    {
        [DebuggerNonUserCode]
        get
        {
            return ViolationTagName;
        }
    }

    public string Address
    {
        [DebuggerNonUserCode]
        get
        {
            return ViolationAddress;
        }
    }

    /// <summary>
    /// DynamicDependency keeps every field and property of this type whenever trimming keeps the
    /// constructor, so reflection-based readers such as the %+A printer in ToString still find
    /// them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArcI3Violation))]
    public ArcI3Violation(string vendor, string fileName, string tagName, string address)
    {
        // Stores the arguments as given, with no null, empty or format checks. A null or empty tag
        // name is kept and later compared and hashed like any other value.
        this.ViolationVendorName = vendor;
        this.ViolationFileName = fileName;
        this.ViolationTagName = tagName;
        this.ViolationAddress = address;
    }

    /// <summary>
    /// Builds the text through F#'s printf with the %+A format, which prints the record
    /// structurally, field by field. The layout is F#'s structured-print style, not a format
    /// defined here.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ArcI3Violation, string>, Unit, string, string, ArcI3Violation>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders violations by vendor, then file name, then tag name, then address, each compared with
    /// string.CompareOrdinal. This makes the order case-sensitive and based on UTF-16 code units:
    /// "Zeta" sorts before "alpha" because 'Z' (90) is below 'a' (97). The first field that differs
    /// decides, so callers should test only the sign of the result.
    /// </summary>
    public int CompareTo(ArcI3Violation obj)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                int num = 0;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                // Under CompareOrdinal a null string sorts before any non-null string, so a
                // violation with a null vendor comes first.
                num = string.CompareOrdinal(ViolationVendorName, obj.ViolationVendorName);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                genericComparer = LanguagePrimitives.GenericComparer;
                int num2 = string.CompareOrdinal(ViolationFileName, obj.ViolationFileName);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                genericComparer = LanguagePrimitives.GenericComparer;
                int num3 = string.CompareOrdinal(ViolationTagName, obj.ViolationTagName);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                genericComparer = LanguagePrimitives.GenericComparer;
                // Address is the last tie-breaker. Zero here means all four strings match
                // ordinally, which is exactly when Equals returns true.
                return string.CompareOrdinal(ViolationAddress, obj.ViolationAddress);
            }
            // A null argument sorts before this instance, so nulls end up first in a sorted list.
            return 1;
        }
        if ((object)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Non-generic IComparable path. A null obj casts to null and yields 1, but an object of
    /// another type makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((ArcI3Violation)obj);
    }

    /// <summary>
    /// Structural comparison, as used by F# compare on containers. It repeats the same four-field
    /// ordinal order as the typed CompareTo, so both paths rank violations identically.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        ArcI3Violation arcI3Violation = (ArcI3Violation)obj;
        if ((object)this != null)
        {
            if ((ArcI3Violation)obj != null)
            {
                int num = string.CompareOrdinal(ViolationVendorName, arcI3Violation.ViolationVendorName);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(ViolationFileName, arcI3Violation.ViolationFileName);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(ViolationTagName, arcI3Violation.ViolationTagName);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                return string.CompareOrdinal(ViolationAddress, arcI3Violation.ViolationAddress);
            }
            return 1;
        }
        if ((ArcI3Violation)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Folds the four string hashes from Address back to Vendor. Each step adds the field's hash to
    /// the running value shifted left by 6 plus the running value shifted right by 2, then adds a
    /// fixed constant. A null field counts as 0; with Address null, the first step gives
    /// -1640531527. Sums wrap in the default unchecked context. String hashes in .NET differ
    /// between processes, so the result is only comparable within one run.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            int hashCodeQuick = 0;
            hashCodeQuick = -1640531527 + ((ViolationAddress?.GetHashCode() ?? 0) + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            hashCodeQuick = -1640531527 + ((ViolationTagName?.GetHashCode() ?? 0) + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            hashCodeQuick = -1640531527 + ((ViolationFileName?.GetHashCode() ?? 0) + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            return -1640531527 + ((ViolationVendorName?.GetHashCode() ?? 0) + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
        }
        return 0;
    }

    /// <summary>
    /// Routes through the structural overload with F#'s generic equality comparer, so both hash
    /// paths give the same value and dictionaries and F# sets stay consistent with Equals.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two violations are equal only when all four strings match under string.Equals, which is
    /// ordinal and case-sensitive, so "Tag1" and "tag1" differ. Checks stop at the first mismatch.
    /// </summary>
    public bool Equals(ArcI3Violation obj, IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                if (string.Equals(ViolationVendorName, obj.ViolationVendorName))
                {
                    if (string.Equals(ViolationFileName, obj.ViolationFileName))
                    {
                        if (string.Equals(ViolationTagName, obj.ViolationTagName))
                        {
                            return string.Equals(ViolationAddress, obj.ViolationAddress);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return (object)obj == null;
    }

    /// <summary>
    /// Anything that is not an ArcI3Violation, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is ArcI3Violation obj2)
        {
            return Equals(obj2, comp);
        }
        return false;
    }

    /// <summary>
    /// IEquatable path, with the same field-by-field rule as the structural overload.
    /// </summary>
    public bool Equals(ArcI3Violation obj)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                if (string.Equals(ViolationVendorName, obj.ViolationVendorName))
                {
                    if (string.Equals(ViolationFileName, obj.ViolationFileName))
                    {
                        if (string.Equals(ViolationTagName, obj.ViolationTagName))
                        {
                            return string.Equals(ViolationAddress, obj.ViolationAddress);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return (object)obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is ArcI3Violation obj2)
        {
            return Equals(obj2);
        }
        return false;
    }
}

/// <summary>
/// Holds a per-file tally: vendor, file name and three tag counts. Nothing ties Writable plus
/// ReadOnly to Tags or requires any count to be non-negative, so code reading these values cannot
/// rely on either.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ArcI3FileAudit : IEquatable<ArcI3FileAudit>, IStructuralEquatable, IComparable<ArcI3FileAudit>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Hidden backing fields; the properties below return them unchanged.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string AuditVendorName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string AuditFileName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int AuditTagCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int AuditWritableCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int AuditReadOnlyCount;

    public string Vendor
    {
        [DebuggerNonUserCode]
        get
        {
            return AuditVendorName;
        }
    }

    public string FileName
    {
        [DebuggerNonUserCode]
        get
        {
            return AuditFileName;
        }
    }

    public int Tags
    {
        [DebuggerNonUserCode]
        get
        {
            return AuditTagCount;
        }
    }

    public int Writable
    {
        [DebuggerNonUserCode]
        get
        {
            return AuditWritableCount;
        }
    }

    public int ReadOnly
    {
        [DebuggerNonUserCode]
        get
        {
            return AuditReadOnlyCount;
        }
    }

    /// <summary>
    /// Applies the same trimming guard as the violation record, keeping fields and properties
    /// reachable for reflection.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArcI3FileAudit))]
    public ArcI3FileAudit(string vendor, string fileName, int tags, int writable, int readOnly)
    {
        // Takes every value as given; null names and negative counts are both accepted.
        this.AuditVendorName = vendor;
        this.AuditFileName = fileName;
        this.AuditTagCount = tags;
        this.AuditWritableCount = writable;
        this.AuditReadOnlyCount = readOnly;
    }

    /// <summary>
    /// Uses the same %+A structured printing as the violation record.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ArcI3FileAudit, string>, Unit, string, string, ArcI3FileAudit>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares vendor names ordinally first and returns at once when this vendor sorts lower.
    /// Otherwise the zero or positive result is passed, with both records, to
    /// ReceiptComparers.CompareFileAudits, whose result is returned as the final order.
    /// </summary>
    public int CompareTo(ArcI3FileAudit obj)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                int num = 0;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                num = string.CompareOrdinal(AuditVendorName, obj.AuditVendorName);
                if (num < 0)
                {
                    return num;
                }
                return ReceiptComparers.CompareFileAudits(this, obj, num, null);
            }
            return 1;
        }
        if ((object)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// A null obj yields 1; an object of another type makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((ArcI3FileAudit)obj);
    }

    /// <summary>
    /// Structural path. It makes the same vendor check, then returns the result of
    /// ReceiptComparers.CompareFileAuditsReordered, a different helper from the one the typed
    /// CompareTo uses. Any change to ordering has to keep both helpers consistent for the two paths
    /// to rank audits alike.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        ArcI3FileAudit obj2 = (ArcI3FileAudit)obj;
        if ((object)this != null)
        {
            if ((ArcI3FileAudit)obj != null)
            {
                int num = string.CompareOrdinal(AuditVendorName, obj2.AuditVendorName);
                if (num < 0)
                {
                    return num;
                }
                return ReceiptComparers.CompareFileAuditsReordered(this, obj2, num, null);
            }
            return 1;
        }
        if ((ArcI3FileAudit)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Uses the same fold as the violation hash, running from ReadOnly back to Vendor. Each count
    /// enters as its own int value, so with ReadOnly equal to 0 the first step gives -1640531527.
    /// Null names count as 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            int hashCodeQuick = 0;
            hashCodeQuick = -1640531527 + (AuditReadOnlyCount + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            hashCodeQuick = -1640531527 + (AuditWritableCount + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            hashCodeQuick = -1640531527 + (AuditTagCount + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            hashCodeQuick = -1640531527 + ((AuditFileName?.GetHashCode() ?? 0) + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
            return -1640531527 + ((AuditVendorName?.GetHashCode() ?? 0) + ((hashCodeQuick << 6) + (hashCodeQuick >> 2)));
        }
        return 0;
    }

    /// <summary>
    /// Passes F#'s generic equality comparer so both hash overloads agree.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two audits are equal only when both names match ordinally and all three counts are
    /// identical. The string checks run before the integer ones.
    /// </summary>
    public bool Equals(ArcI3FileAudit obj, IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                if (string.Equals(AuditVendorName, obj.AuditVendorName))
                {
                    if (string.Equals(AuditFileName, obj.AuditFileName))
                    {
                        if (AuditTagCount == obj.AuditTagCount)
                        {
                            if (AuditWritableCount == obj.AuditWritableCount)
                            {
                                return AuditReadOnlyCount == obj.AuditReadOnlyCount;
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
        return (object)obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is ArcI3FileAudit obj2)
        {
            return Equals(obj2, comp);
        }
        return false;
    }

    /// <summary>
    /// Applies the same rule as the structural overload above.
    /// </summary>
    public bool Equals(ArcI3FileAudit obj)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                if (string.Equals(AuditVendorName, obj.AuditVendorName))
                {
                    if (string.Equals(AuditFileName, obj.AuditFileName))
                    {
                        if (AuditTagCount == obj.AuditTagCount)
                        {
                            if (AuditWritableCount == obj.AuditWritableCount)
                            {
                                return AuditReadOnlyCount == obj.AuditReadOnlyCount;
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
        return (object)obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is ArcI3FileAudit obj2)
        {
            return Equals(obj2);
        }
        return false;
    }
}

/// <summary>
/// Holds the overall result: schema and invariant strings, the total tag count, the count of direct
/// physical output write tags, two lists of tag names, the per-file audits and the violations. The
/// lists are F# immutable lists, so a receipt cannot be altered through them after construction.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ArcI3Receipt : IEquatable<ArcI3Receipt>, IStructuralEquatable, IComparable<ArcI3Receipt>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Hidden backing fields behind the read-only properties below.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ReceiptSchema;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ReceiptInvariant;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ReceiptTotalTags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ReceiptDirectPhysicalOutputWriteTagCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<string> ReceiptWritableCommandMailboxTagList;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<string> ReceiptReadOnlyStatusAndLampTagList;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<ArcI3FileAudit> ReceiptFilesAuditedList;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<ArcI3Violation> ReceiptViolationList;

    public string Schema
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptSchema;
        }
    }

    public string Invariant
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptInvariant;
        }
    }

    public int TotalTags
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptTotalTags;
        }
    }

    public int DirectPhysicalOutputWriteTags
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptDirectPhysicalOutputWriteTagCount;
        }
    }

    /// <summary>
    /// Returns the stored list itself. F# lists cannot be modified, so callers can share it.
    /// </summary>
    public FSharpList<string> WritableCommandMailboxTags
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptWritableCommandMailboxTagList;
        }
    }

    public FSharpList<string> ReadOnlyStatusAndLampTags
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptReadOnlyStatusAndLampTagList;
        }
    }

    public FSharpList<ArcI3FileAudit> FilesAudited
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptFilesAuditedList;
        }
    }

    public FSharpList<ArcI3Violation> Violations
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptViolationList;
        }
    }

    /// <summary>
    /// Applies the same trimming guard as the other records, so reflection-based printing still
    /// sees every field.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArcI3Receipt))]
    public ArcI3Receipt(string schema, string invariant, int totalTags, int directPhysicalOutputWriteTags, FSharpList<string> writableCommandMailboxTags, FSharpList<string> readOnlyStatusAndLampTags, FSharpList<ArcI3FileAudit> filesAudited, FSharpList<ArcI3Violation> violations)
    {
        // Nothing ties TotalTags or DirectPhysicalOutputWriteTags to the list lengths. Every
        // value, including a null list, is stored as given.
        this.ReceiptSchema = schema;
        this.ReceiptInvariant = invariant;
        this.ReceiptTotalTags = totalTags;
        this.ReceiptDirectPhysicalOutputWriteTagCount = directPhysicalOutputWriteTags;
        this.ReceiptWritableCommandMailboxTagList = writableCommandMailboxTags;
        this.ReceiptReadOnlyStatusAndLampTagList = readOnlyStatusAndLampTags;
        this.ReceiptFilesAuditedList = filesAudited;
        this.ReceiptViolationList = violations;
    }

    /// <summary>
    /// Prints the whole receipt, nested audits and violations included, through %+A. F#'s printer
    /// may shorten very long lists, so this text is not a guaranteed full dump.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ArcI3Receipt, string>, Unit, string, string, ArcI3Receipt>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Non-null pairs are ranked entirely by ReceiptComparers.CompareReceipts. Only the null cases
    /// are decided here, with a null argument sorting first.
    /// </summary>
    public int CompareTo(ArcI3Receipt obj)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                return ReceiptComparers.CompareReceipts(this, obj, null);
            }
            return 1;
        }
        if ((object)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Casts first, so null yields 1 and an object of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((ArcI3Receipt)obj);
    }

    /// <summary>
    /// Unlike the typed CompareTo, this overload does not test obj for null before delegating.
    /// ReceiptComparers.CompareReceiptToObject receives the comparer, this instance, obj as an
    /// object and obj cast to ArcI3Receipt.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        ArcI3Receipt obj2 = (ArcI3Receipt)obj;
        if ((object)this != null)
        {
            return ReceiptComparers.CompareReceiptToObject(comp, this, obj, obj2, null);
        }
        if ((ArcI3Receipt)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// The hash comes from ReceiptComparers.GetReceiptHashCode, using the supplied comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            return ReceiptComparers.GetReceiptHashCode(comp, this, null);
        }
        return 0;
    }

    /// <summary>
    /// Passes F#'s generic equality comparer so the parameterless hash matches the structural one
    /// under that comparer.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A schema mismatch, compared ordinally, returns false without calling the helper. Otherwise
    /// ReceiptComparers.ReceiptsEqual decides, using the given comparer.
    /// </summary>
    public bool Equals(ArcI3Receipt obj, IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                if (string.Equals(ReceiptSchema, obj.ReceiptSchema))
                {
                    return ReceiptComparers.ReceiptsEqual(this, obj, comp, null);
                }
                return false;
            }
            return false;
        }
        return (object)obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is ArcI3Receipt obj2)
        {
            return Equals(obj2, comp);
        }
        return false;
    }

    /// <summary>
    /// Typed path. It compares all eight fields in declaration order: the two strings ordinally,
    /// then the two counts, then the four lists. It stops at the first difference.
    /// </summary>
    public bool Equals(ArcI3Receipt obj)
    {
        if ((object)this != null)
        {
            if ((object)obj != null)
            {
                if (string.Equals(ReceiptSchema, obj.ReceiptSchema))
                {
                    if (string.Equals(ReceiptInvariant, obj.ReceiptInvariant))
                    {
                        if (ReceiptTotalTags == obj.ReceiptTotalTags)
                        {
                            if (ReceiptDirectPhysicalOutputWriteTagCount == obj.ReceiptDirectPhysicalOutputWriteTagCount)
                            {
                                // F# generic equality walks each list pair element by element in
                                // order, using each element's structural equality. The same tag
                                // names in a different order therefore make two receipts unequal,
                                // and nested audits and violations are compared by field rather
                                // than by reference.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ReceiptWritableCommandMailboxTagList, obj.ReceiptWritableCommandMailboxTagList))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ReceiptReadOnlyStatusAndLampTagList, obj.ReceiptReadOnlyStatusAndLampTagList))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ReceiptFilesAuditedList, obj.ReceiptFilesAuditedList))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ReceiptViolationList, obj.ReceiptViolationList);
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
                return false;
            }
            return false;
        }
        return (object)obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        // Null or an object of another type is unequal.
        if (obj is ArcI3Receipt obj2)
        {
            return Equals(obj2);
        }
        return false;
    }
}
