/*
 * Defines the records that report a lockstep verification run, along with small F# function
 * objects that filter and project runner and state entries. LockstepVerificationResult holds the
 * scan count, pass flag, model-step flag, compared runner labels, an optional LockstepDivergence
 * and the final primary state map. LockstepDivergence records a scan index, runner label, slot or
 * reason, and expected and observed text. Both records provide structural equality, hashing and
 * ordering over their fields. The filter and selector classes override Invoke so they can be
 * passed wherever FSharpFunc values are expected, and the stateless ones share one static
 * Instance.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
  /// <summary>
  /// Predicate over (label, runner) pairs that is true whenever the runner's UsesModelStep is
  /// anything but zero, so values of 2 or -1 pass just as 1 does.
  /// </summary>
  [Serializable]
  internal sealed class RunnerUsesModelStepFilter : FSharpFunc<Tuple<string, IArtifactScanRunner>, bool> {
    /// <summary>
    /// Holds no state, so one shared instance serves every caller.
    /// </summary>
    internal static readonly RunnerUsesModelStepFilter Instance = new RunnerUsesModelStepFilter();
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal RunnerUsesModelStepFilter() {
    }
    public override bool Invoke(Tuple<string, IArtifactScanRunner> tupledArg) {
      IArtifactScanRunner runner = tupledArg.Item2;
      return !(runner.UsesModelStep == 0);
    }
  }

  /// <summary>
  /// Predicate over state keys that closes over one state map. A key passes only when
  /// isInternalHelperSymbol rejects it and the map contains it, so helper symbols are dropped even
  /// when stateS holds them.
  /// </summary>
  [Serializable]
  internal sealed class PrimaryStateKeyFilter : FSharpFunc<string, bool> {
    /// <summary>
    /// The captured map, consulted on every Invoke and set once by the constructor.
    /// </summary>
    public FSharpMap<string, global::Melronor.Ir.ScalarValue> stateS;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PrimaryStateKeyFilter(FSharpMap<string, global::Melronor.Ir.ScalarValue> stateS) {
      this.stateS = stateS;
    }
    public override bool Invoke(string k) {
      // Helper symbols take the empty branch and reach the final return false.
      if (ArtifactScanVendor.isInternalHelperSymbol(k)) {
      } else {
        return MapModule.ContainsKey<string, global::Melronor.Ir.ScalarValue>(k, stateS);
      }
      return false;
    }
  }

  /// <summary>
  /// Projects a (key, value) state entry to its key, so ("Pump1", v) gives "Pump1".
  /// </summary>
  [Serializable]
  internal sealed class StateEntryKeySelector : FSharpFunc<Tuple<string, global::Melronor.Ir.ScalarValue>, string> {
    internal static readonly StateEntryKeySelector Instance = new StateEntryKeySelector();
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StateEntryKeySelector() {
    }
    public override string Invoke(Tuple<string, global::Melronor.Ir.ScalarValue> tupledArg) {
      return tupledArg.Item1;
    }
  }

  /// <summary>
  /// Projects a (label, runner) pair to its label and discards the runner.
  /// </summary>
  [Serializable]
  internal sealed class RunnerLabelSelector : FSharpFunc<Tuple<string, IArtifactScanRunner>, string> {
    internal static readonly RunnerLabelSelector Instance = new RunnerLabelSelector();
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal RunnerLabelSelector() {
    }
    public override string Invoke(Tuple<string, IArtifactScanRunner> tupledArg) {
      return tupledArg.Item1;
    }
  }

  public static partial class ArtifactScanVendor {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class LockstepDivergence : IEquatable<LockstepDivergence>, IStructuralEquatable, IComparable<LockstepDivergence>, IComparable, IStructuralComparable {
      /// <summary>
      /// The property names differ from the backing names they read: RunnerLabel returns
      /// RoutineName, Expected returns ActualValue, and so on. Even so, each getter returns exactly
      /// what the constructor stored from the parameter of the same name.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string RunnerLabel {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return RoutineName;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string SlotOrReason {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return ExpectedValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string Expected {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return ActualValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string Observed {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Description;
        }
      }
      /// <summary>
      /// Stores the scan index and the four text fields without checking them; null text fields are
      /// allowed, and string.Equals in the equality methods treats two nulls as equal.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LockstepDivergence))]
      public LockstepDivergence(long scanIndex, string runnerLabel, string slotOrReason, string expected, string observed) {
        ScanIndexValue = scanIndex;
        RoutineName = runnerLabel;
        ExpectedValue = slotOrReason;
        ActualValue = expected;
        Description = observed;
      }
      /// <summary>
      /// Formats the record with F# printf structured %+A printing.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LockstepDivergence, string>>(new PrintfFormat<FSharpFunc<LockstepDivergence, string>, Unit, string, string, LockstepDivergence>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Nulls sort first. A null on one side yields -1 or 1, two nulls yield 0, and only a pair of
      /// non-null records reaches CompareDivergenceStructural.
      /// </summary>
      public int CompareTo(LockstepDivergence obj) {
        if (this != null) {
          if (obj != null) {
            return CompareDivergenceStructural(this, obj, null);
          }
          return 1;
        }
        if (obj != null) {
          return -1;
        }
        return 0;
      }
      /// <summary>
      /// The cast throws InvalidCastException for any argument that is not a LockstepDivergence; a
      /// null argument compares as smaller, so the result is 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((LockstepDivergence)obj);
      }
      /// <summary>
      /// Uses the same null ordering as the typed overload, but non-null pairs are settled by
      /// CompareDivergenceFast.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        LockstepDivergence other = (LockstepDivergence)obj;
        if (this != null) {
          if (other != null) {
            return CompareDivergenceFast(this, other, null);
          }
          return 1;
        }
        if (other != null) {
          return -1;
        }
        return 0;
      }
      /// <summary>
      /// Hashing is delegated to ComputeDivergenceHash.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          return ComputeDivergenceHash(this, null);
        }
        return 0;
      }
      /// <summary>
      /// Goes through the comparer overload with F#'s GenericEqualityComparer, so both hash entry
      /// points give the same value.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Checks the fields in this order: scan index, runner label, slot or reason, expected,
      /// observed. It stops at the first mismatch. The comp argument is never needed because every
      /// field is a long or a string.
      /// </summary>
      public bool Equals(LockstepDivergence obj, global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            if (ScanIndexValue == obj.ScanIndexValue) {
              if (string.Equals(RoutineName, obj.RoutineName)) {
                if (string.Equals(ExpectedValue, obj.ExpectedValue)) {
                  if (string.Equals(ActualValue, obj.ActualValue)) {
                    return string.Equals(Description, obj.Description);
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
      /// <summary>
      /// Any object that is not a LockstepDivergence, including null, is unequal.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        LockstepDivergence other = obj as LockstepDivergence;
        if (other != null) {
          return Equals(other, comp);
        }
        return false;
      }
      /// <summary>
      /// Runs the same field-by-field test as the comparer overload, so both equality paths agree.
      /// </summary>
      public bool Equals(LockstepDivergence obj) {
        if (this != null) {
          if (obj != null) {
            if (ScanIndexValue == obj.ScanIndexValue) {
              if (string.Equals(RoutineName, obj.RoutineName)) {
                if (string.Equals(ExpectedValue, obj.ExpectedValue)) {
                  if (string.Equals(ActualValue, obj.ActualValue)) {
                    return string.Equals(Description, obj.Description);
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
      public sealed override bool Equals(object obj) {
        LockstepDivergence other = obj as LockstepDivergence;
        if (other != null) {
          return Equals(other);
        }
        return false;
      }
    }

    /// <summary>
    /// Outcome of one lockstep run. It is immutable once built: every field is set only by the
    /// constructor and exposed through a read-only property.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class LockstepVerificationResult : IEquatable<LockstepVerificationResult>, IStructuralEquatable, IComparable<LockstepVerificationResult>, IComparable, IStructuralComparable {
      /// <summary>
      /// The backing fields are hidden from the debugger, and the properties below present them.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int completedScansValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool passedValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int usesModelStepValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<string> comparedRunnersValue;
      /// <summary>
      /// None when no divergence was recorded. Passed is stored separately, so this type does not
      /// tie the two together.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpOption<LockstepDivergence> divergenceValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, global::Melronor.Ir.ScalarValue> finalPrimaryStateValue;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public int CompletedScans {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return completedScansValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool Passed {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return passedValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int UsesModelStep {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return usesModelStepValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public FSharpList<string> ComparedRunners {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return comparedRunnersValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public FSharpOption<LockstepDivergence> DivergenceOpt {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return divergenceValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public FSharpMap<string, global::Melronor.Ir.ScalarValue> FinalPrimaryState {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return finalPrimaryStateValue;
        }
      }
      /// <summary>
      /// Stores the arguments as given. comparedRunners must not be null, because GetHashCode and
      /// the comparer Equals call methods on that list directly.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LockstepVerificationResult))]
      public LockstepVerificationResult(int completedScans, bool passed, int usesModelStep, FSharpList<string> comparedRunners, FSharpOption<LockstepDivergence> divergenceOpt, FSharpMap<string, global::Melronor.Ir.ScalarValue> finalPrimaryState) {
        completedScansValue = completedScans;
        passedValue = passed;
        usesModelStepValue = usesModelStep;
        comparedRunnersValue = comparedRunners;
        divergenceValue = divergenceOpt;
        finalPrimaryStateValue = finalPrimaryState;
      }
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LockstepVerificationResult, string>>(new PrintfFormat<FSharpFunc<LockstepVerificationResult, string>, Unit, string, string, LockstepVerificationResult>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Null ordering matches LockstepDivergence: a null on one side gives -1 or 1, and two nulls
      /// give 0.
      /// </summary>
      public int CompareTo(LockstepVerificationResult obj) {
        if (this != null) {
          if (obj != null) {
            int result;
            int left = completedScansValue;
            int right = obj.completedScansValue;
            // Yields -1, 0 or 1 from the scan counts. For example, 3 vs 5 gives 0 - 1 = -1. Only
            // ties such as 4 vs 4 fall through to CompareVerificationResultStructural.
            result = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (result < 0) {
              return result;
            }
            if (result > 0) {
              return result;
            }
            return CompareVerificationResultStructural(this, obj, null);
          }
          return 1;
        }
        if (obj != null) {
          return -1;
        }
        return 0;
      }
      public int CompareTo(object obj) {
        return CompareTo((LockstepVerificationResult)obj);
      }
      /// <summary>
      /// Takes the same scan-count first step, but ties are settled by
      /// CompareVerificationResultWithComparer using the caller's comp.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        LockstepVerificationResult other = (LockstepVerificationResult)obj;
        if (this != null) {
          if (other != null) {
            int result;
            int left = completedScansValue;
            int right = other.completedScansValue;
            result = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (result < 0) {
              return result;
            }
            if (result > 0) {
              return result;
            }
            return CompareVerificationResultWithComparer(comp, this, other, null);
          }
          return 1;
        }
        if (other != null) {
          return -1;
        }
        return 0;
      }
      /// <summary>
      /// Combines field hashes from last to first: final state, divergence, runners, model step,
      /// pass flag, scan count. Each round adds the field hash, the running hash shifted left by 6
      /// and right by 2, and a fixed constant. For example, with a running hash of 4 and a true
      /// pass flag, that round is -1640531527 + (1 + 256 + 1).
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          int hash = 0;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, global::Melronor.Ir.ScalarValue>>(comp, finalPrimaryStateValue) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<LockstepDivergence>>(comp, divergenceValue) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (comparedRunnersValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (usesModelStepValue + ((hash << 6) + (hash >> 2)));
          // A true flag contributes 1 and a false flag 0.
          hash = -1640531527 + ((passedValue ? 1 : 0) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (completedScansValue + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        return 0;
      }
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares the three value fields first, then the runner list, divergence option and state
      /// map through comp, stopping at the first difference.
      /// </summary>
      public bool Equals(LockstepVerificationResult obj, global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            if (completedScansValue == obj.completedScansValue) {
              if (passedValue == obj.passedValue) {
                if (usesModelStepValue == obj.usesModelStepValue) {
                  FSharpList<string> left = comparedRunnersValue;
                  FSharpList<string> right = obj.comparedRunnersValue;
                  if (left.Equals((object)right, comp)) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<LockstepDivergence>>(comp, divergenceValue, obj.divergenceValue)) {
                      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, global::Melronor.Ir.ScalarValue>>(comp, finalPrimaryStateValue, obj.finalPrimaryStateValue);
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
      /// <summary>
      /// Null and objects of other types are unequal.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        LockstepVerificationResult other = obj as LockstepVerificationResult;
        if (other != null) {
          return Equals(other, comp);
        }
        return false;
      }
      /// <summary>
      /// Uses the same field order as the comparer overload. The list, option and map use F#'s ER
      /// equality, under which any floating NaN inside them counts as equal to itself.
      /// </summary>
      public bool Equals(LockstepVerificationResult obj) {
        if (this != null) {
          if (obj != null) {
            if (completedScansValue == obj.completedScansValue) {
              if (passedValue == obj.passedValue) {
                if (usesModelStepValue == obj.usesModelStepValue) {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(comparedRunnersValue, obj.comparedRunnersValue)) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<LockstepDivergence>>(divergenceValue, obj.divergenceValue)) {
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, global::Melronor.Ir.ScalarValue>>(finalPrimaryStateValue, obj.finalPrimaryStateValue);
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
      public sealed override bool Equals(object obj) {
        LockstepVerificationResult other = obj as LockstepVerificationResult;
        if (other != null) {
          return Equals(other);
        }
        return false;
      }
    }
  }
}
