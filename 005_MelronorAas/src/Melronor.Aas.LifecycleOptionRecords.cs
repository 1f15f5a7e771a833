/*
 * Defines option records for equipment lifecycle submodels: a custom maintenance interval with its
 * steps and spare parts, the maintenance instructions options that carry a list of such intervals,
 * and a predictive maintenance option set backed by a raw JSON object. Each record is built once
 * through its constructor, which stores every argument unchanged, and is read through getter-only
 * properties over internal fields. The first two records provide structural equality, ordering and
 * hashing. Cheap field checks run inline and some of the work is handed to helper methods of the
 * enclosing EquipmentLifecycleSubmodels class, so any change to a record's fields has to be
 * matched in those helpers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas {
  public static partial class EquipmentLifecycleSubmodels {
    /// <summary>
    /// One custom maintenance interval, marked as an F# record: identity and titles, an interval
    /// value with its unit, safety notices, staffing, and lists of steps and spare parts.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class CustomMaintenanceIntervalInput : IEquatable<CustomMaintenanceIntervalInput>, IStructuralEquatable, IComparable<CustomMaintenanceIntervalInput>, IComparable, IStructuralComparable {
      /// <summary>
      /// Backing fields are internal, so code in the same assembly can still assign them after
      /// construction; the public properties only read them.
      /// </summary>
      internal string maintenanceId;
      internal string titleEn;
      internal string titleKo;
      internal string maintenanceType;
      /// <summary>
      /// Stored as given: nothing ties the value to intervalUnit or rejects zero, negative or NaN
      /// values.
      /// </summary>
      internal double intervalValue;
      internal string intervalUnit;
      internal string safetyNoticeEn;
      internal string safetyNoticeKo;
      internal string qualification;
      /// <summary>
      /// Not checked against the list of steps or against any minimum; zero or a negative count is
      /// kept as passed.
      /// </summary>
      internal int requiredTechnicianCount;
      internal Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps;
      /// <summary>
      /// Each spare part is a plain triple of two strings and an int, with no named fields to say
      /// which string is which.
      /// </summary>
      internal Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, int>> spareParts;
      public string MaintenanceId { get {
                      return maintenanceId;
      } }
      public string TitleEn { get {
                      return titleEn;
      } }
      public string TitleKo { get {
                      return titleKo;
      } }
      public string MaintenanceType { get {
                      return maintenanceType;
      } }
      public double IntervalValue { get {
                      return intervalValue;
      } }
      public string IntervalUnit { get {
                      return intervalUnit;
      } }
      public string SafetyNoticeEn { get {
                      return safetyNoticeEn;
      } }
      public string SafetyNoticeKo { get {
                      return safetyNoticeKo;
      } }
      public string Qualification { get {
                      return qualification;
      } }
      public int RequiredTechnicianCount { get {
                      return requiredTechnicianCount;
      } }
      public Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> Steps { get {
                      return steps;
      } }
      public Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, int>> SpareParts { get {
                      return spareParts;
      } }
      /// <summary>
      /// Stores every argument in field order with no null, empty or range checks; both lists are
      /// kept by reference.
      /// </summary>
      public CustomMaintenanceIntervalInput(string maintenanceId, string titleEn, string titleKo, string maintenanceType, double intervalValue, string intervalUnit, string safetyNoticeEn, string safetyNoticeKo, string qualification, int requiredTechnicianCount, Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, int>> spareParts) {
        this.maintenanceId = maintenanceId;
        this.titleEn = titleEn;
        this.titleKo = titleKo;
        this.maintenanceType = maintenanceType;
        this.intervalValue = intervalValue;
        this.intervalUnit = intervalUnit;
        this.safetyNoticeEn = safetyNoticeEn;
        this.safetyNoticeKo = safetyNoticeKo;
        this.qualification = qualification;
        this.requiredTechnicianCount = requiredTechnicianCount;
        this.steps = steps;
        this.spareParts = spareParts;
      }
      /// <summary>
      /// %+A runs the F# structured printer, which prints field names with their values and expands
      /// nested step records. The output grows with list sizes and changes whenever a field is
      /// added or renamed.
      /// </summary>
      public override string ToString() {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput, string>, Microsoft.FSharp.Core.Unit, string, string, EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Ordering is left entirely to CompareIntervalInputs. The null-this branch ranks a null
      /// record equal to null and below anything else.
      /// </summary>
      public int CompareTo(EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj) {
        if (this is null) return object.ReferenceEquals(obj,null)?0:-1;
        return EquipmentLifecycleSubmodels.CompareIntervalInputs(this, obj, null);
      }
      /// <summary>
      /// The cast raises InvalidCastException for a non-null obj of another type, while a null obj
      /// passes through as a null record.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((CustomMaintenanceIntervalInput)obj);
      }
      /// <summary>
      /// Same cast rule as the untyped overload. The comparer comp is forwarded to
      /// CompareIntervalInputsWith, together with obj in both its raw and its cast form.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp) {
        var obj1 = (CustomMaintenanceIntervalInput)obj;
        if (this is null) return ReferenceEquals(obj1,null)?0:-1;
        return EquipmentLifecycleSubmodels.CompareIntervalInputsWith(comp, this, obj, obj1, null);
      }
      /// <summary>
      /// The null-this branch hashes to 0; otherwise HashIntervalInput computes the value with the
      /// given comparer.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp) {
        if (this is null) return 0;
        return EquipmentLifecycleSubmodels.HashIntervalInput(comp, this, null);
      }
      /// <summary>
      /// Routes through the structural overload with the F# generic equality comparer, so both hash
      /// entry points share one computation.
      /// </summary>
      public override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares the four leading strings with ordinal string.Equals and returns false at the
      /// first mismatch. Only when all four match does EqualsIntervalInputWith check the rest with
      /// comp. Two null strings count as equal. For example, maintenanceId "A" against "a" fails at
      /// the first test, and the helper is never reached.
      /// </summary>
      public bool Equals(EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj, System.Collections.IEqualityComparer comp) {
        if (!(this is null)) {
          if (!(obj is null)) {
            if (string.Equals(maintenanceId, obj.maintenanceId)) {
              if (string.Equals(titleEn, obj.titleEn)) {
                if (string.Equals(titleKo, obj.titleKo)) {
                  if (string.Equals(maintenanceType, obj.maintenanceType)) return EquipmentLifecycleSubmodels.EqualsIntervalInputWith(this, obj, comp, null);
                  return false;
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
          return obj is null;
        }
      }
      /// <summary>
      /// A null obj, or one of another type, yields false before the typed overload runs.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        var this1 = this;
        var obj1 = obj as EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput;
        if (obj1 is null) return false;
        return this1.Equals(obj1, comp);
      }
      /// <summary>
      /// Same short-circuit over the four strings as the comparer overload, but the remaining
      /// fields go to EqualsIntervalInput, which takes no comparer.
      /// </summary>
      public bool Equals(EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj) {
        if (!(this is null)) {
          if (!(obj is null)) {
            if (string.Equals(maintenanceId, obj.maintenanceId)) {
              if (string.Equals(titleEn, obj.titleEn)) {
                if (string.Equals(titleKo, obj.titleKo)) {
                  if (string.Equals(maintenanceType, obj.maintenanceType)) return EquipmentLifecycleSubmodels.EqualsIntervalInput(this, obj, null);
                  return false;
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
          return obj is null;
        }
      }
      /// <summary>
      /// Any null or differently typed obj is unequal; no cast exception is possible here.
      /// </summary>
      public override bool Equals(object obj) {
        var obj1 = obj as EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput;
        if (obj1 is null) return false;
        return Equals(obj1);
      }
    }
    /// <summary>
    /// Settings for generating maintenance instructions. The customIntervals list nests
    /// CustomMaintenanceIntervalInput records, so equality on this record reaches into theirs.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class MaintenanceInstructionsOptions : IEquatable<MaintenanceInstructionsOptions>, IStructuralEquatable, IComparable<MaintenanceInstructionsOptions>, IComparable, IStructuralComparable {
      internal string organizationName;
      /// <summary>
      /// Cycles and hours are independent ints with no positivity check. Both take part in ordering
      /// ahead of the remaining fields.
      /// </summary>
      internal int defaultIntervalCycles;
      internal int defaultIntervalHours;
      internal string technicianQualification;
      internal int requiredTechnicianCount;
      internal bool includeModelDerivedSteps;
      internal Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> customIntervals;
      public string OrganizationName { get {
                     return organizationName;
      } }
      public int DefaultIntervalCycles { get {
                     return defaultIntervalCycles;
      } }
      public int DefaultIntervalHours { get {
                     return defaultIntervalHours;
      } }
      public string TechnicianQualification { get {
                     return technicianQualification;
      } }
      public int RequiredTechnicianCount { get {
                     return requiredTechnicianCount;
      } }
      public bool IncludeModelDerivedSteps { get {
                     return includeModelDerivedSteps;
      } }
      public Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> CustomIntervals { get {
                     return customIntervals;
      } }
      /// <summary>
      /// Stores each argument unchanged. The customIntervals list is kept by reference and may be
      /// empty.
      /// </summary>
      public MaintenanceInstructionsOptions(string organizationName, int defaultIntervalCycles, int defaultIntervalHours, string technicianQualification, int requiredTechnicianCount, bool includeModelDerivedSteps, Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> customIntervals) {
        this.organizationName = organizationName;
        this.defaultIntervalCycles = defaultIntervalCycles;
        this.defaultIntervalHours = defaultIntervalHours;
        this.technicianQualification = technicianQualification;
        this.requiredTechnicianCount = requiredTechnicianCount;
        this.includeModelDerivedSteps = includeModelDerivedSteps;
        this.customIntervals = customIntervals;
      }
      public override string ToString() {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions, string>, Microsoft.FSharp.Core.Unit, string, string, EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Orders first by organizationName and then by defaultIntervalCycles, returning at the first
      /// difference. A non-null record sorts after a null argument.
      /// </summary>
      public int CompareTo(EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions obj) {
        if (!(this is null)) {
          if (!(obj is null)) {
            int num;
            // CompareOrdinal compares UTF-16 code units, so "Zeta" sorts before "alpha" because
            // 'Z' (90) is below 'a' (97). A null name sorts before any non-null name.
            num = string.CompareOrdinal(organizationName, obj.organizationName);
            if (num < 0) return num;
            if (num > 0) return num;
            int num1;
            var cycles = defaultIntervalCycles;
            var otherCycles = obj.defaultIntervalCycles;
            // (a > b ? 1 : 0) - (a < b ? 1 : 0) yields -1, 0 or 1 without subtracting the ints
            // themselves, so extreme values cannot overflow. For 500 against 1000 it gives 0 - 1 =
            // -1.
            num1 = (cycles > otherCycles?1:0) - (cycles < otherCycles?1:0);
            if (num1 < 0) return num1;
            if (num1 > 0) return num1;
            var hours = defaultIntervalHours;
            int generic;
            var otherHours = obj.defaultIntervalHours;
            // Same three-way sign trick for hours. For 8 against 8 it gives 0 - 0 = 0.
            generic = (hours > otherHours?1:0) - (hours < otherHours?1:0);
            // Only a negative hours result returns here. A result of 0 or 1 is passed as generic,
            // with both records, to CompareMaintenanceOptions, and that helper decides what is
            // returned.
            if (generic < 0) return generic;
            return EquipmentLifecycleSubmodels.CompareMaintenanceOptions(this, obj, generic, null);
          }
 else {
            // A non-null record is greater than a null argument.
            return 1;
          }
        }
 else {
          return object.ReferenceEquals(obj,null)?0:-1;
        }
      }
      public int CompareTo(object obj) {
        return CompareTo((MaintenanceInstructionsOptions)obj);
      }
      /// <summary>
      /// Raises InvalidCastException for a non-null obj of another type. Unlike the typed overload,
      /// this one checks cycles inline but not defaultIntervalHours before forwarding to
      /// CompareMaintenanceOptionsWith with comp.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp) {
        var obj1 = (MaintenanceInstructionsOptions)obj;
        if (!(this is null)) {
          if (!(obj is null)) {
            int num;
            num = string.CompareOrdinal(organizationName, obj1.organizationName);
            if (num < 0) return num;
            if (num > 0) return num;
            int num1;
            var cycles = defaultIntervalCycles;
            var otherCycles = obj1.defaultIntervalCycles;
            num1 = (cycles > otherCycles?1:0) - (cycles < otherCycles?1:0);
            if (num1 < 0) return num1;
            if (num1 > 0) return num1;
            return EquipmentLifecycleSubmodels.CompareMaintenanceOptionsWith(comp, this, obj1, null);
          }
 else {
            return 1;
          }
        }
 else {
          return object.ReferenceEquals(obj,null)?0:-1;
        }
      }
      /// <summary>
      /// The null-this branch hashes to 0; otherwise HashMaintenanceOptions computes the value with
      /// comp.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp) {
        if (this is null) return 0;
        return EquipmentLifecycleSubmodels.HashMaintenanceOptions(comp, this, null);
      }
      public override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares every field in declaration order and stops at the first mismatch, so the cheap
      /// scalars are checked before the list. The custom interval lists come last and are compared
      /// through their own structural Equals with comp, which in turn reaches each element's
      /// Equals(object, comp).
      /// </summary>
      public bool Equals(EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions obj, System.Collections.IEqualityComparer comp) {
        if (!(this is null)) {
          if (!(obj is null)) {
            if (string.Equals(organizationName, obj.organizationName)) {
              if (defaultIntervalCycles == obj.defaultIntervalCycles) {
                if (defaultIntervalHours == obj.defaultIntervalHours) {
                  if (string.Equals(technicianQualification, obj.technicianQualification)) {
                    if (requiredTechnicianCount == obj.requiredTechnicianCount) {
                      if (includeModelDerivedSteps == obj.includeModelDerivedSteps) return customIntervals.Equals(obj.customIntervals, comp);
                      return false;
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
          return obj is null;
        }
      }
      /// <summary>
      /// A null obj, or one of another type, yields false before the typed overload runs.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        var this1 = this;
        var obj1 = obj as EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions;
        if (obj1 is null) return false;
        return this1.Equals(obj1, comp);
      }
      /// <summary>
      /// Same field order as the comparer overload, but the list is compared with
      /// GenericEqualityERIntrinsic, the F# equivalence-relation equality, instead of an explicit
      /// comparer.
      /// </summary>
      public bool Equals(EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions obj) {
        if (!(this is null)) {
          if (!(obj is null)) {
            if (string.Equals(organizationName, obj.organizationName)) {
              if (defaultIntervalCycles == obj.defaultIntervalCycles) {
                if (defaultIntervalHours == obj.defaultIntervalHours) {
                  if (string.Equals(technicianQualification, obj.technicianQualification)) {
                    if (requiredTechnicianCount == obj.requiredTechnicianCount) {
                      if (includeModelDerivedSteps == obj.includeModelDerivedSteps) return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput>>(customIntervals, obj.customIntervals);
                      return false;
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
          return obj is null;
        }
      }
      /// <summary>
      /// Any null or differently typed obj is unequal.
      /// </summary>
      public override bool Equals(object obj) {
        var obj1 = obj as EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions;
        if (obj1 is null) return false;
        return Equals(obj1);
      }
    }
    [Serializable]
    public sealed partial class PredictiveMaintenanceOptions : IEquatable<PredictiveMaintenanceOptions>, IStructuralEquatable {
      /// <summary>
      /// Field names differ from the properties that expose them. Metadata backs
      /// RawAnalyticsOptions, Enabled backs HasAnalyticsInputs, Lower backs DriftThreshold, Upper
      /// backs PreFaultRatio, Step backs PreAlertRucCycles and Label backs ModelVersion, so search
      /// by field name when tracing reads.
      /// </summary>
      internal System.Text.Json.Nodes.JsonObject Metadata;
      internal bool Enabled;
      internal double Lower;
      internal double Upper;
      internal double Step;
      internal string Label;
      /// <summary>
      /// Returns the JsonObject instance held in Metadata itself, not a copy, so a change made
      /// through it by any holder is seen by every reader of this record.
      /// </summary>
      public System.Text.Json.Nodes.JsonObject RawAnalyticsOptions { get {
                      return Metadata;
      } }
      /// <summary>
      /// Set independently in the constructor; nothing here ties this flag to whether Metadata is
      /// null or empty.
      /// </summary>
      public bool HasAnalyticsInputs { get {
                      return Enabled;
      } }
      public double DriftThreshold { get {
                      return Lower;
      } }
      public double PreFaultRatio { get {
                      return Upper;
      } }
      public double PreAlertRucCycles { get {
                      return Step;
      } }
      public string ModelVersion { get {
                      return Label;
      } }
      /// <summary>
      /// Parameters follow the public property names and are stored positionally into the
      /// differently named fields. The JsonObject is kept by reference, and the three doubles get
      /// no range or NaN checks.
      /// </summary>
      public PredictiveMaintenanceOptions(System.Text.Json.Nodes.JsonObject rawAnalyticsOptions, bool hasAnalyticsInputs, double driftThreshold, double preFaultRatio, double preAlertRucCycles, string modelVersion) {
        Metadata = rawAnalyticsOptions;
        Enabled = hasAnalyticsInputs;
        Lower = driftThreshold;
        Upper = preFaultRatio;
        Step = preAlertRucCycles;
        Label = modelVersion;
      }
    }
  }
}
