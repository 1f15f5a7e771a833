/*
 * Defines two immutable record types for electrical export results: RackAllocation, which bundles
 * the settings and layout outcome for one vendor and rack (channel rows, bindings, sizings, module
 * allocations, DO pairs, diagnostics, status texts and the lists of rows set aside), and
 * PowerBudgetLine, one milliamp row of a power budget. Each is filled once through its constructor
 * and then read through get-only properties. Equality, hashing and ordering check a few fields
 * locally and pass the remaining work to ElectricalModelComparers. RackAllocation orders by Vendor
 * before anything else.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using App.Reporting;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.Abstractions.IoChannelPlan;

namespace Melronor.Export.Electrical {
	/// <summary>
	/// Holds one rack's allocation result together with the inputs that produced it. No field can
	/// change after construction, so a changed result means building a new instance.
	/// </summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.RecordType)]
	public sealed class RackAllocation : IEquatable<RackAllocation>, IStructuralEquatable, IComparable<RackAllocation>, IComparable, IStructuralComparable {
		/// <summary>
		/// Vendor is the first ordering key: both CompareTo overloads compare it ordinally before
		/// consulting anything else.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string vendorName;

		/// <summary>
		/// Compared with double == in Equals(obj, comp), so a NaN spare percentage never matches,
		/// not even itself.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double sparePercentValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool interposingRelayEnabled;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int rackNumber;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<IoChannelRow> channelRows;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, IoChannelBindingV2> bindingsByName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, string> addressBasisByKey;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<KindSizing> kindSizingList;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<ModuleAllocation> moduleAllocationList;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<DoChannelPair> doChannelPairList;

		/// <summary>
		/// Each entry is a triple of strings. This type only carries the list and gives the parts
		/// no meaning of its own.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<Tuple<string, string, string>> unpairedMutexList;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<AddressLayoutDiagnostic> diagnosticList;

		/// <summary>
		/// Rows set aside as unplaced conflicts, logically unbound or unsupported text each have
		/// their own list, kept apart from Channels.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<IoChannelRow> unplacedConflictRows;

		/// <summary>
		/// Status texts are stored verbatim and nothing in this type reads or parses them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string layoutStatusText;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string procurementStatusText;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<IoChannelRow> logicalUnboundRows;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<IoChannelRow> unsupportedTextRows;

		/// <summary>
		/// The CompilationMapping field indices set the record's positional order. This is the
		/// order the constructor takes its arguments and the order %+A prints the fields.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public string Vendor
		{
			[DebuggerNonUserCode]
			get
			{
				return vendorName;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 1)]
		public double SparePercent
		{
			[DebuggerNonUserCode]
			get
			{
				return sparePercentValue;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 2)]
		public bool UseInterposingRelay
		{
			[DebuggerNonUserCode]
			get
			{
				return interposingRelayEnabled;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 3)]
		public int Rack
		{
			[DebuggerNonUserCode]
			get
			{
				return rackNumber;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 4)]
		public FSharpList<IoChannelRow> Channels
		{
			[DebuggerNonUserCode]
			get
			{
				return channelRows;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 5)]
		public FSharpMap<string, IoChannelBindingV2> Bindings
		{
			[DebuggerNonUserCode]
			get
			{
				return bindingsByName;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 6)]
		public FSharpMap<string, string> AddressBasis
		{
			[DebuggerNonUserCode]
			get
			{
				return addressBasisByKey;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 7)]
		public FSharpList<KindSizing> Sizings
		{
			[DebuggerNonUserCode]
			get
			{
				return kindSizingList;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 8)]
		public FSharpList<ModuleAllocation> Modules
		{
			[DebuggerNonUserCode]
			get
			{
				return moduleAllocationList;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 9)]
		public FSharpList<DoChannelPair> Pairs
		{
			[DebuggerNonUserCode]
			get
			{
				return doChannelPairList;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 10)]
		public FSharpList<Tuple<string, string, string>> UnpairedMutexes
		{
			[DebuggerNonUserCode]
			get
			{
				return unpairedMutexList;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 11)]
		public FSharpList<AddressLayoutDiagnostic> Diagnostics
		{
			[DebuggerNonUserCode]
			get
			{
				return diagnosticList;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 12)]
		public FSharpList<IoChannelRow> UnplacedConflicts
		{
			[DebuggerNonUserCode]
			get
			{
				return unplacedConflictRows;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 13)]
		public string LayoutStatus
		{
			[DebuggerNonUserCode]
			get
			{
				return layoutStatusText;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 14)]
		public string ProcurementStatus
		{
			[DebuggerNonUserCode]
			get
			{
				return procurementStatusText;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 15)]
		public FSharpList<IoChannelRow> LogicalUnbound
		{
			[DebuggerNonUserCode]
			get
			{
				return logicalUnboundRows;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 16)]
		public FSharpList<IoChannelRow> UnsupportedText
		{
			[DebuggerNonUserCode]
			get
			{
				return unsupportedTextRows;
			}
		}

		/// <summary>
		/// DynamicDependency keeps every field and property from being trimmed, because %+A
		/// formatting reads them by reflection.
		/// </summary>
		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RackAllocation))]
		public RackAllocation(string vendor, double sparePercent, bool useInterposingRelay, int rack, FSharpList<IoChannelRow> channels, FSharpMap<string, IoChannelBindingV2> bindings, FSharpMap<string, string> addressBasis, FSharpList<KindSizing> sizings, FSharpList<ModuleAllocation> modules, FSharpList<DoChannelPair> pairs, FSharpList<Tuple<string, string, string>> unpairedMutexes, FSharpList<AddressLayoutDiagnostic> diagnostics, FSharpList<IoChannelRow> unplacedConflicts, string layoutStatus, string procurementStatus, FSharpList<IoChannelRow> logicalUnbound, FSharpList<IoChannelRow> unsupportedText) {
			// Each argument is stored as given, with no null or range checks. Lists and maps are
			// held by reference rather than copied.
			vendorName = vendor;
			sparePercentValue = sparePercent;
			interposingRelayEnabled = useInterposingRelay;
			rackNumber = rack;
			channelRows = channels;
			bindingsByName = bindings;
			addressBasisByKey = addressBasis;
			kindSizingList = sizings;
			moduleAllocationList = modules;
			doChannelPairList = pairs;
			unpairedMutexList = unpairedMutexes;
			diagnosticList = diagnostics;
			unplacedConflictRows = unplacedConflicts;
			layoutStatusText = layoutStatus;
			procurementStatusText = procurementStatus;
			logicalUnboundRows = logicalUnbound;
			unsupportedTextRows = unsupportedText;
		}

		/// <summary>
		/// %+A renders the record structurally with field names and recurses into the lists and
		/// maps, so the text grows with the number of channels and diagnostics.
		/// </summary>
		public override string ToString() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RackAllocation, string>>((PrintfFormat<FSharpFunc<RackAllocation, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<RackAllocation, string>, Unit, string, string, RackAllocation>("%+A")).Invoke(this);
		}

		/// <summary>
		/// A null argument sorts before any instance, and two nulls compare equal. Otherwise the
		/// ordinal Vendor comparison decides: "ABB" against "Beckhoff" returns a negative value.
		/// Only equal vendors fall through to ElectricalModelComparers for the other fields.
		/// </summary>
		public int CompareTo(RackAllocation obj) {
			if (this != null) {
				if (obj != null) {
					int num = string.CompareOrdinal(vendorName, obj.vendorName);
					if (num < 0) {
						return num;
					}
					if (num > 0) {
						return num;
					}
					return ElectricalModelComparers.CompareRackAllocations(this, obj, null);
				}
				return 1;
			}
			if (obj != null) {
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// The cast throws InvalidCastException for an argument of another type. A null argument
		/// casts to null and yields 1.
		/// </summary>
		public int CompareTo(object obj) {
			return CompareTo((RackAllocation)obj);
		}

		/// <summary>
		/// Uses the same Vendor-first ordering as CompareTo(RackAllocation), but the remaining
		/// fields are compared with the supplied comparer rather than the default one.
		/// </summary>
		public int CompareTo(object obj, IComparer comp) {
			RackAllocation rackAllocation = (RackAllocation)obj;
			if (this != null) {
				if (((RackAllocation)obj) != null) {
					int num = string.CompareOrdinal(vendorName, rackAllocation.vendorName);
					if (num < 0) {
						return num;
					}
					if (num > 0) {
						return num;
					}
					return ElectricalModelComparers.CompareRackAllocationsWith(comp, this, rackAllocation, null);
				}
				return 1;
			}
			if (((RackAllocation)obj) != null) {
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// The hash is computed entirely by ElectricalModelComparers with the given comparer. It
		/// has to agree with Equals, so any field added to equality must also feed the hash.
		/// </summary>
		public int GetHashCode(IEqualityComparer comp) {
			if (this != null) {
				return ElectricalModelComparers.HashRackAllocation(comp, this, null);
			}
			return 0;
		}

		/// <summary>
		/// Uses LanguagePrimitives.GenericEqualityComparer, so hashing with no comparer gives the
		/// same result as hashing with the generic one.
		/// </summary>
		public sealed override int GetHashCode() {
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Runs the cheap checks first: Vendor by ordinal string equality, then SparePercent, then
		/// the relay flag. Any mismatch returns false before ElectricalModelComparers examines the
		/// collections, and a null obj against an instance is false.
		/// </summary>
		public bool Equals(RackAllocation obj, IEqualityComparer comp) {
			if (this != null) {
				if (obj != null) {
					if (string.Equals(vendorName, obj.vendorName)) {
						if (sparePercentValue == obj.sparePercentValue) {
							if (interposingRelayEnabled == obj.interposingRelayEnabled) {
								return ElectricalModelComparers.RackAllocationEqualsWith(this, obj, comp, null);
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return !(obj != null);
		}

		/// <summary>
		/// Any argument that is not a RackAllocation, null included, is unequal, and no exception
		/// is thrown.
		/// </summary>
		public bool Equals(object obj, IEqualityComparer comp) {
			RackAllocation rackAllocation = this;
			if (obj is RackAllocation rackAllocation2) {
				return rackAllocation.Equals(rackAllocation2, comp);
			}
			return false;
		}

		/// <summary>
		/// Passes every field, and the null case for obj, to RackAllocationEquals. Unlike the
		/// comparer overload, it does not pre-check Vendor here.
		/// </summary>
		public bool Equals(RackAllocation obj) {
			if (this != null) {
				return ElectricalModelComparers.RackAllocationEquals(this, obj, null);
			}
			return !(obj != null);
		}

		/// <summary>
		/// Typed arguments go to Equals(RackAllocation), while null and other types return false.
		/// </summary>
		public sealed override bool Equals(object obj) {
			if (obj is RackAllocation rackAllocation) {
				return Equals(rackAllocation);
			}
			return false;
		}
	}
	/// <summary>
	/// One budget row: item, quantity, per-unit milliamps, factor, total milliamps, basis text and
	/// an editable flag. TotalMa is stored exactly as passed, and this type never derives it from
	/// Quantity, MaEach or Factor, so whoever builds a line must keep these values consistent.
	/// </summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.RecordType)]
	public sealed class PowerBudgetLine : IEquatable<PowerBudgetLine>, IStructuralEquatable, IComparable<PowerBudgetLine>, IComparable, IStructuralComparable {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string itemName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int quantityCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double maPerUnit;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double scaleFactor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double totalMilliamps;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string basisText;

		/// <summary>
		/// The editable flag takes part in Equals(obj, comp), so two lines that differ only in this
		/// flag are unequal there.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool isEditable;

		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public string Item
		{
			[DebuggerNonUserCode]
			get
			{
				return itemName;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 1)]
		public int Quantity
		{
			[DebuggerNonUserCode]
			get
			{
				return quantityCount;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 2)]
		public double MaEach
		{
			[DebuggerNonUserCode]
			get
			{
				return maPerUnit;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 3)]
		public double Factor
		{
			[DebuggerNonUserCode]
			get
			{
				return scaleFactor;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 4)]
		public double TotalMa
		{
			[DebuggerNonUserCode]
			get
			{
				return totalMilliamps;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 5)]
		public string Basis
		{
			[DebuggerNonUserCode]
			get
			{
				return basisText;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 6)]
		public bool Editable
		{
			[DebuggerNonUserCode]
			get
			{
				return isEditable;
			}
		}

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PowerBudgetLine))]
		public PowerBudgetLine(string item, int quantity, double maEach, double factor, double totalMa, string basis, bool editable) {
			itemName = item;
			quantityCount = quantity;
			maPerUnit = maEach;
			scaleFactor = factor;
			totalMilliamps = totalMa;
			basisText = basis;
			isEditable = editable;
		}

		public override string ToString() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PowerBudgetLine, string>>((PrintfFormat<FSharpFunc<PowerBudgetLine, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<PowerBudgetLine, string>, Unit, string, string, PowerBudgetLine>("%+A")).Invoke(this);
		}

		/// <summary>
		/// A null argument sorts before an instance. Two instances are ordered entirely by
		/// ComparePowerBudgetLines, with no field checked here first.
		/// </summary>
		public int CompareTo(PowerBudgetLine obj) {
			if (this != null) {
				if (obj != null) {
					return ElectricalModelComparers.ComparePowerBudgetLines(this, obj, null);
				}
				return 1;
			}
			if (obj != null) {
				return -1;
			}
			return 0;
		}

		public int CompareTo(object obj) {
			return CompareTo((PowerBudgetLine)obj);
		}

		/// <summary>
		/// The cast throws for an argument of another type, and a null argument yields 1.
		/// </summary>
		public int CompareTo(object obj, IComparer comp) {
			PowerBudgetLine powerBudgetLine = (PowerBudgetLine)obj;
			if (this != null) {
				if (((PowerBudgetLine)obj) != null) {
					return ElectricalModelComparers.ComparePowerBudgetLinesWith(comp, this, powerBudgetLine, null);
				}
				return 1;
			}
			if (((PowerBudgetLine)obj) != null) {
				return -1;
			}
			return 0;
		}

		public int GetHashCode(IEqualityComparer comp) {
			if (this != null) {
				return ElectricalModelComparers.HashPowerBudgetLine(comp, this, null);
			}
			return 0;
		}

		public sealed override int GetHashCode() {
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Compares all seven fields in declaration order, using ordinal string equality and == for
		/// the numbers, and stops at the first mismatch. A NaN in MaEach, Factor or TotalMa
		/// therefore makes two lines unequal here.
		/// </summary>
		public bool Equals(PowerBudgetLine obj, IEqualityComparer comp) {
			if (this != null) {
				if (obj != null) {
					if (string.Equals(itemName, obj.itemName)) {
						if (quantityCount == obj.quantityCount) {
							if (maPerUnit == obj.maPerUnit) {
								if (scaleFactor == obj.scaleFactor) {
									if (totalMilliamps == obj.totalMilliamps) {
										if (string.Equals(basisText, obj.basisText)) {
											return isEditable == obj.isEditable;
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
			return !(obj != null);
		}

		public bool Equals(object obj, IEqualityComparer comp) {
			PowerBudgetLine powerBudgetLine = this;
			if (obj is PowerBudgetLine powerBudgetLine2) {
				return powerBudgetLine.Equals(powerBudgetLine2, comp);
			}
			return false;
		}

		/// <summary>
		/// Checks Item and Quantity first, so lines with quantities 4 and 5 return false without
		/// calling ElectricalModelComparers. Only when both match does PowerBudgetLineEquals decide
		/// the remaining fields.
		/// </summary>
		public bool Equals(PowerBudgetLine obj) {
			if (this != null) {
				if (obj != null) {
					if (string.Equals(itemName, obj.itemName)) {
						if (quantityCount == obj.quantityCount) {
							return ElectricalModelComparers.PowerBudgetLineEquals(this, obj, null);
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return !(obj != null);
		}

		/// <summary>
		/// Null and non-PowerBudgetLine arguments return false, and typed ones go to
		/// Equals(PowerBudgetLine).
		/// </summary>
		public sealed override bool Equals(object obj) {
			if (obj is PowerBudgetLine powerBudgetLine) {
				return Equals(powerBudgetLine);
			}
			return false;
		}
	}
}
