/*
 * Defines two immutable record types, marked as F# records, whose equality, ordering and hashing
 * are structural, meaning they are derived from field values rather than object identity.
 * SilsAssemblyRetirement holds two string ids and two int ids. SilsAssemblyB0Plan bundles a
 * SilsAssemblyState, an ordered list of events, lists of admissions, marriage candidates and
 * retirements, and two string sets. Comparison walks the fields in declaration order and returns
 * the first nonzero result, but the plan hands every field after its events list to
 * PlantFeatures.AssemblyComparers. Hashing folds the fields in reverse declaration order, and
 * equality checks them all in declaration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Runtime {
  /// <summary>
  /// Value record whose identity is exactly its four fields: CompareTo, Equals and GetHashCode all
  /// read the same fields. Two retirements with equal fields therefore compare as 0, are Equal and
  /// hash alike, which keeps them usable as keys in F# sets and maps.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class SilsAssemblyRetirement : IEquatable<SilsAssemblyRetirement>, IStructuralEquatable, IComparable<SilsAssemblyRetirement>, IComparable, IStructuralComparable {
    /// <summary>
    /// Backing fields are hidden from the debugger, so the debugger shows the read-only properties
    /// below instead; nothing in this type writes a field after construction.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string assemblyId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string terminalWorkId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int rootId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int terminalExecId;

    /// <summary>
    /// The Field index records the declaration position (0 to 3) that F# reflection and "%+A"
    /// printing use. It matches the order CompareTo and Equals walk.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    public string AssemblyId => assemblyId;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    [DebuggerNonUserCode]
    public string TerminalWorkId => terminalWorkId;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    public int RootId => rootId;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    [DebuggerNonUserCode]
    public int TerminalExecId => terminalExecId;

    /// Full constructor.
    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields
      | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties
      | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyRetirement))]
    public SilsAssemblyRetirement(string assemblyId, string terminalWorkId, int rootId, int terminalExecId) {
      // Arguments are stored unchecked, so either id string may be null; CompareTo, Equals and the
      // hash all accept null strings.
      this.assemblyId = assemblyId;
      this.terminalWorkId = terminalWorkId;
      this.rootId = rootId;
      this.terminalExecId = terminalExecId;
    }

    /// <summary>
    /// Uses F# structured "%+A" formatting, which prints each field by name with its value rather
    /// than just the type name.
    /// </summary>
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<SilsAssemblyRetirement, string>, Unit, string, string, SilsAssemblyRetirement>("%+A")
             ).Invoke(this);
    }

    /// <summary>
    /// Lexicographic order: assemblyId, then terminalWorkId, both compared ordinally and
    /// case-sensitively, then rootId, then terminalExecId. Only the first unequal field decides the
    /// result. For example, ("a","x",1,9) sorts before ("a","y",0,0) because "x" &lt; "y", whatever
    /// the ints are. A non-null instance ranks after a null argument.
    /// </summary>
    public int CompareTo(SilsAssemblyRetirement obj) {
      if (this != null) {
        if (obj != null) {
          int cmp;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          // string.CompareOrdinal returns a signed difference, not just -1 or 1, and ranks null
          // before any non-null string; callers should test only the sign.
          cmp = string.CompareOrdinal(assemblyId, obj.assemblyId);
          if (cmp < 0) {
            return cmp;
          }
          if (cmp > 0) {
            return cmp;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          int cmp2 = string.CompareOrdinal(terminalWorkId, obj.terminalWorkId);
          if (cmp2 < 0) {
            return cmp2;
          }
          if (cmp2 > 0) {
            return cmp2;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          int cmp3;
          int left = rootId;
          int right = obj.rootId;
          // Produces -1, 0 or 1 without subtracting, so it cannot overflow. With left =
          // int.MinValue and right = 1, the result is 0 - 1 = -1, whereas left - right would wrap
          // to a large positive value and reverse the order.
          cmp3 = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
          if (cmp3 < 0) {
            return cmp3;
          }
          if (cmp3 > 0) {
            return cmp3;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          left = terminalExecId;
          right = obj.terminalExecId;
          // terminalExecId is the last tiebreaker, so its sign is returned directly; 0 here means
          // all four fields match.
          return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        }
        // A null argument sorts before any instance, so a non-null instance compares as greater.
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// A null argument casts to null and yields 1; an argument of any other type throws
    /// InvalidCastException from the cast.
    /// </summary>
    public int CompareTo(object obj) {
      return CompareTo((SilsAssemblyRetirement)obj);
    }

    /// <summary>
    /// The IComparer is not passed to any field comparison, so this gives the same order as the
    /// typed CompareTo. The argument is cast first, and a non-record type throws before any field
    /// is read.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      SilsAssemblyRetirement y = (SilsAssemblyRetirement)obj;
      if (this != null) {
        if ((SilsAssemblyRetirement)obj != null) {
          int cmp = string.CompareOrdinal(assemblyId, y.assemblyId);
          if (cmp < 0) {
            return cmp;
          }
          if (cmp > 0) {
            return cmp;
          }
          int cmp2 = string.CompareOrdinal(terminalWorkId, y.terminalWorkId);
          if (cmp2 < 0) {
            return cmp2;
          }
          if (cmp2 > 0) {
            return cmp2;
          }
          int cmp3;
          int left = rootId;
          int right = y.rootId;
          cmp3 = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
          if (cmp3 < 0) {
            return cmp3;
          }
          if (cmp3 > 0) {
            return cmp3;
          }
          left = terminalExecId;
          right = y.terminalExecId;
          return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        }
        return 1;
      }
      if ((SilsAssemblyRetirement)obj != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Hashes the fields in reverse order: terminalExecId, rootId, terminalWorkId, assemblyId. Each
    /// step sets hash = field + (hash &lt;&lt; 6) + (hash &gt;&gt; 2) + -1640531527, using
    /// unchecked int arithmetic that wraps on overflow. For example, with terminalExecId = 5 the
    /// first step gives 5 + 0 + 0 - 1640531527 = -1640531522. Because the previous hash is shifted
    /// into each step, swapping two field values usually changes the result.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int hash = 0;
        hash = (terminalExecId + ((hash << 6) + (hash >> 2))) + -1640531527;
        hash = (rootId + ((hash << 6) + (hash >> 2))) + -1640531527;
        int seed = -1640531527;
        string text = terminalWorkId;
        int hashCode;
        // A null string contributes 0, so a null id and an id whose hash is 0 add the same amount
        // at this step.
        if (text != null) {
          hashCode = text.GetHashCode();
        } else {
          hashCode = 0;
        }
        hash = (hashCode + ((hash << 6) + (hash >> 2))) + seed;
        seed = -1640531527;
        text = assemblyId;
        int hashCode2;
        if (text != null) {
          hashCode2 = text.GetHashCode();
        } else {
          hashCode2 = 0;
        }
        hash = (hashCode2 + ((hash << 6) + (hash >> 2))) + seed;
        return hash;
      }
      return 0;
    }

    /// <summary>
    /// Uses the F# generic equality comparer. The result depends only on the four fields, matching
    /// what Equals checks.
    /// </summary>
    public sealed override int GetHashCode() {
      IEqualityComparer genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
      return this.GetHashCode(genericEqualityComparer);
    }

    /// <summary>
    /// Checks the fields in declaration order and stops at the first mismatch. string.Equals is
    /// ordinal and case-sensitive and treats two nulls as equal, so this is true exactly when
    /// CompareTo returns 0. The comparer is not consulted for these field types.
    /// </summary>
    public bool Equals(SilsAssemblyRetirement obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          if (string.Equals(assemblyId, obj.assemblyId)) {
            if (string.Equals(terminalWorkId, obj.terminalWorkId)) {
              if (rootId == obj.rootId) {
                return terminalExecId == obj.terminalExecId;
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
    /// Any argument that is not a SilsAssemblyRetirement, including null, gives false rather than
    /// throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      SilsAssemblyRetirement silsAssemblyRetirement = this;
      if (obj is SilsAssemblyRetirement other) {
        return silsAssemblyRetirement.Equals(other, comp);
      }
      return false;
    }

    /// <summary>
    /// Same field checks as the comparer overload; this is the IEquatable path used by generic
    /// collections.
    /// </summary>
    public bool Equals(SilsAssemblyRetirement obj) {
      if (this != null) {
        if (obj != null) {
          if (string.Equals(assemblyId, obj.assemblyId)) {
            if (string.Equals(terminalWorkId, obj.terminalWorkId)) {
              if (rootId == obj.rootId) {
                return terminalExecId == obj.terminalExecId;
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
    /// Falls back to false for foreign types and null, so mixed-type collections can safely call
    /// it.
    /// </summary>
    public sealed override bool Equals(object obj) {
      if (obj is SilsAssemblyRetirement other) {
        return Equals(other);
      }
      return false;
    }
  }

  /// <summary>
  /// Record bundling the outputs stored from a prepare step: the state afterwards, the events
  /// raised, component admissions, marriage candidates, retirements and two string sets. Equality
  /// and hashing cover all seven fields. Ordering compares the first two fields here and the rest
  /// through PlantFeatures.AssemblyComparers.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class SilsAssemblyB0Plan : IEquatable<SilsAssemblyB0Plan>, IStructuralEquatable, IComparable<SilsAssemblyB0Plan>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SilsAssemblyState stateAfterPrepare;

    /// <summary>
    /// The four F# lists are ordered, so the same items in a different order make two plans
    /// unequal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SilsAssemblyEvent> prepareEvents;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SilsAssemblyComponentAdmission> componentAdmissions;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SilsAssemblyMarriageCandidate> marriageCandidates;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SilsAssemblyRetirement> retirements;

    /// <summary>
    /// FSharpSet keeps its elements sorted and unique, so a duplicate start id is stored once, and
    /// two sets with the same members are equal whatever their insertion order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> requestedStarts;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> suppressedMarriageWorkIds;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    public SilsAssemblyState StateAfterPrepare => stateAfterPrepare;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    [DebuggerNonUserCode]
    public FSharpList<SilsAssemblyEvent> PrepareEvents => prepareEvents;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    public FSharpList<SilsAssemblyComponentAdmission> ComponentAdmissions => componentAdmissions;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    [DebuggerNonUserCode]
    public FSharpList<SilsAssemblyMarriageCandidate> MarriageCandidates => marriageCandidates;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    [DebuggerNonUserCode]
    public FSharpList<SilsAssemblyRetirement> Retirements => retirements;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    [DebuggerNonUserCode]
    public FSharpSet<string> RequestedStarts => requestedStarts;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    [DebuggerNonUserCode]
    public FSharpSet<string> SuppressedMarriageWorkIds => suppressedMarriageWorkIds;

    /// Full constructor.
    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields
      | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties
      | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyB0Plan))]
    public SilsAssemblyB0Plan(
      SilsAssemblyState stateAfterPrepare,
      FSharpList<SilsAssemblyEvent> prepareEvents,
      FSharpList<SilsAssemblyComponentAdmission> componentAdmissions,
      FSharpList<SilsAssemblyMarriageCandidate> marriageCandidates,
      FSharpList<SilsAssemblyRetirement> retirements,
      FSharpSet<string> requestedStarts,
      FSharpSet<string> suppressedMarriageWorkIds) {
      // Fields are not null-checked. Equals, CompareTo and GetHashCode call methods on
      // stateAfterPrepare and on the lists directly, so each of those must be non-null, and an
      // empty list is represented by FSharpList's empty value.
      this.stateAfterPrepare = stateAfterPrepare;
      this.prepareEvents = prepareEvents;
      this.componentAdmissions = componentAdmissions;
      this.marriageCandidates = marriageCandidates;
      this.retirements = retirements;
      this.requestedStarts = requestedStarts;
      this.suppressedMarriageWorkIds = suppressedMarriageWorkIds;
    }

    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<SilsAssemblyB0Plan, string>, Unit, string, string, SilsAssemblyB0Plan>("%+A")
             ).Invoke(this);
    }

    /// <summary>
    /// Orders by stateAfterPrepare, then prepareEvents, both with the F# generic comparer. Ties on
    /// both are settled by PlantFeatures.AssemblyComparers.CompareB0Plans, which receives both
    /// plans and a null third argument. Null handling mirrors the retirement record: a non-null
    /// plan ranks after a null argument.
    /// </summary>
    public int CompareTo(SilsAssemblyB0Plan obj) {
      if (this != null) {
        if (obj != null) {
          int cmp;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          SilsAssemblyState state = stateAfterPrepare;
          SilsAssemblyState otherState = obj.stateAfterPrepare;
          cmp = state.CompareTo(otherState, genericComparer);
          if (cmp < 0) {
            return cmp;
          }
          if (cmp > 0) {
            return cmp;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          int cmp2;
          FSharpList<SilsAssemblyEvent> events = prepareEvents;
          FSharpList<SilsAssemblyEvent> otherEvents = obj.prepareEvents;
          // FSharpList comparison is element by element, and a shorter list that is a prefix of
          // the other sorts first.
          cmp2 = events.CompareTo(otherEvents, genericComparer);
          if (cmp2 < 0) {
            return cmp2;
          }
          if (cmp2 > 0) {
            return cmp2;
          }
          return PlantFeatures.AssemblyComparers.CompareB0Plans(this, obj, null);
        }
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// A null argument casts to null and yields 1; any other non-plan type throws
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) {
      return CompareTo((SilsAssemblyB0Plan)obj);
    }

    /// <summary>
    /// Unlike the typed overload, the supplied comparer is threaded into the state and event
    /// comparisons and into CompareB0PlansWithComparer. A custom IComparer therefore affects the
    /// whole ordering.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      SilsAssemblyB0Plan silsAssemblyB0Plan = (SilsAssemblyB0Plan)obj;
      if (this != null) {
        if ((SilsAssemblyB0Plan)obj != null) {
          int cmp;
          SilsAssemblyState state = stateAfterPrepare;
          SilsAssemblyState otherState = silsAssemblyB0Plan.stateAfterPrepare;
          cmp = state.CompareTo(otherState, comp);
          if (cmp < 0) {
            return cmp;
          }
          if (cmp > 0) {
            return cmp;
          }
          int cmp2;
          FSharpList<SilsAssemblyEvent> events = prepareEvents;
          FSharpList<SilsAssemblyEvent> otherEvents = silsAssemblyB0Plan.prepareEvents;
          cmp2 = events.CompareTo(otherEvents, comp);
          if (cmp2 < 0) {
            return cmp2;
          }
          if (cmp2 > 0) {
            return cmp2;
          }
          return PlantFeatures.AssemblyComparers.CompareB0PlansWithComparer(comp, this, silsAssemblyB0Plan, null);
        }
        return 1;
      }
      if ((SilsAssemblyB0Plan)obj != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds from suppressedMarriageWorkIds back to stateAfterPrepare with the same shift-and-add
    /// step as the retirement hash, passing comp to every field. The sets go through
    /// GenericHashWithComparerIntrinsic, so equal sets hash alike regardless of how they were
    /// built.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int hash = 0;
        FSharpSet<string> suppressed = suppressedMarriageWorkIds;
        hash = (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, suppressed) + ((hash << 6) + (hash >> 2))) + -1640531527;
        FSharpSet<string> starts = requestedStarts;
        hash = (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, starts) + ((hash << 6) + (hash >> 2))) + -1640531527;
        FSharpList<SilsAssemblyRetirement> retirementList = retirements;
        // Hashing the retirement list reaches each SilsAssemblyRetirement's GetHashCode(comp), so
        // the nested records feed this hash field by field.
        hash = (retirementList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))) + -1640531527;
        FSharpList<SilsAssemblyMarriageCandidate> candidateList = marriageCandidates;
        hash = (candidateList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))) + -1640531527;
        FSharpList<SilsAssemblyComponentAdmission> admissionList = componentAdmissions;
        hash = (admissionList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))) + -1640531527;
        FSharpList<SilsAssemblyEvent> eventList = prepareEvents;
        hash = (eventList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))) + -1640531527;
        SilsAssemblyState state = stateAfterPrepare;
        hash = (state.GetHashCode(comp) + ((hash << 6) + (hash >> 2))) + -1640531527;
        return hash;
      }
      return 0;
    }

    /// <summary>
    /// Uses the F# generic equality comparer; it covers all seven fields, the same ones Equals
    /// checks.
    /// </summary>
    public sealed override int GetHashCode() {
      IEqualityComparer genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
      return this.GetHashCode(genericEqualityComparer);
    }

    /// <summary>
    /// Checks all seven fields in declaration order with the supplied comparer and returns false at
    /// the first mismatch. The two sets use GenericEqualityWithComparerIntrinsic, which compares
    /// their members.
    /// </summary>
    public bool Equals(SilsAssemblyB0Plan obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          SilsAssemblyState state = stateAfterPrepare;
          SilsAssemblyState otherState = obj.stateAfterPrepare;
          if (state.Equals(otherState, comp)) {
            FSharpList<SilsAssemblyEvent> events = prepareEvents;
            FSharpList<SilsAssemblyEvent> otherEvents = obj.prepareEvents;
            if (events.Equals(otherEvents, comp)) {
              FSharpList<SilsAssemblyComponentAdmission> admissions = componentAdmissions;
              FSharpList<SilsAssemblyComponentAdmission> otherAdmissions = obj.componentAdmissions;
              if (admissions.Equals(otherAdmissions, comp)) {
                FSharpList<SilsAssemblyMarriageCandidate> candidates = marriageCandidates;
                FSharpList<SilsAssemblyMarriageCandidate> otherCandidates = obj.marriageCandidates;
                if (candidates.Equals(otherCandidates, comp)) {
                  FSharpList<SilsAssemblyRetirement> retirementList = retirements;
                  FSharpList<SilsAssemblyRetirement> otherRetirements = obj.retirements;
                  if (retirementList.Equals(otherRetirements, comp)) {
                    FSharpSet<string> starts = requestedStarts;
                    FSharpSet<string> otherStarts = obj.requestedStarts;
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, starts, otherStarts)) {
                      FSharpSet<string> suppressed = this.suppressedMarriageWorkIds;
                      FSharpSet<string> otherSuppressed = obj.suppressedMarriageWorkIds;
                      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, suppressed, otherSuppressed);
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
      return obj == null;
    }

    /// <summary>
    /// A null argument or one of another type yields false instead of throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      SilsAssemblyB0Plan silsAssemblyB0Plan = this;
      if (obj is SilsAssemblyB0Plan other) {
        return silsAssemblyB0Plan.Equals(other, comp);
      }
      return false;
    }

    /// <summary>
    /// Uses ER equality for the lists and sets, under which a NaN nested in an element equals
    /// itself. This overload can therefore disagree with Equals(obj, comp) when that is given a
    /// comparer with PER semantics, where NaN is never equal.
    /// </summary>
    public bool Equals(SilsAssemblyB0Plan obj) {
      if (this != null) {
        if (obj != null) {
          if (stateAfterPrepare.Equals(obj.stateAfterPrepare)) {
            FSharpList<SilsAssemblyEvent> events = prepareEvents;
            FSharpList<SilsAssemblyEvent> otherEvents = obj.prepareEvents;
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(events, otherEvents)) {
              FSharpList<SilsAssemblyComponentAdmission> admissions = componentAdmissions;
              FSharpList<SilsAssemblyComponentAdmission> otherAdmissions = obj.componentAdmissions;
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(admissions, otherAdmissions)) {
                FSharpList<SilsAssemblyMarriageCandidate> candidates = marriageCandidates;
                FSharpList<SilsAssemblyMarriageCandidate> otherCandidates = obj.marriageCandidates;
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(candidates, otherCandidates)) {
                  FSharpList<SilsAssemblyRetirement> retirementList = retirements;
                  FSharpList<SilsAssemblyRetirement> otherRetirements = obj.retirements;
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(retirementList, otherRetirements)) {
                    FSharpSet<string> starts = this.requestedStarts;
                    FSharpSet<string> otherStarts = obj.requestedStarts;
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(starts, otherStarts)) {
                      FSharpSet<string> suppressed = suppressedMarriageWorkIds;
                      FSharpSet<string> otherSuppressed = obj.suppressedMarriageWorkIds;
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(suppressed, otherSuppressed);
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
      return obj == null;
    }

    /// <summary>
    /// Non-plan arguments and null give false; otherwise defers to the ER-based typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj) {
      if (obj is SilsAssemblyB0Plan other) {
        return Equals(other);
      }
      return false;
    }
  }
}
