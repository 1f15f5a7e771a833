/*
 * Holds two immutable export records for Siemens TIA output. TiaUserFbBundle carries target
 * metadata, scan and task timing, user function-block names and rung counts, string fields named
 * for LAD, SCL, global DB, PLC tag and WinCC HMI tag XML, and a sha256 string.
 * SiemensOpennessBundle carries the same target metadata with tag table, global DB, SCL and LAD
 * text fields. Each value is set once through its constructor and read back through get-only
 * properties. Equality, ordering and hashing are handed wholly or partly to UserFbBundleComparer
 * or BundleComparer.
 */
using AddressValidation;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

#nullable disable
namespace Melronor.Export.PlcVendors.SiemensTia;

/// <summary>
/// Holds 22 fields, all set by the constructor and exposed only through getters, so a changed value
/// means building a new instance.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TiaUserFbBundle : IEquatable<TiaUserFbBundle>, IStructuralEquatable, IComparable<TiaUserFbBundle>, IComparable, IStructuralComparable
{
	/// <summary>
	/// Backing fields are hidden from the debugger's variable view, which shows the matching public
	/// properties instead. Because the fields are internal, the comparison methods below read them
	/// directly on the other instance, as in obj.targetProfile.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string targetProfile;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string vendor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string plcSeries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string engineeringTool;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string programName;

	/// <summary>
	/// The constructor stores scan period and task cycle unchanged with no range check, so zero or
	/// negative values pass through.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int scanPeriodMs;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string taskScheduleKind;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int taskCycleMs;

	/// <summary>
	/// The constructor keeps whatever list reference it is given. userFbCount is stored separately,
	/// and nothing in this type ties that count to the list's length.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<string> userFbNames;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int userFbCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int userFbBodyRungCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int flatRungCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int minimizedRungCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int mainCompileUnitCount;

	/// <summary>
	/// Stored as passed in; this type does not compute the percentage from flatRungCount and
	/// minimizedRungCount.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal double rungReductionPct;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int directPhysicalOutputWriteTags;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string tiaBlocksLadXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string tiaUserFbScl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string tiaGlobalDbXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string tiaPlcTagsXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string winCcHmiTagsXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string sha256;

	/// <summary>
	/// The CompilationMapping index on each property records its position in the record, from 0 for
	/// TargetProfile through 21 for Sha256, matching the constructor parameter order. Adding or
	/// reordering a field means renumbering these to stay in step.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string TargetProfile
	{
		[DebuggerNonUserCode]
		get
		{
			return targetProfile;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string Vendor
	{
		[DebuggerNonUserCode]
		get
		{
			return vendor;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string PlcSeries
	{
		[DebuggerNonUserCode]
		get
		{
			return plcSeries;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public string EngineeringTool
	{
		[DebuggerNonUserCode]
		get
		{
			return engineeringTool;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public string ProgramName
	{
		[DebuggerNonUserCode]
		get
		{
			return programName;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public int ScanPeriodMs
	{
		[DebuggerNonUserCode]
		get
		{
			return scanPeriodMs;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 6)]
	public string TaskScheduleKind
	{
		[DebuggerNonUserCode]
		get
		{
			return taskScheduleKind;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 7)]
	public int TaskCycleMs
	{
		[DebuggerNonUserCode]
		get
		{
			return taskCycleMs;
		}
	}

	/// <summary>
	/// Returns the stored FSharpList itself. That list type cannot be modified, so callers can't
	/// change the bundle through it.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.Field, 8)]
	public FSharpList<string> UserFbNames
	{
		[DebuggerNonUserCode]
		get
		{
			return userFbNames;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 9)]
	public int UserFbCount
	{
		[DebuggerNonUserCode]
		get
		{
			return userFbCount;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 10)]
	public int UserFbBodyRungCount
	{
		[DebuggerNonUserCode]
		get
		{
			return userFbBodyRungCount;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 11)]
	public int FlatRungCount
	{
		[DebuggerNonUserCode]
		get
		{
			return flatRungCount;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 12)]
	public int MinimizedRungCount
	{
		[DebuggerNonUserCode]
		get
		{
			return minimizedRungCount;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 13)]
	public int MainCompileUnitCount
	{
		[DebuggerNonUserCode]
		get
		{
			return mainCompileUnitCount;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 14)]
	public double RungReductionPct
	{
		[DebuggerNonUserCode]
		get
		{
			return rungReductionPct;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 15)]
	public int DirectPhysicalOutputWriteTags
	{
		[DebuggerNonUserCode]
		get
		{
			return directPhysicalOutputWriteTags;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 16)]
	public string TiaBlocksLadXml
	{
		[DebuggerNonUserCode]
		get
		{
			return tiaBlocksLadXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 17)]
	public string TiaUserFbScl
	{
		[DebuggerNonUserCode]
		get
		{
			return tiaUserFbScl;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 18)]
	public string TiaGlobalDbXml
	{
		[DebuggerNonUserCode]
		get
		{
			return tiaGlobalDbXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 19)]
	public string TiaPlcTagsXml
	{
		[DebuggerNonUserCode]
		get
		{
			return tiaPlcTagsXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 20)]
	public string WinCcHmiTagsXml
	{
		[DebuggerNonUserCode]
		get
		{
			return winCcHmiTagsXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 21)]
	public string Sha256
	{
		[DebuggerNonUserCode]
		get
		{
			return sha256;
		}
	}

	/// <summary>
	/// DynamicDependency tells the trimmer to keep all public and non-public fields and properties
	/// of this type, which ToString's reflection-based "%+A" printing needs in a trimmed app. The
	/// constructor does no validation: null strings, a null list and any numbers are stored as
	/// passed.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaUserFbBundle))]
	public TiaUserFbBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, int scanPeriodMs, string taskScheduleKind, int taskCycleMs, FSharpList<string> userFbNames, int userFbCount, int userFbBodyRungCount, int flatRungCount, int minimizedRungCount, int mainCompileUnitCount, double rungReductionPct, int directPhysicalOutputWriteTags, string tiaBlocksLadXml, string tiaUserFbScl, string tiaGlobalDbXml, string tiaPlcTagsXml, string winCcHmiTagsXml, string sha256)
	{
		this.targetProfile = targetProfile;
		this.vendor = vendor;
		this.plcSeries = plcSeries;
		this.engineeringTool = engineeringTool;
		this.programName = programName;
		this.scanPeriodMs = scanPeriodMs;
		this.taskScheduleKind = taskScheduleKind;
		this.taskCycleMs = taskCycleMs;
		this.userFbNames = userFbNames;
		this.userFbCount = userFbCount;
		this.userFbBodyRungCount = userFbBodyRungCount;
		this.flatRungCount = flatRungCount;
		this.minimizedRungCount = minimizedRungCount;
		this.mainCompileUnitCount = mainCompileUnitCount;
		this.rungReductionPct = rungReductionPct;
		this.directPhysicalOutputWriteTags = directPhysicalOutputWriteTags;
		this.tiaBlocksLadXml = tiaBlocksLadXml;
		this.tiaUserFbScl = tiaUserFbScl;
		this.tiaGlobalDbXml = tiaGlobalDbXml;
		this.tiaPlcTagsXml = tiaPlcTagsXml;
		this.winCcHmiTagsXml = winCcHmiTagsXml;
		this.sha256 = sha256;
	}

	/// <summary>
	/// Formats the whole record with FSharp.Core's structured "%+A" printer, so the text reflects
	/// the field values at call time. The exact layout comes from FSharp.Core, not from this class.
	/// </summary>
	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaUserFbBundle, string>>(new PrintfFormat<FSharpFunc<TiaUserFbBundle, string>, Unit, string, string, TiaUserFbBundle>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Orders by TargetProfile, then Vendor, both with string.CompareOrdinal, and returns the first
	/// nonzero result. Only when both match does UserFbBundleComparer.CompareHeadBlock decide. For
	/// example, profiles "A" against "B" give a negative result at once, without looking at Vendor.
	/// A null argument sorts before this instance, giving 1.
	/// </summary>
	public int CompareTo(TiaUserFbBundle obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int num = 0;
				num = string.CompareOrdinal(targetProfile, obj.targetProfile);
				if (num != 0)
				{
					return num;
				}
				int num2 = string.CompareOrdinal(vendor, obj.vendor);
				if (num2 != 0)
				{
					return num2;
				}
				return UserFbBundleComparer.CompareHeadBlock(this, obj, null);
			}
			return 1;
		}
		if (obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// The cast throws InvalidCastException for a non-null object of another type. A null obj
	/// passes through and returns 1 from the typed overload.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((TiaUserFbBundle)obj);
	}

	/// <summary>
	/// Structural comparison with a supplied IComparer. TargetProfile is compared ordinally first,
	/// and the Vendor result goes together with comp to UserFbBundleComparer.CompareHeadBlockCmp.
	/// The cast at the top throws for a non-null argument that is not a TiaUserFbBundle.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		TiaUserFbBundle tiaUserFbBundle = (TiaUserFbBundle)obj;
		if (this != null)
		{
			if ((TiaUserFbBundle)obj != null)
			{
				int num = string.CompareOrdinal(targetProfile, tiaUserFbBundle.targetProfile);
				if (num != 0)
				{
					return num;
				}
				int num2 = string.CompareOrdinal(vendor, tiaUserFbBundle.vendor);
				if (num2 < 0)
				{
					return num2;
				}
				return UserFbBundleComparer.CompareHeadBlockCmp(comp, this, tiaUserFbBundle, num2, null);
			}
			return 1;
		}
		if ((TiaUserFbBundle)obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Hashing is delegated entirely to UserFbBundleComparer.ComputeBundleHash with the given
	/// comparer. Bundles that Equals reports as equal must hash alike, so any field added to the
	/// equality checks has to reach this hash as well.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this != null)
		{
			return UserFbBundleComparer.ComputeBundleHash(comp, this, null);
		}
		return 0;
	}

	/// <summary>
	/// Routes through FSharp.Core's GenericEqualityComparer, so plain dictionary or set lookups
	/// hash the same way as the structural overload.
	/// </summary>
	public override int GetHashCode()
	{
		return GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Checks five leading strings with static string.Equals, stopping at the first mismatch:
	/// TargetProfile, Vendor, PlcSeries, EngineeringTool, then ProgramName. That comparison is
	/// ordinal and case-sensitive, and two nulls count as equal. The remaining fields are judged by
	/// UserFbBundleComparer.EqualsHeadWithComparer using comp. A null argument gives false.
	/// </summary>
	public bool Equals(TiaUserFbBundle obj, IEqualityComparer comp)
	{
		if (this != null)
		{
			if (obj != null)
			{
				if (string.Equals(targetProfile, obj.targetProfile))
				{
					if (string.Equals(vendor, obj.vendor))
					{
						if (string.Equals(plcSeries, obj.plcSeries))
						{
							if (string.Equals(engineeringTool, obj.engineeringTool))
							{
								if (string.Equals(programName, obj.programName))
								{
									return UserFbBundleComparer.EqualsHeadWithComparer(this, obj, comp, null);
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

	/// <summary>
	/// An argument that is null or not a TiaUserFbBundle yields false without consulting comp.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp)
	{
		TiaUserFbBundle tiaUserFbBundle = this;
		if (obj is TiaUserFbBundle tiaUserFbBundle2)
		{
			return tiaUserFbBundle.Equals(tiaUserFbBundle2, comp);
		}
		return false;
	}

	/// <summary>
	/// Runs the same five ordinal string checks as the comparer overload. The remaining fields go
	/// to UserFbBundleComparer.EqualsStructure, which takes no comparer, so plain and
	/// comparer-based equality end in different helpers.
	/// </summary>
	public bool Equals(TiaUserFbBundle obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				if (string.Equals(targetProfile, obj.targetProfile))
				{
					if (string.Equals(vendor, obj.vendor))
					{
						if (string.Equals(plcSeries, obj.plcSeries))
						{
							if (string.Equals(engineeringTool, obj.engineeringTool))
							{
								if (string.Equals(programName, obj.programName))
								{
									return UserFbBundleComparer.EqualsStructure(this, obj, null);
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

	/// <summary>
	/// The pattern match turns null and foreign types into false before calling the typed Equals.
	/// Object-typed callers therefore get the same answer as Equals(TiaUserFbBundle) for real
	/// bundles.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is TiaUserFbBundle tiaUserFbBundle)
		{
			return Equals(tiaUserFbBundle);
		}
		return false;
	}
}
/// <summary>
/// Holds nine read-only fields: target metadata, string fields for a PLC tag table, a global DB, an
/// SCL program and LAD network XML, and a sha256 string. Comparison, hashing and equality are
/// handed whole to BundleComparer, with no inline string checks.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SiemensOpennessBundle : IEquatable<SiemensOpennessBundle>, IStructuralEquatable, IComparable<SiemensOpennessBundle>, IComparable, IStructuralComparable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string targetProfile;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string vendor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string plcSeries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string engineeringTool;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string plcTagTableXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string globalDbXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string sclProgram;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string flgNetLadXml;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string sha256;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string TargetProfile
	{
		[DebuggerNonUserCode]
		get
		{
			return targetProfile;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string Vendor
	{
		[DebuggerNonUserCode]
		get
		{
			return vendor;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string PlcSeries
	{
		[DebuggerNonUserCode]
		get
		{
			return plcSeries;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public string EngineeringTool
	{
		[DebuggerNonUserCode]
		get
		{
			return engineeringTool;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public string PlcTagTableXml
	{
		[DebuggerNonUserCode]
		get
		{
			return plcTagTableXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public string GlobalDbXml
	{
		[DebuggerNonUserCode]
		get
		{
			return globalDbXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 6)]
	public string SclProgram
	{
		[DebuggerNonUserCode]
		get
		{
			return sclProgram;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 7)]
	public string FlgNetLadXml
	{
		[DebuggerNonUserCode]
		get
		{
			return flgNetLadXml;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 8)]
	public string Sha256
	{
		[DebuggerNonUserCode]
		get
		{
			return sha256;
		}
	}

	/// <summary>
	/// As with TiaUserFbBundle, the trimmer is told to keep all fields and properties for
	/// ToString's printing. The constructor stores the nine arguments without checks, in
	/// CompilationMapping order 0 to 8.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SiemensOpennessBundle))]
	public SiemensOpennessBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string plcTagTableXml, string globalDbXml, string sclProgram, string flgNetLadXml, string sha256)
	{
		this.targetProfile = targetProfile;
		this.vendor = vendor;
		this.plcSeries = plcSeries;
		this.engineeringTool = engineeringTool;
		this.plcTagTableXml = plcTagTableXml;
		this.globalDbXml = globalDbXml;
		this.sclProgram = sclProgram;
		this.flgNetLadXml = flgNetLadXml;
		this.sha256 = sha256;
	}

	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SiemensOpennessBundle, string>>(new PrintfFormat<FSharpFunc<SiemensOpennessBundle, string>, Unit, string, string, SiemensOpennessBundle>("%+A")).Invoke(this);
	}

	/// <summary>
	/// A null argument is not handled here. For a non-null instance, the whole ordering, including
	/// the case where obj is null, is left to BundleComparer.CompareBundles.
	/// </summary>
	public int CompareTo(SiemensOpennessBundle obj)
	{
		if (this != null)
		{
			return BundleComparer.CompareBundles(this, obj, null);
		}
		if (obj != null)
		{
			return -1;
		}
		return 0;
	}

	public int CompareTo(object obj)
	{
		return CompareTo((SiemensOpennessBundle)obj);
	}

	/// <summary>
	/// Both the boxed obj and its cast are passed to BundleComparer.CompareBundlesBoxed, and the
	/// IComparer argument is not forwarded. The cast throws InvalidCastException for a non-null
	/// argument of another type.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		SiemensOpennessBundle siemensOpennessBundle = (SiemensOpennessBundle)obj;
		if (this != null)
		{
			return BundleComparer.CompareBundlesBoxed(this, obj, siemensOpennessBundle, null);
		}
		if ((SiemensOpennessBundle)obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// The hash comes from BundleComparer.ComputeHashCode on this instance alone. comp is not
	/// passed on, so every comparer yields the same hash.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this != null)
		{
			return BundleComparer.ComputeHashCode(this, null);
		}
		return 0;
	}

	public override int GetHashCode()
	{
		return GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// A non-null argument is judged by BundleComparer.EqualsStrict, and a null one gives false.
	/// comp is not forwarded here either.
	/// </summary>
	public bool Equals(SiemensOpennessBundle obj, IEqualityComparer comp)
	{
		if (this != null)
		{
			if (obj != null)
			{
				return BundleComparer.EqualsStrict(this, obj, null);
			}
			return false;
		}
		return obj == null;
	}

	public bool Equals(object obj, IEqualityComparer comp)
	{
		SiemensOpennessBundle siemensOpennessBundle = this;
		if (obj is SiemensOpennessBundle siemensOpennessBundle2)
		{
			return siemensOpennessBundle.Equals(siemensOpennessBundle2, comp);
		}
		return false;
	}

	public override bool Equals(object obj)
	{
		if (obj is SiemensOpennessBundle siemensOpennessBundle)
		{
			return Equals(siemensOpennessBundle);
		}
		return false;
	}

	/// <summary>
	/// BundleComparer.EqualsBundles handles every case, including a null argument. Equals(object)
	/// above has already turned null and foreign types into false before reaching this overload.
	/// </summary>
	public bool Equals(SiemensOpennessBundle obj)
	{
		if (this != null)
		{
			return BundleComparer.EqualsBundles(this, obj, null);
		}
		return obj == null;
	}
}
