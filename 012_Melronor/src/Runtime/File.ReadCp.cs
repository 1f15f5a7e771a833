/*
 * Defines four immutable F# record types: a feed report made of five lists, a checkpoint, the
 * options for a run, and the input for one scan. Each type is filled once by its constructor and
 * read through getter-only properties that return internal backing fields. Only MilsFeedReport has
 * equality, hashing and ordering, and part of its ordering is handed to
 * PlantFeatures.FeedComparers. MilsRunOptions links the other types: its Resume field has the same
 * MilsCheckpoint type that its OnCheckpoint callback receives, so a checkpoint passed to the
 * callback can later be given back as Resume.
 */
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {

/// <summary>
/// Record of five F# lists, which are immutable, so a report does not change after construction.
/// Equality and hashing are structural over all five fields. Ordering compares receipts itself and
/// hands the rest to PlantFeatures.FeedComparers.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsFeedReport : global::System.IEquatable<MilsFeedReport>, global::System.Collections.IStructuralEquatable, global::System.IComparable<MilsFeedReport>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  /// <summary>
  /// Backing fields are internal and hidden from the debugger, which shows the matching properties
  /// instead. Code with access to internals can still read these fields directly.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedReceipt> receipts;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedRound> rounds;
  /// <summary>
  /// Holds pairs of a string and an int. List order is kept and counts for equality, hashing and
  /// comparison, so the same pairs in another order make a different report.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> inFlight;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> queued;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> waiting;
  /// <summary>
  /// The Field index gives the record's declaration order, 0 to 4 here. F# reflection uses it to
  /// read the fields in order, so it must stay in step with the constructor's parameter order.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedReceipt> Receipts {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.receipts; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedRound> Rounds {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.rounds; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> InFlight {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.inFlight; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Queued {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.queued; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Waiting {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.waiting; }
  }
  /// <summary>
  /// Tells the trimmer to keep every public and non-public field and property of this type whenever
  /// the constructor is kept. Reflection-based printing and serialization then still find them in a
  /// trimmed app.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Runtime.MilsFeedReport))]
  public MilsFeedReport(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedReceipt> receipts, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedRound> rounds, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> inFlight, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> queued, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> waiting) {
    // Arguments are stored as given, with no null checks. An empty F# list is a real object, but
    // if a C# caller passes null, later Equals, GetHashCode and CompareTo calls throw
    // NullReferenceException when they touch that field.
    this.receipts = receipts;
    this.rounds = rounds;
    this.inFlight = inFlight;
    this.queued = queued;
    this.waiting = waiting;
  }
  public override string ToString() {
    // Uses F# structured formatting with "%+A", which lays the record out field by field. A new
    // PrintfFormat is built on every call.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsFeedReport, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsFeedReport, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.MilsFeedReport>("%+A")).Invoke(this);
  }
  /// <summary>
  /// Orders by receipts first, using F# generic comparison of the lists: element by element, with a
  /// shorter prefix sorting first. Only when receipts tie does CompareFeedReports decide, receiving
  /// both reports and null. A null other report returns 1, so this report sorts after null.
  /// </summary>
  public int CompareTo(global::Melronor.Runtime.MilsFeedReport obj) {
    if (!object.ReferenceEquals(obj, null)) {
      int num = this.receipts.CompareTo(obj.receipts, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
      // Both non-zero branches return num unchanged and skip the delegated call. For example, a
      // receipt comparison of -1 is returned as -1.
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      } else {
        return global::PlantFeatures.FeedComparers.CompareFeedReports(this, obj, null);
      }
    } else {
      return 1;
    }
  }
  /// <summary>
  /// The non-generic entry point casts first. Any non-null object that is not a MilsFeedReport
  /// throws InvalidCastException, while null casts to a null report and yields 1.
  /// </summary>
  public int CompareTo(object obj) {
    return this.CompareTo((global::Melronor.Runtime.MilsFeedReport)obj);
  }
  /// <summary>
  /// This overload takes a caller-supplied comparer, used when F# structural comparison orders
  /// containers that hold reports. Receipts are compared with comp, and only a negative result
  /// returns at once. A zero or positive num is passed, with comp and both reports, to
  /// CompareFeedReportsWith, which gives the final answer in both cases.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp) {
    // The cast runs before the null test. A non-report object therefore throws here instead of
    // reaching the branch that returns 1.
    global::Melronor.Runtime.MilsFeedReport milsFeedReport = (global::Melronor.Runtime.MilsFeedReport)obj;
    if (!object.ReferenceEquals((global::Melronor.Runtime.MilsFeedReport)obj, null)) {
      int num = this.receipts.CompareTo(milsFeedReport.receipts, comp);
      if (num < 0) {
        return num;
      } else {
        return global::PlantFeatures.FeedComparers.CompareFeedReportsWith(comp, this, milsFeedReport, num, null);
      }
    } else {
      return 1;
    }
  }
  /// <summary>
  /// Combines the five field hashes into one int, last field first. Each field's structural hash is
  /// taken under comp. Every step adds the constant -1640531527, the field hash, and the running
  /// value shifted left by 6 and arithmetically right by 2.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
    if (object.ReferenceEquals(this, null)) {
      return 0;
    } else {
      // Starting from 0, the shift terms are zero on the first step, so after waiting num is
      // -1640531527 plus the hash of waiting. For example, a waiting hash of 5 gives -1640531522.
      // In the default unchecked context, sums that leave the int range wrap around instead of
      // throwing.
      int num = 0;
      num = -1640531527 + (this.waiting.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // Step order matters because each result is shifted into the next step. Two reports whose
      // waiting and queued lists swapped contents would therefore usually hash differently.
      num = -1640531527 + (this.queued.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.inFlight.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.rounds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.receipts.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      return num;
    }
  }
  /// <summary>
  /// Uses F#'s GenericEqualityComparer, the same generic equality that the comparer-free Equals
  /// overload uses. This keeps equal reports hashing alike, as dictionaries and hash sets require.
  /// </summary>
  public sealed override int GetHashCode() {
    return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }
  /// <summary>
  /// Checks each field under comp in declaration order and stops at the first field that differs. A
  /// null other report is never equal.
  /// </summary>
  public bool Equals(global::Melronor.Runtime.MilsFeedReport obj, global::System.Collections.IEqualityComparer comp) {
    if (!object.ReferenceEquals(obj, null)) {
      if (((this.receipts.Equals(obj.receipts, comp) && this.rounds.Equals(obj.rounds, comp)) && this.inFlight.Equals(obj.inFlight, comp)) && this.queued.Equals(obj.queued, comp)) {
        return this.waiting.Equals(obj.waiting, comp);
      } else {
        return false;
      }
    } else {
      return false;
    }
  }
  /// <summary>
  /// The as cast yields null for any object that is not a MilsFeedReport. Mismatched types
  /// therefore return false instead of throwing, unlike CompareTo(object).
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
    global::Melronor.Runtime.MilsFeedReport milsFeedReport = obj as global::Melronor.Runtime.MilsFeedReport;
    if (!object.ReferenceEquals(milsFeedReport, null)) {
      return this.Equals(milsFeedReport, comp);
    } else {
      return false;
    }
  }
  /// <summary>
  /// The same reference returns true before any field is compared. Otherwise the fields are
  /// compared in order with the ER form of F# generic equality, which treats NaN as equal to itself
  /// so equality stays reflexive. Comparison stops at the first mismatch.
  /// </summary>
  public bool Equals(global::Melronor.Runtime.MilsFeedReport obj) {
    if (object.ReferenceEquals(this, obj)) {
      return true;
    } else if (!object.ReferenceEquals(obj, null)) {
      if (((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedReceipt>>(this.receipts, obj.receipts) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsFeedRound>>(this.rounds, obj.rounds)) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>>>(this.inFlight, obj.inFlight)) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>(this.queued, obj.queued)) {
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>(this.waiting, obj.waiting);
      } else {
        return false;
      }
    } else {
      return false;
    }
  }
  /// <summary>
  /// Sends object equality through the typed overload. Null or a non-report becomes null there and
  /// gives false.
  /// </summary>
  public sealed override bool Equals(object obj) {
    return this.Equals(obj as global::Melronor.Runtime.MilsFeedReport);
  }
}

/// <summary>
/// Record holding an int scan value, a ScanState, two string-keyed F# maps and a MilsFeedState.
/// NoComparison and NoEquality stop F# code from using = or comparison on it. The class overrides
/// neither Equals nor GetHashCode, so C# callers get reference equality.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.NoComparison]
[global::Microsoft.FSharp.Core.NoEquality]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsCheckpoint {
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int scan;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Melronor.Runtime.ScanState state;
  /// <summary>
  /// F# maps are immutable and order string keys ordinally. A kept checkpoint therefore keeps
  /// exactly the entries it was built with, as long as the MilsCallState values do not change
  /// themselves.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.MilsCallState> ledger;
  /// <summary>
  /// Maps a string key to an int. A missing key makes the F# Map indexer throw
  /// KeyNotFoundException, so TryFind is the way to look up a key that may be absent.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> eligibleSince;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Melronor.Runtime.MilsFeedState feed;
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public int Scan {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.scan; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public global::Melronor.Runtime.ScanState State {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.state; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.MilsCallState> Ledger {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.ledger; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public global::Microsoft.FSharp.Collections.FSharpMap<string, int> EligibleSince {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.eligibleSince; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public global::Melronor.Runtime.MilsFeedState Feed {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.feed; }
  }
  /// <summary>
  /// Every argument is stored as given, with no range check on scan and no null checks on the maps
  /// or state.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Runtime.MilsCheckpoint))]
  public MilsCheckpoint(int scan, global::Melronor.Runtime.ScanState state, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.MilsCallState> ledger, global::Microsoft.FSharp.Collections.FSharpMap<string, int> eligibleSince, global::Melronor.Runtime.MilsFeedState feed) {
    this.scan = scan;
    this.state = state;
    this.ledger = ledger;
    this.eligibleSince = eligibleSince;
    this.feed = feed;
  }
  public override string ToString() {
    // "%+A" walks the maps and nested state, so the text grows with the size of the ledger and the
    // other fields.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCheckpoint, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCheckpoint, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.MilsCheckpoint>("%+A")).Invoke(this);
  }
}

/// <summary>
/// Options record for one run. Its option-typed fields are F# options, whose None is null in .NET.
/// C# code should test them with FSharpOption&lt;T&gt;.get_IsSome or a null check before reading
/// .Value.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.NoComparison]
[global::Microsoft.FSharp.Core.NoEquality]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsRunOptions {
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsFeedPlan> feed;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsCheckpoint> resume;
  /// <summary>
  /// EmitFromScan and MaxScans are plain ints, and the constructor stores them with no range
  /// checks.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int emitFromScan;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int maxScans;
  /// <summary>
  /// None here is different from any number. Callers must unwrap Some before using the interval.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Core.FSharpOption<int> sampleEveryScans;
  /// <summary>
  /// CheckpointEvery is a plain int, not an option like SampleEveryScans, so it always holds a
  /// value.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int checkpointEvery;
  /// <summary>
  /// F# function from a checkpoint to unit. C# code calls it with Invoke and can build one with
  /// FSharpFunc&lt;MilsCheckpoint, Unit&gt;.FromConverter, returning null as the unit value.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCheckpoint, global::Microsoft.FSharp.Core.Unit> onCheckpoint;
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsFeedPlan> Feed {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.feed; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsCheckpoint> Resume {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.resume; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public int EmitFromScan {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.emitFromScan; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public int MaxScans {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.maxScans; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public global::Microsoft.FSharp.Core.FSharpOption<int> SampleEveryScans {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.sampleEveryScans; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public int CheckpointEvery {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.checkpointEvery; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCheckpoint, global::Microsoft.FSharp.Core.Unit> OnCheckpoint {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.onCheckpoint; }
  }
  /// <summary>
  /// Stores each argument as given. A null onCheckpoint is accepted here and would only fail if it
  /// is invoked.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Runtime.MilsRunOptions))]
  public MilsRunOptions(global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsFeedPlan> feed, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsCheckpoint> resume, int emitFromScan, int maxScans, global::Microsoft.FSharp.Core.FSharpOption<int> sampleEveryScans, int checkpointEvery, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCheckpoint, global::Microsoft.FSharp.Core.Unit> onCheckpoint) {
    this.feed = feed;
    this.resume = resume;
    this.emitFromScan = emitFromScan;
    this.maxScans = maxScans;
    this.sampleEveryScans = sampleEveryScans;
    this.checkpointEvery = checkpointEvery;
    this.onCheckpoint = onCheckpoint;
  }
  public override string ToString() {
    // The OnCheckpoint function appears in the formatted text only as an opaque function value,
    // not as its behaviour.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsRunOptions, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsRunOptions, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.MilsRunOptions>("%+A")).Invoke(this);
  }
}

/// <summary>
/// Input record for one scan: three string sets, a bool, an optional string predicate, and two
/// string-keyed maps of ScalarValue. It declares no Equals or CompareTo, so instances compare by
/// reference, and an F# function field could not take part in structural equality anyway.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsScanInput {
  /// <summary>
  /// F# sets are immutable, hold each string once and enumerate in ordinal order. Adding a name
  /// twice has no effect, and iteration does not follow insertion order.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpSet<string> starts;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpSet<string> aborts;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpSet<string> resets;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool globalGate;
  /// <summary>
  /// None, which is null in .NET, is different from Some holding a predicate. Code must check which
  /// case it has before calling the string-to-bool function.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<string, bool>> modePermitted;
  /// <summary>
  /// Observations and Variables share key and value types but are separate maps. The same key can
  /// appear in both with different values.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> observations;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> variables;
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public global::Microsoft.FSharp.Collections.FSharpSet<string> Starts {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.starts; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public global::Microsoft.FSharp.Collections.FSharpSet<string> Aborts {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.aborts; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public global::Microsoft.FSharp.Collections.FSharpSet<string> Resets {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.resets; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public bool GlobalGate {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.globalGate; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<string, bool>> ModePermitted {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.modePermitted; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> Observations {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.observations; }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> Variables {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.variables; }
  }
  /// <summary>
  /// Stores all seven arguments as given, with no validation. Empty sets and maps are valid values,
  /// but null ones would throw when a consumer reads them.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Runtime.MilsScanInput))]
  public MilsScanInput(global::Microsoft.FSharp.Collections.FSharpSet<string> starts, global::Microsoft.FSharp.Collections.FSharpSet<string> aborts, global::Microsoft.FSharp.Collections.FSharpSet<string> resets, bool globalGate, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<string, bool>> modePermitted, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> observations, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> variables) {
    this.starts = starts;
    this.aborts = aborts;
    this.resets = resets;
    this.globalGate = globalGate;
    this.modePermitted = modePermitted;
    this.observations = observations;
    this.variables = variables;
  }
  public override string ToString() {
    // The predicate is shown as an opaque function value, and sets and maps are printed in key
    // order.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsScanInput, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsScanInput, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.MilsScanInput>("%+A")).Invoke(this);
  }
}
}
