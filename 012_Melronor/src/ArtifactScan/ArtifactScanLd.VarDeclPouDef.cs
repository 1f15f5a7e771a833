/*
 * Holds the immutable records for one parsed variable declaration and for one parsed unit
 * definition, plus the small function objects passed as callbacks when scanning XML and wiring
 * elements. A unit definition groups declaration records into input, in-out, output, local and
 * external lists, and adds a set of connector names and an array of numbered element arrays. Both
 * records support value equality, hashing, comparison and `%+A` printing. Comparison, and most of
 * the unit definition's equality and hashing, is handed to static helpers on `ArtifactScanLd`. The
 * remaining classes are stateless singletons or wrappers over one captured dictionary or function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
public static partial class ArtifactScanLd {
/// <summary>
/// Immutable record for one declared variable: name, data type name, derived-block flag, direction
/// text and initial scalar value. Equality and hashing cover all five fields, so two declarations
/// that differ only in initial value are unequal.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
internal sealed class VarDeclInfo : IEquatable<VarDeclInfo>, IStructuralEquatable, IComparable<VarDeclInfo>, IComparable, IStructuralComparable {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string variableName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string typeName2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal bool isDerivedFunctionBlock;

	/// <summary>
	/// Held as free text; nothing in this type checks it against a fixed set of directions.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string directionText;

	/// <summary>
	/// The only field compared and hashed through the structural comparer; the four other fields
	/// use ordinary string and bool comparison.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal Melronor.Ir.ScalarValue initialScalarValue;

	internal string Name {
		[DebuggerNonUserCode]
		get {
			return variableName;
		}
	}

	internal string DataType {
		[DebuggerNonUserCode]
		get {
			return typeName2;
		}
	}

	internal bool IsDerivedFb {
		[DebuggerNonUserCode]
		get {
			return isDerivedFunctionBlock;
		}
	}

	internal string Direction {
		[DebuggerNonUserCode]
		get {
			return directionText;
		}
	}

	internal Melronor.Ir.ScalarValue InitialValue {
		[DebuggerNonUserCode]
		get {
			return initialScalarValue;
		}
	}

	/// <summary>
	/// Stores the arguments unchanged, with no null or empty checks; a null string field later
	/// hashes as 0 and compares equal only to another null.
	/// </summary>
	internal VarDeclInfo(string name, string dataType, bool isDerivedFb, string direction, Melronor.Ir.ScalarValue initialValue) {
		variableName = name;
		typeName2 = dataType;
		isDerivedFunctionBlock = isDerivedFb;
		directionText = direction;
		initialScalarValue = initialValue;
	}

	/// <summary>
	/// `%+A` prints the record in structured form with its field names, which is handy when
	/// inspecting scan results.
	/// </summary>
	public override string ToString() {
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VarDeclInfo, string>>(
			new PrintfFormat<FSharpFunc<VarDeclInfo, string>, Unit, string, string, VarDeclInfo>("%+A")).Invoke(this);
	}

	/// <summary>
	/// A null argument sorts before this instance (result 1); any other field-by-field order comes
	/// from `CompareVarDeclInfo`.
	/// </summary>
	public int CompareTo(VarDeclInfo obj) {
		if (obj == null) {
			return 1;
		}
		return ArtifactScanLd.CompareVarDeclInfo(this, obj, null);
	}

	/// <summary>
	/// A null object casts to a null record and yields 1; an object of any other type throws
	/// `InvalidCastException` instead of returning an ordering.
	/// </summary>
	public int CompareTo(object obj) {
		return CompareTo((VarDeclInfo)obj);
	}

	/// <summary>
	/// Same null and cast rules as the non-generic overload, but the supplied comparer is passed on
	/// so nested values are ordered with it.
	/// </summary>
	public int CompareTo(object obj, IComparer comp) {
		VarDeclInfo other = (VarDeclInfo)obj;
		if (other == null) {
			return 1;
		}
		return ArtifactScanLd.CompareVarDeclInfoWithComparer(comp, this, other, null);
	}

	/// <summary>
	/// Folds the fields in reverse order of declaration, starting from 0. Each step adds the
	/// field's hash to the running value shifted left 6 plus shifted right 2, then adds the
	/// constant. With hash 0 the first step gives the constant plus the initial value's hash. The
	/// arithmetic wraps silently on overflow, since C# is unchecked by default.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp) {
		int hash = 0;
		hash = -1640531527 + (initialScalarValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
		hash = -1640531527 + ((directionText == null ? 0 : directionText.GetHashCode()) + ((hash << 6) + (hash >> 2)));
		// The flag counts as 1 or 0, so flipping it alone still changes the result.
		hash = -1640531527 + ((isDerivedFunctionBlock ? 1 : 0) + ((hash << 6) + (hash >> 2)));
		hash = -1640531527 + ((typeName2 == null ? 0 : typeName2.GetHashCode()) + ((hash << 6) + (hash >> 2)));
		hash = -1640531527 + ((variableName == null ? 0 : variableName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
		return hash;
	}

	/// <summary>
	/// Uses the generic equality comparer, so the initial value is hashed the same way a default F#
	/// structural hash would.
	/// </summary>
	public sealed override int GetHashCode() {
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Null gives false. Strings are compared ordinally and case-sensitively; only the initial
	/// value uses the given comparer.
	/// </summary>
	internal bool Equals(VarDeclInfo obj, IEqualityComparer comp) {
		if (obj == null) {
			return false;
		}
		return string.Equals(variableName, obj.variableName)
			&& string.Equals(typeName2, obj.typeName2)
			&& isDerivedFunctionBlock == obj.isDerivedFunctionBlock
			&& string.Equals(directionText, obj.directionText)
			&& initialScalarValue.Equals((object)obj.initialScalarValue, comp);
	}

	public bool Equals(object obj, IEqualityComparer comp) {
		VarDeclInfo other = obj as VarDeclInfo;
		if (other != null) {
			return Equals(other, comp);
		}
		return false;
	}

	/// <summary>
	/// Same field checks as the comparer overload, but the initial value goes through its own
	/// `Equals`, so both overloads must stay in step with `GetHashCode`.
	/// </summary>
	public bool Equals(VarDeclInfo obj) {
		if (obj == null) {
			return false;
		}
		return string.Equals(variableName, obj.variableName)
			&& string.Equals(typeName2, obj.typeName2)
			&& isDerivedFunctionBlock == obj.isDerivedFunctionBlock
			&& string.Equals(directionText, obj.directionText)
			&& initialScalarValue.Equals(obj.initialScalarValue);
	}

	/// <summary>
	/// Returns false for null or for any object that is not a `VarDeclInfo`, and never throws.
	/// </summary>
	public sealed override bool Equals(object obj) {
		VarDeclInfo other = obj as VarDeclInfo;
		if (other != null) {
			return Equals(other);
		}
		return false;
	}
}

/// <summary>
/// Immutable record for one parsed unit: its name, kind text, five declaration lists, the connector
/// names it uses and its networks. Lists and arrays are kept by reference.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
internal sealed class ParsedPouDef : IEquatable<ParsedPouDef>, IStructuralEquatable, IComparable<ParsedPouDef>, IComparable, IStructuralComparable {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string pouName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string pouKindText;

	/// <summary>
	/// The five lists hold declarations split by section; an empty section is an empty F# list.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<ArtifactScanLd.VarDeclInfo> inputDecls;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<ArtifactScanLd.VarDeclInfo> inOutDecls;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<ArtifactScanLd.VarDeclInfo> outputDecls;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<ArtifactScanLd.VarDeclInfo> localDecls;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<ArtifactScanLd.VarDeclInfo> externalDecls;

	/// <summary>
	/// Set of connector names; being an F# set, duplicates are gone and the names stay sorted.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpSet<string> connectorNameSet;

	/// <summary>
	/// Each entry pairs an integer with that network's elements. The array is mutable, so a caller
	/// changing it after construction changes this record's equality and hash.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal Tuple<int, ArtifactScanLd.LdElement[]>[] networkEntries;

	internal string Name {
		[DebuggerNonUserCode]
		get {
			return pouName;
		}
	}

	internal string PouType {
		[DebuggerNonUserCode]
		get {
			return pouKindText;
		}
	}

	internal FSharpList<ArtifactScanLd.VarDeclInfo> Inputs {
		[DebuggerNonUserCode]
		get {
			return inputDecls;
		}
	}

	internal FSharpList<ArtifactScanLd.VarDeclInfo> InOuts {
		[DebuggerNonUserCode]
		get {
			return inOutDecls;
		}
	}

	internal FSharpList<ArtifactScanLd.VarDeclInfo> Outputs {
		[DebuggerNonUserCode]
		get {
			return outputDecls;
		}
	}

	internal FSharpList<ArtifactScanLd.VarDeclInfo> Locals {
		[DebuggerNonUserCode]
		get {
			return localDecls;
		}
	}

	internal FSharpList<ArtifactScanLd.VarDeclInfo> Externals {
		[DebuggerNonUserCode]
		get {
			return externalDecls;
		}
	}

	internal FSharpSet<string> ConnectorNames {
		[DebuggerNonUserCode]
		get {
			return connectorNameSet;
		}
	}

	internal Tuple<int, ArtifactScanLd.LdElement[]>[] Networks {
		[DebuggerNonUserCode]
		get {
			return networkEntries;
		}
	}

	/// <summary>
	/// Assigns every argument as given; no list, set or array is copied or checked.
	/// </summary>
	internal ParsedPouDef(string name, string pouType, FSharpList<ArtifactScanLd.VarDeclInfo> inputs, FSharpList<ArtifactScanLd.VarDeclInfo> inOuts, FSharpList<ArtifactScanLd.VarDeclInfo> outputs, FSharpList<ArtifactScanLd.VarDeclInfo> locals, FSharpList<ArtifactScanLd.VarDeclInfo> externals, FSharpSet<string> connectorNames, Tuple<int, ArtifactScanLd.LdElement[]>[] networks) {
		pouName = name;
		pouKindText = pouType;
		inputDecls = inputs;
		inOutDecls = inOuts;
		outputDecls = outputs;
		localDecls = locals;
		externalDecls = externals;
		connectorNameSet = connectorNames;
		networkEntries = networks;
	}

	public override string ToString() {
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ParsedPouDef, string>>(
			new PrintfFormat<FSharpFunc<ParsedPouDef, string>, Unit, string, string, ParsedPouDef>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Null sorts first (result 1); all other ordering comes from `ComparePouDef`.
	/// </summary>
	public int CompareTo(ParsedPouDef obj) {
		if (obj == null) {
			return 1;
		}
		return ArtifactScanLd.ComparePouDef(this, obj, null);
	}

	public int CompareTo(object obj) {
		return CompareTo((ParsedPouDef)obj);
	}

	/// <summary>
	/// Same null and cast behaviour as `VarDeclInfo`: a null object returns 1, and any other type
	/// throws during the cast.
	/// </summary>
	public int CompareTo(object obj, IComparer comp) {
		ParsedPouDef other = (ParsedPouDef)obj;
		if (other == null) {
			return 1;
		}
		return ArtifactScanLd.ComparePouDefWithComparer(comp, this, other, null);
	}

	/// <summary>
	/// Hashing lives entirely in `GetPouDefHashCode`, so changing which fields take part in
	/// equality means updating that helper as well.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp) {
		return ArtifactScanLd.GetPouDefHashCode(comp, this, null);
	}

	public sealed override int GetHashCode() {
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Checks the cheap name and kind strings first and stops on a mismatch; only then does
	/// `PouDefEqualsWithComparer` run for the remaining fields.
	/// </summary>
	internal bool Equals(ParsedPouDef obj, IEqualityComparer comp) {
		if (obj == null) {
			return false;
		}
		return string.Equals(pouName, obj.pouName)
			&& string.Equals(pouKindText, obj.pouKindText)
			&& ArtifactScanLd.PouDefEqualsWithComparer(this, obj, comp, null);
	}

	public bool Equals(object obj, IEqualityComparer comp) {
		ParsedPouDef other = obj as ParsedPouDef;
		if (other != null) {
			return Equals(other, comp);
		}
		return false;
	}

	/// <summary>
	/// Unlike the other overload, this one has no null check of its own here and relies on
	/// `PouDefEquals` for all of it.
	/// </summary>
	public bool Equals(ParsedPouDef obj) {
		return ArtifactScanLd.PouDefEquals(this, obj, null);
	}

	public sealed override bool Equals(object obj) {
		ParsedPouDef other = obj as ParsedPouDef;
		if (other != null) {
			return Equals(other);
		}
		return false;
	}
}

/// <summary>
/// Wraps a one-argument string function and forwards each call, so it is the last link in the
/// curried adapter chain.
/// </summary>
[Serializable]
internal sealed class StringFuncAdapter : FSharpFunc<string, string> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FSharpFunc<string, string> innerStringFunc;

	[DebuggerNonUserCode]
	internal StringFuncAdapter(FSharpFunc<string, string> innerStringFunc) {
		this.innerStringFunc = innerStringFunc;
	}

	public override string Invoke(string arg) {
		return innerStringFunc.Invoke(arg);
	}
}

/// <summary>
/// Applies the first of two string arguments, then wraps the returned function so the second call
/// goes through `StringFuncAdapter`.
/// </summary>
[Serializable]
internal sealed class CurriedStringAdapter2 : FSharpFunc<string, FSharpFunc<string, string>> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FSharpFunc<string, FSharpFunc<string, string>> innerCurried2;

	[DebuggerNonUserCode]
	internal CurriedStringAdapter2(FSharpFunc<string, FSharpFunc<string, string>> innerCurried2) {
		this.innerCurried2 = innerCurried2;
	}

	public override FSharpFunc<string, string> Invoke(string arg) {
		FSharpFunc<string, string> clo = innerCurried2.Invoke(arg);
		return new ArtifactScanLd.StringFuncAdapter(clo);
	}
}

[Serializable]
internal sealed class CurriedStringAdapter3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerCurried3;

	[DebuggerNonUserCode]
	internal CurriedStringAdapter3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerCurried3) {
		this.innerCurried3 = innerCurried3;
	}

	public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
		FSharpFunc<string, FSharpFunc<string, string>> clo = innerCurried3.Invoke(arg);
		return new ArtifactScanLd.CurriedStringAdapter2(clo);
	}
}

/// <summary>
/// Entry point for a four-argument curried string function. Each `Invoke` applies one argument and
/// wraps the remaining function in the next smaller adapter: 4, then 3, then 2, then
/// `StringFuncAdapter`, whose fourth call returns the string.
/// </summary>
[Serializable]
internal sealed class CurriedStringAdapter4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerCurried4;

	[DebuggerNonUserCode]
	internal CurriedStringAdapter4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerCurried4) {
		this.innerCurried4 = innerCurried4;
	}

	public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
		FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = innerCurried4.Invoke(arg);
		return new ArtifactScanLd.CurriedStringAdapter3(clo);
	}
}

/// <summary>
/// Predicate that picks out `network` elements by local name only, so it matches in any XML
/// namespace. The match is ordinal and case-sensitive.
/// </summary>
[Serializable]
internal sealed class NetworkElementTest : FSharpFunc<System.Xml.Linq.XElement, bool> {
	[DebuggerNonUserCode]
	internal NetworkElementTest() {
	}

	public override bool Invoke(System.Xml.Linq.XElement e) {
		return string.Equals(((e.Name).LocalName), "network");
	}

	/// <summary>
	/// One shared instance is enough because the predicate holds no state.
	/// </summary>
	internal static readonly ArtifactScanLd.NetworkElementTest Instance = new ArtifactScanLd.NetworkElementTest();
}

/// <summary>
/// Reads the `formalParameter` attribute as an F# option.
/// </summary>
[Serializable]
internal sealed class FormalParameterReader : FSharpFunc<System.Xml.Linq.XElement, FSharpOption<string>> {
	[DebuggerNonUserCode]
	internal FormalParameterReader() {
	}

	public override FSharpOption<string> Invoke(System.Xml.Linq.XElement v) {
		System.Xml.Linq.XAttribute x = v.Attribute((System.Xml.Linq.XName.Get("formalParameter")));
		// Returning null here is how F# represents `None`: a missing attribute is distinct from an
		// empty one.
		if (x == null) {
			return null;
		}
		// An attribute that is present but empty yields `Some("")`, not `None`.
		return Microsoft.FSharp.Core.FSharpOption<string>.Some(x.Value);
	}

	internal static readonly ArtifactScanLd.FormalParameterReader Instance = new ArtifactScanLd.FormalParameterReader();
}

/// <summary>
/// Keeps only ids that are keys in the captured id-to-element dictionary; the dictionary is shared
/// by reference, so later additions change the result.
/// </summary>
[Serializable]
internal sealed class ContainsKeyFilter : FSharpFunc<int, bool> {
	public IDictionary<int, ArtifactScanLd.LdElement> byId;

	[DebuggerNonUserCode]
	internal ContainsKeyFilter(IDictionary<int, ArtifactScanLd.LdElement> byId) {
		this.byId = byId;
	}

	public override bool Invoke(int key) {
		return byId.ContainsKey(key);
	}
}

/// <summary>
/// Projects an incoming connection to its `LocalIdValue`, for use with the id filters above.
/// </summary>
[Serializable]
internal sealed class InConnIdSelector : FSharpFunc<ArtifactScanLd.InConn, int> {
	[DebuggerNonUserCode]
	internal InConnIdSelector() {
	}

	public override int Invoke(ArtifactScanLd.InConn c) {
		return c.LocalIdValue;
	}

	internal static readonly ArtifactScanLd.InConnIdSelector Instance = new ArtifactScanLd.InConnIdSelector();
}

/// <summary>
/// Same key test as `ContainsKeyFilter`, against its own captured dictionary.
/// </summary>
[Serializable]
internal sealed class BlockInputFilter : FSharpFunc<int, bool> {
	public IDictionary<int, ArtifactScanLd.LdElement> byId;

	[DebuggerNonUserCode]
	internal BlockInputFilter(IDictionary<int, ArtifactScanLd.LdElement> byId) {
		this.byId = byId;
	}

	public override bool Invoke(int key) {
		return byId.ContainsKey(key);
	}
}

[Serializable]
internal sealed class InConnIdSelector2 : FSharpFunc<ArtifactScanLd.InConn, int> {
	[DebuggerNonUserCode]
	internal InConnIdSelector2() {
	}

	public override int Invoke(ArtifactScanLd.InConn c) {
		return c.LocalIdValue;
	}

	internal static readonly ArtifactScanLd.InConnIdSelector2 Instance = new ArtifactScanLd.InConnIdSelector2();
}

/// <summary>
/// Drops the string key from a keyed pair and keeps only the connection list, so grouped lists can
/// be flattened.
/// </summary>
[Serializable]
internal sealed class InConnListSelector : FSharpFunc<Tuple<string, FSharpList<ArtifactScanLd.InConn>>, FSharpList<ArtifactScanLd.InConn>> {
	[DebuggerNonUserCode]
	internal InConnListSelector() {
	}

	public override FSharpList<ArtifactScanLd.InConn> Invoke(Tuple<string, FSharpList<ArtifactScanLd.InConn>> tupledArg) {
		return tupledArg.Item2;
	}

	internal static readonly ArtifactScanLd.InConnListSelector Instance = new ArtifactScanLd.InConnListSelector();
}

/// <summary>
/// Projects an element to its `LocalId`, for example to key an id-to-element dictionary.
/// </summary>
[Serializable]
internal sealed class LocalIdSelector : FSharpFunc<ArtifactScanLd.LdElement, int> {
	[DebuggerNonUserCode]
	internal LocalIdSelector() {
	}

	public override int Invoke(ArtifactScanLd.LdElement x) {
		return x.LocalId;
	}

	internal static readonly ArtifactScanLd.LocalIdSelector Instance = new ArtifactScanLd.LocalIdSelector();
}

[Serializable]
internal sealed partial class ConnectorNetworkMapper : FSharpFunc<Tuple<int, IEnumerable<ArtifactScanLd.LdElement>>, Tuple<int, ArtifactScanLd.LdElement[]>> {
	/// <summary>
	/// Name-to-id dictionary shared by reference with whoever built it; every mapping call sees its
	/// current contents.
	/// </summary>
	public Dictionary<string, int> connectorIdByName;

	[DebuggerNonUserCode]
	internal ConnectorNetworkMapper(Dictionary<string, int> connectorIdByName) {
		this.connectorIdByName = connectorIdByName;
	}
}
}
}
