/*
 * Defines three immutable F# record types: a joint projection, a package record that holds eight
 * strings plus a list of those projections, and execution options holding an optional WatchdogMs
 * value and a list of SilsSensorSequence. Each record is filled once through its constructor and
 * exposes only getters. Each one also supplies structural equality, hashing and ordering. Fields
 * are compared in declaration order, strings ordinally, and list fields defer to F# list
 * comparison and equality. That means a package compares its projections through
 * SilsJointProjection's own members, so the NaN rules described on that type carry up into the
 * package.
 */
namespace Melronor.Ir
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Record pairing JointId with AssetJointId, plus a PlantUnit and two doubles, Gain and Offset.
    /// Instances are compared field by field in that same order.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsJointProjection : IEquatable<SilsJointProjection>, IComparable<SilsJointProjection>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Tells the trimmer to keep this type's public and non-public fields and properties
        /// whenever the constructor is kept. Reflection over the record, such as the %+A formatting
        /// in ToString, then still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsJointProjection))]
        public SilsJointProjection(string jointId, string assetJointId, PlantUnit unit, double gain, double offset)
        {
            // Arguments are stored as given with no checks. Null strings are accepted: ordinal
            // comparison sorts null before any non-null string, and the hash treats null as 0.
            this.JointId = jointId;
            this.AssetJointId = assetJointId;
            this.Unit = unit;
            this.Gain = gain;
            this.Offset = offset;
        }
        public string JointId { get; }
        public string AssetJointId { get; }
        public PlantUnit Unit { get; }
        public double Gain { get; }
        public double Offset { get; }
        /// <summary>
        /// %+A is F# structured printing, which writes the record with its field names and values.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsJointProjection, string>>(new PrintfFormat<FSharpFunc<SilsJointProjection, string>, Microsoft.FSharp.Core.Unit, string, string, SilsJointProjection>("%+A")).Invoke(this);
        /// <summary>
        /// Orders lexicographically by JointId, AssetJointId, Unit, Gain and Offset, and the first
        /// non-zero result decides. A null argument returns 1, so any instance sorts after null.
        /// </summary>
        public int CompareTo(SilsJointProjection obj)
        {
            if (this == null) { return obj == null ? 0 : -1; }
            else if (obj != null)
            {
                IComparer comp = LanguagePrimitives.GenericComparer;
                // Ordinal comparison works on UTF-16 code units with no culture rules. For
                // example, "B" (66) sorts before "a" (97), and "J10" sorts before "J9" because '1'
                // is less than '9'.
                int i = string.CompareOrdinal(this.JointId, obj.JointId);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.AssetJointId, obj.AssetJointId);
                if (i != 0) { return i; }
                // Unit and the two doubles go through the F# generic comparer rather than a typed
                // comparison, so PlantUnit's own structural ordering applies.
                i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<PlantUnit>(comp, this.Unit, obj.Unit);
                if (i != 0) { return i; }
                i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.Gain, obj.Gain);
                if (i != 0) { return i; }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.Offset, obj.Offset);
            }
            else { return 1; }
        }
        /// <summary>
        /// The cast throws InvalidCastException for any other type. Null passes the cast and yields
        /// 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((SilsJointProjection)obj);
        /// <summary>
        /// Same field order as the typed overload, but Unit and the doubles use the caller's
        /// comparer. When an F# list of projections is compared with a comparer, that comparer
        /// reaches these fields.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsJointProjection y = (SilsJointProjection)obj;
            if (this == null) { return y == null ? 0 : -1; }
            else if (y != null)
            {
                int i = string.CompareOrdinal(this.JointId, y.JointId);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.AssetJointId, y.AssetJointId);
                if (i != 0) { return i; }
                i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<PlantUnit>(comp, this.Unit, y.Unit);
                if (i != 0) { return i; }
                i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.Gain, y.Gain);
                if (i != 0) { return i; }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.Offset, y.Offset);
            }
            else { return 1; }
        }
        /// <summary>
        /// Folds fields in reverse declaration order, Offset first and JointId last. Each step adds
        /// the constant to the field hash plus (h&lt;&lt;6)+(h&gt;&gt;2), and unchecked arithmetic
        /// lets overflow wrap. Example: starting from h = 0 with an Offset hash of 5, the first
        /// step gives -1640531527 + 5 = -1640531522, which the next step shifts.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hashValue = 0;
                hashValue = unchecked(-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Offset) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Gain) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + (this.Unit.GetHashCode(comp) + ((hashValue << 6) + (hashValue >> 2))));
                // Strings use their own GetHashCode, ignoring comp, and null counts as 0. On .NET,
                // string hashes are randomized per process, so these values must not be stored or
                // compared across runs.
                hashValue = unchecked(-1640531527 + ((this.AssetJointId == null ? 0 : this.AssetJointId.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.JointId == null ? 0 : this.JointId.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                return hashValue;
            }
            else { return 0; }
        }
        /// <summary>
        /// Every field tested by Equals also feeds this hash, so records that are equal field by
        /// field get equal hashes.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Gain and Offset are compared with ==, so NaN never equals NaN on this path. Unit is
        /// compared through comp.
        /// </summary>
        public bool Equals(SilsJointProjection obj, IEqualityComparer comp)
        {
            // Example: two projections that match in every field but have Gain = NaN. This
            // overload returns false, while Equals(SilsJointProjection) returns true.
            if (this == null) { return obj == null; }
            else if (obj != null) { return string.Equals(this.JointId, obj.JointId) && string.Equals(this.AssetJointId, obj.AssetJointId) && this.Unit.Equals(obj.Unit, comp) && this.Gain == obj.Gain && this.Offset == obj.Offset; }
            else { return false; }
        }
        public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as SilsJointProjection, comp);
        /// <summary>
        /// Uses double.Equals, which treats NaN as equal to NaN. That keeps this overload reflexive
        /// for NaN fields, unlike the comparer overload above.
        /// </summary>
        public bool Equals(SilsJointProjection obj)
        {
            if (this == null) { return obj == null; }
            else if (obj != null) { return string.Equals(this.JointId, obj.JointId) && string.Equals(this.AssetJointId, obj.AssetJointId) && this.Unit.Equals(obj.Unit) && this.Gain.Equals(obj.Gain) && this.Offset.Equals(obj.Offset); }
            else { return false; }
        }
        /// <summary>
        /// The as-cast turns another type, or null, into a false result instead of an exception.
        /// </summary>
        public sealed override bool Equals(object obj) => this.Equals(obj as SilsJointProjection);
    }

    /// <summary>
    /// Record holding PackageId, AssetTypeId, ModulePath, five strings named as SHA-256 values, and
    /// the list of joint projections.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ValidatedPlantModelPackage : IEquatable<ValidatedPlantModelPackage>, IComparable<ValidatedPlantModelPackage>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ValidatedPlantModelPackage))]
        public ValidatedPlantModelPackage(string packageId, string packageSha256, string assetTypeId, string modulePath, string sourceSha256, string deliverySha256, string modelSha256, string packageContentSha256, FSharpList<SilsJointProjection> projection)
        {
            this.PackageId = packageId;
            this.PackageSha256 = packageSha256;
            this.AssetTypeId = assetTypeId;
            this.ModulePath = modulePath;
            this.SourceSha256 = sourceSha256;
            this.DeliverySha256 = deliverySha256;
            this.ModelSha256 = modelSha256;
            this.PackageContentSha256 = packageContentSha256;
            this.Projection = projection;
        }
        public string PackageId { get; }
        public string PackageSha256 { get; }
        public string AssetTypeId { get; }
        public string ModulePath { get; }
        public string SourceSha256 { get; }
        public string DeliverySha256 { get; }
        public string ModelSha256 { get; }
        public string PackageContentSha256 { get; }
        public FSharpList<SilsJointProjection> Projection { get; }
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ValidatedPlantModelPackage, string>>(new PrintfFormat<FSharpFunc<ValidatedPlantModelPackage, string>, Unit, string, string, ValidatedPlantModelPackage>("%+A")).Invoke(this);
        /// <summary>
        /// Compares the eight strings ordinally in declaration order, then the projection lists. F#
        /// lists compare element by element, a list that is a prefix of the other sorts first, and
        /// each element is compared through SilsJointProjection's ordering.
        /// </summary>
        public int CompareTo(ValidatedPlantModelPackage obj)
        {
            if (this == null) { return obj == null ? 0 : -1; }
            else if (obj != null)
            {
                int i = string.CompareOrdinal(this.PackageId, obj.PackageId);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.PackageSha256, obj.PackageSha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.AssetTypeId, obj.AssetTypeId);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.ModulePath, obj.ModulePath);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.SourceSha256, obj.SourceSha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.DeliverySha256, obj.DeliverySha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.ModelSha256, obj.ModelSha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.PackageContentSha256, obj.PackageContentSha256);
                if (i != 0) { return i; }
                // The typed overload always uses the F# generic comparer for the list, whatever
                // comparer an outer caller might hold.
                return this.Projection.CompareTo((object)obj.Projection, LanguagePrimitives.GenericComparer);
            }
            else { return 1; }
        }
        public int CompareTo(object obj) => CompareTo((ValidatedPlantModelPackage)obj);
        /// <summary>
        /// Passes the caller's comparer down into the list comparison, so it reaches each
        /// projection's CompareTo(object, IComparer).
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ValidatedPlantModelPackage y = (ValidatedPlantModelPackage)obj;
            if (this == null) { return y == null ? 0 : -1; }
            else if (y != null)
            {
                int i = string.CompareOrdinal(this.PackageId, y.PackageId);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.PackageSha256, y.PackageSha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.AssetTypeId, y.AssetTypeId);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.ModulePath, y.ModulePath);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.SourceSha256, y.SourceSha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.DeliverySha256, y.DeliverySha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.ModelSha256, y.ModelSha256);
                if (i != 0) { return i; }
                i = string.CompareOrdinal(this.PackageContentSha256, y.PackageContentSha256);
                if (i != 0) { return i; }
                return this.Projection.CompareTo((object)y.Projection, comp);
            }
            else { return 1; }
        }
        /// <summary>
        /// Starts the fold with Projection and ends with PackageId, using the same
        /// constant-and-shift step as SilsJointProjection. Only the list hash receives comp; the
        /// strings use their own hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hashValue = 0;
                hashValue = unchecked(-1640531527 + (this.Projection.GetHashCode(comp) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.PackageContentSha256 == null ? 0 : this.PackageContentSha256.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.ModelSha256 == null ? 0 : this.ModelSha256.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.DeliverySha256 == null ? 0 : this.DeliverySha256.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.SourceSha256 == null ? 0 : this.SourceSha256.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.ModulePath == null ? 0 : this.ModulePath.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.AssetTypeId == null ? 0 : this.AssetTypeId.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.PackageSha256 == null ? 0 : this.PackageSha256.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + ((this.PackageId == null ? 0 : this.PackageId.GetHashCode()) + ((hashValue << 6) + (hashValue >> 2))));
                return hashValue;
            }
            else { return 0; }
        }
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Projection equality goes through the list's structural Equals with comp. Elements are
        /// therefore compared via SilsJointProjection.Equals(object, IEqualityComparer), where NaN
        /// gains or offsets make projections unequal.
        /// </summary>
        public bool Equals(ValidatedPlantModelPackage obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // The && chain stops at the first differing field. A null obj stops it before any
                // field is read.
                return obj != null && string.Equals(this.PackageId, obj.PackageId) && string.Equals(this.PackageSha256, obj.PackageSha256) && string.Equals(this.AssetTypeId, obj.AssetTypeId) && string.Equals(this.ModulePath, obj.ModulePath) && string.Equals(this.SourceSha256, obj.SourceSha256) && string.Equals(this.DeliverySha256, obj.DeliverySha256) && string.Equals(this.ModelSha256, obj.ModelSha256) && string.Equals(this.PackageContentSha256, obj.PackageContentSha256) && this.Projection.Equals((object)obj.Projection, comp);
            }
            else { return obj == null; }
        }
        public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as ValidatedPlantModelPackage, comp);
        /// <summary>
        /// The list is compared with F# equivalence-relation equality, under which NaN equals NaN.
        /// This matches SilsJointProjection.Equals(SilsJointProjection), so two packages differing
        /// only in NaN equality can be equal here but not through the comparer overload.
        /// </summary>
        public bool Equals(ValidatedPlantModelPackage obj)
        {
            if (this != null)
            {
                return obj != null && string.Equals(this.PackageId, obj.PackageId) && string.Equals(this.PackageSha256, obj.PackageSha256) && string.Equals(this.AssetTypeId, obj.AssetTypeId) && string.Equals(this.ModulePath, obj.ModulePath) && string.Equals(this.SourceSha256, obj.SourceSha256) && string.Equals(this.DeliverySha256, obj.DeliverySha256) && string.Equals(this.ModelSha256, obj.ModelSha256) && string.Equals(this.PackageContentSha256, obj.PackageContentSha256) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsJointProjection>>(this.Projection, obj.Projection);
            }
            else { return obj == null; }
        }
        /// <summary>
        /// Other types and null give false rather than throwing.
        /// </summary>
        public sealed override bool Equals(object obj) => this.Equals(obj as ValidatedPlantModelPackage);
    }

    /// <summary>
    /// Record with an optional int named WatchdogMs and a list of SilsSensorSequence values.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsExecutionOptions : IEquatable<SilsExecutionOptions>, IComparable<SilsExecutionOptions>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsExecutionOptions))]
        public SilsExecutionOptions(FSharpOption<int> watchdogMs, FSharpList<SilsSensorSequence> sensorSequences)
        {
            this.WatchdogMs = watchdogMs;
            this.SensorSequences = sensorSequences;
        }
        public FSharpOption<int> WatchdogMs { get; }
        public FSharpList<SilsSensorSequence> SensorSequences { get; }
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsExecutionOptions, string>>(new PrintfFormat<FSharpFunc<SilsExecutionOptions, string>, Unit, string, string, SilsExecutionOptions>("%+A")).Invoke(this);
        /// <summary>
        /// WatchdogMs decides first. F# option ordering puts None before any Some, and values
        /// inside Some compare as ints. Example: None &lt; Some 100 &lt; Some 250. Only on a tie
        /// are the sensor lists compared element by element.
        /// </summary>
        public int CompareTo(SilsExecutionOptions obj)
        {
            if (this == null) { return obj == null ? 0 : -1; }
            else if (obj != null)
            {
                int i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.WatchdogMs, obj.WatchdogMs);
                if (i != 0) { return i; }
                else { return this.SensorSequences.CompareTo((object)obj.SensorSequences, LanguagePrimitives.GenericComparer); }
            }
            else { return 1; }
        }
        public int CompareTo(object obj) => CompareTo((SilsExecutionOptions)obj);
        /// <summary>
        /// Identical order, but the caller's comparer is used for both the option and the list.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsExecutionOptions y = (SilsExecutionOptions)obj;
            if (this == null) { return y == null ? 0 : -1; }
            else if (y != null)
            {
                int i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, this.WatchdogMs, y.WatchdogMs);
                if (i != 0) { return i; }
                else { return this.SensorSequences.CompareTo((object)y.SensorSequences, comp); }
            }
            else { return 1; }
        }
        /// <summary>
        /// SensorSequences is folded in first and WatchdogMs last. The generic hash accepts the
        /// null that stands for None.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hashValue = 0;
                hashValue = unchecked(-1640531527 + (this.SensorSequences.GetHashCode(comp) + ((hashValue << 6) + (hashValue >> 2))));
                hashValue = unchecked(-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.WatchdogMs) + ((hashValue << 6) + (hashValue >> 2))));
                return hashValue;
            }
            else { return 0; }
        }
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Comparer path: WatchdogMs and the list are both tested through comp, and the list passes
        /// comp on to its elements.
        /// </summary>
        public bool Equals(SilsExecutionOptions obj, IEqualityComparer comp)
        {
            if (this != null) { return obj != null && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.WatchdogMs, obj.WatchdogMs) && this.SensorSequences.Equals((object)obj.SensorSequences, comp); }
            else { return obj == null; }
        }
        public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as SilsExecutionOptions, comp);
        /// <summary>
        /// Uses F# equivalence-relation equality for both fields. For the int option it matches the
        /// comparer path; for the list, element equality follows SilsSensorSequence's own equality.
        /// </summary>
        public bool Equals(SilsExecutionOptions obj)
        {
            if (this != null) { return obj != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this.WatchdogMs, obj.WatchdogMs) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsSensorSequence>>(this.SensorSequences, obj.SensorSequences); }
            else { return obj == null; }
        }
        /// <summary>
        /// Other types and null give false rather than throwing.
        /// </summary>
        public sealed override bool Equals(object obj) => this.Equals(obj as SilsExecutionOptions);
    }
}
