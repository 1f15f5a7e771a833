/*
 * Holds one unchanging trace snapshot for a part: a schema version, three scope strings, a flag
 * for whether binding was verified, token states, assembly lineage, events and three lists of root
 * numbers. The constructor sets every field and the properties only read them, so a frame never
 * changes after it is built. Ordering and equality first check the leading strings with ordinal
 * rules. They then pass the frame pair to ComparisonHelpers for the remaining fields. Text output
 * comes from F# structured formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PartTraceFrame : IEquatable<PartTraceFrame>, IStructuralEquatable, IComparable<PartTraceFrame>, IComparable, IStructuralComparable {
	/// <summary>
	/// The fields are internal and hidden from the debugger. The numbered field mappings 0 to 10 on
	/// the properties follow the constructor's parameter order.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string schemaVersionValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string scopeValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string eventIdScopeValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string exitScopeValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal bool physicalBindingVerifiedValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<PartTraceTokenState> tokenStatesValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<PartTraceAssembly> assemblyLineageValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<PartTraceEvent> eventsValue;

	/// <summary>
	/// The three root lists are plain F# int lists. Nothing in this type checks them for duplicates
	/// or for overlap between the dropped, exited and scrapped lists.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<int> droppedRootsValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<int> exitedRootsValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<int> scrappedRootsValue;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string SchemaVersion {
		[DebuggerNonUserCode]
		get {
			return schemaVersionValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string Scope {
		[DebuggerNonUserCode]
		get {
			return scopeValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string EventIdScope {
		[DebuggerNonUserCode]
		get {
			return eventIdScopeValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public string ExitScope {
		[DebuggerNonUserCode]
		get {
			return exitScopeValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public bool PhysicalBindingVerified {
		[DebuggerNonUserCode]
		get {
			return physicalBindingVerifiedValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public FSharpList<PartTraceTokenState> TokenStates {
		[DebuggerNonUserCode]
		get {
			return tokenStatesValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 6)]
	public FSharpList<PartTraceAssembly> AssemblyLineage {
		[DebuggerNonUserCode]
		get {
			return assemblyLineageValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 7)]
	public FSharpList<PartTraceEvent> Events {
		[DebuggerNonUserCode]
		get {
			return eventsValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 8)]
	public FSharpList<int> DroppedRoots {
		[DebuggerNonUserCode]
		get {
			return droppedRootsValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 9)]
	public FSharpList<int> ExitedRoots {
		[DebuggerNonUserCode]
		get {
			return exitedRootsValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 10)]
	public FSharpList<int> ScrappedRoots {
		[DebuggerNonUserCode]
		get {
			return scrappedRootsValue;
		}
	}

	/// <summary>
	/// DynamicDependency stops trimming from removing this type's fields and properties, which
	/// formatting reaches by reflection. Each argument is stored as given, with no null or empty
	/// checks, so a null list or string passes straight through.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PartTraceFrame))]
	public PartTraceFrame(string schemaVersion, string scope, string eventIdScope, string exitScope, bool physicalBindingVerified, FSharpList<PartTraceTokenState> tokenStates, FSharpList<PartTraceAssembly> assemblyLineage, FSharpList<PartTraceEvent> events, FSharpList<int> droppedRoots, FSharpList<int> exitedRoots, FSharpList<int> scrappedRoots) {
		schemaVersionValue = schemaVersion;
		scopeValue = scope;
		eventIdScopeValue = eventIdScope;
		exitScopeValue = exitScope;
		physicalBindingVerifiedValue = physicalBindingVerified;
		tokenStatesValue = tokenStates;
		assemblyLineageValue = assemblyLineage;
		eventsValue = events;
		droppedRootsValue = droppedRoots;
		exitedRootsValue = exitedRoots;
		scrappedRootsValue = scrappedRoots;
	}

	public override string ToString() {
		// The "+" flag in "%+A" makes F# print the record with its field names, including
		// non-public members, in braced record form.
		var format = new PrintfFormat<FSharpFunc<PartTraceFrame, string>, Unit, string, string, PartTraceFrame>("%+A");
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PartTraceFrame, string>>(format).Invoke(this);
	}

	/// <summary>
	/// A null argument returns 1, so this frame sorts after null. Strings are compared ordinally in
	/// declaration order: schema version, then scope, then event-id scope, and the first nonzero
	/// result wins. For example, schema "2" against "10" gives a positive result because '2' sorts
	/// after '1'. Only when all three strings match do the helper's rules decide.
	/// </summary>
	public int CompareTo(PartTraceFrame obj) {
		if (obj == null) {
			return 1;
		}
		int result = string.CompareOrdinal(schemaVersionValue, obj.schemaVersionValue);
		if (result != 0) {
			return result;
		}
		result = string.CompareOrdinal(scopeValue, obj.scopeValue);
		if (result != 0) {
			return result;
		}
		result = string.CompareOrdinal(eventIdScopeValue, obj.eventIdScopeValue);
		if (result != 0) {
			return result;
		}
		return ComparisonHelpers.CompareFrames(this, obj, null);
	}

	/// <summary>
	/// The direct cast throws InvalidCastException when the object is not a frame. A null casts
	/// without error and yields 1.
	/// </summary>
	public int CompareTo(object obj) {
		return CompareTo((PartTraceFrame)obj);
	}

	/// <summary>
	/// This uses the same null handling and string order as the typed overload. The supplied
	/// comparer and the result of the third string comparison are handed to CompareFramesWith.
	/// </summary>
	public int CompareTo(object obj, IComparer comp) {
		PartTraceFrame other = (PartTraceFrame)obj;
		if (other == null) {
			return 1;
		}
		int result = string.CompareOrdinal(schemaVersionValue, other.schemaVersionValue);
		if (result != 0) {
			return result;
		}
		result = string.CompareOrdinal(scopeValue, other.scopeValue);
		if (result != 0) {
			return result;
		}
		result = string.CompareOrdinal(eventIdScopeValue, other.eventIdScopeValue);
		if (result < 0) {
			return result;
		}
		return ComparisonHelpers.CompareFramesWith(comp, this, other, result, null);
	}

	/// <summary>
	/// The helper computes the whole hash using the given comparer.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp) {
		return ComparisonHelpers.GetFrameHashCode(comp, this, null);
	}

	public sealed override int GetHashCode() {
		// GenericEqualityComparer supplies F# structural hashing through the comparer overload.
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Four strings, including ExitScope, are compared ordinally before the helper checks the rest
	/// with comp. Any mismatch stops the check early.
	/// </summary>
	public bool Equals(PartTraceFrame obj, IEqualityComparer comp) {
		if (obj == null) {
			return false;
		}
		return string.Equals(schemaVersionValue, obj.schemaVersionValue)
			&& string.Equals(scopeValue, obj.scopeValue)
			&& string.Equals(eventIdScopeValue, obj.eventIdScopeValue)
			&& string.Equals(exitScopeValue, obj.exitScopeValue)
			&& ComparisonHelpers.FrameEqualsWith(this, obj, comp, null);
	}

	public bool Equals(object obj, IEqualityComparer comp) {
		// The `as` cast turns null or any other type into false instead of an exception.
		PartTraceFrame other = obj as PartTraceFrame;
		if (other != null) {
			return Equals(other, comp);
		}
		return false;
	}

	public bool Equals(PartTraceFrame obj) {
		if (obj == null) {
			return false;
		}
		// Only the schema version is compared here before FramesEqual handles the rest.
		return string.Equals(schemaVersionValue, obj.schemaVersionValue)
			&& ComparisonHelpers.FramesEqual(this, obj, null);
	}

	public sealed override bool Equals(object obj) {
		PartTraceFrame other = obj as PartTraceFrame;
		if (other != null) {
			return Equals(other);
		}
		return false;
	}
}
