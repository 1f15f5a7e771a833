/*
 * Holds the built-in defaults for a mapper configuration along with the structural helpers for
 * that configuration's records. A static constructor fills every list and JSON option field once,
 * before the class is first used. The list fields contain regex patterns, suffix pairs, keyword
 * lists and rule records that consuming code reads as fixed tables. The helper methods give
 * lexicographic ordering for synonym groups, a combined hash for a mapper configuration and two
 * chains of section-by-section equality checks. Each chain ends by calling the next section's
 * method only when every field in the current section matches.
 */
using System;
using System.Collections;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Mapper;

namespace Patterns;

/// <summary>
/// Static holder with no instance state, so the readonly lists are shared by every caller in the
/// process.
/// </summary>
internal static class MapperDefaults
{
	/// <summary>
	/// Filled in the static constructor from the shared read-override options after
	/// case-insensitive property matching has been switched on.
	/// </summary>
	internal static readonly JsonSerializerOptions CaseInsensitiveOptions;

	internal static JsonSerializerOptions DefaultOptions;

	internal static readonly JsonSerializerOptions IndentedOptions;

	internal static JsonSerializerOptions FallbackOptions;

	/// <summary>
	/// Each pattern captures a base name in group 1 and a slot marker in group 2, and the list
	/// order is preserved.
	/// </summary>
	internal static readonly FSharpList<string> SlotNamePatterns;

	/// <summary>
	/// Each tuple is an output-side suffix paired with the suffix expected on the matching feedback
	/// or input side, such as "_CMD" paired with "_FB".
	/// </summary>
	internal static readonly FSharpList<Tuple<string, string>> SuffixReplacements;

	/// <summary>
	/// Mixed-script action words that can appear in signal names or comments, and the list holds
	/// both Latin abbreviations and full words.
	/// </summary>
	internal static readonly FSharpList<string> ActionKeywords;

	internal static readonly FSharpList<string> DeviceTypeKeywords;

	internal static readonly FSharpList<string> DeviceSuffixes;

	/// <summary>
	/// Regex-style find/replace pairs that use anchors, so "^" ties a pattern to the start of the
	/// name and "$" ties it to the end.
	/// </summary>
	internal static readonly FSharpList<Tuple<string, string>> PatternReplacements;

	internal static readonly FSharpList<string> SignalKeywords;

	internal static readonly FSharpList<string> DevicePrefixes;

	internal static readonly FSharpList<string> ReservedTags;

	/// <summary>
	/// Each rule holds a source suffix, a target suffix and a human-readable description, in that
	/// constructor order.
	/// </summary>
	internal static readonly FSharpList<SymmetryRule> SymmetryRules;

	internal static readonly FSharpList<ExplicitMappingRule> ExplicitMappingRules;

	/// <summary>
	/// Ordered by CompareSynonymGroups and CompareSynonymGroupsWithComparer when these records are
	/// compared.
	/// </summary>
	internal static readonly FSharpList<SynonymGroup> SynonymGroups;

	internal static readonly FSharpList<string> SensingNames;

	internal static readonly FSharpList<string> CheckNames;

	internal static readonly FSharpList<string> StopperNames;

	internal static readonly FSharpList<string> UpNames;

	internal static readonly FSharpList<string> OriginRotateNames;

	internal static readonly FSharpList<string> RotateNames;

	internal static readonly FSharpList<string> TurnNames;

	internal static readonly FSharpList<string> UpDownPrefixes;

	/// <summary>
	/// Single default mapping set, built last in the static constructor.
	/// </summary>
	internal static readonly FSharpList<MappingSet> MappingSets;

	internal static int LoadCount;

	/// <summary>
	/// Orders two synonym groups lexicographically by canonical, aliases, opposite,
	/// verticalOpposite and then excludes, and returns the first non-zero result. For example,
	/// canonical "A" against "B" returns a negative value at once, and none of the later fields are
	/// read.
	/// </summary>
	internal static int CompareSynonymGroups(SynonymGroup self, SynonymGroup obj, Unit unit)
	{
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		// Ordinal comparison compares raw UTF-16 code units without culture rules, and a null
		// string sorts before any non-null string.
		int num = string.CompareOrdinal(self.canonical, obj.canonical);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		// The alias lists are compared structurally, element by element, using the F# generic
		// comparer.
		int num2 = self.aliases.CompareTo(obj.aliases, genericComparer);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num3 = string.CompareOrdinal(self.opposite, obj.opposite);
		if (num3 < 0)
		{
			return num3;
		}
		if (num3 > 0)
		{
			return num3;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num4 = string.CompareOrdinal(self.verticalOpposite, obj.verticalOpposite);
		if (num4 < 0)
		{
			return num4;
		}
		if (num4 > 0)
		{
			return num4;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		// Once the first four fields tie, the exclude lists decide the result, and 0 means the two
		// groups are equal in every compared field.
		return self.excludes.CompareTo(obj.excludes, genericComparer);
	}

	/// <summary>
	/// Uses the same field order and tie-breaking as CompareSynonymGroups, except that the caller
	/// supplies the comparer for the two list fields and the string fields still use ordinal
	/// comparison.
	/// </summary>
	internal static int CompareSynonymGroupsWithComparer(IComparer comp, SynonymGroup self, SynonymGroup objTemp, Unit unit)
	{
		int num = string.CompareOrdinal(self.canonical, objTemp.canonical);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		int num2 = self.aliases.CompareTo(objTemp.aliases, comp);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		int num3 = string.CompareOrdinal(self.opposite, objTemp.opposite);
		if (num3 < 0)
		{
			return num3;
		}
		if (num3 > 0)
		{
			return num3;
		}
		int num4 = string.CompareOrdinal(self.verticalOpposite, objTemp.verticalOpposite);
		if (num4 < 0)
		{
			return num4;
		}
		if (num4 > 0)
		{
			return num4;
		}
		return self.excludes.CompareTo(objTemp.excludes, comp);
	}

	/// <summary>
	/// Folds the configuration's fields into one int, one field per step. Each step adds a fixed
	/// constant, the field's hash and a shifted mix of the running value. Changing the order of the
	/// steps changes every resulting hash.
	/// </summary>
	internal static int GetMapperConfigHash(IEqualityComparer comp, MapperConfig self, Unit unit)
	{
		int num = 0;
		// With num starting at 0, the shift terms are 0, so for maxMergeWorksPerComp = 3 this step
		// gives -1640531527 + 3 = -1640531524. Later steps add (num << 6) + (num >> 2) of the
		// previous value, and in C#'s default unchecked context any overflow wraps around.
		num = -1640531527 + (self.maxMergeWorksPerComp + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.partSensorKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		// The double is hashed through the supplied comparer rather than used directly as an int.
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, self.similarityThreshold) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.compoundApiPrefixes.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.rotaryTurnSensorApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.rotaryRotateApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.rotaryTurnTriggerApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		string cylToken = self.rotaryCylToken;
		int num2;
		// A null token contributes 0, so a null token and a token whose hash happens to be 0 feed
		// the same value into the mix.
		if (cylToken == null)
		{
			num2 = 0;
		}
		else
		{
			num2 = cylToken.GetHashCode();
		}
		num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
		string deviceToken = self.rotaryDeviceToken;
		int num3;
		if (deviceToken == null)
		{
			num3 = 0;
		}
		else
		{
			num3 = deviceToken.GetHashCode();
		}
		num = -1640531527 + (num3 + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.stopperSiblingApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.stopperApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.noInMatchDeviceKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.noInMatchApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.synonymGroups.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, self.flowSiteOverrides) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.melsecKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.explicitMappings.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.symmetryRules.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.mappingSets.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.outputKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.compoundSuffixes.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.ioTypeTokens.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.workSplitDepth + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.displayRemoveTokens.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.flowInclusions.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.flowKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.deviceKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.apiKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.flowCapacityPatterns.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.outInSuffixPairs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, self.durations) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.stationPatterns.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.memoryRegex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.koreanExclusions.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.koreanWorkState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.deviceFbSuffix.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (self.deviceCmdSuffix.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		string vendor = self.vendor;
		int num4;
		if (vendor == null)
		{
			num4 = 0;
		}
		else
		{
			num4 = vendor.GetHashCode();
		}
		num = -1640531527 + (num4 + ((num << 6) + (num >> 2)));
		// Vendor and version are mixed in last, and string hash codes in modern .NET change from
		// one process run to the next, so this result is only comparable within a single process.
		num = -1640531527 + (self.version + ((num << 6) + (num >> 2)));
		return num;
	}

	/// <summary>
	/// Last link of the comparer-based equality chain, reached only after EqualMatchSections has
	/// matched all of its own fields.
	/// </summary>
	internal static bool EqualLookupSections(MapperConfig self, MapperConfig obj, IEqualityComparer comp, Unit unit)
	{
		if (self.rotaryTurnTriggerApis.Equals(obj.rotaryTurnTriggerApis, comp))
		{
			if (self.rotaryRotateApis.Equals(obj.rotaryRotateApis, comp))
			{
				if (self.rotaryTurnSensorApis.Equals(obj.rotaryTurnSensorApis, comp))
				{
					if (self.compoundApiPrefixes.Equals(obj.compoundApiPrefixes, comp))
					{
						// Uses plain == on the doubles, so two NaN thresholds compare unequal
						// here, unlike the NaN handling in EqualTailSections.
						if (self.similarityThreshold == obj.similarityThreshold)
						{
							if (self.partSensorKeywords.Equals(obj.partSensorKeywords, comp))
							{
								return self.maxMergeWorksPerComp == obj.maxMergeWorksPerComp;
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

	/// <summary>
	/// Compares the synonym, no-match, stopper and rotary-token fields, and then passes control to
	/// EqualLookupSections.
	/// </summary>
	internal static bool EqualMatchSections(MapperConfig self, MapperConfig obj, IEqualityComparer comp, Unit unit)
	{
		if (self.synonymGroups.Equals(obj.synonymGroups, comp))
		{
			if (self.noInMatchApis.Equals(obj.noInMatchApis, comp))
			{
				if (self.noInMatchDeviceKeywords.Equals(obj.noInMatchDeviceKeywords, comp))
				{
					if (self.stopperApis.Equals(obj.stopperApis, comp))
					{
						if (self.stopperSiblingApis.Equals(obj.stopperSiblingApis, comp))
						{
							// Static string.Equals is ordinal and treats two nulls as equal, while
							// null against a non-null string is unequal.
							if (string.Equals(self.rotaryDeviceToken, obj.rotaryDeviceToken))
							{
								if (string.Equals(self.rotaryCylToken, obj.rotaryCylToken))
								{
									return EqualLookupSections(self, obj, comp, null);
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

	/// <summary>
	/// Compares the rule-related lists and flowSiteOverrides, and continues to EqualMatchSections
	/// only when all of them are equal.
	/// </summary>
	internal static bool EqualRuleSections(MapperConfig self, MapperConfig obj, IEqualityComparer comp, Unit unit)
	{
		if (self.compoundSuffixes.Equals(obj.compoundSuffixes, comp))
		{
			if (self.outputKeywords.Equals(obj.outputKeywords, comp))
			{
				if (self.mappingSets.Equals(obj.mappingSets, comp))
				{
					if (self.symmetryRules.Equals(obj.symmetryRules, comp))
					{
						if (self.explicitMappings.Equals(obj.explicitMappings, comp))
						{
							if (self.melsecKeywords.Equals(obj.melsecKeywords, comp))
							{
								// flowSiteOverrides is compared through the generic equality
								// helper with the caller's comparer, not through a list Equals
								// call.
								if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.flowSiteOverrides, obj.flowSiteOverrides))
								{
									return EqualMatchSections(self, obj, comp, null);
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

	/// <summary>
	/// Compares the keyword, inclusion, display and IO-token fields and workSplitDepth, and then
	/// continues to EqualRuleSections.
	/// </summary>
	internal static bool EqualPatternSections(MapperConfig self, MapperConfig obj, IEqualityComparer comp, Unit unit)
	{
		if (self.apiKeywords.Equals(obj.apiKeywords, comp))
		{
			if (self.deviceKeywords.Equals(obj.deviceKeywords, comp))
			{
				if (self.flowKeywords.Equals(obj.flowKeywords, comp))
				{
					if (self.flowInclusions.Equals(obj.flowInclusions, comp))
					{
						if (self.displayRemoveTokens.Equals(obj.displayRemoveTokens, comp))
						{
							if (self.workSplitDepth == obj.workSplitDepth)
							{
								if (self.ioTypeTokens.Equals(obj.ioTypeTokens, comp))
								{
									return EqualRuleSections(self, obj, comp, null);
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

	/// <summary>
	/// Entry point of the comparer-based chain. It runs Code, Pattern, Rule, Match and then Lookup
	/// sections in that order, and it returns false at the first field that differs.
	/// </summary>
	internal static bool EqualCodeSections(MapperConfig self, MapperConfig obj, IEqualityComparer comp, Unit unit)
	{
		if (self.koreanWorkState.Equals(obj.koreanWorkState, comp))
		{
			if (self.koreanExclusions.Equals(obj.koreanExclusions, comp))
			{
				if (self.memoryRegex.Equals(obj.memoryRegex, comp))
				{
					if (self.stationPatterns.Equals(obj.stationPatterns, comp))
					{
						if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.durations, obj.durations))
						{
							if (self.outInSuffixPairs.Equals(obj.outInSuffixPairs, comp))
							{
								if (self.flowCapacityPatterns.Equals(obj.flowCapacityPatterns, comp))
								{
									return EqualPatternSections(self, obj, comp, null);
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

	/// <summary>
	/// Last link of the second equality chain, which uses equivalence-relation generic equality and
	/// needs no comparer argument.
	/// </summary>
	internal static bool EqualTailSections(MapperConfig self, MapperConfig obj, Unit unit)
	{
		if (string.Equals(self.rotaryCylToken, obj.rotaryCylToken))
		{
			if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.rotaryTurnTriggerApis, obj.rotaryTurnTriggerApis))
			{
				if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.rotaryRotateApis, obj.rotaryRotateApis))
				{
					if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.rotaryTurnSensorApis, obj.rotaryTurnSensorApis))
					{
						if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.compoundApiPrefixes, obj.compoundApiPrefixes))
						{
							// The thresholds are copied into locals so the NaN test below can
							// compare each value with itself.
							double threshold = self.similarityThreshold;
							double otherThreshold = obj.similarityThreshold;
							bool thresholdEqual;
							// NaN is the only double that is unequal to itself. With self = NaN
							// and obj = NaN, the first test fails, threshold != threshold is true,
							// and thresholdEqual becomes true. With self = NaN and obj = 0.5, the
							// result is false.
							if (threshold == otherThreshold)
							{
								thresholdEqual = true;
							}
							else if (threshold != threshold)
							{
								thresholdEqual = otherThreshold != otherThreshold;
							}
							else
							{
								thresholdEqual = false;
							}
							if (thresholdEqual)
							{
								if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.partSensorKeywords, obj.partSensorKeywords))
								{
									return self.maxMergeWorksPerComp == obj.maxMergeWorksPerComp;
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

	/// <summary>
	/// Compares the mapping, keyword, synonym, no-match, stopper and rotary-device fields, and then
	/// passes control to EqualTailSections.
	/// </summary>
	internal static bool EqualMappingSections(MapperConfig self, MapperConfig obj, Unit unit)
	{
		if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.explicitMappings, obj.explicitMappings))
		{
			if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.melsecKeywords, obj.melsecKeywords))
			{
				if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.flowSiteOverrides, obj.flowSiteOverrides))
				{
					if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.synonymGroups, obj.synonymGroups))
					{
						if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.noInMatchApis, obj.noInMatchApis))
						{
							if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.noInMatchDeviceKeywords, obj.noInMatchDeviceKeywords))
							{
								if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.stopperApis, obj.stopperApis))
								{
									if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.stopperSiblingApis, obj.stopperSiblingApis))
									{
										if (string.Equals(self.rotaryDeviceToken, obj.rotaryDeviceToken))
										{
											return EqualTailSections(self, obj, null);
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
		return false;
	}

	/// <summary>
	/// Compares the flow, display, IO-token, suffix, output, mapping-set and symmetry fields, and
	/// then continues to EqualMappingSections.
	/// </summary>
	internal static bool EqualSignalSections(MapperConfig self, MapperConfig obj, Unit unit)
	{
		if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.flowKeywords, obj.flowKeywords))
		{
			if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.flowInclusions, obj.flowInclusions))
			{
				if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.displayRemoveTokens, obj.displayRemoveTokens))
				{
					if (self.workSplitDepth == obj.workSplitDepth)
					{
						if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.ioTypeTokens, obj.ioTypeTokens))
						{
							if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.compoundSuffixes, obj.compoundSuffixes))
							{
								if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.outputKeywords, obj.outputKeywords))
								{
									if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.mappingSets, obj.mappingSets))
									{
										if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.symmetryRules, obj.symmetryRules))
										{
											return EqualMappingSections(self, obj, null);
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
		return false;
	}

	/// <summary>
	/// Entry point of the second chain. It runs Device, Signal, Mapping and then Tail sections over
	/// the same fields as the comparer-based chain, and it returns false at the first mismatch.
	/// </summary>
	internal static bool EqualDeviceSections(MapperConfig self, MapperConfig obj, Unit unit)
	{
		if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.koreanWorkState, obj.koreanWorkState))
		{
			if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.koreanExclusions, obj.koreanExclusions))
			{
				if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.memoryRegex, obj.memoryRegex))
				{
					if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.stationPatterns, obj.stationPatterns))
					{
						if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.durations, obj.durations))
						{
							if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.outInSuffixPairs, obj.outInSuffixPairs))
							{
								if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.flowCapacityPatterns, obj.flowCapacityPatterns))
								{
									if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.apiKeywords, obj.apiKeywords))
									{
										if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.deviceKeywords, obj.deviceKeywords))
										{
											return EqualSignalSections(self, obj, null);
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
		return false;
	}

	/// <summary>
	/// Runs once before the first use of any member of this class, and assigns the fields in the
	/// order written.
	/// </summary>
	static MapperDefaults()
	{
		DefaultOptions = new JsonSerializerOptions();
		// System.Text.Json options throw InvalidOperationException if a property is set after they
		// have been used for serialization, so these two flag assignments depend on running before
		// that use.
		MapperConfigModule.JsonReadOptionsOverride.PropertyNameCaseInsensitive = true;
		CaseInsensitiveOptions = MapperConfigModule.JsonReadOptionsOverride;
		FallbackOptions = new JsonSerializerOptions();
		MapperConfigModule.JsonWriteOptionsOverride.WriteIndented = true;
		IndentedOptions = MapperConfigModule.JsonWriteOptionsOverride;
		// Korean-range letters are allowed in the base name, covering the Hangul syllable block.
		// For example, "CLAMP_LH_ADV" matches the first pattern with "CLAMP" and "LH". "CYL_12"
		// matches the last pattern with "CYL" and "12", because the slot must be followed by "_"
		// or the end of the string. The "#" pattern has no such terminator, so "M#12X" still
		// yields "M" and "12".
		SlotNamePatterns = ListModule.OfArray<string>(new string[] { "^([A-Za-z0-9가-힣]+)_(LH|RH)(?:_|$)", "^([A-Za-z0-9가-힣]+)_(좌|우|상|하)(?:_|$)", "^([A-Za-z0-9가-힣]+)_([A-B])(?:_|$)", "^([A-Za-z0-9가-힣]+)#([0-9]+)", "^([A-Za-z0-9가-힣]+)_([0-9]+)(?:_|$)" });
		// Suffix lengths differ, so "_O" paired with "_I" sits beside the longer "_ON" and "_OFF".
		// A name ending in "_ON" does not end in "_O", so these two entries do not overlap under
		// an ends-with test.
		SuffixReplacements = ListModule.OfArray<Tuple<string, string>>(new Tuple<string, string>[]
		{
			new Tuple<string, string>("_O", "_I"),
			new Tuple<string, string>("_ON", "_OK"),
			new Tuple<string, string>("_OFF", "_OK"),
			new Tuple<string, string>("_CMD", "_FB"),
			new Tuple<string, string>("_REQ", "_DONE"),
			new Tuple<string, string>("_ADV", "_ADV_OK"),
			new Tuple<string, string>("_RET", "_RET_OK"),
			new Tuple<string, string>(".SET", ".RESULT")
		});
		// Includes both the plain and the end-position forms of several actions, so each form is
		// listed on its own.
		ActionKeywords = ListModule.OfArray<string>(new string[]
		{
			"하강", "상승", "전진", "후진", "열림", "닫힘", "담힘", "스톱퍼", "회전", "원점",
			"감지", "정지", "기동", "잠김", "잠김단", "풀림", "풀림단", "상승단", "하강단", "전진단",
			"후진단", "진공", "파기", "클램프", "언클램프", "복귀", "고정", "블로우", "전원", "ADV",
			"RET", "FWD", "BWD", "UNCLAMP", "CLAMP", "UNCLP", "CLP", "RESET", "START", "STOP",
			"READY", "RUN", "OPEN", "CLOSE", "UP", "DOWN", "ON", "OFF", "SET", "RST",
			"OK", "완료", "확인", "검출", "과부하", "알람", "前進", "後退", "上昇", "下降",
			"上昇端", "下降端", "前進端", "後退端", "原点", "回転", "停止", "起動", "開", "閉",
			"クランプ", "アンクランプ"
		});
		// Device-type words are listed in Latin, Korean and Japanese spellings, and variant
		// spellings appear as separate entries.
		DeviceTypeKeywords = ListModule.OfArray<string>(new string[]
		{
			"SOL", "CLAMP", "LAMP", "MOTOR", "VALVE", "PUMP", "BUZZER", "HEATER", "SOLENOID", "CYL",
			"FAN", "BRAKE", "CHUCK", "솔레노이드", "모터", "램프", "밸브", "펌프", "클램프", "팬",
			"브레이크", "척", "경광등", "부저", "부져", "실린더", "히터", "히타", "ソレノイド", "モータ",
			"モーター", "ランプ", "バルブ", "ポンプ"
		});
		// Suffixes are listed both with and without a leading underscore, as in "_CYL" and "CYL".
		DeviceSuffixes = ListModule.OfArray<string>(new string[]
		{
			"_CYL", "_SOL", "_LAMP", "_VALVE", "_PUMP", "_MOTOR", "_O", "_I", "_BIT", "CYL",
			"SOL", "LAMP", "MOTOR"
		});
		// Each entry joins the separate up and down tokens into one combined token. For example,
		// "A_상_하" matches the "$" entry and becomes "A_상하".
		PatternReplacements = ListModule.OfArray<Tuple<string, string>>(new Tuple<string, string>[]
		{
			new Tuple<string, string>("_상_하_", "_상하_"),
			new Tuple<string, string>("_상_하$", "_상하"),
			new Tuple<string, string>("^상_하_", "상하_")
		});
		SignalKeywords = ListModule.OfArray<string>(new string[]
		{
			"OK", "COMP", "POS", "RST", "END", "CHK", "READY", "FB", "DONE", "ON",
			"OFF", "ADV", "RET", "CMD", "REQ"
		});
		// Single-letter device address prefixes.
		DevicePrefixes = ListModule.OfArray<string>(new string[] { "Q", "I", "Y", "X", "M", "P" });
		// Tags wrapped in asterisks, written as wildcard patterns.
		ReservedTags = ListModule.OfArray<string>(new string[] { "*cartype*", "*prog*", "*em_stop*", "*hmi*", "*mes*" });
		// The open/close and up/down rules are listed in both directions, while the "_O" to "_I"
		// and "_Y_" to "_X_" rules appear in one direction only.
		SymmetryRules = ListModule.OfArray<SymmetryRule>(new SymmetryRule[]
		{
			new SymmetryRule("_O", "_I", "범용 O/I 대칭"),
			new SymmetryRule("_Y_", "_X_", "Mitsubishi Y/X 대칭"),
			new SymmetryRule("_ON", "_OK", "ON → OK"),
			new SymmetryRule("_OFF", "_OK", "OFF → OK"),
			new SymmetryRule("_OPEN", "_CLOSE", "OPEN → CLOSE 센서 (#7726)"),
			new SymmetryRule("_CLOSE", "_OPEN", "CLOSE → OPEN 센서 (#7726)"),
			new SymmetryRule("_UP", "_DOWN", "UP → DOWN 센서 (#7726)"),
			new SymmetryRule("_DOWN", "_UP", "DOWN → UP 센서 (#7726)")
		});
		// Each rule pairs a source word with its target word, plus a description.
		ExplicitMappingRules = ListModule.OfArray<ExplicitMappingRule>(new ExplicitMappingRule[]
		{
			new ExplicitMappingRule("START", "RUNNING", "시작 → 운전중 (정철자 — LS 코퍼스 198건, #7684)"),
			new ExplicitMappingRule("기동", "운전중", "한국어 기동 → 운전중 (Melsec 코멘트 대응 #7684)")
		});
		// Constructor order is canonical, aliases, opposite, verticalOpposite and excludes, and
		// each alias list repeats its canonical word. The closed and open groups name each other
		// as opposite and exclude the four motion words. The up and down groups leave opposite
		// empty and name each other in the verticalOpposite field instead.
		SynonymGroups = ListModule.OfArray<SynonymGroup>(new SynonymGroup[]
		{
			new SynonymGroup("닫힘", ListModule.OfArray<string>(new string[] { "닫힘", "담힘", "잠김", "잠김단", "close", "CLOSE", "CLP" }), "열림", "", ListModule.OfArray<string>(new string[] { "상승", "하강", "전진", "후진" })),
			new SynonymGroup("열림", ListModule.OfArray<string>(new string[] { "열림", "풀림", "풀림단", "open", "OPEN", "UNCLP" }), "닫힘", "", ListModule.OfArray<string>(new string[] { "상승", "하강", "전진", "후진" })),
			new SynonymGroup("전진", ListModule.OfArray<string>(new string[] { "전진", "전진단", "ADV" }), "후진", "", ListModule.OfArray<string>(new string[0])),
			new SynonymGroup("후진", ListModule.OfArray<string>(new string[] { "후진", "후진단", "RET" }), "전진", "", ListModule.OfArray<string>(new string[0])),
			new SynonymGroup("상승", ListModule.OfArray<string>(new string[] { "상승", "상승단", "UP" }), "", "하강", ListModule.OfArray<string>(new string[0])),
			new SynonymGroup("하강", ListModule.OfArray<string>(new string[] { "하강", "하강단", "DOWN" }), "", "상승", ListModule.OfArray<string>(new string[0]))
		});
		// These short name lists stay as separate fields so each one can be read alone, and
		// several of them repeat words used in SynonymGroups.
		SensingNames = ListModule.OfArray<string>(new string[] { "감지", "상하_상승", "상하_하강" });
		CheckNames = ListModule.OfArray<string>(new string[] { "체크" });
		StopperNames = ListModule.OfArray<string>(new string[] { "스톱퍼" });
		UpNames = ListModule.OfArray<string>(new string[] { "상승", "상승단" });
		OriginRotateNames = ListModule.OfArray<string>(new string[] { "원점", "회전" });
		RotateNames = ListModule.OfArray<string>(new string[] { "회전" });
		TurnNames = ListModule.OfArray<string>(new string[] { "TURN", "RETURN" });
		UpDownPrefixes = ListModule.OfArray<string>(new string[] { "상하_" });
		// The single set takes a display name, wildcard device patterns and API mappings. Each
		// mapping lists output suffixes first and input suffixes second, so the ADV mapping pairs
		// "_O", "_ADV" and "_ON" with "_I", "_ADV_OK" and "_OK".
		MappingSets = ListModule.OfArray<MappingSet>(new MappingSet[]
		{
			new MappingSet("범용 디바이스 (LS XGK)", ListModule.OfArray<string>(new string[] { "*Clamp*", "*Valve*", "*CYL*", "*SOL*", "*MOTOR*", "*LAMP*" }), ListModule.OfArray<ApiMapping>(new ApiMapping[]
			{
				new ApiMapping("ADV", ListModule.OfArray<string>(new string[] { "_O", "_ADV", "_ON" }), ListModule.OfArray<string>(new string[] { "_I", "_ADV_OK", "_OK" })),
				new ApiMapping("RET", ListModule.OfArray<string>(new string[] { "_RET" }), ListModule.OfArray<string>(new string[] { "_RET_OK", "_OK" }))
			}))
		});
	}
}
