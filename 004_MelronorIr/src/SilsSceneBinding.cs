/*
 * Holds one scene binding as an immutable F# record: an instance id, an asset type id, a module
 * path, five SHA-256 strings (source, package, delivery, package content and SDK) and a list of
 * joint projections. The constructor stores each argument as given, with no checks, and the
 * properties only return them. Equality, hashing and ordering either settle null and wrong-type
 * cases locally or end in a call on h.SceneBindingOperations, with the object and comparer-taking
 * overloads routed through the typed ones.
 */
namespace Melronor.Ir
{
	using Microsoft.FSharp.Collections;
	using Microsoft.FSharp.Core;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// The Field indices 0 to 8 on the properties fix the record's field order, which F# reflection
	/// and structured printing follow.
	/// </summary>
	[Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
	public sealed class SilsSceneBinding : IEquatable<SilsSceneBinding>, IStructuralEquatable, IComparable<SilsSceneBinding>, IComparable, IStructuralComparable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string instanceIdField;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string assetTypeIdField;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string modulePathField;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string sourceSha256Field;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string packageSha256Field;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string deliverySha256Field;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string packageContentSha256Field;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string sdkSha256Field;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<SilsJointProjection> projectionField;

		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public string InstanceId
		{
			[DebuggerNonUserCode]
			get
			{
				return instanceIdField;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 1)]
		public string AssetTypeId
		{
			[DebuggerNonUserCode]
			get
			{
				return assetTypeIdField;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 2)]
		public string ModulePath
		{
			[DebuggerNonUserCode]
			get
			{
				return modulePathField;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 3)]
		public string SourceSha256
		{
			[DebuggerNonUserCode]
			get
			{
				return sourceSha256Field;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 4)]
		public string PackageSha256
		{
			[DebuggerNonUserCode]
			get
			{
				return packageSha256Field;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 5)]
		public string DeliverySha256
		{
			[DebuggerNonUserCode]
			get
			{
				return deliverySha256Field;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 6)]
		public string PackageContentSha256
		{
			[DebuggerNonUserCode]
			get
			{
				return packageContentSha256Field;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 7)]
		public string SdkSha256
		{
			[DebuggerNonUserCode]
			get
			{
				return sdkSha256Field;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 8)]
		public FSharpList<SilsJointProjection> Projection
		{
			[DebuggerNonUserCode]
			get
			{
				return projectionField;
			}
		}

		/// <summary>
		/// DynamicDependency keeps every field and property of this type when trimming, so
		/// reflection-based code such as the "%+A" printer in ToString still finds them.
		/// </summary>
		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsSceneBinding))]
		public SilsSceneBinding(string instanceId, string assetTypeId, string modulePath, string sourceSha256, string packageSha256, string deliverySha256, string packageContentSha256, string sdkSha256, FSharpList<SilsJointProjection> projection)
		{
			instanceIdField = instanceId;
			assetTypeIdField = assetTypeId;
			modulePathField = modulePath;
			sourceSha256Field = sourceSha256;
			packageSha256Field = packageSha256;
			deliverySha256Field = deliverySha256;
			packageContentSha256Field = packageContentSha256;
			sdkSha256Field = sdkSha256;
			projectionField = projection;
		}

		public override string ToString()
		{
			return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsSceneBinding, string>, Unit, string, string, SilsSceneBinding>("%+A")).Invoke(this);
		}

		public int CompareTo(SilsSceneBinding obj)
		{
			// With a null receiver, a null record sorts before any non-null one, and two nulls
			// compare as 0.
			if (this == null) {
				if (obj != null) {
					return -1;
				}
				return 0;
			}
			return h.SceneBindingOperations.Compare(this, obj, null);
		}

		public int CompareTo(object obj)
		{
			// The cast throws InvalidCastException when obj is another type, unlike
			// Equals(object), which returns false; a null obj casts to null and reaches the typed
			// overload.
			return CompareTo((SilsSceneBinding)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			// obj is cast once, so a wrong type throws before any comparison, and CompareWith then
			// gets both the untyped and the typed form.
			SilsSceneBinding silsSceneBinding = (SilsSceneBinding)obj;
			if (this == null) {
				if ((SilsSceneBinding)obj != null) {
					return -1;
				}
				return 0;
			}
			return h.SceneBindingOperations.CompareWith(comp, this, obj, silsSceneBinding, null);
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			if (this != null) {
				return h.SceneBindingOperations.HashWith(comp, this, null);
			}
			return 0;
		}

		public sealed override int GetHashCode()
		{
			// Passing LanguagePrimitives.GenericEqualityComparer makes the parameterless hash take
			// the same path as GetHashCode(IEqualityComparer).
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(SilsSceneBinding obj, IEqualityComparer comp)
		{
			if (this == null) {
				if (obj != null) {
					return false;
				}
				return true;
			}
			// A null argument is unequal to a non-null record and never reaches EqualsWith.
			if (obj != null) {
				return h.SceneBindingOperations.EqualsWith(this, obj, comp, null);
			}
			return false;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			object obj2 = this;
			// The as-cast yields null for a null or differently typed obj, so those return false
			// instead of throwing.
			SilsSceneBinding silsSceneBinding = obj as SilsSceneBinding;
			if (silsSceneBinding != null) {
				return ((SilsSceneBinding)obj2).Equals(silsSceneBinding, comp);
			}
			return false;
		}

		public bool Equals(SilsSceneBinding obj)
		{
			if (this == null) {
				if (obj != null) {
					return false;
				}
				return true;
			}
			return h.SceneBindingOperations.AreEqual(this, obj, null);
		}

		public sealed override bool Equals(object obj)
		{
			SilsSceneBinding silsSceneBinding = obj as SilsSceneBinding;
			if (silsSceneBinding != null) {
				return Equals(silsSceneBinding);
			}
			return false;
		}
	}
}
