/*
 * Defines two immutable, F#-style record types for the export layer. ExportDiagnostic holds an
 * error code, an HTTP status, a family, a target and a message. Minted4IdRow holds a unit id, a
 * work-qualified id, an optional asset id, an asset kind and two address lists. Each type takes
 * its values only through its constructor, exposes them as read-only properties, and implements
 * structural equality, hashing and ordering. Minted4IdRow orders rows by unit id first and hands
 * ties to ExportComparison, while ExportDiagnostic hands its whole ordering to ExportComparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using AddressParsing;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions;

/// <summary>
/// An immutable diagnostic record whose five fields are set once by the constructor, and which
/// compares equal to another instance only when all five fields match.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public sealed class ExportDiagnostic : IEquatable<ExportDiagnostic>, IComparable<ExportDiagnostic>, IComparable, IStructuralEquatable, IStructuralComparable {
    /// <summary>
    /// These backing fields are hidden from the debugger so that it shows the public properties
    /// instead. Each property only returns its field.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string errorCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int httpStatusCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string familyName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string targetName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string messageText;

    /// <summary>
    /// The Field indices 0 to 4 record declaration order, which F# reflection and the "%+A"
    /// formatting use to list fields and to match them to constructor arguments.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    public string Code => this.errorCode;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    [DebuggerNonUserCode]
    public int HttpStatus => this.httpStatusCode;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    public string Family => this.familyName;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    [DebuggerNonUserCode]
    public string Target => this.targetName;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    [DebuggerNonUserCode]
    public string Message => this.messageText;

    /// <summary>
    /// DynamicDependency tells the trimmer to keep every field and property of this type, so
    /// reflection-based printing still finds them after trimming.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExportDiagnostic))]
    public ExportDiagnostic(string code, int httpStatus, string family, string target, string message) {
        this.errorCode = code;
        this.httpStatusCode = httpStatus;
        this.familyName = family;
        this.targetName = target;
        this.messageText = message;
    }

    /// <summary>
    /// Uses F# structured "%+A" formatting, so the text lists the record's fields instead of just
    /// the type name.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExportDiagnostic, string>, Unit, string, string, ExportDiagnostic>("%+A")).Invoke(this);

    /// <summary>
    /// A null argument sorts before this instance. Two non-null diagnostics are ordered entirely by
    /// ExportComparison.CompareDiagnosticsWithComparer.
    /// </summary>
    public int CompareTo(ExportDiagnostic obj) {
        return this == null ? (obj == null ? 0 : -1) : (obj == null ? 1 : ExportComparison.CompareDiagnosticsWithComparer(this, obj, null));
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type, while a null argument
    /// passes through and sorts before this instance.
    /// </summary>
    public int CompareTo(object obj) => this.CompareTo((ExportDiagnostic) obj);

    /// <summary>
    /// The cast runs before the null checks, so an argument of the wrong type throws instead of
    /// being ordered.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        ExportDiagnostic diagnostic = (ExportDiagnostic) obj;
        return (object) this == null ? (obj == null ? 0 : -1) : ((obj == null) ? 1 : ExportComparison.CompareDiagnostics(this, diagnostic, null));
    }

    /// <summary>
    /// Folds the fields into the hash in reverse declaration order, from message to code, with a
    /// null string adding 0. For example, the first step starts from hash 0, so both shift terms
    /// are 0 and the result is -1640531527 plus the message's hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        if ((object) this == null) return 0;
        int hash = 0;
        hash = -1640531527 + (((object) this.messageText == null ? 0 : this.messageText.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object) this.targetName == null ? 0 : this.targetName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object) this.familyName == null ? 0 : this.familyName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (this.httpStatusCode + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object) this.errorCode == null ? 0 : this.errorCode.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Because this hash and Equals both use all five fields, equal diagnostics always produce
    /// equal hashes.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(ExportDiagnostic obj, IEqualityComparer comp) {
        // The same reference is equal at once and null is unequal. Otherwise the strings are
        // compared ordinally and null-safely and the status exactly, stopping at the first
        // mismatch.
        return ((object) this != (object) obj) ? ((obj != null) && (string.Equals(this.errorCode, obj.errorCode) && ((this.httpStatusCode == obj.httpStatusCode) && (string.Equals(this.familyName, obj.familyName) && (string.Equals(this.targetName, obj.targetName) && string.Equals(this.messageText, obj.messageText)))))) : true;
    }

    public bool Equals(object obj, IEqualityComparer comp) {
        // A null or non-ExportDiagnostic argument yields false without reaching the typed
        // overload.
        return obj is ExportDiagnostic && this.Equals((ExportDiagnostic) obj, comp);
    }

    public bool Equals(ExportDiagnostic obj) {
        return ((object) this != (object) obj) ? ((obj != null) && (string.Equals(this.errorCode, obj.errorCode) && ((this.httpStatusCode == obj.httpStatusCode) && (string.Equals(this.familyName, obj.familyName) && (string.Equals(this.targetName, obj.targetName) && string.Equals(this.messageText, obj.messageText)))))) : true;
    }

    public sealed override bool Equals(object obj) {
        return obj is ExportDiagnostic && this.Equals((ExportDiagnostic) obj);
    }
}

/// <summary>
/// An immutable row that links a unit id and a work-qualified id to an optional asset id, an asset
/// kind and two F# lists of address strings.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public sealed class Minted4IdRow : IEquatable<Minted4IdRow>, IComparable<Minted4IdRow>, IComparable, IStructuralEquatable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string unitKey;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string workQualifiedKey;
    /// <summary>
    /// This is None when the row carries no asset id.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> assetIdOption;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string assetKindName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> inputAddressList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> outputAddressList;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    public string UnitId => this.unitKey;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    [DebuggerNonUserCode]
    public string WorkQualifiedId => this.workQualifiedKey;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    public FSharpOption<string> AssetIdOpt => this.assetIdOption;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    [DebuggerNonUserCode]
    public string AssetKind => this.assetKindName;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    [DebuggerNonUserCode]
    public FSharpList<string> DiAddresses => this.inputAddressList;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    [DebuggerNonUserCode]
    public FSharpList<string> DoAddresses => this.outputAddressList;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Minted4IdRow))]
    public Minted4IdRow(string unitId, string workQualifiedId, FSharpOption<string> assetIdOpt, string assetKind, FSharpList<string> diAddresses, FSharpList<string> doAddresses) {
        this.unitKey = unitId;
        this.workQualifiedKey = workQualifiedId;
        this.assetIdOption = assetIdOpt;
        this.assetKindName = assetKind;
        this.inputAddressList = diAddresses;
        this.outputAddressList = doAddresses;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Minted4IdRow, string>, Unit, string, string, Minted4IdRow>("%+A")).Invoke(this);

    /// <summary>
    /// Rows are ordered by an ordinal comparison of unit ids first. For example, "A1" against "B0"
    /// is decided at the first character and the helper never runs, while equal unit ids fall
    /// through to ExportComparison.CompareMinted4IdRowsWithComparer.
    /// </summary>
    public int CompareTo(Minted4IdRow obj) {
        if (this == null) return obj == null ? 0 : -1;
        if (obj == null) return 1;
        int num = string.CompareOrdinal(this.unitKey, obj.unitKey);
        return num < 0 ? num : (num > 0 ? num : ExportComparison.CompareMinted4IdRowsWithComparer(this, obj, null));
    }

    public int CompareTo(object obj) => this.CompareTo((Minted4IdRow) obj);

    public int CompareTo(object obj, IComparer comp) {
        Minted4IdRow minted4IdRow = (Minted4IdRow) obj;
        if (this == null) return obj == null ? 0 : -1;
        if (obj == null) return 1;
        int num = string.CompareOrdinal(this.unitKey, minted4IdRow.unitKey);
        // This overload passes the caller's comparer on to ExportComparison.CompareMinted4IdRows
        // for the fields after the unit id.
        return num < 0 ? num : (num > 0 ? num : ExportComparison.CompareMinted4IdRows(comp, this, minted4IdRow, null));
    }

    /// <summary>
    /// Hashing is delegated entirely to ExportComparison.HashMinted4IdRow with the given comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : ExportComparison.HashMinted4IdRow(comp, this, null);

    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(Minted4IdRow obj, IEqualityComparer comp) {
        if ((object) this == (object) obj) return true;
        // The plain strings are compared ordinally, while the option and both lists go through the
        // supplied comparer. The lists are compared element by element, so order matters.
        return obj != null && string.Equals(this.unitKey, obj.unitKey) && string.Equals(this.workQualifiedKey, obj.workQualifiedKey) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.assetIdOption, obj.assetIdOption) && string.Equals(this.assetKindName, obj.assetKindName) && this.inputAddressList.Equals((object) obj.inputAddressList, comp) && this.outputAddressList.Equals((object) obj.outputAddressList, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp) => obj is Minted4IdRow minted4IdRow && this.Equals(minted4IdRow, comp);

    public bool Equals(Minted4IdRow obj) {
        if ((object) this == (object) obj) return true;
        // The option and lists use F# structural equality, so two distinct lists holding the same
        // strings in the same order count as equal.
        return obj != null && string.Equals(this.unitKey, obj.unitKey) && string.Equals(this.workQualifiedKey, obj.workQualifiedKey) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.assetIdOption, obj.assetIdOption) && string.Equals(this.assetKindName, obj.assetKindName) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.inputAddressList, obj.inputAddressList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.outputAddressList, obj.outputAddressList);
    }

    /// <summary>
    /// A null or foreign object gives false, and a Minted4IdRow argument is handled by the typed
    /// Equals.
    /// </summary>
    public sealed override bool Equals(object obj) => obj is Minted4IdRow minted4IdRow && this.Equals(minted4IdRow);
}
