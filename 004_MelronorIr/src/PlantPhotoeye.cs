using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// A photoeye on a conveyor lane: its position along the lane (m) and the boolean sensor port it drives.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantPhotoeye : IEquatable<PlantPhotoeye>, IStructuralEquatable, IComparable<PlantPhotoeye>, IComparable, IStructuralComparable {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string id;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly double position;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string outputPort;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Id => id;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public double Position => position;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string OutputPort => outputPort;

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantPhotoeye))]
  public PlantPhotoeye(string id, double position, string outputPort) {
    this.id = id;
    this.position = position;
    this.outputPort = outputPort;
  }

  public override string ToString() =>
    ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantPhotoeye, string>, Unit, string, string>("%+A")).Invoke(this);

  public int CompareTo(PlantPhotoeye obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  public int CompareTo(object obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  /// <summary>
  /// Field by field in declaration order; a non-null record sorts after null.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    var other = (PlantPhotoeye)obj;
    if (other == null) return 1;
    int c;
    c = string.CompareOrdinal(id, other.id);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, position, other.position);
    if (c != 0) return c;
    return string.CompareOrdinal(outputPort, other.outputPort);
  }

  public int GetHashCode(IEqualityComparer comp) {
    int h = 0;
    h = -1640531527 + ((outputPort?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (position.GetHashCode() + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((id?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    return h;
  }

  public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(PlantPhotoeye obj, IEqualityComparer comp) => obj != null && string.Equals(id, obj.id) && position == obj.position && string.Equals(outputPort, obj.outputPort);

  public bool Equals(object obj, IEqualityComparer comp) => obj is PlantPhotoeye other && Equals(other, comp);

  public bool Equals(PlantPhotoeye obj) => obj != null && string.Equals(id, obj.id) && position.Equals(obj.position) && string.Equals(outputPort, obj.outputPort);

  public sealed override bool Equals(object obj) => obj is PlantPhotoeye other && Equals(other);
}

/// <summary>
/// A product lying on a conveyor lane at start: leading-edge position and length along the lane (m) and mass (kg).
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantInitialProduct : IEquatable<PlantInitialProduct>, IStructuralEquatable, IComparable<PlantInitialProduct>, IComparable, IStructuralComparable {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string id;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly double position;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly double length;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly double mass;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Id => id;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public double Position => position;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public double Length => length;

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public double Mass => mass;

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantInitialProduct))]
  public PlantInitialProduct(string id, double position, double length, double mass) {
    this.id = id;
    this.position = position;
    this.length = length;
    this.mass = mass;
  }

  public override string ToString() =>
    ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantInitialProduct, string>, Unit, string, string>("%+A")).Invoke(this);

  public int CompareTo(PlantInitialProduct obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  public int CompareTo(object obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  /// <summary>
  /// Field by field in declaration order; a non-null record sorts after null.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    var other = (PlantInitialProduct)obj;
    if (other == null) return 1;
    int c;
    c = string.CompareOrdinal(id, other.id);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, position, other.position);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, length, other.length);
    if (c != 0) return c;
    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, mass, other.mass);
  }

  public int GetHashCode(IEqualityComparer comp) {
    int h = 0;
    h = -1640531527 + (mass.GetHashCode() + ((h << 6) + (h >> 2)));
    h = -1640531527 + (length.GetHashCode() + ((h << 6) + (h >> 2)));
    h = -1640531527 + (position.GetHashCode() + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((id?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    return h;
  }

  public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(PlantInitialProduct obj, IEqualityComparer comp) => obj != null && string.Equals(id, obj.id) && position == obj.position && length == obj.length && mass == obj.mass;

  public bool Equals(object obj, IEqualityComparer comp) => obj is PlantInitialProduct other && Equals(other, comp);

  public bool Equals(PlantInitialProduct obj) => obj != null && string.Equals(id, obj.id) && position.Equals(obj.position) && length.Equals(obj.length) && mass.Equals(obj.mass);

  public sealed override bool Equals(object obj) => obj is PlantInitialProduct other && Equals(other);
}
