/*
 * Holds one record of 28 values: a platform seal, seven strings, fifteen integer counts and sizes,
 * two doubles and three F# lists. The constructor stores each argument, and only getters are
 * exposed. Ordering checks the seal, then SemanticHash and ModelRevision ordinally, then
 * TotalSystems, and passes any remaining tie to g.cgg.eqe or g.cgg.eqk. Equality checks the seal
 * and SemanticHash itself before handing off to g.cgg.eqn or g.cgg.eqq. The hash folds every one
 * of the 28 fields into a single integer.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Core {
  /// <summary>
  /// Marked as an F# record so F# code treats it as one. The index in each property's
  /// CompilationMapping gives that field's position, 0 through 27, which matches the constructor's
  /// parameter order.
  /// </summary>
  [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class EnrichedSdfMetadata : IEquatable<EnrichedSdfMetadata>, IStructuralEquatable, IComparable<EnrichedSdfMetadata>, IComparable, IStructuralComparable {
    /// <summary>
    /// Backing fields are hidden from the debugger's variable view, where the matching properties
    /// show the same values. Being internal, they are read directly on the other instance by the
    /// comparison, equality and hash members. This is the first ordering key and the first equality
    /// check.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SdfPlatformSeal _seal;
    /// <summary>
    /// Second ordering key and second equality check, both ordinal; a null value hashes as 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _semanticHash;
    /// <summary>
    /// Third ordering key, compared ordinally; Equals does not check it directly before handing
    /// off.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _modelRevision;
    /// <summary>
    /// Last key that CompareTo checks itself; fields after it affect ordering only through
    /// g.cgg.eqe or g.cgg.eqk.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _totalSystems;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _totalFlows;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _totalWorks;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _totalCausalLinks;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _totalMutexes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _totalZoneMutexes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _minted4IdCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _nominalPhysicalCtMs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _scanQuantizedCtMs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _scanOverheadMs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _pinnedWorkSlots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _pinnedEdgeSlots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _spscCmdRingCapacity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _spscEventRingCapacity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 _estimatedPinnedHeapBytes;
    /// <summary>
    /// The two Double fields are hashed through the comparer given to GetHashCode, unlike the
    /// integer fields, which are added in as raw values.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Double _l3OmegaBaseline;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Double _l3PhiBaseline;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _l3WatchdogFormula;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _l4SpatialSyncSpec;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _l4AasRepoSpec;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _l4InterpolationProfile;
    /// <summary>
    /// The three list fields are hashed by calling GetHashCode(comp) on each list, so each must be
    /// non-null when hashing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> _l4SubmodelIds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<ElementUidEntry> _elementUidTable;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _schemaEvolutionPolicy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> _reservedExtensionSlots;
    /// <summary>
    /// Each property returns its backing field's stored value or reference as is.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public SdfPlatformSeal Seal { [DebuggerNonUserCode]
      get {
        return _seal;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string SemanticHash { [DebuggerNonUserCode]
      get {
        return _semanticHash;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string ModelRevision { [DebuggerNonUserCode]
      get {
        return _modelRevision;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public Int32 TotalSystems { [DebuggerNonUserCode]
      get {
        return _totalSystems;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public Int32 TotalFlows { [DebuggerNonUserCode]
      get {
        return _totalFlows;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public Int32 TotalWorks { [DebuggerNonUserCode]
      get {
        return _totalWorks;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public Int32 TotalCausalLinks { [DebuggerNonUserCode]
      get {
        return _totalCausalLinks;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public Int32 TotalMutexes { [DebuggerNonUserCode]
      get {
        return _totalMutexes;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public Int32 TotalZoneMutexes { [DebuggerNonUserCode]
      get {
        return _totalZoneMutexes;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public Int32 Minted4IdCount { [DebuggerNonUserCode]
      get {
        return _minted4IdCount;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public Int32 NominalPhysicalCtMs { [DebuggerNonUserCode]
      get {
        return _nominalPhysicalCtMs;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public Int32 ScanQuantizedCtMs { [DebuggerNonUserCode]
      get {
        return _scanQuantizedCtMs;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public Int32 ScanOverheadMs { [DebuggerNonUserCode]
      get {
        return _scanOverheadMs;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public Int32 PinnedWorkSlots { [DebuggerNonUserCode]
      get {
        return _pinnedWorkSlots;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public Int32 PinnedEdgeSlots { [DebuggerNonUserCode]
      get {
        return _pinnedEdgeSlots;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public Int32 SpscCmdRingCapacity { [DebuggerNonUserCode]
      get {
        return _spscCmdRingCapacity;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public Int32 SpscEventRingCapacity { [DebuggerNonUserCode]
      get {
        return _spscEventRingCapacity;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 17)]
    public Int32 EstimatedPinnedHeapBytes { [DebuggerNonUserCode]
      get {
        return _estimatedPinnedHeapBytes;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 18)]
    public Double L3OmegaBaseline { [DebuggerNonUserCode]
      get {
        return _l3OmegaBaseline;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 19)]
    public Double L3PhiBaseline { [DebuggerNonUserCode]
      get {
        return _l3PhiBaseline;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 20)]
    public string L3WatchdogFormula { [DebuggerNonUserCode]
      get {
        return _l3WatchdogFormula;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 21)]
    public string L4SpatialSyncSpec { [DebuggerNonUserCode]
      get {
        return _l4SpatialSyncSpec;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 22)]
    public string L4AasRepoSpec { [DebuggerNonUserCode]
      get {
        return _l4AasRepoSpec;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 23)]
    public string L4InterpolationProfile { [DebuggerNonUserCode]
      get {
        return _l4InterpolationProfile;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 24)]
    public FSharpList<string> L4SubmodelIds { [DebuggerNonUserCode]
      get {
        return _l4SubmodelIds;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 25)]
    public FSharpList<ElementUidEntry> ElementUidTable { [DebuggerNonUserCode]
      get {
        return _elementUidTable;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 26)]
    public string SchemaEvolutionPolicy { [DebuggerNonUserCode]
      get {
        return _schemaEvolutionPolicy;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 27)]
    public FSharpList<string> ReservedExtensionSlots { [DebuggerNonUserCode]
      get {
        return _reservedExtensionSlots;
      }
    }
    /// <summary>
    /// Tells the trimmer to keep every field and property of this type whenever this constructor is
    /// kept, so reflection-based use such as the %+A formatting in ToString can still find them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.AllFields|DynamicallyAccessedMemberTypes.AllProperties, typeof(EnrichedSdfMetadata))]
    public EnrichedSdfMetadata(SdfPlatformSeal seal, string semanticHash, string modelRevision, Int32 totalSystems, Int32 totalFlows, Int32 totalWorks, Int32 totalCausalLinks, Int32 totalMutexes, Int32 totalZoneMutexes, Int32 minted4IdCount, Int32 nominalPhysicalCtMs, Int32 scanQuantizedCtMs, Int32 scanOverheadMs, Int32 pinnedWorkSlots, Int32 pinnedEdgeSlots, Int32 spscCmdRingCapacity, Int32 spscEventRingCapacity, Int32 estimatedPinnedHeapBytes, Double l3OmegaBaseline, Double l3PhiBaseline, string l3WatchdogFormula, string l4SpatialSyncSpec, string l4AasRepoSpec, string l4InterpolationProfile, FSharpList<string> l4SubmodelIds, FSharpList<ElementUidEntry> elementUidTable, string schemaEvolutionPolicy, FSharpList<string> reservedExtensionSlots) {
      // Arguments are stored as given, with no null or range checks. A null list stored here makes
      // GetHashCode throw NullReferenceException when it calls GetHashCode on that list.
      _seal = seal;
      _semanticHash = semanticHash;
      _modelRevision = modelRevision;
      _totalSystems = totalSystems;
      _totalFlows = totalFlows;
      _totalWorks = totalWorks;
      _totalCausalLinks = totalCausalLinks;
      _totalMutexes = totalMutexes;
      _totalZoneMutexes = totalZoneMutexes;
      _minted4IdCount = minted4IdCount;
      _nominalPhysicalCtMs = nominalPhysicalCtMs;
      _scanQuantizedCtMs = scanQuantizedCtMs;
      _scanOverheadMs = scanOverheadMs;
      _pinnedWorkSlots = pinnedWorkSlots;
      _pinnedEdgeSlots = pinnedEdgeSlots;
      _spscCmdRingCapacity = spscCmdRingCapacity;
      _spscEventRingCapacity = spscEventRingCapacity;
      _estimatedPinnedHeapBytes = estimatedPinnedHeapBytes;
      _l3OmegaBaseline = l3OmegaBaseline;
      _l3PhiBaseline = l3PhiBaseline;
      _l3WatchdogFormula = l3WatchdogFormula;
      _l4SpatialSyncSpec = l4SpatialSyncSpec;
      _l4AasRepoSpec = l4AasRepoSpec;
      _l4InterpolationProfile = l4InterpolationProfile;
      _l4SubmodelIds = l4SubmodelIds;
      _elementUidTable = elementUidTable;
      _schemaEvolutionPolicy = schemaEvolutionPolicy;
      _reservedExtensionSlots = reservedExtensionSlots;
    }
    /// <summary>
    /// Formats the instance with the F# %+A pattern, which prints the record's fields by name in a
    /// structured layout.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EnrichedSdfMetadata,string>>(new PrintfFormat<FSharpFunc<EnrichedSdfMetadata,string>,Unit,string,string,EnrichedSdfMetadata>("%+A")).Invoke(this);
    /// <summary>
    /// Orders two instances by seal, SemanticHash, ModelRevision and TotalSystems, returning at the
    /// first key that differs. On a tie in all four, the value from g.cgg.eqe is returned
    /// unchanged. A null obj sorts before this instance, giving 1.
    /// </summary>
    public Int32 CompareTo(EnrichedSdfMetadata obj) {
      IComparer gcomp_arg0 = LanguagePrimitives.GenericComparer;
      Int32 c_res=0;
      if (this is EnrichedSdfMetadata gprefix_check) {
        if (obj is EnrichedSdfMetadata) {
          // The seal is compared with F#'s generic comparer, not one from a caller; any non-zero
          // result ends the comparison at once.
          Int32 c_res_0 = _seal.CompareTo(obj._seal, LanguagePrimitives.GenericComparer);
          if (c_res_0 < 0) return c_res_0;
          if (c_res_0 > 0) return c_res_0;
          gcomp_arg0 = LanguagePrimitives.GenericComparer;
          // CompareOrdinal compares UTF-16 code units, not culture rules, and sorts null before
          // any non-null string. For example, "B" comes before "a" because 'B' is 66 and 'a' is
          // 97.
          Int32 c_res_1 = string.CompareOrdinal(_semanticHash, obj._semanticHash);
          if (c_res_1 < 0) return c_res_1;
          if (c_res_1 > 0) return c_res_1;
          gcomp_arg0 = LanguagePrimitives.GenericComparer;
          Int32 c_res_2 = string.CompareOrdinal(_modelRevision, obj._modelRevision);
          if (c_res_2 < 0) return c_res_2;
          if (c_res_2 > 0) return c_res_2;
          gcomp_arg0 = LanguagePrimitives.GenericComparer;
          Int32 num = _totalSystems, num2 = obj._totalSystems;
          // Gives 1, 0 or -1 without subtracting, so extreme values cannot overflow. With num = 5
          // and num2 = 3 the result is 1 - 0 = 1; with num = 3 and num2 = 5 it is 0 - 1 = -1;
          // equal values give 0.
          Int32 c_res_3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
          if (c_res_3 < 0) return c_res_3;
          if (c_res_3 > 0) return c_res_3;
          return g.cgg.eqe(this, obj, null);
        }
        // Reached when obj is null: a non-null instance sorts after null.
        c_res = 1;
      }
      else {
        if (obj is EnrichedSdfMetadata) {
          c_res = -1;
        }
      }
      return c_res;
    }
    /// <summary>
    /// Casts first, so an argument of another type throws InvalidCastException, while null passes
    /// through and the result is 1.
    /// </summary>
    public Int32 CompareTo(object obj) => CompareTo((EnrichedSdfMetadata)obj);
    /// <summary>
    /// Uses the same key order as the typed CompareTo, but the caller's comparer is used for the
    /// seal and handed to g.cgg.eqk on a full tie.
    /// </summary>
    public Int32 CompareTo(object obj, IComparer comp) {
      // The cast runs before any check, so an object of another type throws InvalidCastException
      // instead of returning a value. A null obj leaves other null, and the method returns 1.
      EnrichedSdfMetadata other = (EnrichedSdfMetadata)obj;
      Int32 c_res=0;
      if (this is EnrichedSdfMetadata gprefix_check) {
        if ((EnrichedSdfMetadata)obj is EnrichedSdfMetadata) {
          Int32 c_res_0 = _seal.CompareTo(other._seal, comp);
          if (c_res_0 < 0) return c_res_0;
          if (c_res_0 > 0) return c_res_0;
          Int32 c_res_1 = string.CompareOrdinal(_semanticHash, other._semanticHash);
          if (c_res_1 < 0) return c_res_1;
          if (c_res_1 > 0) return c_res_1;
          Int32 c_res_2 = string.CompareOrdinal(_modelRevision, other._modelRevision);
          if (c_res_2 < 0) return c_res_2;
          if (c_res_2 > 0) return c_res_2;
          Int32 num = _totalSystems, num2 = other._totalSystems;
          Int32 c_res_3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
          if (c_res_3 < 0) return c_res_3;
          if (c_res_3 > 0) return c_res_3;
          return g.cgg.eqk(comp, this, other, null);
        }
        c_res = 1;
      }
      else {
        if ((EnrichedSdfMetadata)obj is EnrichedSdfMetadata) {
          c_res = -1;
        }
      }
      return c_res;
    }
    /// <summary>
    /// Folds all 28 fields into one value, starting from 0 and taking them in reverse declaration
    /// order, so ReservedExtensionSlots goes in first and Seal last. Each step computes constant +
    /// (fieldHash + ((num &lt;&lt; 6) + (num &gt;&gt; 2))), and overflow wraps in C#'s default
    /// unchecked context.
    /// </summary>
    public Int32 GetHashCode(IEqualityComparer comp) {
      if (this is EnrichedSdfMetadata gprefix_check) {
        Int32 num = 0;
        // With num still 0 the shifts add nothing, so this step gives the constant plus the list's
        // hash. For a list hash of 10 the result is -1640531517. The next step mixes that value in
        // through num << 6 and num >> 2, an arithmetic shift that keeps the sign.
        num = -1640531527+(_reservedExtensionSlots.GetHashCode(comp)+((num<<6)+(num>>2)));
        Int32 num2 = -1640531527; String s = _schemaEvolutionPolicy;
        // Strings use their own GetHashCode, not comp, and a null string counts as 0, so null and
        // a string whose hash is 0 contribute alike.
        num = num2+(((object)s == null ? 0 : ((object)s).GetHashCode())+((num<<6)+(num>>2)));
        num = -1640531527+(_elementUidTable.GetHashCode(comp)+((num<<6)+(num>>2)));
        num = -1640531527+(_l4SubmodelIds.GetHashCode(comp)+((num<<6)+(num>>2)));
        Int32 num3 = -1640531527; String s2 = _l4InterpolationProfile;
        num = num3+(((object)s2 == null ? 0 : ((object)s2).GetHashCode())+((num<<6)+(num>>2)));
        Int32 num4 = -1640531527; String s3 = _l4AasRepoSpec;
        num = num4+(((object)s3 == null ? 0 : ((object)s3).GetHashCode())+((num<<6)+(num>>2)));
        Int32 num5 = -1640531527; String s4 = _l4SpatialSyncSpec;
        num = num5+(((object)s4 == null ? 0 : ((object)s4).GetHashCode())+((num<<6)+(num>>2)));
        Int32 num6 = -1640531527; String s5 = _l3WatchdogFormula;
        num = num6+(((object)s5 == null ? 0 : ((object)s5).GetHashCode())+((num<<6)+(num>>2)));
        // Doubles are hashed through comp, while the integer fields below are added as their raw
        // values.
        num = -1640531527+(LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _l3PhiBaseline)+((num<<6)+(num>>2)));
        num = -1640531527+(LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _l3OmegaBaseline)+((num<<6)+(num>>2)));
        num = -1640531527+(_estimatedPinnedHeapBytes+((num<<6)+(num>>2)));
        num = -1640531527+(_spscEventRingCapacity+((num<<6)+(num>>2)));
        num = -1640531527+(_spscCmdRingCapacity+((num<<6)+(num>>2)));
        num = -1640531527+(_pinnedEdgeSlots+((num<<6)+(num>>2)));
        num = -1640531527+(_pinnedWorkSlots+((num<<6)+(num>>2)));
        num = -1640531527+(_scanOverheadMs+((num<<6)+(num>>2)));
        num = -1640531527+(_scanQuantizedCtMs+((num<<6)+(num>>2)));
        num = -1640531527+(_nominalPhysicalCtMs+((num<<6)+(num>>2)));
        num = -1640531527+(_minted4IdCount+((num<<6)+(num>>2)));
        num = -1640531527+(_totalZoneMutexes+((num<<6)+(num>>2)));
        num = -1640531527+(_totalMutexes+((num<<6)+(num>>2)));
        num = -1640531527+(_totalCausalLinks+((num<<6)+(num>>2)));
        num = -1640531527+(_totalWorks+((num<<6)+(num>>2)));
        num = -1640531527+(_totalFlows+((num<<6)+(num>>2)));
        num = -1640531527+(_totalSystems+((num<<6)+(num>>2)));
        Int32 num7 = -1640531527; String s6 = _modelRevision;
        num = num7+(((object)s6 == null ? 0 : ((object)s6).GetHashCode())+((num<<6)+(num>>2)));
        Int32 num8 = -1640531527; String s7 = _semanticHash;
        num = num8+(((object)s7 == null ? 0 : ((object)s7).GetHashCode())+((num<<6)+(num>>2)));
        // The seal goes in last, through its own comparer-taking hash.
        num = -1640531527+(_seal.GetHashCode(comp)+((num<<6)+(num>>2)));
        return num;
      }
      return 0;
    }
    /// <summary>
    /// Hashes with F#'s generic equality comparer. If fields are added or equality changes, this
    /// hash and Equals must be kept in agreement.
    /// </summary>
    public sealed override Int32 GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Checks the seal with comp and SemanticHash ordinally, returning false on the first mismatch,
    /// and then returns what g.cgg.eqn gives with the same comparer. A null obj gives false.
    /// </summary>
    public Boolean Equals(EnrichedSdfMetadata obj, IEqualityComparer comp) {
      if (this is EnrichedSdfMetadata gprefix_check) {
        if (obj is EnrichedSdfMetadata) {
          if (_seal.Equals(obj._seal, comp)) {
            // The static string.Equals is ordinal and case-sensitive, and treats two null strings
            // as equal.
            if (string.Equals(_semanticHash, obj._semanticHash)) return g.cgg.eqn(this, obj, comp, null);
            return false;
          }
          return false;
        }
        return false;
      }
      return !(obj is EnrichedSdfMetadata);
    }
    public Boolean Equals(object obj, IEqualityComparer comp) {
      // Anything that is not an EnrichedSdfMetadata, null included, gives false before any field
      // is read.
      return obj is EnrichedSdfMetadata && Equals((EnrichedSdfMetadata)obj, comp);
    }
    /// <summary>
    /// Same shape as the comparer overload, but the seal uses its own Equals without a comparer and
    /// a match on both keys goes to g.cgg.eqq.
    /// </summary>
    public Boolean Equals(EnrichedSdfMetadata obj) {
      if (this is EnrichedSdfMetadata gprefix_check) {
        if (obj is EnrichedSdfMetadata) {
          if (_seal.Equals(obj._seal)) {
            if (string.Equals(_semanticHash, obj._semanticHash)) return g.cgg.eqq(this, obj, null);
            return false;
          }
          return false;
        }
        return false;
      }
      return !(obj is EnrichedSdfMetadata);
    }
    /// <summary>
    /// Overrides object equality, so hash-based collections use these checks instead of reference
    /// identity. A null obj or one of another type gives false.
    /// </summary>
    public sealed override Boolean Equals(object obj) {
      return obj is EnrichedSdfMetadata && Equals((EnrichedSdfMetadata)obj);
    }
  }
}
