/*
 * Defines two immutable record types for a Rockwell L5X export. LogixModule describes one module
 * by slot, name, catalog number, kind, capacity, used count and its list of LogixIoPoint values.
 * RockwellFullControllerPackage bundles a controller name, a project path, the modules,
 * string-pair lists, two counts, address findings and a Sha256 string. Each type is filled once by
 * its constructor and read through get-only properties. Ordering compares the leading fields
 * inline with ordinal string rules, then passes the decision to
 * AddressValidation.RockwellL5xHelpers, which also supplies every hash code and part of the
 * package equality.
 */
using System;
using System.Collections.Generic;
using FSharpCore = global::Microsoft.FSharp.Core;
using FSharpCollections = global::Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcVendors.RockwellL5x {

/// <summary>
/// Marked serializable and tagged as an F# record, so F# code sees these fields in the Field index
/// order given on each property, and structural equality and ordering run through the interfaces
/// implemented below.
/// </summary>
[global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class LogixModule : global::System.IEquatable<LogixModule>, global::System.Collections.IStructuralEquatable, global::System.IComparable<LogixModule>, global::System.IComparable, global::System.Collections.IStructuralComparable {
          
          // int
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int slotNumber;
          
          // string
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string moduleName;
          
          // string
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string moduleCatalogNumber;
          
          // string
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string moduleKind;
          
          // int
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int moduleCapacity;
          
          // int
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int usedSlots;
          
          // FSharpList<LogixIoPoint>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal FSharpCollections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint> ioPoints;

    /// <summary>
    /// Field index 0 matches the first constructor argument; indexes 0 to 6 follow constructor
    /// order. Slot is the primary sort key, and CompareTo orders modules by slot before it looks at
    /// any other field.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public int Slot { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.slotNumber;
} }

    /// <summary>
    /// Second sort key, compared ordinally and so case-sensitively: a name "a" sorts after "B"
    /// because 'a' is 97 and 'B' is 66.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string Name { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.moduleName;
} }

    /// <summary>
    /// Third sort key. When comparing it does not give a negative result, the result is handed on
    /// to the helper instead of being returned directly.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string CatalogNumber { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.moduleCatalogNumber;
} }

    /// <summary>
    /// Checked by both Equals overloads, but not by the inline part of CompareTo.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string Kind { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.moduleKind;
} }

    /// <summary>
    /// Stored as given. Equality requires Capacity and Used to match exactly between two modules.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public int Capacity { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.moduleCapacity;
} }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int Used { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.usedSlots;
} }

    /// <summary>
    /// Compared last in equality, only after every scalar field has matched.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public FSharpCollections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint> Points { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.ioPoints;
} }


/// <summary>
/// Asks the trimmer to keep LogixModule's fields and properties, which the reflection-based %+A
/// printing in ToString reads.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule))]
public LogixModule(int slot, string name, string catalogNumber, string kind, int capacity, int used, FSharpCollections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint> points){
// Stores each argument unchanged with no checks. Null strings or a null point list are accepted
// and only matter once equality, hashing or ordering reach them.
this.slotNumber = slot;
this.moduleName = name;
this.moduleCatalogNumber = catalogNumber;
this.moduleKind = kind;
this.moduleCapacity = capacity;
this.usedSlots = used;
this.ioPoints = points;
}
/// <summary>
/// Renders the record with F#'s structured %+A format, which walks every field, including the
/// nested point list.
/// </summary>
public override string ToString() {
return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(((FSharpCore.PrintfFormat<FSharpCore.FSharpFunc<global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule,string>,FSharpCore.Unit,string,string>)(new FSharpCore.PrintfFormat<FSharpCore.FSharpFunc<global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule,string>,FSharpCore.Unit,string,string,global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule>("%+A")))).Invoke(this);
}

/// <summary>
/// Orders modules by slot, then name, then catalog number, and stops at the first difference. A
/// null argument sorts after any module, a null receiver sorts before a non-null argument, and two
/// nulls compare as 0.
/// </summary>
public int CompareTo(global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule obj) {
if ((object) this != null) {
if ((object) obj != null) {
int c;
int left = this.slotNumber;
int right = obj.slotNumber;
// Yields -1, 0 or 1 without subtracting, so extreme slots cannot overflow. For example, slot 2
// against slot 5 gives 0 - 1 = -1, while a plain difference such as int.MinValue - 1 would wrap
// around.
c = (left > right ? 1 : 0) - (left < right ? 1 : 0);
if (c < 0) return c;
if (c > 0) return c;
// CompareOrdinal can return any negative or positive int, not only -1 or 1, so only the sign is
// used. A null name sorts before any non-null name.
c = string.CompareOrdinal(this.moduleName, obj.moduleName);
if (c < 0) return c;
if (c > 0) return c;
c = string.CompareOrdinal(this.moduleCatalogNumber, obj.moduleCatalogNumber);
if (c < 0) return c;
// Reached only when c is zero or positive. A positive catalog result is not returned here but
// carried into the helper in c, so the final sign comes from CompareLogixModules.
return global::AddressValidation.RockwellL5xHelpers.CompareLogixModules(this, obj, c, null);
}
return 1;
}

else if ((object) obj != null) {
return -1;
}
return 0;
}

/// <summary>
/// Uses a direct cast with no type test, so an argument of another type throws
/// InvalidCastException. A null argument casts without error and reaches the null branches.
/// </summary>
public int CompareTo(object obj) {
return this.CompareTo(((global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule)obj));
}

/// <summary>
/// Applies the same slot, name and catalog order as the typed CompareTo. The supplied comparer is
/// only passed on to the helper call.
/// </summary>
public int CompareTo(object obj, global::System.Collections.IComparer comp) {
var other = ((global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule)obj);
if ((object) this != null) {
if ((object) other != null) {
int c;
int left = this.slotNumber;
int right = other.slotNumber;
c = (left > right ? 1 : 0) - (left < right ? 1 : 0);
if (c < 0) return c;
if (c > 0) return c;
c = string.CompareOrdinal(this.moduleName, other.moduleName);
if (c < 0) return c;
if (c > 0) return c;
c = string.CompareOrdinal(this.moduleCatalogNumber, other.moduleCatalogNumber);
if (c < 0) return c;
return global::AddressValidation.RockwellL5xHelpers.CompareLogixModulesWithComparer(comp, this, other, c, null);
}
return 1;
}

if ((object) other != null) {
return -1;
}
return 0;
}

/// <summary>
/// Returns 0 for a null receiver. Otherwise the entire hash comes from GetLogixModuleHash, using
/// the supplied comparer.
/// </summary>
public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
return ((object) this == null) ? 0 : global::AddressValidation.RockwellL5xHelpers.GetLogixModuleHash(comp, this, null);
}
/// <summary>
/// Uses F#'s generic equality comparer, so the parameterless hash follows the same structural rules
/// as the comparer-based overload.
/// </summary>
public sealed override int GetHashCode() {
return this.GetHashCode(FSharpCore.LanguagePrimitives.GenericEqualityComparer);
}

/// <summary>
/// Compares the fields in constructor order and returns false at the first mismatch. The point
/// lists are compared last, through the list's own Equals with the supplied comparer.
/// </summary>
public bool Equals(global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule obj, global::System.Collections.IEqualityComparer comp) {
if ((object) this != null) {
if ((object) obj != null) {
if ((this.slotNumber == obj.slotNumber ? true : false)) {
// Static String.Equals is ordinal and case-sensitive, and it treats two null names as equal.
if ((global::System.String.Equals(this.moduleName, obj.moduleName))) {
if ((global::System.String.Equals(this.moduleCatalogNumber, obj.moduleCatalogNumber))) {
if ((global::System.String.Equals(this.moduleKind, obj.moduleKind))) {
if ((this.moduleCapacity == obj.moduleCapacity ? true : false)) {
if ((this.usedSlots == obj.usedSlots ? true : false)) {
var ownPoints = this.ioPoints;
var otherPoints = obj.ioPoints;
return ownPoints.Equals((object) otherPoints, comp);
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
// A null receiver is equal only to a null argument.
return !((object) obj != null);
}
}

/// <summary>
/// A null argument, or one of another type, gives false instead of throwing.
/// </summary>
public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
var self = this;
var other = (obj as global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule);
if ((object) other != null) {
return self.Equals(other, comp);
}
return false;
}

/// <summary>
/// Uses the same field order as the comparer overload. Here, however, the point lists go through
/// F#'s generic equality with equivalence-relation semantics rather than through a supplied
/// comparer.
/// </summary>
public bool Equals(global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule obj) {
if ((object) this != null) {
if ((object) obj != null) {
if ((this.slotNumber == obj.slotNumber ? true : false)) {
if ((global::System.String.Equals(this.moduleName, obj.moduleName))) {
if ((global::System.String.Equals(this.moduleCatalogNumber, obj.moduleCatalogNumber))) {
if ((global::System.String.Equals(this.moduleKind, obj.moduleKind))) {
if ((this.moduleCapacity == obj.moduleCapacity ? true : false)) {
if ((this.usedSlots == obj.usedSlots ? true : false)) {
return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint>>(this.ioPoints, obj.ioPoints);
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return !((object) obj != null);
}
}

/// <summary>
/// Routes to the typed Equals after an as-cast, so a null argument or a non-LogixModule argument
/// simply returns false.
/// </summary>
public sealed override bool Equals(object obj) {
var other = (obj as global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule);
if ((object) other != null) {
return this.Equals(other);
}
else {
return false;
}
}
}
/// <summary>
/// Marked as an F# record like LogixModule. Its nine fields follow constructor order through the
/// Field indexes 0 to 8.
/// </summary>
[global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class RockwellFullControllerPackage : global::System.IEquatable<RockwellFullControllerPackage>, global::System.Collections.IStructuralEquatable, global::System.IComparable<RockwellFullControllerPackage>, global::System.IComparable, global::System.Collections.IStructuralComparable {
          
          // string
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string packageControllerName;
          
          // string
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string projectFilePath;
          
          // FSharpList<Tuple<string, string>>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal FSharpCollections.FSharpList<global::System.Tuple<string, string>> aoiOnlyPairs;
          
          // FSharpList<LogixModule>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal FSharpCollections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule> moduleList;
          
          // FSharpList<Tuple<string, string>>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal FSharpCollections.FSharpList<global::System.Tuple<string, string>> tagRenamePairs;
          
          // int
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int ioMapRungCount;
          
          // int
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int unboundLogicalCount;
          
          // FSharpList<VendorAddressFinding>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal FSharpCollections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> addressFindings;
          
          // string
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string sha256Digest;

    /// <summary>
    /// Primary sort key, compared ordinally. It is also the first field checked by the
    /// comparer-based Equals.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string ControllerName { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.packageControllerName;
} }

    /// <summary>
    /// Checked right after the controller name in the comparer-based Equals. The inline part of
    /// ordering does not look at it.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string ProjectL5x { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.projectFilePath;
} }

    /// <summary>
    /// A list of string pairs that no inline comparison here reads. Any part it plays in equality,
    /// hashing or ordering lies in the helpers.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public FSharpCollections.FSharpList<global::System.Tuple<string,string>> AoiOnlyL5x { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.aoiOnlyPairs;
} }

    /// <summary>
    /// Each LogixModule in this list carries the structural equality and ordering defined above.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public FSharpCollections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule> Modules { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.moduleList;
} }

    /// <summary>
    /// Kept as an F# list of string pairs, so the order given to the constructor is the order read
    /// back.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public FSharpCollections.FSharpList<global::System.Tuple<string,string>> TagRenames { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.tagRenamePairs;
} }

    /// <summary>
    /// Stored as given. No range or sign check is applied to either count.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int IoMapRungs { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.ioMapRungCount;
} }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public int LogicalUnbound { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.unboundLogicalCount;
} }

    /// <summary>
    /// Held exactly as passed in. No method in this type filters or sorts these findings.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public FSharpCollections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> Findings { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.addressFindings;
} }

    /// <summary>
    /// Stored as given. Nothing in this type computes it or checks it against the other fields.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public string Sha256 { [global::System.Diagnostics.DebuggerNonUserCode] get {
return this.sha256Digest;
} }


/// <summary>
/// Keeps this package's fields and properties for the reflection-based %+A printing in ToString.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage))]
public RockwellFullControllerPackage(string controllerName, string projectL5x, FSharpCollections.FSharpList<global::System.Tuple<string,string>> aoiOnlyL5x, FSharpCollections.FSharpList<global::Melronor.Export.PlcVendors.RockwellL5x.LogixModule> modules, FSharpCollections.FSharpList<global::System.Tuple<string,string>> tagRenames, int ioMapRungs, int logicalUnbound, FSharpCollections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> findings, string sha256){
// Assigns every argument unchanged. Null strings and null lists are accepted here without
// complaint.
this.packageControllerName = controllerName;
this.projectFilePath = projectL5x;
this.aoiOnlyPairs = aoiOnlyL5x;
this.moduleList = modules;
this.tagRenamePairs = tagRenames;
this.ioMapRungCount = ioMapRungs;
this.unboundLogicalCount = logicalUnbound;
this.addressFindings = findings;
this.sha256Digest = sha256;
}
/// <summary>
/// Produces F# structured %+A text, which includes the nested module and finding lists.
/// </summary>
public override string ToString() {
return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(((FSharpCore.PrintfFormat<FSharpCore.FSharpFunc<global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage,string>,FSharpCore.Unit,string,string>)(new FSharpCore.PrintfFormat<FSharpCore.FSharpFunc<global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage,string>,FSharpCore.Unit,string,string,global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage>("%+A")))).Invoke(this);
}

/// <summary>
/// Compares only the controller name inline. "Line1" against "Line2" returns a negative value at
/// the differing digit, and equal names leave the decision to CompareControllerPackages.
/// </summary>
public int CompareTo(global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj) {
if ((object) this != null) {
if ((object) obj != null) {
int c;
c = string.CompareOrdinal(this.packageControllerName, obj.packageControllerName);
if (c < 0) return c;
if (c > 0) return c;
// Reached only when the controller names are ordinally equal.
return global::AddressValidation.RockwellL5xHelpers.CompareControllerPackages(this, obj, null);
}
return 1;
}

else if ((object) obj != null) {
return -1;
}
return 0;
}

/// <summary>
/// Uses a direct cast, so an argument of another type throws InvalidCastException, while a null
/// argument falls through to the null branches.
/// </summary>
public int CompareTo(object obj) {
return this.CompareTo(((global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage)obj));
}

/// <summary>
/// Applies the same controller-name-first rule as the typed CompareTo. The comparer is only passed
/// on to the helper.
/// </summary>
public int CompareTo(object obj, global::System.Collections.IComparer comp) {
var other = ((global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage)obj);
if ((object) this != null) {
if ((object) other != null) {
int c;
c = string.CompareOrdinal(this.packageControllerName, other.packageControllerName);
if (c < 0) return c;
if (c > 0) return c;
return global::AddressValidation.RockwellL5xHelpers.CompareControllerPackagesWithComparer(comp, this, other, null);
}
return 1;
}

if ((object) other != null) {
return -1;
}
return 0;
}

/// <summary>
/// Returns 0 for a null receiver. Otherwise the hash is produced entirely by
/// GetControllerPackageHash with the supplied comparer.
/// </summary>
public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
return ((object) this == null) ? 0 : global::AddressValidation.RockwellL5xHelpers.GetControllerPackageHash(comp, this, null);
}
/// <summary>
/// Routes through F#'s generic equality comparer, so the parameterless hash matches the structural
/// overload.
/// </summary>
public sealed override int GetHashCode() {
return this.GetHashCode(FSharpCore.LanguagePrimitives.GenericEqualityComparer);
}

/// <summary>
/// Checks the controller name, then the project path, both ordinally, and returns false at the
/// first mismatch before the helper is called. The remaining fields are left to
/// ControllerPackagesEqualWithComparer.
/// </summary>
public bool Equals(global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj, global::System.Collections.IEqualityComparer comp) {
if ((object) this != null) {
if ((object) obj != null) {
if ((global::System.String.Equals(this.packageControllerName, obj.packageControllerName))) {
if ((global::System.String.Equals(this.projectFilePath, obj.projectFilePath))) {
return global::AddressValidation.RockwellL5xHelpers.ControllerPackagesEqualWithComparer(this, obj, comp, null);
}
else {
return false;
}
}
else {
return false;
}
}
else {
return false;
}
}
else {
return !((object) obj != null);
}
}

/// <summary>
/// A null argument, or one of another type, gives false.
/// </summary>
public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
var self = this;
var other = (obj as global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage);
if ((object) other != null) {
return self.Equals(other, comp);
}
return false;
}

/// <summary>
/// Unlike the comparer overload, this checks no field inline. A non-null receiver hands both
/// packages to ControllerPackagesEqual, with obj passed on even when it is null.
/// </summary>
public bool Equals(global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj) {
if ((object) this != null) {
return global::AddressValidation.RockwellL5xHelpers.ControllerPackagesEqual(this, obj, null);
}
else {
return !((object) obj != null);
}
}

/// <summary>
/// An as-cast sends a RockwellFullControllerPackage argument to the typed Equals. A null argument,
/// or any other type, returns false.
/// </summary>
public sealed override bool Equals(object obj) {
var other = (obj as global::Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage);
if ((object) other != null) {
return this.Equals(other);
}
else {
return false;
}
}
}
}
