/*
 * Holds one immutable physical-state snapshot of a run: optional conveyor, position, velocity,
 * length, mass and the raw entry and exit eye flags. It adds F# record-style equality, hashing,
 * ordering and printing, and the values are set only by the constructor. Ordering checks runId and
 * conveyorId here and passes the rest, including the conveyor comparison result, to
 * PlantFeatures.ProductionComparers. Equality checks runId, conveyorId and position locally,
 * treating two NaN positions as equal, and leaves the remaining doubles to that helper class,
 * which also computes the hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {

[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SilsProductionPhysical :
    System.IEquatable<SilsProductionPhysical>, System.Collections.IStructuralEquatable,
    System.IComparable<SilsProductionPhysical>, System.IComparable, System.Collections.IStructuralComparable
{
    internal string runId;
    public string RunId { get { return this.runId; } }
    internal FSharpOption<string> conveyorId;
    public FSharpOption<string> ConveyorId { get { return this.conveyorId; } }
    internal double position;
    public double Position { get { return this.position; } }
    internal double velocity;
    public double Velocity { get { return this.velocity; } }
    internal double length;
    public double Length { get { return this.length; } }
    internal double mass;
    public double Mass { get { return this.mass; } }
    /// <summary>
    /// The eye flags are stored exactly as passed to the constructor; nothing here filters or
    /// combines them.
    /// </summary>
    internal bool entryEyeRaw;
    public bool EntryEyeRaw { get { return this.entryEyeRaw; } }
    internal bool exitEyeRaw;
    public bool ExitEyeRaw { get { return this.exitEyeRaw; } }
    /// <summary>
    /// Keeps the fields and properties from being trimmed, because reflection-based readers such as
    /// the %+A printer in ToString need them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsProductionPhysical))]
    public SilsProductionPhysical(string runId, FSharpOption<string> conveyorId, double position, double velocity, double length, double mass, bool entryEyeRaw, bool exitEyeRaw) {
      this.runId = runId;
      this.conveyorId = conveyorId;
      this.position = position;
      this.velocity = velocity;
      this.length = length;
      this.mass = mass;
      this.entryEyeRaw = entryEyeRaw;
      this.exitEyeRaw = exitEyeRaw;
    }
    public override string ToString(){
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Melronor.Runtime.SilsProductionPhysical, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Runtime.SilsProductionPhysical, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Runtime.SilsProductionPhysical>("%+A")).Invoke(this);
    }
    /// <summary>
    /// runId decides first by ordinal comparison. For equal runIds, conveyorId is compared with
    /// F#'s generic comparer, under which None sorts before Some. A negative result returns at
    /// once, while zero or positive is passed on as num2 to ComparePhysicalWithCount, which
    /// produces the final value.
    /// </summary>
    public int CompareTo(SilsProductionPhysical obj){
      if (this == null) {
        if (obj == null) {
          return 0;
        } else {
          return -1;
        }
      } else if (obj == null) {
        return 1;
      } else {
        int num = 0;
        num = string.CompareOrdinal(runId, obj.runId);
        if (num < 0) {
          return num;
        } else if (num > 0) {
          return num;
        } else {
          int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, conveyorId, obj.conveyorId);
          if (num2 < 0) {
            return num2;
          } else {
            return PlantFeatures.ProductionComparers.ComparePhysicalWithCount(this, obj, num2, null);
          }
        }
      }
    }
    /// <summary>
    /// The cast throws InvalidCastException for other types; a null argument compares as greater
    /// and yields 1.
    /// </summary>
    public int CompareTo(object obj){
      return this.CompareTo((SilsProductionPhysical)obj);
    }
    /// <summary>
    /// Mirrors CompareTo(SilsProductionPhysical), but compares conveyorId with the caller's
    /// comparer instead of the generic one and forwards that comparer to the tie-break helper.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp){
      SilsProductionPhysical obj2 = (SilsProductionPhysical)obj;
      if (this == null) {
        if ((SilsProductionPhysical)obj == null) {
          return 0;
        } else {
          return -1;
        }
      } else if ((SilsProductionPhysical)obj == null) {
        return 1;
      } else {
        int num = 0;
        num = string.CompareOrdinal(runId, obj2.runId);
        if (num < 0) {
          return num;
        } else if (num > 0) {
          return num;
        } else {
          int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, conveyorId, obj2.conveyorId);
          if (num2 < 0) {
            return num2;
          } else {
            return PlantFeatures.ProductionComparers.ComparePhysicalWithCountAndComparer(comp, this, obj2, num2, null);
          }
        }
      }
    }
    /// <summary>
    /// The hash comes from ProductionComparers.GetPhysicalHash and has to agree with EqualsPhysical
    /// for the same comparer.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp){
      if (this == null) {
        return 0;
      } else {
        return PlantFeatures.ProductionComparers.GetPhysicalHash(comp, this, null);
      }
    }
    public sealed override int GetHashCode(){
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// The whole field comparison, including a null argument, is handed to
    /// ProductionComparers.EqualsPhysical with the caller's comparer.
    /// </summary>
    public bool Equals(SilsProductionPhysical obj, System.Collections.IEqualityComparer comp){
      if (this == null) {
        return obj == null;
      } else {
        return PlantFeatures.ProductionComparers.EqualsPhysical(this, obj, comp, null);
      }
    }
    public bool Equals(object obj, System.Collections.IEqualityComparer comp){
      SilsProductionPhysical that = obj as SilsProductionPhysical;
      if (that != null) {
        return this.Equals(that, comp);
      } else {
        return false;
      }
    }
    /// <summary>
    /// Fields are checked in the order runId, conveyorId, position, and the first mismatch returns
    /// false. The remaining doubles are left to EqualsPhysicalDoubles.
    /// </summary>
    public bool Equals(SilsProductionPhysical obj){
      if (this == null) {
        return obj == null;
      } else if (obj == null) {
        return false;
      } else if (runId == obj.runId) {
        if ((LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(conveyorId, obj.conveyorId))) {
          // Position uses equivalence-relation semantics rather than plain ==: equal values match,
          // and NaN matches only NaN. For example, NaN vs NaN gives same = true, NaN vs 2.5 gives
          // false, and 2.5 vs 2.5 gives true. With plain ==, a record with a NaN position would
          // never equal itself.
          double num = position;
          double other = obj.position;
          bool same;
          if (num == other) {
            same = true;
          } else if (num != num) {
            same = !(other == other);
          } else {
            same = false;
          }
          if (same) {
            return PlantFeatures.ProductionComparers.EqualsPhysicalDoubles(this, obj, null);
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }
    /// <summary>
    /// A null argument or an object of another type gives false without throwing.
    /// </summary>
    public sealed override bool Equals(object obj){
      SilsProductionPhysical that = obj as SilsProductionPhysical;
      if (that != null) {
        return this.Equals(that);
      } else {
        return false;
      }
    }
  }
}
