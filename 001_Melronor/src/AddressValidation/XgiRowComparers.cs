/*
 * Supplies ordering, hashing and equality routines for channel rows, I/O module slots and hardware
 * parameter records, plus three constant values built once when the type is initialized. Each
 * comparison walks the fields in a fixed order and returns the first nonzero result, so earlier
 * fields decide the order. Hardware parameter comparisons check CPU model, Ethernet address, port
 * and fixed slots first, then hand the remaining fields to a plan-level comparer. Hash routines
 * fold every field into one accumulator in a set order. List fields defer to the list's own
 * structural compare, hash or equality, using either a supplied comparer or the generic one.
 */
namespace AddressValidation;
using System;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Melronor.Export.PlcVendors.LsXgi;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// All state is static; the readonly fields are assigned in the static constructor, which runs
/// before any member is first used, so callers never see them unset. The Unit parameter on each
/// method is never read.
/// </summary>
internal static class XgiRowComparers
{
	/// <summary>
	/// Five model strings built by nested Cons calls, so the first string in the outermost call is
	/// the list head.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static readonly FSharpList<string> CpuModelNames;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static readonly Regex Ipv4Pattern;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static readonly Regex AddressPattern;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static int ParseCounter;

	/// <summary>
	/// Orders two channel rows by logical, symbol, dataType, direction and slotBasis, returning the
	/// first nonzero ordinal comparison. Address and point are not consulted, so rows that differ
	/// only there compare as 0. Ordinal comparison goes by character codes, so "B" sorts before
	/// "a".
	/// </summary>
	internal static int CompareChannelRowsGeneric(XgiChannelRow @this, XgiChannelRow obj, Unit unitVar) {
		int num = string.CompareOrdinal(@this.logical, obj.logical);
		if (num != 0)
			return num;
		int num2 = string.CompareOrdinal(@this.symbol, obj.symbol);
		if (num2 != 0)
			return num2;
		int num3 = string.CompareOrdinal(@this.dataType, obj.dataType);
		if (num3 != 0)
			return num3;
		int num4 = string.CompareOrdinal(@this.direction, obj.direction);
		if (num4 != 0)
			return num4;
		return string.CompareOrdinal(@this.slotBasis, obj.slotBasis);
	}

	/// <summary>
	/// Same field chain and same result as the method above; neither takes a comparer, so both give
	/// identical answers for any pair.
	/// </summary>
	internal static int CompareChannelRows(XgiChannelRow @this, XgiChannelRow objTemp, Unit unitVar) {
		int num = string.CompareOrdinal(@this.logical, objTemp.logical);
		if (num != 0)
			return num;
		int num2 = string.CompareOrdinal(@this.symbol, objTemp.symbol);
		if (num2 != 0)
			return num2;
		int num3 = string.CompareOrdinal(@this.dataType, objTemp.dataType);
		if (num3 != 0)
			return num3;
		int num4 = string.CompareOrdinal(@this.direction, objTemp.direction);
		if (num4 != 0)
			return num4;
		return string.CompareOrdinal(@this.slotBasis, objTemp.slotBasis);
	}

	/// <summary>
	/// Folds seven fields into an accumulator that starts at 0, taking slotBasis first and point
	/// last. Each step sets num to the constant plus the field's hash plus num shifted left 6 plus
	/// num shifted right 2, so swapping values between fields changes the result. A null string
	/// adds 0: with slotBasis null, the first step leaves num equal to the constant.
	/// </summary>
	internal static int HashChannelRow(XgiChannelRow @this, Unit unitVar) {
		int num = 0;
		int num2 = -1640531527;
		string slotBasis = @this.slotBasis;
		num = num2 + ((((object?)slotBasis == null) ? 0 : slotBasis.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num3 = -1640531527;
		string direction = @this.direction;
		num = num3 + ((((object?)direction == null) ? 0 : direction.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num4 = -1640531527;
		string dataType = @this.dataType;
		num = num4 + ((((object?)dataType == null) ? 0 : dataType.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num5 = -1640531527;
		string symbol = @this.symbol;
		num = num5 + ((((object?)symbol == null) ? 0 : symbol.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num6 = -1640531527;
		string logical = @this.logical;
		num = num6 + ((((object?)logical == null) ? 0 : logical.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num7 = -1640531527;
		string address = @this.address;
		num = num7 + ((((object?)address == null) ? 0 : address.GetHashCode()) + ((num << 6) + (num >> 2)));
		// point is an int, so its own value is folded in directly.
		num = -1640531527 + (@this.point + ((num << 6) + (num >> 2)));
		return num;
	}

	/// <summary>
	/// Returns a positive n unchanged without reading either slot. Otherwise it compares moduleName
	/// ordinally, then pointCount, then usedCount, and finally the channel row lists element by
	/// element with the F# generic comparer. kindName, slotIndex and baseIndex take no part in the
	/// ordering.
	/// </summary>
	internal static int CompareIoModuleSlotsGeneric(XgiIoModuleSlot @this, XgiIoModuleSlot obj, int n, Unit unitVar) {
		if (n > 0)
			return n;
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		int num = string.CompareOrdinal(@this.moduleName, obj.moduleName);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		int num3 = @this.pointCount;
		int num4 = obj.pointCount;
		// Yields -1, 0 or 1 without subtracting the counts: pointCount 8 against 16 gives 0 - 1 =
		// -1.
		num = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		num4 = @this.usedCount;
		num3 = obj.usedCount;
		num = ((num4 > num3) ? 1 : 0) - ((num4 < num3) ? 1 : 0);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		return @this.channelRows.CompareTo(obj.channelRows, genericComparer);
	}

	/// <summary>
	/// Same chain as the method above, except that the channel row lists are compared with the
	/// caller's comparer, so element ordering follows whatever comp implements.
	/// </summary>
	internal static int CompareIoModuleSlots(IComparer comp, XgiIoModuleSlot @this, XgiIoModuleSlot objTemp, int n, Unit unitVar) {
		if (n > 0)
			return n;
		int num = string.CompareOrdinal(@this.moduleName, objTemp.moduleName);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		int num3 = @this.pointCount;
		int num4 = objTemp.pointCount;
		num = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		num4 = @this.usedCount;
		num3 = objTemp.usedCount;
		num = ((num4 > num3) ? 1 : 0) - ((num4 < num3) ? 1 : 0);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		return @this.channelRows.CompareTo(objTemp.channelRows, comp);
	}

	/// <summary>
	/// Folds channelRows (hashed through comp), usedCount, pointCount, moduleName, kindName,
	/// slotIndex and baseIndex in that order, using the same shift-and-add step as the channel row
	/// hash; a null name adds 0.
	/// </summary>
	internal static int HashIoModuleSlot(IEqualityComparer comp, XgiIoModuleSlot @this, Unit unitVar) {
		int num = 0;
		int num2 = -1640531527;
		int num3 = @this.channelRows.GetHashCode(comp);
		num = num2 + (num3 + ((num << 6) + (num >> 2)));
		num = -1640531527 + (@this.usedCount + ((num << 6) + (num >> 2)));
		num = -1640531527 + (@this.pointCount + ((num << 6) + (num >> 2)));
		int num4 = -1640531527;
		string moduleName = @this.moduleName;
		num = num4 + ((((object?)moduleName == null) ? 0 : moduleName.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num5 = -1640531527;
		string kindName = @this.kindName;
		num = num5 + ((((object?)kindName == null) ? 0 : kindName.GetHashCode()) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (@this.slotIndex + ((num << 6) + (num >> 2)));
		num = -1640531527 + (@this.baseIndex + ((num << 6) + (num >> 2)));
		return num;
	}

	/// <summary>
	/// Compares the plan part of two hardware parameters: ioSlotList, logicalUnboundRows and
	/// findingList with the generic comparer, then xmlText and sha256Hash ordinally, stopping at
	/// the first difference.
	/// </summary>
	internal static int CompareHardwareParamsByPlan(XgiHardwareParam @this, XgiHardwareParam obj, Unit unitVar) {
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		int num = @this.ioSlotList.CompareTo(obj.ioSlotList, genericComparer);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		num = @this.logicalUnboundRows.CompareTo(obj.logicalUnboundRows, genericComparer);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		num = @this.findingList.CompareTo(obj.findingList, genericComparer);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		num = string.CompareOrdinal(@this.xmlText, obj.xmlText);
		if (num < 0)
			return num;
		if (num > 0)
			return num;
		return string.CompareOrdinal(@this.sha256Hash, obj.sha256Hash);
	}

	/// <summary>
	/// Compares cpuModel, ethernetAddress, xgtPort and fixedSlotList first, so two records with
	/// different CPU models are ordered by model alone. Only a tie on all four reaches the plan
	/// comparison.
	/// </summary>
	internal static int CompareHardwareParams(XgiHardwareParam @this, XgiHardwareParam obj, Unit unitVar) {
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		int num = string.CompareOrdinal(@this.cpuModel, obj.cpuModel);
		if (num != 0)
			return num;
		num = string.CompareOrdinal(@this.ethernetAddress, obj.ethernetAddress);
		if (num != 0)
			return num;
		int num2 = @this.xgtPort;
		int num3 = obj.xgtPort;
		// Three-way sign without subtraction: xgtPort 2004 against 502 gives 1 - 0 = 1.
		num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
		if (num != 0)
			return num;
		num = @this.fixedSlotList.CompareTo(obj.fixedSlotList, genericComparer);
		if (num != 0)
			return num;
		return CompareHardwareParamsByPlan(@this, obj, null);
	}

	/// <summary>
	/// Variant of the plan comparison that passes comp to every list comparison instead of the
	/// generic comparer; the string fields stay ordinal whatever comp is.
	/// </summary>
	internal static int CompareHardwareParamsByPlanWith(IComparer comp, XgiHardwareParam @this, XgiHardwareParam objTemp, Unit unitVar) {
		int num = @this.ioSlotList.CompareTo(objTemp.ioSlotList, comp);
		if (num != 0)
			return num;
		num = @this.logicalUnboundRows.CompareTo(objTemp.logicalUnboundRows, comp);
		if (num != 0)
			return num;
		num = @this.findingList.CompareTo(objTemp.findingList, comp);
		if (num != 0)
			return num;
		num = string.CompareOrdinal(@this.xmlText, objTemp.xmlText);
		if (num != 0)
			return num;
		return string.CompareOrdinal(@this.sha256Hash, objTemp.sha256Hash);
	}

	/// <summary>
	/// Variant of the full comparison that threads comp through fixedSlotList and the plan
	/// comparison, so a custom comparer affects only the list-valued fields.
	/// </summary>
	internal static int CompareHardwareParamsWith(IComparer comp, XgiHardwareParam @this, XgiHardwareParam objTemp, Unit unitVar) {
		int num = string.CompareOrdinal(@this.cpuModel, objTemp.cpuModel);
		if (num != 0)
			return num;
		num = string.CompareOrdinal(@this.ethernetAddress, objTemp.ethernetAddress);
		if (num != 0)
			return num;
		int num2 = @this.xgtPort;
		int num3 = objTemp.xgtPort;
		num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
		if (num != 0)
			return num;
		num = @this.fixedSlotList.CompareTo(objTemp.fixedSlotList, comp);
		if (num != 0)
			return num;
		return CompareHardwareParamsByPlanWith(comp, @this, objTemp, null);
	}

	/// <summary>
	/// Folds the fields in the reverse of the comparison order, from sha256Hash through cpuModel,
	/// with comp used for the four list fields and a null string adding 0.
	/// </summary>
	internal static int HashHardwareParam(IEqualityComparer comp, XgiHardwareParam @this, Unit unitVar) {
		int num = 0;
		int num2 = -1640531527;
		string sha256Hash = @this.sha256Hash;
		num = num2 + ((((object?)sha256Hash == null) ? 0 : sha256Hash.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num3 = -1640531527;
		string xmlText = @this.xmlText;
		num = num3 + ((((object?)xmlText == null) ? 0 : xmlText.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num4 = @this.findingList.GetHashCode(comp);
		num = -1640531527 + (num4 + ((num << 6) + (num >> 2)));
		int num5 = @this.logicalUnboundRows.GetHashCode(comp);
		num = -1640531527 + (num5 + ((num << 6) + (num >> 2)));
		int num6 = @this.ioSlotList.GetHashCode(comp);
		num = -1640531527 + (num6 + ((num << 6) + (num >> 2)));
		int num7 = @this.fixedSlotList.GetHashCode(comp);
		num = -1640531527 + (num7 + ((num << 6) + (num >> 2)));
		num = -1640531527 + (@this.xgtPort + ((num << 6) + (num >> 2)));
		int num8 = -1640531527;
		string ethernetAddress = @this.ethernetAddress;
		num = num8 + ((((object?)ethernetAddress == null) ? 0 : ethernetAddress.GetHashCode()) + ((num << 6) + (num >> 2)));
		int num9 = -1640531527;
		string cpuModel = @this.cpuModel;
		num = num9 + ((((object?)cpuModel == null) ? 0 : cpuModel.GetHashCode()) + ((num << 6) + (num >> 2)));
		return num;
	}

	/// <summary>
	/// Short-circuits at the first unequal field, checking them in comparison order with ordinal
	/// string equality and comp for the lists. obj is dereferenced at once, so it must not be null.
	/// </summary>
	internal static bool EqualHardwareParamsWith(XgiHardwareParam @this, XgiHardwareParam obj, IEqualityComparer comp, Unit unitVar) {
		if (string.Equals(@this.cpuModel, obj.cpuModel) && string.Equals(@this.ethernetAddress, obj.ethernetAddress) && @this.xgtPort == obj.xgtPort && @this.fixedSlotList.Equals(obj.fixedSlotList, comp) && @this.ioSlotList.Equals(obj.ioSlotList, comp) && @this.logicalUnboundRows.Equals(obj.logicalUnboundRows, comp) && @this.findingList.Equals(obj.findingList, comp) && string.Equals(@this.xmlText, obj.xmlText))
			return string.Equals(@this.sha256Hash, obj.sha256Hash);
		return false;
	}

	/// <summary>
	/// Returns false for a null obj, then checks the same fields in the same order as the variant
	/// above, but compares the list fields with F# structural equality instead of a supplied
	/// comparer.
	/// </summary>
	internal static bool EqualHardwareParams(XgiHardwareParam @this, XgiHardwareParam obj, Unit unitVar) {
		if (obj != null)
			if (string.Equals(@this.cpuModel, obj.cpuModel))
				if (string.Equals(@this.ethernetAddress, obj.ethernetAddress))
					if (@this.xgtPort == obj.xgtPort)
						if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<int, string, string>>>(@this.fixedSlotList, obj.fixedSlotList))
							if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<XgiIoModuleSlot>>(@this.ioSlotList, obj.ioSlotList))
								if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow>>(@this.logicalUnboundRows, obj.logicalUnboundRows))
									if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Melronor.Export.Abstractions.VendorAddressFinding>>(@this.findingList, obj.findingList))
										if (string.Equals(@this.xmlText, obj.xmlText))
											return string.Equals(@this.sha256Hash, obj.sha256Hash);
										else
											return false;
									else
										return false;
								else
									return false;
							else
								return false;
						else
							return false;
					else
						return false;
				else
					return false;
			else
				return false;
		else
			return false;
	}

	/// <summary>
	/// Builds the three readonly values exactly once, so matching code reuses the same Regex
	/// instances instead of constructing new ones per call.
	/// </summary>
	static XgiRowComparers() {
		CpuModelNames = FSharpList<string>.Cons("XGI-CPUUN", FSharpList<string>.Cons("XGI-CPUU", FSharpList<string>.Cons("XGI-CPUH", FSharpList<string>.Cons("XGI-CPUS", FSharpList<string>.Cons("XGI-CPUE", FSharpList<string>.Empty)))));
		Ipv4Pattern = new Regex("^(25[0-5]|2[0-4]\\d|1\\d\\d|[1-9]?\\d)(\\.(25[0-5]|2[0-4]\\d|1\\d\\d|[1-9]?\\d)){3}$", RegexOptions.CultureInvariant);
		AddressPattern = new Regex("^%([IQ])([XWD])(\\d+)\\.(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);
	}
}
