/*
 * Defines two value types with structural equality and ordering. FlowDecl is a record holding a
 * flow's identifier, name and origin flag, plus F# lists of work, unrolled work, causal link,
 * mutex and zone-mutex declarations. SystemKind is a two-case union meaning active or passive.
 * FlowDecl compares and hashes field by field, partly through RecordSupport helpers, while
 * SystemKind does all of it through its integer tag. Both produce their text form with F# %+A
 * formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
	/// <summary>
	/// Record of one flow declaration with read-only public properties; the CompilationMapping
	/// indices 0 to 7 give the field order that F# reflection and printing follow.
	/// </summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.RecordType)]
	public sealed class FlowDecl : IEquatable<FlowDecl>, IStructuralEquatable, IComparable<FlowDecl>, IComparable, IStructuralComparable
	{
		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string uid;
		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public string Uid
		{
			[DebuggerNonUserCode]
			get
			{
				return uid;
			}
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string name;
		[CompilationMapping(SourceConstructFlags.Field, 1)]
		public string Name
		{
			[DebuggerNonUserCode]
			get
			{
				return name;
			}
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool isOrigin;
		[CompilationMapping(SourceConstructFlags.Field, 2)]
		public bool IsOrigin
		{
			[DebuggerNonUserCode]
			get
			{
				return isOrigin;
			}
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<WorkDecl> works;
		[CompilationMapping(SourceConstructFlags.Field, 3)]
		public FSharpList<WorkDecl> Works
		{
			[DebuggerNonUserCode]
			get
			{
				return works;
			}
		}

		/// <summary>
		/// Held as a separate list next to Works; nothing here derives one from the other, so
		/// callers must supply both.
		/// </summary>
		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<WorkDecl> unrolledWorks;
		[CompilationMapping(SourceConstructFlags.Field, 4)]
		public FSharpList<WorkDecl> UnrolledWorks
		{
			[DebuggerNonUserCode]
			get
			{
				return unrolledWorks;
			}
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<CausalLink> links;
		[CompilationMapping(SourceConstructFlags.Field, 5)]
		public FSharpList<CausalLink> Links
		{
			[DebuggerNonUserCode]
			get
			{
				return links;
			}
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<MutexPair> mutexes;
		[CompilationMapping(SourceConstructFlags.Field, 6)]
		public FSharpList<MutexPair> Mutexes
		{
			[DebuggerNonUserCode]
			get
			{
				return mutexes;
			}
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<ZoneMutexDecl> zoneMutexes;
		[CompilationMapping(SourceConstructFlags.Field, 7)]
		public FSharpList<ZoneMutexDecl> ZoneMutexes
		{
			[DebuggerNonUserCode]
			get
			{
				return zoneMutexes;
			}
		}

		/// <summary>
		/// Stores each argument as given, with no null or consistency checks. DynamicDependency
		/// keeps the fields and properties from being trimmed, which the reflection-based %A
		/// formatting in ToString needs.
		/// </summary>
		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FlowDecl))]
		public FlowDecl(string uid, string name, bool isOrigin, FSharpList<WorkDecl> works, FSharpList<WorkDecl> unrolledWorks, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zoneMutexes)
		{
			this.uid = uid;
			this.name = name;
			this.isOrigin = isOrigin;
			this.works = works;
			this.unrolledWorks = unrolledWorks;
			this.links = links;
			this.mutexes = mutexes;
			this.zoneMutexes = zoneMutexes;
		}

		public override string ToString()
		{
			// %+A prints the record structurally, with field names and nested list contents.
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FlowDecl, string>>(new PrintfFormat<FSharpFunc<FlowDecl, string>, Unit, string, string, FlowDecl>("%+A")).Invoke(this);
		}

		/// <summary>
		/// Null sorts first: comparing an instance with a null obj gives 1. The order of two
		/// instances comes from RecordSupport.CompareFlowDecl.
		/// </summary>
		public int CompareTo(FlowDecl obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					return RecordSupport.CompareFlowDecl(this, obj, null);
				}
				return 1;
			}
			if (obj != null)
			{
				return -1;
			}
			return 0;
		}

		public int CompareTo(object obj)
		{
			// A non-null object of another type makes the cast throw InvalidCastException; null
			// passes through and compares as null.
			return CompareTo((FlowDecl)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			// Both the raw object and the cast value go to RecordSupport.CompareFlowDeclWith,
			// together with the caller's comparer.
			FlowDecl val = (FlowDecl)obj;
			if (this != null)
			{
				return RecordSupport.CompareFlowDeclWith(comp, this, obj, val, null);
			}
			if ((FlowDecl)obj != null)
			{
				return -1;
			}
			return 0;
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			if (this != null)
			{
				return RecordSupport.HashFlowDecl(comp, this, null);
			}
			return 0;
		}

		/// <summary>
		/// Routes through the comparer-taking overload with
		/// LanguagePrimitives.GenericEqualityComparer, so both hashing paths share
		/// RecordSupport.HashFlowDecl.
		/// </summary>
		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(FlowDecl obj, IEqualityComparer comp)
		{
			if (this != null)
			{
				if (obj != null)
				{
					// Checking uid first rejects records with different identifiers before the
					// fuller comparison in RecordSupport.EqualsFlowDecl runs.
					if (string.Equals(uid, obj.uid))
					{
						return RecordSupport.EqualsFlowDecl(this, obj, comp, null);
					}
					return false;
				}
				return false;
			}
			return obj == null;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			FlowDecl val = this;
			// Anything that is null or not a FlowDecl is unequal, so this returns false rather
			// than throwing.
			FlowDecl obj2 = obj as FlowDecl;
			if (obj2 != null)
			{
				return val.Equals(obj2, comp);
			}
			return false;
		}

		public bool Equals(FlowDecl obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					// Fields are checked in declaration order, and the first mismatch returns
					// false. The five lists are compared element by element through F# generic
					// equality, not by reference, so two separately built but identical lists
					// count as equal.
					if (string.Equals(uid, obj.uid))
					{
						if (string.Equals(name, obj.name))
						{
							if (isOrigin == obj.isOrigin)
							{
								if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(works, obj.works))
								{
									if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(unrolledWorks, obj.unrolledWorks))
									{
										if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(links, obj.links))
										{
											if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(mutexes, obj.mutexes))
											{
												return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(zoneMutexes, obj.zoneMutexes);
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
			return obj == null;
		}

		public sealed override bool Equals(object obj)
		{
			FlowDecl val = obj as FlowDecl;
			if (val != null)
			{
				return Equals(val);
			}
			return false;
		}
	}

	/// <summary>
	/// Two-case union. The constructor is internal, so outside code only gets the cached
	/// ActiveSystem and PassiveSystem instances. Equality, hashing and ordering still use the tag,
	/// never reference identity.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[DebuggerDisplay("{__DebugDisplay(),nq}")]
	[CompilationMapping(SourceConstructFlags.SumType)]
	public sealed class SystemKind : IEquatable<SystemKind>, IStructuralEquatable, IComparable<SystemKind>, IComparable, IStructuralComparable
	{
		/// <summary>
		/// Tag values are ActiveSystem = 0 and PassiveSystem = 1; ordering, hashing and AsString
		/// all depend on these numbers.
		/// </summary>
		public static class Tags
		{
			public const int ActiveSystem = 0;

			public const int PassiveSystem = 1;
		}

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly int _tag;

		/// <summary>
		/// One cached instance per case, created once when the type is initialised and returned by
		/// the case properties.
		/// </summary>
		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly SystemKind _unique_ActiveSystem = new SystemKind(0);

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly SystemKind _unique_PassiveSystem = new SystemKind(1);

		[DebuggerNonUserCode]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public static SystemKind ActiveSystem
		{
			[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
			[DebuggerNonUserCode]
			get
			{
				return _unique_ActiveSystem;
			}
		}

		[DebuggerNonUserCode]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsActiveSystem
		{
			[DebuggerNonUserCode]
			get
			{
				// Tests the tag rather than comparing against the cached instance, so any instance
				// carrying tag 0 counts as active.
				return Tag == 0;
			}
		}

		[DebuggerNonUserCode]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public static SystemKind PassiveSystem
		{
			[CompilationMapping(SourceConstructFlags.UnionCase, 1)]
			[DebuggerNonUserCode]
			get
			{
				return _unique_PassiveSystem;
			}
		}

		[DebuggerNonUserCode]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPassiveSystem
		{
			[DebuggerNonUserCode]
			get
			{
				return Tag == 1;
			}
		}

		[DebuggerNonUserCode]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Tag
		{
			[DebuggerNonUserCode]
			get
			{
				return _tag;
			}
		}

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SystemKind))]
		[DebuggerNonUserCode]
		internal SystemKind(int _tag)
		{
			this._tag = _tag;
		}

		[SpecialName]
		[DebuggerNonUserCode]
		internal object __DebugDisplay()
		{
			// Backs the DebuggerDisplay attribute, whose nq option shows the returned text without
			// surrounding quotes.
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SystemKind, string>>(new PrintfFormat<FSharpFunc<SystemKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
		}

		public override string ToString()
		{
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SystemKind, string>>(new PrintfFormat<FSharpFunc<SystemKind, string>, Unit, string, string, SystemKind>("%+A")).Invoke(this);
		}

		public int CompareTo(SystemKind obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					// Ordering is the tag difference. For example, ActiveSystem against
					// PassiveSystem gives 0 - 1 = -1, so active sorts before passive.
					int num = _tag;
					int num2 = obj._tag;
					if (num == num2)
					{
						return 0;
					}
					return num - num2;
				}
				return 1;
			}
			if (obj != null)
			{
				return -1;
			}
			return 0;
		}

		public int CompareTo(object obj)
		{
			return CompareTo((SystemKind)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			// The cast happens before the null checks, so a non-SystemKind argument throws
			// InvalidCastException; the comparer argument is never consulted.
			SystemKind val = (SystemKind)obj;
			if (this != null)
			{
				if ((SystemKind)obj != null)
				{
					int num = _tag;
					int num2 = val._tag;
					if (num == num2)
					{
						return 0;
					}
					return num - num2;
				}
				return 1;
			}
			if ((SystemKind)obj != null)
			{
				return -1;
			}
			return 0;
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			if (this != null)
			{
				// The tag itself is the hash, giving 0 for active and 1 for passive; the comparer
				// is ignored.
				return _tag;
			}
			return 0;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(SystemKind obj, IEqualityComparer comp)
		{
			if (this != null)
			{
				if (obj != null)
				{
					int num = _tag;
					int num2 = obj._tag;
					return num == num2;
				}
				return false;
			}
			return obj == null;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			SystemKind val = this;
			SystemKind obj2 = obj as SystemKind;
			if (obj2 != null)
			{
				return val.Equals(obj2, comp);
			}
			return false;
		}

		public string AsString
		{
			get
			{
				// Any tag other than 1 reads as "active", so only PassiveSystem yields "passive".
				if (Tag != 1)
				{
					return "active";
				}
				return "passive";
			}
		}

		/// <summary>
		/// Two SystemKind values are equal exactly when their tags match; a null argument is
		/// unequal to any instance.
		/// </summary>
		public bool Equals(SystemKind obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					int num = _tag;
					int num2 = obj._tag;
					return num == num2;
				}
				return false;
			}
			return obj == null;
		}

		public sealed override bool Equals(object obj)
		{
			SystemKind val = obj as SystemKind;
			if (val != null)
			{
				return Equals(val);
			}
			return false;
		}
	}
}
