/*
 * Defines three immutable record types, shaped like F# records, that hold the outcome of a host
 * intake run: NoRoundCause (a cause text plus an optional recommended scan count), ApiRound
 * (per-API work identifiers, counters and a flag), and RunView (a wide read-only bundle of
 * compile, verify, assumption and round-planning results that includes a list of ApiRound values).
 * Each record keeps its data in internal fields that only the constructor writes, and exposes them
 * through getter-only properties. NoRoundCause and ApiRound provide F#-style structural equality,
 * ordering and hashing. ApiRound hands part of its ordering to HostIntake helpers that sit outside
 * these classes.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Melronor.Host {
public static partial class HostIntake {
/// <summary>
/// Public record with two values: a cause text and an optional suggested scan limit. Both fields
/// take part in equality, hashing and ordering.
/// </summary>
[System.Serializable]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class NoRoundCause : System.IEquatable<HostIntake.NoRoundCause>, System.Collections.IStructuralEquatable, System.IComparable<HostIntake.NoRoundCause>, System.IComparable, System.Collections.IStructuralComparable
{
  /// <summary>
  /// Holds the constructor's cause argument unchanged. Cause returns it, and every comparison here
  /// checks it before the scan limit.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string causeText;

  /// <summary>
  /// The limit is an F# option, so "no recommendation" is None rather than a sentinel integer.
  /// Ordering and equality both go through F# generic comparison.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Core.FSharpOption<int> recommendedScanLimit;

  /// <summary>
  /// Field index 0 in the record mapping. F# tooling uses this index for field order.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string Cause
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return causeText;
    }
  }

  /// <summary>
  /// Field index 1. The value comes back as the original FSharpOption, with no unwrapping or
  /// default.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public Microsoft.FSharp.Core.FSharpOption<int> RecommendedScans
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return recommendedScanLimit;
    }
  }

  /// <summary>
  /// DynamicDependency tells the trimmer to keep every field and property, so reflection-based
  /// printing and serialization still find them. The constructor stores both arguments as given and
  /// does no null or range checks.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.NoRoundCause))]
  public NoRoundCause(string cause, Microsoft.FSharp.Core.FSharpOption<int> recommendedScans)
  {
    this.causeText = cause;
    this.recommendedScanLimit = recommendedScans;
  }

  /// <summary>
  /// Uses F# "%+A" structured formatting, which prints the record with its field values instead of
  /// the type name.
  /// </summary>
  public override string ToString()
  {
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<HostIntake.NoRoundCause, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.NoRoundCause, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.NoRoundCause, string>, Microsoft.FSharp.Core.Unit, string, string, HostIntake.NoRoundCause>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders by causeText first using CompareOrdinal, so "Apple" sorts before "apple" (code unit 65
  /// &lt; 97). Only when the texts are equal does it compare the scan limits with F#
  /// GenericComparer. Any non-null instance sorts after null.
  /// </summary>
  public int CompareTo(HostIntake.NoRoundCause obj)
  {
    if (this != null)
    {
      int num;
      if (obj == null)
      {
        num = 1;
      }
      else
      {
        // A negative or positive ordinal result is final. Only zero falls through to the option
        // comparison.
        num = string.CompareOrdinal(this.causeText, obj.causeText);
        if (num >= 0)
        {
          return (num > 0) ? num : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.recommendedScanLimit, obj.recommendedScanLimit);
        }
      }
      return num;
    }
    return obj != null ? (-1) : 0;
  }

  /// <summary>
  /// The cast throws InvalidCastException if obj is another type. A null obj casts to null and
  /// yields 1.
  /// </summary>
  public int CompareTo(object obj)
  {
    return CompareTo((HostIntake.NoRoundCause)obj);
  }

  /// <summary>
  /// Same order as the typed CompareTo, except the caller's comparer decides between the scan-limit
  /// options. Both texts are still compared ordinally.
  /// </summary>
  public int CompareTo(object obj, System.Collections.IComparer comp)
  {
    HostIntake.NoRoundCause other = (HostIntake.NoRoundCause)obj;
    if (this != null)
    {
      if (other == null)
      {
        return 1;
      }
      int num = string.CompareOrdinal(this.causeText, other.causeText);
      return (num != 0) ? num : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.recommendedScanLimit, other.recommendedScanLimit);
    }
    return other != null ? (-1) : 0;
  }

  /// <summary>
  /// Starts at 0 and folds in the scan limit first, then the cause text. Each step is hash =
  /// -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)), with unchecked wrap-around.
  /// A null text adds 0. Because of the fold order, swapping field order in the source would change
  /// every hash.
  /// </summary>
  public int GetHashCode(System.Collections.IEqualityComparer comp)
  {
    if (this != null)
    {
      int hashCode = 0;
      // The option is hashed through the supplied comparer, so this matches Equals(obj, comp) when
      // given the same comparer.
      hashCode = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.recommendedScanLimit) + ((hashCode << 6) + (hashCode >> 2)));
      string str = this.causeText;
      hashCode = -1640531527 + (((str != null) ? ((object)str).GetHashCode() : 0) + ((hashCode << 6) + (hashCode >> 2)));
      return hashCode;
    }
    return 0;
  }

  /// <summary>
  /// Uses F#'s GenericEqualityComparer, so equal records from the typed Equals produce equal
  /// hashes.
  /// </summary>
  public sealed override int GetHashCode()
  {
    return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// The texts must match exactly (ordinal string.Equals) before the options are tested with the
  /// supplied comparer. Both null counts as equal.
  /// </summary>
  public bool Equals(HostIntake.NoRoundCause obj, System.Collections.IEqualityComparer comp)
  {
    if (this != null)
    {
      if (obj != null && string.Equals(this.causeText, obj.causeText))
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.recommendedScanLimit, obj.recommendedScanLimit);
      return false;
    }
    return obj == null;
  }

  /// <summary>
  /// A null argument or one of another type returns false without calling the typed overload.
  /// </summary>
  public bool Equals(object obj, System.Collections.IEqualityComparer comp)
  {
    HostIntake.NoRoundCause obj2;
    return (obj2 = obj as HostIntake.NoRoundCause) != null && Equals(obj2, comp);
  }

  /// <summary>
  /// Same shape as the comparer overload, but uses F# ER equality on the option, where NaN-style
  /// reflexivity rules apply to nested values.
  /// </summary>
  public bool Equals(HostIntake.NoRoundCause obj)
  {
    if (this != null)
    {
      if (obj != null && string.Equals(this.causeText, obj.causeText))
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(recommendedScanLimit, obj.recommendedScanLimit);
      return false;
    }
    return obj == null;
  }

  /// <summary>
  /// Used by hashed collections. It agrees with the sealed GetHashCode above.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    HostIntake.NoRoundCause obj2;
    return (obj2 = obj as HostIntake.NoRoundCause) != null && Equals(obj2);
  }
}

/// <summary>
/// Internal record for one API's round data: its name, command and observe work ids, a round count,
/// an observe completion count and a product-bound flag. Equality and hashing use all six values.
/// Ordering starts with the name and the command work id.
/// </summary>
[System.Serializable]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
internal sealed class ApiRound : System.IEquatable<HostIntake.ApiRound>, System.Collections.IStructuralEquatable, System.IComparable<HostIntake.ApiRound>, System.IComparable, System.Collections.IStructuralComparable
{
  /// <summary>
  /// Compared first in both CompareTo overloads, ordinally.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string apiName;

  /// <summary>
  /// Second ordering key in the typed CompareTo.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string commandWorkKey;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string observeWorkKey;

  /// <summary>
  /// Plain int. Compared by value in Equals and added directly into the hash.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int roundCount;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int observeCompletionCount;

  /// <summary>
  /// Hashed as 1 for true and 0 for false.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool productBoundFlag;

  /// <summary>
  /// Field indexes 0–5 on these properties fix the record's field order as seen by F#.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  internal string Api
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return apiName;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  internal string CommandWorkId
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return commandWorkKey;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  internal string ObserveWorkId
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return observeWorkKey;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  internal int Rounds
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return roundCount;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  internal int ObserveCompletions
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return observeCompletionCount;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  internal bool ProductBound
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return productBoundFlag;
    }
  }

  /// <summary>
  /// Stores all six arguments as given, with no null, range or consistency checks between rounds
  /// and completions. Only code inside the assembly can construct an ApiRound.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.ApiRound))]
  internal ApiRound(string api, string commandWorkId, string observeWorkId, int rounds, int observeCompletions, bool productBound)
  {
    this.apiName = api;
    this.commandWorkKey = commandWorkId;
    this.observeWorkKey = observeWorkId;
    this.roundCount = rounds;
    this.observeCompletionCount = observeCompletions;
    this.productBoundFlag = productBound;
  }

  /// <summary>
  /// F# "%+A" formatting, listing each field with its value.
  /// </summary>
  public override string ToString()
  {
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<HostIntake.ApiRound, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.ApiRound, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.ApiRound, string>, Microsoft.FSharp.Core.Unit, string, string, HostIntake.ApiRound>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Compares apiName ordinally, then commandWorkKey. A negative command-key result is returned
  /// directly. Zero and positive results, together with that value, go to
  /// HostIntake.CompareRoundsAfterCount with a null comparer, and that helper decides the final
  /// order.
  /// </summary>
  public int CompareTo(HostIntake.ApiRound obj)
  {
    if (this != null)
    {
      if (obj == null)
      {
        return 1;
      }
      int num;
      num = string.CompareOrdinal(this.apiName, obj.apiName);
      if (num == 0)
      {
        int value = string.CompareOrdinal(this.commandWorkKey, obj.commandWorkKey);
        // Example: for two rounds with the same api, command keys "a" and "b" give a negative
        // value, which is returned at once. Keys "b" and "a" give a positive value, which still
        // goes through the helper.
        return (value < 0) ? value : HostIntake.CompareRoundsAfterCount(this, obj, value, null);
      }
      return num;
    }
    return obj != null ? (-1) : 0;
  }

  public int CompareTo(object obj)
  {
    return CompareTo((HostIntake.ApiRound)obj);
  }

  /// <summary>
  /// Only apiName is compared inline. Ties go to HostIntake.CompareRoundsByFullKey with a null
  /// comparer, so the comp argument has no effect here.
  /// </summary>
  public int CompareTo(object obj, System.Collections.IComparer comp)
  {
    HostIntake.ApiRound other = (HostIntake.ApiRound)obj;
    if (this != null)
    {
      if (other != null)
      {
        int value = string.CompareOrdinal(this.apiName, other.apiName);
        return (value != 0) ? value : HostIntake.CompareRoundsByFullKey(this, other, null);
      }
      return 1;
    }
    return other != null ? (-1) : 0;
  }

  /// <summary>
  /// Folds fields in reverse declaration order: flag, completions, rounds, observe key, command
  /// key, api name. Each uses the same -1640531527 + (value + (hash &lt;&lt; 6) + (hash &gt;&gt;
  /// 2)) step, and null strings contribute 0.
  /// </summary>
  public int GetHashCode(System.Collections.IEqualityComparer comp)
  {
    if (this != null)
    {
      int hashCode = 0;
      // Example: starting from 0 with productBoundFlag true, the shifts add nothing, so hash =
      // -1640531527 + 1 = -1640531526.
      hashCode = -1640531527 + ((productBoundFlag ? 1 : 0) + ((hashCode << 6) + (hashCode >> 2)));
      hashCode = -1640531527 + (observeCompletionCount + ((hashCode << 6) + (hashCode >> 2)));
      hashCode = -1640531527 + (roundCount + ((hashCode << 6) + (hashCode >> 2)));
      string str = this.observeWorkKey;
      hashCode = -1640531527 + (((str != null) ? ((object)str).GetHashCode() : 0) + ((hashCode << 6) + (hashCode >> 2)));
      str = this.commandWorkKey;
      hashCode = -1640531527 + (((str != null) ? ((object)str).GetHashCode() : 0) + ((hashCode << 6) + (hashCode >> 2)));
      str = this.apiName;
      hashCode = -1640531527 + (((str != null) ? ((object)str).GetHashCode() : 0) + ((hashCode << 6) + (hashCode >> 2)));
      return hashCode;
    }
    return 0;
  }

  public sealed override int GetHashCode()
  {
    return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Checks the three strings ordinally, then the two ints and the flag. Any single difference
  /// makes the result false. The comparer argument is never used, because every field is a
  /// primitive or a string.
  /// </summary>
  internal bool Equals(HostIntake.ApiRound obj, System.Collections.IEqualityComparer comp)
  {
    if (this != null)
    {
      if (obj != null && string.Equals(this.apiName, obj.apiName) && string.Equals(this.commandWorkKey, obj.commandWorkKey) && string.Equals(this.observeWorkKey, obj.observeWorkKey))
        return roundCount == obj.roundCount && observeCompletionCount == obj.observeCompletionCount && productBoundFlag == obj.productBoundFlag;
      return false;
    }
    return obj == null;
  }

  public bool Equals(object obj, System.Collections.IEqualityComparer comp)
  {
    HostIntake.ApiRound y;
    return (y = obj as HostIntake.ApiRound) != null && Equals(y, comp);
  }

  /// <summary>
  /// Same six-field check as the comparer overload. It matches the hash, which also covers all six
  /// fields.
  /// </summary>
  public bool Equals(HostIntake.ApiRound obj)
  {
    if (this != null)
    {
      if (obj != null && string.Equals(this.apiName, obj.apiName) && string.Equals(commandWorkKey, obj.commandWorkKey) && string.Equals(observeWorkKey, obj.observeWorkKey))
        return roundCount == obj.roundCount && observeCompletionCount == obj.observeCompletionCount && productBoundFlag == obj.productBoundFlag;
      return false;
    }
    return obj == null;
  }

  /// <summary>
  /// A non-ApiRound or null argument returns false.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    HostIntake.ApiRound y;
    return (y = obj as HostIntake.ApiRound) != null && Equals(y);
  }
}

[System.Serializable]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
internal sealed partial class RunView : System.IEquatable<HostIntake.RunView>, System.Collections.IStructuralEquatable
{
  /// <summary>
  /// RunView is an internal, read-only record of 21 values (field indexes 0–20). This class
  /// declares only fields and getters; its equality members are declared in the IEquatable and
  /// IStructuralEquatable interface list. Most backing fields carry a "2" suffix, and the matching
  /// property drops it.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool CompileOk2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string VerifyStatus2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string VerifyCode2;

  /// <summary>
  /// Optional JsonObject. The record holds the reference, so changes made through another holder of
  /// the same object are visible here.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Core.FSharpOption<JsonObject> Hint2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string Semantic2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string Evidence2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string Verdict2;

  /// <summary>
  /// An option of bool, so it has three states: None, Some true and Some false.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Core.FSharpOption<bool> RoundEvidence2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<string> Unreached2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<string> AssumedInputs2;

  /// <summary>
  /// Pairs a name with a JsonNode. Like Hint, the nodes are mutable JSON objects held by reference
  /// inside an immutable F# list.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>> AssumedValues2;

  /// <summary>
  /// Backs the RuntimeName property. This field name has no "2" suffix, unlike its neighbours.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string Runtime;

  /// <summary>
  /// An F# list of the ApiRound records defined above. Its order is whatever order the builder
  /// used; it is not sorted by ApiRound's CompareTo.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<HostIntake.ApiRound> ApiRounds2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int InFlight2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int DefaultRounds2;

  /// <summary>
  /// F# Map keyed by string. Keys iterate in sorted order, and updates produce new maps, so this
  /// field's map never changes after construction.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpMap<string, int> PlannedCommands2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool PlanCapped2;

  /// <summary>
  /// A second string-to-int map, with the same immutability and key ordering as PlannedCommands.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpMap<string, int> Normal2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<string> GoingWorks2;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<string> Unmeasured2;

  /// <summary>
  /// A list of string and int pairs. Duplicate names are allowed, since it is a list and not a map.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, int>> RoundTimes2;

  /// <summary>
  /// Each getter returns its backing field directly, with no copying or defaulting. A null stored
  /// at construction comes back as null.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  internal bool CompileOk
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return CompileOk2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  internal string VerifyStatus
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return VerifyStatus2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  internal string VerifyCode
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return VerifyCode2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  internal Microsoft.FSharp.Core.FSharpOption<JsonObject> Hint
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Hint2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  internal string Semantic
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Semantic2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  internal string Evidence
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Evidence2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  internal string Verdict
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Verdict2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
  internal Microsoft.FSharp.Core.FSharpOption<bool> RoundEvidence
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return RoundEvidence2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
  internal Microsoft.FSharp.Collections.FSharpList<string> Unreached
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Unreached2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
  internal Microsoft.FSharp.Collections.FSharpList<string> AssumedInputs
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return AssumedInputs2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
  internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, JsonNode>> AssumedValues
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return AssumedValues2;
    }
  }

  /// <summary>
  /// The property name differs from its backing field Runtime, so code that reflects over fields
  /// must use "Runtime", not "RuntimeName".
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
  internal string RuntimeName
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Runtime;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
  internal Microsoft.FSharp.Collections.FSharpList<HostIntake.ApiRound> ApiRounds
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return ApiRounds2;
    }
  }

  /// <summary>
  /// Plain int with no range enforced by the record.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
  internal int InFlight
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return InFlight2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
  internal int DefaultRounds
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return DefaultRounds2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
  internal Microsoft.FSharp.Collections.FSharpMap<string, int> PlannedCommands
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return PlannedCommands2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
  internal bool PlanCapped
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return PlanCapped2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
  internal Microsoft.FSharp.Collections.FSharpMap<string, int> Normal
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Normal2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
  internal Microsoft.FSharp.Collections.FSharpList<string> GoingWorks
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return GoingWorks2;
    }
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
  internal Microsoft.FSharp.Collections.FSharpList<string> Unmeasured
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return Unmeasured2;
    }
  }

  /// <summary>
  /// Index 20, the last field, returns the same list reference that was stored in RoundTimes2.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
  internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, int>> RoundTimes
  {
    [System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return RoundTimes2;
    }
  }
}
}
}
