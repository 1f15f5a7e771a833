/*
 * Defines two immutable plant description records, a conveyor and a link keyed by a joint id, each
 * with structural equality, ordering and hashing over all of its fields. Comparison is
 * lexicographic in declaration order: strings compare ordinally, doubles numerically, and nested
 * values and lists through their own comparers. Equality comes in two forms. The typed Equals(T),
 * also used by Equals(object), treats NaN as equal to NaN. Equals(T, IEqualityComparer) tests
 * doubles with ==, so NaN never matches. Hash codes fold the fields from last to first with a
 * shift-and-add mix.
 */
namespace Melronor.Ir;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// One conveyor record with twelve fields, all set once by the constructor. Equality, ordering and
/// hashing cover every field.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantConveyor : IEquatable<PlantConveyor>, IStructuralEquatable, IComparable<PlantConveyor>, IComparable, IStructuralComparable {
  /// <summary>
  /// First comparison key and the last value mixed into the hash, so it affects both results most
  /// directly.
  /// </summary>
  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal string id;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal string axisId;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal PlantSolverRef solver;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal double length;

  /// <summary>
  /// Optional successor id. Options are compared, equated and hashed through the FSharp.Core
  /// generic helpers rather than by direct calls, so None is handled there.
  /// </summary>
  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal FSharpOption<string> nextConveyor;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal string gatePort;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal string exitCountPort;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal string blockedPort;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal double friction;

  /// <summary>
  /// A 64-bit value; the hash folds its high and low halves together instead of truncating it.
  /// </summary>
  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal long internalStepNs;

  /// <summary>
  /// Compared and equated element by element through the list's own structural methods. Those calls
  /// are made on the list itself, so it must not be null.
  /// </summary>
  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantInitialProduct> products;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantPhotoeye> photoeyes;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Id {
    [DebuggerNonUserCode]
    get { return id; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string AxisId {
    [DebuggerNonUserCode]
    get { return axisId; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public PlantSolverRef Solver {
    [DebuggerNonUserCode]
    get { return solver; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public double Length {
    [DebuggerNonUserCode]
    get { return length; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public FSharpOption<string> NextConveyor {
    [DebuggerNonUserCode]
    get { return nextConveyor; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public string GatePort {
    [DebuggerNonUserCode]
    get { return gatePort; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public string ExitCountPort {
    [DebuggerNonUserCode]
    get { return exitCountPort; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public string BlockedPort {
    [DebuggerNonUserCode]
    get { return blockedPort; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public double Friction {
    [DebuggerNonUserCode]
    get { return friction; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public long InternalStepNs {
    [DebuggerNonUserCode]
    get { return internalStepNs; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public FSharpList<PlantInitialProduct> Products {
    [DebuggerNonUserCode]
    get { return products; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public FSharpList<PlantPhotoeye> Photoeyes {
    [DebuggerNonUserCode]
    get { return photoeyes; }
  }

  /// <summary>
  /// Stores each argument unchanged, with no validation. Null strings are tolerated by comparison,
  /// equality and hashing. Null solver, products or photoeyes are not, because methods are called
  /// on them directly.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantConveyor))]
  public PlantConveyor(string id,string axisId,PlantSolverRef solver,double length,FSharpOption<string
      > nextConveyor,string gatePort,string exitCountPort,string blockedPort,double friction,long
      internalStepNs,FSharpList<PlantInitialProduct> products,FSharpList<PlantPhotoeye
      > photoeyes) {
    this.id = id;
    this.axisId = axisId;
    this.solver = solver;
    this.length = length;
    this.nextConveyor = nextConveyor;
    this.gatePort = gatePort;
    this.exitCountPort = exitCountPort;
    this.blockedPort = blockedPort;
    this.friction = friction;
    this.internalStepNs = internalStepNs;
    this.products = products;
    this.photoeyes = photoeyes;
  }

  /// <summary>
  /// Uses the F# "%+A" structured format, which prints every field by name.
  /// </summary>
  public override string ToString() {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantConveyor
        , string>>(new PrintfFormat<FSharpFunc<PlantConveyor, string>, global::Microsoft.FSharp.Core.Unit
        , string, string, PlantConveyor>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders doubles as -1, 0 or 1. For example, 1.0 against 2.0 gives -1. If either value is NaN,
  /// all three tests fail and the decision goes to the generic comparison with comp.
  /// </summary>
  private static int CompareDoubles(double left, double right, IComparer comp) {
    return (left < right) ? (-1) : ((left > right) ? 1 : ((left == right) ? 0 : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp
           , left, right)));
  }

  /// <summary>
  /// Equality in which NaN matches NaN. The test left != left is true only for NaN, and it then
  /// returns true only when right is also NaN. So (NaN, NaN) gives true, (NaN, 1.0) gives false,
  /// and 0.0 against -0.0 gives true through ==.
  /// </summary>
  private static bool EqualsDoublesER(double left, double right) {
    if (left == right) {
      return true;
    }
    if (left != left) {
      return !(right == right);
    }
    return false;
  }

  /// <summary>
  /// Continues the lexicographic order after id, axisId, solver and length. It returns the first
  /// nonzero result in field order, ending with products and then photoeyes. Ordinal string order
  /// compares char codes, so "B" (66) sorts before "a" (97).
  /// </summary>
  private int CompareRemaining(PlantConveyor obj, IComparer comp) {
    int num;
    num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp
          , nextConveyor, obj.nextConveyor);
    if (num != 0) {
      return num;
    }
    num = string.CompareOrdinal(gatePort, obj.gatePort);
    if (num != 0) {
      return num;
    }
    num = string.CompareOrdinal(exitCountPort, obj.exitCountPort);
    if (num != 0) {
      return num;
    }
    num = string.CompareOrdinal(blockedPort, obj.blockedPort);
    if (num != 0) {
      return num;
    }
    num = CompareDoubles(friction, obj.friction, comp);
    if (num != 0) {
      return num;
    }
    // Explicit three-way test rather than subtraction, so values far apart, such as long.MinValue
    // against 1, cannot overflow into the wrong sign.
    num = (internalStepNs < obj.internalStepNs) ? (-1) : ((internalStepNs > obj.internalStepNs) ? 1 : 0);
    if (num != 0) {
      return num;
    }
    num = products.CompareTo(obj.products, comp);
    if (num != 0) {
      return num;
    }
    return photoeyes.CompareTo(obj.photoeyes, comp);
  }

  /// <summary>
  /// Tail of the comparer-based equality. Friction uses ==, so a NaN friction never matches, even
  /// against the same instance.
  /// </summary>
  private bool EqualsRemaining(PlantConveyor obj, IEqualityComparer comp) {
    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp
               , nextConveyor, obj.nextConveyor)
        && string.Equals(gatePort, obj.gatePort)
        && string.Equals(exitCountPort, obj.exitCountPort)
        && string.Equals(blockedPort, obj.blockedPort)
        && friction == obj.friction
        && internalStepNs == obj.internalStepNs
        && products.Equals(obj.products, comp)
        && photoeyes.Equals(obj.photoeyes, comp);
  }

  /// <summary>
  /// Tail of the typed equality. Friction goes through EqualsDoublesER, and the option and lists go
  /// through the ER intrinsic, so NaN values nested inside them can also match.
  /// </summary>
  private bool EqualsRemainingER(PlantConveyor obj) {
    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(nextConveyor
               , obj.nextConveyor)
        && string.Equals(gatePort, obj.gatePort)
        && string.Equals(exitCountPort, obj.exitCountPort)
        && string.Equals(blockedPort, obj.blockedPort)
        && EqualsDoublesER(friction, obj.friction)
        && internalStepNs == obj.internalStepNs
        && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantInitialProduct>>(products
               , obj.products)
        && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantPhotoeye>>(photoeyes
               , obj.photoeyes);
  }

  /// <summary>
  /// Returns 1 for a null argument, so any instance sorts after null. String results are passed on
  /// with their raw magnitude, not clamped to -1 or 1. The comparer is the FSharp.Core
  /// GenericComparer, and it is also used for the remaining fields.
  /// </summary>
  public int CompareTo(PlantConveyor obj)
   {
    if (obj != null) {
      IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num;
      num = string.CompareOrdinal(id
            , obj.id);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      int num2;
      num2 = string.CompareOrdinal(axisId
            , obj.axisId);
      if (num2 < 0) {
        return num2;
      }
      if (num2 > 0) {
        return num2;
      }
      int num3;
      PlantSolverRef left;
      PlantSolverRef right;
      left = solver;
      right = obj.solver;
      // The solver supplies its own structural ordering, driven by the same comparer.
      num3 = left.CompareTo((object)right, comp);
      if (num3 < 0) {
        return num3;
      }
      if (num3 > 0) {
        return num3;
      }
      int num4;
      double left2;
      double right2;
      left2 = length;
      right2 = obj.length;
      // Same rule as CompareDoubles. The comparer decides only when a NaN is involved.
      num4 = ((left2 < right2) ? (-1) : ((left2 > right2) ? 1 : ((left2 == right2) ? 0 : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp
             , left2, right2))));
      if (num4 < 0) {
        return num4;
      }
      if (num4 > 0) {
        return num4;
      }
      return CompareRemaining(obj, comp);
    }
    return 1;
  }

  /// <summary>
  /// The cast throws InvalidCastException for a non-PlantConveyor. A null argument casts to null
  /// and yields 1.
  /// </summary>
  public int CompareTo(object obj) {
    return CompareTo((PlantConveyor)obj);
  }

  /// <summary>
  /// Same order as the typed CompareTo, except that the caller's comparer is used for the solver,
  /// NaN lengths and every field in CompareRemaining.
  /// </summary>
  public int CompareTo(object obj,IComparer comp) {
    PlantConveyor plantConveyor;
    plantConveyor = (PlantConveyor)obj;
    if (plantConveyor != null) {
      int num;
      num = string.CompareOrdinal(id
          , plantConveyor.id);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      int num2;
      num2 = string.CompareOrdinal(axisId
          , plantConveyor.axisId);
      if (num2 < 0) {
        return num2;
      }
      if (num2 > 0) {
        return num2;
      }
      int num3;
      PlantSolverRef left;
      PlantSolverRef right;
      left = solver;
      right = plantConveyor.solver;
      num3 = left.CompareTo((object)right, comp);
      if (num3 < 0) {
        return num3;
      }
      if (num3 > 0) {
        return num3;
      }
      int num4;
      double left2;
      double right2;
      left2 = length;
      right2 = plantConveyor.length;
      num4 = ((left2 < right2) ? (-1) : ((left2 > right2) ? 1 : ((left2 == right2) ? 0 : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp
             , left2, right2))));
      if (num4 < 0) {
        return num4;
      }
      if (num4 > 0) {
        return num4;
      }
      return CompareRemaining(plantConveyor, comp);
    }
    return 1;
  }

  /// <summary>
  /// Starts at 0 and, for each field from photoeyes back to id, sets num = -1640531527 + (fieldHash
  /// + (num &lt;&lt; 6) + (num &gt;&gt; 2)). Addition wraps in unchecked arithmetic, and &gt;&gt;
  /// keeps the sign. For the first step, num becomes -1640531527 + photoeyes' hash. Null strings
  /// contribute 0.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    int num;
    num = 0;
    num = -1640531527 + (photoeyes.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (products.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    long num2;
    num2 = internalStepNs;
    // Folds the long into an int. For example, 1L << 32 gives 0 ^ 1 = 1, so the high bits still
    // change the hash.
    num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp
          , friction) + ((num << 6) + (num >> 2)));
    string text;
    text = blockedPort;
    num = -1640531527 + ((text?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
    string text2;
    text2 = exitCountPort;
    num = -1640531527 + ((text2?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
    string text3;
    text3 = gatePort;
    num = -1640531527 + ((text3?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>
          >(comp, nextConveyor) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp
          , length) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (solver.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    string text4;
    text4 = axisId;
    num = -1640531527 + ((text4?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
    string text5;
    text5 = id;
    return -1640531527 + ((text5?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
  }

  /// <summary>
  /// Hashes through the generic equality comparer, which routes the nested solver, option, doubles
  /// and lists through the same structural hashing.
  /// </summary>
  public sealed override int GetHashCode() {
    return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Checks id, axisId, the solver (with comp) and length in that order, then the tail fields.
  /// Length is compared with ==, so a NaN length makes an instance unequal to itself on this path.
  /// </summary>
  public bool Equals(PlantConveyor obj,IEqualityComparer comp) {
    if (obj != null) {
      if (string.Equals(id, obj.id)) {
        if (string.Equals(axisId
            , obj.axisId)) {
          PlantSolverRef left;
          PlantSolverRef right;
          left = solver;
          right = obj.solver;
          if (left.Equals(right, comp)) {
            if (length == obj.length) {
              return EqualsRemaining(obj, comp);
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

  /// <summary>
  /// Any argument that is not a PlantConveyor, including null, yields false rather than throwing.
  /// </summary>
  public bool Equals(object obj,IEqualityComparer comp) {
    PlantConveyor plantConveyor;
    plantConveyor = this;
    PlantConveyor plantConveyor2;
    plantConveyor2 = obj as PlantConveyor;
    if (plantConveyor2 != null) {
      return plantConveyor.Equals(plantConveyor2, comp);
    }
    return false;
  }

  /// <summary>
  /// NaN-tolerant equality. It checks ids ordinally, then the solver's own Equals, then length,
  /// treating two NaN lengths as equal, and then the ER tail. A copy holding NaN values therefore
  /// still equals the original.
  /// </summary>
  public bool Equals(PlantConveyor obj) {
    if (obj != null) {
      if (string.Equals(id, obj.id)) {
        if (string.Equals(axisId, obj.axisId)) {
          if (solver.Equals(obj.solver)) {
            double left;
            double right;
            left = length;
            right = obj.length;
            bool flag;
            if (left == right) {
              flag = true;
            } else {
              if (left != left) {
                flag = !(right == right);
              } else {
                flag = false;
              }
            }
            if (flag) {
              return EqualsRemainingER(obj);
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

  /// <summary>
  /// Delegates to the NaN-tolerant typed Equals, so hashed collections keyed by this record can
  /// find instances that contain NaN.
  /// </summary>
  public sealed override bool Equals(object obj) {
    PlantConveyor plantConveyor;
    plantConveyor = obj as PlantConveyor;
    if (plantConveyor != null) {
      return Equals(plantConveyor);
    }
    return false;
  }
}

/// <summary>
/// Record of a joint id plus four doubles, with the same equality, ordering and hashing scheme as
/// PlantConveyor.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantDhLink : IEquatable<PlantDhLink>, IStructuralEquatable, IComparable<PlantDhLink>, IComparable, IStructuralComparable {
  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal string jointId;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal double a;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal double alpha;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal double d;

  [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
  internal double thetaOffset;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string JointId {
    [DebuggerNonUserCode]
    get { return jointId; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public double A {
    [DebuggerNonUserCode]
    get { return a; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public double Alpha {
    [DebuggerNonUserCode]
    get { return alpha; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public double D {
    [DebuggerNonUserCode]
    get { return d; }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public double ThetaOffset {
    [DebuggerNonUserCode]
    get { return thetaOffset; }
  }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantDhLink))]
  public PlantDhLink(string jointId,double a,double alpha,double d,double thetaOffset) {
    this.jointId = jointId;
    this.a = a;
    this.alpha = alpha;
    this.d = d;
    this.thetaOffset = thetaOffset;
  }

  public override string ToString() {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantDhLink
        , string>>(new PrintfFormat<FSharpFunc<PlantDhLink, string>, global::Microsoft.FSharp.Core.Unit
        , string, string, PlantDhLink>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders two doubles, handing a pair that involves NaN to the comparer. It is used for the
  /// fields after a.
  /// </summary>
  private static int CompareDoubles(double left, double right, IComparer comp) {
    return (left < right) ? (-1) : ((left > right) ? 1 : ((left == right) ? 0 : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp
           , left, right)));
  }

  /// <summary>
  /// NaN matches only NaN. Otherwise the result is plain ==, so 0.0 equals -0.0.
  /// </summary>
  private static bool EqualsDoublesER(double left, double right) {
    if (left == right) {
      return true;
    }
    if (left != left) {
      return !(right == right);
    }
    return false;
  }

  /// <summary>
  /// Continues the order after jointId and a: alpha, then d, then thetaOffset, returning the first
  /// nonzero result.
  /// </summary>
  private int CompareRemaining(PlantDhLink obj, IComparer comp) {
    int num;
    num = CompareDoubles(alpha, obj.alpha, comp);
    if (num != 0) {
      return num;
    }
    num = CompareDoubles(d, obj.d, comp);
    if (num != 0) {
      return num;
    }
    return CompareDoubles(thetaOffset, obj.thetaOffset, comp);
  }

  /// <summary>
  /// Returns 1 for null. Otherwise it orders by jointId (ordinal), then a, then the remaining
  /// doubles, all under GenericComparer.
  /// </summary>
  public int CompareTo(PlantDhLink obj)
   {
    if (obj != null) {
      IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num;
      num = string.CompareOrdinal(jointId
            , obj.jointId);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      int num2;
      double left;
      double right;
      left = a;
      right = obj.a;
      num2 = ((left < right) ? (-1) : ((left > right) ? 1 : ((left == right) ? 0 : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp
             , left, right))));
      if (num2 < 0) {
        return num2;
      }
      if (num2 > 0) {
        return num2;
      }
      // Reached only when jointId and a compare equal.
      return CompareRemaining(obj, comp);
    }
    return 1;
  }

  /// <summary>
  /// A non-PlantDhLink argument throws InvalidCastException, and null yields 1.
  /// </summary>
  public int CompareTo(object obj) {
    return CompareTo((PlantDhLink)obj);
  }

  /// <summary>
  /// Same order as the typed CompareTo, with the caller's comparer deciding any NaN case.
  /// </summary>
  public int CompareTo(object obj,IComparer comp) {
    PlantDhLink plantDhLink;
    plantDhLink = (PlantDhLink)obj;
    if (plantDhLink != null) {
      int num;
      num = string.CompareOrdinal(jointId
          , plantDhLink.jointId);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      int num2;
      double left;
      double right;
      left = a;
      right = plantDhLink.a;
      num2 = ((left < right) ? (-1) : ((left > right) ? 1 : ((left == right) ? 0 : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp
             , left, right))));
      if (num2 < 0) {
        return num2;
      }
      if (num2 > 0) {
        return num2;
      }
      return CompareRemaining(plantDhLink, comp);
    }
    return 1;
  }

  /// <summary>
  /// Same mixing formula as the conveyor hash, from thetaOffset back to jointId. A null jointId
  /// contributes 0.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    int num;
    num = 0;
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp
          , thetaOffset) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp
          , d) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp
          , alpha) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp
          , a) + ((num << 6) + (num >> 2)));
    string text;
    text = jointId;
    return -1640531527 + ((text?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
  }

  public sealed override int GetHashCode() {
    return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Compares every double with == and does not consult comp. Any NaN field therefore makes the
  /// result false.
  /// </summary>
  public bool Equals(PlantDhLink obj,IEqualityComparer comp) {
    if (obj != null) {
      if (string.Equals(jointId, obj.jointId)) {
        if (a == obj.a) {
          if (alpha == obj.alpha) {
            if (d == obj.d) {
              return thetaOffset == obj.thetaOffset;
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

  /// <summary>
  /// A null or foreign-typed argument yields false.
  /// </summary>
  public bool Equals(object obj,IEqualityComparer comp) {
    PlantDhLink plantDhLink;
    plantDhLink = this;
    PlantDhLink plantDhLink2;
    plantDhLink2 = obj as PlantDhLink;
    if (plantDhLink2 != null) {
      return plantDhLink.Equals(plantDhLink2, comp);
    }
    return false;
  }

  /// <summary>
  /// Typed equality in which each double matches its counterpart when both are NaN. The &amp;&amp;
  /// chain stops at the first mismatch.
  /// </summary>
  public bool Equals(PlantDhLink obj) {
    if (obj != null) {
      if (string.Equals(jointId, obj.jointId)) {
        return EqualsDoublesER(a, obj.a)
            && EqualsDoublesER(alpha, obj.alpha)
            && EqualsDoublesER(d, obj.d)
            && EqualsDoublesER(thetaOffset, obj.thetaOffset);
      }
      return false;
    }
    return false;
  }

  /// <summary>
  /// Routes through the NaN-tolerant typed Equals, which keeps lookups in hashed collections
  /// working for records holding NaN.
  /// </summary>
  public sealed override bool Equals(object obj) {
    PlantDhLink plantDhLink;
    plantDhLink = obj as PlantDhLink;
    if (plantDhLink != null) {
      return Equals(plantDhLink);
    }
    return false;
  }
}
