/*
 * Holds one immutable production event record: kind, binding, root, scan count, optional work and
 * exec ids, and detail text. It adds F# record-style equality, hashing, ordering and printing. The
 * constructor sets the fields once, and they are only read afterwards through the matching
 * properties. Ordering compares kind, then bindingId, and passes any remaining tie to
 * PlantFeatures.ProductionComparers, which also computes the hash. Equality is checked field by
 * field in this class, so a change to the field set needs matching edits here and in those shared
 * comparer helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {

[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SilsProductionEvent :
    System.IEquatable<SilsProductionEvent>, System.Collections.IStructuralEquatable,
    System.IComparable<SilsProductionEvent>, System.IComparable, System.Collections.IStructuralComparable
{
    internal string kind;
    public string Kind { get { return this.kind; } }
    internal string bindingId;
    public string BindingId { get { return this.bindingId; } }
    internal int rootId;
    public int RootId { get { return this.rootId; } }
    internal long scan;
    public long Scan { get { return this.scan; } }
    /// <summary>
    /// The optional ids use FSharpOption, so an absent id is F#'s None rather than an empty string
    /// or a sentinel number.
    /// </summary>
    internal FSharpOption<string> workId;
    public FSharpOption<string> WorkId { get { return this.workId; } }
    internal FSharpOption<int> execId;
    public FSharpOption<int> ExecId { get { return this.execId; } }
    internal string detail;
    public string Detail { get { return this.detail; } }
    /// <summary>
    /// The DynamicDependency attribute keeps every public and non-public field and property of this
    /// type from being trimmed, which matters because the %+A printer in ToString reads them by
    /// reflection.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsProductionEvent))]
    public SilsProductionEvent(string kind, string bindingId, int rootId, long scan, FSharpOption<string> workId, FSharpOption<int> execId, string detail) {
      this.kind = kind;
      this.bindingId = bindingId;
      this.rootId = rootId;
      this.scan = scan;
      this.workId = workId;
      this.execId = execId;
      this.detail = detail;
    }
    public override string ToString(){
      // %+A is F#'s structured formatter; it prints the record with its field names, so the output
      // follows the declared fields.
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Melronor.Runtime.SilsProductionEvent, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Runtime.SilsProductionEvent, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Runtime.SilsProductionEvent>("%+A")).Invoke(this);
    }
    public int CompareTo(SilsProductionEvent obj){
      if (this == null) {
        if (obj == null) {
          return 0;
        } else {
          return -1;
        }
      } else if (obj == null) {
        return 1;
      } else {
        // Ordering is lexicographic: kind decides first, then bindingId, both by ordinal code-unit
        // values, so the result is culture-independent and case-sensitive. For example, "B" sorts
        // before "a" because 66 < 97. Only when both strings match does the rest of the order come
        // from ProductionComparers.CompareEvents.
        int num = 0;
        num = string.CompareOrdinal(kind, obj.kind);
        if (num < 0) {
          return num;
        } else if (num > 0) {
          return num;
        } else {
          num = string.CompareOrdinal(bindingId, obj.bindingId);
          if (num < 0) {
            return num;
          } else if (num > 0) {
            return num;
          } else {
            return PlantFeatures.ProductionComparers.CompareEvents(this, obj, null);
          }
        }
      }
    }
    /// <summary>
    /// A non-null argument of another type makes the cast throw InvalidCastException. A null
    /// argument casts to null, compares as greater and returns 1.
    /// </summary>
    public int CompareTo(object obj){
      return this.CompareTo((SilsProductionEvent)obj);
    }
    /// <summary>
    /// Same ordering as CompareTo(SilsProductionEvent), except that the final tie-break receives
    /// the caller's comparer, so structural comparisons can pass their comparer through.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp){
      SilsProductionEvent obj2 = (SilsProductionEvent)obj;
      if (this == null) {
        if ((SilsProductionEvent)obj == null) {
          return 0;
        } else {
          return -1;
        }
      } else if ((SilsProductionEvent)obj == null) {
        return 1;
      } else {
        int num = 0;
        num = string.CompareOrdinal(kind, obj2.kind);
        if (num < 0) {
          return num;
        } else if (num > 0) {
          return num;
        } else {
          num = string.CompareOrdinal(bindingId, obj2.bindingId);
          if (num < 0) {
            return num;
          } else if (num > 0) {
            return num;
          } else {
            return PlantFeatures.ProductionComparers.CompareEventsWithComparer(comp, this, obj2, null);
          }
        }
      }
    }
    /// <summary>
    /// The hash is computed entirely in ProductionComparers.GetEventHash with the given comparer.
    /// It must stay consistent with Equals below, so events that Equals treats as equal need equal
    /// hashes.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp){
      if (this == null) {
        return 0;
      } else {
        return PlantFeatures.ProductionComparers.GetEventHash(comp, this, null);
      }
    }
    /// <summary>
    /// Uses F#'s generic equality comparer so the plain hash matches the structural one.
    /// </summary>
    public sealed override int GetHashCode(){
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// The four plain fields are tested first with string and numeric ==, and the check stops at
    /// the first mismatch. Only after they match are the optional ids compared through comp, where
    /// two None values count as equal, and then the detail string is checked.
    /// </summary>
    public bool Equals(SilsProductionEvent obj, System.Collections.IEqualityComparer comp){
      if (this == null) {
        return obj == null;
      } else if (obj == null) {
        return false;
      } else if ((((kind == obj.kind) && (bindingId == obj.bindingId)) && (rootId == obj.rootId)) && (scan == obj.scan)) {
        return (((LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, workId, obj.workId)) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, execId, obj.execId))) && (detail == obj.detail));
      } else {
        return false;
      }
    }
    /// <summary>
    /// Any object that is not a SilsProductionEvent, including null, is reported as unequal rather
    /// than raising an error.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp){
      SilsProductionEvent that = obj as SilsProductionEvent;
      if (that != null) {
        return this.Equals(that, comp);
      } else {
        return false;
      }
    }
    /// <summary>
    /// Same field order as the comparer overload, but the options use F#'s ER equality. For these
    /// string and int options that gives the same answer as ordinary value equality.
    /// </summary>
    public bool Equals(SilsProductionEvent obj){
      if (this == null) {
        return obj == null;
      } else if (obj == null) {
        return false;
      } else if ((((kind == obj.kind) && (bindingId == obj.bindingId)) && (rootId == obj.rootId)) && (scan == obj.scan)) {
        return (((LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(workId, obj.workId)) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(execId, obj.execId))) && (detail == obj.detail));
      } else {
        return false;
      }
    }
    public sealed override bool Equals(object obj){
      SilsProductionEvent that = obj as SilsProductionEvent;
      if (that != null) {
        return this.Equals(that);
      } else {
        return false;
      }
    }
  }
}
