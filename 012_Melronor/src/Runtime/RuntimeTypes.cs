/*
 * Defines three immutable F# record types for the runtime: a per-API round record with scan counts
 * and origin data, a stall finding keyed by work id, and a cold-boot verification result made of
 * flags, a final state, a scan count, waiting works and an optional fault text. Each type exposes
 * read-only properties over internal fields that the constructor assigns. Equality, hashing and
 * ordering are structural and go field by field. Strings compare ordinally, and a tie falls
 * through to the next field in declaration order. ApiRoundRecord and OriginColdBootVerification
 * pass their later fields to ComparisonHelpers, while StallFinding handles all three of its fields
 * itself. The IEqualityComparer and IComparer overloads serve structural collections, and the
 * plain overloads serve ordinary sorting and lookup.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;


namespace Melronor.Runtime{
/// <summary>
/// Sorting orders records by ApiName first, so records for the same API sit together; when names
/// tie, ComparisonHelpers.CompareRoundRecords decides on the remaining fields.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ApiRoundRecord : IEquatable<ApiRoundRecord>, IComparable<ApiRoundRecord>, IComparable, IStructuralEquatable, IStructuralComparable {
  /// <summary>
  /// Backing fields are hidden from debugger views, so the debugger shows the public properties
  /// instead; being internal, they can still be read directly by other code in the assembly.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string apiLabel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int roundIndex;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int acceptedScanCount;
  /// <summary>
  /// An F# option: None is held as null here, so code reading this field must use the option API or
  /// a null check, not .Value directly.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<int> completedScanCount;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string originTag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool fromDefaultInit;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string ApiName {
    [DebuggerNonUserCode]
    get {
        return apiLabel;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public int Round {
    [DebuggerNonUserCode]
    get {
        return roundIndex;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public int AcceptedScan {
    [DebuggerNonUserCode]
    get {
        return acceptedScanCount;
      }
  }

  /// <summary>
  /// Returns null for None, so callers should test with the option API before reading Value.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public FSharpOption<int> CompletedScan {
    [DebuggerNonUserCode]
    get {
        return completedScanCount;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public string Origin {
    [DebuggerNonUserCode]
    get {
        return originTag;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public bool FromInitDefault {
    [DebuggerNonUserCode]
    get {
        return fromDefaultInit;
      }
  }

  /// <summary>
  /// DynamicDependency keeps this type's fields and properties from being trimmed, because
  /// reflection-based formatting and structural comparison read them at run time.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiRoundRecord))]
  public ApiRoundRecord(string apiName, int round, int acceptedScan, FSharpOption<int> completedScan, string origin, bool fromInitDefault) {
    apiLabel = apiName;
    roundIndex = round;
    acceptedScanCount = acceptedScan;
    completedScanCount = completedScan;
    originTag = origin;
    fromDefaultInit = fromInitDefault;
  }

  /// <summary>
  /// Formats with F# "%+A", which prints the record with each field name and value; the layout
  /// suits display and logging, not parsing.
  /// </summary>
  public override string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiRoundRecord, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ApiRoundRecord, string>, Microsoft.FSharp.Core.Unit, string, string>)(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ApiRoundRecord, string>, Microsoft.FSharp.Core.Unit, string, string, ApiRoundRecord>("%+A"))).Invoke(this);
  }

  /// <summary>
  /// The result is the raw difference from the comparer, not a clamped -1/+1, so callers must test
  /// only its sign. A null argument sorts before any record, giving 1.
  /// </summary>
  public int CompareTo( ApiRoundRecord obj) {
    ApiRoundRecord a = this;
    if (a != null) {
      if (obj != null) {
        int diff1;
        // Ordinal comparison uses character codes, so "Zeta" sorts before "alpha" because 'Z' (90)
        // is less than 'a' (97).
        diff1 = StringComparer.Ordinal.Compare(apiLabel, obj.apiLabel);
        if (diff1 < 0) {
          return diff1;
        }
        else if (diff1 > 0) {
          return diff1;
        }
        else {
          // Reached only when both labels are ordinally equal; the other five fields are ordered
          // by the helper.
          return ComparisonHelpers.CompareRoundRecords(a, obj, null);
        }
      }
      else {
        return 1;
      }
    }
    else {
      if (obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }
  }

  /// <summary>
  /// A null argument passes the cast and yields 1, but an object of another type throws
  /// InvalidCastException instead of returning a value.
  /// </summary>
  public int CompareTo( object obj) {
    return this.CompareTo(( (ApiRoundRecord)obj));
  }

  /// <summary>
  /// Same label-first order as CompareTo(ApiRoundRecord), but the caller's comparer is passed on so
  /// the helper can use it for the remaining fields; the cast on the next line runs before any null
  /// check, so a foreign type throws.
  /// </summary>
  public int CompareTo( object obj,  IComparer comp) {
    ApiRoundRecord a = (ApiRoundRecord)obj;
    ApiRoundRecord obj1 = this;
    if (obj1 != null) {
      if ((ApiRoundRecord)obj != null) {
        int diff1 = StringComparer.Ordinal.Compare(obj1.apiLabel, a.apiLabel);
        if (diff1 < 0) {
          return diff1;
        }
        else if (diff1 > 0) {
          return diff1;
        }
        else {
          return ComparisonHelpers.CompareRoundRecordsWith(comp, this, a, null);
        }
      }
      else {
        return 1;
      }
    }
    else {
      if ((ApiRoundRecord)obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Folds every field into num in reverse declaration order, from fromDefaultInit to apiLabel,
  /// using num = C + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). The arithmetic is
  /// unchecked, so overflow wraps. Any field added to Equals must also be folded in here so that
  /// equal records keep equal hashes.
  /// </summary>
  public int GetHashCode( IEqualityComparer comp) {
    ApiRoundRecord a = this;
    if (a != null) {
      int num = 0;
      // First step from num = 0: the shifts add nothing, so fromDefaultInit true gives -1640531527
      // + 1 = -1640531526, and false gives -1640531527.
      num = -1640531527 + ((fromDefaultInit ? 1 : 0) + ((num << 6) + (num >> 2)));
      // A null string adds 0, but the running value is still shifted and mixed at this step.
      num = -1640531527 + ((originTag == null ? 0 : originTag.GetHashCode()) + ((num << 6) + (num >> 2)));
      // The option goes through the comparer-aware F# generic hash, which also handles None held
      // as null.
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, completedScanCount) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (acceptedScanCount + ((num << 6) + (num >> 2)));
      num = -1640531527 + (roundIndex + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((apiLabel == null ? 0 : apiLabel.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }
    else {
      return 0;
    }
  }

  /// <summary>
  /// Uses F#'s GenericEqualityComparer, so this hash matches GetHashCode(comp) called with that
  /// comparer.
  /// </summary>
  public override int GetHashCode() {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Fields are checked in declaration order and the check stops at the first mismatch. Only the
  /// option field uses comp; the strings go through string.Equals, which is ordinal and
  /// case-sensitive.
  /// </summary>
  public bool Equals(ApiRoundRecord obj, IEqualityComparer comp) {
    ApiRoundRecord a = this;
    if (a != null) {
      if (obj != null) {
        if (string.Equals(apiLabel, obj.apiLabel)) {
          if (roundIndex == obj.roundIndex) {
            if (acceptedScanCount == obj.acceptedScanCount) {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, completedScanCount, obj.completedScanCount)) {
                if (string.Equals(originTag, obj.originTag)) {
                  return fromDefaultInit == obj.fromDefaultInit;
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
      return obj == null;
    }
  }

  /// <summary>
  /// A null argument or one of another type gives false without reaching the field checks.
  /// </summary>
  public bool Equals( object obj,  IEqualityComparer comp) {
    ApiRoundRecord a = this;
    ApiRoundRecord b = obj as ApiRoundRecord;
    if (b != null) {
      return a.Equals(b, comp);
    }
    else {
      return false;
    }
  }

  /// <summary>
  /// Same field order as the comparer overload, but the option uses F# ER equality; for int
  /// contents the two overloads give the same answer.
  /// </summary>
  public bool Equals(ApiRoundRecord obj) {
    ApiRoundRecord a = this;
    if (a != null) {
      if (obj != null) {
        if (string.Equals(apiLabel, obj.apiLabel)) {
          if (roundIndex == obj.roundIndex) {
            if (acceptedScanCount == obj.acceptedScanCount) {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(completedScanCount, obj.completedScanCount)) {
                if (string.Equals(originTag, obj.originTag)) {
                  return fromDefaultInit == obj.fromDefaultInit;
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
      return obj == null;
    }
  }

  /// <summary>
  /// A null argument or one of another type gives false; otherwise it defers to the typed Equals.
  /// </summary>
  public override bool Equals(object obj) {
    ApiRoundRecord a = obj as ApiRoundRecord;
    if (a != null) {
      return this.Equals(a);
    }
    else {
      return false;
    }
  }
}

/// <summary>
/// Findings sort by WorkId, then Code, then Detail, all ordinally, so every finding for one work id
/// is grouped together and ordered by code inside that group.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StallFinding : IEquatable<StallFinding>, IComparable<StallFinding>, IComparable, IStructuralEquatable, IStructuralComparable {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string workKey;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string stallCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string stallDetail;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string WorkId {
    [DebuggerNonUserCode]
    get {
        return workKey;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string Code {
    [DebuggerNonUserCode]
    get {
        return stallCode;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string Detail {
    [DebuggerNonUserCode]
    get {
        return stallDetail;
      }
  }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StallFinding))]
  public StallFinding(string workId, string code, string detail) {
    workKey = workId;
    stallCode = code;
    stallDetail = detail;
  }

  public override string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StallFinding, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<StallFinding, string>, Microsoft.FSharp.Core.Unit, string, string>)(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<StallFinding, string>, Microsoft.FSharp.Core.Unit, string, string, StallFinding>("%+A"))).Invoke(this);
  }

  public int CompareTo( StallFinding obj) {
    StallFinding a = this;
    if (a != null) {
      if (obj != null) {
        int diff1;
        diff1 = StringComparer.Ordinal.Compare(workKey, obj.workKey);
        if (diff1 < 0) {
          return diff1;
        }
        else if (diff1 > 0) {
          return diff1;
        }
        else {
          // Code breaks a WorkId tie before Detail is looked at, so ("W1","A","x") sorts before
          // ("W1","B","a").
          int diff11 = StringComparer.Ordinal.Compare(stallCode, obj.stallCode);
          if (diff11 < 0) {
            return diff11;
          }
          else if (diff11 > 0) {
            return diff11;
          }
          else {
            // Detail's result is final, so 0 comes back only when all three strings are ordinally
            // equal, which agrees with Equals.
            return StringComparer.Ordinal.Compare(stallDetail, obj.stallDetail);
          }
        }
      }
      else {
        return 1;
      }
    }
    else {
      if (obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }
  }

  public int CompareTo( object obj) {
    // A null argument yields 1; an object of another type throws InvalidCastException.
    return this.CompareTo(( (StallFinding)obj));
  }

  /// <summary>
  /// The comparer argument is not consulted, so this ordering is the same as
  /// CompareTo(StallFinding).
  /// </summary>
  public int CompareTo( object obj,  IComparer comp) {
    StallFinding a = (StallFinding)obj;
    StallFinding obj1 = this;
    if (obj1 != null) {
      if ((StallFinding)obj != null) {
        int diff1 = StringComparer.Ordinal.Compare(obj1.workKey, a.workKey);
        if (diff1 < 0) {
          return diff1;
        }
        else if (diff1 > 0) {
          return diff1;
        }
        else {
          int diff11 = StringComparer.Ordinal.Compare(obj1.stallCode, a.stallCode);
          if (diff11 < 0) {
            return diff11;
          }
          else if (diff11 > 0) {
            return diff11;
          }
          else {
            return StringComparer.Ordinal.Compare(obj1.stallDetail, a.stallDetail);
          }
        }
      }
      else {
        return 1;
      }
    }
    else {
      if ((StallFinding)obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Mixes the three strings in reverse order (detail, code, work id) with the same shift-and-add
  /// step as the other records. The comparer is not used, and a null string adds 0 before the
  /// mixing.
  /// </summary>
  public int GetHashCode( IEqualityComparer comp) {
    StallFinding a = this;
    if (a != null) {
      int num = 0;
      num = -1640531527 + ((stallDetail == null ? 0 : stallDetail.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((stallCode == null ? 0 : stallCode.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((workKey == null ? 0 : workKey.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }
    else {
      return 0;
    }
  }

  public override int GetHashCode() {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// The comparer is not consulted; the check is the same ordinal, case-sensitive three-string
  /// comparison as Equals(StallFinding).
  /// </summary>
  public bool Equals(StallFinding obj, IEqualityComparer comp) {
    StallFinding a = this;
    if (a != null) {
      if (obj != null) {
        if (string.Equals(workKey, obj.workKey)) {
          if (string.Equals(stallCode, obj.stallCode)) {
            return string.Equals(stallDetail, obj.stallDetail);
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
      return obj == null;
    }
  }

  /// <summary>
  /// A null argument or one of another type gives false.
  /// </summary>
  public bool Equals( object obj,  IEqualityComparer comp) {
    StallFinding a = this;
    StallFinding b = obj as StallFinding;
    if (b != null) {
      return a.Equals(b, comp);
    }
    else {
      return false;
    }
  }

  public bool Equals(StallFinding obj) {
    StallFinding a = this;
    if (a != null) {
      if (obj != null) {
        if (string.Equals(workKey, obj.workKey)) {
          if (string.Equals(stallCode, obj.stallCode)) {
            return string.Equals(stallDetail, obj.stallDetail);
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
      return obj == null;
    }
  }

  /// <summary>
  /// Type test through as, so a null argument or a foreign type gives false.
  /// </summary>
  public override bool Equals(object obj) {
    StallFinding a = obj as StallFinding;
    if (a != null) {
      return this.Equals(a);
    }
    else {
      return false;
    }
  }
}

/// <summary>
/// For equality, the plain overload checks HasOriginFlow and Executed itself, and the comparer
/// overload also checks ReachedAutoReady; after those, ComparisonHelpers decides on the rest.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class OriginColdBootVerification : IEquatable<OriginColdBootVerification>, IComparable<OriginColdBootVerification>, IComparable, IStructuralEquatable, IStructuralComparable {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool originFlowActive;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool executionRan;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool autoReadyReached;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool verifyModeClosed;
  /// <summary>
  /// Stored as a raw int; the constructor checks no range.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int finalSystemState;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool originFlowFinished;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool atOriginPoint;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool anyFaultSeen;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int scanCountElapsed;
  /// <summary>
  /// An F# immutable list kept exactly as the constructor received it.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<string> pendingOriginWorks;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool unmeasuredInputBlock;
  /// <summary>
  /// Optional fault text; None is held as null.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<string> faultDescription;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public bool HasOriginFlow {
    [DebuggerNonUserCode]
    get {
        return originFlowActive;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public bool Executed {
    [DebuggerNonUserCode]
    get {
        return executionRan;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public bool ReachedAutoReady {
    [DebuggerNonUserCode]
    get {
        return autoReadyReached;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public bool ClosedVerifyMode {
    [DebuggerNonUserCode]
    get {
        return verifyModeClosed;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public int FinalSysState {
    [DebuggerNonUserCode]
    get {
        return finalSystemState;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public bool OriginFlowDone {
    [DebuggerNonUserCode]
    get {
        return originFlowFinished;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public bool AtOrigin {
    [DebuggerNonUserCode]
    get {
        return atOriginPoint;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public bool AnyFault {
    [DebuggerNonUserCode]
    get {
        return anyFaultSeen;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public int ScansElapsed {
    [DebuggerNonUserCode]
    get {
        return scanCountElapsed;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public FSharpList<string> WaitingOriginWorks {
    [DebuggerNonUserCode]
    get {
        return pendingOriginWorks;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public bool BlockedByUnmeasuredInput {
    [DebuggerNonUserCode]
    get {
        return unmeasuredInputBlock;
      }
  }

  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public FSharpOption<string> FaultDetail {
    [DebuggerNonUserCode]
    get {
        return faultDescription;
      }
  }

  /// <summary>
  /// Takes all twelve values in field order and stores them unchecked, so a negative scansElapsed
  /// or a null list is kept as given.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OriginColdBootVerification))]
  public OriginColdBootVerification(
    bool hasOriginFlow,
    bool executed,
    bool reachedAutoReady,
    bool closedVerifyMode,
    int finalSysState,
    bool originFlowDone,
    bool atOrigin,
    bool anyFault,
    int scansElapsed,
    FSharpList<string> waitingOriginWorks,
    bool blockedByUnmeasuredInput,
    FSharpOption<string> faultDetail) {
    originFlowActive = hasOriginFlow;
    executionRan = executed;
    autoReadyReached = reachedAutoReady;
    verifyModeClosed = closedVerifyMode;
    finalSystemState = finalSysState;
    originFlowFinished = originFlowDone;
    atOriginPoint = atOrigin;
    anyFaultSeen = anyFault;
    scanCountElapsed = scansElapsed;
    pendingOriginWorks = waitingOriginWorks;
    unmeasuredInputBlock = blockedByUnmeasuredInput;
    faultDescription = faultDetail;
  }

  public override string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<OriginColdBootVerification, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<OriginColdBootVerification, string>, Microsoft.FSharp.Core.Unit, string, string>)(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<OriginColdBootVerification, string>, Microsoft.FSharp.Core.Unit, string, string, OriginColdBootVerification>("%+A"))).Invoke(this);
  }

  /// <summary>
  /// Once both sides are non-null, the whole field ordering is left to CompareColdBootFlags; only
  /// the null cases are settled here.
  /// </summary>
  public int CompareTo( OriginColdBootVerification obj) {
    OriginColdBootVerification a = this;
    if (a != null) {
      if (obj != null) {
        return ComparisonHelpers.CompareColdBootFlags(a, obj, null);
      }
      else {
        return 1;
      }
    }
    else {
      if (obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }
  }

  public int CompareTo( object obj) {
    return this.CompareTo(( (OriginColdBootVerification)obj));
  }

  /// <summary>
  /// Compares the first three flags itself, with false before true: HasOriginFlow false against
  /// true gives 0 - 1 = -1. Later fields go to CompareColdBootFlagsWith with the caller's comparer.
  /// </summary>
  public int CompareTo( object obj,  IComparer comp) {
    OriginColdBootVerification a = (OriginColdBootVerification)obj;
    OriginColdBootVerification a1 = this;
    if (a1 != null) {
      if ((OriginColdBootVerification)obj != null) {
        int diff1 = (a1.originFlowActive ? 1 : 0) - (a.originFlowActive ? 1 : 0);
        if (diff1 < 0) {
          return diff1;
        }
        else if (diff1 > 0) {
          return diff1;
        }
        else {
          diff1 = (a1.executionRan ? 1 : 0) - (a.executionRan ? 1 : 0);
          if (diff1 < 0) {
            return diff1;
          }
          else if (diff1 > 0) {
            return diff1;
          }
          else {
            diff1 = (a1.autoReadyReached ? 1 : 0) - (a.autoReadyReached ? 1 : 0);
            if (diff1 < 0) {
              return diff1;
            }
            else if (diff1 > 0) {
              return diff1;
            }
            else {
              return ComparisonHelpers.CompareColdBootFlagsWith(comp, this, a, null);
            }
          }
        }
      }
      else {
        return 1;
      }
    }
    else {
      if ((OriginColdBootVerification)obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Hashing is handed entirely to the helper together with the comparer, so it must stay
  /// consistent with ColdBootEqualsWith.
  /// </summary>
  public int GetHashCode( IEqualityComparer comp) {
    OriginColdBootVerification a = this;
    if (a != null) {
      return ComparisonHelpers.GetColdBootHashCodeWith(comp, this, null);
    }
    else {
      return 0;
    }
  }

  public override int GetHashCode() {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// The helper is called as (this, obj, comp, null), while the comparison helpers take comp first;
  /// keep that difference when editing these calls.
  /// </summary>
  public bool Equals(OriginColdBootVerification obj, IEqualityComparer comp) {
    OriginColdBootVerification a = this;
    if (a != null) {
      if (obj != null) {
        if (originFlowActive == obj.originFlowActive) {
          if (executionRan == obj.executionRan) {
            if (autoReadyReached == obj.autoReadyReached) {
              return ComparisonHelpers.ColdBootEqualsWith(this, obj, comp, null);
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
      return obj == null;
    }
  }

  /// <summary>
  /// A null argument or one of another type gives false.
  /// </summary>
  public bool Equals( object obj,  IEqualityComparer comp) {
    OriginColdBootVerification a = obj as OriginColdBootVerification;
    if (a != null) {
      return this.Equals(a, comp);
    }
    else {
      return false;
    }
  }

  /// <summary>
  /// Checks only HasOriginFlow and Executed before calling ColdBootEquals, which has no comparer
  /// argument.
  /// </summary>
  public bool Equals(OriginColdBootVerification obj) {
    OriginColdBootVerification a = this;
    if (a != null) {
      if (obj != null) {
        if (originFlowActive == obj.originFlowActive) {
          if (executionRan == obj.executionRan) {
            return ComparisonHelpers.ColdBootEquals(this, obj, null);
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
      return obj == null;
    }
  }

  /// <summary>
  /// Type test through as, so a null argument or a foreign type gives false before the typed Equals
  /// runs.
  /// </summary>
  public override bool Equals(object obj) {
    OriginColdBootVerification a = obj as OriginColdBootVerification;
    if (a != null) {
      return this.Equals(a);
    }
    else {
      return false;
    }
  }
}
}
