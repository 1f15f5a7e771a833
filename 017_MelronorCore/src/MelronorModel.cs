/*
 * Defines two immutable records that describe the output and input specs of some parsed source,
 * with field-by-field value equality, ordering and hashing. Each record's constructor stores its
 * arguments as they are. CompareFields orders two records by comparing fields in declaration order
 * and stopping at the first difference. The hash mixes the same fields in reverse order. Equality
 * checks every field, with strings compared ordinally and option fields compared through F#
 * generic equality, so records that compare equal also hash equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

/// <summary>
/// Output spec record: a data type, an optional channel, a value expression, optional release and
/// safe values, and the raw text it was read from.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class AstOutputSpec : IEquatable<AstOutputSpec>, IComparable<AstOutputSpec>, IComparable, IStructuralEquatable, IStructuralComparable
{
    public string DataType { get; }
    /// <summary>
    /// FSharpOption None is represented as null, so these option properties may hold null, and the
    /// F# intrinsics below handle that case.
    /// </summary>
    public FSharpOption<string> ChannelOpt { get; }
    public string ValueExpr { get; }
    public FSharpOption<string> ReleaseValueOpt { get; }
    public FSharpOption<string> SafeValueOpt { get; }
    public string RawText { get; }

    /// <summary>
    /// DynamicDependency keeps this type's fields and properties from being trimmed, so
    /// reflection-based formatting such as ToString still sees them. No argument is validated, and
    /// null strings are stored as given.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AstOutputSpec))]
    public AstOutputSpec(string dataType, FSharpOption<string> channelOpt, string valueExpr, FSharpOption<string> releaseValueOpt, FSharpOption<string> safeValueOpt, string rawText)
    {
        this.DataType = dataType;
        this.ChannelOpt = channelOpt;
        this.ValueExpr = valueExpr;
        this.ReleaseValueOpt = releaseValueOpt;
        this.SafeValueOpt = safeValueOpt;
        this.RawText = rawText;
    }

    /// <summary>
    /// Formats with F# "%+A" structured printing, so the text shows every field value rather than
    /// the type name alone.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AstOutputSpec, string>, Unit, string, string, AstOutputSpec>("%+A")).Invoke(this);

    public int CompareTo(AstOutputSpec obj)
    {
        // Any instance sorts after null, which gives null a fixed place in sorted collections.
        if (obj == null)
            return 1;
        return CompareFields(obj, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// A null argument casts to null and returns 1. An object of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((AstOutputSpec)obj);

    /// <summary>
    /// Takes the caller's comparer for the option fields. String fields still use ordinal
    /// comparison whatever comparer is passed.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (AstOutputSpec)obj;
        if (other == null)
            return 1;
        return CompareFields(other, comp);
    }

    /// <summary>
    /// Compares fields in lexicographic order. For example, DataType "a" against "b" returns a
    /// negative value at once, and later fields are compared only while all earlier ones are equal.
    /// CompareOrdinal ranks a null string before any non-null one.
    /// </summary>
    private int CompareFields(AstOutputSpec other, IComparer comp)
    {
        int result = string.CompareOrdinal(this.DataType, other.DataType);
        if (result != 0)
            return result;
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.ChannelOpt, other.ChannelOpt);
        if (result != 0)
            return result;
        result = string.CompareOrdinal(this.ValueExpr, other.ValueExpr);
        if (result != 0)
            return result;
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.ReleaseValueOpt, other.ReleaseValueOpt);
        if (result != 0)
            return result;
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.SafeValueOpt, other.SafeValueOpt);
        if (result != 0)
            return result;
        return string.CompareOrdinal(this.RawText, other.RawText);
    }

    /// <summary>
    /// Each step adds a fixed constant, the next field's hash, and the previous hash shifted left
    /// by 6 and right by 2. Fields enter in reverse declaration order, from RawText back to
    /// DataType, and overflow wraps silently in the default unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // Worked step: hash starts at 0, so with RawText null this line yields exactly
        // -1640531527, and the shifts of that value feed the next line. String fields use
        // string.GetHashCode and ignore comp.
        hash = -1640531527 + ((this.RawText == null ? 0 : this.RawText.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.SafeValueOpt) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.ReleaseValueOpt) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.ValueExpr == null ? 0 : this.ValueExpr.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.ChannelOpt) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.DataType == null ? 0 : this.DataType.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Uses the F# generic equality comparer, so this hash agrees with the Equals overloads below.
    /// </summary>
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(AstOutputSpec obj, IEqualityComparer comp)
    {
        // An instance is never equal to null.
        if (obj == null)
            return false;
        // Short-circuits at the first differing field. Strings are compared ordinally, and only
        // the option fields go through comp.
        return string.Equals(this.DataType, obj.DataType)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.ChannelOpt, obj.ChannelOpt)
            && string.Equals(this.ValueExpr, obj.ValueExpr)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.ReleaseValueOpt, obj.ReleaseValueOpt)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.SafeValueOpt, obj.SafeValueOpt)
            && string.Equals(this.RawText, obj.RawText);
    }

    /// <summary>
    /// Any object that is not an AstOutputSpec, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => (obj is AstOutputSpec dst) ? Equals(dst, comp) : false;

    /// <summary>
    /// Same field checks as the comparer overload, but the option fields use F# default equality
    /// with no comparer argument.
    /// </summary>
    public bool Equals(AstOutputSpec obj)
    {
        if (obj == null)
            return false;
        return string.Equals(this.DataType, obj.DataType)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.ChannelOpt, obj.ChannelOpt)
            && string.Equals(this.ValueExpr, obj.ValueExpr)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.ReleaseValueOpt, obj.ReleaseValueOpt)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.SafeValueOpt, obj.SafeValueOpt)
            && string.Equals(this.RawText, obj.RawText);
    }

    public override bool Equals(object obj) => (obj is AstOutputSpec dst) ? Equals(dst) : false;
}

/// <summary>
/// Input spec record: a data type, an optional channel, a condition and the raw text it was read
/// from. It follows the same equality, ordering and hashing scheme as AstOutputSpec.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class AstInputSpec : IEquatable<AstInputSpec>, IComparable<AstInputSpec>, IComparable, IStructuralEquatable, IStructuralComparable
{
    public string DataType { get; }
    public FSharpOption<string> ChannelOpt { get; }
    /// <summary>
    /// Comparison, hashing and equality all call members on Condition directly, so a null Condition
    /// makes those calls throw NullReferenceException.
    /// </summary>
    public AstInputCondition Condition { get; }
    public string RawText { get; }

    /// <summary>
    /// Stores the arguments unchanged. The DynamicDependency attribute keeps the members visible to
    /// reflection-based formatting after trimming.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AstInputSpec))]
    public AstInputSpec(string dataType, FSharpOption<string> channelOpt, AstInputCondition condition, string rawText)
    {
        this.DataType = dataType;
        this.ChannelOpt = channelOpt;
        this.Condition = condition;
        this.RawText = rawText;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AstInputSpec, string>, Unit, string, string, AstInputSpec>("%+A")).Invoke(this);

    public int CompareTo(AstInputSpec obj)
    {
        if (obj == null)
            return 1;
        return CompareFields(obj, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// A null argument yields 1, and a non-AstInputSpec argument throws InvalidCastException at the
    /// cast.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((AstInputSpec)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (AstInputSpec)obj;
        if (other == null)
            return 1;
        return CompareFields(other, comp);
    }

    /// <summary>
    /// Orders by DataType, then ChannelOpt, then Condition, then RawText, returning the first
    /// non-zero result.
    /// </summary>
    private int CompareFields(AstInputSpec other, IComparer comp)
    {
        int result = string.CompareOrdinal(this.DataType, other.DataType);
        if (result != 0)
            return result;
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.ChannelOpt, other.ChannelOpt);
        if (result != 0)
            return result;
        // Delegates to the condition's own structural comparison and passes the same comparer
        // through.
        result = this.Condition.CompareTo((object)other.Condition, comp);
        if (result != 0)
            return result;
        return string.CompareOrdinal(this.RawText, other.RawText);
    }

    /// <summary>
    /// Mixes RawText, Condition, ChannelOpt and DataType in that order, using the same
    /// shift-and-add step as AstOutputSpec.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        hash = -1640531527 + ((this.RawText == null ? 0 : this.RawText.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        // Condition supplies its own hash through comp, which keeps the hash consistent with the
        // comparer-based Equals.
        hash = -1640531527 + (this.Condition.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.ChannelOpt) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.DataType == null ? 0 : this.DataType.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Checks fields in declaration order and stops at the first mismatch. Condition equality also
    /// uses comp.
    /// </summary>
    public bool Equals(AstInputSpec obj, IEqualityComparer comp)
    {
        if (obj == null)
            return false;
        return string.Equals(this.DataType, obj.DataType)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.ChannelOpt, obj.ChannelOpt)
            && this.Condition.Equals(obj.Condition, comp)
            && string.Equals(this.RawText, obj.RawText);
    }

    public bool Equals(object obj, IEqualityComparer comp) => (obj is AstInputSpec dst) ? Equals(dst, comp) : false;

    /// <summary>
    /// Default equality: Condition is compared with its own Equals, and ChannelOpt with F# default
    /// equality.
    /// </summary>
    public bool Equals(AstInputSpec obj)
    {
        if (obj == null)
            return false;
        return string.Equals(this.DataType, obj.DataType)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.ChannelOpt, obj.ChannelOpt)
            && this.Condition.Equals(obj.Condition)
            && string.Equals(this.RawText, obj.RawText);
    }

    /// <summary>
    /// Returns false for null or for any other type, so mixed collections compare without throwing.
    /// </summary>
    public override bool Equals(object obj) => (obj is AstInputSpec dst) ? Equals(dst) : false;
}
