/*
 * Holds one fixed set of mapper settings as an F# record: 39 values set once through the
 * constructor, each exposed through a read-only property whose CompilationMapping index gives its
 * position in the record. Most values are F# lists of strings; the rest are ints, strings, a
 * double, two dictionaries, lists of string pairs and lists of MappingSet, SymmetryRule,
 * ExplicitMappingRule and SynonymGroup. Nothing here reads or validates the values; the type only
 * carries them. Equality and hashing compare version, vendor and the two suffix lists directly,
 * then hand both records to helpers on MapperDefaults; ToString prints the whole record through F#
 * structured formatting.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Collections.Generic;
using System.Collections;
using Patterns;

namespace Melronor.PlcReverse.Mapper
{
    /// <summary>
    /// The RecordType mapping marks this class as an F# record for F# tooling, including the %+A
    /// printer used by ToString. Serializable marks it for serializers that honor that attribute.
    /// Because the class is sealed, no subclass can change the equality and hashing rules defined
    /// at the end.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class MapperConfig : IEquatable<MapperConfig>, IStructuralEquatable
    {
        /// <summary>
        /// The backing fields are readonly, so each reference is fixed once the constructor
        /// returns. The Dictionary and element objects they point to can still be changed by anyone
        /// holding them. DebuggerBrowsable Never hides the fields in the debugger, so only the
        /// matching properties show up there. Each field name matches its constructor parameter
        /// except ioTypeTokens, which is filled from iOTypeTokens.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int version;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string vendor;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> deviceCmdSuffix;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> deviceFbSuffix;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> koreanWorkState;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> koreanExclusions;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> memoryRegex;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> stationPatterns;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Dictionary<string, int> durations;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<Tuple<string, string>> outInSuffixPairs;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> flowCapacityPatterns;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> apiKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> deviceKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> flowKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> flowInclusions;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> displayRemoveTokens;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int workSplitDepth;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> ioTypeTokens;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> compoundSuffixes;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> outputKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<MappingSet> mappingSets;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<SymmetryRule> symmetryRules;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<ExplicitMappingRule> explicitMappings;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<Tuple<string, string>> melsecKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Dictionary<string, string> flowSiteOverrides;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<SynonymGroup> synonymGroups;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> noInMatchApis;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> noInMatchDeviceKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> stopperApis;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> stopperSiblingApis;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string rotaryDeviceToken;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string rotaryCylToken;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> rotaryTurnTriggerApis;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> rotaryRotateApis;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> rotaryTurnSensorApis;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> compoundApiPrefixes;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double similarityThreshold;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> partSensorKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int maxMergeWorksPerComp;
        /// <summary>
        /// Index 0 of the record. Both typed Equals overloads compare this value first with a plain
        /// integer test, so configs with different versions are rejected before any list is
        /// visited.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Version
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return version;
            }
        }

        /// <summary>
        /// Vendor is compared with String.Equals, which is ordinal and case-sensitive. So "Abc" and
        /// "abc" make two configs unequal, while two null vendors compare equal.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Vendor
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return vendor;
            }
        }

        /// <summary>
        /// This list and DeviceFbSuffix are the only lists compared directly inside the Equals
        /// overloads. All other fields are left to the MapperDefaults helpers.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<string> DeviceCmdSuffix
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return deviceCmdSuffix;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<string> DeviceFbSuffix
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return deviceFbSuffix;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<string> KoreanWorkState
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return koreanWorkState;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<string> KoreanExclusions
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return koreanExclusions;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpList<string> MemoryRegex
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return memoryRegex;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpList<string> StationPatterns
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return stationPatterns;
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy, so callers can change the config's
        /// contents through this getter.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public Dictionary<string, int> Durations
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return durations;
            }
        }

        /// <summary>
        /// F# lists are immutable, so sharing this list between configs is harmless. Only the
        /// dictionaries need care about sharing.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<Tuple<string, string>> OutInSuffixPairs
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return outInSuffixPairs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpList<string> FlowCapacityPatterns
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return flowCapacityPatterns;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpList<string> ApiKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return apiKeywords;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpList<string> DeviceKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return deviceKeywords;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpList<string> FlowKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return flowKeywords;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FSharpList<string> FlowInclusions
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return flowInclusions;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public FSharpList<string> DisplayRemoveTokens
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return displayRemoveTokens;
            }
        }

        /// <summary>
        /// An int read straight from the field; see the field comment for how it is stored.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public int WorkSplitDepth
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return workSplitDepth;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public FSharpList<string> IOTypeTokens
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ioTypeTokens;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public FSharpList<string> CompoundSuffixes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return compoundSuffixes;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public FSharpList<string> OutputKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return outputKeywords;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public FSharpList<MappingSet> MappingSets
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return mappingSets;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public FSharpList<SymmetryRule> SymmetryRules
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return symmetryRules;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 22)]
        public FSharpList<ExplicitMappingRule> ExplicitMappings
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return explicitMappings;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 23)]
        public FSharpList<Tuple<string, string>> MelsecKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return melsecKeywords;
            }
        }

        /// <summary>
        /// Same sharing rule as Durations: the getter hands out the live dictionary.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 24)]
        public Dictionary<string, string> FlowSiteOverrides
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return flowSiteOverrides;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 25)]
        public FSharpList<SynonymGroup> SynonymGroups
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return synonymGroups;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 26)]
        public FSharpList<string> NoInMatchApis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return noInMatchApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 27)]
        public FSharpList<string> NoInMatchDeviceKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return noInMatchDeviceKeywords;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 28)]
        public FSharpList<string> StopperApis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return stopperApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 29)]
        public FSharpList<string> StopperSiblingApis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return stopperSiblingApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 30)]
        public string RotaryDeviceToken
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rotaryDeviceToken;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 31)]
        public string RotaryCylToken
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rotaryCylToken;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 32)]
        public FSharpList<string> RotaryTurnTriggerApis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rotaryTurnTriggerApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 33)]
        public FSharpList<string> RotaryRotateApis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rotaryRotateApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 34)]
        public FSharpList<string> RotaryTurnSensorApis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rotaryTurnSensorApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 35)]
        public FSharpList<string> CompoundApiPrefixes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return compoundApiPrefixes;
            }
        }

        /// <summary>
        /// A double returned as stored; the constructor never clamps it.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 36)]
        public double SimilarityThreshold
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return similarityThreshold;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 37)]
        public FSharpList<string> PartSensorKeywords
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return partSensorKeywords;
            }
        }

        /// <summary>
        /// Highest record index; properties are numbered 0 to 38 in the same order as the
        /// constructor parameters.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 38)]
        public int MaxMergeWorksPerComp
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return maxMergeWorksPerComp;
            }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep every public and non-public field and
        /// property of MapperConfig whenever this constructor is kept. The %+A printing in ToString
        /// reads the record by reflection, so those members must survive trimming.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MapperConfig))]
        public MapperConfig(int version, string vendor, FSharpList<string> deviceCmdSuffix, FSharpList<string> deviceFbSuffix, FSharpList<string> koreanWorkState, FSharpList<string> koreanExclusions, FSharpList<string> memoryRegex, FSharpList<string> stationPatterns, Dictionary<string, int> durations, FSharpList<Tuple<string, string>> outInSuffixPairs, FSharpList<string> flowCapacityPatterns, FSharpList<string> apiKeywords, FSharpList<string> deviceKeywords, FSharpList<string> flowKeywords, FSharpList<string> flowInclusions, FSharpList<string> displayRemoveTokens, int workSplitDepth, FSharpList<string> iOTypeTokens, FSharpList<string> compoundSuffixes, FSharpList<string> outputKeywords, FSharpList<MappingSet> mappingSets, FSharpList<SymmetryRule> symmetryRules, FSharpList<ExplicitMappingRule> explicitMappings, FSharpList<Tuple<string, string>> melsecKeywords, Dictionary<string, string> flowSiteOverrides, FSharpList<SynonymGroup> synonymGroups, FSharpList<string> noInMatchApis, FSharpList<string> noInMatchDeviceKeywords, FSharpList<string> stopperApis, FSharpList<string> stopperSiblingApis, string rotaryDeviceToken, string rotaryCylToken, FSharpList<string> rotaryTurnTriggerApis, FSharpList<string> rotaryRotateApis, FSharpList<string> rotaryTurnSensorApis, FSharpList<string> compoundApiPrefixes, double similarityThreshold, FSharpList<string> partSensorKeywords, int maxMergeWorksPerComp)
        {
            // All 39 arguments are positional, and 24 of them share the type FSharpList<string>.
            // Swapping two of those at a call site still compiles but silently stores each list
            // under the other's name. No argument is checked for null. A null deviceCmdSuffix
            // would make the comparer overload of Equals throw when it calls Equals on that field.
            this.version = version;
            this.vendor = vendor;
            this.deviceCmdSuffix = deviceCmdSuffix;
            this.deviceFbSuffix = deviceFbSuffix;
            this.koreanWorkState = koreanWorkState;
            this.koreanExclusions = koreanExclusions;
            this.memoryRegex = memoryRegex;
            this.stationPatterns = stationPatterns;
            this.durations = durations;
            this.outInSuffixPairs = outInSuffixPairs;
            this.flowCapacityPatterns = flowCapacityPatterns;
            this.apiKeywords = apiKeywords;
            this.deviceKeywords = deviceKeywords;
            this.flowKeywords = flowKeywords;
            this.flowInclusions = flowInclusions;
            this.displayRemoveTokens = displayRemoveTokens;
            this.workSplitDepth = workSplitDepth;
            // The parameter is spelled iOTypeTokens while the field is ioTypeTokens; both refer to
            // the IOTypeTokens property.
            this.ioTypeTokens = iOTypeTokens;
            this.compoundSuffixes = compoundSuffixes;
            this.outputKeywords = outputKeywords;
            this.mappingSets = mappingSets;
            this.symmetryRules = symmetryRules;
            this.explicitMappings = explicitMappings;
            this.melsecKeywords = melsecKeywords;
            this.flowSiteOverrides = flowSiteOverrides;
            this.synonymGroups = synonymGroups;
            this.noInMatchApis = noInMatchApis;
            this.noInMatchDeviceKeywords = noInMatchDeviceKeywords;
            this.stopperApis = stopperApis;
            this.stopperSiblingApis = stopperSiblingApis;
            this.rotaryDeviceToken = rotaryDeviceToken;
            this.rotaryCylToken = rotaryCylToken;
            this.rotaryTurnTriggerApis = rotaryTurnTriggerApis;
            this.rotaryRotateApis = rotaryRotateApis;
            this.rotaryTurnSensorApis = rotaryTurnSensorApis;
            this.compoundApiPrefixes = compoundApiPrefixes;
            this.similarityThreshold = similarityThreshold;
            this.partSensorKeywords = partSensorKeywords;
            this.maxMergeWorksPerComp = maxMergeWorksPerComp;
        }

        /// <summary>
        /// Formats the record through F# "%+A" structured printing, which lists each field by name
        /// along with the contents of its lists and nested records. With 39 fields, the output can
        /// be long.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MapperConfig, string>, Unit, string, string, MapperConfig>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Returns 0 when this is null. Otherwise it passes the comparer, the record and a null
        /// third argument to MapperDefaults.GetMapperConfigHash, so the hash is computed there. The
        /// comparer lets hashing of nested lists follow the caller's equality rules.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return this == null ? 0 : MapperDefaults.GetMapperConfigHash(comp, this, null);
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so dictionaries and hash sets keyed by MapperConfig
        /// get F# structural hashing. This is the same path the comparer overload takes when given
        /// that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks run from cheapest to dearest and stop at the first mismatch: the version integer,
        /// then the vendor string, then each suffix list through FSharpList.Equals with the given
        /// comparer, and finally MapperDefaults.EqualCodeSections on both records. For example,
        /// configs with versions 1 and 2 return false without touching any list. A null obj returns
        /// false, because obj != null fails.
        /// </summary>
        public bool Equals(MapperConfig obj, IEqualityComparer comp)
        {
            return this == null ? obj == null : obj != null && this.version == obj.version && System.String.Equals(this.vendor, obj.vendor) && this.deviceCmdSuffix.Equals(obj.deviceCmdSuffix, comp) && this.deviceFbSuffix.Equals(obj.deviceFbSuffix, comp) && MapperDefaults.EqualCodeSections(this, obj, comp, null);
        }

        /// <summary>
        /// The as cast turns any argument that is not a MapperConfig into null. The typed overload
        /// then returns false for it, so no cast exception is thrown.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            return (this.Equals(obj as MapperConfig, comp));
        }

        /// <summary>
        /// Runs the same first four checks as the comparer overload, but compares the two suffix
        /// lists through F# generic equality in equivalence-relation mode, which treats two null
        /// lists as equal. The remaining fields go to MapperDefaults.EqualDeviceSections rather
        /// than EqualCodeSections. So a change to what counts as equal may need to be made in both
        /// helpers to keep the two overloads in step.
        /// </summary>
        public bool Equals(MapperConfig obj)
        {
            return this == null ? obj == null : obj != null && this.version == obj.version && System.String.Equals(this.vendor, obj.vendor) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.deviceCmdSuffix, obj.deviceCmdSuffix) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.deviceFbSuffix, obj.deviceFbSuffix) && MapperDefaults.EqualDeviceSections(this, obj, null);
        }

        /// <summary>
        /// Object.Equals entry point used by collections such as List.Contains and Dictionary.
        /// Passing a string or any other type yields null from the cast and therefore false;
        /// passing a MapperConfig goes through the typed overload above.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            MapperConfig a;
            return this.Equals(a = obj as MapperConfig);
        }
    }
}
